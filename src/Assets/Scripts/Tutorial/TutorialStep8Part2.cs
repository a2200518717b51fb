/*
 * Runs a tutorial step where only the managers menu button responds. Start points the parent
 * canvas at the main camera and turns off raycasts on the player info screen. The click turns them
 * back on, completes the step and opens the Managers screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialStep8Part2 : MonoBehaviour {

	[SerializeField]
	private Animation grayAnimation;
	[SerializeField]
	private Button managersMenuButton;

	void Start ()
	{
		transform.parent.GetComponent<Canvas>().worldCamera = Camera.main;
		managersMenuButton.onClick.AddListener(ManagersMenuButtonClicked);

		GameObject.Find("PlayerInfoScreen").GetComponent<GraphicRaycaster>().enabled = false;
	}

	private void ManagersMenuButtonClicked()
	{
		GameObject.Find("PlayerInfoScreen").GetComponent<GraphicRaycaster>().enabled = true;
		GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
		TutorialManager.Instance.DidFinishTutorialStep();
		Tapitalist.GameLoader.Instance.PushScreen((int)Tapitalist.ScreenName.Managers);
	}
}
