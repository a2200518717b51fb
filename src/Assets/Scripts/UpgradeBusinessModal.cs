/*
 * Plays a business upgrade scene each time its object is enabled. It hides both building views,
 * waits a frame, then fills the old and new views with sprites for states one apart while a
 * parallel coroutine shows them and plays the parent's Animation. Particles start 0.45 s later,
 * and after another second the old sprites are handed off for unloading and GameLoader closes the
 * modal. UpdateBusiness must supply the business before the object is enabled, since the building
 * routine reads it.
 */
using UnityEngine;
using System.Collections;
using Tapitalist;

public class UpgradeBusinessModal : MonoBehaviour
{
    /// <summary>
    /// Built once in Awake, which runs before the first OnEnable, and reused by every later
    /// showing.
    /// </summary>
    BusinessParts oldBuildingParts;
    BusinessParts newBuildingParts;

    [SerializeField]
    Transform parentTransform;
    [SerializeField]
    Transform newBuildingTransform;
    [SerializeField]
    Transform oldBuildingTransform;

    [SerializeField]
    ParticleSystem[] particles;

    Business businessToShow;

    /// <summary>
    /// Bounds for the state folder number used in sprite paths and, minus one, as the index into
    /// statePositions.
    /// </summary>
    public const int MIN_STATE = 1;
    public const int MAX_STATE = 4;

    void Awake()
    {
        oldBuildingParts = new BusinessParts(oldBuildingTransform as RectTransform);
        newBuildingParts = new BusinessParts(newBuildingTransform as RectTransform);
    }

    void ShowModalScreen()
    {
        newBuildingTransform.gameObject.SetActive(false);
        oldBuildingTransform.gameObject.SetActive(false);

        gameObject.SetActive(true);

        CreateBuildings();

        StartCoroutine(AnimationRoutine());
    }

    void OnEnable()
    {
        ShowModalScreen();
    }

    void CreateBuildings()
    {
        StartCoroutine(CreateBuildingsRoutine());
    }

    /// <summary>
    /// Waiting one frame lets the view activation in AnimationRoutine take effect before sprites
    /// are assigned.
    /// </summary>
    IEnumerator CreateBuildingsRoutine()
    {
        yield return null;

        // The new view shows state minus one and the old view state minus two: state 3 gives old 1
        // and new 2, while state 1 gives 1 for both because of the clamp.
        BusinessLoadParts(oldBuildingParts, Mathf.Clamp(((int)businessToShow.state - 2), MIN_STATE, MAX_STATE));
        BusinessLoadParts(newBuildingParts, Mathf.Clamp(((int)businessToShow.state - 1), MIN_STATE, MAX_STATE));
    }

