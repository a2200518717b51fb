/*
 * Relays AnimationEventEmitted calls to animationEvent subscribers, doing nothing when none exist.
 */
using UnityEngine;

public class AnimationEvent : MonoBehaviour {
	
	public event System.Action animationEvent;
	public void AnimationEventEmitted(){
		if (animationEvent != null)
			animationEvent ();
	}
}
