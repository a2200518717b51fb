/*
 * Event version of the manager wallet modal logic. It fills the caller's manager, header texts and
 * icon through ref parameters from the oil event controllers, and sends bank and close actions to
 * the event menus rather than the main game.
 */
using UnityEngine;
using UnityEngine.UI;
using OilEvent;
using SmartLocalization;
using Tapitalist;


public class ManagerBuyWalletEventLogic : ManagerBuyWalletLogic
{
    /// <summary>
    /// The caller receives the event's signal manager and onMainLocation set to true. The headers
    /// show the localized wallet-size label and the manager's formatted capacity.
    /// </summary>
    public override void LoadManager(ref Manager manager, ref bool onMainLocation, ref Text headerText_1, ref Text headerText_2, ref Image resourceIcon)
    {
        manager = OilEventMenusController.instance.managerSignal;
        onMainLocation = true;
        headerText_1.gameObject.SetActive(true);
        headerText_1.text = LanguageManager.Instance.GetTextValue("managerWalletSize");
        headerText_2.gameObject.SetActive(true);
        headerText_2.text = manager.capacity.FormatMoney();
        resourceIcon.gameObject.SetActive(true);
        resourceIcon.sprite = GetResourceIcon(manager.name);

        // Rebuilds the header parent's layout at once, so it is sized to the new texts in this
        // frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(headerText_1.transform.parent as RectTransform);
    }

    public Sprite GetResourceIcon(Manager.Name managerName)
    {
        switch (managerName)
        {
            case Manager.Name.OilyGuy:
                return OilEventController.instance.eventResources.GetResourceSprite(OilEventController.ResourcesType.Oil);
            case Manager.Name.Stonefeller:
                return OilEventController.instance.eventResources.GetResourceSprite(OilEventController.ResourcesType.Gas);
            case Manager.Name.MrMocker:
                return OilEventController.instance.eventResources.GetResourceSprite(OilEventController.ResourcesType.Gold);
            default:
                // Any other manager gets a warning and a null sprite, which leaves the icon image
                // without a sprite.
                Debug.LogWarning("Not event manager!");
                return null;
        }
    }

    public override Sprite LoadManagerSprite(Manager manager)
    {
        return OilEventController.instance.eventResources.GetManagerSprite(manager.name);
    }

    public override void ShowBank()
    {
        OilEventMenusController.instance.ShowMenu(OilEventMenusController.MenuTypes.Bank);
    }

    /// <summary>
    /// The ref flags and the manager are ignored; only the event modal is closed.
    /// </summary>
    public override void Close(ref bool onMainLocation, ref bool isPurchased, Manager manager)
    {
        OilEventMenusController.instance.CloseModal();
    }
}
