/*
 * Shows a reward modal: each time it is enabled it resets its fade groups, replays its animations,
 * shows the previous reward amount and plays a greeting sound. Pressing the receive button plays a
 * click, starts the fade and emits particles from the button toward the gold bank button. When the
 * fade reports it is over, the loader is asked to close the modal.
 */
using System.Collections.Generic;
using Tapitalist;
using UnityEngine;
using UnityEngine.UI;

public class ZeroCongratulationsModal : MonoBehaviour
{
    [SerializeField] private Button recieveBtn;
    [SerializeField] private List<GameObject> particlesParents;
    [SerializeField] private AnimationEvent animationEvent;
    [SerializeField] private List<Animation> animations;
    [SerializeField] private Text goldAmountText;
    [SerializeField] private ModalFadingBehaviour fadingScript;
    
    void Awake()
    {
        // These handlers are attached once in Awake and detached in OnDestroy, so they stay
        // attached while the modal is disabled and re-enabled.
        animationEvent.animationEvent += TurnParticlesOn;
        fadingScript.fadingOver += CloseModal;
    }

    private void OnEnable()
    {
        fadingScript.ResetGroups();
        foreach(Animation animation in animations)
        {
            animation.Play();
        }
        goldAmountText.text = Zero.Instance.ZeroRewardPrevious.ToString();
        GameResources.Instance.PlaySound(GameResources.SoundsType.Greeting);
    }
    
    // Start is called before the first frame update
    void Start()
    {
        recieveBtn.onClick.AddListener(() =>
        {
            StartFading(recieveBtn.gameObject);
        });
    }
    
    private void StartFading(GameObject buttonToEmit)
    {
        GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
        fadingScript.StartFading(buttonToEmit);
        // The button's position is where the particles start, and the enum value picks the target
        // they fly to.
        EventAggregator.ModalParticlesEmit.Publish(buttonToEmit.transform.position,ModalParticlesData.ParticlesTargertTransform.GoldBankButton);

    }
    
    private void CloseModal()
    {
        GameLoader.Instance.CloseModal();
    }

    private void TurnParticlesOn()
    {
        foreach (GameObject particlesParent in particlesParents)
        {
            particlesParent.SetActive(true);
        }
    }
    
    private void OnDestroy()
    {
        animationEvent.animationEvent -= TurnParticlesOn;
        fadingScript.fadingOver -= CloseModal;
    }
}
