/*
 * Pans and pinch-zooms the orthographic main camera on the home location and keeps the visible
 * area inside the island. EnableCameraSettings stores the city zoom and centres the camera on
 * HomeManager, and ZoomOut restores that zoom. Each LateUpdate reads the touches, moves or zooms,
 * then clamps the position. The clamp uses realSize, which only CalculateRealSize updates, so it
 * must run after any size change.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class HomeCameraBehaviour : MonoBehaviour {
    [SerializeField]
    private float homeSize = 320f;          //размер камеры на домашней локации

    [SerializeField]
    private float minSize = 160f;

    [SerializeField]
    private float maxSize = 480f;

    [SerializeField]
    private float zoomSpeed = 0.5f;

    [SerializeField]
    private Vector2 mapHalfSize = new Vector2(1120f, 560f);     //половина размеров острова (GridController) в мировых координатах

    private Camera thisCamera;
    private float citySize;                 //размер камеры в городе, к нему возвращаемся при выходе
    private Vector3 mapCenter;
    private Vector2 realSize;               //половина видимой области в мировых координатах
    private bool isDragging;

    void Awake () {
        thisCamera = GetComponent<Camera>();
        enabled = false;        //включается только на домашней локации (GameLoader.PushScreen)
    }

    public void EnableCameraSettings () {
        citySize = thisCamera.orthographicSize;
        thisCamera.orthographicSize = homeSize;
        mapCenter = HomeManager.Instance.transform.position;
        transform.position = new Vector3(mapCenter.x, mapCenter.y, transform.position.z);
        isDragging = false;
    }

    public void CalculateRealSize () {
        // orthographicSize is half the view height, and half the width is that times the aspect:
        // size 320 on 1920x1080 gives (568.9, 320).
        realSize = new Vector2(thisCamera.orthographicSize * Screen.width / Screen.height, thisCamera.orthographicSize);
    }

    public void ZoomOut () {
        thisCamera.orthographicSize = citySize;
    }

    public static bool CheckUIObjectsInPosition (Vector3 screenPosition) {
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(new PointerEventData(EventSystem.current) { position = screenPosition }, results);
        // A hit from any raycaster of the current EventSystem counts, so a touch over any UI
        // element returns true.
        return results.Count > 0;
    }

    void LateUpdate () {
        if (HomeManager.Instance == null || HomeManager.Instance.PauseInput)     //сцена домашней локации ещё загружается
            return;
        if (Input.touchCount == 2) {
            Zoom();
        } else if (Input.touchCount == 1 && !HomeManager.Instance.buildScript.isBusy && !HomeManager.Instance.grassScript.isBusy) {
            Move(Input.GetTouch(0));    //одним пальцем в редакторе двигаем здание / рисуем тайлы, а не камеру
        } else {
            // No touches, three or more, or one finger while an editor is busy end the drag. It
            // resumes only on a new Began.
            isDragging = false;
        }
        ClampPosition();
    }

    void Move (Touch touch) {
        if (touch.phase == TouchPhase.Began) {
            // Whether a drag may start is decided once, when the touch begins, so a touch that
            // starts on UI never pans the camera.
            isDragging = !CheckUIObjectsInPosition(touch.position);
            return;
        }
        if (!isDragging)
            return;
        // Moves by the world offset from the current finger point to the previous one, so the map
        // follows the finger.
        transform.position += thisCamera.ScreenToWorldPoint(touch.position - touch.deltaPosition) - thisCamera.ScreenToWorldPoint(touch.position);
    }

    void Zoom () {
        Touch first = Input.GetTouch(0);
        Touch second = Input.GetTouch(1);
        float previousDistance = ((first.position - first.deltaPosition) - (second.position - second.deltaPosition)).magnitude;
        float currentDistance = (first.position - second.position).magnitude;
        // Spreading the fingers lowers the size, which zooms in. With zoomSpeed 0.5, fingers 40 px
        // further apart cut the size by 20, kept within minSize..maxSize.
        thisCamera.orthographicSize = Mathf.Clamp(thisCamera.orthographicSize - (currentDistance - previousDistance) * zoomSpeed, minSize, maxSize);
        CalculateRealSize();
        // After a pinch, the finger that stays down does not pan until it is lifted and pressed
        // again.
        isDragging = false;
    }

    void ClampPosition () {     //видимая область не выходит за остров
        float x = Mathf.Clamp(transform.position.x, mapCenter.x - mapHalfSize.x + realSize.x, mapCenter.x + mapHalfSize.x - realSize.x);
        float y = Mathf.Clamp(transform.position.y, mapCenter.y - mapHalfSize.y + realSize.y, mapCenter.y + mapHalfSize.y - realSize.y);
        transform.position = new Vector3(x, y, transform.position.z);
    }
}
