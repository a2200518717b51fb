/*
 * Drives the oil event's HUD. It finds its header texts and footer buttons by child path, wires
 * the buttons, and keeps the oil, gas and gold labels in step with OilEventController through
 * ResourcesAmountChanged. Only one of the two footers is shown at a time: the location footer, or
 * the open screen's footer with a back button. The back button only raises ScreenCloseRequested
 * and leaves the closing to its subscriber.
 */
using Tapitalist;
using UnityEngine;
using UnityEngine.UI;

namespace OilEvent
{
	// UI сцены ивента: запасы нефти, газа и золота, нижняя панель локации и нижняя панель открытого экрана (банк, менеджеры)
	public class OilEventUIBehaviour : MonoBehaviour
	{
		private Text oilText;

		private Text gasText;

		private Button goldButton;

		private Text goldText;

		private GameObject mainFooter;

		private GameObject screenFooter;

		public event GameLoader.SimpleAction ScreenCloseRequested;

		private void Awake()
		{
			// These child paths must exist under this object: Find returns null for a missing one
			// and GetComponent on it throws.
			oilText = transform.Find("Header/OilText").GetComponent<Text>();
			gasText = transform.Find("Header/GasText").GetComponent<Text>();
			goldButton = transform.Find("Header/GoldButton").GetComponent<Button>();
			goldText = goldButton.GetComponentInChildren<Text>();
			goldButton.onClick.AddListener(GoldButtonClicked);

			mainFooter = transform.Find("MainFooter").gameObject;
			mainFooter.transform.Find("HomeButton").GetComponent<Button>().onClick.AddListener(HomeButtonClicked);
			mainFooter.transform.Find("Booster2XButton").GetComponent<Button>().onClick.AddListener(delegate
			{
				BoosterButtonClicked(Booster.BoosterType.BoosterAcceleration);
			});
			mainFooter.transform.Find("BoosterPercentButton").GetComponent<Button>().onClick.AddListener(delegate
			{
				BoosterButtonClicked(Booster.BoosterType.Booster100Percents);
			});
			mainFooter.transform.Find("Booster300PercentsButton").GetComponent<Button>().onClick.AddListener(delegate
			{
				BoosterButtonClicked(Booster.BoosterType.Booster300Percents);
			});

			screenFooter = transform.Find("ScreenFooter").gameObject;
			screenFooter.transform.Find("BackButton").GetComponent<Button>().onClick.AddListener(BackButtonClicked);

			// OilEventController.instance must already exist when this Awake runs. The handler is
			// removed again in OnDestroy.
			OilEventController.instance.ResourcesAmountChanged += ResourcesAmountChanged;
			ShowMainFooter();
		}

		private void OnEnable()
		{
			// Unity calls Awake before the first OnEnable, so the labels are found before this
			// refresh. Each enable redraws amounts that changed while the HUD was hidden.
			ResourcesAmountChanged(OilEventController.ResourcesType.Oil);
			ResourcesAmountChanged(OilEventController.ResourcesType.Gas);
			ResourcesAmountChanged(OilEventController.ResourcesType.Gold);
		}

		public void ShowMainFooter()
		{
			mainFooter.SetActive(true);
			screenFooter.SetActive(false);
		}

		public void ShowScreenFooter()
		{
			mainFooter.SetActive(false);
			screenFooter.SetActive(true);
		}

		private void ResourcesAmountChanged(OilEventController.ResourcesType resourcesType)
		{
			switch (resourcesType)
			{
			case OilEventController.ResourcesType.Oil:
				oilText.text = MyUtils.FormatMoney(OilEventController.instance.oilAmount);
				break;
			case OilEventController.ResourcesType.Gas:
				gasText.text = MyUtils.FormatMoney(OilEventController.instance.gasAmount);
				break;
			case OilEventController.ResourcesType.Gold:
				goldText.text = MyUtils.FormatGoldReserve(OilEventController.instance.goldAmount);
				break;
			}
		}

		private void GoldButtonClicked()
		{
			// A tap while the bank screen is already open does nothing, not even the click sound.
			if (!GameLoader.Instance.scenesArray[(int)ScreenName.Bank].activeSelf)
			{
				GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
				OilEventMenusController.instance.ShowMenu(OilEventMenusController.MenuTypes.Bank);
			}
		}

		private void BoosterButtonClicked(Booster.BoosterType boosterType)
		{
			GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
			OilEventMenusController.instance.ShowBoosterMenu(boosterType);
		}

		private void HomeButtonClicked()
		{
			GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
			// Pops the event screen, then clears whatever screens remain stacked.
			GameLoader.Instance.PopScreen();
			GameLoader.Instance.ClearScreenStack();
		}

		private void BackButtonClicked()
		{
			GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
			// Nothing closes if no screen has subscribed.
			if (ScreenCloseRequested != null)
			{
				ScreenCloseRequested();
			}
		}

		private void OnDestroy()
		{
			OilEventController.instance.ResourcesAmountChanged -= ResourcesAmountChanged;
		}
	}
}
