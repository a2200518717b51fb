/*
 * Runs a tutorial overlay that highlights the menu button; clicking it finishes the tutorial step
 * and opens the Menu screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialStep15Part1 : MonoBehaviour
{
    [SerializeField]
    Animation grayAnimation;
    [SerializeField]
    Button menuButton;

    void Start()
    {
        transform.parent.GetComponent<Canvas>().worldCamera = Camera.main;

        GameResources.Instance.PlaySound(GameResources.SoundsType.HelloTutorial);

        menuButton.onClick.AddListener(MenuButtonClicked);

        grayAnimation.Play();
    }

    void MenuButtonClicked()
    {
        // Raycasting on UICanvas is enabled before the canvas is hidden, so its buttons take
        // clicks once it is shown again.
        UICanvas.Instance.GetComponent<GraphicRaycaster>().enabled = true;

        GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
        TutorialManager.Instance.DidFinishTutorialStep();
        Tapitalist.GameLoader.Instance.PushScreen((int)Tapitalist.ScreenName.Menu);
        UICanvas.Instance.gameObject.SetActive(false);
    }
}
