/*
 * Runs a one-step tutorial in which the player speeds up the CoffeeHouse business at no cost.
 * Start hooks the gold button, labels it with ACCELERATION_PRICE and plays the intro; the click
 * sets that business's timer to 0 and finishes the tutorial step.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class TutorialStep6 : MonoBehaviour
{
    [SerializeField]
    Animation grayAnimation;

    const int ACCELERATION_PRICE = 0;

    #region Step0
    [Header("Step0")]
    [SerializeField]
    GameObject step0;
    [SerializeField]
    Text bubble0Text;
    [SerializeField]
    Button goldButton;

    #endregion

    void Start()
    {
        transform.parent.GetComponent<Canvas>().worldCamera = Camera.main;

        goldButton.onClick.AddListener(GoldButtonClicked);

        // The label shows the price constant, so with 0 the button reads "0".
        goldButton.GetComponentInChildren<Text>().text = ACCELERATION_PRICE.ToString();

        PlayStep0Animations();
    }

    #region Step0
    void GoldButtonClicked()
    {
        Tapitalist.GameLoader.Instance.businesses[Tapitalist.Business.Name.CoffeeHouse].timer = 0;

        GameResources.Instance.PlaySound(GameResources.SoundsType.SpendGold);

        TutorialManager.Instance.DidFinishTutorialStep();
    }

    void PlayStep0Animations()
    {
        GameResources.Instance.PlaySound(GameResources.SoundsType.HelloTutorial);
        grayAnimation.Play();
    }
    #endregion
}
