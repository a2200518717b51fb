/*
 * Fills one event manager's card with a localized name, avatar, wallet size, prices and button
 * states. Bucks prices are paid in the event resource tied to that manager rather than in money.
 * Init reads the shared OilEventController for sprites and resource balances, and GetResourceIcon
 * supplies the matching resource icon. The two buy overrides charge either gold or that resource,
 * set purchased to 1 and then call SetBusiness(false).
 */
using UnityEngine;
using UnityEngine.UI;
using Tapitalist;

namespace OilEvent
{
    public class OilEventManagerWrapper : ManagerWrapper
    {
        [Header("Event")]
        [SerializeField] private RectTransform walletTextContainer;
        /// <summary>
        /// Built in Init from walletTextContainer rather than serialized.
        /// </summary>
        protected OilEventBusinessWrapper.TextWithIcon walletCapacityText;

        [SerializeField] private RectTransform buyTextContainer;
        protected OilEventBusinessWrapper.TextWithIcon buyBucksBtnText;

        protected override void Init()
        {
            // Both helpers are created on the first Init and reused on later calls, though only
            // walletCapacityText is tested.
            if ( walletCapacityText == null)
            {
                walletCapacityText = new OilEventBusinessWrapper.TextWithIcon(walletTextContainer);
                buyBucksBtnText = new OilEventBusinessWrapper.TextWithIcon(buyTextContainer);
            }

            managerNameText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("manager" + _manager.name.ToString());

            // Hides every mascot slot. Only the first slot is shown again below, and only for an
            // attached manager.
            foreach(Transform child in mascotPanel)
            {
                child.gameObject.SetActive(false);
            }

            // Any purchased count of 1 or more means the manager is owned.
            if (_manager.purchased >= 1)
            {
                ManagerPurchased();
            }
            else
            {
                buyWalletButton.onClick.RemoveAllListeners();
                SetEmployment(false);
            }

            if (_manager.IsAttachedToBizz)
            {
                workingOnText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("managerWorkingIn");

                mascotPanel.GetChild(0).gameObject.SetActive(true);
                mascotPanel.GetChild(0).GetComponent<Image>().sprite = GameResources.Instance.GetBusinessIconByName(_manager.businessName);

                assignManagerButton.GetComponentInChildren<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("managerReassign");
            }
            else
            {
                workingOnText.gameObject.SetActive(false);

                // Capacity with a resource icon is shown only for a manager that is not attached
                // to a business.
                walletCapacityText.text = MyUtils.FormatMoney(_manager.capacity);
                walletCapacityText.iconRenderer.sprite = GetResourceIcon(_manager.name);

                assignManagerButton.GetComponentInChildren<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("managerAssign");
            }

            walletSizeText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("managerWalletSize") + " $ " + MyUtils.FormatMoney(_manager.capacity);
            walletSizeBigText.text = walletSizeText.text;


            managerAvatar.sprite = OilEventController.instance.eventResources.GetManagerSprite(_manager.name);

            buyBucksBtnText.text = MyUtils.FormatMoney(_manager.price);
            buyBucksBtnText.iconRenderer.sprite = GetResourceIcon(_manager.name);

            // If the resources hold no button sprite for this manager, the button keeps its
            // current sprite.
            Sprite btnSprite = OilEventController.instance.eventResources.GetButtonManagerSprite(_manager.name);
            if (btnSprite != null)
            {
                buyBucksButton.GetComponent<Image>().sprite = btnSprite;
            }

            // For example, a balance of 40 against a price of 50 disables the button. This method
            // never sets it back to interactable.
            if (OilEventController.instance.GetManagerResource(_manager.name) < _manager.price)
            {
                buyBucksButton.interactable = false;
            }

            // MrMocker is not sold for bucks, so his button is hidden.
            if (_manager.name == Manager.Name.MrMocker)
            {
                buyBucksButton.gameObject.SetActive(false);
            }

            buyGoldButton.GetComponentInChildren<Text>().text = _manager.priceGold.ToString();
        }

        public Sprite GetResourceIcon(Manager.Name managerName)
        {

            // OilyGuy maps to Oil, Stonefeller to Gas and MrMocker to Gold. Any other manager logs
            // a warning and gets a null sprite, which Init assigns as is.
            switch (managerName)
            {
                case Manager.Name.OilyGuy:
                    return OilEventController.instance.eventResources.GetResourceSprite(OilEventController.ResourcesType.Oil);
                case Manager.Name.Stonefeller:
                    return OilEventController.instance.eventResources.GetResourceSprite(OilEventController.ResourcesType.Gas);
                case Manager.Name.MrMocker:
                    return OilEventController.instance.eventResources.GetResourceSprite(OilEventController.ResourcesType.Gold);
                default:
                    Debug.LogWarning("Not event manager!");
                    return null;
            }
        }

        public override void BuyGold()
        {
            // If gold is short, nothing is charged and the bank menu opens instead.
            if (GameLoader.Instance.player.Gold >= _manager.priceGold)
            {
                GameResources.Instance.PlaySound(GameResources.SoundsType.SpendGold);
                GameLoader.Instance.player.Gold -= _manager.priceGold;
                // Purchased is set to 1, not incremented, so a repeat purchase still leaves a
                // count of 1.
                _manager.purchased = 1;

                GameAnalytics.Instance.SendGoldWasteTargetsInfo(GameAnalytics.GoldWasteTargetType.PurchaseOfManagers, _manager.priceGold);
                GameAnalytics.Instance.SendManagerPurchaseGoldWasteInfo(_manager.name.ToString(), true, _manager.priceGold);

                SetBusiness(false);
            }
            else
            {
                OilEventMenusController.instance.ShowMenu(OilEventMenusController.MenuTypes.Bank);
            }
        }

        public override void BuyBacks()
        {
            // Spends the manager's own event resource. If the balance is short, the call does
            // nothing, and unlike BuyGold it opens no menu.
            if (OilEventController.instance.GetManagerResource(_manager.name) >= _manager.price)
            {
                // The resource is deducted before the manager is marked purchased.
                OilEventController.instance.ReduceManagerResource(_manager.name, _manager.price);
                _manager.purchased = 1;

                // The false flag, compared with true in BuyGold, reports a purchase not paid in
                // gold, with the resource price as the amount.
                GameAnalytics.Instance.SendManagerPurchaseGoldWasteInfo(_manager.name.ToString(), false, _manager.price);

                SetBusiness(false);
            }
        }
    }
}
