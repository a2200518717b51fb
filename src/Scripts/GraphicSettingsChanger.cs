/*
 * Holds an inspector-chosen screen kind and checks it on Awake.
 */
using UnityEngine;

public class GraphicSettingsChanger : MonoBehaviour
{
	private enum Screens
	{
		homelocation,
		gameplatScreen
	}

	[SerializeField]
	private Screens currentScreen;

	private void Awake()
	{
		if (currentScreen == Screens.homelocation) {
		}
	}
}
