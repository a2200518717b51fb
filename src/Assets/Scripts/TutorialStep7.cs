/*
 * Runs a four-stage tutorial in which only one of the step0–step3 objects is active at a time.
 * Next leads from the greeting to a swipe prompt. A long enough downward drag moves the camera,
 * and once TouchCamera's move has finished, location 1 and the buy prompt are shown. Buy opens the
 * purchase modal, and Pay turns the CarPress business to Level1, reports the step finished and
 * hides the modal and the main UI canvas.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Events;

public class TutorialStep7 : MonoBehaviour
{
    [SerializeField]
    Animation grayAnimation;
	
	[Header("Step0")]
    [SerializeField] 
    GameObject step0;
    [SerializeField] 
    Button nextButton;
    [SerializeField] 
    Text bubble0Text;
	
    [Header("Step1")]
    [SerializeField] 
    GameObject step1;
    [SerializeField]  
    Text bubble1Text;

    #region SwipeData
    [SerializeField]
    GameObject swipeObject;
    /// <summary>
    /// Gates swipe detection in Update: set only when stage 1 starts and cleared as soon as a
    /// qualifying swipe ends, so later drags do nothing.
    /// </summary>
    bool isSwiping;

    /// <summary>
    /// The y components are stored as a fraction of screen height so the threshold is the same at
    /// any resolution; x stays in pixels and is never compared.
    /// </summary>
    Vector2 startPosition;
    Vector2 endPosition;

    /// <summary>
    /// A drag must fall by more than 20% of the screen height: on a 1000 px screen, pressing at y
    /// 700 and releasing at 450 gives 0.70 - 0.45 = 0.25, which passes.
    /// </summary>
    const float VALUE_TO_CHANGE_LOCATION = 0.2f;

    TouchCamera cameraScript;
    #endregion
	
    [Header("Step2")]
    [SerializeField] 
    GameObject step2;
    [SerializeField] 
    Text bubble2Text;
    [SerializeField] 
    Button buyBusinessButton;

    [Header("Step2")]
    [SerializeField] 
    GameObject step3;
    [SerializeField] 
    Text bubble3Text;
    [SerializeField] 
    Button payBacksButton;

    /// <summary>
    /// Set once in Start; both the Pay button label and the purchase in PayBacksButtonClicked read
    /// this business.
    /// </summary>
    Tapitalist.Business business;

    void Start()
    {
        transform.parent.GetComponent<Canvas>().worldCamera = Camera.main;

        cameraScript = Camera.main.GetComponent<TouchCamera>();
        business = Tapitalist.GameLoader.Instance.businesses[Tapitalist.Business.Name.CarPress];

        PlayStep0Animations();
    }

    void Update()
    {
        if (isSwiping)
        {
            // Press and release arrive on different frames, so the start point is kept in a field
            // between them.
            if (Input.GetMouseButtonDown(0))
                startPosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y / Screen.height);

            if (Input.GetMouseButtonUp(0))
            {
                endPosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y / Screen.height);

                // Screen y grows upward, so only a drag from higher to lower passes; an upward
                // drag gives a negative difference.
                if (startPosition.y - endPosition.y > VALUE_TO_CHANGE_LOCATION)
                {
                    isSwiping = false;
                    cameraScript.TutorialCameraMove();
                    // The coroutine waits for the camera move started on the line above before the
                    // next stage is shown.
                    StartCoroutine(CameraMovingRoutine());
                }
            }
        }
    }

    #region Step1
    void BuyBusinessButtonClicked()
    {
        PlayStep3Animations();

        GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
    }
    #endregion

    #region Step2
    void PayBacksButtonClicked()
    {
        // The business is opened directly at Level1, marked as paid once, and counted toward its
        // level's activated businesses.
        business.state = Tapitalist.Business.State.Level1;
        business.backsPaid = 1;
        Tapitalist.GameLoader.Instance.gameLevels[business.gameLevel].ActivatedBusinesses++;

        BusinessRetriever.Instance.GetBusinessWrapperByName(business.name).ActivateState(business.state, true, false, false);

        TutorialManager.Instance.DidFinishTutorialStep();

        GameResources.Instance.PlaySound(GameResources.SoundsType.SpendBucks);

        #region Update Data

        ModalManager.Instance.Show(ModalName.BuyBusinessModal1, false);
        Tapitalist.GameLoader.Instance.player.Balance = Tapitalist.GameLoader.Instance.player.Balance;

        // The main UI canvas is deactivated after the modal is hidden.
        UICanvas.Instance.gameObject.SetActive(false);
        #endregion
    }
    #endregion

    void NextButtonClicked()
    {
        GameResources.Instance.PlaySound(GameResources.SoundsType.Click);

        PlayStep1Animations();
    }

    #region Step0 Animations
    void PlayStep0Animations()
    {
        GameResources.Instance.PlaySound(GameResources.SoundsType.HelloTutorial);

        step0.SetActive(true);
        step1.SetActive(false);
        step2.SetActive(false);
        step3.SetActive(false);

        grayAnimation.Play();

        int locationToMove = 0;

        Tapitalist.GameLoader.Instance.LoadLocation(locationToMove);
        // The canvas parent is lifted by 480 per location index: location 0 gives y 0, and
        // location 1 gives 480 in PlayStep2Animations.
        transform.parent.position = new Vector3(0, locationToMove * 480, 30);

        // PlayStep0Animations runs only from Start, so the Next listener is added once.
        nextButton.onClick.AddListener(NextButtonClicked);
    }
    #endregion

    #region Step1 Animations
    void PlayStep1Animations()
    {
        step0.SetActive(false);
        step1.SetActive(true);
        isSwiping = true;
    }
    #endregion

    #region Step2 Animations

    IEnumerator CameraMovingRoutine()
    {
        // TouchCamera clears movingRoutine when its move ends; until then this check yields every
        // frame.
        yield return new WaitUntil(() => cameraScript.movingRoutine == null);
        PlayStep2Animations();
        yield break;
    }

    void PlayStep2Animations()
    {
        int locationToMove = 1;
        Tapitalist.GameLoader.Instance.LoadLocation(locationToMove);
        transform.parent.position = new Vector3(0, locationToMove * 480, 30);

        grayAnimation.Play();

        step1.SetActive(false);
        step2.SetActive(true);

        buyBusinessButton.onClick.AddListener(BuyBusinessButtonClicked);

        // Hides a nested object of the CarPress wrapper found by child index, so reordering that
        // hierarchy changes what is hidden.
        BusinessRetriever.Instance.GetBusinessWrapperByName(business.name).transform.GetChild(1).GetChild(0).gameObject.SetActive(false);
    }
    #endregion

    #region Step3 Animations

    void PlayStep3Animations()
    {
        grayAnimation.Play();

        ModalManager.Instance.Show(ModalName.BuyBusinessModal1, true);

        step2.SetActive(false);
        step3.SetActive(true);

        // The label is the localized "payCash" text, a line break, then the business's formatted
        // opening price followed by " $".
        payBacksButton.GetComponentInChildren<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("payCash") + "\n" + Tapitalist.MyUtils.FormatMoney(business.openingPriceBacks) + " $";
        payBacksButton.onClick.AddListener(PayBacksButtonClicked);
    }

    #endregion
}
