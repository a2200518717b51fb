/*
 * Drives the game through scripted taps, drags and waits, and checks the camera, the location
 * focus, the modal queue and the level unlock flags after each step. The helpers read shared
 * singletons (the loader, the main camera) and the pools' sprites, so every assertion reads the
 * state of the test game just run. Camera heights step by 480 per location: focus 1 sits at y 480,
 * focus 2 at 960, focus 4 at 1920, and the sky above the last level at 2400. Each test ends by
 * asserting that the engine logged no errors.
 */
using System.Linq;
using StandIn;
using Tapitalist;
using UnityEngine;
using Xunit;

/// <summary>The six stacked locations: dragging between them, unlocking them, the sky above and wide screens.</summary>
public class LocationTests
{
    private const string Up = "drag 540 1500 540 300";   // the finger goes down the screen: the camera goes up a location
    private const string Down = "drag 540 300 540 1500";
    /// <summary>
    /// Path of the unlock modal that a drag into a locked location brings up; the tests append its
    /// button names to it.
    /// </summary>
    private const string NextLevel = "GameLoader/ModalManager/NextLevel";

    private static GameLoader Loader
    {
        get { return GameLoader.Instance; }
    }

    private static float CameraY
    {
        get { return Camera.main.transform.position.y; }
    }

    private static Location Pool(int location)
    {
        // Matches on locationIndex, not on the pool object's name; SingleOrDefault gives null when
        // no pool shows that location and throws if two do.
        return Object.FindObjectsOfType<Location>().SingleOrDefault(l => (int)l.locationIndex == location);
    }

    private static string Picture(int location, int part)
    {
        // Reads the texture name of the sprite on child "Background/<part>", so a test can tell
        // which location's pictures a pool holds, e.g. part 0 of location 1 gives
        // "Location2/background_01".
        return Pool(location).transform.Find("Background/" + part).GetComponent<SpriteRenderer>().sprite.texture.name;
    }

    private static void OpenAllLocations()
    {
        // Sets every level active, so that drags into higher locations move the camera instead of
        // stopping on the unlock modal.
        foreach (GameLevel level in Loader.gameLevels.Values)
            level.activated = 1;
    }

    // ---- the jobs ----

