/*
 * Runs a one-button tutorial overlay: on start it binds its canvas to the main camera, hooks the
 * next button and plays the gray animation, and a click plays a sound, reports the tutorial step
 * finished and hides UICanvas.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialResetGameProgress_Special : MonoBehaviour
{
    [SerializeField]
    Animation grayAnimation;
    [SerializeField]
    Button nextButton;

    Vector2 managPos_1 = new Vector2(0, -24.8f);
    Vector2 managPos_2 = new Vector2(0, -49.9f);
    Vector2 managPos_3 = new Vector2(0, -68.6f);

    void Start()
    {
        transform.GetComponent<Canvas>().worldCamera = Camera.main;

        nextButton.onClick.AddListener(NextMenuButtonClicked);

        grayAnimation.Play();
    }

    void NextMenuButtonClicked()
    {
        GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
        TutorialManager.Instance.DidFinishTutorialStep();

        UICanvas.Instance.gameObject.SetActive(false);
    }
}
