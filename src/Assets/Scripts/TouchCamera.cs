/*
 * Moves a camera up and down a vertical stack of locations, one location every 480 world units.
 * Each LateUpdate first works out the focused location from the camera's y and writes it to the
 * shared GameLoader focus. It then reads a one-finger swipe and starts a coroutine that glides the
 * camera to the next location, or bounces it toward the blocking sky and back. Last, it clamps y.
 * Only one such coroutine runs at a time: movingRoutine also serves as the busy flag, swipes are
 * ignored while it is set, and each routine clears it when it ends. The modal queue count switches
 * the whole component on and off.
 */
using UnityEngine;

using System.Collections;
using UnityEngine.Analytics;
using System.Collections.Generic;
using Tapitalist;

[RequireComponent(typeof(Camera))]
public class TouchCamera : MonoBehaviour
{
    /// <summary>
    /// Height of one location in world units. Location i sits at y = i * 480, so index 2 is centred
    /// at y = 960.
    /// </summary>
    private const int LocationHeight = 480;

    /// <summary>
    /// MoveObject raises this once the target location has loaded, just before the glide starts.
    /// The sky bounce does not raise it.
    /// </summary>
    static public event Tapitalist.GameLoader.SimpleAction swipingToNextLocation;

    [SerializeField]
    private float magnitude = 200f;

    [SerializeField]
    private float magnitudeForTouch = 150f;

    [SerializeField]
    private float speed1 = 0.55f;

    [SerializeField]
    private float speed2 = 0.22f;

    /// <summary>
    /// Mouse press and release positions in screen pixels, read only by DetectSwipe_UNITY.
    /// </summary>
    private Vector2 firstPressPos;
    private Vector2 secondPressPos;
    private Vector2 currentSwipe;
    /// <summary>
    /// The focus seen at the last pool update. It starts at -1, so the first frame always calls
    /// UpdateLocationPool.
    /// </summary>
    private int previousLocationIndex = -1;
    public bool isMousePressedDown; //true, если кнопка мыши была нажата
    public bool dragging;
    /// <summary>
    /// The running move or bounce coroutine. While it is non-null the camera is busy and swipes are
    /// ignored; the routine itself or EraseRoutine sets it back to null.
    /// </summary>
    public IEnumerator movingRoutine;

    /// <summary>
    /// True once a start point has been captured for the current touch.
    /// </summary>
    private bool isStartedSwipe;
    private Vector2 touchStartPosition;
    private Vector2 touchEndPosition;
    private Camera thisCamera;
    /// <summary>
    /// The y of the empty slot just past the last level. For example, 5 levels give 5 * 480 = 2400,
    /// and LateUpdate never lets the camera go higher.
    /// </summary>
    private int lastEmptyLocationPosY;
    private int LocationsCount;

    // Инициализируем основные переменные
    public void Initialize()
    {
        // Must run before the first LateUpdate, since thisCamera, LocationsCount and
        // lastEmptyLocationPosY are set only here. With multitouch off, Input reports at most one
        // touch.
        thisCamera = GetComponent<Camera>();
        Input.multiTouchEnabled = false;
        // From here on, CountChangeHandler sets the component's enabled state from the modal queue
        // count.
        GameLoader.Instance.modalsQueue.CountChanged.Subscribe(CountChangeHandler);
        LocationsCount = GameLoader.Instance.gameLevels.Count;
        lastEmptyLocationPosY = LocationsCount * LocationHeight;
    }

    /// <summary>
    /// Order matters here. The focus is written before swipe handling, so DetectSwipe chooses its
    /// neighbour from this frame's position. The clamp runs last, so neither a move nor a bounce
    /// can leave the camera below 0 or above the empty slot; x is held at 0 and z at -10.
    /// </summary>
    void LateUpdate()
    {
        //Определяем локацию, на которой находится камера
        DetectCurrentLocationFocus();

        //Если игрок свайпнул вверх или вниз, то меняем локацию на следующую
        DetectSwipe();

        //Мы не уходим дальше последней локации вверх И не уходим ниже самого начала
        transform.position = new Vector3(0, Mathf.Clamp(transform.position.y, 0, lastEmptyLocationPosY), -10f);
    }

