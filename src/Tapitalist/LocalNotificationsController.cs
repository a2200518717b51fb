/*
 * Schedules device-local notifications while the app is paused and cancels them when it resumes or
 * starts. A single instance survives scene loads. Every notification it sends takes a fresh random
 * id, which is appended to androidNotificationsId, and on pause that list is stored in PlayerPrefs
 * as a pipe-joined string. Awake reloads the list before Start cancels everything, so
 * notifications scheduled in an earlier session are withdrawn once the game runs. Ids stored under
 * OldAndroidNotificationsKey are cancelled once, and that key is then deleted.
 */
using UnityEngine;
using System.Linq;
using Tapitalist;
using System;
using System.Collections.Generic;
using SmartLocalization;
using OilEvent;

public class LocalNotificationsController : MonoBehaviour {

	private static LocalNotificationsController instance;
	/// <summary>
	/// 3 hours and 12 hours in seconds (10800 and 43200).
	/// </summary>
	private const int TIME_FOR_FIRST_TUTORIAL_NOTIF = 3 * 3600;
	private const int TIME_FOR_SECOND_TUTORIAL_NOTIF = 12 * 3600;
	private const int HOURS_BEFORE_SECOND_MANAGER_NOTIF = 4;
	private const int REMINDERS_TOTAL_WEEKS = 30;
		
	// Current managed Notifications
	private List<int> androidNotificationsId;
	// Old ids to be deleted
	private const string OldAndroidNotificationsKey = "NotificationHelper.Scheduled";
	
	private void Awake() {
		if(instance == null) {
			instance = this;
			// The list must be loaded here, before Start, because Start cancels exactly the ids it
			// contains.
			androidNotificationsId = GetScheduledNotificaions();
			RemoveOldNotifications();
			DontDestroyOnLoad(this);
		}else {
			// Only the duplicate component is destroyed, not its game object.
			Destroy(this);
		}
	}
	
	private void Start() {
		CancelNotifications();
	}
	
	// Метод удаляет старые нотификации.
	private void RemoveOldNotifications()
	{
		if (PlayerPrefs.HasKey(OldAndroidNotificationsKey))
		{
			// Empty pieces are dropped, so a trailing separator, as in "12|34|", still yields just
			// 12 and 34.
			List<int> ids = PlayerPrefs.GetString(OldAndroidNotificationsKey)
				.Split('|')
				.Where(i => i != string.Empty)
				.Select(int.Parse)
				.ToList();
			
			foreach (var id in ids)
			{				 
				LocalNotification.CancelNotification(id);
			}
			
			PlayerPrefs.DeleteKey(OldAndroidNotificationsKey);
		}
	}
	
	private Business GetBusinessDevelopment() {
		if (GameLoader.Instance == null) {
			return null;
		}
		
		Business result = null;
		
		foreach (var iBusiness in GameLoader.Instance.businesses.Values) {
			// Among businesses still building with time left, the one with the largest timer wins,
			// so the notice marks when the last construction finishes. The result is null when
			// none qualifies or GameLoader is missing, and SendBusinessNotifications then does
			// nothing.
			if(iBusiness.state == Business.State.Building && iBusiness.timer > 0) {
				if(result == null) {
					result = iBusiness;
				} else if(iBusiness.timer > result.timer) {
					result = iBusiness;
				}
			}
		}
		
		return result;
	}
		
	// метод, создающий локальную нотификацию
	private void SendBusinessNotifications(Business business) {

		// check if business is null:
		if(business == null)
			return;
		// вычленяем значения времени колибовки бизнесса
				
		string textMessage = string.Format(LanguageManager.Instance.GetTextValue("notificationBusinessDev"),LanguageManager.Instance.GetTextValue("business" + business.name));
		// запускаем локальную нотификацию с колибровочкой времени и получаем id этой нотификации. обязательно добавляем в реестр действующих нотификаций
		LocalNotification.SendNotification(GetAndroidNotificationId(), TimeSpan.FromSeconds(business.timer),
		                                   "Tapitalist",  textMessage, new Color32(255, 68, 68, 255), true, true, true, "app_icon",null,"default");
	}

	public static DateTime ManagerWillFinishAtDate(Manager manager, Business business) {
		// Gives the time until the money box reaches capacity at the current level's reward per
		// waiting period. For example, waitingTimeForProfit 10, capacity 1000, moneyBox 400 and
		// reward 50 give 10 * 600 / 50 = 120 seconds from now.
		double seconds = business.waitingTimeForProfit * (manager.capacity - manager.moneyBox) / business.levels[business.currentLevel].reward;
		return DateTime.Now.AddSeconds(seconds);
	}
	
