/*
 * Shows or hides this game object whenever the notification source chosen by notifType raises or
 * drops its flag. Subscribing waits until all three notification singletons exist, so Initialize
 * is retried from Awake, from OnEnable and from callers such as ManagerNotifications.Start.
 * isInitialized keeps the handler from being added twice when the object is re-enabled.
 */
using UnityEngine;

public class NotificationsBehaviour : MonoBehaviour {

	// список поведений нотификации
	public enum TypeOfNotification{ 
		managers,
		zero,
		treasures
	}

	[SerializeField]
	private TypeOfNotification notifType;
	private bool isInitialized;

	private void Awake() {
		Initialize();
	}

	public void Initialize(){
		if(isInitialized || ManagerNotifications.instance == null || ZeroNotifications.instance == null || TreasureNotifications.instance == null) {
			return;
		}
		
		isInitialized = true;
		switch (notifType) {
		case TypeOfNotification.managers:
			ManagerNotifications.instance.raiseNotification += SwitchState;
			break;
		case TypeOfNotification.zero:
			ZeroNotifications.instance.raiseNotification += SwitchState;
			break;
		case TypeOfNotification.treasures:
			TreasureNotifications.instance.raiseNotification += SwitchState;
			// Treasure icons are set to the current flag straight away instead of waiting for the
			// next event.
			CheckTreasureState();
			break;
		}
	}

	private void OnEnable(){
		Initialize();
	}

	public void SwitchState(bool isOn){
		if(gameObject != null){
			gameObject.SetActive(isOn);
		}
	}

	public void CheckTreasureState(){
		SwitchState(TreasureNotifications.instance.isRaised);
	}

	private void OnDestroy(){
		ManagerNotifications.instance.raiseNotification -= SwitchState;
		ZeroNotifications.instance.raiseNotification -= SwitchState;
		TreasureNotifications.instance.raiseNotification -= SwitchState;
	}
}
