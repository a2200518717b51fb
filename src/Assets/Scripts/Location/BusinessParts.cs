/*
 * Holds the renderers and transforms of one business building and loads its artwork for a given
 * location, slot and state. BusinessMainPartsPositions is an immutable layout for one state. The
 * loaders read it from LocationsDataController.BusinessPartsPositions, place each layer, swap its
 * sprite from Resources and reparent the mascot. BusinessParts subscribes to its BusinessWrapper's
 * refreshBuildingGraphics event. LoadBusinessGraphics first stops earlier routines, then either
 * loads in one call or runs a frame-spread coroutine on CoroutineExecutioner. Each completed load
 * raises loadCompleted and then starts Refresh, which reassigns every renderer's sprite.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Tapitalist;

/// <summary>
/// Layout for one state of one business: local positions of the graphics root and each layer, plus
/// the mascot's position, parent layer and scale. A layer whose x is not below
/// BusinessParts.MAX_POSITION_OFFSET gets no sprite.
/// </summary>
public class BusinessMainPartsPositions
{
    public readonly Vector3 graphicsPosition;
    public readonly Vector3 backPosition;
    public readonly Vector3 basePosition;
    public readonly Vector3 frontPosition;
    public readonly Vector3 mainPosition;
    public readonly Vector3 roofPosition;
    public readonly Vector3 mascotPosition;
    public readonly BusinessPartsPositions.MascotPlace mascotPlace;
    public readonly Vector3 mascotScale;

    public BusinessMainPartsPositions(Vector3 graphicsPosition, Vector3 backPosition, Vector3 basePosition, Vector3 frontPosition, Vector3 mainPosition, Vector3 roofPosition, Vector3 mascotPosition, BusinessPartsPositions.MascotPlace mascotPlace, Vector3 mascotScale)
    {
        this.graphicsPosition = graphicsPosition;
        this.backPosition = backPosition;
        this.basePosition = basePosition;
        this.frontPosition = frontPosition;
        this.mainPosition = mainPosition;
        this.roofPosition = roofPosition;
        this.mascotPosition = mascotPosition;
        this.mascotPlace = mascotPlace;
        this.mascotScale = mascotScale;
    }
}

public class BusinessParts : IDisposable
{

    #region References to UI

    /// <summary>
    /// Resolved from fixed child paths in the constructor. The Transform overload expects a
    /// "graphics" child holding Back, Base, Main, Front and Roof, each with a Sprite child, and the
    /// mascot under RoofSprite.
    /// </summary>
    public readonly Transform backTransform, baseTransform, frontTransform, mainTransform, roofTransform, mascotTransform, businessTransform, graphicsTransform, notActivated, ui;

    public readonly SpriteRenderer backRenderer, baseRenderer, frontRenderer, mainRenderer, roofRenderer, mascotRenderer;

    #endregion

    public readonly GameObject busObject;
    /// <summary>
    /// Component on the business object. It supplies the current business name and state and raises
    /// refreshBuildingGraphics.
    /// </summary>
    public readonly BusinessWrapper busWrapper;

    /// <summary>
    /// Becomes true after the first completed load. Until then both private UnloadUnusedAsset
    /// overloads do nothing, so sprites present before the first load are never unloaded by them.
    /// </summary>
    private bool isLoaded;
    /// <summary>
    /// Collects both the loader routines and the Refresh routines. The list is passed to
    /// StopAllRoutines before a new load and scanned by IsNeedLoadFaster.
    /// </summary>
    List<IEnumerator> loadingRoutines = new List<IEnumerator>();

    #region Prefab deviations correction

    /// <summary>
    /// Position x threshold. A layer whose configured x is 9000 or more is drawn with no sprite,
    /// which is how a state leaves a layer out.
    /// </summary>
    public const float MAX_POSITION_OFFSET = 9000;

    #endregion

    /// <summary>
    /// Raised once per LoadBusinessGraphics call: immediately when nothing changed, otherwise at
    /// the end of the load. Location counts these events.
    /// </summary>
    public event Action loadCompleted;

    #region Constructors


    /// <summary>
    /// Resolves every part of a scene business object and finds its UI under the sibling
    /// LocationUICanvas as "UI" plus the object's name, so object "3" maps to "UI3". It also
    /// subscribes LoadBusinessGraphics to the wrapper; Dispose removes that handler.
    /// </summary>
    public BusinessParts(Transform business)
    {
        backTransform = business.Find("graphics/Back/BackSprite").transform;
        backRenderer = backTransform.GetComponent<SpriteRenderer>();

        baseTransform = business.Find("graphics/Base/BaseSprite").transform;
        baseRenderer = baseTransform.GetComponent<SpriteRenderer>();

        mainTransform = business.Find("graphics/Main/MainSprite").transform;
        mainRenderer = mainTransform.GetComponent<SpriteRenderer>();

        frontTransform = business.Find("graphics/Front/FrontSprite").transform;
        frontRenderer = frontTransform.GetComponent<SpriteRenderer>();

        roofTransform = business.Find("graphics/Roof/RoofSprite").transform;
        roofRenderer = roofTransform.GetComponent<SpriteRenderer>();

        mascotTransform = business.Find("graphics/Roof/RoofSprite/Mascot").transform;
        mascotRenderer = mascotTransform.GetComponent<SpriteRenderer>();

        businessTransform = business;
        graphicsTransform = business.Find("graphics");

        notActivated = business.Find("NotActivated");


        busObject = business.gameObject;
        ui = business.parent.Find("LocationUICanvas/UI" + busObject.name);
        busWrapper = business.GetComponent<BusinessWrapper>();

        busWrapper.refreshBuildingGraphics += LoadBusinessGraphics;
    }

    /// <summary>
    /// For a RectTransform whose layers sit directly under it. Only the layer transforms and
    /// renderers are set, so busWrapper, graphicsTransform, notActivated and ui stay null. The load
    /// methods use those fields and need the other constructor.
    /// </summary>
    public BusinessParts(RectTransform business)
    {
        backTransform = business.Find("Back/BackSprite").transform;
        backRenderer = backTransform.GetComponent<SpriteRenderer>();

        baseTransform = business.Find("Base/BaseSprite").transform;
        baseRenderer = baseTransform.GetComponent<SpriteRenderer>();

        mainTransform = business.Find("Main/MainSprite").transform;
        mainRenderer = mainTransform.GetComponent<SpriteRenderer>();

        frontTransform = business.Find("Front/FrontSprite").transform;
        frontRenderer = frontTransform.GetComponent<SpriteRenderer>();

        roofTransform = business.Find("Roof/RoofSprite").transform;
        roofRenderer = roofTransform.GetComponent<SpriteRenderer>();

        mascotTransform = business.Find("Roof/RoofSprite/Mascot").transform;
        mascotRenderer = mascotTransform.GetComponent<SpriteRenderer>();

    }


    #endregion


    /// <summary>
    /// Frame-spread counterpart of LoadBusinessStraight. It first waits (busIndex + 1) * 14 frames,
    /// so slot 0 waits 14 frames and slot 2 waits 42, which staggers the six slots. It then yields
    /// between layers.
    /// </summary>
    IEnumerator LoadBusinessRoutine(int locationIndex, int busIndex, int busState, bool unloadPrevious)
    {
        for (int i = 0; i < (busIndex + 1) * 14; i++)
            yield return null;

        // Converts the zero-based location to the one-based numbering used by resource folders and
        // the positions table.
        locationIndex += 1;

        // States 0 and 1 are drawn in grayscale and state 2 in normal colours. Any other state
        // uses none, which restores the default material only when the shader differs.
        MaterialActions materialAction = MaterialActions.none;
        if (busState == 0 || busState == 1)
            materialAction = MaterialActions.changeToGray;
        else if (busState == 2)
            materialAction = MaterialActions.changeToNormal;
        ChangeBusinessMaterial(materialAction, busIndex);





        // Maps the state to a one-based art set by subtracting one and clamping to 1..4. States 0,
        // 1 and 2 all use set 1, state 3 uses set 2, and state 7 uses set 4.
        busState -= 1;

        busState = Mathf.Clamp(busState, 1, 4);


        // An out-of-range location number is logged and forces art set 1.
        if (locationIndex == -1 || locationIndex > LocationsDataController.LOCATIONS_COUNT)
        {
            Debug.Log("Got ya");
            busState = 1;
        }
        // The table is laid out by location, with BUSINESS_COUNT entries per location. Location 2,
        // slot 3 reads entry (2 - 1) * BUSINESS_COUNT + 3.
        BusinessPartsPositions partPositions = LocationsDataController.BusinessPartsPositions[(locationIndex - 1) * LocationsDataController.BUSINESS_COUNT + busIndex];
        int count = LocationsDataController.BusinessPartsPositions[(locationIndex - 1) * LocationsDataController.BUSINESS_COUNT + busIndex].statePositions.Count;
        // A set number beyond what this business defines falls back to set 1 rather than indexing
        // past statePositions.
        if (count < busState)
        {
            Debug.Log(busWrapper.name + "out of states!");
            busState = 1;
        }

        BusinessMainPartsPositions currentBusPositions = LocationsDataController.BusinessPartsPositions[(locationIndex - 1) * LocationsDataController.BUSINESS_COUNT + busIndex].statePositions[busState - 1];

        // graphicsTransform moves the whole building per state. notActivated takes a per-business
        // position that does not depend on the state.
        graphicsTransform.localPosition = currentBusPositions.graphicsPosition;
        notActivated.localPosition = partPositions.notActivatedPosition;

        yield return null;

        // Every layer follows the same order. If unloading is allowed and the old sprite differs
        // from the new path's sprite, the old texture is unloaded. The routine then waits a frame,
        // loads the sprite and positions the layer. Paths look like "Location2/3/1/back".
        if (currentBusPositions.backPosition.x < MAX_POSITION_OFFSET)
        {
            if (unloadPrevious && backRenderer.sprite != Resources.Load<Sprite>("Location" + locationIndex + "/" + busIndex.ToString() + "/" + busState.ToString() + "/back"))
                UnloadUnusedAsset(backRenderer.sprite);
            yield return null;
            backRenderer.sprite = Resources.Load<Sprite>("Location" + locationIndex + "/" + busIndex.ToString() + "/" + busState.ToString() + "/back");



            backTransform.localPosition = currentBusPositions.backPosition;
        }
        else
            backRenderer.sprite = null;

        yield return null;

        if (currentBusPositions.basePosition.x < MAX_POSITION_OFFSET)
        {
            if (unloadPrevious && baseRenderer.sprite != Resources.Load<Sprite>("Location" + locationIndex + "/" + busIndex.ToString() + "/" + busState.ToString() + "/base"))
                UnloadUnusedAsset(baseRenderer.sprite);
            yield return null;
            baseRenderer.sprite = Resources.Load<Sprite>("Location" + locationIndex + "/" + busIndex.ToString() + "/" + busState.ToString() + "/base");



            baseTransform.localPosition = currentBusPositions.basePosition;
        }
        else
            baseRenderer.sprite = null;

        yield return null;

        if (currentBusPositions.frontPosition.x < MAX_POSITION_OFFSET)
        {
            if (unloadPrevious && frontRenderer.sprite != Resources.Load<Sprite>("Location" + locationIndex + "/" + busIndex.ToString() + "/" + busState.ToString() + "/front"))
                UnloadUnusedAsset(frontRenderer.sprite);
            yield return null;
            frontRenderer.sprite = Resources.Load<Sprite>("Location" + locationIndex + "/" + busIndex.ToString() + "/" + busState.ToString() + "/front");



            frontTransform.localPosition = currentBusPositions.frontPosition;
        }
        else
            frontRenderer.sprite = null;

        yield return null;

        if (currentBusPositions.mainPosition.x < MAX_POSITION_OFFSET)
        {
            if (unloadPrevious && mainRenderer.sprite != Resources.Load<Sprite>("Location" + locationIndex + "/" + busIndex.ToString() + "/" + busState.ToString() + "/main"))
                UnloadUnusedAsset(mainRenderer.sprite);
            yield return null;
            mainRenderer.sprite = Resources.Load<Sprite>("Location" + locationIndex + "/" + busIndex.ToString() + "/" + busState.ToString() + "/main");



            mainTransform.localPosition = currentBusPositions.mainPosition;
        }
        else
            mainRenderer.sprite = null;

        yield return null;

        if (currentBusPositions.roofPosition.x < MAX_POSITION_OFFSET)
        {
            if (unloadPrevious && roofRenderer.sprite != Resources.Load<Sprite>("Location" + locationIndex + "/" + busIndex.ToString() + "/" + busState.ToString() + "/roof"))
                UnloadUnusedAsset(roofRenderer.sprite);
            yield return null;
            roofRenderer.sprite = Resources.Load<Sprite>("Location" + locationIndex + "/" + busIndex.ToString() + "/" + busState.ToString() + "/roof");



            roofTransform.localPosition = currentBusPositions.roofPosition;
        }
        else
            roofRenderer.sprite = null;

        yield return null;

        // The mascot is reparented to the layer named by the state, so its local position and
        // scale below are relative to that layer. The default case keeps its current parent.
        switch (currentBusPositions.mascotPlace)
        {
            case BusinessPartsPositions.MascotPlace.main:
                mascotTransform.parent = mainTransform;
                break;
            case BusinessPartsPositions.MascotPlace.roof:
                mascotTransform.parent = roofTransform;
                break;
            case BusinessPartsPositions.MascotPlace.front:
                mascotTransform.parent = frontTransform;
                break;
            case BusinessPartsPositions.MascotPlace.back:
                mascotTransform.parent = backTransform;
                break;
            default:
                break;
        }

        yield return null;

        mascotTransform.localPosition = currentBusPositions.mascotPosition;
        mascotTransform.localScale = currentBusPositions.mascotScale;

        // Mascot art is per business rather than per state, for example "Location2/3/Mascot". The
        // unload check runs before the position check, so a hidden mascot still releases its
        // previous texture.
        if (unloadPrevious && mascotRenderer.sprite != Resources.Load<Sprite>("Location" + locationIndex + "/" + busIndex.ToString() + "/Mascot"))
            UnloadUnusedAsset(mascotRenderer.sprite);
        yield return null;
        if (currentBusPositions.mascotPosition.x < MAX_POSITION_OFFSET)
            mascotRenderer.sprite = Resources.Load<Sprite>("Location" + locationIndex + "/" + busIndex.ToString() + "/Mascot");
        else
            mascotRenderer.sprite = null;

        // Marks the first load as done so later loads may unload old textures, then notifies
        // listeners and schedules Refresh.
        if (!isLoaded)
            isLoaded = true;

        if (loadCompleted != null)
            loadCompleted();

        StartRefresh();

    }

    /// <summary>
    /// Performs the same steps as LoadBusinessRoutine in a single call with no waits. Unlike the
    /// routine, an out-of-range location only logs, and the mascot sprite is assigned without the
    /// MAX_POSITION_OFFSET check.
    /// </summary>
    void LoadBusinessStraight(int locationIndex, int busIndex, int busState, bool unloadPrevious)
    {
        locationIndex += 1;

        MaterialActions materialAction = MaterialActions.none;
        if (busState == 0 || busState == 1)
            materialAction = MaterialActions.changeToGray;
        else if (busState == 2)
            materialAction = MaterialActions.changeToNormal;
        ChangeBusinessMaterial(materialAction, busIndex);





        busState -= 1;

        busState = Mathf.Clamp(busState, 1, 4);


        if (locationIndex == -1 || locationIndex > LocationsDataController.LOCATIONS_COUNT)
        {
            Debug.Log("Got ya");
        }
        BusinessPartsPositions partPositions = LocationsDataController.BusinessPartsPositions[(locationIndex - 1) * LocationsDataController.BUSINESS_COUNT + busIndex];
        int count = LocationsDataController.BusinessPartsPositions[(locationIndex - 1) * LocationsDataController.BUSINESS_COUNT + busIndex].statePositions.Count;
        if (count < busState)
        {
            Debug.Log(busWrapper.currentBusName + " out of states!");
            busState = 1;
        }

        BusinessMainPartsPositions currentBusPositions = LocationsDataController.BusinessPartsPositions[(locationIndex - 1) * LocationsDataController.BUSINESS_COUNT + busIndex].statePositions[busState - 1];

        graphicsTransform.localPosition = currentBusPositions.graphicsPosition;
        notActivated.localPosition = partPositions.notActivatedPosition;

        if (currentBusPositions.backPosition.x < MAX_POSITION_OFFSET)
        {
            if (unloadPrevious && backRenderer.sprite != Resources.Load<Sprite>("Location" + locationIndex + "/" + busIndex.ToString() + "/" + busState.ToString() + "/back"))
                UnloadUnusedAsset(backRenderer.sprite);
            backRenderer.sprite = Resources.Load<Sprite>("Location" + locationIndex + "/" + busIndex.ToString() + "/" + busState.ToString() + "/back");
            backTransform.localPosition = currentBusPositions.backPosition;
        }
        else
            backRenderer.sprite = null;

        if (currentBusPositions.basePosition.x < MAX_POSITION_OFFSET)
        {
            if (unloadPrevious && baseRenderer.sprite != Resources.Load<Sprite>("Location" + locationIndex + "/" + busIndex.ToString() + "/" + busState.ToString() + "/base"))
                UnloadUnusedAsset(baseRenderer.sprite);
            baseRenderer.sprite = Resources.Load<Sprite>("Location" + locationIndex + "/" + busIndex.ToString() + "/" + busState.ToString() + "/base");
            baseTransform.localPosition = currentBusPositions.basePosition;
        }
        else
            baseRenderer.sprite = null;

        if (currentBusPositions.frontPosition.x < MAX_POSITION_OFFSET)
        {
            if (unloadPrevious && frontRenderer.sprite != Resources.Load<Sprite>("Location" + locationIndex + "/" + busIndex.ToString() + "/" + busState.ToString() + "/front"))
                UnloadUnusedAsset(frontRenderer.sprite);
            frontRenderer.sprite = Resources.Load<Sprite>("Location" + locationIndex + "/" + busIndex.ToString() + "/" + busState.ToString() + "/front");
            frontTransform.localPosition = currentBusPositions.frontPosition;
        }
        else
            frontRenderer.sprite = null;

        if (currentBusPositions.mainPosition.x < MAX_POSITION_OFFSET)
        {
            if (unloadPrevious && mainRenderer.sprite != Resources.Load<Sprite>("Location" + locationIndex + "/" + busIndex.ToString() + "/" + busState.ToString() + "/main"))
                UnloadUnusedAsset(mainRenderer.sprite);
            mainRenderer.sprite = Resources.Load<Sprite>("Location" + locationIndex + "/" + busIndex.ToString() + "/" + busState.ToString() + "/main");
            mainTransform.localPosition = currentBusPositions.mainPosition;
        }
        else
            mainRenderer.sprite = null;

        if (currentBusPositions.roofPosition.x < MAX_POSITION_OFFSET)
        {
            if (unloadPrevious && roofRenderer.sprite != Resources.Load<Sprite>("Location" + locationIndex + "/" + busIndex.ToString() + "/" + busState.ToString() + "/roof"))
                UnloadUnusedAsset(roofRenderer.sprite);
            roofRenderer.sprite = Resources.Load<Sprite>("Location" + locationIndex + "/" + busIndex.ToString() + "/" + busState.ToString() + "/roof");
            roofTransform.localPosition = currentBusPositions.roofPosition;
        }
        else
            roofRenderer.sprite = null;

        switch (currentBusPositions.mascotPlace)
        {
            case BusinessPartsPositions.MascotPlace.main:
                mascotTransform.parent = mainTransform;
                break;
            case BusinessPartsPositions.MascotPlace.roof:
                mascotTransform.parent = roofTransform;
                break;
            case BusinessPartsPositions.MascotPlace.front:
                mascotTransform.parent = frontTransform;
                break;
            case BusinessPartsPositions.MascotPlace.back:
                mascotTransform.parent = backTransform;
                break;
            default:
                break;
        }

        mascotTransform.localPosition = currentBusPositions.mascotPosition;
        mascotTransform.localScale = currentBusPositions.mascotScale;
        if (unloadPrevious && mascotRenderer.sprite != Resources.Load<Sprite>("Location" + locationIndex + "/" + busIndex.ToString() + "/Mascot"))
            UnloadUnusedAsset(mascotRenderer.sprite);

        mascotRenderer.sprite = Resources.Load<Sprite>("Location" + locationIndex + "/" + busIndex.ToString() + "/Mascot");

        if (!isLoaded)
            isLoaded = true;

        if (loadCompleted != null)
            loadCompleted();

        StartRefresh();
    }

    /// <summary>
    /// Both private overloads do nothing before the first load and on a null sprite.
    /// Resources.UnloadAsset releases the sprite's texture, not the sprite object.
    /// </summary>
    void UnloadUnusedAsset(SpriteRenderer spriteRenderer)
    {
        if (isLoaded && spriteRenderer.sprite != null)
            Resources.UnloadAsset(spriteRenderer.sprite.texture);
    }

    void UnloadUnusedAsset(Sprite sprite)
    {
        if (isLoaded && sprite != null)
            Resources.UnloadAsset(sprite.texture);
    }

    /// <summary>
    /// Unlike the private overloads, this ignores isLoaded; only the null check guards it.
    /// </summary>
    public static void UnloadAnySprite(Sprite sprite)
    {
        if (sprite != null)
            Resources.UnloadAsset(sprite.texture);
    }


    /// <summary>
    /// Chosen from the business state in both loaders and applied by ChangeBusinessMaterial.
    /// </summary>
    enum MaterialActions
    {
        none,
        changeToGray,
        changeToNormal
    }

    #region Update bus graphics

    /// <summary>
    /// Adds a Refresh to loadingRoutines and runs it through CoroutineExecutioner. Without that
    /// runner it is added but never started.
    /// </summary>
    void StartRefresh()
    {
        loadingRoutines.Add(Refresh());
        if (CoroutineExecutioner.instance != null)
            CoroutineExecutioner.instance.ExecuteRoutine(loadingRoutines[loadingRoutines.Count - 1]);
    }

    /// <summary>
    /// Captures all six sprites, waits two frames, then sets each renderer to null and back to its
    /// captured sprite. The locals are cleared at the end so the finished iterator holds no sprite
    /// references.
    /// </summary>
    IEnumerator Refresh()
    {

        var backSprite = backRenderer.sprite;
        var baseSprite = baseRenderer.sprite;
        var frontSprite = frontRenderer.sprite;
        var mainSprite = mainRenderer.sprite;
        var roofSprite = roofRenderer.sprite;
        var mascotSprite = mascotRenderer.sprite;


        yield return null; yield return null;

        backRenderer.sprite = null;
        baseRenderer.sprite = null;
        frontRenderer.sprite = null;
        mainRenderer.sprite = null;
        roofRenderer.sprite = null;
        mascotRenderer.sprite = null;
        backRenderer.sprite = backSprite;
        baseRenderer.sprite = baseSprite;
        frontRenderer.sprite = frontSprite;
        mainRenderer.sprite = mainSprite;
        roofRenderer.sprite = roofSprite;
        mascotRenderer.sprite = mascotSprite;


        backSprite = null;
        baseSprite = null;
        frontSprite = null;
        mainSprite = null;
        roofSprite = null;
        mascotSprite = null;
    }

    #endregion

    /// <summary>
    /// Name and state from the last accepted load. LoadBusinessGraphics compares the wrapper's
    /// current values against them to skip repeated loads.
    /// </summary>
    string previousBusName;
    Business.State previousState;

    /// <summary>
    /// Invoked through the wrapper's refreshBuildingGraphics event. When the name and state are
    /// unchanged and no faster reload is needed, it only raises loadCompleted, so Location's
    /// counter still advances.
    /// </summary>
    public void LoadBusinessGraphics(int locationIndex, int busIndex, int busState, bool immediately, bool unloadPrevious)
    {
        if (previousBusName == busWrapper.currentBusName && previousState == busWrapper.currentBusiness.state && !IsNeedLoadFaster(immediately))
        {
            if (loadCompleted != null)
                loadCompleted();
            return;
        }

        // When the same business moves into Level1 or Building, the previous textures are kept
        // rather than unloaded.
        if (previousBusName == busWrapper.currentBusName)
        {
            if (busWrapper.currentBusiness.state == Business.State.Level1 || busWrapper.currentBusiness.state == Business.State.Building)
            {
                unloadPrevious = false;
            }
        }

        // Recorded before loading starts, so a repeat call while the routine is still running
        // counts as unchanged.
        previousBusName = busWrapper.currentBusiness.name.ToString();
        previousState = busWrapper.currentBusiness.state;

        // Stops earlier loaders and refreshes so an old routine cannot overwrite the new sprites.
        // The deferred branch below uses CoroutineExecutioner.instance without a null check, so it
        // requires that runner.
        if (CoroutineExecutioner.instance != null)
            CoroutineExecutioner.instance.StopAllRoutines(loadingRoutines);

        if (immediately)
            LoadBusinessStraight(locationIndex, busIndex, busState, unloadPrevious);
        else
        {
            loadingRoutines.Add(LoadBusinessRoutine(locationIndex, busIndex, busState, unloadPrevious));
            CoroutineExecutioner.instance.ExecuteRoutine(loadingRoutines[loadingRoutines.Count - 1]);
        }
    }

    /// <summary>
    /// Returns true only for an immediate request with unchanged name and state while
    /// loadingRoutines holds any non-null entry. This lets a pending spread-out load be replaced by
    /// the straight one.
    /// </summary>
    public bool IsNeedLoadFaster(bool isLoadImmediately)
    {
        if (previousBusName == busWrapper.currentBusName && previousState == busWrapper.currentBusiness.state && isLoadImmediately)
        {
            foreach (var item in loadingRoutines)
            {
                if (item != null)
                    return true;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Only the back renderer's shader name is compared. If it already matches the target, nothing
    /// is assigned; otherwise all six renderers receive the new material.
    /// </summary>
    private void ChangeBusinessMaterial(MaterialActions materialAction, int busIndex)
    {
        Material newMaterial = null;
        if (materialAction == MaterialActions.none)
        {
            // With none, the default material is applied only when the back renderer's shader
            // differs from it.
            if(GameResources.Instance.defaultSpriteMaterial.shader.name == backRenderer.sharedMaterial.shader.name)
                return; //if already right mat
            newMaterial = GameResources.Instance.defaultSpriteMaterial;
        }
        else if (materialAction == MaterialActions.changeToNormal)
            newMaterial = GameResources.Instance.defaultSpriteMaterial;
        else if (materialAction == MaterialActions.changeToGray)
            newMaterial = GameResources.Instance.grayScaleMaterial;
        if (newMaterial.shader.name == backRenderer.sharedMaterial.shader.name)
            return; //if already right mat



        backRenderer.material = newMaterial;
        baseRenderer.material = newMaterial;
        frontRenderer.material = newMaterial;
        mainRenderer.material = newMaterial;
        mascotRenderer.material = newMaterial;
        roofRenderer.material = newMaterial;
    }

    /// <summary>
    /// Removes the handler added by the Transform constructor. Location calls this from OnDestroy
    /// after unsubscribing from loadCompleted.
    /// </summary>
    public void Dispose()
    {
        busWrapper.refreshBuildingGraphics -= LoadBusinessGraphics;
    }
}
