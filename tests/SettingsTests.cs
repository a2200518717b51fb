/*
 * Drives the settings and menu screens and the popups around them (rating, update, terms, the
 * Facebook join page) through typed commands on a first-start city. It checks what the player sees
 * through scene lookups, what the game logged to the engine's records, and the gold held by the
 * loader. Several tests quit and restart on the same save folder to prove that a choice was
 * written to disk and read back. Most tests end by asserting that the engine logged no errors.
 */
using System.Linq;
using Facebook.Unity;
using StandIn;
using Tapitalist;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsTests
{
    /// <summary>
    /// Child names are appended to these canvas paths, e.g. Settings + "SoundButton/On".
    /// </summary>
    private const string Settings = "GameLoader/Screens/SettingsCanvas/";
    private const string Menu = "GameLoader/Screens/MenuCanvas/";

    /// <summary>
    /// The menu button must be tapped first because the settings button is on the menu canvas.
    /// </summary>
    private static TestGame InSettings()
    {
        return TestGame.InCity().Run("tap UICanvas/menuButton", "tap " + Menu + "settingsButton");
    }

    /// <summary>
    /// Toggled states are read by which child the host's lookup finds, e.g. NotificationsButton/On
    /// versus NotificationsButton/Off.
    /// </summary>
    private static bool Shown(string path)
    {
        return Host.Commands.Find(path) != null;
    }

    [Fact]
    public void SoundNotificationsAndLanguageAreSwitchedAndKeptForTheNextStart()
    {
        // The reject tap answers the popup that turning notifications off raises, so notifications
        // stay on, as the next assertion checks.
        TestGame game = InSettings().Run("tap " + Settings + "SoundButton", "tap " + Settings + "LanguageButton",
            "tap " + Settings + "NotificationsButton", "tap DisableNotifications(Clone)/rejectButton");
        Assert.True(Shown(Settings + "NotificationsButton/On"));
        // Confirming turns them off; the short wait lets the popup's destruction complete before
        // GameObject.Find looks for it.
        game.Run("tap " + Settings + "NotificationsButton", "tap DisableNotifications(Clone)/confirmButton", "wait 0.1");
        Assert.Null(GameObject.Find("DisableNotifications(Clone)"));

        // The restart begins in the city from the saved folder, so only the menu and settings taps
        // are needed to reach the toggles again.
        game = game.Restart().Run("tap UICanvas/menuButton", "tap " + Menu + "settingsButton");
        Assert.True(Shown(Settings + "SoundButton/Off") && Shown(Settings + "NotificationsButton/Off") && Shown(Settings + "LanguageButton/Ru"));
        Assert.Equal("ru", LocalizationController.GetCurrentLanguageCode());
        // Going back to the menu shows its login text in the language picked before the restart.
        Assert.Contains("Войдите через Facebook", game.Run("tap " + Settings + "BackButton").Show(Menu));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void APromoTakenAwayIsNotWrittenByALanguageChange()
    {
        TestGame game = TestGame.InCity().Run("tap UICanvas/menuButton");
        // The Text is held before its parent is destroyed so it can still be read afterwards.
        Text promo = Host.Commands.Find(Menu + "promoScript/promoText").GetComponent<Text>();
        Object.Destroy(promo.transform.parent.gameObject);
        // The wait lets the destroy take effect; the language switch must then leave the old
        // English text unchanged and log no error.
        game.Run("wait 0.1", "tap " + Menu + "settingsButton", "tap " + Settings + "LanguageButton");
        Assert.StartsWith("Log in with Facebook", promo.text);
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(SystemLanguage.Ukrainian, "ru")]
    [InlineData(SystemLanguage.English, "en")]
    public void FirstStartTakesTheSystemLanguageThenTheSavedChoice(SystemLanguage system, string code)
    {
        // Host.Program.Language is static and outlives the test, so the finally block clears it
        // for the tests that follow.
        try
        {
            Host.Program.Language = system;
            TestGame game = TestGame.InCity();
            Assert.Equal(code, LocalizationController.GetCurrentLanguageCode());
            game.Run("tap UICanvas/menuButton", "tap " + Menu + "settingsButton", "tap " + Settings + "LanguageButton");
            // The system language is set to the one the first start picked, so the restart would
            // give that code again; seeing the other code proves the choice saved from settings
            // wins. Example: Ukrainian gives ru, the tap switches to en, the system is set to
            // Russian, and the restart still yields en.
            Host.Program.Language = code == "ru" ? SystemLanguage.Russian : SystemLanguage.English;
            game.Restart();
            Assert.Equal(code == "ru" ? "en" : "ru", LocalizationController.GetCurrentLanguageCode());
        }
        finally
        {
            Host.Program.Language = null;
        }
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void NotificationsAreScheduledOnPauseUnlessTurnedOffAndClearedOnResume(bool on)
    {
        TestGame game = InSettings();
        if (!on)
            game.Run("tap " + Settings + "NotificationsButton", "tap DisableNotifications(Clone)/confirmButton");
        // Pausing is when notifications are scheduled; resuming must clear every scheduled one in
        // both cases.
        game.Run("pause");
        if (on)
            Assert.Contains(LocalNotification.Scheduled, n => n.message == "Your daily gift is ready!");
        else
            Assert.Empty(LocalNotification.Scheduled);
        game.Run("resume");
        Assert.Empty(LocalNotification.Scheduled);
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData("treasures", "UICanvas/homeLocationButton/Badge", Menu + "homeButton/Badge")]
    [InlineData("zero", "UICanvas/menuButton/Badge", Menu + "zeroButton/Badge")]
    public void BadgesFollowTheirNotifications(string kind, string hudBadge, string menuBadge)
    {
        TestGame game = TestGame.InCity();
        // Both notification kinds expose the same RaiseNotification(bool), so one delegate drives
        // either and the same sequence checks both badges.
        System.Action<bool> raise = kind == "treasures" ? TreasureNotifications.instance.RaiseNotification : ZeroNotifications.instance.RaiseNotification;
        raise(true);
        Assert.True(Shown(hudBadge));
        raise(false);
        Assert.False(Shown(hudBadge));
        raise(true);
        // The notification is raised again before the menu opens, so the menu's badge is expected
        // on arrival.
        game.Run("tap UICanvas/menuButton");
        Assert.True(Shown(menuBadge));
        raise(false);
        Assert.False(Shown(menuBadge));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void FacebookLoginGivesItsGiftOnceAndLogoutIsConfirmedInSettings()
    {
        // No test user is set yet, so this first login is recorded as cancelled and the gold stays
        // at the starting 30.
        TestGame game = TestGame.InCity().Run("tap UICanvas/menuButton", "tap " + Menu + "facebookButton");
        Assert.Contains("facebook: login [public_profile, user_friends] -> cancelled", Engine.Records);
        Assert.Equal(30, GameLoader.Instance.player.Gold);

        // With a test user the same button logs in; the gold goes from 30 to 40 and the menu promo
        // is removed.
        FB.SetUserForTest("tester");
        game.Run("tap " + Menu + "facebookButton");
        Assert.True(FacebookConnetion.Instance.isLogged);
        Assert.Equal(40, GameLoader.Instance.player.Gold);
        Assert.False(Shown(Menu + "promoScript"));
        Assert.Contains("analytics: facebookAction isLoggedIn=True", Engine.Records);

        game.Run("tap " + Menu + "settingsButton", "tap " + Settings + "FacebookButton", "tap FacebookLogout(Clone)/confirmButton");
        Assert.False(FacebookConnetion.Instance.isLogged);
        Assert.True(Shown(Settings + "FacebookButton/LogIn"));
        // Logging in again from settings leaves the gold at 40, so the login gift is given only
        // once.
        game.Run("tap " + Settings + "FacebookButton");
        Assert.True(Shown(Settings + "FacebookButton/LogOut"));
        Assert.Equal(40, GameLoader.Instance.player.Gold);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void FacebookInviteIsSentOnlyWhenLoggedIn()
    {
        TestGame.InCity();
        FacebookConnetion.Instance.AppInvite();
        FB.SetUserForTest("tester");
        FacebookConnetion.Instance.CallFBLogin();
        FacebookConnetion.Instance.AppInvite();
        // Keeps only the app request records and the text after "-> ": the invite before login
        // gives "cancelled", the one after gives the request id.
        Assert.Equal(new[] { "cancelled", "request request1" }, Engine.Records.Where(r => r.StartsWith("facebook: app request")).Select(r => r.Substring(r.IndexOf("-> ") + 3)));
    }

    [Theory]
    [InlineData("joinBtn", 37)]
    [InlineData("closeBtn", 30)]
    public void FacebookJoinPageGivesSevenGoldAndTheButtonGoesAway(string button, int gold)
    {
        TestGame game = TestGame.InCity();
        // The button is shown directly rather than waiting for the tips to offer it.
        TipsController.Instance.ShowFacebookButton();
        game.Run("tap UICanvas/facebookBtn", "tap GameLoader/ModalManager/FacebookJoinModal/" + button, "wait 2");
        Assert.False(Shown("GameLoader/ModalManager/FacebookJoinModal"));
        Assert.Equal(gold, GameLoader.Instance.player.Gold);
        // Only the join button (37 gold, 30 plus seven) opens the page; closing keeps 30 and opens
        // nothing.
        Assert.Equal(gold > 30, Engine.Records.Contains("open url: https://www.facebook.com/example-game-page-000000000000000/"));
        game = game.Restart();
        TipsController.Instance.ShowFacebookButton();
        // After the restart the button comes back only when the page was closed rather than
        // joined, so the join was saved.
        Assert.Equal(gold == 30, Shown("UICanvas/facebookBtn"));
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(3, "open url: mailto:support@ralbevel.net?subject=Errors%20and%20problems&body=")]
    [InlineData(4, "open url: market://details?id=ru.torvibex.fingame")]
    public void RatingOpensTheStoreForFourStarsOrMoreElseAMail(int stars, string opened)
    {
        TestGame game = TestGame.InCity();
        TipsController.Instance.ShowTip(TipsController.Tip.RateOurGame);
        // The wait lets the modal handle the star tap before the records are read; three stars
        // open a mail, four the store.
        game.Run("tap UICanvas/tipBtn", "tap GameLoader/ModalManager/RateGameModal/star" + stars, "wait 0.5");
        Assert.Contains(opened, Engine.Records);
        Assert.Contains("analytics: RateGame gameLevel=0, ratingStars=" + stars, Engine.Records);
        Assert.False(Shown("GameLoader/ModalManager/RateGameModal") || Shown("UICanvas/tipBtn"));
        // Once a rating is given, asking for the tip again shows no tip button.
        TipsController.Instance.ShowTip(TipsController.Tip.RateOurGame);
        Assert.False(Shown("UICanvas/tipBtn"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void RateModalClosedWithoutRatingAsksAgainLater()
    {
        TestGame game = TestGame.InCity();
        TipsController.Instance.ShowTip(TipsController.Tip.RateOurGame);
        // Closing without a star leaves the tip able to come back, unlike a rating.
        game.Run("tap UICanvas/tipBtn", "tap GameLoader/ModalManager/RateGameModal/closeButton");
        Assert.False(Shown("GameLoader/ModalManager/RateGameModal"));
        TipsController.Instance.ShowTip(TipsController.Tip.RateOurGame);
        Assert.True(Shown("UICanvas/tipBtn"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void UpdateModalShowsTheNewsInTheLanguageAndOpensTheStore()
    {
        TestGame game = TestGame.InCity();
        PlayerPrefs.SetString("updateGameTextEn", "Version 1.1 is out");
        PlayerPrefs.SetString("updateGameTextRu", "Вышла версия 1.1");
        // The texts are put in PlayerPrefs before a restart so the new start finds them and shows
        // the update modal with the English one.
        game = game.Restart().Run("tap GameLoader/ModalManager/UpdateGameModal/updateBtn");
        Assert.Contains("UpdateGameModal/updateText: Version 1.1 is out", game.Show("GameLoader/ModalManager"));
        Assert.Contains("open url: market://details?id=ru.torvibex.fingame", Engine.Records);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TermsCanBeReadAndTheirAcceptanceIsKept()
    {
        // A bare new TestGame is a first start, so the comics and then the terms modal come up;
        // reading opens the terms page and must leave the modal open.
        TestGame game = new TestGame().Run("wait 5", "tap IntroComics/mainButton", "wait 1", "tap GameLoader/ModalManager/TermsOfUseModal/readBtn");
        Assert.Contains("open url: http://www.talrinix.com/terms/", Engine.Records);
        Assert.True(Shown("GameLoader/ModalManager/TermsOfUseModal"));
        // Agreeing and restarting on the same folder skips the modal, so the acceptance is kept.
        game = game.Run("tap GameLoader/ModalManager/TermsOfUseModal/agreeBtn").Restart();
        Assert.False(Shown("GameLoader/ModalManager/TermsOfUseModal"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void FpsDisplayShowsTheFrameTime()
    {
        // Two seconds in, the last label drawn reports a 50 ms frame, and 1000 / 50 gives the 20
        // fps shown.
        TestGame.InCity().Run("wait 2");
        Assert.Equal("50.0 ms (20 fps)", GUI.lastLabel);
    }
}
