/*
 * Keeps the footer list of bought but unplaced items. Initialize runs once: it finds the list
 * parts and subscribes to editor-mode changes of the build and grass tools and to the
 * friend-location event. It then builds the cells and opens the list. RefreshCells keeps the cells
 * in step with GameLoader's stuff: cells for items no longer in the footer are removed, the rest
 * update their counts, and cells are created for items that lack one. It runs again on each enable
 * after Initialize and whenever an editor mode ends.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Structures;
using Tapitalist;

public class StuffScrollBehaviour : MonoBehaviour {
    private bool isInitialized = false;
    private bool isMenuShown;

    private GameObject viewport;                //сам список
    private Transform content;                  //родитель ячеек
    private Button menuButton;                  //кнопка открытия/закрытия списка

    private List<StuffButtonCell> cells = new List<StuffButtonCell>();     //купленное, но не размещённое

    public void Initialize () {
        // Guards against subscribing twice to the HomeManager events.
        if (isInitialized) return;
        isInitialized = true;
        viewport = transform.Find ("Viewport").gameObject;
        content = transform.Find ("Viewport/Content");
        menuButton = transform.Find ("MenuButton").GetComponent<Button> ();
        menuButton.onClick.AddListener (delegate { ShowMenu (!isMenuShown); });
        HomeManager.Instance.buildScript.editorModeActivation += EditorModeActivated;
        HomeManager.Instance.grassScript.editorModeActivation += EditorModeActivated;
        HomeManager.Instance.friendsScript.HideMainLocation += HideFooter;
        RefreshCells ();
        ShowMenu (true);
    }

    void OnEnable () {
        // Before Initialize the fields are unset, so the refresh is skipped.
        if (isInitialized) RefreshCells ();      //например, после модалки продажи
    }

    public void ShowMenu (bool isShown) {
        isMenuShown = isShown;
        viewport.SetActive (isShown);
    }

    void EditorModeActivated (bool isActive, StuffType type) {
        // The menu button is hidden while placing; leaving the mode refreshes, since a placed item
        // may be gone or its count lower.
        menuButton.gameObject.SetActive (!isActive);
        if (!isActive) RefreshCells ();
    }

    void HideFooter (bool isHidden) {       //на локации друга своё не размещаем
        gameObject.SetActive (!isHidden);
    }

    void RefreshCells () {
        // Walks backwards so that RemoveAt does not skip the cell after a removed one.
        for (int i = cells.Count - 1; i >= 0; i--) {
            if (IsInFooter (cells[i].stuff)) {
                cells[i].UpdateQuantity ();
            } else {
                cells[i].Remove ();
                cells.RemoveAt (i);
            }
        }
        foreach (Stuff stuff in GameLoader.Instance.stuff.Values) {
            // Cells are matched to items by reference, so each item gets at most one cell.
            if (IsInFooter (stuff) && !cells.Exists (cell => cell.stuff == stuff)) {
                CreateCell (stuff);
            }
        }
    }

    void CreateCell (Stuff stuff) {
        GameObject cellObject = Instantiate (Resources.Load<GameObject> ("UI/StuffButtonCell"), content);
        cellObject.name = "Cell" + stuff.structureId;
        StuffButtonCell cell = cellObject.GetComponent<StuffButtonCell> ();
        cell.Initialize (stuff);
        cells.Add (cell);
    }

    static bool IsInFooter (Stuff stuff) {      //декор - пока есть неразмещённые, тайлы остаются всегда
        if (stuff.category == Stuff.Category.Decor)
            return stuff.quantity > 0;
        return stuff.purchased == PurchseStatus.purchased;
    }
}
