using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Structures;
using Tapitalist;

/// <summary>
/// Places, replaces and erases tiles and bushes on the grid. Edits are staged in tilesToAdd and
/// tilesToRemove until Confirm commits them or Remove undoes them.
/// </summary>
public class TileController : MonoBehaviour {
	private bool isEraser = false;

    [SerializeField]
    private List<Stuff> grassData;      //загруженные даные об уличных элементах (тайлах и "кустах")
	private Dictionary<int, Stuff> grassDictionary;	//то же самое, но для удобства поиска

    private const string OBSTACLE_TAG = "Obstacle";

    public delegate void StuffLoaded(int structureId, PurchseStatus purchseStatus, StuffType type, int quantity);  //делегат для оповещения о загруженном статусе обустройства

    public delegate void StuffLoadedShort(int structureId, StuffType type);  //делегат для оповещения о загруженном статусе обустройства

    public event StuffLoaded stuffInitialCreated;  //ивент оповещающий о загруженном 

    /// <summary>
    /// Holds committed tiles only, keyed by GenerateGridCode. Staged new tiles enter it only in
    /// Confirm.
    /// </summary>
    private Dictionary<string, TileBehaviour> allTilesBehaviour = new Dictionary<string, TileBehaviour>();   //все загруженные "кусты" и тайлы в виде скриптов

    GameObject currentActiveFab;    //в случае реэкспаната, записывает на какой префаб был совершен клик

    int currentActiveId;            //в случае реэкспаната, записывает на какой конкретно тайл/куст был совершен клик

    TileBehaviour.TileBaseType currentActiveType;

    GridController.gridStatus currentActiveGridStatus = GridController.gridStatus.land;    //статус ячейки на которой можно выполнять размещение

    Transform thisTransform;

    StuffType mainType = StuffType.tile;  //основной тип стафа, с которым работаем

    public delegate void ActivateEditor (bool isActive, StuffType type);   //ивент для открытия редактора

    public event ActivateEditor editorModeActivation;

    public bool isBusy { get; private set; }    //когда редактор активен, размещение - занято

    public int tilesTypeCount {                 // количество типов тайлов (дороги, клумбы и т д)
        get {
            return grassData.Count;
        }
    }


    //список ТТИ("кустов") и тайлов, которые необходимо добавить
    private List<TileBehaviour> tilesToAdd = new List<TileBehaviour>();

    //список ТТИ("кустов") и тайлов, которые необходимо удалить
    private List<TileBehaviour> tilesToRemove = new List<TileBehaviour>();

    public const int ID_TO_TILES_OFFSET = 701;      //для совпадения с конфигом (остальные - кусты остаются с оригинальными id)
    public const int ID_TO_BUSHES_OFFSET = 801;      //для совпадения с конфигом (остальные - кусты остаются с оригинальными id)

    // Use this for initialization
    void Awake () {
        isBusy = false;
	}

    void Start() {
        LoadGrassData();
    }

    /// <summary>
    /// Загрузка данных об всех тайлах (дороги, клумбы и т д)
    /// </summary>
    void LoadGrassData() {
        grassData = GameLoader.Instance.GetGrassStuffList();
        grassDictionary = new Dictionary<int, Stuff>();
        // Dictionary.Add throws on a repeated structureId. Each entry is reported as a tile with
        // quantity 0, and only to handlers subscribed before this runs.
        for (int i = 0; i < grassData.Count; i++) {
            grassDictionary.Add(grassData[i].structureId, grassData[i]);
            if(stuffInitialCreated != null)
                stuffInitialCreated(grassData[i].structureId, grassData[i].purchased, StuffType.tile, 0);
        }
    }

