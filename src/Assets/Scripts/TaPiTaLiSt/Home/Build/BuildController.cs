/*
 * Edits where buildings and decor stand on the home location grid. Place starts editing a new
 * building from the footer, and Select starts editing a long-pressed placed one; both go through
 * StartEditing, which sets isBusy and raises the editor events. While busy, Update drags the
 * building cell by cell through Move, which accepts only pivots where CheckPlace finds land and no
 * other building. SaveBuilding, ResetPosition and RemoveBuilding each end the edit with
 * StopEditing. Grid cells are freed on Select and occupied again on save or reset; a new building
 * holds no cells until it is saved.
 */
using System.Collections.Generic;
using UnityEngine;
using Structures;
using Tapitalist;

public class BuildController : MonoBehaviour {
    public event TileController.ActivateEditor editorModeActivation;       //ивент для открытия редактора

    public event TileController.ActivateEditor setConfirmPanelActiveness;  //пока здание тащат - кнопки панели недоступны

    public event TileController.ActivateEditor setResetBtnActiveness;      //отмена доступна только для уже размещённого здания

    public bool isBusy { get; private set; }    //когда редактор активен, размещение - занято

    BuildingBehaviour currentBuilding;      //здание в редакторе

    Stuff currentStuff;                     //его данные

    bool isNewBuilding;                     //здание только что взято из футера

    Position previousPosition;              //где стояло здание до редактирования

    /// <summary>
    /// True from the first frame of a drag that starts off the UI until the touch ends; the confirm
    /// panel stays disabled meanwhile.
    /// </summary>
    bool isDragging;

    /// <summary>
    /// Rings run from r = 0 to 69, so the search covers a square up to 139 by 139 cells around the
    /// center.
    /// </summary>
    const int SEARCH_RADIUS = 70;           //в каком радиусе (в ячейках) ищем свободное место

    void Awake () {
        isBusy = false;
    }

    /// <summary>
    /// Префаб здания или декора по его id
    /// </summary>
    public GameObject ChooseFab (int structureId) {
        // The prefab file is named by the id, so a decor id of 12 loads Creators/Decor/12.
        if (GameLoader.Instance.stuff[structureId].category == Stuff.Category.Decor)
            return Resources.Load<GameObject>("Creators/Decor/" + structureId);
        return Resources.Load<GameObject>("Creators/Buildings/" + structureId);
    }

    /// <summary>
    /// создание всех размещённых зданий и декора игрока
    /// </summary>
    public void CreateAllBuildings () {
        List<Stuff> stuffList = GameLoader.Instance.GetStuffList();
        for (int i = 0; i < stuffList.Count; i++) {
            // One object is made per saved position, so a decor item saved at three positions
            // gives three objects, each occupying its cells.
            for (int j = 0; j < stuffList[i].position.Count; j++) {
                BuildingBehaviour tempBuilding = CreateBuilding(stuffList[i].structureId, stuffList[i].position[j]);
                OccupyCells(tempBuilding, true);
                tempBuilding.SetOnLocation(true);
            }
        }
    }

    /// <summary>
    /// Начало размещения здания из футера
    /// </summary>
    public void Place (int structureId) {
        if (isBusy)
            return;
        currentStuff = GameLoader.Instance.stuff[structureId];
        // The cell nearest the camera center is the starting point.
        GridController.GridPosition center = GridController.GetNearestFromArray(Camera.main.transform.position);
        currentBuilding = CreateBuilding(structureId, new Position(center.i, center.j));
        // CheckPlace measures currentBuilding's footprint, so the building has to exist before the
        // search runs.
        Position freePosition = FindFreePosition(center);
        currentBuilding.SetWorldAndGridPosition(GridController.GetWorldPosition(freePosition), freePosition);
        currentBuilding.ChangeDrawOrder();
        // The new building occupies no cells until SaveBuilding, so a drag never collides with
        // itself.
        isNewBuilding = true;
        StartEditing();
    }

