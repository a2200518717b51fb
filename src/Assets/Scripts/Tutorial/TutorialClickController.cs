/*
 * Drives the tutorial pointer while the tutorial step is at or before SecondLocation_RebuyGame.
 * While the main location is shown and no tutorial step plays, a coroutine searches once a second
 * for the next task and moves a particle click marker to it. Tasks are tried in order: open an
 * affordable business, upgrade one, then collect from one; the check that succeeds stores
 * clickPosition. Before the FirstBuy step, a finger sprite also appears after a delay, and any
 * mouse press hides it. If the chosen business is on the second location while the camera shows
 * the first, a swipe animation replaces the marker until the focus leaves the first location.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Assertions;
using Tapitalist;
using UnityEngine.Analytics;
/// <summary>Класс, отвечающий за демонстрацию текущего задания в туториале</summary>
public class TutorialClickController : MonoBehaviour
{
    private Transform clickTransform;
    private GameObject clickObject;
    private ParticleSystem[] clickParticles;
    private GameObject fingerObject;
    private IEnumerator fingerRoutine;
    private Transform fingerTransform;
    /// <summary>
    /// Upper bound of each inner business loop. The loops also stop at the end of a shorter name
    /// list, such as the two-name second list.
    /// </summary>
    private const int BUSINESS_COUNT = 6;
    /// <summary>
    /// Order matters: index 4 is the Pizzeria fallback, and Hotdog at index 0 is skipped during
    /// some steps.
    /// </summary>
    private static readonly Business.Name[] firstLocationBusNames = new Business.Name[]{ Business.Name.Hotdog, Business.Name.Donuts, Business.Name.Burgers, Business.Name.CoffeeHouse, Business.Name.Pizzeria, Business.Name.Sushi };
    /// <summary>
    /// Index 1, CarWash, is the second-location fallback.
    /// </summary>
    private static readonly Business.Name[] secondLocationBusNames = new Business.Name[] { Business.Name.CarPress, Business.Name.CarWash };
    /// <summary>
    /// Key into GameLoader.Instance.stuff, read by IsShowClickOnSecondLocation.
    /// </summary>
    private static readonly int secondLocationBusinessStuffId = 1100;
    public const float TIME_BETWEEN_CLICKS = 1;
    private const int TUTORIAL_LOCATIONS_COUNT = 2;
    private const int SWIPING_LOCATION_INDEX = 1;
    /// <summary>
    /// Seconds the finger waits after a click is shown before it appears.
    /// </summary>
    private const float TIME_BEFORE_FINGER_APPEAR = 4f;
    /// <summary>
    /// Compared with a squared distance, so the finger jumps to the click once it is more than
    /// about 10.95 units (the square root of 120) away.
    /// </summary>
    private const float FINGER_TOUCH_DUMP = 120f;
    public const TutorialManager.TutorialStep LAST_TUTORIAL_TO_SHOW_TIPS = TutorialManager.TutorialStep.TeachToOpenBusiness_2_2;

    private Vector3 clickPosition;
    /// <summary>
    /// Non-null while the once-a-second task loop runs, which keeps it from being started twice.
    /// </summary>
    private IEnumerator clickRoutine;

    private GameObject swipeAnimation;
    private IEnumerator swipeRoutine;
    /// <summary>
    /// True while the swipe hint is up; while it holds, the click marker is not moved.
    /// </summary>
    private bool isSwiping;

    void Start()
    {
        // Past SecondLocation_RebuyGame, or with no TutorialManager, nothing subscribes and the
        // pointer never starts.
        if (TutorialManager.Instance == null || TutorialManager.Instance.Step > TutorialManager.TutorialStep.SecondLocation_RebuyGame)
        {
            return;
        }
        GameLoader.mainLocationShowed += LocationShowHandler;
        TutorialManager.tutorialActivated += TutorialShowHandler;
    }

    void Update()
    {
        // Any press of the primary mouse button hides the finger and cancels its pending
        // appearance, so the next ShowClick restarts the delay.
        if (Input.GetMouseButtonDown(0))
        {
            HideFinger();
        }
    }
    
    private void CreateClick()
    {
        // Создаём объект указателя (инстантим) и находим его эффекты
        this.clickObject = Instantiate<GameObject>(Resources.Load<GameObject>("Modals/tutorClick"), this.transform);
        this.clickTransform = clickObject.transform;
        // Particle systems are taken from the prefab's root object only.
        this.clickParticles = this.clickTransform.GetComponents<ParticleSystem>();
    }

    /// <summary>
    /// Picks the most expensive NotActive business the balance can open. For example, a balance of
    /// 1000 with Hotdog at 100 and Donuts at 500 picks Donuts; on a tie the first one found is
    /// kept.
    /// </summary>
    private bool CheckUnlockBusiness()
    {
        Business targetBusiness = null;
        for (int locationInd = 0; locationInd < TUTORIAL_LOCATIONS_COUNT; locationInd++)
        {
            // The second location is searched only after the Walkthrough_2_1 step.
            if (TutorialManager.Instance.Step <= TutorialManager.TutorialStep.Walkthrough_2_1 && locationInd == 1)
            {
                break;
            }
            Business.Name[] busNames;
            switch (locationInd)
            {
                case 0:
                    busNames = firstLocationBusNames;
                    break;
                case 1:
                    busNames = secondLocationBusNames;
                    break;
                default:
                    busNames = firstLocationBusNames;
                    break;
            }
            for (int businessInd = 0; businessInd < BUSINESS_COUNT; businessInd++)
            {
                if (businessInd >= busNames.Length)
                {
                    break;
                }
                if (GameLoader.Instance.businesses[busNames[businessInd]].openingPriceBacks <= GameLoader.Instance.player.Balance && GameLoader.Instance.businesses[busNames[businessInd]].state == Business.State.NotActive)
                {
                    if (targetBusiness == null)
                    {
                        targetBusiness = GameLoader.Instance.businesses[busNames[businessInd]];
                    }
                    else
                    {
                        if (targetBusiness.openingPriceBacks < GameLoader.Instance.businesses[busNames[businessInd]].openingPriceBacks)
                        {
                            targetBusiness = GameLoader.Instance.businesses[busNames[businessInd]];
                        }
                    }
                }
            }
        }

        // With nothing to open, it falls back to Pizzeria when stuff of its category is
        // affordable, unbought and not paid for in gold. Failing that, it falls back to CarWash
        // when IsShowClickOnSecondLocation allows it.
        if (targetBusiness == null
            && IsStuffAffordable(GameLoader.Instance.businesses[firstLocationBusNames[4]])
            && GameLoader.Instance.businesses[firstLocationBusNames[4]].stuffGoldPaid == 0
            && !GameLoader.Instance.IsStuffCategoryBought(GameLoader.Instance.businesses[firstLocationBusNames[4]].stuffCategory))
        {
            targetBusiness = GameLoader.Instance.businesses[firstLocationBusNames[4]];
        }
        else if (targetBusiness == null && IsShowClickOnSecondLocation())
        {
            targetBusiness = GameLoader.Instance.businesses[secondLocationBusNames[1]];
        }

        if (targetBusiness != null)
        {
            // The swipe check runs before the panel check, so the swipe hint can start even when
            // false is returned.
            CheckForSwiping(targetBusiness);
            //Если панели бизнеса нет, то возвращаем false
            if(GameLoader.Instance.busRetrieverScript.GetBusinessWrapperByName(targetBusiness.name) == null)
            {
                return false;
            }
            // The marker goes to the lock button on the business panel.
            clickPosition = GameLoader.Instance.busRetrieverScript.GetBusinessWrapperByName(targetBusiness.name).GetLockButtonPosition();
            return true;
        }
        return false;
    }

    /// <summary>
    /// An upgrade candidate must be active, still at level index 0, have its panel shown, and be
    /// able to afford levels[currentLevel].price; the priciest one wins. The loop bound,
    /// TUTORIAL_LOCATIONS_COUNT - 1, searches only the first location.
    /// </summary>
    private bool CheckUpgradeBusiness()
    {
        Business targetBusiness = null;
        Business upgradeBusines = null;
        for (int locationInd = 0; locationInd < TUTORIAL_LOCATIONS_COUNT - 1; locationInd++)
        {
            if (TutorialManager.Instance.Step <= TutorialManager.TutorialStep.Walkthrough_2_1 && locationInd == 1)
            {
                break;
            }
            Business.Name[] busNames;
            switch (locationInd)
            {
                case 0:
                    busNames = firstLocationBusNames;
                    break;
                case 1:
                    busNames = secondLocationBusNames;
                    break;
                default:
                    busNames = firstLocationBusNames;
                    break;
            }
            for (int businessInd = 0; businessInd < BUSINESS_COUNT; businessInd++)
            {
                if (businessInd >= busNames.Length)
                {
                    break;
                }
                upgradeBusines = GameLoader.Instance.businesses[busNames[businessInd]];
                if (upgradeBusines.levels[upgradeBusines.currentLevel].price <= GameLoader.Instance.player.Balance 
                    && upgradeBusines.state >= Business.State.Level1 
                    && upgradeBusines.currentLevel == 0 && (GameLoader.Instance.busRetrieverScript.GetBusinessWrapperByName(upgradeBusines.name) != null) && GameLoader.Instance.busRetrieverScript.GetBusinessWrapperByName(upgradeBusines.name).IsPanelActive())
                {
                    if (targetBusiness == null)
                    {
                        targetBusiness = upgradeBusines;
                    }
                    else
                    {    
                        if(targetBusiness.levels[targetBusiness.currentLevel].price < upgradeBusines.levels[upgradeBusines.currentLevel].price)
                        {
                            targetBusiness = upgradeBusines;
                        }    
                    }
                }
            }
        }
        if (targetBusiness != null)
        {
            CheckForSwiping(targetBusiness);
            // The panel was already required to be non-null when the candidate was chosen.
            clickPosition = GameLoader.Instance.busRetrieverScript.GetBusinessWrapperByName(targetBusiness.name).GetUpgradeBtnTextPosition();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Picks the business with the largest pending payout. A manager-less active business whose
    /// timer has run out is weighed by its current level's reward; any business with a manager is
    /// weighed by that manager's moneyBox, whatever its timer.
    /// </summary>
    private bool CheckClickableBusiness()
    {
        Business targetBusiness = null;
        Business clickableBusiness = null;
        long targetBusinessReward = -1;
        for (int locationInd = 0; locationInd < TUTORIAL_LOCATIONS_COUNT - 1; locationInd++)
        {
            if (TutorialManager.Instance.Step <= TutorialManager.TutorialStep.Walkthrough_2_1 && locationInd == 1)
            {
                break;
            }
            Business.Name[] busNames;
            switch (locationInd)
            {
                case 0:
                    busNames = firstLocationBusNames;
                    break;
                case 1:
                    busNames = secondLocationBusNames;
                    break;
                default:
                    busNames = firstLocationBusNames;
                    break;
            }
            for (int businessInd = 0; businessInd < BUSINESS_COUNT; businessInd++)
            {
                if (businessInd >= busNames.Length)
                {
                    break;
                }
                clickableBusiness = GameLoader.Instance.businesses[busNames[businessInd]];

                // Hotdog is left out while the step is after FirstBuy and before RebuyManager.
                if (businessInd == 0 && locationInd == 0 && TutorialManager.Instance.Step > TutorialManager.TutorialStep.FirstBuy && TutorialManager.Instance.Step < TutorialManager.TutorialStep.RebuyManager)
                {
                    continue;
                }

                if(clickableBusiness.state >= Business.State.Level1 && clickableBusiness.timer <= 0 && !clickableBusiness.HasManager) // Business has no manager and finished count of income
                {
                    // The weight starts at -1 and the test is <= 0, so a weight of 0 never keeps
                    // the choice. For example, a managed business with moneyBox 0 is replaced by
                    // the next candidate, whatever that one's weight.
                    if (targetBusinessReward <= 0)
                    {
                        targetBusiness = clickableBusiness;
                        targetBusinessReward = targetBusiness.levels[clickableBusiness.currentLevel].reward;
                    }
                    else if (targetBusinessReward < clickableBusiness.levels[clickableBusiness.currentLevel].reward)
                    {
                        targetBusiness = clickableBusiness;
                        targetBusinessReward = targetBusiness.levels[clickableBusiness.currentLevel].reward;
                    }    
                }
                else if(clickableBusiness.HasManager) // Business has manager
                {
                    if (targetBusinessReward <= 0)
                    {
                        targetBusiness = clickableBusiness;
                        targetBusinessReward = GameLoader.Instance.managers[clickableBusiness.managerName].moneyBox;
                    }
                    else if(targetBusinessReward < GameLoader.Instance.managers[clickableBusiness.managerName].moneyBox)
                    {
                        targetBusiness = clickableBusiness;
                        targetBusinessReward = GameLoader.Instance.managers[clickableBusiness.managerName].moneyBox;
                    }
                }
            }
        }

        if (targetBusiness != null)
        {
            CheckForSwiping(targetBusiness);
            if (GameLoader.Instance.busRetrieverScript.GetBusinessWrapperByName(targetBusiness.name) == null)
            {
                return false;
            }
            // For collecting, the marker goes to the panel's own position.
            clickPosition = GameLoader.Instance.busRetrieverScript.GetBusinessWrapperByName(targetBusiness.name).transform.position;
            return true;
        }
        return false;
    }

    //Выбираем, куда будет отрисовываться нажатие
    private void FindCurrentTask()
    {
        // The short-circuit order sets priority: opening, then upgrading, then collecting. While
        // swiping, the marker stays where it was.
        if(CheckUnlockBusiness() == true || CheckUpgradeBusiness() == true || CheckClickableBusiness() == true)
        {
            if (!isSwiping)
            {
                ShowClick();
            }
        }
    }

    /// <summary>
    /// Runs until StopClicking. The first search happens at once, then one every
    /// TIME_BETWEEN_CLICKS seconds.
    /// </summary>
    private IEnumerator ClickRoutine()
    {
        while (true)
        {
            FindCurrentTask();
            yield return new WaitForSeconds(TIME_BETWEEN_CLICKS);
        }
    }

    /// <summary>Включаем отрисовку нажатий, если показана основная локация и шаг туториала не проигрывается</summary>
    private void LocationShowHandler(bool isActive)
    {
        // Receives whether the main location is shown.
        if (isActive && TutorialManager.Instance != null && TutorialManager.Instance.Step <= TutorialManager.TutorialStep.SecondLocation_RebuyGame && !TutorialManager.Instance.IsPlayingTutorialStep)
        {
            StartClicking();
        }
        else
        {
            StopClicking();
        }
    }

    /// <summary> Если шаг туториала закрылся И показана основная локация, то включаем нажатия</summary>
    private void TutorialShowHandler(bool isActive)
    {
        // Receives true when a tutorial step opens and false when it closes.
        if (!isActive && TutorialManager.Instance != null && TutorialManager.Instance.Step <= TutorialManager.TutorialStep.SecondLocation_RebuyGame && GameLoader.Instance.IsMainLocationShowed())
        {
            StartClicking();
        }
        else
        {
            StopClicking();
        }
    }

    //Включаем отрисовку нажатия
    public void StartClicking()
    {
        //если указателя нет, то создаём
        if (clickObject == null)
        {
            // Can be called repeatedly: the marker is created once, and the loop starts only when
            // none is running.
            CreateClick();
        }
        this.clickObject.SetActive(true);

        //если очередь нажатий ещё не запущена, то создаём и запускаем её
        if (clickRoutine == null)
        {
            clickRoutine = ClickRoutine();
            StartCoroutine(clickRoutine);
        }

    }

    //Отключаем отрисовку нажатия
    public void StopClicking()
    {
        // Stops the loop and hides the marker and the finger. The created objects are kept for the
        // next StartClicking.
        if (clickRoutine != null)
        {
            StopCoroutine(clickRoutine);
            clickRoutine = null;
        }
        if (clickObject != null)
        {
            this.clickObject.SetActive(false);
        }

        HideFinger();
    }

    //Отрисовываем нажатие
    private void ShowClick()
    {
        // Called every second while a task exists, so the particles replay each time.
        this.clickTransform.position = clickPosition;

        //Проигрываем эффекты указателя
        foreach (ParticleSystem particles in this.clickParticles)
        {
            particles.Play();
        }

        //Показываем указательный палец
        ShowFinger();
    }

    private void ShowFinger()
    {
        // The finger hint is shown only before the FirstBuy step.
        if(TutorialManager.Instance.Step >= TutorialManager.TutorialStep.FirstBuy)
        {
            return;
        }
        if(fingerObject == null)
        {
            // The finger is created hidden; FingerTouchRoutine shows it after the delay.
            fingerObject = Instantiate<GameObject>(Resources.Load<GameObject>("Modals/touchFinger"), this.transform);
            fingerTransform = fingerObject.transform;
            fingerObject.SetActive(false);
        }
        //Если указатель вдруг переместится сильно далеко, то будет ОЧЕНЬ странновато смотреться, поэтому...
        if(Vector2.SqrMagnitude(fingerTransform.position - clickPosition) > FINGER_TOUCH_DUMP)
        {
            fingerTransform.position = clickPosition;
        }
        // fingerRoutine stays set after it finishes, so the delay runs once per HideFinger. Later
        // calls only move the finger when it has drifted too far.
        if(fingerRoutine == null)
        {
            fingerRoutine = FingerTouchRoutine();
            StartCoroutine(fingerRoutine);
        }
    }

    //Показываем палец с задержкой
    private IEnumerator FingerTouchRoutine()
    {
        yield return new WaitForSeconds(TIME_BEFORE_FINGER_APPEAR);
        // Uses the click position that is current after the wait.
        fingerTransform.position = clickPosition;
        fingerObject.SetActive(true);
    }

    //Прячем палец
    private void HideFinger()
    {
        if (fingerObject != null)
        {
            fingerObject.SetActive(false);
        }
        if(fingerRoutine != null)
        {
            StopCoroutine(fingerRoutine);
            fingerRoutine = null;
        }
    }

    //Показываем анимацию свайпа, если бизнес находится на следующей локации
    private bool CheckForSwiping(Business business)
    {
        // A business on location index 1, while the camera focuses location 0, needs a swipe
        // first. The swipe zone is placed under UICanvas, and WaitForSwipeRoutine removes it once
        // the focus changes.
        if (business.gameLevel == SWIPING_LOCATION_INDEX && GameLoader.Instance.currentLocationFocus == 0)
        {
            if (swipeRoutine == null)
            {
                // Unity treats a destroyed object as equal to null, so a new zone is made after
                // the old one was destroyed.
                if(swipeAnimation == null)
                {
                    swipeAnimation = Instantiate<GameObject>(Resources.Load<GameObject>("Modals/swipeZone"), UICanvas.Instance.transform);
                }
                swipeRoutine = WaitForSwipeRoutine();
                StartCoroutine(swipeRoutine);
            }
            isSwiping = true;
            return true;
        }
        else
        {
            // Only a target off location 1 cancels the hint. A location-1 target with the camera
            // already moved leaves the ending to the routine.
            if (business.gameLevel != SWIPING_LOCATION_INDEX)
            {
                if (swipeRoutine != null)
                {
                    StopCoroutine(swipeRoutine);
                    Destroy(swipeAnimation);
                    swipeRoutine = null;
                }
                isSwiping = false;
            }
            return false;
        }
    }

    private IEnumerator WaitForSwipeRoutine()
    {
        // Checked once per frame.
        while (GameLoader.Instance.currentLocationFocus == 0)
        {
            yield return null;
        }
        Destroy(swipeAnimation);
        swipeRoutine = null;
        isSwiping = false;
    }

    private bool IsShowClickOnSecondLocation()
    {
        // True after Walkthrough_2_1 when the stuff entry under secondLocationBusinessStuffId is
        // affordable and CarWash's stuff category is neither bought nor paid for in gold.
        return TutorialManager.Instance.Step > TutorialManager.TutorialStep.Walkthrough_2_1 &&
            GameLoader.Instance.stuff[secondLocationBusinessStuffId].price <= GameLoader.Instance.player.Balance &&
            (!GameLoader.Instance.IsStuffCategoryBought(GameLoader.Instance.businesses[secondLocationBusNames[1]].stuffCategory)
            && GameLoader.Instance.businesses[secondLocationBusNames[1]].stuffGoldPaid == 0);
    }

    private bool IsStuffAffordable(Business business)
    {
        // Returns false for a business with no stuff category or with that category bought.
        // Otherwise it compares the cheapest stuff in the category with the balance.
        if (business.stuffCategory == Stuff.Category.None)
        {
            return false;
        }
        if (GameLoader.Instance.IsStuffCategoryBought(business.stuffCategory))
        {
            return false;
        }
        if (MarketCanvas.GetPriceOfCheapestStuff(business.stuffCategory) <= GameLoader.Instance.player.Balance)
        {
            return true;
        }
        return false;
    }

    private void OnDestroy()
    {
        // Removing a handler that Start never added has no effect, so these lines run every time.
        GameLoader.mainLocationShowed -= LocationShowHandler;
        TutorialManager.tutorialActivated -= TutorialShowHandler;
    }
}
