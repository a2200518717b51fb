/*
 * Shows the welcome-back reward read from the game loader and pays it out either through the plain
 * button or after a rewarded ad finishes. Both paths end in Close, which credits the balance and
 * starts the fading script. That script's fadingOver event then closes the modal through the game
 * loader. Ad results arrive on a static event, so the handler is added in Awake and removed in
 * OnDestroy.
 */
using Tapitalist;
using UnityEngine;
using UnityEngine.UI;

public class GreetingModal : ModalBase
{
    [SerializeField] Text rewardText;
    [SerializeField] Button gatherButton;
    [SerializeField] Button getDoubleReward;
    [SerializeField] ModalFadingBehaviour fadingScript;
    long reward;

    void Awake()
    {
        gatherButton.onClick.AddListener(GatherButtonClicked);
        getDoubleReward.onClick.AddListener(GetDoubleReward);

        fadingScript.fadingOver += CloseModal;

        // This is a static event, so without the matching removal in OnDestroy a destroyed modal
        // would still be called.
        Ads.rewardVideoFinished += AdsEventCompleted;
    }

    /// <summary>
    /// Hides the base method with new and calls it, then restores the fading groups so that a
    /// reopened modal starts fully visible.
    /// </summary>
    new void OnEnable() 
    {
        base.OnEnable();
        fadingScript.ResetGroups();

        reward = GameLoader.Instance.reward;
        rewardText.text = "$" + MyUtils.FormatMoney(reward);
    }

    void Update() 
    {
        // Checked again every frame, so the double button follows ad availability.
        if (Ads.Instance.IsReady)
            getDoubleReward.interactable = true;
        else
            getDoubleReward.interactable = false;
    }


    void OnBecameVisible()
    {
        GameResources.Instance.PlaySound(GameResources.SoundsType.Greeting);
    }

    void GatherButtonClicked()
    {
        Close(gatherButton.gameObject);
    }
    void Close(GameObject buttonToEmit)
    {
        // The reward is credited here, before the fade starts; the modal only closes when the fade
        // reports it is over.
        GameLoader.Instance.player.Balance = GameLoader.Instance.player.Balance + reward;
        GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
        Camera.main.GetComponent<TouchCamera>().enabled = false;
        GameLoader.Instance.EmptyManagersWallets();
        GameLoader.Instance.CouldShowFullWalletModal = true;

        fadingScript.StartFading(buttonToEmit);
        EventAggregator.ModalParticlesEmit.Publish(buttonToEmit.transform.position, ModalParticlesData.ParticlesTargertTransform.FullWallet);
    }
    void CloseModal()
    {
        GameLoader.Instance.CloseModal();
    }
    void GetDoubleReward()
    {
        Ads.Instance.DoubleRewardGreeting(reward, GameAnalytics.RewardedVideoType.Greeting);
    }

    void AdsEventCompleted(GameAnalytics.RewardedVideoType rewardType, bool isSuccessful)
    {          
        // Only greeting ads are handled here. A failed ad closes the modal without crediting
        // anything.
        if (rewardType == GameAnalytics.RewardedVideoType.Greeting) 
        {
            if (isSuccessful) 
                Close(getDoubleReward.gameObject);
            else
                CloseModal();
        }
    }

    void OnDestroy()
    {
        fadingScript.fadingOver -= CloseModal;
        Ads.rewardVideoFinished -= AdsEventCompleted; 
    }
}