    /// <summary>
    /// Повторный выбор уже размещённого здания (долгое нажатие)
    /// </summary>
    public void Select (BuildingBehaviour building) {
        // Also refused while the grass editor is busy, so the two editors never run at once.
        if (isBusy || HomeManager.Instance.grassScript.isBusy)
            return;
        currentBuilding = building;
        currentStuff = GameLoader.Instance.stuff[building.GetStructureId()];
        // Kept so that Reset can put the building back and Save or Remove can drop the old entry
        // from the position list.
        previousPosition = building.GetPosition();
        OccupyCells(building, false);       //освобождаем ячейки, чтобы здание могло двигаться
        isNewBuilding = false;
        StartEditing();
    }

    void StartEditing () {
        isBusy = true;
        ActivateEditorHandler(editorModeActivation, true);
        ActivateEditorHandler(setConfirmPanelActiveness, true);
        ActivateEditorHandler(setResetBtnActiveness, !isNewBuilding);
    }

    void Update () {
        if (!isBusy)
            return;
        if (TileController.CheckMovingAbility()) {
            if (!isDragging) {
                // A touch that begins over the UI does not start a drag, so the panel buttons
                // still get it; this is checked only when a drag starts.
                if (HomeCameraBehaviour.CheckUIObjectsInPosition(Input.mousePosition))
                    return;
                isDragging = true;
                ActivateEditorHandler(setConfirmPanelActiveness, false);
            }
            Move();
        } else if (isDragging) {
            isDragging = false;
            ActivateEditorHandler(setConfirmPanelActiveness, true);
            ActivateEditorHandler(setResetBtnActiveness, !isNewBuilding);
        }
    }

    void Move () {
        Vector2 currentTouchWorldPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // Snapping to the nearest cell and using that cell's world position keeps the building on
        // the grid.
        GridController.GridPosition currentTouchPositionInGrid = GridController.GetNearestFromArray(currentTouchWorldPoint);
        Position newPosition = new Position(currentTouchPositionInGrid.i, currentTouchPositionInGrid.j);
        if (CheckPlace(newPosition)) {      //двигаем только туда, где здание помещается
            // Pivots that fail CheckPlace are skipped, so the building stays at the last valid
            // cell under the finger.
            currentBuilding.SetWorldAndGridPosition(currentTouchPositionInGrid.worldPosition, newPosition);
            currentBuilding.ChangeDrawOrder();
        }
    }

    public void SaveBuilding () {       //кнопка да
        Position position = currentBuilding.GetPosition();
        OccupyCells(currentBuilding, true);
        HomeManager.Instance.grassScript.CheckForBushes(position.I, position.J, currentBuilding.GetTilesLenght(), currentBuilding.GetTilesWidth(), true);     //кусты под зданием убираем
        // New decor takes one item from the footer stack, and a new building becomes placed.
        if (isNewBuilding) {
            if (currentStuff.category == Stuff.Category.Decor)
                currentStuff.quantity--;
            else
                currentStuff.purchased = PurchseStatus.placed;
        } else {
            currentStuff.position.Remove(previousPosition);
        }
        // Every save lists the current pivot, so a moved building ends with exactly its new
        // position.
        currentStuff.position.Add(position);
        currentBuilding.SetOnLocation(true);
        GameLoader.Instance.StuffFullSave();
        // Saving comes before StopEditing because StopEditing clears currentStuff and
        // currentBuilding.
        StopEditing();
    }

    public void ResetPosition () {      //кнопка отмены: здание возвращается на прежнее место
        // Restores the pivot saved in Select and occupies again the cells freed there.
        currentBuilding.SetWorldAndGridPosition(GridController.GetWorldPosition(previousPosition), previousPosition);
        currentBuilding.ChangeDrawOrder();
        OccupyCells(currentBuilding, true);
        StopEditing();
    }

