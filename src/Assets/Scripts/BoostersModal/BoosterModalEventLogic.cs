/*
 * Runs the booster modal inside the oil event: it closes the modal through the event's menu
 * controller, requests a rewarded ad that matches the booster type, or spends gold on the booster.
 * A gold purchase clears the inherited _playCloseSound flag before it calls Close, so a successful
 * buy ends with the click sound instead of the modal-closed sound.
 */
using UnityEngine;

public class BoosterModalEventLogic : BoosterModalLogic
{
    public BoosterModalEventLogic(Booster booster)
    {
        SetBooster(booster);
    }

    public override void Close()
    {
        // The flag only chooses which of the two sounds plays. The modal is closed either way.
        if (_playCloseSound)
        {
            GameResources.Instance.PlaySound(GameResources.SoundsType.ModalClosed);
        }
        else
        {
            GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
        }
        OilEvent.OilEventMenusController.instance.CloseModal();
    }
    public override void CallAds()
    {
        // Booster types outside these three cases request no ad.
        switch (_booster.boosterType)
        {
            case Booster.BoosterType.BoosterAcceleration:
                Ads.Instance.Booster2XEvent(GameAnalytics.RewardedVideoType.BoosterAcceleration);
                break;
            case Booster.BoosterType.Booster100Percents:
                Ads.Instance.BoosterRewardEvent(GameAnalytics.RewardedVideoType.Booster100Percents);
                break;
            case Booster.BoosterType.Booster300Percents:
                Ads.Instance.Booster300PercentsEvent(GameAnalytics.RewardedVideoType.Booster300Percents);
                break;
        }
    }
    public override void BuyGold()
    {
        // Gold is checked against GoldPrice and deducted before any analytics event is sent.
        if (Tapitalist.GameLoader.Instance.player.Gold >= _booster.GoldPrice)
        {
            Tapitalist.GameLoader.Instance.player.Gold -= _booster.GoldPrice;
            GameResources.Instance.PlaySound(GameResources.SoundsType.SpendGold);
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

            // This is sent for every booster type, even one that the switch above does not match.
            GameAnalytics.Instance.SendGoldWasteTargetsInfo(GameAnalytics.GoldWasteTargetType.Booster, _booster.boosterGoldPrice);
            BuyBooster(false);
            Close();
        }
        else
        {
            // Without enough gold the modal stays open and the bank menu is shown. The flag is
            // still cleared.
            _playCloseSound = false;
            OilEvent.OilEventMenusController.instance.ShowMenu(OilEvent.OilEventMenusController.MenuTypes.Bank);
        }
    }
}
