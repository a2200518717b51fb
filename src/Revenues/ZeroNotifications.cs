/*
 * Raises a reset-progress notification once the collected stars reach what Zero requires. Awake
 * keeps the first instance as the singleton, and Start hooks AddStar to NewLevelStar.starRecieved.
 * AddStar does nothing until gameLevels[1] is activated and the tutorial has reached
 * TeachToResetGameProgress_1.
 */
using UnityEngine;
using Tapitalist;

public class ZeroNotifications : MonoBehaviour {

	[SerializeField]
	private NotificationsBehaviour iconScript;

	public event ManagerNotifications.BoolAction raiseNotification;		// event на наличие нотификации.

	private bool isNotificationRaised;										// выставлен ли флаг нотификации

	#region Singleton
	public static ZeroNotifications instance{ get; protected set;} // синглтон

	private void Awake() {
		if(instance == null) {
			instance = this;
		}else {
			Destroy(this);
		}
	}
	#endregion

	private const int NEEDED_STARTS_ZERO_0 = -3;

	private void Start(){
		NewLevelStar.starRecieved += AddStar;
		iconScript.Initialize();
	}

	public void AddStar() {
		if (GameLoader.Instance.gameLevels[1].activated != 1 || TutorialManager.Instance.Step < TutorialManager.TutorialStep.TeachToResetGameProgress_1)
			return;
		
		int needStars = Zero.Instance.CalculateNeededStars();
		// At step 0 the needed count must drop to -3 or lower, so -2 does nothing and -3 raises.
		// At later steps 0 or lower is enough.
		if (Zero.Instance.step > 0 && needStars <= 0 || Zero.Instance.step == 0 && needStars <= NEEDED_STARTS_ZERO_0) {
			RaiseNotification(true);
			// The tip is shown on every qualifying star, but the event fires only on the first
			// change.
			TipsController.Instance.ShowTip(TipsController.Tip.ResetGameProgress);
		}
	}

	public void RaiseNotification(bool isRaising) {
		if(isRaising == isNotificationRaised)
			return;
		
		isNotificationRaised = isRaising;
		
		if(raiseNotification != null)
			raiseNotification(isRaising);
	}

	public void ShowMenuNotification(bool isShow) { // выключает/включает меню Ноля
		iconScript.gameObject.SetActive(isShow);
	}

	private void OnDestroy(){
		NewLevelStar.starRecieved -= AddStar;
	}

	public bool isRaised{
		get{ return isNotificationRaised;}
	}
}