    public void RemoveBuilding () {     //кнопка убрать: здание возвращается в футер
        // A new building never entered the position list or the grid, so it is only destroyed.
        if (!isNewBuilding) {
            currentStuff.position.Remove(previousPosition);
            if (currentStuff.category == Stuff.Category.Decor)
                currentStuff.quantity++;
            else
                currentStuff.purchased = PurchseStatus.purchased;
            // The treasure entry for this id, if there is one, learns that the item went back to
            // the footer.
            if (GameLoader.Instance.stuffTreasures.ContainsKey(currentStuff.structureId))
                GameLoader.Instance.stuffTreasures[currentStuff.structureId].OnStuffMovedToFooter();
            currentBuilding.SetOnLocation(false);
            GameLoader.Instance.StuffFullSave();
        }
        Destroy(currentBuilding.gameObject);
        StopEditing();
    }

    /// <summary>
    /// Only the editor event is raised here; the panel events are set again at the next
    /// StartEditing.
    /// </summary>
    void StopEditing () {
        isBusy = false;
        isDragging = false;
        currentBuilding = null;
        currentStuff = null;
        ActivateEditorHandler(editorModeActivation, false);
    }

    BuildingBehaviour CreateBuilding (int structureId, Position position) {
        // The object is placed at the pivot's world position at once.
        GameObject tempObject = Instantiate(ChooseFab(structureId), GridController.GetWorldPosition(position), Quaternion.identity);
        tempObject.name = structureId.ToString();
        BuildingBehaviour tempBuilding = tempObject.GetComponent<BuildingBehaviour>();
        tempObject.GetComponentInChildren<WaitForTouchUtility>();      //долгое нажатие на здание - повторный выбор
        tempBuilding.SetWorldAndGridPosition(tempObject.transform.position, position);
        tempBuilding.ChangeDrawOrder();
        return tempBuilding;
    }

    Position FindFreePosition (GridController.GridPosition center) {       //ближайшее к центру экрана место, где здание помещается
        // Ring r checks only cells whose row or column lies exactly r away: r = 0 is the center, r
        // = 1 the 8 cells around it, and within a ring the lowest i and then the lowest j wins.
        for (int r = 0; r < SEARCH_RADIUS; r++) {
            for (int i = center.i - r; i <= center.i + r; i++) {
                for (int j = center.j - r; j <= center.j + r; j++) {
                    if ((Mathf.Abs(i - center.i) == r || Mathf.Abs(j - center.j) == r) && CheckPlace(new Position(i, j)))
                        return new Position(i, j);
                }
            }
        }
        // When no free spot is found, the center is returned even if it is blocked.
        return new Position(center.i, center.j);
    }

    bool CheckPlace (Position pivot) {
        List<Position> cells = GetCells(currentBuilding, pivot);
        for (int i = 0; i < cells.Count; i++) {
            if (!GridController.CheckIfCorrectTypeOfLand(cells[i].I, cells[i].J, GridController.gridStatus.land) || GridController.CheckIfCellsOccupied(cells[i].I, cells[i].J, StuffType.building))
                return false;
        }
        return true;
    }

    /// <summary>
    /// The building's current position is used, so this must run after its position is set.
    /// </summary>
    void OccupyCells (BuildingBehaviour building, bool isOccupied) {
        List<Position> cells = GetCells(building, building.GetPosition());
        for (int i = 0; i < cells.Count; i++) {
            if (isOccupied)
                GridController.OccupieCell(cells[i], StuffType.building);
            else
                GridController.FreeCell(cells[i], StuffType.building);
        }
    }

    /// <summary>
    /// Ячейки под зданием (как в TileController.CheckForBushes)
    /// </summary>
    List<Position> GetCells (BuildingBehaviour building, Position pivot) {
        List<Position> cells = new List<Position>();
        for (int i = 0; i < building.GetTilesLenght(); i++) {
            for (int j = 0; j < building.GetTilesWidth(); j++) {
                // The footprint is laid diagonally. For a length of 2, a width of 2 and pivot
                // (10,10) this gives (10,10), (9,10), (11,11) and (10,11), which is length times
                // width cells.
                cells.Add(new Position(pivot.I - j + i, pivot.J + i));
            }
        }
        return cells;
    }

    void ActivateEditorHandler (TileController.ActivateEditor handler, bool isActive) {
        // Events without subscribers are skipped, and every call passes StuffType.building.
        if (handler != null)
            handler(isActive, StuffType.building);
    }
}
