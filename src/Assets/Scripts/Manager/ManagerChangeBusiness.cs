/*
 * Drives a modal list of businesses for the manager currently chosen in ManagersCanvas, and holds
 * the shared logic that attaches a manager to a business. OnEnable fills the list from GameLoader
 * data with buttons whose clicks run ItemClicked. ItemClicked detaches any previous pairings,
 * links manager and business and resets the business timer, then Close loads the location of the
 * new business. AssignManager repeats that linking without the window, and AssignEventManagers
 * does the same against OilEventController data. Listeners learn of changes through the repaintBar
 * and managerWasReassigned static events.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using SmartLocalization;
using Tapitalist;
using OilEvent;

/// <summary>
/// Shows business list windows. Allows either select business to assign or reassign currently selected manager.
/// </summary>
public class ManagerChangeBusiness : MonoBehaviour {


	/// <summary>
	/// Raised with the business name when a timer is halved by an active 2x booster, so subscribers
	/// can redraw that business's progress bar.
	/// </summary>
	public delegate void RepaintBarDeleg(Business.Name bizzName);
	public static event RepaintBarDeleg repaintBar;

	public static event GameLoader.SimpleAction managerWasReassigned;

	[SerializeField]
	private GameObject itemListSetBusinessPrefab; 
	[SerializeField]
	private Transform contentListPanel;
	/// <summary>
	/// Overwritten in OnEnable from ManagersCanvas.Instance.managerName, so any Inspector value is
	/// replaced before use.
	/// </summary>
	[SerializeField]
	private Manager manager;

	[SerializeField]
	private Button closeButton;

	[SerializeField]
	private Scrollbar verticalScrollBar;

	private void Awake() {
		closeButton.onClick.AddListener(() => Close (false));
	}

	/// <summary>
	/// Old items are destroyed first so reopening the window does not stack lists. Only businesses
	/// whose number equals the manager's category and whose state is at least Level1 are listed.
	/// </summary>
	private void OnEnable() {
		DestroyListPanel ();
		this.manager = GameLoader.Instance.managers [ManagersCanvas.Instance.managerName];
		foreach (Business bus in GameLoader.Instance.businesses.Values) {
			// Copied into a per-iteration local so each button's lambda passes its own business
			// name.
			Business.Name managerCategoryBizzName = bus.name;
			if (bus.number == manager.category && bus.state >= Business.State.Level1) {
				GameObject item = Instantiate(itemListSetBusinessPrefab, new Vector3(0, 0, 100), Quaternion.identity, contentListPanel);
				item.GetComponent<Button> ().onClick.AddListener (() => ItemClicked(managerCategoryBizzName));
				item.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("business" + bus.name.ToString());
				// Relies on the prefab's layout: child 0's child 1 holds the business icon, and
				// child 0's child 0 holds the current manager's portrait, which is hidden when the
				// business has none.
				item.transform.GetChild(0).transform.GetChild(1).GetComponent<Image>().sprite = GameResources.Instance.GetBusinessIconByName(bus.name);
				if (bus.HasManager) {
					int managerNumber = GameLoader.Instance.managers[bus.managerName].number;
					item.transform.GetChild(0).transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = GameResources.Instance.managersSprite[managerNumber];
				}
				else {
					item.transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(false);
				}
			}
		}
		StartCoroutine(WaitForSlideUpRoutine());
	}

	/// <summary>
	/// Waits one frame so the new items are in place before the scrollbar is set to 1.
	/// </summary>
	private IEnumerator WaitForSlideUpRoutine() {		
		yield return null;
		verticalScrollBar.value = 1;
	}

	/// <summary>
	/// With isAssigned, the screen stack is cleared and the level of the manager's new business is
	/// loaded, so businessName must already be set. Otherwise the managers list is redrawn: filter
	/// 1 shows all managers and any other value shows the player's own.
	/// </summary>
	public void Close(bool isAssigned) {
		GameLoader.Instance.CloseModal ();
		if (isAssigned) {
			GameLoader.Instance.ClearScreenStack ();
			GameLoader.Instance.LoadLocation(GameLoader.Instance.businesses[manager.businessName].gameLevel);
		}else {
            if (ManagersCanvas.Instance.currentFilter == 1) {
                ManagersCanvas.Instance.ShowAllManagers();
            } else {
                ManagersCanvas.Instance.ShowMyManagers();
            }
        }
	}

	/// <summary>
	/// Order matters: the business's current manager is dismissed first and its moneyBox paid into
	/// the player's balance. Next, this manager leaves its old business and its moneyBox is paid
	/// out, and only then are the two linked.
	/// </summary>
	private void ItemClicked(Business.Name busName) {
		if (GameLoader.Instance.businesses [busName].HasManager) {
			Manager.Name dissmisManagerName = GameLoader.Instance.businesses[busName].managerName;
			GameLoader.Instance.managers[dissmisManagerName].RemoveRelationWithBizz();
			GameLoader.Instance.businesses[busName].RemoveRelationWithManager();
            GameLoader.Instance.player.Balance += GameLoader.Instance.managers[dissmisManagerName].moneyBox;
            GameLoader.Instance.managers[dissmisManagerName].moneyBox = 0;
        }
		if (manager.IsAttachedToBizz) {
			GameLoader.Instance.businesses[manager.businessName].RemoveRelationWithManager();
            GameLoader.Instance.player.Balance += manager.moneyBox;
			manager.RemoveRelationWithBizz();
            manager.moneyBox = 0;
        }
		manager.businessName = busName;
		GameLoader.Instance.businesses [busName].managerName = manager.name;
        // With the 2x booster active, the profit timer starts at half the waiting time, for
        // example 10 becomes 5; otherwise it starts at the full waiting time.
        if (GameLoader.Instance.booster2X.IsActive) {
            GameLoader.Instance.businesses[busName].timer = GameLoader.Instance.businesses[busName].waitingTimeForProfit / 2;
            if (repaintBar != null) {
                repaintBar(busName);
            }
        } else {
            GameLoader.Instance.businesses[busName].timer = GameLoader.Instance.businesses[busName].waitingTimeForProfit;
        }
        if (managerWasReassigned != null) {
			managerWasReassigned();
		}
		GameResources.Instance.PlaySound (GameResources.SoundsType.Click);
		Close (true);
	}


	/// <summary>
	/// Same steps as ItemClicked for the manager selected in ManagersCanvas, but it neither closes
	/// the window nor loads a location.
	/// </summary>
	public static void AssignManager(Business.Name busName) {
		if (GameLoader.Instance.businesses [busName].HasManager) {
			Manager.Name dissmisManagerName = GameLoader.Instance.businesses[busName].managerName;
			GameLoader.Instance.managers[dissmisManagerName].RemoveRelationWithBizz();
			GameLoader.Instance.businesses[busName].RemoveRelationWithManager();
            GameLoader.Instance.player.Balance += GameLoader.Instance.managers[dissmisManagerName].moneyBox;
            GameLoader.Instance.managers[dissmisManagerName].moneyBox = 0;
        }
		Manager manager = GameLoader.Instance.managers [ManagersCanvas.Instance.managerName];
		if (manager.IsAttachedToBizz) {
			GameLoader.Instance.businesses [manager.businessName].RemoveRelationWithManager ();
            GameLoader.Instance.player.Balance += manager.moneyBox;
            manager.RemoveRelationWithBizz();
            manager.moneyBox = 0;
        }
		manager.businessName = busName;
		GameLoader.Instance.businesses [busName].managerName = manager.name;
        if (GameLoader.Instance.booster2X.IsActive) {
            GameLoader.Instance.businesses[busName].timer = GameLoader.Instance.businesses[busName].waitingTimeForProfit / 2;
            if (repaintBar != null) {
                repaintBar(busName);
            }
        } else {
            GameLoader.Instance.businesses[busName].timer = GameLoader.Instance.businesses[busName].waitingTimeForProfit;
        }
        
        if (managerWasReassigned != null) {
			managerWasReassigned();
		}
		GameResources.Instance.PlaySound (GameResources.SoundsType.Click);
	}

	/// <summary>
	/// Works on OilEventController dictionaries and, unlike AssignManager, neither dismisses an
	/// existing manager nor pays out any moneyBox before linking.
	/// </summary>
	public static void AssignEventManagers(Business.Name busName) {
		Manager manager = OilEventController.instance.managersDict [ManagersCanvas.Instance.managerName];
		manager.businessName = busName;
		OilEventController.instance.businessDict [busName].managerName = manager.name;
        if (OilEventController.instance.booster2X.IsActive) {
            OilEventController.instance.businessDict[busName].timer = OilEventController.instance.businessDict[busName].waitingTimeForProfit / 2;
            if (repaintBar != null) {
                repaintBar(busName);
            }
        } else {
            OilEventController.instance.businessDict[busName].timer = OilEventController.instance.businessDict[busName].waitingTimeForProfit;
        }

        if (managerWasReassigned != null) {
			managerWasReassigned();
		}
		GameResources.Instance.PlaySound (GameResources.SoundsType.Click);
	}

	private void DestroyListPanel() {
		foreach (Transform child in contentListPanel) {
			Destroy (child.gameObject);
		}
	}
}