    [Fact]
    public void DraggingUpIntoALockedLocationOffersItAndBackReturns()
    {
        // The five-second wait lets the next location's pool finish loading before the drag; see
        // the notification test for what happens without it.
        TestGame game = TestGame.InCity().Run("wait 5", Up, "wait 2");
        // One location up: focus 1, so 1 × 480.
        Assert.Equal(480, CameraY);
        Assert.Contains("UICanvas/locationAndStars/locationName: Motor City", game.Show("UICanvas"));
        string modal = game.Show(NextLevel);
        Assert.Contains("locationNameText: Motor City", modal);
        Assert.Contains("backButtonText: Back to Fast Food Street", modal);

        // Back sends the camera down to the first location, empties the modal queue and leaves the
        // touch camera enabled for further drags.
        game.Run("tap " + NextLevel + "/backButton");
        Assert.Equal(0, CameraY);
        Assert.Equal(0, Loader.currentLocationFocus);
        Assert.Equal(0, Loader.modalsQueue.Count);
        Assert.True(Camera.main.GetComponent<TouchCamera>().enabled);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ThePoolsLoadTheLocationsPicturesWhileTheNotificationShows()
    {
        TestGame game = TestGame.InCity();
        RectTransform notification = (RectTransform)LocationLoadingNotification.instance.transform;
        Assert.Equal("Location1/background_01", Picture(0, 0));

        game.Run(Up, "wait 1");   // Motor City's pool is still loading: the camera waits, the notification slides in
        Assert.Equal(0, CameraY);
        // A negative anchored y is the notification's on-screen position; the later positive y
        // means it has slid back out.
        Assert.True(notification.anchoredPosition.y < 0);

        game.Run("wait 5");
        Assert.Equal(480, CameraY);
        Assert.True(notification.anchoredPosition.y > 0);
        // Once loaded, the pool for location 1 carries that location's own textures, for the first
        // and fifth background parts alike.
        Assert.Equal(new[] { "Location2/background_01", "Location2/background_05" }, new[] { Picture(1, 0), Picture(1, 4) });
        // The pool is moved to the camera height of its location.
        Assert.Equal(480, Pool(1).transform.position.y);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AboveTheLastLocationIsTheSkyWithTheLastLevelModal()
    {
        TestGame game = TestGame.InCity();
        OpenAllLocations();
        Loader.LoadLocation(4);
        // From focus 4 at 1920 one drag up reaches the sky, which sits one step higher at 2400.
        game.Run("wait 1", Up, "wait 2");
        Assert.Equal(BlockingSkyBehaviour.Instance.transform.position.y, CameraY);
        Assert.Equal(2400, CameraY);
        Assert.Equal(ModalName.LastLevel, Loader.modalsQueue.First.Value);

        game.Run("tap GameLoader/ModalManager/LastLevel/closeButton");
        // Closing the last level modal drops the camera back to location 4, 4 × 480.
        Assert.Equal(1920, CameraY);
        Assert.Equal(4, Loader.currentLocationFocus);
        Assert.Equal(0, Loader.modalsQueue.Count);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ThirtyGoldOpenTheNextLocation()
    {
        // The city game starts with 30 gold, so the purchase spends it all and records goldPaid.
        TestGame game = TestGame.InCity().Run("wait 5", Up, "wait 2", "tap " + NextLevel + "/buyGoldButton");
        Assert.Equal(0, Loader.player.Gold);
        Assert.Equal(1, Loader.gameLevels[1].activated);
        Assert.Equal(1, Loader.gameLevels[1].goldPaid);
        Assert.Equal(480, CameraY);
        Assert.Equal(0, Loader.modalsQueue.Count);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SixOpenBusinessesOpenTheNextLocationAndTheFullLevelModalShares()
    {
        TestGame game = TestGame.InCity();
        Loader.gameLevels[0].ActivatedBusinesses = 6;   // the sixth business opens, as the buying modals count it
        Assert.Equal(1, Loader.gameLevels[1].activated);
        Assert.Contains("bubbleText: You have opened every business in Fast Food Street!", game.Show("GameLoader/ModalManager/FullLevel"));

        game.Run("tap GameLoader/ModalManager/FullLevel/shareButton");
        // The share goes out through the output log, with the game's name, a download link and the
        // location's text.
        Assert.Contains("facebook: share 'Tapitalist' http://app.example/download 'Hooray! I am running all the businesses in FastFood in Tapitalist game!'",
            game.Output.ToString());
        Assert.Equal(0, Loader.modalsQueue.Count);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheHudTakesNoTapUnderTheFullLevelModalThatFollowsTheBuyingModal()
    {
        // Five of the first location's six businesses are open and its count says 5, so buying
        // business 1 completes the location.
        TestGame game = Saves.Start(f =>
        {
            Saves.Balance(f, 1000, 100);
            Saves.GameLevels(f, g =>
            {
                g["tutorialStep"] = (int)TutorialManager.TutorialStep.Finished;
                foreach (int b in new[] { 0, 2, 3, 4, 5 })
                    g["gameLevels"][0]["businesses"][b]["state"] = (int)Business.State.Level1;
                g["gameLevels"][0]["activatedBusinesses"] = 5;
            });
        });
        // Business 1 is bought through its buying modal; the full level modal then queues behind
        // it, and the menu button tap is expected to be refused.
        game.Run("tap GameLoader/Locations/Pool1/Businesses/LocationUICanvas/UI1/MainButton", "wait 1",
            "tap GameLoader/ModalManager/BuyBusinessModal1/buyWithBacksButton", "wait 1", "tap UICanvas/menuButton");
        Assert.Equal(ModalName.FullLevel, Loader.modalsQueue.First.Value);
        Assert.Contains("the object at UICanvas/menuButton takes no taps", game.Output.ToString());
    }

    [Theory]
    [InlineData(1080, 1920, false)]
    [InlineData(1080, 2340, true)]
    public void OnlyThinScreensGetTheExtraBackground(int width, int height, bool extra)
    {
        // The screen size is set after the first five seconds but before the intro and terms are
        // passed, and the extra background is judged from that size.
        TestGame game = new TestGame().Run("wait 5");
        Screen.width = width;
        Screen.height = height;
        game.Run("tap IntroComics/mainButton", "wait 1", "tap GameLoader/ModalManager/TermsOfUseModal/agreeBtn", "wait 1");
        WideScreenAdderBehaviour adder = Object.FindObjectOfType<WideScreenAdderBehaviour>();
        Assert.Equal(extra, adder != null);
        // Orthographic size is the larger of 240 and 135 × height ÷ width: 1080 × 1920 gives
        // exactly 240, 1080 × 2340 gives 292.5.
        Assert.Equal(Mathf.Max(240f, 135f * height / width), Camera.main.orthographicSize, 3);
        Assert.Empty(Engine.Errors);
        if (!extra)
            return;

        // All locations are opened so the drag reaches location 1 without the unlock modal.
        OpenAllLocations();
        game.Run("wait 5", Up, "wait 2");
        Assert.Equal(480, CameraY);
        Transform above = adder.transform.Find("Above"), below = adder.transform.Find("Below");
        // With the camera at 480 the added strips sit 288 above and below it, at 768 and 192.
        Assert.Equal(new[] { 768f, 192f }, new[] { above.position.y, below.position.y });
        // The strip above shows the location two steps up from the first one's picture; the one
        // below shows the first location's.
        Assert.Equal("Location3/background_05", above.GetComponent<SpriteRenderer>().sprite.texture.name);
        Assert.Equal("Location1/background_01", below.GetComponent<SpriteRenderer>().sprite.texture.name);
        Assert.Empty(Engine.Errors);
    }

    // ---- the rules they rest on ----

    [Theory]
    [InlineData("drag 540 1000 540 600")]   // too short a drag
    [InlineData(Down)]                      // nothing below the first location
    public void ADragThatLeadsNowhereLeavesTheCameraAlone(string drag)
    {
        // The short drag travels 400 pixels against the 1200 of a full one; the downward drag
        // starts at location 0 where nothing lies below.
        TestGame.InCity().Run("wait 5", drag, "wait 2");
        Assert.Equal(0, CameraY);
        Assert.Equal(0, Loader.modalsQueue.Count);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void DraggingDownGoesBackALocationAndThePoolsFollowTheCamera()
    {
        TestGame game = TestGame.InCity();
        OpenAllLocations();
        // Starting on focus 3 (y 1440), one drag down lands on focus 2 at 960.
        Loader.LoadLocation(3);
        game.Run("wait 5", Down, "wait 3");
        Assert.Equal(960, CameraY);
        Assert.Equal(2, Loader.currentLocationFocus);
        // The pools around the focus hold the focused location and its two neighbours, each with
        // its own textures.
        Assert.Equal("Location3/background_03", Picture(2, 2));
        Assert.Equal("Location2/background_03", Picture(1, 2));
        Assert.Equal("Location4/background_03", Picture(3, 2));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TooLittleGoldSendsYouToTheBankAndTheLocationStaysLocked()
    {
        TestGame game = TestGame.InCity().Run("wait 5", Up, "wait 2");
        // One gold short of the 30 an unlock costs.
        Loader.player.Gold = 29;
        game.Run("tap " + NextLevel + "/buyGoldButton");
        Assert.Equal(29, Loader.player.Gold);
        Assert.Equal(0, Loader.gameLevels[1].activated);
        // The bank screen is pushed on top of the screen stack while the gold and the lock are
        // left untouched.
        Assert.Equal((int)ScreenName.Bank, Loader.scenesStack.Peek());

        game.Run("tap GameLoader/Screens/BankCanvas/backButton");
        // Leaving the bank returns the camera to the first location rather than the locked one.
        Assert.Equal(0, Loader.currentLocationFocus);
        Assert.Equal(0, CameraY);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ALockedLocationAfterAFullOneOpensFreeWhenReached()
    {
        TestGame game = TestGame.InCity();
        Loader.gameLevels[0].ActivatedBusinesses = 6;
        // The next button of the full level modal opens the following location.
        game.Run("tap GameLoader/ModalManager/FullLevel/nextButton");
        Loader.gameLevels[1].activated = 0;   // as a save from before the handler opened it
        game.Run("wait 5", Up, "wait 2");
        Assert.Equal(1, Loader.gameLevels[1].activated);
        // goldPaid stays 0 and the 30 gold are kept: the unlock on arrival costs nothing, because
        // the first location is full.
        Assert.Equal(0, Loader.gameLevels[1].goldPaid);
        Assert.Equal(30, Loader.player.Gold);
        Assert.Equal(0, Loader.modalsQueue.Count);
        Assert.Equal(480, CameraY);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheLastLocationFullOpensNothingMore()
    {
        TestGame game = TestGame.InCity();
        OpenAllLocations();
        Loader.LoadLocation(4);
        game.Run("wait 1");
        Loader.gameLevels[4].ActivatedBusinesses = 6;
        // Completing location 4 still queues the full level modal, which names Secret Base.
        Assert.Equal(ModalName.FullLevel, Loader.modalsQueue.First.Value);
        Assert.Contains("Secret Base", game.Show("GameLoader/ModalManager/FullLevel"));
        game.Run("tap GameLoader/ModalManager/FullLevel/nextButton");
        // Its next button only empties the queue; the test expects no further modal and no errors.
        Assert.Equal(0, Loader.modalsQueue.Count);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AFullLocationWhileAnotherScreenIsOpenShowsItsModalOnReturn()
    {
        // The bank screen is open when the location fills up.
        TestGame game = TestGame.InCity().Run("tap UICanvas/bankButton");
        Loader.gameLevels[0].ActivatedBusinesses = 6;
        // The next location opens at once, but the modal is held until the locations screen is
        // back.
        Assert.Equal(1, Loader.gameLevels[1].activated);
        Assert.Equal(0, Loader.modalsQueue.Count);

        game.Run("tap GameLoader/Screens/BankCanvas/backButton");
        Assert.Equal(ModalName.FullLevel, Loader.modalsQueue.First.Value);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheLastLevelZeroButtonOpensTheZeroScreen()
    {
        TestGame game = TestGame.InCity();
        OpenAllLocations();
        Loader.LoadLocation(4);
        // From the sky's last level modal, the zero button opens the zero screen and empties the
        // modal queue.
        game.Run("wait 1", Up, "wait 2", "tap GameLoader/ModalManager/LastLevel/zeroButton");
        Assert.Equal((int)ScreenName.Zero, Loader.scenesStack.Peek());
        Assert.Equal(0, Loader.modalsQueue.Count);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void QuittingOnALockedLocationStartsAgainOnTheLastOpenOne()
    {
        TestGame game = TestGame.InCity().Run("wait 5", Up, "wait 2");
        Assert.Equal(1, Loader.currentLocationFocus);
        // Restart begins a new game from the saved files in the same folder.
        game.Restart();
        // Focus 1 was still locked, so the restarted game opens on focus 0, camera at 0.
        Assert.Equal(0, Loader.currentLocationFocus);
        Assert.Equal(0, CameraY);
        Assert.Empty(Engine.Errors);
    }
}
