/*
 * Stages a single-tap tutorial step on the first location. Start loads location 0 and hides the
 * hotdog business and the location UI. One tap on this object collects the Mustard manager's money
 * box, restores what was hidden and reports the step finished.
 */
using Tapitalist;
using UnityEngine;
using UnityEngine.UI;

public class TutorialStep11 : MonoBehaviour {

    [SerializeField]
    private Animation carPressAnimation;
    [SerializeField]
    private ParticleSystem cashParticleSystem;
    [SerializeField]
    private Text bubbleText;

    private GameObject business;
    private GameObject location1ui;

    void Start()
    {
        GameLoader.Instance.LoadLocation(0);
        transform.parent.GetComponent<Canvas>().worldCamera = Camera.main;

        business = GameLoader.Instance.busRetrieverScript.GetBusinessWrapperByName(Business.Name.Hotdog).gameObject;
        business.SetActive(false);

        GameResources.Instance.PlaySound(GameResources.SoundsType.HelloTutorial);

        LocationsController.instance.SetLocationUIActive(LocationsController.Locations.firstLocation, false);
    }

    #region Mouse Events

    void OnMouseDown()
    {
        PlayBusinessAnimation();
        Manager mustardManager = GameLoader.Instance.managers[Manager.Name.Mustard];
        // The money box is added before it is zeroed, so a box holding 50 raises the balance by 50
        // and is left at 0.
        GameLoader.Instance.player.Balance += mustardManager.moneyBox;
        mustardManager.moneyBox = 0;
        business.SetActive(true);

        LocationsController.instance.SetLocationUIActive(LocationsController.Locations.firstLocation, true);
        // The business and the location UI are visible again before the step is reported done.
        TutorialManager.Instance.DidFinishTutorialStep();
    }

    #endregion
    #region Animations

    void PlayBusinessAnimation()
    {
        carPressAnimation.Play();
        cashParticleSystem.Play();
        GameResources.Instance.PlaySound(GameResources.SoundsType.BucksAdded);
    }

    #endregion
}
