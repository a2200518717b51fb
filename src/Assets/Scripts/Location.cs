/*
 * Drives one location view that holds a background and six business slots. Initialize builds a
 * BusinessParts for each child named "0" to "5" under the business root and subscribes to its
 * loadCompleted event. LoadLocation moves the view to the chosen location's height and swaps the
 * background sprites, either at once or one per frame in a coroutine. It then asks each slot's
 * wrapper to update its data. Completions are counted toward isLocationLoadCompleted. Initialize
 * must run before LoadLocation, because the parts list, the sprite array and the raycaster are
 * created there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Location : MonoBehaviour
{

    #region References

    [SerializeField]
    private GameObject business;

    [SerializeField]
    public GameObject locationUI;

    [SerializeField]
    private Transform thisTransform;

    [SerializeField]
    private List<SpriteRenderer> bgParts;

    #endregion


    #region Fields

    /// <summary>
    /// Number of business slots per location. Initialize looks up children named by index up to
    /// this count, and isLocationLoadCompleted compares the completion counter against it.
    /// </summary>
    protected const int BUSINESS_COUNT = 6;

    private List<BusinessParts> busPartsList = new List<BusinessParts>();
    private List<IEnumerator> loadingList = new List<IEnumerator>();

    /// <summary>
    /// Counts loadCompleted events since LoadLocation last reset it to zero. The sixth location
    /// sets it straight to BUSINESS_COUNT because it shows no businesses.
    /// </summary>
    private int businessLoadCompleted;
    /// <summary>
    /// One entry per background renderer, sized in Initialize. It keeps the sprites currently shown
    /// so their textures can be unloaded when the location changes.
    /// </summary>
    private Sprite[] loadedSprites;
    private UnityEngine.UI.GraphicRaycaster graphicRaycaster;

    #endregion


    #region Properties

    [SerializeField]
    private LocationsController.Locations _locationIndex = LocationsController.Locations.none;
    /// <summary>
    /// Holds the location shown before the last LoadLocation call. BusinessLoadCompleted resets it
    /// to none once every slot of the new location has reported.
    /// </summary>
    private LocationsController.Locations _previousLocationIndex;

    public bool isLocationLoadCompleted
    {
        get
        {
            if (businessLoadCompleted == 0)
                return false;
            // For example, 6 completions after a reset gives true and 3 gives false.
            return businessLoadCompleted >= BUSINESS_COUNT;
        }
    }

    public LocationsController.Locations locationIndex
    {
        get { return _locationIndex; }
    }

    public LocationsController.Locations previousLocationIndex
    {
        get { return _previousLocationIndex; }
    }

    #endregion


    #region Methods


    public virtual void Initialize()
    {
        business.SetActive(true);

        locationUI.SetActive(true);
        graphicRaycaster = locationUI.GetComponent<UnityEngine.UI.GraphicRaycaster>();

        loadedSprites = new Sprite[bgParts.Count];

        for (int i = 0; i < BUSINESS_COUNT; i++)
        {
            // Each slot is a child named by its index, so the hierarchy must contain "0" to "5".
            busPartsList.Add(new BusinessParts(business.transform.Find(i.ToString()).transform));
            busPartsList[busPartsList.Count - 1].loadCompleted += BusinessLoadCompleted;
        }
    }

    #region Be careful when enable

    /// <summary>
    /// Shows the UI when the renderer comes on screen and hides it when it leaves. The sixth
    /// location keeps its UI hidden, matching LoadLocation.
    /// </summary>
    private void OnBecameVisible()
    {
        locationUI.SetActive(_locationIndex != LocationsController.Locations.sixthLocation);
    }

    private void OnBecameInvisible()
    {
        locationUI.SetActive(false);
    }

    #endregion

    public void LoadLocation(LocationsController.Locations locationIndex, bool immediately = false)
    {
        // Reset first so that completions for the new location start counting from zero.
        businessLoadCompleted = 0;

        _previousLocationIndex = _locationIndex;
        _locationIndex = locationIndex;

        // Locations are stacked 480 units apart vertically. For example, enum value 2 places the
        // view at y = 960, z = 400.
        thisTransform.position = new Vector3(0f, 480 * (int) locationIndex, 400);

        if (immediately)
            LoadBgImmediately();
        else
        {
            // Uses the shared coroutine runner when it exists, otherwise runs the background
            // coroutine on this component.
            if (CoroutineExecutioner.instance != null)
                CoroutineExecutioner.instance.ExecuteRoutine(LoadBgFile());
            else
                StartCoroutine(LoadBgFile());
        }

        // The sixth location has no businesses. Both roots are hidden and the counter is filled,
        // so isLocationLoadCompleted turns true without any events.
        if (locationIndex == LocationsController.Locations.sixthLocation)
        {
            business.SetActive(false);
            locationUI.SetActive(false);
            businessLoadCompleted = BUSINESS_COUNT;
        }
        else
        {
            business.SetActive(true);
            locationUI.SetActive(true);
            for (int i = 0; i < BUSINESS_COUNT; i++)
            {
                busPartsList[i].busWrapper.UpdateBusData(locationIndex, i, immediately);
            }
        }
    }

    #region Bg

    /// <summary>
    /// Unloads the previously held background textures one per frame, then loads each new part one
    /// per frame. On thin screens it takes the immediate path instead.
    /// </summary>
    IEnumerator LoadBgFile()
    {
        if (bgParts.Count <= 0)
        {
            Debug.Log("No bgParts!");
            yield break;
        }

        if (WideUIResizer.isThinScreen)
        {
            LoadBgImmediately();
            yield break;
        }

        yield return null;
        for (int i = 0; i < loadedSprites.Length; i++)
        {
            if (loadedSprites[i] != null)
            {
                Resources.UnloadAsset(loadedSprites[i].texture);
                yield return null;
            }

        }

        yield return null;
        for (int i = 0; i < bgParts.Count; i++)
        {
            // Resource folders are numbered from 1 and part files from 01. For example, location
            // 0, part 0 loads "Location1/background_01".
            loadedSprites[i] = Resources.Load<Sprite>("Location" + ((int) _locationIndex+1) + "/background_" + (i + 1).ToString("D2"));
            bgParts[i].sprite = loadedSprites[i];

            yield return null;
        }
    }

    void LoadBgImmediately()
    {
        if (bgParts.Count <= 0)
        {
            Debug.Log("No bgParts!");
            return;
        }

        for (int i = 0; i < loadedSprites.Length; i++)
        {
            if (loadedSprites[i] != null)
            {
                // A texture is unloaded only if it differs from the new location's sprite in the
                // same slot, so reloading the same location keeps its textures.
                if (loadedSprites[i] != Resources.Load<Sprite>("Location" + ((int) _locationIndex + 1) + "/background_" + (i + 1).ToString("D2")))
                {
                    Resources.UnloadAsset(loadedSprites[i].texture);
                }
            }

        }

        for (int i = 0; i < bgParts.Count; i++)
        {
            loadedSprites[i] = Resources.Load<Sprite>("Location" + ((int) _locationIndex + 1) + "/background_" + (i + 1).ToString("D2"));
            bgParts[i].sprite = loadedSprites[i];
        }
    }

    #endregion //Bg

    /// <summary>
    /// Unsubscribes and disposes each part so that the business wrappers no longer hold handlers
    /// into these parts.
    /// </summary>
    private void OnDestroy()
    {
        foreach (var item in busPartsList)
        {
            item.loadCompleted -= BusinessLoadCompleted;
            item.Dispose();
        }
    }

    /// <summary>
    /// When the count reaches BUSINESS_COUNT, the previous location is cleared to none to mark the
    /// switch as finished.
    /// </summary>
    void BusinessLoadCompleted()
    {
        businessLoadCompleted++;
        if (isLocationLoadCompleted)
        {
            _previousLocationIndex = LocationsController.Locations.none;
        }
    }

    /// <summary>
    /// graphicRaycaster is assigned only in Initialize, so this must not be called before it.
    /// </summary>
    public void EnableGraphicRaycaster(bool enable)
    {
        graphicRaycaster.enabled = enable;
    }

    #endregion
}
