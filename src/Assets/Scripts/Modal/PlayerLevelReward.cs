/*
 * Shows the player level-up reward. Each enable sets the header to CurrentPlayerLevel + 1, reads
 * the reward from levels[CurrentPlayerLevel - 1], and enables the ad button only if an ad is
 * ready. The get button fades the modal out with gold particles. The ad button hands the reward to
 * Ads for doubling, and the static ads callback fades out on success or closes on failure. Neither
 * path changes the balance in this class.
 */
using UnityEngine;
using UnityEngine.UI;
using Tapitalist;

public class PlayerLevelReward : MonoBehaviour
{

    [SerializeField]
    private Text playerLevelText;
    [SerializeField]
    private Button getRewardButton;
    [SerializeField]
    private Button showAd;

    private long reward;

    [SerializeField]
    private ModalFadingBehaviour fadingScript;
    
    private void Awake()
    {
        // The button passes itself as the point the particles are emitted from.
        getRewardButton.onClick.AddListener(() => StartEmitting(getRewardButton.gameObject));
        showAd.onClick.AddListener(GetDoubleReward);

        fadingScript.fadingOver += CloseModal;

        Ads.rewardVideoFinished += AdsEventCompleted;
    }

    private void OnEnable()
    {
        fadingScript.ResetGroups();
        transform.position = new Vector3(0, Camera.main.transform.position.y, 10);

        playerLevelText.text = string.Format(SmartLocalization.LanguageManager.Instance.
            GetTextValue("newPlayerLevel_Header"), GameLoader.Instance.player.CurrentPlayerLevel + 1);


        // With CurrentPlayerLevel = 3, the header shows 4 and the reward comes from levels[2].
        reward = GameLoader.Instance.player.levels[GameLoader.Instance.player.CurrentPlayerLevel - 1].reward;

        getRewardButton.GetComponentInChildren<Text>().text = SmartLocalization.LanguageManager.Instance.
            GetTextValue("get") + "\n" + "$" + MyUtils.FormatMoney(reward);

        GetComponent<GraphicRaycaster>().enabled = true;


        GameResources.Instance.PlaySound(GameResources.SoundsType.Greeting);

        if (Ads.Instance.IsReady)
            showAd.interactable = true;
        else
            showAd.interactable = false;
    }
    
    private void StartEmitting(GameObject buttonToEmit)
    {
        fadingScript.StartFading(buttonToEmit);

        EventAggregator.ModalParticlesEmit.Publish(buttonToEmit.transform.
        position, ModalParticlesData.ParticlesTargertTransform.Gold);

    }

    /// <summary>
    /// Reached both when the fade finishes and when a video fails, and plays the click sound in
    /// both cases.
    /// </summary>
    private void CloseModal()
    {
        GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
        Camera.main.GetComponent<TouchCamera>().enabled = false;
        GameLoader.Instance.CloseModal();

    }


    private void GetDoubleReward()
    {
        GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
        Ads.Instance.DoubleRewardNewPlayerLevel(reward, GameAnalytics.RewardedVideoType.NewLevel);
    }

    /// <summary>
    /// Only NewLevel results are handled, since other modals share this static event.
    /// </summary>
    private void AdsEventCompleted(GameAnalytics.RewardedVideoType rewardType, bool isSuccessful)
    {
        if (rewardType == GameAnalytics.RewardedVideoType.NewLevel)
        {
            if (isSuccessful)
            {
                StartEmitting(showAd.gameObject);
            }
            else
            {
                CloseModal();
            }
            
        }
    }

    /// <summary>
    /// Both handlers are removed here because they were attached once in Awake.
    /// </summary>
    private void OnDestroy()
    {
        fadingScript.fadingOver -= CloseModal;
        Ads.rewardVideoFinished -= AdsEventCompleted;
    }
}
