using UnityEngine;
using Structures;

public class TileBehaviour : BaseHomeObject {
    //значения - первые id дорог и кустов в конфиге; у конкретного ТТИ тип равен его id
    public enum TileBaseType { road = TileController.ID_TO_TILES_OFFSET, bushes = TileController.ID_TO_BUSHES_OFFSET }

    public GameObject thisGameObject { get; private set; }

    public TileBaseType baseType { get; private set; }      //дорога (клумба, трава) или куст

    public TileBaseType currentType { get; private set; }   //конкретный тип ТТИ (его structureId)

    protected override void Awake () {
        base.Awake();
        thisGameObject = gameObject;
        // The cast accepts any structure id, so currentType may hold a value with no enum name.
        currentType = (TileBaseType)GetStructureId();
        // Any id below ID_TO_BUSHES_OFFSET counts as road, including ids under ID_TO_TILES_OFFSET.
        baseType = GetStructureId() < TileController.ID_TO_BUSHES_OFFSET ? TileBaseType.road : TileBaseType.bushes;
    }

    public int GetGrassType () {
        return GetStructureId();
    }

    public StuffType GetStuffType () {
        return StuffType.tile;
    }

    public void SetPosition (int i, int j) {
        position = new Position(i, j);
    }

    public void SetPosition (Position position) {
        this.position = position;
    }

    public string GetCodeOfGridPosition () {
        return TileController.GenerateGridCode(position);
    }

    public bool IsMatchCellPosition (int i, int j) {
        return position.I == i && position.J == j;
    }
}
