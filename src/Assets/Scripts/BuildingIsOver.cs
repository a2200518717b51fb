/*
 * A component that holds a business-name label, a GameObject, a business wrapper and a location
 * value.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildingIsOver : MonoBehaviour {

    [SerializeField]
    private Text businessNameText;
    public GameObject go;
    Tapitalist.BusinessWrapper bw;
    int location;
}
