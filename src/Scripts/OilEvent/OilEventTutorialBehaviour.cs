/*
 * Runs the event's guided first play as a chain of steps. Each step moves one shared overlay
 * button and pointer onto a business, brings that business above the overlay and rewires the
 * button's click to advance. The player taps the oil pump three times, upgrades the gas pump at
 * the cost of all current oil, taps the gas pump, then taps the stock exchange. After that,
 * OilEventTutorialController is told the base tutorial is done. Bubble text comes from
 * localization keys "eventTutorial_" followed by a number.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

namespace OilEvent
{
	public class OilEventTutorialBehaviour : MonoBehaviour
	{
		[SerializeField]
		private Animator mainAnimator;

		[SerializeField]
		private Button businessBtn;

		[SerializeField]
		private Text mainBubbleText;

		[SerializeField]
		private Button upgradeBtn;

		[SerializeField]
		private Text upgradeBtnText;

		[SerializeField]
		private RectTransform touchFinger;

		private RectTransform businessBtnRect;

		private RectTransform tutorialRect;

		private const int AMOUNT_OF_CLICKS_STEP_1 = 3;

		private const string TUTORIAL_TEXT_LOCALIZATION = "eventTutorial_";

		private void Awake()
		{
			tutorialRect = GetComponent<RectTransform>();
			// Moves this panel one slot earlier among its siblings, so it draws just behind the
			// sibling that was before it.
			tutorialRect.SetSiblingIndex(tutorialRect.GetSiblingIndex() - 1);
			businessBtnRect = businessBtn.GetComponent<RectTransform>();
		}

		private void Start()
		{
			mainBubbleText.text = LanguageManager.Instance.GetTextValue(TUTORIAL_TEXT_LOCALIZATION + 0);
			SetUpStep1();
		}

		private void SetUpStep1()
		{
			OilEventBusinessWrapper biz = OilEventLocationBehaviour.instance.GetBusinessWrapper(Tapitalist.Business.Name.OilPump);
			biz.ChangeDrawOrder(bringOntop: true);
			businessBtn.gameObject.SetActive(value: true);
			// Listeners are cleared before each step wires its own; otherwise earlier steps'
			// handlers would also fire on the shared button.
			businessBtn.onClick.RemoveAllListeners();
			// Captured by the listener below, so the count survives between clicks and restarts at
			// zero whenever this step is set up again.
			int clicksAmount = 0;
			businessBtn.onClick.AddListener(delegate
			{
				clicksAmount++;
				// Clicks 1 to 3 show keys eventTutorial_1 to eventTutorial_3, and the third click
				// also ends step one.
				mainBubbleText.text = LanguageManager.Instance.GetTextValue(TUTORIAL_TEXT_LOCALIZATION + clicksAmount);
				biz.Tap();
				if (clicksAmount == AMOUNT_OF_CLICKS_STEP_1)
				{
					biz.ChangeDrawOrder(bringOntop: false);
					SetUpStep2();
				}
			});
			touchFinger.gameObject.SetActive(value: true);
			touchFinger.position = businessBtn.transform.position;
		}

		private void SetUpStep2()
		{
			businessBtn.gameObject.SetActive(value: false);
			businessBtn.onClick.RemoveAllListeners();
			OilEventBusinessWrapper businessWrapper = OilEventLocationBehaviour.instance.GetBusinessWrapper(Tapitalist.Business.Name.GasPump);
			RectTransform upgradeBtnRect = upgradeBtn.GetComponent<RectTransform>();
			Vector3 position = businessWrapper.GetUpgradeBtnPosition();
			// Keeps the overlay button's own depth and takes only the x and y of the business's
			// upgrade button.
			position.z = upgradeBtnRect.position.z;
			upgradeBtnRect.position = position;
			upgradeBtn.gameObject.SetActive(value: true);
			upgradeBtn.onClick.RemoveAllListeners();
			upgradeBtn.onClick.AddListener(UpgradeGasPump);
			// The price shown is the whole current oil amount, which UpgradeGasPump then sets to
			// zero.
			upgradeBtnText.text = OilEventController.instance.oilAmount.ToString();
			touchFinger.gameObject.SetActive(value: true);
			touchFinger.position = upgradeBtnRect.position;
		}

		private void UpgradeGasPump()
		{
			OilEventBusinessWrapper businessWrapper = OilEventLocationBehaviour.instance.GetBusinessWrapper(Tapitalist.Business.Name.GasPump);
			businessWrapper.UpgradeActions();
			OilEventController.instance.oilAmount = 0L;
			upgradeBtn.gameObject.SetActive(value: false);
			SetUpStep3();
		}

		private void SetUpStep3()
		{
			mainAnimator.Play("TutorialLeftDown_Appear");
			// Key 4 follows the three tap texts 1 to 3; key 5 is shown at the stock exchange.
			mainBubbleText.text = LanguageManager.Instance.GetTextValue(TUTORIAL_TEXT_LOCALIZATION + 4);
			OilEventBusinessWrapper biz = OilEventLocationBehaviour.instance.GetBusinessWrapper(Tapitalist.Business.Name.GasPump);
			biz.ChangeDrawOrder(bringOntop: true);
			Vector3 position = biz.transform.position;
			position.z = businessBtnRect.position.z;
			businessBtnRect.position = position;
			businessBtn.gameObject.SetActive(value: true);
			businessBtn.onClick.RemoveAllListeners();
			businessBtn.onClick.AddListener(delegate
			{
				biz.Tap();
				biz.ChangeDrawOrder(bringOntop: false);
				// Goes straight to step five, where a single stock exchange tap ends the tutorial.
				SetUpStep5();
			});
			touchFinger.gameObject.SetActive(value: true);
			touchFinger.position = businessBtnRect.position;
		}

		private void SetUpStep4()
		{
			businessBtn.gameObject.SetActive(value: false);
			OilEventBusinessWrapper businessWrapper = OilEventLocationBehaviour.instance.GetBusinessWrapper(Tapitalist.Business.Name.StockExchange);
			RectTransform upgradeBtnRect = upgradeBtn.GetComponent<RectTransform>();
			Vector3 position = businessWrapper.GetUpgradeBtnPosition();
			position.z = upgradeBtnRect.position.z;
			upgradeBtnRect.position = position;
			upgradeBtn.gameObject.SetActive(value: true);
			upgradeBtn.onClick.RemoveAllListeners();
			upgradeBtn.onClick.AddListener(UpgradeStockExchange);
			upgradeBtnText.text = OilEventController.instance.gasAmount.ToString();
		}

		private void UpgradeStockExchange()
		{
			OilEventBusinessWrapper businessWrapper = OilEventLocationBehaviour.instance.GetBusinessWrapper(Tapitalist.Business.Name.StockExchange);
			businessWrapper.UpgradeActions();
			OilEventController.instance.gasAmount = 0L;
			upgradeBtn.gameObject.SetActive(value: false);
			SetUpStep5();
		}

		private void SetUpStep5()
		{
			mainBubbleText.text = LanguageManager.Instance.GetTextValue(TUTORIAL_TEXT_LOCALIZATION + 5);
			OilEventBusinessWrapper biz = OilEventLocationBehaviour.instance.GetBusinessWrapper(Tapitalist.Business.Name.StockExchange);
			biz.ChangeDrawOrder(bringOntop: true);
			Vector3 position = biz.transform.position;
			position.z = businessBtnRect.position.z;
			businessBtnRect.position = position;
			businessBtn.gameObject.SetActive(value: true);
			businessBtn.onClick.RemoveAllListeners();
			businessBtn.onClick.AddListener(delegate
			{
				biz.Tap();
				biz.ChangeDrawOrder(bringOntop: false);
				TutorialFinished();
			});
			touchFinger.gameObject.SetActive(value: true);
			touchFinger.position = businessBtnRect.position;
		}

		private void TutorialFinished()
		{
			// Marks completion, which persists the flag and destroys the instantiated tutorial
			// object.
			OilEventTutorialController.instance.BaseTutorialCompleted();
		}
	}
}