	private Manager GetManagersFillingTime() {
		DateTime finishDate = DateTime.Now;
		// Five years ahead acts as an upper bound: a manager whose finish is further away, or
		// already past, is never chosen, and with no candidate the result is null.
		DateTime earliestDate = DateTime.Now.AddYears(5);
		Manager returnedManager = null;
		
		foreach (var iManager in GameLoader.Instance.managers.Values) {
			if(iManager.IsAttachedToBizz) {				
				finishDate = ManagerWillFinishAtDate(iManager, GameLoader.Instance.businesses[iManager.businessName]);
				if(finishDate > DateTime.Now && earliestDate > finishDate) {
					earliestDate = finishDate;
					returnedManager = iManager;
				}
			}
		}
		
		return returnedManager;
	}

	// колибовка времени и локальная нотификация ожидания менеджера.
	private void SendManagerNotifications(Manager manager) {

		// check if manager null
		if(manager == null)
			return;
		// вычленяем время запуска менеджера
		TimeSpan time = TimeSpan.FromSeconds((ManagerWillFinishAtDate(manager, GameLoader.Instance.businesses[manager.businessName]) - DateTime.Now).TotalSeconds);
		// получаем текст сообщения из менеджера БД.
		
		string textMessage = string.Format(LanguageManager.Instance.GetTextValue("notificationManagerFinish"),LanguageManager.Instance.GetTextValue("business" + manager.businessName));
		// запускаем локальную нотификацию с колибровочкой времени и получаем id этой нотификации. обязательно добавляем в реестр действующих нотификаций
		LocalNotification.SendNotification(GetAndroidNotificationId(), time,
		                                   "Tapitalist",  textMessage, new Color32(255, 68, 68, 255), true, true, true, "app_icon",null,"default");
	}

	private void SendDailyGiftNotification()
	{
		// The delay counts whole hours only: at 15:40 Hour is 15, so the notice is due 9 hours
		// later, at 00:40 the next day.
		LocalNotification.SendNotification(GetAndroidNotificationId(), TimeSpan.FromHours(24 - DateTime.Now.Hour),
		                                   "Tapitalist",  LanguageManager.Instance.GetTextValue("notificationDailyGift"), new Color32(255, 68, 68, 255), true, true, true, "app_icon",null,"default");
	}

	// метод локального дополнения с второй нотификацией (напоминагласом об истекании) для менеджера.
	private void SendManagerSecondNotification(Manager manager) {

		// check if manager null
		if(manager == null)
			return;
		// вычленяем время запуска менеджера
		TimeSpan time = TimeSpan.FromSeconds((ManagerWillFinishAtDate(manager, GameLoader.Instance.businesses[manager.businessName]) - DateTime.Now).TotalSeconds);
		// The second warning comes 4 hours after the manager's box is full, measured from the same
		// finish time as the first notice.
		time = time.Add(TimeSpan.FromHours(HOURS_BEFORE_SECOND_MANAGER_NOTIF));
		// получаем текст сообщения из менеджера БД.
		string textMessage = LanguageManager.Instance.GetTextValue("notificationManagerSecondWarning");
		
		LocalNotification.SendNotification(GetAndroidNotificationId(), time,
		                                   "Tapitalist",  textMessage, new Color32(255, 68, 68, 255), true, true, true, "app_icon",null,"default");
	}

	// метод для удаления нотификаций
	private void CancelNotifications()
	{
		// Besides the clear call, each tracked id is cancelled and the list is emptied, so stale
		// ids are not saved again on the next pause.
		LocalNotification.ClearNotifications();
		foreach (var iID in androidNotificationsId) {
			LocalNotification.CancelNotification(iID);
		}
		androidNotificationsId.Clear();
	}
	
