using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Singleton that checks every 3 seconds, for each business, which manager is the most expensive
/// one the player can buy right now, and raises a local notification with it.
/// </summary>
public class ManagerNotifications : MonoBehaviour {

	[SerializeField]
	private NotificationsBehaviour iconScript;

	public delegate void ManagerLocalNotification(int managerIndex, int busIndex);
	public event ManagerLocalNotification raiseLocalNotification;			// evnt на наличие алерта менеджера + занчение индексов менеджера и бизнеса.
	public delegate void BoolAction(bool isTrue);
	public event BoolAction raiseNotification;								// event на наличие нотификации.

	private bool isNotificationRaised;										// выставлен ли флаг нотификации
	/// <summary>
	/// Filled once in Start with BUSINESS_COUNT groups. A manager's category is its group index, so
	/// categories must lie in 0..BUSINESS_COUNT-1.
	/// </summary>
	private List<List<Manager>> listOfManagersByPrice = new List<List<Manager>>();	// список менеджеров, сгруппированных по бизнессам
	private const int BUSINESS_COUNT = 6;
	private int[] lastManagerIndex = new int[BUSINESS_COUNT];				// индекс последнего нераскрытого менеджера в группе

	#region SingletoneRegion
	public static ManagerNotifications instance{ get; protected set;} // синглтон

	private void Awake() {
		if(instance == null) {
			instance = this;
		}else {
			// Destroy(this) removes only this duplicate component, not its GameObject.
			Destroy(this);
		}
	}
	#endregion

	private void Start() {
		SortManagers();
		ResetArray(ref lastManagerIndex);
		// The icon's own Awake may run before instance is set and then does nothing. Calling
		// Initialize here, after Awake has assigned instance, lets it subscribe.
		iconScript.Initialize();
		// запускаем цикличную проверку состояния нотификаций (раз в 3 сек.)
		InvokeRepeating("CheckConditions", 1, 3);
	}

	// метод сортирует менеджеров в отдельные рады (в соответствии с бизнессами) и сортирует от меньшей цены к большей
	private void SortManagers() {
		for (int i = 0; i < BUSINESS_COUNT; ++ i) {
			listOfManagersByPrice.Add(new List<Manager>());
		}

		foreach (Manager man in Tapitalist.GameLoader.Instance.managers.Values) {
			listOfManagersByPrice[man.category].Add(man);
		}

		for (int i = 0; i < BUSINESS_COUNT; ++ i) {
			listOfManagersByPrice[i] = listOfManagersByPrice[i].OrderBy(e => e.price).ToList();
		}
	}

	private void CheckConditions() {
		// No checks run until the tutorial has passed FirstLockedDialog.
		if(TutorialManager.Instance.Step <= TutorialManager.TutorialStep.FirstLockedDialog)
			return;

		for (int i = 0; i < listOfManagersByPrice.Count; i ++) { // проходимся по крупам бизнессов
			// -1 means nothing in this group is affordable. It is still sent, so listeners can
			// clear the alert.
			int affordableManagerIndex = -1; // ордер менеджера, которого нужно выделить (форматирование - в родительском метод по видимому)

			for (int j = 0; j < listOfManagersByPrice[i].Count; j ++) { // проходимся по менеджерам в перебираемой крупе
				Manager man = listOfManagersByPrice[i][j];
				if(!man.IsAttachedToBizz && man.purchased == 0 && man.price <= Tapitalist.GameLoader.Instance.player.Balance)
				{ // если не прикреплен, не куплен и цена позволяет приобрести
					// Groups are sorted by ascending price, so the last match is the priciest
					// affordable manager. With prices 10, 50, 200 and a balance of 60 the result
					// is index 1.
					affordableManagerIndex = j; // так как менеджеры отсортированны, можем перезаписать значение
				}
			}

			RaiseAlert(affordableManagerIndex, i); // бросаем нотификацию, если нужно, если не нужно скидываем
		}
	}

	private static void ResetArray(ref int[] array) {
		for(int i = 0; i < array.Length; i ++)
			array[i] = -1;
	}

	private void RaiseAlert(int managerIndex, int busNumber) {
		RaiseLocalNotification(managerIndex, busNumber); 
	}

	// бросает дополнительную ноификацию (для визуального разграничения системы)
	private void RaiseLocalNotification(int managerIndex, int busIndex) {
		if(raiseLocalNotification != null)
			raiseLocalNotification(managerIndex, busIndex);
	}

	// бросает нотификацию (при этом если уже бросали - ничего не делает)
	public void RaiseNotification(bool isRaising) {
		// A repeated true is dropped, but false is always forwarded, even if the flag is already
		// false.
		if(isRaising && isRaising == isNotificationRaised)
			return;

		isNotificationRaised = isRaising;

		if(raiseNotification != null)
			raiseNotification(isRaising);
	}

	public bool CheckManagersAvailability() {
		if (Tapitalist.GameLoader.Instance.gameLevels[1].activated == 1 || Zero.Instance.step > 0) {
			return true;
		} else {
			return false;
		}
	}

	private bool CheckIfEnoughMoney(int businessCategory) { // проверяет, хватает ли средств на менеджера данной категории
		foreach (Manager m in Tapitalist.GameLoader.Instance.managers.Values) {
			if(!m.IsAttachedToBizz && m.category == businessCategory && m.purchased == 0) {
				if(m.price <= Tapitalist.GameLoader.Instance.player.Balance || m.priceGold <= Tapitalist.GameLoader.Instance.player.Gold) {
					return true;
				}
			}
		}
		return false;
	}

	public bool isRaised{
		get{ return isNotificationRaised;}
	}
}
