/*
 * Shows at most one tutorial arrow over a business view, and only while the tutorial step is at or
 * before SecondLocation_RebuyGame. The constructor instantiates one hidden arrow per prefab path
 * under the given parent. Each CheckBusiness call then picks which arrow to show, or destroys all
 * of them once the tutorial has moved past that step.
 */
using UnityEngine;
using Tapitalist;


public class ModalTutorialArrows
{
    protected string[] pathToArrows;  
    protected GameObject[] arrows;

    
    public ModalTutorialArrows(Transform parentTransform, params string[] pathToArrows)
    {
        if (!IsTutorial())
        {
            return;
        }

        this.pathToArrows = pathToArrows;
        CreateArrows(parentTransform);
    }

    private void CreateArrows(Transform parentTransform)
    {
        // The arrows array keeps the order of the paths. CheckBusiness relies on this order: it
        // uses index 0 and the last index.
        arrows = new GameObject[pathToArrows.Length];
        for (int i = 0; i < pathToArrows.Length ; i++)
        {
            arrows[i] = GameObject.Instantiate<GameObject>(Resources.Load<GameObject>(pathToArrows[i]), parentTransform);
            arrows[i].SetActive(false);
        }
    }

    public void CheckBusiness(Business business)
    {
        if (!IsTutorial())
        {
            DestroyArrows();
            return;
        }

        if (IsTutorialStepPlaying())
        {
            ActivateArrow(-1);
            return;
        }

        // Arrow 0 is shown when the opening price is within the balance and backsPaid is not 1.
        // Otherwise the last arrow is shown when the business has a stuff category that is not yet
        // bought and its cheapest stuff is affordable. Any other case hides every arrow.
        if (business.openingPriceBacks <= GameLoader.Instance.player.Balance
            && business.backsPaid != 1)
        {
            ActivateArrow(0);
        }
        else if (business.stuffCategory != Stuff.Category.None
            && GameLoader.Instance.IsStuffCategoryBought(business.stuffCategory) == false
            && MarketCanvas.GetPriceOfCheapestStuff(business.stuffCategory) <= GameLoader.Instance.player.Balance)
        {
            ActivateArrow(arrows.Length - 1);
        }
        else
        {
            ActivateArrow(-1);
        }
    }
    /// <summary>
    /// No index equals -1, so passing -1 hides every arrow.
    /// </summary>
    private void ActivateArrow(int arrowIndex)
    {
        for (int i = 0; i < arrows.Length; i++)
        {
            arrows[i].SetActive(arrowIndex == i);
        }
    }

    private bool IsTutorial()
    {
        return TutorialManager.Instance.Step <= TutorialManager.TutorialStep.SecondLocation_RebuyGame;
    }

    private bool IsTutorialStepPlaying()
    {
        return TutorialManager.Instance.IsPlayingTutorialStep;
    }

    private void DestroyArrows()
    {
        if (arrows == null)
        {
            return;
        }

        for (int i = 0; i < arrows.Length; i++)
        {
            GameObject.Destroy(arrows[i]);
        }
        // Clearing the reference makes repeated calls return at the null check above.
        arrows = null;
    }



}
