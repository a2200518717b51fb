/*
 * Lets the player sell the stuff item currently selected on the home location for half its price.
 * OnEnable reads the item from UIHomeLocation, shows its sprite and the halved price, and hides
 * the home location UI. Close shows that UI again, and Sell credits the balance and then leaves
 * through Close.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class SellStuff : MonoBehaviour {

	public Button closeButton;
	public Text bubbleText;
	public Button sellButton;
	public Image stuffImage;
	private Stuff stuff;
	private bool _playSound = true;

	void Awake () {
		closeButton.onClick.AddListener(Close);
		sellButton.onClick.AddListener(Sell);
	
	}

	void OnEnable () {
		_playSound = true;
		transform.position = new Vector3(0f, 0f, -5f);
	
		stuff = UIHomeLocation.Instance.currentStuffSignal;
		stuffImage.sprite = Resources.Load<Sprite>("Market/" + stuff.structureId.ToString());
		
		bubbleText.text = string.Format(LanguageManager.Instance.GetTextValue("sellStuff_Text"), stuff.price/2);

		UIHomeLocation.Instance.gameObject.SetActive(false);
	}

	private void Close()
	{
		UIHomeLocation.Instance.gameObject.SetActive(true);
		if (_playSound)
			GameResources.Instance.PlaySound(GameResources.SoundsType.ModalClosed);

		Tapitalist.GameLoader.Instance.CloseModal();
	}

	private void Sell()
	{
		stuff.purchased = Structures.PurchseStatus.selling;
		Tapitalist.GameLoader.Instance.player.Balance += stuff.price/2;

		GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
		// Skips the modal-closed sound in Close, since the click sound has just played.
		_playSound = false;
		Close();
	}
}