	// метод вызываемый при паузе приложения.
	private void OnApplicationPause(bool pause) {
		if (pause) {
			// Scheduling is on by default; only a stored 0 turns it off, in which case nothing is
			// scheduled and the saved id list stays unchanged.
			if(PlayerPrefs.GetInt("notificSave",1) != 0){
				SendBusinessNotifications(GetBusinessDevelopment());
	
				// включение менеджера внутри пакета
				Manager thisMan = GetManagersFillingTime();
				// The same manager feeds both the finish notice and the later second warning; each
				// call returns early when no manager was found.
				SendManagerNotifications(thisMan);
	
				// локальная нотификация для 2х менеджера
				SendManagerSecondNotification(thisMan);
	
				// добавляем ежедневную награду
				SendDailyGiftNotification();
				
				SendTutorialNotifications ();
				
				// и последние пару напоминаний
				SendReminders();

				// This and every other Send call must come before the save below, because each one
				// appends its id to the list being stored.
				SendOilEventNotification();
				// сохраняем id в ключ
				SetScheduledNotificaions(androidNotificationsId);
			} // isActivated if
		} else {
			// On resume, everything scheduled during the pause is withdrawn.
			CancelNotifications ();
		}
		
	}

	private void SendTutorialNotifications() {
		// Tutorial notices are sent only while the tutorial has not passed
		// SecondLocation_RebuyGame; the two fire 3 and 12 hours after the pause.
		if(TutorialManager.Instance == null || TutorialManager.Instance.Step > TutorialManager.TutorialStep.SecondLocation_RebuyGame)
			return;

		string phraseInFirstNotification = LanguageManager.Instance.GetTextValue("notificationFirstTutorial");
		LocalNotification.SendNotification(GetAndroidNotificationId(), TimeSpan.FromSeconds(TIME_FOR_FIRST_TUTORIAL_NOTIF),
		                                   "Tapitalist", phraseInFirstNotification, new Color32(255, 68, 68, 255), true, true, true, 
		                                   "app_icon", null, "default");

		string phraseInSecondNotification = LanguageManager.Instance.GetTextValue("notificationSecondTutorial");
		LocalNotification.SendNotification(GetAndroidNotificationId(), TimeSpan.FromSeconds(TIME_FOR_SECOND_TUTORIAL_NOTIF),
		                                   "Tapitalist", phraseInSecondNotification, new Color32(255, 68, 68, 255), true, true, true, 
		                                   "app_icon", null, "default");
	}

	private void SendReminders() {
		// Runs for i = 1 and 2, giving reminders 24 and 48 hours after the pause.
		for (int i = 1; i < 3; ++ i) {
			string phraseInNotification = LanguageManager.Instance.GetTextValue("notificationReminder");
			LocalNotification.SendNotification(GetAndroidNotificationId(), TimeSpan.FromHours(24 * i),
			                                   "Tapitalist", phraseInNotification, new Color32(255, 68, 68, 255), true, true, true, 
			                                   "app_icon", null, "default");
		}
	}

	private void SendOilEventNotification() {
		// Skipped when there is no active event or when less than ALERT_START_TIME_SECONDS
		// remains.
		if(OilEventController.instance == null || 
		   !OilEventController.instance.isActive ||
		   (OilEventController.instance.secondsTillEndLeft < OilEventController.ALERT_START_TIME_SECONDS)
		   )
			return;

		// The notice fires when the remaining time drops to the alert threshold: with 5000 seconds
		// left and a 3600-second threshold it is due in 1400 seconds.
		long secondsLeft = OilEventController.instance.secondsTillEndLeft - OilEventController.ALERT_START_TIME_SECONDS;
		string phraseInNotification = LanguageManager.Instance.GetTextValue("notificationOilEventAlert");
		LocalNotification.SendNotification(GetAndroidNotificationId(), TimeSpan.FromSeconds(secondsLeft),
		                                   "Tapitalist", phraseInNotification, new Color32(255, 68, 68, 255), true, true, true, 
		                                   "app_icon", null, "default");
	}

	private int GetAndroidNotificationId()
	{
		// Unity's integer Range excludes its upper bound, so ids fall in 0 to int.MaxValue - 1.
		// Recording each id here is what lets CancelNotifications and the saved list find it
		// later.
		int newId = UnityEngine.Random.Range(0, int.MaxValue);
		androidNotificationsId.Add(newId);
		return newId;
	}
	
	private List<int> GetScheduledNotificaions()
	{
		// Reads the format written by SetScheduledNotificaions, turning "5|17" back into [5, 17];
		// a missing key gives an empty list.
		return PlayerPrefs.HasKey("AndroidNotificationIdList") 
			? PlayerPrefs.GetString("AndroidNotificationIdList").Split('|').Where(i => i != string.Empty).Select(int.Parse).ToList()  
				: new List<int>();
	}
	
	private void SetScheduledNotificaions(List<int> scheduledNotificaions)
	{
		PlayerPrefs.SetString("AndroidNotificationIdList", String.Join("|", scheduledNotificaions.Select(i => i.ToString()).ToArray()));
	}
}