    /// <summary>
    /// Начало размещения (редактирования) тайлов
    /// </summary>
    /// <param name="grassIndex">тип тайла или куста, который будем размещать</param>
    /// <param name="currentType">тайл или куст, который будем размещать</param>
    public void Place (int grassIndex, TileBehaviour.TileBaseType currentType) {
        // Ids below ID_TO_TILES_OFFSET are rejected. A call while a session is open is dropped, so
        // the staged lists are not replaced.
        if (grassIndex < ID_TO_TILES_OFFSET)
            return;
        if (isBusy) {
           

            return;
        }
        isBusy = true;
        currentActiveType = currentType;
        // A road with exactly the base id switches the session into eraser mode.
        if (grassIndex == ID_TO_TILES_OFFSET && currentActiveType == TileBehaviour.TileBaseType.road)
        {
            isEraser = true;
        }
        tilesToAdd = new List<TileBehaviour>();
        tilesToRemove = new List<TileBehaviour>();
        if (currentActiveType == TileBehaviour.TileBaseType.road) {   
            currentActiveFab = Resources.Load<GameObject>("Creators/Tiles/" + grassIndex);
        } else {
            currentActiveFab = Resources.Load<GameObject>("Creators/Tiles/" + grassIndex);
        }
        ActivateEditorHandler(true, StuffType.tile);
        currentActiveId = grassIndex;
       
    }

  

    /// <summary>
    /// создание всех тайлов
    /// </summary>
    public void CreateAllTiles () {
        if (grassData.Count == 0) {
            LoadGrassData();
        }
        for(int i = 0; i < grassData.Count; i++) {
            for(int j = 0; j < grassData[i].position.Count; j++) {
                TileBehaviour tempTileScript;
                if(grassData[i].structureId < ID_TO_BUSHES_OFFSET) 
                    tempTileScript = Instantiate(Resources.Load<GameObject>("Creators/Tiles/" + grassData[i].structureId), GridController.GetWorldPosition(grassData[i].position[j]), Quaternion.identity).GetComponent<TileBehaviour>();
                else
                    tempTileScript = Instantiate(Resources.Load<GameObject>("Creators/Tiles/" + grassData[i].structureId), GridController.GetWorldPosition(grassData[i].position[j]), Quaternion.identity).GetComponent<TileBehaviour>();
                tempTileScript.SetPosition(grassData[i].position[j]);
                tempTileScript.ChangeDrawOrder();
                // Add throws if two saved positions map to the same cell.
                allTilesBehaviour.Add(tempTileScript.GetCodeOfGridPosition(), tempTileScript);
                // Committed tiles occupy their cells, so later placement treats those cells as
                // taken.
                GridController.OccupieCell(allTilesBehaviour[tempTileScript.GetCodeOfGridPosition()].GetPosition(), allTilesBehaviour[tempTileScript.GetCodeOfGridPosition()].GetStuffType());

                
            }
        }
    }

    public List<Stuff> GetTilesData() {
        if(grassData.Count == 0)
            LoadGrassData();
        return grassData;
    }

    // Update is called once per frame
    void Update () {
        // This runs every frame while the editor is open, so a dragged finger paints or erases
        // cell after cell.
        if (isBusy) {
            Touch();
        }
	}

