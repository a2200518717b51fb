/*
 * Returns true only when the pointer is over UI and the EventSystem's currently selected object
 * has a Button component.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public static class UIClickChecker
{
	public static bool WasAButton ()
	{
		GameObject pointCasterObject = EventSystem.current.currentSelectedGameObject;
		if (EventSystem.current.IsPointerOverGameObject () && pointCasterObject) {
			return pointCasterObject.GetComponent<Button> () != null;
		}

		return false;
	}
}
