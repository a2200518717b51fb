/*
 * Guides the player at the market to take the Pizzeria's trailer for free, then sends them to the
 * home location. Start finds the market canvas, wires every button and shows the first panel. That
 * panel turns off the market canvas's raycaster so only the tutorial's own buttons respond. Both
 * the purchase handler and the home handler turn it back on and finish the tutorial step.
 */
using UnityEngine;
using UnityEngine.UI;
using Tapitalist;

public class TutorialStep3 : MonoBehaviour {

	[SerializeField]
	private Animation grayAnimation;

	private GameObject marketCanvas;
	private Business business;

	[Header("Step0")]
	[SerializeField]
	private GameObject step0;
	[SerializeField]
	private Text bubble0Text;
	[SerializeField]
	private Button next0Button;

	[Header("Step1")]
	[SerializeField]
	private GameObject step1;
	[SerializeField]
	private Button buyStuffButton;

	[Header("Step2")]
	[SerializeField]
	private GameObject step2;
	[SerializeField]
	private Button homeButton;
	[SerializeField]
	private Button homeButton_2;

	void Start()
	{
		transform.parent.GetComponent<Canvas>().worldCamera = Camera.main;
		marketCanvas = GameObject.Find("MarketCanvas");
		// The business is fixed to the Pizzeria here, not taken from the current business as in
		// the previous step.
		business = GameLoader.Instance.businesses[Business.Name.Pizzeria];

		next0Button.onClick.AddListener(NextButtonClicked);
		buyStuffButton.onClick.AddListener(BuyStuffButtonClicked);
		homeButton.onClick.AddListener(ToHomeLocationButtonClicked);
		homeButton_2.onClick.AddListener(ToHomeLocationButtonClicked);
		PlayStep0Animations();
	}

	void BuyStuffButtonClicked()
	{
		GameResources.Instance.PlaySound(GameResources.SoundsType.SpendBucks);
		// The trailer is marked purchased with nothing deducted from the balance, matching the
		// free label set in PlayStep1Animations. The first level's activated-business count rises
		// by one.
		GameLoader.Instance.stuff[(int)Stuff.StuffID.Trailer].purchased = Structures.PurchseStatus.purchased;
		GameLoader.Instance.gameLevels[0].ActivatedBusinesses += 1;
		BusinessWrapper wrapper = GameLoader.Instance.busRetrieverScript.GetBusinessWrapperByName(business.name);
		// The prefix increment stores the next state on the business and passes that same new
		// value to the wrapper.
		Business.State toState = ++business.state;
		wrapper.ActivateState(toState, true, false, false);
		marketCanvas.GetComponent<MarketCanvas>().DestroyTrailer();
		TutorialManager.Instance.DidFinishTutorialStep();
		UICanvas.Instance.gameObject.SetActive(false);
		// Restores input on the market canvas, which has been blocked since the first panel.
		marketCanvas.GetComponent<GraphicRaycaster>().enabled = true;
		PlayerInfoBehaviour.Instance.SetUpArrows(true);
	}

	#region Button Events

	void NextButtonClicked()
	{
		GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
		PlayStep1Animations();
	}

	void ToHomeLocationButtonClicked()
	{
		marketCanvas.GetComponent<GraphicRaycaster>().enabled = true;
		GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
		// Goes straight to screen 7 and finishes the step, just as the purchase path does.
		GameLoader.Instance.PushScreen(7);
		TutorialManager.Instance.DidFinishTutorialStep();
		UICanvas.Instance.gameObject.SetActive(false);
	}

	#endregion

	#region Animations

	void PlayStep0Animations()
	{
		step0.SetActive(true);
		step1.SetActive(false);
		step2.SetActive(false);

		grayAnimation.Play();
		// Blocking the market canvas keeps taps from reaching the market underneath the tutorial
		// panels.
		marketCanvas.GetComponent<GraphicRaycaster>().enabled = false;
	}

	void PlayStep1Animations()
	{
		step0.SetActive(false);
		step1.SetActive(true);

		grayAnimation.Play();

		// Finds the price label by its child name PriceText and shows the localized free text
		// instead of a price.
		buyStuffButton.transform.Find("PriceText").GetComponent<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("free");
	}

	void PlayStep2Animations()
	{
		step1.SetActive(false);
		step2.SetActive(true);

		grayAnimation.Play();
	}

	#endregion
}
