/*
 * Runs a three-part tutorial about boosters. Start shows step 0, where the booster button
 * activates one percent booster and moves on to step 1. Step 1 opens the booster modal with a free
 * gold button that leads to step 2. In step 2 the next button grants extra boosters and finishes
 * the tutorial step. Each PlayStepN method shows only its own panel and attaches the listener for
 * its own button, so each listener is added only when its step is reached.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class TutorialStep5 : MonoBehaviour
{
    [SerializeField]
    Animation grayAnimation;

    [Header("Step0")]
    [SerializeField]
    GameObject step0;
    [SerializeField] 
    Text bubble0Text;
    [SerializeField] 
    Button boosterButton;

    [Header("Step1")]
    [SerializeField] 
    GameObject step1;
    [SerializeField] 
    Text bubble1Text;
    [SerializeField] 
    Button goldButton;

    [Header("Step2")]
    [SerializeField] 
    GameObject step2;
    [SerializeField] 
    Text bubble2Text;
    [SerializeField] 
    Button next2Button;

    void Start()
    {
        transform.parent.GetComponent<Canvas>().worldCamera = Camera.main;

        PlayStep0Animations();

        // Divides operatingTime by 60 and truncates it to an int for both bubble texts, e.g. 150
        // gives 2.5 and then 2.
        int operatingTime = (int)(Tapitalist.GameLoader.Instance.boosterPercent.operatingTime / 60f);

        bubble0Text.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("tutorial5_Text_1"), operatingTime);
        bubble1Text.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("tutorial5_Text_2"), operatingTime);
    }

    #region Step0

    void BoosterButtonClicked()
    {
        PlayStep1Animations();

        // The count is set to exactly 1 before activation, not added to, whatever the player held.
        Tapitalist.GameLoader.Instance.boosterPercent.Count = 1;
        Tapitalist.GameLoader.Instance.boosterPercent.Activate(false);
        UICanvas.Instance.ShowBooster(Tapitalist.GameLoader.Instance.boosterPercent, 1);

        GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
    }

    #endregion

    #region Step1

    void GoldButtonClicked()
    {
        PlayStep2Animations();

        GameResources.Instance.PlaySound(GameResources.SoundsType.SpendGold);
    }

    #endregion

    #region Step2

    void NextButtonClicked()
    {
        GameResources.Instance.PlaySound(GameResources.SoundsType.Click);

        // The boosters are initialized, then their counts raised, then the buttons refreshed, so
        // the buttons show the counts after AddBoosters.
        UICanvas.Instance.InitializeBoosters();
        AddBoosters();
        UICanvas.Instance.UpdateBoostersButtons();

        TutorialManager.Instance.DidFinishTutorialStep();
    }

    void AddBoosters()
    {
        // Adds 3 booster2X, 3 boosterPercent and 2 booster300Percents to the current counts.
        Tapitalist.GameLoader.Instance.booster2X.Count += 3;
        Tapitalist.GameLoader.Instance.boosterPercent.Count += 3;
        Tapitalist.GameLoader.Instance.booster300Percents.Count += 2;
    }

    #endregion

    #region Step0 Animations
    void PlayStep0Animations()
    {
        grayAnimation.Play();

        step0.SetActive(true);
        step1.SetActive(false);
        step2.SetActive(false);

        boosterButton.onClick.AddListener(BoosterButtonClicked);

        GameResources.Instance.PlaySound(GameResources.SoundsType.HelloTutorial);
    }
    #endregion

    #region Step1 Animations

    void PlayStep1Animations()
    {
        grayAnimation.Play();

        BoosterModalBase.SetBooster(Tapitalist.GameLoader.Instance.boosterPercent, true);
        ModalManager.Instance.Show(ModalName.Booster2XFaster, true);

        step0.SetActive(false);
        step1.SetActive(true);
        step2.SetActive(false);

        goldButton.onClick.AddListener(GoldButtonClicked);

        // The gold button is labelled with the localized "free" text; its click only plays a sound
        // and moves to step 2.
        goldButton.GetComponentInChildren<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("free");
    }

    #endregion

    #region Step2 Animations
    void PlayStep2Animations()
    {
        grayAnimation.Play();

        ModalManager.Instance.Show(ModalName.Booster2XFaster, false);
        // The booster modal is closed and UICanvas hidden before the step 2 panel is shown.
        UICanvas.Instance.gameObject.SetActive(false);

        step0.SetActive(false);
        step1.SetActive(false);
        step2.SetActive(true);

        next2Button.onClick.AddListener(NextButtonClicked);
    }
    #endregion
}
