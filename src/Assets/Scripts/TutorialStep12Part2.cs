/*
 * Runs a tutorial overlay that points at the managers menu button; clicking it finishes the
 * tutorial step, pushes the Managers screen and then hides UICanvas.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialStep12Part2 : MonoBehaviour
{
    [SerializeField]
    Animation grayAnimation;

    [SerializeField]
    Button managersMenuButton;

    void Start()
    {
        // The canvas is on the parent object, not on this one, so the camera is assigned there.
        transform.parent.GetComponent<Canvas>().worldCamera = Camera.main;

        managersMenuButton.onClick.AddListener(ManagersMenuButtonClicked);

        grayAnimation.Play();
    }

    void ManagersMenuButtonClicked()
    {
        GameResources.Instance.PlaySound(GameResources.SoundsType.Click);

        TutorialManager.Instance.DidFinishTutorialStep();
        
        Tapitalist.GameLoader.Instance.PushScreen((int)Tapitalist.ScreenName.Managers);
        UICanvas.Instance.gameObject.SetActive(false);
    }
}