    /// <summary>
    /// Changes the shared focus only when the camera sits exactly on a location's y; between
    /// locations the previous focus is kept. Returns the focus it wrote.
    /// </summary>
    private int DetectCurrentLocationFocus()
    {
        int currentLevel = GameLoader.Instance.currentLocationFocus;
        int positionY = (int)transform.position.y;

        // The int cast truncates, so y = 960.4 counts as 960, and 960 % 480 == 0 gives level 2. At
        // the empty slot, for example y = 2400 with 5 levels, 2400 / 480 = 5 is cut back to 4.
        if (positionY % LocationHeight == 0)
        {
            currentLevel = positionY / LocationHeight;
            if (currentLevel >= LocationsCount)
            {
                currentLevel = LocationsCount - 1;
            }
        }
        // The pool update reads the focus before this frame's value is written below, so a new
        // focus reaches UpdateLocationPool one frame later.
        if(GameLoader.Instance.currentLocationFocus != previousLocationIndex)
        {
            previousLocationIndex = GameLoader.Instance.currentLocationFocus;
            LocationsController.instance.UpdateLocationPool((LocationsController.Locations)GameLoader.Instance.currentLocationFocus);
        }
        GameLoader.Instance.currentLocationFocus = currentLevel;

        // The empty slot opens the LastLevel modal. A focused level with activated == 0 opens
        // NextLevel and clamps y to [0, its integer part], which drops any fraction. That
        // assignment takes a Vector2, which sets z to 0; LateUpdate puts it back to -10.
        if (positionY == lastEmptyLocationPosY)
        {
            GameLoader.Instance.ShowModal(ModalName.LastLevel);
        }
        else if (GameLoader.Instance.gameLevels[currentLevel].activated == 0)
        {
            // остановка камеры по Y сразу по прибытию в центр закрытой локации
            transform.position = new Vector2(0, Mathf.Clamp(transform.position.y, 0, positionY));

            //не даём игроку уплыть за край закрытой локации
            GameLoader.Instance.ShowModal(ModalName.NextLevel);
        }

        return currentLevel;
    }

    /// <summary>
    /// Touch-driven location change. It acts only on exactly one touch that is not a multi-tap, and
    /// only while no move runs. Each early exit also forgets the start point, so the next valid
    /// frame begins a fresh swipe.
    /// </summary>
    private void DetectSwipe()
    {
        if (Input.touchCount != 1)
        {
            isStartedSwipe = false;
            return;
        }

        Touch[] touches = Input.touches;
        if (touches[0].tapCount > 1)
        {
            isStartedSwipe = false;
            return;
        }

        // After a move starts, the next frame lands here and clears isStartedSwipe, so one drag
        // cannot fire twice.
        if (movingRoutine != null)
        {
            isStartedSwipe = false;
            return;
        }            

        if (!isStartedSwipe)
        {
            // Both points are in world space, so the threshold is measured in world units, not
            // pixels.
            touchStartPosition = thisCamera.ScreenToWorldPoint(touches[0].position);
            isStartedSwipe = true;
        }

        touchEndPosition = thisCamera.ScreenToWorldPoint(touches[0].position);
        // Example: start y 1000 and current y 1180 give a difference of -180. That is beyond 150
        // and negative, so the touch point rose and the camera heads to the lower location.
        if(Mathf.Abs( (touchStartPosition.y - touchEndPosition.y) )> magnitudeForTouch)
        {
            if (touchStartPosition.y - touchEndPosition.y < 0)
            {
                // From the empty slot, the camera returns to the focused level, which at that
                // height is the last one. At focus 0 an upward drag does nothing.
                if ((int)transform.position.y == lastEmptyLocationPosY)
                {
                    movingRoutine = MoveObject(transform.position, new Vector3(0, GameLoader.Instance.currentLocationFocus * LocationHeight, -10f), (LocationsController.Locations)GameLoader.Instance.currentLocationFocus, speed1);
                    StartCoroutine(movingRoutine);
                }
                else if (GameLoader.Instance.currentLocationFocus > 0)
                {
                    dragging = true;
                    movingRoutine = MoveObject(transform.position, new Vector3(0, (GameLoader.Instance.currentLocationFocus - 1) * LocationHeight, -10f), (LocationsController.Locations)(GameLoader.Instance.currentLocationFocus - 1), speed1);
                    StartCoroutine(movingRoutine);
                }
            }
            else if (GameLoader.Instance.currentLocationFocus == LocationsCount || GameLoader.Instance.gameLevels[GameLoader.Instance.currentLocationFocus].activated == 0)
            {
                // A downward drag toward a locked level, or past the last one, only bounces toward
                // a point 200 units below the blocking sky and back. The focus test comes first,
                // so gameLevels is not indexed at LocationsCount.
                dragging = true;
                movingRoutine = ShowSkyRoutine(transform.position, new Vector3(0, BlockingSkyBehaviour.Instance.transform.position.y - 200f, -10f), 3.0f);
                StartCoroutine(movingRoutine);
            }
            else
            {
                // Otherwise the camera moves one location up; MoveObject loads that location
                // before moving.
                dragging = true;
                movingRoutine = MoveObject(transform.position, new Vector3(0, (GameLoader.Instance.currentLocationFocus + 1) * LocationHeight, -10f), (LocationsController.Locations)(GameLoader.Instance.currentLocationFocus + 1), speed1);
                StartCoroutine(movingRoutine);
            }
        }
    }

