/*
 * Supplies the default behaviour for the wallet-purchase modal. It picks which manager the modal
 * concerns and fills its headers, maps a manager to its portrait, opens the bank screen, and
 * decides where to go when the modal closes. The methods are virtual and take ref arguments, so
 * they write straight into the calling component's fields. LoadManager must run first because it
 * sets the manager and the onMainLocation flag that Close later reads.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using Tapitalist;

public class ManagerBuyWalletLogic
{
    public virtual void LoadManager(ref Manager manager, ref bool onMainLocation, ref Text headerText_1, ref Text headerText_2, ref Image resourceIcon)
    {
        resourceIcon.gameObject.SetActive(false);
        // The top of the screen stack picks the source. On the Locations screen the manager is
        // currentManagerSignal and the second header shows its capacity. Anywhere else the manager
        // is looked up by the name held in ManagersCanvas.
        if (GameLoader.Instance.scenesStack.Peek() == (int)ScreenName.Locations)
        {
            manager = GameLoader.Instance.currentManagerSignal;
            onMainLocation = true;
            headerText_1.gameObject.SetActive(true);
            headerText_1.text = LanguageManager.Instance.GetTextValue("managerWalletSize");
            headerText_2.gameObject.SetActive(true);
            headerText_2.text = " $ " + manager.capacity.FormatMoney();
        }
        else
        {
            onMainLocation = false;
            manager = GameLoader.Instance.managers[ManagersCanvas.Instance.managerName];
            headerText_1.text = LanguageManager.Instance.GetTextValue("managerBuyWallet_Header");
            headerText_2.gameObject.SetActive(false);
        }

        // Rebuilds the headers' parent layout at once so the changed text and visibility are sized
        // correctly this frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(headerText_1.transform.parent as RectTransform);

    }

    public virtual Sprite LoadManagerSprite(Manager manager)
    {
        return GameResources.Instance.managersSprite[manager.number];
    }

    public virtual void ShowBank()
    {
        GameLoader.Instance.PushScreen((int)ScreenName.Bank);
    }

    public virtual void Close(ref bool onMainLocation, ref bool isPurchased, Manager manager)
    {
        GameLoader.Instance.CloseModal();

        // Closing navigates only when the modal was opened off the main location.
        if (!onMainLocation)
        {
            if (isPurchased)
            {
                // After a purchase the stack is cleared and the game level of the manager's
                // business is loaded; otherwise the managers list is shown again.
                GameLoader.Instance.ClearScreenStack();
                GameLoader.Instance.LoadLocation(GameLoader.Instance.businesses[manager.businessName].gameLevel);
            }
            else
                ManagersCanvas.Instance.ShowMyManagers();
        }
    }
}
