/*
 * Runs a tutorial overlay that highlights the zero menu button; clicking it finishes the tutorial
 * step and pushes the Zero screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialStep15Part2 : MonoBehaviour
{
    [SerializeField]
    Animation grayAnimation;
    [SerializeField]
    Button zeroMenuButton;

    Vector2 managPos_1 = new Vector2(0, -24.8f);
    Vector2 managPos_2 = new Vector2(0, -49.9f);
    Vector2 managPos_3 = new Vector2(0, -68.6f);

    void Start()
    {
        transform.parent.GetComponent<Canvas>().worldCamera = Camera.main;

        zeroMenuButton.onClick.AddListener(ZeroMenuButtonClicked);

        grayAnimation.Play();
    }

    void ZeroMenuButtonClicked()
    {
        // Level 0 gets a star only if it has none: a player with 0 stars ends with 1, while one
        // with 2 keeps 2. This happens before the Zero screen is pushed.
        if (Tapitalist.GameLoader.Instance.gameLevels[0].Stars == 0)
        {
            Tapitalist.GameLoader.Instance.gameLevels[0].Stars++;
        }

        GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
        TutorialManager.Instance.DidFinishTutorialStep();
        Tapitalist.GameLoader.Instance.PushScreen((int)Tapitalist.ScreenName.Zero);

        UICanvas.Instance.gameObject.SetActive(false);
    }
}
