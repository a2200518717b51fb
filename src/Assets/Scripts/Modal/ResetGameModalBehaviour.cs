/*
 * Drives a reset modal with two buttons: one closes it, the other moves on to the Zero screen.
 * Start attaches both listeners. Each handler plays a click sound, closes any open tip and closes
 * the modal through the game loader.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class ResetGameModalBehaviour : MonoBehaviour
{
	[SerializeField] private Button goToZero;
	[SerializeField] private Button closeBtn;

	void Start()
	{
		closeBtn.onClick.AddListener(CloseButtonClicked);
		goToZero.onClick.AddListener(ZeroClicked);
	}

	private void CloseButtonClicked()
	{
		GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
		TipsController.Instance.CloseTip();

		Tapitalist.GameLoader.Instance.CloseModal();
	}

	private void ZeroClicked()
	{
		ZeroNotifications.instance.RaiseNotification(false);
		Tapitalist.GameLoader.Instance.CloseModal();
		Tapitalist.GameLoader.Instance.PushScreen((int)Tapitalist.ScreenName.Zero);
		GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
		// Disables the TouchCamera component on the main camera once the Zero screen has been
		// pushed.
		Camera.main.GetComponent<TouchCamera>().enabled = false;
		TipsController.Instance.CloseTip();
	}
}
