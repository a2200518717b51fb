/*
 * Rewards the focused location's newest star. Each time the modal is enabled, the reward for the
 * current star count goes straight into the balance and starRecieved is raised. Then stars 1 up to
 * Stars are animated, and after a delay the particle effect is moved onto the newest star and
 * replayed. The plain button fades the modal out with gold particles. The double button asks Ads
 * for a rewarded video, and the static ads callback either fades out on success or closes at once
 * on failure. The modal is closed by CloseModal, which runs when the fade reports it is over.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Tapitalist;

public sealed class NewLevelStar : MonoBehaviour
{

    [SerializeField]
    private Button rewardButton;
    [SerializeField]
    private Button doubleRewardButton;

    [SerializeField]
    private Image star1;
    [SerializeField]
    private Image star2;
    [SerializeField]
    private Image star3;

    [SerializeField]
    private Animator star1Animator;
    [SerializeField]
    private Animator star2Animator;
    [SerializeField]
    private Animator star3Animator;

    [SerializeField]
    private ParticleSystem[] starEffect;
    [SerializeField]
    private RectTransform starEffectRect;

    private long reward;

    [SerializeField]
    private ModalFadingBehaviour fadingScript;

    /// <summary>
    /// Seconds that WaitForParticlesRoutine waits after starting the star animation before it calls
    /// PlayParticles.
    /// </summary>
    private float timeToStartParticles = 0.8833333f;

    /// <summary>
    /// Raised once per enable, after the reward has been added to the balance.
    /// </summary>
    public static event Tapitalist.GameLoader.SimpleAction starRecieved;

    private void Awake()
    {
        rewardButton.onClick.AddListener(Reward);
        doubleRewardButton.onClick.AddListener(GetDoubleReward);

        fadingScript.fadingOver += CloseModal;

        // Ads.rewardVideoFinished is static, so this subscription outlives the modal and is
        // removed in OnDestroy.
        Ads.rewardVideoFinished += AdsEventCompleted;
    }

    private void OnEnable()
    {
        fadingScript.ResetGroups();

        transform.position = new Vector3(0, Camera.main.transform.position.y, 10);

        GetComponent<GraphicRaycaster>().enabled = true;

        // starLevels is indexed from zero. With Stars = 2 the reward comes from starLevels[1].
        reward = GameLoader.Instance.gameLevels[GameLoader.Instance.currentLocationFocus].
            starLevels[GameLoader.Instance.gameLevels[GameLoader.Instance.currentLocationFocus].Stars - 1].reward;

        // The money is credited on opening, so the plain Reward button adds nothing more. The same
        // amount is what gets passed to Ads for doubling.
        GameLoader.Instance.player.Balance += reward;

        rewardButton.GetComponentInChildren<Text>().text = SmartLocalization.LanguageManager.Instance.
            GetTextValue("get") + "\n" + "$" + MyUtils.FormatMoney(reward);


        // The double button reflects whether an ad is ready only at the moment the modal opens.
        if (Ads.Instance.IsReady)
            doubleRewardButton.interactable = true;
        else
            doubleRewardButton.interactable = false;

        if (starRecieved != null)
            starRecieved();


        // With 1 star, stars 2 and 3 are hidden. With 2, only star 3 is hidden. With 3, all are
        // shown. In each case only the newest star's animator is enabled, and counts outside 1 to
        // 3 match no case.
        switch(GameLoader.Instance.gameLevels[GameLoader.Instance.currentLocationFocus].Stars)
        {
            case 1:
                

                StartCoroutine(WaitForParticlesRoutine(1));

                star1Animator.enabled = true;
                star2Animator.gameObject.SetActive(false);
                star3Animator.gameObject.SetActive(false);

                break; 
            case 2:

                

                star1Animator.enabled = false;
                star3Animator.enabled = false;

                star2Animator.enabled = true;

                star3Animator.gameObject.SetActive(false);
                star2Animator.gameObject.SetActive(true);

                StartCoroutine(WaitForParticlesRoutine(2));
                break;
            case 3:
            {
                star3Animator.enabled = true;

                star3Animator.gameObject.SetActive(true);

                StartCoroutine(WaitForParticlesRoutine(3));
                star1Animator.gameObject.SetActive(true);
                star1Animator.enabled = false;
                star2Animator.gameObject.SetActive(true);
                star2Animator.enabled = false;

            }
                break;

        }

        GameResources.Instance.PlaySound(GameResources.SoundsType.Greeting);

    }



    private void Reward()
    {
        GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
        StartFading(rewardButton.gameObject);
    }

    private void GetDoubleReward()
    {
        GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
        Ads.Instance.DoubleRewardNewStar(reward, GameAnalytics.RewardedVideoType.DoubleRewardNewStar);
    }

    private void StartFading(GameObject buttonToEmit)
    {
        fadingScript.StartFading(buttonToEmit);
        EventAggregator.ModalParticlesEmit.Publish(buttonToEmit.transform.
        position, ModalParticlesData.ParticlesTargertTransform.Gold);
    }

    private void CloseModal()
    {
        Camera.main.GetComponent<TouchCamera>().enabled = false;
        GameLoader.Instance.CloseModal();

    }

    /// <summary>
    /// The first yield waits one frame so the SetActive and enabled changes made in OnEnable take
    /// effect before Play is called. Earlier stars get a fixed x scale: -1 for star 1 and 1 for
    /// star 2.
    /// </summary>
    private IEnumerator WaitForParticlesRoutine(int starIndex)
    {
        yield return null;

        switch(starIndex)
        {
            case 1:
                {
                    star1Animator.Play("StarFull2");
                    break;
                }
            case 2:
                {
                    star1Animator.GetComponent<RectTransform>().localScale
                    = new Vector3(-1.0f, 1.0f, 1.0f);

                    star2Animator.Play("StarFull2");
                    break;
                }
            case 3:
                {
                    star1Animator.GetComponent<RectTransform>().localScale
                    = new Vector3(-1.0f, 1.0f, 1.0f);

                    star2Animator.GetComponent<RectTransform>().localScale
                    = new Vector3(1.0f, 1.0f, 1.0f);

                    star3Animator.Play("StarFull2");
                    break;
                }
        }

        yield return new WaitForSeconds(timeToStartParticles);
        PlayParticles(starIndex);
    }

    /// <summary>
    /// Anchors the effect at the top-left, top-centre or top-right of its parent for stars 1, 2 or
    /// 3. It then copies that star's anchored position and rotation. Stop before Play restarts any
    /// emission still running.
    /// </summary>
    private void PlayParticles(int starIndex)
    {
        switch (starIndex)
        {
            case 1:
                {
                    starEffectRect.anchorMax = new Vector2(0f, 1f);
                    starEffectRect.anchorMin = new Vector2(0f, 1f);
                    starEffectRect.anchoredPosition
                    = star1Animator.GetComponent<RectTransform>().anchoredPosition;

                    starEffectRect.localRotation
                    = star1Animator.GetComponent<RectTransform>().localRotation;
                    break;
                }
            case 2:
                {
                    starEffectRect.anchorMax = new Vector2(0.5f, 1f);
                    starEffectRect.anchorMin = new Vector2(0.5f, 1f);
                    starEffectRect.anchoredPosition
                    = star2Animator.GetComponent<RectTransform>().anchoredPosition;

                    starEffectRect.localRotation
                    = star2Animator.GetComponent<RectTransform>().localRotation;
                    break;
                }
            case 3:
                {
                    starEffectRect.anchorMax = new Vector2(1f, 1f);
                    starEffectRect.anchorMin = new Vector2(1f, 1f);
                    starEffectRect.anchoredPosition
                    = star3Animator.GetComponent<RectTransform>().anchoredPosition;

                    starEffectRect.localRotation
                    = star3Animator.GetComponent<RectTransform>().localRotation;
                    break;
                }
        }

        for (int i = 0; i < starEffect.Length; i++)
        {
            starEffect[i].Stop();
            starEffect[i].Play();
        }
    }

    /// <summary>
    /// Other modals also listen to this static event, so only DoubleRewardNewStar results are
    /// handled. A failed video closes the modal with no fade and no particles.
    /// </summary>
    private void AdsEventCompleted(GameAnalytics.RewardedVideoType rewardType, bool isSuccessful)
    {
        if (rewardType == GameAnalytics.RewardedVideoType.DoubleRewardNewStar)
        {
            if (isSuccessful)
            {
                StartFading(doubleRewardButton.gameObject);
            }
            else
            {
                CloseModal();
            }

        }
    }

    private void OnDestroy()
    {
        fadingScript.fadingOver -= CloseModal;
        Ads.rewardVideoFinished -= AdsEventCompleted;
    }
}
