/*
 * Shows a tutorial overlay with the Mustard manager's wallet fill as a percentage, after binding
 * its canvas to the main camera, playing the greeting sound, loading location 0 and starting the
 * gray animation. The wallet button turns clicks back on for the main UI canvas and reports the
 * step finished.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialStep12Part1 : MonoBehaviour
{
    [SerializeField]
    Animation grayAnimation;
    [SerializeField]
    Button walletBtn;
    [SerializeField]
    Text bubbleText;
    [SerializeField]
    Text walletCapacityText;

    const Manager.Name MANAGER_NAME = Manager.Name.Mustard;

	void Start ()
    {
        transform.parent.GetComponent<Canvas>().worldCamera = Camera.main;
        GameResources.Instance.PlaySound(GameResources.SoundsType.HelloTutorial);

        walletBtn.onClick.AddListener(WalletButtonClicked);

        const int LOCATION_TO_SHOW = 0;
        walletCapacityText.text = ManagerWalletPercents();
        Tapitalist.GameLoader.Instance.LoadLocation(LOCATION_TO_SHOW);

        grayAnimation.Play();
	}

    string ManagerWalletPercents()
    {
        if (Tapitalist.GameLoader.Instance.managers[MANAGER_NAME].IsAttachedToBizz)
        {
            Manager manager = Tapitalist.GameLoader.Instance.managers[MANAGER_NAME];
            // Casting moneyBox to float makes this a floating-point division, so a partly filled
            // box gives a fraction rather than rounding down.
            float filled = (float)manager.moneyBox / manager.capacity;

            // Below 10% the value keeps two decimals, above it is truncated: 5 of 100 gives 0.05,
            // shown as "5.00%", while 0.378 gives 37, shown as "37%".
            if (filled < 0.1f) return (filled * 100).ToString("N2") + "%";
            else return ((int)(filled * 100)).ToString() + "%";
        } else
        {
            // A manager not attached to a business always shows zero, formatted with N2 like the
            // small-value branch.
            return 0.ToString("N2") + "%";
        }
    }

    void WalletButtonClicked()
    {
        // Raycasting on the main UI canvas is switched back on before the step is reported done,
        // so its controls receive clicks again.
        UICanvas.Instance.GetComponent<GraphicRaycaster>().enabled = true;

        GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
        TutorialManager.Instance.DidFinishTutorialStep();
    }
}