    void Touch () {
        if (!isBusy) return;
        if (CheckMovingAbility ()) {
            // Touches over UI elements are ignored.
            if (HomeCameraBehaviour.CheckUIObjectsInPosition (Input.mousePosition)) {
                return;
            }
            Vector2 currentTouchWorldPoint = Camera.main.ScreenToWorldPoint (Input.mousePosition);
            //Convert click coordinates to Cell Coordinates for the array
            GridController.GridPosition currentTouchPositionInGrid = GridController.GetNearestFromArray(currentTouchWorldPoint);
            if (GridController.CheckIfCorrectTypeOfLand (currentTouchPositionInGrid.i, currentTouchPositionInGrid.j, currentActiveGridStatus)) {
                // An occupied cell is erased or replaced here; a free cell is handled further
                // down.
                if (GridController.CheckIfCellsOccupied (currentTouchPositionInGrid.i, currentTouchPositionInGrid.j, mainType)) {       //если клетка занята - заменяем её
                    // In eraser mode the grid cell stays occupied; hiding the tile only stages the
                    // erase.
                    if (isEraser) {      //если мы хотим удалить ТТИ
                        TileBehaviour tempTileToErase = FindTile(currentTouchPositionInGrid.i, currentTouchPositionInGrid.j);     //находим его
                        if (tempTileToErase != null) {           
                            tilesToRemove.Add(tempTileToErase);                     //временно добавляем в список ТТИ на удаление
                            tilesToRemove[tilesToRemove.Count - 1].gameObject.SetActive(false);     //выключаем его визуально
                        }
                        return;        //дальше не выполняется
                    } else {        
                        if (currentActiveType == TileBehaviour.TileBaseType.bushes && GridController.CheckCellWithBuilding(currentTouchPositionInGrid))    //кусты нельзя ставить впритык к зданиям
                            return;
                        TileBehaviour tempTileScript = FindTile(currentTouchPositionInGrid.i, currentTouchPositionInGrid.j);  //находим занимаемую ТТИ
                        // A tile is replaced only if the committed tile differs from the chosen
                        // type and no staged tile already sits in this cell. This keeps a held
                        // finger from stacking copies frame after frame.
                        if (tempTileScript != null && tempTileScript.GetGrassType() != currentActiveId && !CheckTempForTile(currentTouchPositionInGrid.i, currentTouchPositionInGrid.j)) {  //если в той же клетке нет временных ТТИ и занимающий ТТИ не того же типа, что размещаемый
                            tilesToRemove.Add(tempTileScript);      //добавляем в список временных на удаление
                            // The old tile is hidden rather than destroyed, and its cell stays
                            // occupied, so Remove can bring it back.
                            tilesToRemove[tilesToRemove.Count - 1].thisGameObject.SetActive(false);      //выключаем его визуально
                            TileBehaviour tempTileToAdd = Instantiate(currentActiveFab, currentTouchPositionInGrid.worldPosition, Quaternion.identity).GetComponent<TileBehaviour>();    //размещаем новый ТТИ 
                            tilesToAdd.Add(tempTileToAdd);      //добавляем в список временных на добавление
                            tilesToAdd[tilesToAdd.Count - 1].SetPosition(currentTouchPositionInGrid.i, currentTouchPositionInGrid.j);   //даём ТТИ его ячейки
                            tilesToAdd[tilesToAdd.Count - 1].ChangeDrawOrder(); //меняем очерередность отрисовки
                        }
                        return;
                    }
                }
                if (currentActiveType == TileBehaviour.TileBaseType.bushes && GridController.CheckCellWithBuilding(currentTouchPositionInGrid))     //кусты нельзя ставить впритык к зданиям
                    return;
                if (!isEraser) {        //если мы создаём
                    TileBehaviour tempTileScript = Instantiate(currentActiveFab, currentTouchPositionInGrid.worldPosition, Quaternion.identity).GetComponent<TileBehaviour>();
                    tilesToAdd.Add(tempTileScript);
                    tilesToAdd[tilesToAdd.Count - 1].SetPosition(currentTouchPositionInGrid.i, currentTouchPositionInGrid.j);   //даём ТТИ его ячейки
                    tilesToAdd[tilesToAdd.Count - 1].ChangeDrawOrder(); //меняем очерередность отрисовки
                    // The cell is occupied at once. On the next frame it takes the occupied
                    // branch, finds no committed tile there, and adds nothing.
                    GridController.OccupieCells(currentTouchPositionInGrid.i, currentTouchPositionInGrid.j, mainType);      //занимаем ячейку
                }
            }
        }
    }

    public static bool CheckMovingAbility () {
        // Requires the primary button and exactly one touch, so pinches and other multi-finger
        // gestures never place or erase.
        return Input.GetMouseButton (0) && Input.touchCount == 1;
    }

