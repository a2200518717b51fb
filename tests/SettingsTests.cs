using System.Linq;
using Facebook.Unity;
using StandIn;
using Tapitalist;
using UnityEngine;
using Xunit;

public class SettingsTests
{
    private const string Settings = "GameLoader/Screens/SettingsCanvas/";
    private const string Menu = "GameLoader/Screens/MenuCanvas/";

    private static TestGame InSettings()
    {
        return TestGame.InCity().Run("tap UICanvas/menuButton", "tap " + Menu + "settingsButton");
    }

    private static bool Shown(string path)
    {
        return Host.Commands.Find(path) != null;
    }

    [Fact]
    public void SoundNotificationsAndLanguageAreSwitchedAndKeptForTheNextStart()
    {
        TestGame game = InSettings().Run("tap " + Settings + "SoundButton", "tap " + Settings + "LanguageButton",
            "tap " + Settings + "NotificationsButton", "tap DisableNotifications(Clone)/rejectButton");
        Assert.True(Shown(Settings + "NotificationsButton/On"));
        game.Run("tap " + Settings + "NotificationsButton", "tap DisableNotifications(Clone)/confirmButton", "wait 0.1");
        Assert.Null(GameObject.Find("DisableNotifications(Clone)"));

        game = game.Restart().Run("tap UICanvas/menuButton", "tap " + Menu + "settingsButton");
        Assert.True(Shown(Settings + "SoundButton/Off") && Shown(Settings + "NotificationsButton/Off") && Shown(Settings + "LanguageButton/Ru"));
        Assert.Equal("ru", LocalizationController.GetCurrentLanguageCode());
        Assert.Contains("Войдите через Facebook", game.Run("tap " + Settings + "BackButton").Show(Menu));
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(SystemLanguage.Ukrainian, "ru")]
    [InlineData(SystemLanguage.English, "en")]
    public void FirstStartTakesTheSystemLanguageThenTheSavedChoice(SystemLanguage system, string code)
    {
        try
        {
            Host.Program.Language = system;
            TestGame game = TestGame.InCity();
            Assert.Equal(code, LocalizationController.GetCurrentLanguageCode());
            game.Run("tap UICanvas/menuButton", "tap " + Menu + "settingsButton", "tap " + Settings + "LanguageButton");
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
        game.Run("pause");
        if (on)
            Assert.Contains(LocalNotification.Scheduled, n => n.message == "Your daily gift is ready!");
        else
            Assert.Empty(LocalNotification.Scheduled);
        game.Run("resume");
        Assert.Empty(LocalNotification.Scheduled);
        Assert.Empty(Engine.Errors);
    }
}
