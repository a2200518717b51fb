/*
 * Runs the reset screen. Start looks up its texts and buttons on the Zero screen and subscribes to
 * StarsUpdated, and UpdateScreen compares the stars of all levels to the goal for the current
 * step. The step itself lives in GameLoader.zeroStep, and Recalculate maps it to a star goal and a
 * gold reward. Reset advances the step, clears managers, businesses, levels and balance, reloads
 * location 0 and raises resetBuildings. The Zero button only opens the ZeroConfirm modal.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using Tapitalist;

/// <summary>
/// Обнуление: когда собрано нужное число звёзд, игрок получает золото, а бизнесы, локации и баланс сбрасываются.
/// Ведёт экран обнуления (ZeroCanvas).
/// </summary>
public class Zero : MonoBehaviour
{
    private static Zero _instance;

    public static Zero Instance
    {
        get { return _instance; }
    }

    public event GameLoader.SimpleAction resetBuildings;

    // звёзд нужно для обнуления на каждом шаге (дальше последнее значение)
    private static readonly int[] NEEDED_STARS = { 3, 6, 9, 12 };
    private const int GOLD_PER_STAR = 25;

    private int neededStars = NEEDED_STARS[0];
    /// <summary>
    /// Example: step 0 needs 3 stars, for a reward of 3 * 25 = 75 gold.
    /// </summary>
    private long zeroReward = NEEDED_STARS[0] * GOLD_PER_STAR;
    private long zeroRewardPrevious;

    private Transform zeroScreen;
    private Text starsText;
    private Text rewardText;
    private Button zeroButton;

    public int step
    {
        get { return GameLoader.Instance.zeroStep; }
    }

    public long ZeroReward
    {
        get { return zeroReward; }
    }

    public long ZeroRewardPrevious
    {
        get { return zeroRewardPrevious; }
    }

    private void Awake()
    {
        if (_instance != null && _instance != this)
        {
            // Only the duplicate component is removed, not its GameObject.
            Destroy(this);
            return;
        }
        _instance = this;
    }

    private void Start()
    {
        zeroScreen = GameLoader.Instance.scenesArray[(int)ScreenName.Zero].transform;
        starsText = zeroScreen.Find("StarsText").GetComponent<Text>();
        rewardText = zeroScreen.Find("RewardText").GetComponent<Text>();
        zeroButton = zeroScreen.Find("ZeroButton").GetComponent<Button>();

        zeroButton.onClick.AddListener(() =>
        {
            GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
            GameLoader.Instance.ShowModal(ModalName.ZeroConfirm);
        });
        zeroScreen.Find("InfoButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
            GameLoader.Instance.ShowModal(ModalName.InfoZero);
        });
        zeroScreen.Find("BackButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
            GameLoader.Instance.PopScreen();
        });

        GameLevel.StarsUpdated += StarsUpdated;
        UpdateScreen();
    }

    /// <summary>
    /// Сколько звёзд не хватает до обнуления (0 и меньше - можно обнуляться).
    /// </summary>
    public int CalculateNeededStars()
    {
        int stars = 0;
        foreach (GameLevel gameLevel in GameLoader.Instance.gameLevels.Values)
        {
            stars += gameLevel.Stars;
        }
        // Example: with a goal of 6 and levels holding 2 and 3 stars, this returns 1; a surplus of
        // stars gives a negative number.
        return neededStars - stars;
    }

    /// <summary>
    /// Пересчитывает звёзды и награду для текущего шага (по умолчанию они для шага 0).
    /// </summary>
    public void Recalculate()
    {
        // Steps past the table reuse the last goal: step 5 is clamped to index 3, giving 12 stars
        // and 300 gold.
        neededStars = NEEDED_STARS[Mathf.Min(step, NEEDED_STARS.Length - 1)];
        zeroReward = neededStars * GOLD_PER_STAR;
    }

    public void Reset()
    {
        GameLoader loader = GameLoader.Instance;

        // Saved before the step and reward move on, so ZeroRewardPrevious holds the reward of the
        // step just completed.
        zeroRewardPrevious = zeroReward;
        loader.zeroStep++;
        Recalculate();

        foreach (Manager manager in loader.managers.Values)
        {
            manager.RemoveRelationWithBizz();
            manager.moneyBox = 0;
        }

        foreach (Business business in loader.businesses.Values)
        {
            business.RemoveRelationWithManager();
            business.state = Business.State.NotActive;
            business.currentLevel = 0;
            business.moneyCurrentLevel = 0;
            business.timer = 0;
            business.tapped = 0;
            business.backsPaid = 0;
            business.goldPaid = 0;
        }

        foreach (GameLevel gameLevel in loader.gameLevels.Values)
        {
            // Only level number 0 stays activated, which matches the LoadLocation(0) below.
            gameLevel.activated = gameLevel.number == 0 ? 1 : 0;
            gameLevel.goldPaid = 0;
            gameLevel.Stars = 0;
            gameLevel.Expenditure = 0;
            gameLevel.ActivatedBusinesses = 0;
        }

        loader.player.Balance = 0;
        loader.LoadLocation(0);

        if (resetBuildings != null)
            resetBuildings();

        // step already holds the new, incremented value here.
        GameAnalytics.Instance.SendZeroEvent(step);
        GameAnalytics.Instance.SendZeroStep();

        UpdateScreen();
        zeroScreen.GetComponent<GraphicRaycaster>().enabled = true;
    }

    private void StarsUpdated(object sender, System.EventArgs e)
    {
        UpdateScreen();
    }

    private void UpdateScreen()
    {
        int missingStars = CalculateNeededStars();
        // Shows collected stars over the goal: a goal of 6 with 1 missing gives 5/6. Collected
        // stars are not capped, so a surplus shows as 7/6 and so on.
        starsText.text = LanguageManager.Instance.GetTextValue("zeroNeededStars") + " " + (neededStars - missingStars) + "/" + neededStars;
        rewardText.text = zeroReward.ToString();
        // The button can open the confirm window only once no stars are missing.
        zeroButton.interactable = missingStars <= 0;
    }

    private void OnDestroy()
    {
        // Unsubscribes from the static event so a destroyed screen is not updated.
        GameLevel.StarsUpdated -= StarsUpdated;
    }
}
