/*
 * Walks the player through buying their first business in three panels: tapping the highlighted
 * business, paying its opening price, then going to the market. Start shows the first panel. Each
 * button handler plays a sound and moves to the next panel, so the panels are passed strictly in
 * order. Only the last handler changes game data.
 */
using UnityEngine;
using UnityEngine.UI;
using Tapitalist;

public class TutorialStep2 : MonoBehaviour {

	[SerializeField]
	private Animation grayAnimation;

	[Header("Step0")]
	[SerializeField]
	private GameObject step0;
	[SerializeField]
	private Text bubble0Text;
	[SerializeField]
	private Button buyBusinessButton;

	[Header("Step1")]
	[SerializeField]
	private GameObject step1;
	[SerializeField]
	private Button buyBacksButton;
	[SerializeField]
	private Text bubble1Text;

	[Header("Step2")]
	[SerializeField]
	private GameObject step2;
	[SerializeField]
	private Text bubble2Text;
	[SerializeField]
	private Button toMarketButton;
	
	private Business business;

	void Start()
	{
		// The parent canvas gets the scene's main camera at runtime rather than through a
		// serialized field.
		transform.parent.GetComponent<Canvas>().worldCamera = Camera.main;
		// The business being bought is whichever one GameLoader currently marks. Every later step
		// reads its name, opening price and level from this reference.
		business = GameLoader.Instance.currentBusinessSignal;
		PlayStep0Animations();
	}

	#region Button Events

	void TapButtonClicked()
	{
		GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
		PlayStep1Animations();
	}

	void BuyBucksButtonClicked()
	{
		GameResources.Instance.PlaySound(GameResources.SoundsType.SpendBucks);
		PlayStep2Animations();
	}

	void ToMarketButtonClicked()
	{
		GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
		TutorialManager.Instance.DidFinishTutorialStep();
		GameLoader.Instance.PushScreen((int)ScreenName.Market);
		// The opening price is charged only here, at the end, not when the pay button is pressed.
		// The balance drops by the price, and the same amount is added to both the player's and
		// the business level's expenditure.
		GameLoader.Instance.player.Balance -= business.openingPriceBacks;
		GameLoader.Instance.player.Expenditure += business.openingPriceBacks;
		GameLoader.Instance.gameLevels[business.gameLevel].Expenditure += business.openingPriceBacks;
		business.backsPaid = 1;
		ModalManager.Instance.Show(ModalName.BuyBusinessModal2, false);
		UICanvas.Instance.gameObject.SetActive(false);
	}

	#endregion

	#region Animations

	void PlayStep0Animations()
	{
		step0.SetActive(true);
		step1.SetActive(false);
		step2.SetActive(false);

		buyBusinessButton.onClick.AddListener(TapButtonClicked);
		grayAnimation.Play();

		// Hides the first child of the wrapper's second child, found by position, so this relies
		// on the wrapper hierarchy keeping that order.
		BusinessRetriever.Instance.GetBusinessWrapperByName(business.name).transform.GetChild(1).GetChild(0).gameObject.SetActive(false);
		GameResources.Instance.PlaySound(GameResources.SoundsType.HelloTutorial);
	}

	void PlayStep1Animations()
	{
		step0.SetActive(false);
		step1.SetActive(true);

		ModalManager.Instance.Show(ModalName.BuyBusinessModal3, true);
		// The pay label is the localized payCash text, a newline, then the formatted opening price
		// followed by a dollar sign.
		buyBacksButton.GetComponentInChildren<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("payCash") + "\n" + MyUtils.FormatMoney(business.openingPriceBacks) + " $";
		buyBacksButton.onClick.AddListener(BuyBucksButtonClicked);
		grayAnimation.Play();
	}

	void PlayStep2Animations()
	{
		step1.SetActive(false);
		step2.SetActive(true);

		// Swaps the visible modal from BuyBusinessModal3 to BuyBusinessModal2 and hides the main
		// UI canvas while the last panel shows.
		ModalManager.Instance.Show(ModalName.BuyBusinessModal2, true);
		ModalManager.Instance.Show(ModalName.BuyBusinessModal3, false);
		UICanvas.Instance.gameObject.SetActive(false);
		toMarketButton.onClick.AddListener(ToMarketButtonClicked);
		grayAnimation.Play();
	}

	#endregion
}
