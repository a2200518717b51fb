/*
 * Modal that offers gold for joining an external page. Join opens the page, reports the press,
 * adds the gold and starts the fading script, whose fadingOver event then closes the modal. The
 * close button closes at once, with no fade and no reward.
 */
using Tapitalist;
using UnityEngine;
using UnityEngine.UI;

public class ModalFacebookJoin : ModalBase
{
    const string FACEBOOK_PAGE_LINK = "https://www.facebook.com/example-game-page-000000000000000/";

    [SerializeField] Button joinBtn;
    [SerializeField] Button closeBtn;
    [SerializeField] Text goldAmountText;
    [SerializeField] ModalFadingBehaviour fadingScript;

    /// <summary>
    /// Gold granted for each join press. The same value is written into the amount text in Awake.
    /// </summary>
    const int FACEBOOK_REWARD = 7;

    void Awake()
    {
        closeBtn.onClick.AddListener(CloseBtnPressed);
        joinBtn.onClick.AddListener(JoinBtnPressed);

        goldAmountText.text = FACEBOOK_REWARD.ToString();

        fadingScript.fadingOver += CloseModal;
    }

    protected override void OnEnable() 
    {
        base.OnEnable();
        fadingScript.ResetGroups();
    }

    void CloseBtnPressed ()
    {        
        GameResources.Instance.PlaySound(GameResources.SoundsType.Click);

        CloseModal();
    }

    void JoinBtnPressed ()
    {
        Application.OpenURL(FACEBOOK_PAGE_LINK);

        TipsController.FacebookJoinModalPressed();
        GameAnalytics.Instance.SendFacebookJoinBtnPressed();

        // The gold is added as soon as the page is opened.
        GameLoader.Instance.player.Gold = GameLoader.Instance.player.Gold + FACEBOOK_REWARD;
        GameResources.Instance.PlaySound(GameResources.SoundsType.Click);

        fadingScript.StartFading(joinBtn.gameObject);
        // Every subscriber to this event reacts, including ModalFadeInBehaviour.
        EventAggregator.ModalParticlesEmit.Publish(joinBtn.transform.position, ModalParticlesData.ParticlesTargertTransform.Bank);
    }

    void CloseModal()
    {
        GameLoader.Instance.CloseModal();
    }

    void OnDestroy()
    {
        fadingScript.fadingOver -= CloseModal;    
    }
}
