using UnityEngine;
using Structures;

public class GridController : MonoBehaviour {
    public enum gridStatus { water, land }      //размещать можно только на суше

    public struct GridPosition {
        public int i;
        public int j;
        public Vector3 worldPosition;
    }

    private const int GRID_SIZE = 70;               //размер массива ячеек
    private const int LAND_SIZE = 35;               //сторона ромба суши в ячейках
    private const float CELL_HALF_WIDTH = 32f;      //половина ширины ромба ячейки в мировых координатах
    private const float CELL_HALF_HEIGHT = 16f;     //половина высоты ромба ячейки

    //ячейка [i, j] стоит в origin + i * (CELL_HALF_WIDTH, CELL_HALF_HEIGHT) + j * (0, -2 * CELL_HALF_HEIGHT):
    //шаг (i + 1, j + 1) ведёт вправо-вниз, (i - 1, j) - влево-вниз (как в DrawOrderController и TileController.CheckForBushes)
    private static Vector3 origin;

    private static gridStatus[,] cellsStatus;

    private static bool[,] cellsWithTiles;          //занятые тайлами и кустами

    private static bool[,] cellsWithBuildings;      //занятые зданиями

    void Awake () {
        // Shifting left by (LAND_SIZE - 1) * CELL_HALF_WIDTH = 34 * 32 = 1088 puts cell [34, 17],
        // the middle of the land rhombus, exactly on the object: x = 34 * 32 - 1088 = 0, y = (34 -
        // 34) * 16 = 0.
        origin = transform.position - new Vector3((LAND_SIZE - 1) * CELL_HALF_WIDTH, 0f, 0f);     //центр суши - в позиции объекта
        cellsStatus = new gridStatus[GRID_SIZE, GRID_SIZE];
        cellsWithTiles = new bool[GRID_SIZE, GRID_SIZE];
        cellsWithBuildings = new bool[GRID_SIZE, GRID_SIZE];
        for (int i = 0; i < GRID_SIZE; i++) {
            for (int j = 0; j < GRID_SIZE; j++) {
                // Land is the rhombus 0 <= j < 35 and 0 <= i - j < 35, which is 35 * 35 cells. The
                // largest i is 68, so it fits in the 70-wide array. Every other cell keeps the
                // enum default, water.
                if (j < LAND_SIZE && i - j >= 0 && i - j < LAND_SIZE)
                    cellsStatus[i, j] = gridStatus.land;
            }
        }
    }

    public static Vector3 GetWorldPosition (Position position) {
        return origin + new Vector3(position.I * CELL_HALF_WIDTH, (position.I - 2 * position.J) * CELL_HALF_HEIGHT, 0f);
    }

    /// <summary>
    /// Ячейка, в ромб которой попадает точка (в пределах массива)
    /// </summary>
    public static GridPosition GetNearestFromArray (Vector2 worldPoint) {
        float x = (worldPoint.x - origin.x) / CELL_HALF_WIDTH;
        float y = (worldPoint.y - origin.y) / CELL_HALF_HEIGHT;
        GridPosition nearest;
        // This inverts GetWorldPosition: x = i and y = i - 2j, so x - y = 2j. The result is
        // clamped to the array, not to land, so callers still need CheckIfCorrectTypeOfLand.
        nearest.j = Mathf.Clamp(Mathf.RoundToInt((x - y) / 2f), 0, GRID_SIZE - 1);
        nearest.i = Mathf.Clamp(Mathf.RoundToInt((x + y) / 2f) + nearest.j, 0, GRID_SIZE - 1);     //(x + y) / 2 = i - j
        nearest.worldPosition = GetWorldPosition(new Position(nearest.i, nearest.j));
        return nearest;
    }

    public static bool CheckIfCorrectTypeOfLand (int i, int j, gridStatus status) {
        return IsInGrid(i, j) && cellsStatus[i, j] == status;
    }

    /// <summary>
    /// i and j must already lie in 0..GRID_SIZE - 1, because nothing checks bounds here.
    /// </summary>
    public static bool CheckIfCellsOccupied (int i, int j, StuffType type) {
        return GetCells(type)[i, j];
    }

    public static bool CheckCellWithBuilding (GridPosition position) {     //здание в самой ячейке или вплотную к ней
        for (int l = -1; l <= 1; l++) {
            for (int w = -1; w <= 1; w++) {
                // l steps along the (i + 1, j + 1) diagonal and w shifts only i. Together they
                // cover the nine cells around the position, and neighbours outside the grid are
                // skipped.
                int i = position.i - w + l;
                int j = position.j + l;
                if (IsInGrid(i, j) && cellsWithBuildings[i, j])
                    return true;
            }
        }
        return false;
    }

    public static void OccupieCell (Position position, StuffType type) {
        GetCells(type)[position.I, position.J] = true;
    }

    public static void OccupieCells (int i, int j, StuffType type) {
        OccupieCell(new Position(i, j), type);
    }

    public static void FreeCell (Position position, StuffType type) {
        GetCells(type)[position.I, position.J] = false;
    }

    static bool[,] GetCells (StuffType type) {
        // Every type other than building uses the tile array.
        return type == StuffType.building ? cellsWithBuildings : cellsWithTiles;
    }

    static bool IsInGrid (int i, int j) {
        return i >= 0 && j >= 0 && i < GRID_SIZE && j < GRID_SIZE;
    }
}
