/*
 * Tutorial step that has the player hire a manager and assign that manager to a business. Start
 * shows the step0 panel, looks up the manager and fills the price, capacity and gold labels.
 * Hiring marks the manager purchased and goes straight on to assignment. Assignment links the
 * manager and the business, resets the business timer, re-enables clicks on ManagersCanvas,
 * finishes the step and loads the business's level.
 */
using UnityEngine;
using UnityEngine.UI;
using Tapitalist;
using static Tapitalist.Business;


public class TutorialStep8Part3 : MonoBehaviour
{
	[SerializeField] private Animation grayAnimation;

	[Header("Step0")]
	public GameObject step0;
	public Button hireManagerButton;
	[SerializeField] private Text dollarPrice;
	[SerializeField] private Text walletCapacity;
	[SerializeField] private Text goldText;

	[Header("Step1")]
	public GameObject step1;
	public GameObject step1part2;
	public GameObject gray2;
	public Button assignBusinessButton;

	private Manager manager;
	/// <summary>
	/// Neither busName nor managerName is assigned in this class, so both keep their enum default
	/// values, and these decide which business and manager the step uses.
	/// </summary>
	private readonly Name busName;
	private Manager.Name managerName;

	void Start()
	{
		transform.parent.GetComponent<Canvas>().worldCamera = Camera.main;
		PlayStep0Animations();
		manager = Tapitalist.GameLoader.Instance.managers[managerName];
		dollarPrice.text = "$ 0";
		walletCapacity.text = "$" + Tapitalist.MyUtils.FormatMoney(manager.capacity);
		goldText.text = manager.priceGold.ToString();
	}

	private void HireManagerButtonClicked()
	{
		GameResources.Instance.PlaySound(GameResources.SoundsType.SpendBucks);
		// The purchased flag is set both on the dictionary entry and on the stored manager
		// reference.
		Tapitalist.GameLoader.Instance.managers[manager.name].purchased = 1;
		manager.purchased = 1;
		// Hiring completes the assignment at once, so no separate click on the assign button is
		// needed.
		AssignBusinessButtonClicked();
	}

	private void PlayStep0Animations()
	{
		GameResources.Instance.PlaySound(GameResources.SoundsType.HelloTutorial);
		grayAnimation.Play();
		step0.SetActive(true);
		step1part2.SetActive(false);
		step1.SetActive(false);
		gray2.SetActive(false);
		hireManagerButton.onClick.AddListener(HireManagerButtonClicked);
	}

	private void PlayStep1Animations()
	{
		grayAnimation.Play();
		step0.SetActive(false);
		step1.SetActive(true);
		step1part2.SetActive(true);
		gray2.SetActive(true);
		assignBusinessButton.onClick.AddListener(AssignBusinessButtonClicked);
	}

	private void AssignBusinessButtonClicked()
	{
		GameResources.Instance.PlaySound(GameResources.SoundsType.Click);

		manager.businessName = busName;
		Tapitalist.GameLoader.Instance.businesses[busName].managerName = managerName;
		// The business timer is set equal to its waitingTimeForProfit.
		Tapitalist.GameLoader.Instance.businesses[busName].timer = Tapitalist.GameLoader.Instance.businesses[busName].waitingTimeForProfit;

		// Turns the ManagersCanvas raycaster back on so that canvas takes clicks again.
		GameObject.Find("ManagersCanvas").GetComponent<ManagersCanvas>().GetComponent<GraphicRaycaster>().enabled = true;

		TutorialManager.Instance.DidFinishTutorialStep();
		// Hides the UI canvas and empties the screen stack before the business's level is loaded.
		UICanvas.Instance.gameObject.SetActive(false);
		Tapitalist.GameLoader.Instance.ClearScreenStack();
		Tapitalist.GameLoader.Instance.LoadLocation(Tapitalist.GameLoader.Instance.businesses[busName].gameLevel);
	}
}
