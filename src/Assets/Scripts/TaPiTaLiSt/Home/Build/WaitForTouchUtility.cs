/*
 * Turns a long press on a building into a re-selection. OnMouseDown arms the press only when no
 * friend's homestead is shown, input isn't paused and exactly one touch is down. While the press
 * is held, Update adds frame time, and past 0.8 seconds it calls ReSelect once on the parent
 * BuildingBehaviour.
 */
using UnityEngine;

public class WaitForTouchUtility : MonoBehaviour {
    private BuildingBehaviour parentScript;
    private bool pressed;
    private bool isInitialized;
    private float timer;
    private float longPressTime = 0.8f;

    void Awake() {
        Initializator();
    }

    /// <summary>
    /// isInitialized makes sure the parent lookup runs once, even though both Awake and OnMouseDown
    /// call this.
    /// </summary>
    void Initializator() {
        if (isInitialized)
            return;
        isInitialized = true;
        parentScript = GetComponentInParent<BuildingBehaviour>();
    }

    void Update() {
        if (pressed) {
            if (TileController.CheckMovingAbility()) {
                timer += Time.deltaTime;
                if (timer > longPressTime) {
                    timer = 0;
                    pressed = false;
                    parentScript.ReSelect();
                }
            } else {
                // Lifting the press or adding a second touch cancels it and resets the timer.
                pressed = false;
                timer = 0;
            }
            
        }
    }

    void OnMouseDown() {
        Initializator();
        if (!UIHomeLocation.Instance.isShowingFriendLoc && !HomeManager.Instance.PauseInput && TileController.CheckMovingAbility())
            pressed = true;
        else
            pressed = false;
    }

}
