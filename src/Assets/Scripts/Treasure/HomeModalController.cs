/*
 * Drives the two treasure windows on the home location. Awake hides both windows and wires their
 * buttons, ShowModal fills the reward window from treasureSignal before showing it, and the close
 * paths hide it again. Each open and close is announced through the static modalEnabled event with
 * true or false. treasureSignal must be set before ShowModal(TreasureReward) or GetReward runs,
 * since both read it.
 */
using System;
using Tapitalist;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Модальные окна домашней локации: клад готов к поиску и награда за найденный клад.
/// Каждое окно - дочерний объект с именем из ModalType
/// </summary>
public class HomeModalController : MonoBehaviour
{
    public enum ModalType
    {
        TreasureSearch,
        TreasureReward
    }

    private static HomeModalController _instance;

    public static HomeModalController Instance
    {
        get { return _instance; }
    }

    // true - окно показано, false - закрыто
    public static event Action<bool> modalEnabled;

    // клад, о котором окно
    public Treasure treasureSignal;

    void Awake()
    {
        _instance = this;
        // Every ModalType name must match a child object, or Find returns null and this line
        // throws.
        foreach (ModalType type in Enum.GetValues(typeof(ModalType)))
            transform.Find(type.ToString()).gameObject.SetActive(false);
        transform.Find("TreasureSearch/OkButton").GetComponent<Button>().onClick.AddListener(CloseSearchModal);
        transform.Find("TreasureReward/GetButton").GetComponent<Button>().onClick.AddListener(GetReward);
    }

    public void ShowModal(ModalType type)
    {
        if (type == ModalType.TreasureReward)
        {
            // The sprite is loaded by the RewardType name, so each reward type needs a sprite of
            // that name under Sprites/Treasure.
            transform.Find("TreasureReward/RewardImage").GetComponent<Image>().sprite =
                Resources.Load<Sprite>("Sprites/Treasure/" + treasureSignal.RewardType);
            transform.Find("TreasureReward/RewardText").GetComponent<Text>().text = GetRewardText();
        }
        // The open sound plays and the event fires even if the window was already open.
        transform.Find(type.ToString()).gameObject.SetActive(true);
        GameResources.Instance.PlaySound(GameResources.SoundsType.ModalOpened);

        if (modalEnabled != null)
            modalEnabled(true);
    }

    private string GetRewardText()
    {
        switch (treasureSignal.RewardType)
        {
            case Treasure.TreasureRewardType.Bucks:
                return "$" + MyUtils.FormatMoney(treasureSignal.BucksReward);
            case Treasure.TreasureRewardType.Gold:
                return treasureSignal.GoldReward.ToString();
            case Treasure.TreasureRewardType.Booster2XFaster:
                return "x" + treasureSignal.Booster2XFasterRewardCount;
            case Treasure.TreasureRewardType.Booster50Percents:
                return "x" + treasureSignal.Booster50PercentsRewardCount;
            // Every type not listed above falls here, so those types show the 300 percent booster
            // count.
            default:
                return "x" + treasureSignal.Booster300PercentsRewardCount;
        }
    }

    private void CloseSearchModal()
    {
        GameResources.Instance.PlaySound(GameResources.SoundsType.ModalClosed);
        CloseModal(ModalType.TreasureSearch);
    }

    // выдаём награду, клад снова ждёт; полученная награда продвигает таблицу вероятностей и после перезапуска
    private void GetReward()
    {
        treasureSignal.ActivateReward();
        ListOfProbabilities.IncreaseDrawCount();
        switch (treasureSignal.RewardType)
        {
            case Treasure.TreasureRewardType.Bucks:
                GameResources.Instance.PlaySound(GameResources.SoundsType.BucksAdded);
                break;
            case Treasure.TreasureRewardType.Gold:
                GameResources.Instance.PlaySound(GameResources.SoundsType.GoldAdded);
                break;
            // Booster rewards get the plain click sound.
            default:
                GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
                break;
        }
        CloseModal(ModalType.TreasureReward);
    }

    private void CloseModal(ModalType type)
    {
        // Only hides the child; treasureSignal stays set for the next window.
        transform.Find(type.ToString()).gameObject.SetActive(false);

        // Fired on both close paths, so listeners see false after either the OK button or the Get
        // button.
        if (modalEnabled != null)
            modalEnabled(false);
    }
}
