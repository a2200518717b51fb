using System;
using Tapitalist;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Класс который описывает внешний вид объекта на сцне который описывает клад, а также реагирует на действия пользователя
/// </summary>
public class TreasureViewContoller : MonoBehaviour
{
    [SerializeField] protected Treasure treasure;
    [SerializeField] protected GameObject canvas;
    [SerializeField] protected Button searchTreasureButton;
    [SerializeField] protected GameObject timerObject;
    [SerializeField] protected Image timerFillImage;
    [SerializeField] protected Button accelerateSearchButton;
    [SerializeField] protected Text searchingTimerText;
    [SerializeField] protected Button getButton;

    // Заполняем кнопки скриптами
    protected void AssignButtonListeners()
    {
        searchTreasureButton.onClick.AddListener(SearchTreasure);
        accelerateSearchButton.onClick.AddListener(AccelerateSearching);
        getButton.onClick.AddListener(Ready);
    }

    // Нажатие на кнопку поиска
    protected void SearchTreasure()
    {
        treasure.StartSearchingTimer();
        ChangeButtonsState();
    }

    // Нажатие на кнопку ускорить
    protected void AccelerateSearching()
    {
        // если отняли золото, то есть если его хватило
        if (treasure.AccelerateSearchingTimer())
        {
            return;
        }
        else
        {
            // AccelerateSearchingTimer returned false, meaning there was not enough gold, so the
            // bank is opened instead.
            HomeManager.Instance.LoadBank();
        }
    }

    // нажатие на кнопку готово
    protected void Ready()
    {
        ChangeButtonsState();
        canvas.SetActive(false);

        // даём знать модалке что показываем
        HomeModalController.Instance.treasureSignal = treasure;
        HomeModalController.Instance.ShowModal(HomeModalController.ModalType.TreasureReward);
    }

    // Используется при загрузке или создании кладов
    protected void Start()
    {
        // The parent object's name must be an integer index into stuffTreasures. Any other name
        // makes int.Parse throw, and Start then stops before any listener or event is attached.
        treasure = GameLoader.Instance.stuffTreasures[int.Parse(transform.parent.name)];
        accelerateSearchButton.GetComponentInChildren<Text>().text = treasure.AccelerateGoldPrice.ToString();

        // Заполняем кнопки скриптами
        AssignButtonListeners();

        // Привязываем функции к событиям
        Treasure.TimeExpired += TimeExpired;

        // Правильно настраиваем кнопки
        ChangeButtonsState();

        // Запускаем обновление поиска клада с интервалом в секунду
        InvokeRepeating("UpdateSeaching", 0f, 1f);

        HomeManager.LoadBankScreen += OnLoadBankScreen;
        HomeManager.LoadHomeScreen += OnLoadHomeScreen;

        HomeManager.Instance.buildScript.editorModeActivation += SwitchState;
        HomeManager.Instance.grassScript.editorModeActivation += SwitchState;
        HomeModalController.modalEnabled += SwitchState;
        if (UIHomeLocation.Instance != null && UIHomeLocation.Instance.isShowingFriendLoc)
            gameObject.SetActive(false);
    }

    protected void OnDestroy()
    {
        // These are static events or long-lived objects. Without unsubscribing, a destroyed
        // controller would still be called and would touch destroyed components.
        Treasure.TimeExpired -= TimeExpired;
        HomeManager.LoadBankScreen -= OnLoadBankScreen;
        HomeManager.LoadHomeScreen -= OnLoadHomeScreen;
        HomeManager.Instance.buildScript.editorModeActivation -= SwitchState;
        HomeManager.Instance.grassScript.editorModeActivation -= SwitchState;
        HomeModalController.modalEnabled -= SwitchState;
    }

    // Функция которая должна изменить состояние кнопки на "готов к поиску"
    public void TimeExpired(object sender, EventArgs e)
    {
        var expiredTreasure = sender as Treasure;

        if (expiredTreasure == null)
            return;

        // TimeExpired is a static event, so every controller hears every treasure expire. This
        // check keeps only the one bound to this controller.
        if (expiredTreasure.StuffStructureId != treasure.StuffStructureId)
            return;

        switch (expiredTreasure.State)
        {
            // Only ReadyToSearch opens the search modal. Every other state just refreshes the
            // buttons below.
            case Treasure.TreasureState.ReadyToSearch:
                HomeModalController.Instance.treasureSignal = treasure;
                HomeModalController.Instance.ShowModal(HomeModalController.ModalType.TreasureSearch);
                break;
        }

        ChangeButtonsState();
    }

    // Функция которая приводит состояние отображения кнопок в соответсвие с состоянием клада
    protected void ChangeButtonsState()
    {
        switch (treasure.State)
        {
            case Treasure.TreasureState.Waiting:
                canvas.SetActive(false);
                break;

            case Treasure.TreasureState.ReadyToSearch:
                canvas.SetActive(true);
                searchTreasureButton.gameObject.SetActive(true);
                timerObject.SetActive(false);
                getButton.gameObject.SetActive(false);
                break;

            case Treasure.TreasureState.Searching:
                canvas.SetActive(true);
                searchTreasureButton.gameObject.SetActive(false);
                timerObject.SetActive(true);
                getButton.gameObject.SetActive(false);
                break;

            case Treasure.TreasureState.Ready:
                canvas.SetActive(true);
                searchTreasureButton.gameObject.SetActive(false);
                timerObject.SetActive(false);
                getButton.gameObject.SetActive(true);
                break;
        }
    }

    // Здесь раз в секунду сбавляем время, оставшееся до конца поиска, а также обновляет fillAmount кружка.
    protected void UpdateSeaching()
    {
        if (treasure.State == Treasure.TreasureState.Searching)
        {
            searchingTimerText.text = MyUtils.GetTimeMS(TimeSpan.FromSeconds(treasure.Timer));
            // This assumes a full search lasts 3600 seconds. For example, Timer 900 gives (3600 -
            // 900) / 3600 = 0.75 of the circle filled.
            timerFillImage.fillAmount = (float) (3600d - treasure.Timer) / 3600f;
        }
        else
        {
            searchingTimerText.text = string.Empty;
        }
    }

    // Событие загрузки банка: отключаем монетку.
    public void OnLoadBankScreen(object sender, EventArgs e)
    {
        canvas.SetActive(false);
    }

    // Событие загрузки главного стола: перезагургка канваса соответствующего состояния
    public void OnLoadHomeScreen(object sender, EventArgs e)
    {
        ChangeButtonsState();
    }

    private void SwitchState(bool isActive, Structures.StuffType type)
    {
        switch (treasure.State)
        {
            case Treasure.TreasureState.Waiting:
                canvas.SetActive(false);
                break;
            default:
                // While editor mode or a modal is active, the canvas is hidden. A Waiting treasure
                // stays hidden either way.
                canvas.SetActive(!isActive);
                break;
        }
    }

    /// <summary>
    /// This overload matches the single-bool signature of modalEnabled. The type passed on is
    /// ignored by SwitchState.
    /// </summary>
    private void SwitchState(bool isActive)
    {
        SwitchState(isActive, Structures.StuffType.building);
    }
}
