/*
 * Offers to unlock the location after the last unlocked one. On enable it finds the first level
 * whose activated flag is 0, treats the level before it as current, and fills the localized texts.
 * If the current level has exactly 6 activated businesses, the next one is unlocked for free and
 * the modal closes immediately. Otherwise the player can pay 30 gold, invite friends through
 * Facebook, or close and reload the current location. Pressing pay with too little gold sends the
 * player to the Bank screen instead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Tapitalist;
using System.Collections;

public class NextLevelModal : MonoBehaviour
{

    [SerializeField]
    private Button buyGoldButton;
    [SerializeField]
    private Button inviteFriends;
    [SerializeField]
    private Button backButton;
    [SerializeField]
    private Button closeButton;

    [SerializeField]
    private Text locationName;
    [SerializeField]
    private Text backButtonText;
    [SerializeField]
    private Text payBtnText_1;
    [SerializeField]
    private Text payBtnText_2;
    [SerializeField]
    private Text locationNameText;

    private int current;
    private int next;
    private bool _playSound;

    private void Awake()
    {
        buyGoldButton.onClick.AddListener(PayGold);
        closeButton.onClick.AddListener(CloseWindow);
        backButton.onClick.AddListener(CloseWindow);
        inviteFriends.onClick.AddListener(InviteFriendsButton);
    }

    private void OnEnable()
    {
        GameResources.Instance.PlaySound(GameResources.SoundsType.ModalOpened);


        transform.position = new Vector3(0,Camera.main.transform.position.y,10);

        // i counts positions in gameLevels.Values and is then used as a key into gameLevels. For
        // example, if levels 0 and 1 are activated and level 2 is not, next = 2 and current = 1.
        // If every level is activated, next keeps its previous value.
        int i = 0;
        foreach (var scheme in GameLoader.Instance.gameLevels.Values)
        {
            if (scheme.activated == 0)
            {
                next = i;
                break;
            }
            i++;
        }

        current = next - 1;

        backButtonText.text = string.Format
        (SmartLocalization.LanguageManager.Instance.GetTextValue("nextLevel_BackText"),
        SmartLocalization.LanguageManager.Instance.GetTextValue("city"
        + GameLoader.Instance.gameLevels[current].name));

        payBtnText_1.text = SmartLocalization.LanguageManager.Instance.
            GetTextValue("nextLevel_BtnText_1");
        // 30 is the gold price shown on the button, matching the amount PayGold checks and
        // deducts.
        payBtnText_2.text = string.Format
            (SmartLocalization.LanguageManager.Instance.GetTextValue
            ("nextLevel_BtnText_2"), 30);

        locationNameText.text = SmartLocalization.LanguageManager.Instance.
            GetTextValue("city" + GameLoader.Instance.gameLevels[next].name);

        // This is the free unlock path: the modal closes during the same OnEnable call, before any
        // button can be pressed.
        if (CheckConditions(current))
        {
            GameLoader.Instance.gameLevels[next].activated = 1;
            GameLoader.Instance.LevelUnlocked();

            GameAnalytics.Instance.SendLocationsOpened();
            GameLoader.Instance.CloseModal();
        }


        // Reset on each enable. The Bank branch of PayGold clears it, so the closed sound is
        // skipped until the modal is enabled again.
        _playSound = true;
    }



    private void PayGold()
    {
        Camera.main.GetComponent<TouchCamera>().enabled = false;
        if (GameLoader.Instance.player.Gold >= 30)
        {
            GameLoader.Instance.player.Gold -= 30;
            GameLoader.Instance.gameLevels[next].activated = 1;
            GameLoader.Instance.LevelUnlocked();

            GameLoader.Instance.gameLevels[next].goldPaid = 1;

            GameAnalytics.Instance.SendGoldWasteTargetsInfo
                (GameAnalytics.GoldWasteTargetType.UnlockGameLevel, 30);
            GameAnalytics.Instance.SendLocationsOpened();
            GameResources.Instance.PlaySound(GameResources.SoundsType.SpendGold);

            // The level-0-done tutorial is started only if the tutorial has not gone past
            // Booster2X.
            if (TutorialManager.Instance.Step <= TutorialManager.TutorialStep.Booster2X)
            {
                TutorialManager.Instance.PlayLevel0IsDoneTutorial();
            }
            Camera.main.GetComponent<TouchCamera>().enabled = false;
            GameLoader.Instance.LoadLocation(next);
            GameLoader.Instance.CloseModal();

        }
        else
        {
            // Too little gold: focus is set back to the current location, the modal closes, and
            // UICanvas is hidden while the Bank screen is pushed.
            GameLoader.Instance.PushScreen((int)ScreenName.Bank);
            GameResources.Instance.PlaySound(GameResources.SoundsType.Click);

            _playSound = false;
            GameLoader.Instance.currentLocationFocus = current;
            GameLoader.Instance.CloseModal();
            UICanvas.Instance.gameObject.SetActive(false);
        }



    }

    /// <summary>
    /// Used by both the close and back buttons. The modal is closed first, then the current
    /// location is loaded.
    /// </summary>
    private void CloseWindow()
    {
        if (_playSound)
        {
            GameResources.Instance.PlaySound(GameResources.SoundsType.ModalClosed);
        }
        Camera.main.GetComponent<TouchCamera>().enabled = false;
        GameLoader.Instance.CloseModal();
        GameLoader.Instance.LoadLocation(current);


    }

    /// <summary>
    /// True only when the count is exactly 6.
    /// </summary>
    private bool CheckConditions(int gameLevel)
    {
        return GameLoader.Instance.gameLevels[gameLevel].ActivatedBusinesses == 6;
    }

    private void InviteFriendsButton()
    {

        if (FacebookConnetion.Instance.isLogged)
        {
            FacebookConnetion.Instance.AppInvite();
        }
        else
        {
            FacebookConnetion.Instance.CallFBLogin();
            // The coroutine polls once per frame with no timeout and sends the invite as soon as
            // the login flag becomes true.
            StartCoroutine(ShowInviteModal());
        }
    
        GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
    }

    IEnumerator ShowInviteModal()
    {
        while(!FacebookConnetion.Instance.isLogged)
        {
            yield return null;
        }

        FacebookConnetion.Instance.AppInvite();

    }

    private void FriendsInvited()
    {
    }

}