    /// <summary>
    /// Mouse version of DetectSwipe, working in screen pixels. The press position is stored on
    /// button down, and the whole decision is made on release.
    /// </summary>
    private void DetectSwipe_UNITY()
    {
        //Проверяем, было ли совершено нажатие
        if (Input.GetMouseButtonDown(0))
        {
            firstPressPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            isMousePressedDown = true;
        }

        if (Input.GetMouseButtonUp(0) && isMousePressedDown)
        {

            isMousePressedDown = false;
            secondPressPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            // The release x is capped at the main camera's pixel width.
            secondPressPos.x = Mathf.Min(Camera.main.pixelWidth, secondPressPos.x);
            currentSwipe = new Vector2(secondPressPos.x - firstPressPos.x, secondPressPos.y - firstPressPos.y);

            // The raw vector is kept for its length; the normalized copy is used only for its
            // direction.
            Vector2 swipe = currentSwipe;

            //Нормализуем вектор
            currentSwipe.Normalize();

            //Движение вверх
            if (currentSwipe.y > 0)
            {
                // A long swipe changes location as in the touch version. A short one snaps back
                // through StayInTheSamePlace. The return leaves a move that is already running
                // untouched.
                if (swipe.magnitude > magnitude)
                {
                    if (movingRoutine != null)
                    {
                        return;
                    }
                    if ((int)transform.position.y == lastEmptyLocationPosY)
                    {
                        movingRoutine = MoveObject(transform.position, new Vector3(0, GameLoader.Instance.currentLocationFocus * LocationHeight, -10f), (LocationsController.Locations)GameLoader.Instance.currentLocationFocus, speed1);
                        StartCoroutine(movingRoutine);
                    }
                    else if (GameLoader.Instance.currentLocationFocus > 0)
                    {
                        movingRoutine = MoveObject(transform.position, new Vector3(0, (GameLoader.Instance.currentLocationFocus - 1) * LocationHeight, -10f), (LocationsController.Locations)(GameLoader.Instance.currentLocationFocus - 1), speed1);
                        StartCoroutine(movingRoutine);
                    }
                }
                else
                {
                    StayInTheSamePlace(swipe);
                }
            }

            //Движение вниз
            if (currentSwipe.y < 0)
            {
                if (swipe.magnitude > magnitude)
                {
                    if (movingRoutine != null)
                    {
                        return;
                    }
                    // A downward swipe bounces at the sky when the focus equals LocationsCount or
                    // sits on a locked level; otherwise it goes to the next location.
                    if (GameLoader.Instance.currentLocationFocus < LocationsCount + 1)
                    {
                        if (GameLoader.Instance.currentLocationFocus == LocationsCount || GameLoader.Instance.gameLevels[GameLoader.Instance.currentLocationFocus].activated == 0)
                        {
                            movingRoutine = ShowSkyRoutine(transform.position, new Vector3(0, BlockingSkyBehaviour.Instance.transform.position.y - 200f, -10f), 3.0f);
                            StartCoroutine(movingRoutine);
                        }
                        else
                        {
                            movingRoutine = MoveObject(transform.position, new Vector3(0, (GameLoader.Instance.currentLocationFocus + 1) * LocationHeight, -10f), (LocationsController.Locations)(GameLoader.Instance.currentLocationFocus + 1), speed1);
                            StartCoroutine(movingRoutine);
                        }
                    }
                }
                else
                {
                    StayInTheSamePlace(swipe);
                }
            }
        }
    }


    /// <summary> Камера остаётся в одном положении </summary>
    private void StayInTheSamePlace(Vector2 swipe)
    {
        // Both branches glide back to the focused location's slot at the slow speed2.
        if (swipe.magnitude > magnitudeForTouch)
        {
            movingRoutine = MoveObject(transform.position, new Vector3(0, GameLoader.Instance.currentLocationFocus * LocationHeight, -10f), (LocationsController.Locations)GameLoader.Instance.currentLocationFocus, speed2);
            StartCoroutine(movingRoutine);
        }
        else
        {
            movingRoutine = MoveObject(transform.position, new Vector3(0, GameLoader.Instance.currentLocationFocus * LocationHeight, -10f), (LocationsController.Locations)GameLoader.Instance.currentLocationFocus, speed2);
            StartCoroutine(movingRoutine);
        }
    }

