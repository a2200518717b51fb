/*
 * Manages a single popup panel of business buttons. Awake keeps one shared instance, records the
 * start position, clears the panel and hides itself. Any left mouse press that does not land on
 * one of the panel's child buttons returns the popup to that hidden state.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Shows business selection menu.
/// </summary>
public class ManagerPopupCanvas : MonoBehaviour {
    private Vector3 startPosition;

    private static ManagerPopupCanvas _instance;

    public GameObject selectBusinessPanel, selectBusinessPanelButtonPrefab;
    private Manager manager;

    public static ManagerPopupCanvas Instance {
        get {
            return _instance;
        }
    }

    public Button backButton;

    private void Awake() {
        // A second copy destroys its own GameObject, while the first one to run Awake becomes the
        // shared Instance.
        if (_instance != null && _instance != this) {
            Destroy(gameObject);
        } else {
            _instance = this;
        }

        startPosition = transform.position;
        manager = null;
        
        foreach (Transform child in selectBusinessPanel.transform) {
            Destroy(child.gameObject);
        }
        busList = new System.Collections.Generic.List<GameObject>();
        backButton.onClick.AddListener(Reset);

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Puts the canvas back at its recorded position and turns raycasting on the object named
    /// ManagersCanvas back on, then empties the panel.
    /// </summary>
    private void Reset() {
        transform.position = startPosition;
        GameObject.Find("ManagersCanvas").GetComponent<GraphicRaycaster>().enabled = true;
        manager = null;

        foreach (Transform child in selectBusinessPanel.transform) {
            Destroy(child.gameObject);
        }
        backButton.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Because disabling also resets, hiding the popup by any route leaves the panel empty.
    /// </summary>
    private void OnDisable() {
        Reset();
    }

    private System.Collections.Generic.List<GameObject> busList;
    /// <summary>
    /// On a left press, counts the panel children that are not the EventSystem's selected object.
    /// If that count equals the child count, nothing in the panel is selected and the popup resets.
    /// With an empty panel both counts are 0, so any click resets.
    /// </summary>
    private void Update() {
        if (Input.GetMouseButtonDown(0)) {
            busList.Clear();
            foreach (Transform child in selectBusinessPanel.transform) {
                busList.Add(child.gameObject);
            }
            int i = 0;
            foreach (GameObject bus in busList) {
                if (EventSystem.current.currentSelectedGameObject != bus) {
                    i++;
                }
            }
            if (i == busList.Count) {
                Reset();
            }
        }
    }

    public void SetManager(ref Manager manager) {
        this.manager = manager;
    }
}
