/*
 * Shows the free-gold modal, which offers a rewarded ad for the free gold amount. A static
 * instance is kept, and a later copy destroys its own object. On enable the modal fills in the
 * amount and bubble text, moves itself in front of the camera and enables the ad button only if an
 * ad is ready. A successful FreeGold ad result starts the fade and a particle burst, and the end
 * of the fade closes the modal; a failed result closes it at once.
 */
using UnityEngine;
using UnityEngine.UI;
using Tapitalist;

public class FreeGold : MonoBehaviour
{
    static FreeGold _instance;
    public static FreeGold Instance
    {
        get { return _instance; }
    }

    [SerializeField]
    Button closeButton;

    [SerializeField]
    Button showAdButton;

    [SerializeField]
    Text goldAmount;

    [SerializeField]
    Text bubbleText;

    [SerializeField]
    ModalFadingBehaviour fadingScript;

    /// <summary>
    /// True until an ad is requested; it picks between the modal-closed sound and a click when
    /// closing.
    /// </summary>
    bool _playCloseSound = true;

    void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            _instance = this;
        }
        // The modal is closed either by its button or by the end of the fade that follows a
        // successful ad.
        fadingScript.fadingOver += CloseModal;
        Ads.rewardVideoFinished += AdsEventCompleted;
        
        closeButton.onClick.AddListener(CloseModal);
        showAdButton.onClick.AddListener(ShowAd);
    }


    void OnEnable()
    {
        _playCloseSound = true;
        fadingScript.ResetGroups();
        goldAmount.text = Player.FREE_GOLD_AMOUNT.ToString();
        bubbleText.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("freeGold_Text"),
            Player.FREE_GOLD_AMOUNT
            );
        // Centres the modal on the camera's current height at z 10.
        transform.position = new Vector3(0f, Camera.main.transform.position.y, 10f);
        GameResources.Instance.PlaySound(GameResources.SoundsType.ModalOpened);

        // Readiness is checked only on enable, so the button keeps this state while the modal
        // stays open.
        if (Ads.Instance.IsReady)
        {
            showAdButton.interactable = true;
        }
        else
        {
            showAdButton.interactable = false;
        }
    }

    void CloseModal()
    {
        GameLoader.Instance.CloseModal();
        if (_playCloseSound)
            GameResources.Instance.PlaySound(GameResources.SoundsType.ModalClosed);
        else
            GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
    }

    void StartFading(GameObject buttonToEmit)
    {
        fadingScript.StartFading(buttonToEmit);
        EventAggregator.ModalParticlesEmit.Publish(buttonToEmit.transform.position,
            ModalParticlesData.ParticlesTargertTransform.BottomLeft);
    }

    void ShowAd()
    {
        Ads.Instance.FreeGoldAd(GameAnalytics.RewardedVideoType.FreeGold);
        // Any later close plays a click instead of the modal-closed sound.
        _playCloseSound = false;
    }
    void AdsEventCompleted(GameAnalytics.RewardedVideoType rewardType, bool isSuccessful)
    {
        // The ad event is static and shared, so results for other reward types are ignored.
        if (rewardType == GameAnalytics.RewardedVideoType.FreeGold)
        {
            if (isSuccessful)
            {
                StartFading(showAdButton.gameObject);
            }
            else
            {
                CloseModal();
            }
        }
    }

    void OnDestroy()
    {
        // Detaching keeps the static ad event from calling into a destroyed modal.
        fadingScript.fadingOver -= CloseModal;
        Ads.rewardVideoFinished -= AdsEventCompleted;
    }
}