    /// <summary>
    /// Glide coroutine used by every location change. It asks the wide-screen filler to load the
    /// target's pieces, shows the loading spinner only if the target is not loaded yet, and waits
    /// until it is loaded before moving.
    /// </summary>
    IEnumerator MoveObject(Vector3 source, Vector3 target, LocationsController.Locations targetLocation, float speedCoeff = 3.0f)
    {
        if (WideScreenAdderBehaviour.instance != null)
        {
            WideScreenAdderBehaviour.instance.LoadPieces(targetLocation);
        }
        //show spinner only if location is not loaded yet
        if(!LocationsController.instance.IsLocationLoaded(targetLocation) && LocationLoadingNotification.instance != null)
        {
            LocationLoadingNotification.instance.Show();
        }
        yield return new WaitUntil(() => { return LocationsController.instance.IsLocationLoaded(targetLocation) == true; });

        if(LocationLoadingNotification.instance != null)
        {
            LocationLoadingNotification.instance.Hide();
        }
        float progress = 0;
        if (swipingToNextLocation != null)
        {
            swipingToNextLocation();
        }
        // Progress runs from 0 to 1 at deltaTime * speedCoeff, and SmoothStep eases both ends. The
        // last step can overshoot 1, so the exact target is set after the loop.
        while (progress < 1)
        {
            transform.position = Vector3.Lerp(source, target, Mathf.SmoothStep(0, 1, progress));
            progress += Time.deltaTime * speedCoeff;

            yield return null;
        }

        transform.position = target;
        // The camera refocuses right away, so the shared focus and the stars match the new
        // location before movingRoutine is cleared and swipes are accepted again.
        DetectCurrentLocationFocus();
        if(UICanvas.Instance != null)
        {
            UICanvas.Instance.ShowStars(GameLoader.Instance.currentLocationFocus);
        }
        dragging = false;
        movingRoutine = null;
    }

    /// <summary>
    /// Bounce: eases out to target and back along the same curve, about a third of a second each
    /// way at 3.0, and ends exactly at source. Nothing is loaded and no event is raised.
    /// </summary>
    IEnumerator ShowSkyRoutine(Vector3 source, Vector3 target, float speedCoeff = 3.0f)
    {
        float progress = 0;
        while (progress < 1)
        {
            transform.position = Vector3.Lerp(source, target, Mathf.SmoothStep(0, 1, progress));
            progress += Time.deltaTime * speedCoeff;

            yield return null;
        }

        while (progress > 0)
        {
            transform.position = Vector3.Lerp(source, target, Mathf.SmoothStep(0, 1, progress));
            progress -= Time.deltaTime * speedCoeff;

            yield return null;
        }

        transform.position = source;
        DetectCurrentLocationFocus();
        dragging = false;
        movingRoutine = null;
    }

    //Останавливает передвижение между локациями
    public void EraseRoutine()
    {
        // Also hides the spinner, because a MoveObject stopped while waiting for a load would
        // otherwise leave it showing.
        if (movingRoutine != null)
        {
            StopCoroutine(movingRoutine);
            movingRoutine = null;
            dragging = false;
            if (LocationLoadingNotification.instance != null)
            {
                LocationLoadingNotification.instance.Hide();
            }
        }
    }

    //Принудительно переходить на 2ую локацию (туториал)
    public void TutorialCameraMove()
    {
        EraseRoutine();
        // Always goes from y 0 to y 480, whatever the current position is.
        movingRoutine = MoveObject(new Vector3(0, 0, -10f), new Vector3(0, LocationHeight, -10f), LocationsController.Locations.secondLocation, speed1);
        StartCoroutine(movingRoutine);
    }

    //Сброс состояний
    void OnDisable()
    {
        // Clears swipe state and any running move, so a half-made swipe or glide does not carry
        // over when the component is turned back on.
        isStartedSwipe = false;
        isMousePressedDown = false;
        EraseRoutine();
    }

    private void CountChangeHandler(int count)
    {
        // The component is on only when no modal is queued and the main location is shown. Turning
        // it off runs OnDisable, which stops any move.
        this.enabled = count == 0 && GameLoader.Instance.IsMainLocationShowed();
    }
}
