/*
 * Walks the player through opening the current business in four panels. The buy button opens the
 * purchase modal, next1Button shows the pay panel, paying deducts the price and activates the
 * business, and next3Button ends the step via TutorialManager. Every panel change is driven by a
 * button listener registered once in Start. The business read in Start supplies the name, price
 * and state used by every later method.
 */
using UnityEngine;
using UnityEngine.UI;
using Tapitalist;
using SmartLocalization;

public sealed class TutorialStep1 : MonoBehaviour {

	[SerializeField]
	private GameObject step0;
	[SerializeField]
	private GameObject step1;
	[SerializeField]
	private GameObject step2;
	[SerializeField]
	private GameObject step3;
	[SerializeField]
	private Animation grayAnimation;

	[Header("Step0")]
	[SerializeField]
	private Button buyButton;
	[SerializeField]
	private Text bubble0Text;

	[Header("Step1")]
	[SerializeField]
	private Button next1Button;
	[SerializeField]
	private Text bubble1Text;

	[Header("Step2")]
	[SerializeField]
	private Button backsButton;
	[SerializeField]
	private Text bubble2Text;

	[Header("Step3")]
	[SerializeField]
	private Button next3Button;	
	[SerializeField]
	private Text bubble3Text;

	/// <summary>
	/// Taken from GameLoader's currentBusinessSignal in Start; later methods read its name, price,
	/// level and state.
	/// </summary>
	private Business business;

	void Start()
	{
		transform.parent.GetComponent<Canvas>().worldCamera = Camera.main;
		business = GameLoader.Instance.currentBusinessSignal;
		// The label is the localized payCash text, a newline, then the formatted opening price
		// followed by " $".
		string text = LanguageManager.Instance.GetTextValue("payCash") + "\n" + MyUtils.FormatMoney(business.openingPriceBacks) + " $";
		backsButton.GetComponentInChildren<Text>().text = text;

		backsButton.onClick.AddListener(BacksButtonClicked);
		next3Button.onClick.AddListener(NextButtonClicked);
		buyButton.onClick.AddListener(PlayStep1Animations);
		next1Button.onClick.AddListener(PlayStep2Animations);

		PlayStep0Animations();
	}

	#region Animations

	void PlayStep0Animations()
	{
		step0.SetActive(true);
		// Hides the first child of the wrapper's second child while the step0 panel is up;
		// PlayStep1Animations shows it again.
		BusinessRetriever.Instance.GetBusinessWrapperByName(business.name).transform.GetChild(1).GetChild(0).gameObject.SetActive(false);
		step1.SetActive(false);
		step2.SetActive(false);
		step3.SetActive(false);

		grayAnimation.Play();
		GameResources.Instance.PlaySound(GameResources.SoundsType.HelloTutorial);
	}

	void PlayStep1Animations()
	{
		step0.SetActive(false);
		BusinessRetriever.Instance.GetBusinessWrapperByName(business.name).transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
		step1.SetActive(true);
		step2.SetActive(false);
		step3.SetActive(false);

		// Opens the purchase modal; PlayStep3Animations closes it with the same call and false.
		ModalManager.Instance.Show(ModalName.BuyBusinessModal1, true);
		grayAnimation.Play();
		GameResources.Instance.PlaySound(GameResources.SoundsType.ModalOpened);
		GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
	}

	void PlayStep2Animations()
	{
		step0.SetActive(false);
		step1.SetActive(false);
		step2.SetActive(true);
		step3.SetActive(false);

		grayAnimation.Play();
		GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
	}

	void PlayStep3Animations()
	{
		step0.SetActive(false);
		step1.SetActive(false);
		step2.SetActive(false);
		step3.SetActive(true);

		ModalManager.Instance.Show(ModalName.BuyBusinessModal1, false);
		// Hides the whole UICanvas while the final panel is shown.
		UICanvas.Instance.gameObject.SetActive(false);
		grayAnimation.Play();
	}

	#endregion

	#region Button Events

	void BuyButtonClicked()
	{
		PlayStep1Animations();
	}

	void BacksButtonClicked()
	{
		// The opening price is subtracted from the balance once and added to both the player's and
		// the level's expenditure.
		GameLoader.Instance.player.Balance -= business.openingPriceBacks;
		GameLoader.Instance.player.Expenditure += business.openingPriceBacks;
		GameLoader.Instance.gameLevels[business.gameLevel].Expenditure += business.openingPriceBacks;
		business.backsPaid = 1;
		GameLoader.Instance.gameLevels[business.gameLevel].ActivatedBusinesses += 1;
		BusinessWrapper wrapper = BusinessRetriever.Instance.GetBusinessWrapperByName(business.name);
		// The pre-increment writes the next state back into business.state and passes that same
		// value to the wrapper.
		Business.State toState = ++business.state;
		wrapper.ActivateState(toState, true, false, false);
		// Starts the business timer at its activation time once the new state is applied.
		business.timer = business.activationTime;
		GameResources.Instance.PlaySound(GameResources.SoundsType.SpendBucks);
		PlayStep3Animations();
	}

	void NextButtonClicked()
	{
		GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
		TutorialManager.Instance.DidFinishTutorialStep();
	}

	#endregion
}
