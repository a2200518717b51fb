using UnityEngine;
using Structures;

public class BuildingBehaviour : BaseHomeObject {

    /// <summary>
    /// worldPos and gridPos are stored as given. Callers keep them matching, since nothing here
    /// converts one to the other.
    /// </summary>
    public void SetWorldAndGridPosition (Vector2 worldPos, Position gridPos) {
        transform.position = worldPos;
        position = gridPos;
    }

    public void ReSelect () {       //долгое нажатие: здание снова в редакторе
        HomeManager.Instance.buildScript.Select(this);
    }

    public void SetOnLocation (bool isOnLocation) {     //оповещаем, что здание поставлено или убрано
        Maintance(isOnLocation);
    }
}
