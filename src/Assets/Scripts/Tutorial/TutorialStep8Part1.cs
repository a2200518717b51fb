/*
 * Opens this tutorial step by greeting the player, loading location 0 and playing the dim
 * animation. The menu button completes the step and pushes the Menu screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialStep8Part1 : MonoBehaviour
{
	[SerializeField]
	private Animation grayAnimation;
	[SerializeField]
	private Button menuButton;

	void Start()
	{
		// The parent canvas must render through the main camera for this overlay to line up with
		// the scene.
		transform.parent.GetComponent<Canvas>().worldCamera = Camera.main;
		GameResources.Instance.PlaySound(GameResources.SoundsType.HelloTutorial);
		menuButton.onClick.AddListener(MenuButtonClicked);

		Tapitalist.GameLoader.Instance.LoadLocation(0);

		grayAnimation.Play();
	}

	private void MenuButtonClicked()
	{
		GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
		TutorialManager.Instance.DidFinishTutorialStep();
		Tapitalist.GameLoader.Instance.PushScreen((int)Tapitalist.ScreenName.Menu);
	}
}
