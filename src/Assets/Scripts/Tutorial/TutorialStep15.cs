/*
 * Shows a booster tutorial panel. Start plays the greeting sound and the gray animation and wires
 * the booster button, whose click plays the gold-spend sound and reports the step finished to
 * TutorialManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialStep15 : MonoBehaviour {

    [SerializeField]
    private Animation grayAnimation;
    [SerializeField]
    private Button boosterButton;
    [SerializeField]
    private Text bubbleText;

    void Start()
    {
        transform.parent.GetComponent<Canvas>().worldCamera = Camera.main;

        boosterButton.onClick.AddListener(BoosterButtonClicked);
        PlayStep0Animations();
    }

    void BoosterButtonClicked()
    {
        // Only the sound is played here; the step ends on the first click.
        GameResources.Instance.PlaySound(GameResources.SoundsType.SpendGold);
        TutorialManager.Instance.DidFinishTutorialStep();
    }

    #region Animations

    void PlayStep0Animations()
    {
        GameResources.Instance.PlaySound(GameResources.SoundsType.HelloTutorial);
        grayAnimation.Play();
    }

    #endregion

}
