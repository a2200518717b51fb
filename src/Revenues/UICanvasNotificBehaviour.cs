/*
 * Drives a canvas element that is visible while its notification sources are raised. For the
 * treasures type that source is the treasure notifications; for any other type, either the manager
 * or the zero flag is enough. Each event only triggers a re-read of the sources' isRaised flags,
 * so the bool carried by the event plays no part.
 */
using UnityEngine;

public class UICanvasNotificBehaviour : MonoBehaviour {
	[SerializeField]
	private NotificationsBehaviour.TypeOfNotification typeOfNotification;
	private GameObject thisGameobject;
	private bool isInitialized;

	private void OnEnable(){
		Initialize();
	}

	public void Initialize(){
		// The ternary binds more loosely than ||, so for non-treasure types both the manager and
		// zero singletons must exist before initialization goes ahead.
		if(isInitialized || (typeOfNotification == NotificationsBehaviour.TypeOfNotification.treasures ? TreasureNotifications.instance == null : ManagerNotifications.instance == null || ZeroNotifications.instance == null)){
			return;
		}
		
		isInitialized = true;
		gameObject.SetActive(true);
		thisGameobject = gameObject;

		switch (typeOfNotification) {
		case NotificationsBehaviour.TypeOfNotification.treasures:
			TreasureNotifications.instance.raiseNotification += RecieveState;
			break;
		default:
			ManagerNotifications.instance.raiseNotification += RecieveState;
			ZeroNotifications.instance.raiseNotification += RecieveState;
			break;
		}

		// Syncs visibility once right after subscribing; the true argument does not affect the
		// result.
		RecieveState(true);
	}

	private void RecieveState(bool isOn){
		switch (typeOfNotification) {
		case NotificationsBehaviour.TypeOfNotification.treasures:
			SwitchStateTreasure();
			break;
		default:
			SwitchStateDefault();
			break;
		}
	}

	private void SwitchStateDefault(){
		if(thisGameobject != null){
			thisGameobject.SetActive(ManagerNotifications.instance.isRaised || ZeroNotifications.instance.isRaised);
		}
	}

	private void SwitchStateTreasure(){
		if(thisGameobject != null){
			thisGameobject.SetActive(TreasureNotifications.instance.isRaised);
		}
	}

	private void OnDestroy(){
		switch (typeOfNotification) {
		case NotificationsBehaviour.TypeOfNotification.treasures:
			TreasureNotifications.instance.raiseNotification -= RecieveState;
			break;
		default:
			ManagerNotifications.instance.raiseNotification -= RecieveState;
			ZeroNotifications.instance.raiseNotification -= RecieveState;
			break;
		}
	}
}
