/*
 * Holds the booster shown in the booster popup and carries out the popup's actions. These are
 * closing with a sound, starting the rewarded ad for the booster type, paying in gold and granting
 * the booster. The methods are virtual, so BoosterModalBase can swap in a derived logic.
 * _playCloseSound is shared state that the buying paths clear to change the sound Close plays.
 */
using UnityEngine;

public class BoosterModalLogic {
    protected Booster _booster;
    protected bool _playCloseSound = true;
    public BoosterModalLogic()
    {

    }

    public BoosterModalLogic(Booster booster)
    {
        SetBooster(booster);
    }

    public bool playCloseSound
    {
        get
        {
            return _playCloseSound;
        }
        set
        {
            _playCloseSound = value;
        }
    }

    public Booster booster
    {
        get
        {
            return _booster;
        }
    }

    /// <summary>
    /// Plays ModalClosed while the flag is still true and Click otherwise, then asks GameLoader to
    /// close the modal.
    /// </summary>
    public virtual void Close()
    {
        if (_playCloseSound)
        {
            GameResources.Instance.PlaySound(GameResources.SoundsType.ModalClosed);
        }
        else
        {
            GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
        }
        Tapitalist.GameLoader.Instance.CloseModal();
    }

    public virtual void CallAds()
    {
        // A booster type not matched below starts no ad.
        switch (_booster.boosterType)
        {
            case Booster.BoosterType.BoosterAcceleration:
                Ads.Instance.Booster2X(GameAnalytics.RewardedVideoType.BoosterAcceleration);
                break;
            case Booster.BoosterType.Booster100Percents:
                Ads.Instance.BoosterReward(GameAnalytics.RewardedVideoType.Booster100Percents);
                break;
            case Booster.BoosterType.Booster300Percents:
                Ads.Instance.Booster300Percents(GameAnalytics.RewardedVideoType.Booster300Percents);
                break;
        }
    }

    public virtual void SetBooster(Booster booster)
    {
        _booster = booster;
    }

    public virtual void BuyGold()
    {
        // With 50 gold and a GoldPrice of 30, gold drops to 20 and the booster is granted. With 20
        // gold, the player is sent to the bank instead.
        if (Tapitalist.GameLoader.Instance.player.Gold >= _booster.GoldPrice)
        {
            Tapitalist.GameLoader.Instance.player.Gold -= _booster.GoldPrice;
            GameResources.Instance.PlaySound(GameResources.SoundsType.SpendGold);
            // Cleared so the Close at the end of this branch plays the click sound.
            _playCloseSound = false;
            switch (_booster.boosterType)
            {
                case Booster.BoosterType.BoosterAcceleration:
                    GameAnalytics.Instance.SendGoldWasteBooster(GameAnalytics.RewardedVideoType.BoosterAcceleration, _booster.boosterGoldPrice);
                    break;
                case Booster.BoosterType.Booster100Percents:
                    GameAnalytics.Instance.SendGoldWasteBooster(GameAnalytics.RewardedVideoType.Booster100Percents, _booster.boosterGoldPrice);
                    break;
                case Booster.BoosterType.Booster300Percents:
                    GameAnalytics.Instance.SendGoldWasteBooster(GameAnalytics.RewardedVideoType.Booster300Percents, _booster.boosterGoldPrice);
                    break;
            }
            // The analytics calls here report boosterGoldPrice as the amount spent.
            GameAnalytics.Instance.SendGoldWasteTargetsInfo(GameAnalytics.GoldWasteTargetType.Booster, _booster.boosterGoldPrice);
            BuyBooster(false);
            Close();
        }
        else
        {
            _playCloseSound = false;
            GameResources.Instance.PlaySound(GameResources.SoundsType.Click);

            // open the bank screen
            Tapitalist.GameLoader.Instance.PushScreen((int)Tapitalist.ScreenName.Bank);

            Close();
            // The main UI canvas is hidden after the bank screen is pushed and the modal is
            // closed.
            UICanvas.Instance.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// false means the booster was paid in gold; BoosterModalBase passes true after a validated
    /// store purchase. The booster buttons on UICanvas are refreshed only when that canvas exists.
    /// </summary>
    public virtual void BuyBooster(bool isIapPurchased) {
        _booster.Buy(isIapPurchased);
        if (UICanvas.Instance != null)
        {
            UICanvas.Instance.InitializeBoosters();
            UICanvas.Instance.UpdateBoostersButtons();
        }
        GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
    }
}
