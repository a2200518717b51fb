/*
 * Keeps one shared flag saying whether a treasure notification is raised, and tells listeners
 * through raiseNotification when it changes. Awake keeps the first instance as the singleton and
 * subscribes to Treasure.TimeExpired, so every expiry raises the flag. Start initializes the icon
 * scripts and raises the flag at once if any loaded treasure is ReadyToSearch or Ready.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TreasureNotifications : MonoBehaviour {

	private bool isNotificationRaised;
	private bool isInitialized;
	[SerializeField]
	private List<NotificationsBehaviour> iconsScripts;

	#region Singleton
	public static TreasureNotifications instance{ get; protected set;}

	private void Awake() {
		if(instance == null) {
			instance = this;
			Initialize();
		}else {
			// Destroy(this) removes only this duplicate component, not its GameObject.
			Destroy(this);	
		}
	}
	#endregion

	public void Initialize(){
		if(isInitialized){
			return;
		}
		
		// Set before subscribing, so a repeated call cannot add the handler twice.
		isInitialized = true;
		Treasure.TimeExpired += NewTreasureEvent;
	}

	private void Start() {
		for (int i = 0; i < iconsScripts.Count; i++) {
			if(iconsScripts[i] != null){
				iconsScripts[i].Initialize();
			}
		}

		//Проверка треасуров (Нотификация)
		if (Tapitalist.GameLoader.Instance != null) {
			foreach (Treasure tr in Tapitalist.GameLoader.Instance.stuffTreasures.Values) {
				if (tr.State == Treasure.TreasureState.ReadyToSearch || tr.State == Treasure.TreasureState.Ready) {
					RaiseNotification(true);
					// One ready treasure is enough, so the scan stops at the first.
					return;
				}
			}
		}
	}

	private void InitializeIcons() {
		for (int i = 0; i < iconsScripts.Count; ++ i)
			if (iconsScripts[i] != null)
				iconsScripts[i].Initialize();
	}

	public void NewTreasureEvent(object sender, EventArgs e) {
		RaiseNotification(true);
	}

	public void RaiseNotification(bool isRaising) {
		// Calls with the current value are ignored, so listeners only see real changes.
		if(isRaising == isNotificationRaised)
			return;

		isNotificationRaised = isRaising;

		if(raiseNotification != null)
			raiseNotification(isRaising);
	}

	private void OnDestroy() {
		Treasure.TimeExpired -= NewTreasureEvent;
	}

	public event ManagerNotifications.BoolAction raiseNotification;
	public bool isRaised{ get { return isNotificationRaised; } }
}
