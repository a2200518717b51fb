/*
 * Caches the Button component on its own game object at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendButtonCell : MonoBehaviour
{
	private Button button;

	private void Start()
	{
		button = GetComponent<Button> ();
	}

	private void ShowLocation()
	{
		
	}

}