    public void Confirm () {        //кнопка да
        if (isEraser) {      //если удаляли
            ConfirmErase();
            return;
        }
        // Replaced tiles must leave the dictionary before the new ones go in; in the other order,
        // Add would throw on their shared cell keys. ConfirmErase(false) keeps the cells occupied,
        // since the new tiles sit there, and skips the save and editor close done below.
        if (tilesToRemove.Count > 0) {        //если мы перезаписываем траву/дорогу/клумбу - освобождаем всё, что было под ТТИ
            ConfirmErase(false);
        }
        for (int i = 0; i < tilesToAdd.Count; i++) {
            allTilesBehaviour.Add(tilesToAdd[i].GetCodeOfGridPosition(), tilesToAdd[i]);
        }
        Stuff tempStuff = grassData[0];        //в связи с тем, что траву/дорогу/клумбу перезаписываем, то data буду заново записывать. Делаю сразу ТТИ по умолчанию (для id == 0)
        bool neededIdFound = false;     //проверяем, если размещаем новые тайлы
        // Staged positions are appended to the Stuff whose structureId equals currentActiveId.
        for (int i = 0; i < grassData.Count; i++) {
            if (grassData[i].structureId == currentActiveId) {
                tempStuff = grassData[i];
                neededIdFound = true;
                break;
            }
        }
        if (!neededIdFound) {
            Debug.LogError("No such tile type");
            return;       
        }
        for (int i = 0; i < tilesToAdd.Count; i++) {
            tempStuff.position.Add(tilesToAdd[i].GetPosition() );
        }
        GameLoader.Instance.StuffFullSave();
        isBusy = false;

        ActivateEditorHandler(false, StuffType.tile);

        tilesToAdd.Clear();
    }

    public void Remove () {         //кнопка нет
        if (isEraser) {
            CancelErase();
            return;
        }
        // Cells of the new tiles are freed first, then the hidden old tiles occupy theirs again.
        // In the other order, a replaced cell would end up free.
        for (int i_temp = tilesToAdd.Count-1; i_temp >= 0 ; i_temp--) {        //освобождаем клетки и удаляем ТТИ
            GridController.FreeCell(tilesToAdd[i_temp].GetPosition(), tilesToAdd[i_temp].GetStuffType());
            Destroy(tilesToAdd[i_temp].gameObject);
        }
        if (tilesToRemove.Count > 0) {
            for(int i_temp = tilesToRemove.Count - 1; i_temp >= 0; i_temp--) {           //оставляем старые тайлы
                GridController.OccupieCell(tilesToRemove[i_temp].GetPosition(), tilesToRemove[i_temp].GetStuffType());
                tilesToRemove[i_temp].thisGameObject.SetActive(true);
            }
        }
        isBusy = false;
        ActivateEditorHandler(false, StuffType.tile);
        tilesToAdd.Clear();
        tilesToRemove.Clear();
    }

    /// <summary>
    /// Sees committed tiles only; staged new ones are checked by CheckTempForTile.
    /// </summary>
    public TileBehaviour FindTile(int i, int j) {    //ищем в кешированном словаре скриптов
        if (allTilesBehaviour.ContainsKey(GenerateGridCode(i, j)))
            return allTilesBehaviour[GenerateGridCode(i, j)];
        return null;
    }

    /// <summary>
    /// Для кеширования в словаре, для каждой клетки свой код (пара цифр, разделённая вертикальной чертой)
    /// </summary>
    /// <param name="i"></param>
    /// <param name="j"></param>
    /// <returns></returns>
    public static string GenerateGridCode(int i, int j) {
        // Example: (3, 12) gives "3|12". The separator keeps (1, 23) and (12, 3) apart.
        return i + "|" + j;
    }

    public static string GenerateGridCode(Position currentPosition) {
        return currentPosition.I + "|" + currentPosition.J;
    }

    /// <summary>
    /// With isFreeCell false, the cells stay occupied and the caller saves and closes the editor.
    /// </summary>
    public void ConfirmErase(bool isFreeCell = true) {         //собственно, удаление ТТИ
        for (int i = 0; i < tilesToRemove.Count; i++) {
            if (allTilesBehaviour.ContainsKey(tilesToRemove[i].GetCodeOfGridPosition()))
                allTilesBehaviour.Remove(tilesToRemove[i].GetCodeOfGridPosition());
            if (isFreeCell)
                GridController.FreeCell(tilesToRemove[i].GetPosition(), mainType);
            // grassDictionary is keyed by structureId, so the tile's currentType value must equal
            // an existing structureId or this throws KeyNotFoundException.
            grassDictionary[(int)tilesToRemove[i].currentType].position.Remove(tilesToRemove[i].GetPosition());
            Destroy(tilesToRemove[i].gameObject);
        }
        if (isFreeCell) {
            GameLoader.Instance.StuffFullSave();             //сохраняем
            ActivateEditorHandler(false, StuffType.tile);
        }
        isBusy = false;
        isEraser = false;       //делаем активным снова размещение обычных ТТИ
        tilesToRemove.Clear();
    }

