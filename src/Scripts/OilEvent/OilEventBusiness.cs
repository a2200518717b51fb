/*
 * Gives the oil event its own business type: a serializable subclass of Business that adds no
 * fields or logic of its own and only forwards its constructor arguments.
 */
using System;
using Tapitalist;

namespace OilEvent
{
    /// <summary>
    /// Бизнес ивента (нефтяная вышка, газовая вышка, биржа). Данные те же, что у бизнеса города, читаются из EventLevel.
    /// </summary>
    [Serializable]
    public class OilEventBusiness : Business
    {
        /// <summary>
        /// All 25 arguments go to Business unchanged and in the same order, and the body is empty,
        /// so a change to Business's parameter list has to be repeated here.
        /// </summary>
        public OilEventBusiness(int gameLevel, Name name, int number, State state, int upgradingLevelsCount,
            long openingPriceBacks, int openingPriceGold, int backsPaid, int goldPaid,
            long firstProfit, int deltaProfitPercents,
            long firstUpgradePrice, int deltaUpgradePercents,
            int upgradeGoldPrice, int accProfitGold, int accDevGold,
            int activationTime, float waitingTimeForProfit,
            int currentLevel, long moneyCurrentLevel, float timer, int hidePanel, int tapped, int stuffGoldPaid,
            Stuff.Category stuffCategory
            )
            : base(gameLevel, name, number, state, upgradingLevelsCount,
                openingPriceBacks, openingPriceGold, backsPaid, goldPaid,
                firstProfit, deltaProfitPercents,
                firstUpgradePrice, deltaUpgradePercents,
                upgradeGoldPrice, accProfitGold, accDevGold,
                activationTime, waitingTimeForProfit,
                currentLevel, moneyCurrentLevel, timer, hidePanel, tapped, stuffGoldPaid,
                stuffCategory)
        {
        }
    }
}
