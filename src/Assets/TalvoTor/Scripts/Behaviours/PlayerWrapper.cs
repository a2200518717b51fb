/*
 * Shows the player's balance, gold and level in a HUD, with a short floating "+ value" label on
 * each balance change. It also advances the player's level: when expenditure reaches a level's
 * price it resets expenditure, pays that level's reward and sets the new level. Start subscribes
 * to the static Player events and draws the initial values; OnDestroy unsubscribes.
 */
using System;
using System.Collections;
using System.Linq;
using Tapitalist;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Displays player's balance, gold and level
/// </summary>
public sealed class PlayerWrapper: MonoBehaviour
{
    public Text balanceText;
    public Text goldText;
    public Text playerLevelText;
    [SerializeField] private Text playerBalanceAnimatableText;
    public Transform levelProgressBar;
    private Image levelProgressBarImage;
    /// <summary>
    /// Holds the pending hide of the floating label so a newer balance change can cancel it.
    /// </summary>
    private Coroutine disableBalanceTextRoutine;

    /// <summary>
    /// Reads e.Value, so it needs a non-null e. Start refreshes through UpdateBalance only, never
    /// through this method. Stopping the earlier coroutine lets each new change stay visible for
    /// the full delay.
    /// </summary>
    private void BalanceChanged(object sender, Player.StringEventArgs e)
    {
        playerBalanceAnimatableText.text = "+ " + e.Value;
        playerBalanceAnimatableText.gameObject.SetActive(true);
        Animator textAnimator = playerBalanceAnimatableText.GetComponent<Animator>();
        if (disableBalanceTextRoutine != null)
        {
            StopCoroutine(disableBalanceTextRoutine);
        }
        disableBalanceTextRoutine = StartCoroutine(DisableBalanceTextAnimation());
    }
    
    void Start()
    {
        levelProgressBarImage = levelProgressBar.GetComponent<Image>();
        // Two handlers share this event: this one shows the floating gain and UpdateBalance
        // rewrites the total.
        Player.BalanceChanged += BalanceChanged;
        Player.BalanceChanged += UpdateBalance;
        
        Player.ExpenditureChanged += UpdatePlayerLevel;
        Player.GoldChanged += UpdatePlayerGold;
        UpdateBalance(null, null);
        UpdatePlayerGold(null, null);
        UpdatePlayerLevel(null, null);
    }

    /// <summary>
    /// Disables balance text animation
    /// </summary>
    private IEnumerator DisableBalanceTextAnimation()
    {
        //Delay so that the animation can finish
        yield return new WaitForSeconds(0.58f);
        playerBalanceAnimatableText.gameObject.SetActive(false);
    }
    
    private void UpdateBalance(object sender, Player.StringEventArgs e)
    {
        balanceText.text = "$ " + MyUtils.FormatMoney(GameLoader.Instance.player.Balance);
    }
    
    private void UpdatePlayerGold(object sender, System.EventArgs e)
    {
        goldText.text = MyUtils.FormatGoldReserve(GameLoader.Instance.player.Gold);
    }
    
    /// <summary>
    /// Scans from the second-to-last level down to the current one and stops at the first price
    /// that expenditure covers, so the player can jump several levels at once. With prices [100,
    /// 300, 600, x], current 0 and expenditure 350: i=2 fails at 600, i=1 passes, the level becomes
    /// 2 and only levels[1].reward is paid.
    /// </summary>
    private void UpdatePlayerLevel(object sender, System.EventArgs e)
    {
        bool isCompleted = false;
        //CurrentPlayerLevel + 1 != levels.Count -> GameOver -> All levels are completed
        if (GameLoader.Instance.player.CurrentPlayerLevel + 1 != GameLoader.Instance.player.levels.Count)
        { 
            //If we have the required money for the next level, complete it
            //Start checking in descending order -> Checking if more than one level are completed
            for (int i = GameLoader.Instance.player.levels.Count - 2; i >=0 && i >=GameLoader.Instance.player.CurrentPlayerLevel && !isCompleted; i--)
            {
                if (GameLoader.Instance.player.Expenditure >= GameLoader.Instance.player.levels[i].price)
                {
                    // Progress toward the new level starts from zero.
                    GameLoader.Instance.player.Expenditure = 0;
                    GameLoader.Instance.player.Balance += GameLoader.Instance.player.levels[i].reward;
                    GameLoader.Instance.player.CurrentPlayerLevel = i + 1;
                    // The level-up modal is shown only when Locations is the top screen.
                    if (GameLoader.Instance.scenesStack.Peek() == (int) ScreenName.Locations)
                    {
                        GameLoader.Instance.ShowModal(ModalName.NewPlayerLevel);
                    }
          
                    isCompleted = true;
                }
            }
        }
        

        // Shown 1-based, for example "3 level" for CurrentPlayerLevel 2.
        playerLevelText.text = (GameLoader.Instance.player.CurrentPlayerLevel+1).ToString() + " level";
        UpdatePlayerLevelProgressBar();
    }

    /// <summary>
    /// Change fill amount of progress bar dependent on expenditure toward the next level's price
    /// </summary>
    private void UpdatePlayerLevelProgressBar()
    {
        // Same rule as the header bar: the fill is left unchanged on the last level and is
        // otherwise expenditure over the current level's price.
        if (GameLoader.Instance.player.CurrentPlayerLevel + 1 != GameLoader.Instance.player.levels.Count)
        {
            levelProgressBarImage.fillAmount =
                (float) GameLoader.Instance.player.Expenditure /
                (float) GameLoader.Instance.player.levels[GameLoader.Instance.player.CurrentPlayerLevel].price;
        }
    }
    
    void OnDestroy()
    {
        Player.BalanceChanged -= BalanceChanged;
        Player.BalanceChanged -= UpdateBalance;
        Player.ExpenditureChanged -= UpdatePlayerLevel;
        Player.GoldChanged -= UpdatePlayerGold;
    }
}