    /// <summary>
    /// Eraser mode never freed any cell, so showing the hidden tiles again is enough.
    /// </summary>
    public void CancelErase() {
        for (int i = 0; i < tilesToRemove.Count; i++) {
            tilesToRemove[i].thisGameObject.SetActive(true);
        }
        isEraser = false;
        isBusy = false;     //делаем активным снова размещение обычных ТТИ
        ActivateEditorHandler(false, StuffType.tile);
        tilesToRemove.Clear();
    }

    /// <summary>
    /// Returns -1 when no committed tile is at that cell.
    /// </summary>
    int GetTileId(int i, int j) {   //опрос тайла на его тип, по его координатам на клетке
        TileBehaviour tempScript = FindTile(i, j);
        if (tempScript == null)
            return -1;
        return tempScript.GetGrassType(); ;
    }

    bool CheckTempForTile(int i, int j) { //временные да/нет клумбы/дороги/травы
        for (int i_temp = 0; i_temp < tilesToAdd.Count; i_temp++) {
            if (tilesToAdd[i_temp].IsMatchCellPosition(i, j))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Removes whatever committed tile sits at each listed cell; CheckForBushes does the filtering
    /// to bushes. An empty list returns without saving.
    /// </summary>
    public void EraseBushes(List<Position> listOfCodes) {
        if (listOfCodes.Count < 1)
            return;
        for (int i = 0; i < listOfCodes.Count; i++) {
            int temp = -1;
            if (allTilesBehaviour.ContainsKey(GenerateGridCode(listOfCodes[i])) ) {
                temp = (int)allTilesBehaviour[GenerateGridCode(listOfCodes[i])].currentType;
                GridController.FreeCell(listOfCodes[i], mainType);
                grassDictionary[temp].position.Remove(allTilesBehaviour[GenerateGridCode(listOfCodes[i])].GetPosition() );
                Destroy(allTilesBehaviour[GenerateGridCode(listOfCodes[i])].gameObject);
                allTilesBehaviour.Remove(GenerateGridCode(listOfCodes[i]));
            }
        }
        GameLoader.Instance.StuffFullSave();
    }

    /// <summary>
    /// Проверка на кусты (удаляем их под последующим размещением при необходимости)
    /// </summary>
    /// <param name="pivotX"></param>
    /// <param name="pivotY"></param>
    /// <param name="sizeByX"></param>
    /// <param name="sizeByY"></param>
    /// <param name="isErase">был ли подтверждён выбор</param>
    /// <returns></returns>
    public List<Position> CheckForBushes(int pivotX, int pivotY, int sizeByX = 1, int sizeByY =1, bool isErase = false) {
        // Only bushes are collected. With isErase false nothing changes, and the list is just
        // returned.
        List<Position> codesToErase = new List<Position>();
        for (int i = 0; i < sizeByX; i++) {
            for (int j = 0; j < sizeByY; j++) {
                string tempCode = GenerateGridCode(pivotX - j + i, pivotY + i);
                if (allTilesBehaviour.ContainsKey(tempCode) && allTilesBehaviour[tempCode].baseType == TileBehaviour.TileBaseType.bushes) {
                    codesToErase.Add(new Position(pivotX - j + i, pivotY + i));
                }
            }
        }
        if (isErase)
            EraseBushes(codesToErase);
        return codesToErase;
    }

    /// <summary>
    /// Does nothing when no handler is subscribed.
    /// </summary>
    void ActivateEditorHandler(bool isActive, StuffType type) {
        if (editorModeActivation != null)        //делаем лишнее UI неактивным
            editorModeActivation(isActive, type);
    }

   
}