    void BusinessLoadParts(BusinessParts businessParts, int busState)
    {
        // The per-business tables are flattened by location, so a business in level 0 with number
        // 3 uses entry 3; statePositions is zero-based, hence busState - 1.
        BusinessMainPartsPositions currentBusinessMainPartsPositions 
            = LocationsDataController.BusinessPartsPositions[businessToShow.gameLevel * LocationsDataController.BUSINESS_COUNT + businessToShow.number].statePositions[busState - 1];
        int businessNumber = businessToShow.number;
        // Resource folders count locations from one, so gameLevel 0 loads from "Location1/...".
        int gameLevelOfCurrentBusiness = businessToShow.gameLevel + 1;

        // An x at or beyond MAX_POSITION_OFFSET marks the part as absent: its sprite is cleared
        // and its position is left unchanged. Otherwise, for example, level 0, business 3, state 2
        // loads "Location1/3/2/back".
        if (currentBusinessMainPartsPositions.backPosition.x < BusinessParts.MAX_POSITION_OFFSET)
        {
            businessParts.backRenderer.sprite = Resources.Load<Sprite>("Location" + gameLevelOfCurrentBusiness + "/" + businessNumber + "/" + busState + "/back");
            businessParts.backTransform.localPosition = currentBusinessMainPartsPositions.backPosition;
        }
        else
        {
            businessParts.backRenderer.sprite = null;
        }

        if (currentBusinessMainPartsPositions.basePosition.x < BusinessParts.MAX_POSITION_OFFSET)
        {
            businessParts.baseRenderer.sprite = Resources.Load<Sprite>("Location" + gameLevelOfCurrentBusiness + "/" + businessNumber + "/" + busState + "/base");
            businessParts.baseTransform.localPosition = currentBusinessMainPartsPositions.basePosition;
        }
        else
        {
            businessParts.baseRenderer.sprite = null;
        }

        if (currentBusinessMainPartsPositions.frontPosition.x < BusinessParts.MAX_POSITION_OFFSET)
        {
            businessParts.frontRenderer.sprite = Resources.Load<Sprite>("Location" + gameLevelOfCurrentBusiness + "/" + businessNumber + "/" + busState + "/front");
            businessParts.frontTransform.localPosition = currentBusinessMainPartsPositions.frontPosition;
        }
        else
        {
            businessParts.frontRenderer.sprite = null;
        }

        if (currentBusinessMainPartsPositions.mainPosition.x < BusinessParts.MAX_POSITION_OFFSET)
        {
            businessParts.mainRenderer.sprite = Resources.Load<Sprite>("Location" + gameLevelOfCurrentBusiness + "/" + businessNumber + "/" + busState + "/main");
            businessParts.mainTransform.localPosition = currentBusinessMainPartsPositions.mainPosition;
        }
        else
        {
            businessParts.mainRenderer.sprite = null;
        }

        if (currentBusinessMainPartsPositions.roofPosition.x < BusinessParts.MAX_POSITION_OFFSET)
        {
            businessParts.roofRenderer.sprite = Resources.Load<Sprite>("Location" + gameLevelOfCurrentBusiness + "/" + businessNumber + "/" + busState + "/roof");
            businessParts.roofTransform.localPosition = currentBusinessMainPartsPositions.roofPosition;
        }
        else
        {
            businessParts.roofRenderer.sprite = null;
        }

        // The mascot is reparented to the part named by the table; a value matching no case leaves
        // it on its previous parent.
        switch (currentBusinessMainPartsPositions.mascotPlace)
        {
            case BusinessPartsPositions.MascotPlace.main:
                businessParts.mascotTransform.parent = businessParts.mainTransform;
                break;
            case BusinessPartsPositions.MascotPlace.roof:
                businessParts.mascotTransform.parent = businessParts.roofTransform;
                break;
            case BusinessPartsPositions.MascotPlace.front:
                businessParts.mascotTransform.parent = businessParts.frontTransform;
                break;
            case BusinessPartsPositions.MascotPlace.back:
                businessParts.mascotTransform.parent = businessParts.backTransform;
                break;
        }

        // Position and scale are applied after reparenting, so they are relative to the chosen
        // part.
        businessParts.mascotTransform.localPosition = currentBusinessMainPartsPositions.mascotPosition;
        businessParts.mascotTransform.localScale = currentBusinessMainPartsPositions.mascotScale;
        // There is one mascot sprite per business, whatever its state.
        businessParts.mascotRenderer.sprite = Resources.Load<Sprite>("Location" + gameLevelOfCurrentBusiness + "/" + businessNumber + "/Mascot");
    }

    /// <summary>
    /// Releases the old view's five part sprites one per frame, reading whichever sprites the
    /// renderers hold when each step runs.
    /// </summary>
    IEnumerator UnloadOldBuildingRoutine()
    {
        yield return null;
        BusinessParts.UnloadAnySprite(oldBuildingParts.backRenderer.sprite);
        yield return null;
        BusinessParts.UnloadAnySprite(oldBuildingParts.baseRenderer.sprite);
        yield return null;
        BusinessParts.UnloadAnySprite(oldBuildingParts.frontRenderer.sprite);
        yield return null;
        BusinessParts.UnloadAnySprite(oldBuildingParts.mainRenderer.sprite);
        yield return null;
        BusinessParts.UnloadAnySprite(oldBuildingParts.roofRenderer.sprite);
    }


    /// <summary>
    /// Timeline: the animation and sound start one frame after the views appear, particles start
    /// 0.45 s later, and after 1 s more the unload starts and the modal closes.
    /// </summary>
    IEnumerator AnimationRoutine()
    {
        newBuildingTransform.gameObject.SetActive(true);
        oldBuildingTransform.gameObject.SetActive(true);

        yield return null;

        GameResources.Instance.PlaySound(GameResources.SoundsType.buildingUpgrade);

        PlayAnimation();
        yield return new WaitForSeconds(0.45f);
        PlayParticles(true);
        yield return new WaitForSeconds(1f);
        // The unload runs on CoroutineExecutioner rather than this component, so it keeps running
        // if this object is deactivated after the modal closes.
        CoroutineExecutioner.instance.ExecuteRoutine(UnloadOldBuildingRoutine());
        GameLoader.Instance.CloseModal();
        yield break;
    }

    IEnumerator CloseRoutine()
    {
        yield return new WaitForSeconds(5);
        gameObject.SetActive(false);
        yield break;
    }

    void PlayAnimation()
    {
        parentTransform.GetComponent<Animation>().Play();
    }

    /// <summary>
    /// true starts every particle system in the array and false stops every one.
    /// </summary>
    void PlayParticles(bool isPlaying)
    {
        if (isPlaying)
        {
            for (int i = 0; i < particles.Length; i++)
            {
                particles[i].Play();
            }
        }
        else
        {
            for (int i = 0; i < particles.Length; i++)
            {
                particles[i].Stop();
            }
        }
    }

    /// <summary>
    /// Only stores the business; the sprites are built from it the next time the object is enabled.
    /// </summary>
    public void UpdateBusiness(Business newBusiness, System.EventArgs e)
    {
        businessToShow = newBusiness;
    }
}
