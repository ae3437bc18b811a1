using System.IO;
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

/// <summary>
/// Scene 0 played as a player plays it in the host.
/// </summary>
public class MainGameTests
{
    static InteractableController PieceAt(int x, int y)
    {
        return GlobalVariables.GetInteractableControllerAt(x, y);
    }

    [Fact]
    public void NewGameTravelsAndTheSlotContinuesOnTheNewScreen()
    {
        string save = Directory.CreateTempSubdirectory().FullName;
        Play.Start(save);
        Play.ChooseSlot(0);

        Assert.Equal((3, 16), (GlobalVariables.currentScreenX, GlobalVariables.currentScreenY));
        Assert.True(PieceAt(51, 231).gameObject.activeSelf);
        Assert.False(PieceAt(122, 217).gameObject.activeSelf);

        // The logo forms and breaks before the player's hands are free; till the pause icon fades
        // in, the pause key does nothing.
        Assert.False(GlobalVariables.GC.IsIntroComplete());
        Assert.True(GlobalVariables.BlockCursor);
        Play.Lines("press PauseK", "wait 0.1", "release PauseK", "wait 0.1");
        Assert.False(GlobalVariables.PauseMenuOpen);
        Play.Lines("wait 88");
        Assert.True(GlobalVariables.GC.IsIntroComplete());
        Assert.False(GlobalVariables.BlockCursor);
        AudioController audio = GlobalVariables.AC;
        Assert.Contains(audio.LogoClunk2, audio.GetComponents<AudioSource>()[2].OneShots);

        // The tutorial: two mirrors turn the letters' red line onto the exit receiver.
        Play.ClickTile(51, 231);
        Play.ClickTile(51, 227);
        Play.Lines("wait 12");
        Play.ClickTile(56, 227);
        Play.Lines("wait 2");
        Assert.Equal((4, 16), (GlobalVariables.currentScreenX, GlobalVariables.currentScreenY));
        Engine.Quit();

        Play.Start(save);
        Play.ChooseSlot(0);
        Assert.Equal((4, 16), (GlobalVariables.currentScreenX, GlobalVariables.currentScreenY));
        Assert.True(GlobalVariables.GetVisitedAt(3, 16));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void BeatsCarryPulsesOnlyAlongTheMirrorsToChargeTheReceiver()
    {
        Play.ContinueWith(3, 16, 1, 0);
        EmitterReceiver receiver = GlobalVariables.GetEmitter(56, 227);

        // As built, the mirror at (51,231) sends the letter's red line down onto the hint tile.
        Play.Lines("wait 12");
        Assert.NotEqual(0, GlobalVariables.GetPulseAt(47, 233) & Pulse.RED);
        Assert.NotEmpty(Object.FindObjectsOfType<PulseController>());
        Assert.Equal(0, receiver.CurrentPower);

        Play.ClickTile(51, 231);
        Play.ClickTile(51, 227);
        Play.Lines("wait 12");
        Assert.True(receiver.Unlocked);
        Assert.True(PieceAt(56, 227).Click);

        // Turned away again, the receiver drains within seven beats but stays unlocked.
        Play.ClickTile(51, 227);
        Play.Lines("wait 6");
        Assert.Equal(0, receiver.CurrentPower);
        Assert.True(receiver.Unlocked);

        // The first mirror, clicked again, shows the click hint at the second once more.
        Play.ClickTile(51, 231);
        Play.Lines("wait 2");
        Assert.True(((ClickController)PieceAt(51, 226)).WholeIcon.activeSelf);
    }

    [Fact]
    public void FilterBeamTurnsAtAClickedMirrorAndFiltersThePulsesItCrosses()
    {
        Play.ContinueWith(7, 15, 4, 0);
        Play.Lines("wait 4");

        // The green beam turns up at (104,217) and right at (104,213), across the blue line,
        // which it stops.
        Assert.Equal(Pulse.GREEN, GlobalVariables.GetFilterAt(108, 213).colour);
        Assert.NotNull(GlobalVariables.GetFilterControllerAt(108, 213));
        Assert.NotEqual(0, GlobalVariables.GetPulseAt(108, 214));
        Assert.Equal(0, GlobalVariables.GetPulseAt(108, 212));

        Play.ClickTile(104, 217);
        Play.Lines("wait 3");
        Assert.NotNull(GlobalVariables.GetFilterAt(104, 219));
        for (int x = 104; x <= 109; x++)
        {
            Assert.Null(GlobalVariables.GetFilterAt(x, 213));
        }
        Assert.Null(GlobalVariables.GetFilterControllerAt(108, 213));
        Assert.NotEqual(0, GlobalVariables.GetPulseAt(108, 212) & Pulse.BLUE);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ClicksAndMovesAreUndone()
    {
        Play.ContinueWith(5, 15, 4, 0);
        InteractableController mirror = PieceAt(81, 218);

        Play.ClickTile(81, 218);
        Assert.Equal(108, GlobalVariables.GetTileAt(81, 218));
        Play.Lines("press Undo", "wait 0.05", "release Undo", "wait 0.05");
        Assert.Equal(107, GlobalVariables.GetTileAt(81, 218));

        Play.Lines("tile 81 218", "press ClickM", "wait 0.1", "tile 78 220", "wait 0.1", "release ClickM", "wait 0.1");
        Assert.Equal(107, GlobalVariables.GetTileAt(78, 220));
        Assert.Equal(0, GlobalVariables.GetTileAt(81, 218));
        Assert.Same(mirror, PieceAt(78, 220));
        Play.Lines("press Undo", "wait 0.05", "release Undo", "wait 0.05");
        Assert.Equal(107, GlobalVariables.GetTileAt(81, 218));
        Assert.Equal(0, GlobalVariables.GetTileAt(78, 220));
        Assert.Same(mirror, PieceAt(81, 218));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SettingsFromThePauseScreenReachTheMusicTheSaveAndTheLabels()
    {
        Play.ContinueWith(5, 15, 4, 0);
        GameController game = Object.FindObjectOfType<GameController>();
        SettingsController settings = game.settingsController;

        Play.Lines("press PauseK", "wait 0.1", "release PauseK", "wait 0.1");
        Assert.True(GlobalVariables.PauseMenuOpen);
        Play.Lines("cell 9 7");
        Play.Click();

        // The fifth piece of the music bar on the first page.
        Play.Lines("cell 7 6");
        Play.Click();
        Assert.Equal(5, GlobalVariables.MusicLevel);

        // The flag page, and its second flag.
        string label = settings.Texts[0].text;
        Play.Lines("cell 14 0");
        Play.Click();
        Play.Lines("cell 5 1");
        Play.Click();
        Assert.Equal(GlobalVariables.validLanguages[1], GlobalVariables.GetCurrentLanguage());
        Assert.NotEqual(label, settings.Texts[0].text);

        // Back to the pause screen, and resume.
        Play.Lines("cell 0 0");
        Play.Click();
        Play.Lines("cell 5 7");
        Play.Click();
        Assert.False(GlobalVariables.PauseMenuOpen);
        AudioSource mainMusic = game.audioController.GetComponents<AudioSource>()[1];
        Assert.Equal(5 * GlobalVariables.VolumeMultiplier, mainMusic.volume, 4);

        GlobalVariables.LoadLevelStates();
        Assert.Equal(5, GlobalVariables.GetLevelState(0).MusicLevel);
        Assert.Equal(1, GlobalVariables.GetLevelState(0).Language);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AfterAPauseTheBeatGoesOnFromWhereItStopped()
    {
        // The mirror turns the line toward the receiver at (84,218) just before the pause.
        Play.ContinueWith(5, 15, 4, 0);
        Play.ClickTile(81, 218);
        Play.Lines("press PauseK", "wait 0.05", "release PauseK", "wait 3", "cell 5 7");
        Play.Click();

        // Resumed, the line has come at most one beat on, not the pause's six.
        Assert.False(GlobalVariables.PauseMenuOpen);
        Assert.Equal(0, GlobalVariables.GetPulseAt(83, 218));
    }

    [Fact]
    public void AContinuedSlotShowsItsFinishedBranchesOnTheTreeIndicator()
    {
        Play.Start();
        LevelStateHolder slot = GlobalVariables.GetLevelState(0);
        (slot.CurrentlyUsed, slot.CurrScreenX, slot.CurrScreenY, slot.CurrentGamePhase) = (true, 5, 15, 4);
        slot.TreesEnabled = new[] { true, true, false };
        Play.ChooseSlot(0);

        Transform indicator = GlobalVariables.TreeIndicator.transform;
        Assert.True(indicator.GetChild(0).gameObject.activeSelf);
        Assert.True(indicator.GetChild(1).gameObject.activeSelf);
        Assert.False(indicator.GetChild(2).gameObject.activeSelf);
    }

    [Fact]
    public void TheMapOnThePauseScreenTravelsToVisitedScreensOnly()
    {
        Play.Start();
        LevelStateHolder slot = GlobalVariables.GetLevelState(0);
        (slot.CurrentlyUsed, slot.CurrScreenX, slot.CurrScreenY, slot.CurrentGamePhase) = (true, 4, 16, 4);
        slot.VisitedScreens[(7 * GlobalVariables.numScreensX) + 8] = true;
        Play.ChooseSlot(0);
        // A hint taken here still cools down when the Tesseract breaks the hints on (8,7).
        Vector3 hint = Camera.main.WorldToScreenPoint(GlobalVariables.HintIconControl.Root.transform.position);
        Play.Lines("mouse " + hint.x + " " + hint.y);
        Play.Click();
        Play.Lines("press PauseK", "wait 0.05", "release PauseK", "wait 0.5");

        Play.Lines("map 9 7");
        Play.Click();
        Play.Lines("wait 2");
        Assert.Equal((4, 16), (GlobalVariables.currentScreenX, GlobalVariables.currentScreenY));

        // Screen (8,7) is in zone 2: its music comes in, and the game stays paused there.
        Play.Lines("map 8 7");
        Play.Click();
        Play.Lines("wait 2");
        Assert.Equal((8, 7), (GlobalVariables.currentScreenX, GlobalVariables.currentScreenY));
        Assert.True(GlobalVariables.PauseMenuOpen);
        AudioController audio = GlobalVariables.AC;
        AudioSource[] layers = audio.GetComponents<AudioSource>();
        Assert.Same(audio.PauseMusicClips[2], layers[0].clip);
        Assert.Same(audio.MainMusicClips[2], layers[1].clip);
        GlobalVariables.LoadLevelStates();
        Assert.Equal(8, GlobalVariables.GetLevelState(0).CurrScreenX);

        // Broken, the hints stay off after the cool-down.
        Play.Lines("wait 150");
        Assert.Equal(10, GlobalVariables.CurrentGamePhase);
        Assert.False(GlobalVariables.HintIconControl.CanHint);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheHintIconFiresAShotOntoTheHintedTileThenCoolsDown()
    {
        Play.ContinueWith(7, 15, 4, 0);
        HintIconController icon = GlobalVariables.HintIconControl;
        Assert.True(icon.CanHint);

        Vector3 iconOnScreen = Camera.main.WorldToScreenPoint(icon.Root.transform.position);
        Play.Lines("mouse " + iconOnScreen.x + " " + iconOnScreen.y);
        Play.Click();
        Play.Lines("wait 2");

        // The screen's first hint is the mirror at (104,217); the shot lands on it, and the second
        // hint waits for the cool-down.
        HintShotController shot = GlobalVariables.GetHintShotControllerAt(104, 217);
        Assert.Equal(new Vector3(104, -217, -4.5f), shot.transform.position);
        Assert.True(HintSystem.IsNewHint(7, 15));
        Assert.False(icon.CanHint);

        // Using the hinted piece takes the marker away.
        Play.ClickTile(104, 217);
        Play.Lines("wait 1");
        Assert.Null(GlobalVariables.GetHintShotControllerAt(104, 217));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheTesseractRisesOnItsBossScreenAndItsDefeatStartsTheOutro()
    {
        Play.ContinueWith(5, 0, 4, 0);
        TesseractController tesseract = GlobalVariables.TesseractReference;
        Assert.True(tesseract.gameObject.activeSelf);
        Assert.Equal((77f, -5f), (tesseract.transform.position.x, tesseract.transform.position.y));

        // The last node's shots, once its beam is turned onto it, kill the Tesseract.
        Play.ContinueWith(2, 1, 11, 4);
        Play.ClickTile(39, 21);
        Play.Lines("wait 40");
        Assert.True(GlobalVariables.powerNodesActive[7]);
        Assert.True(GlobalVariables.TesseractDead);
        Assert.Same(GlobalVariables.AC.OutroMusic, GlobalVariables.AC.GetComponents<AudioSource>()[1].clip);
        Assert.Empty(Engine.Exceptions);

        // After its appearance on the hub (8,10), resumed, the cursor turns the mirror again.
        Play.ContinueWith(8, 10, 4, 0);
        Play.Lines("wait 40", "press PauseK", "wait 0.1", "release PauseK", "wait 0.5");
        Play.ClickTile(115, 144);
        Assert.Equal(105, GlobalVariables.GetTileAt(115, 144));
    }

    [Fact]
    public void APowerNodeReachesSteamAndTheOverlayPausesTheGame()
    {
        SteamUserStats.AchievementsSet.Clear();
        Play.ContinueWith(11, 16, 4, 0);

        Play.Lines("overlay on", "wait 0.1");
        Assert.True(GlobalVariables.PauseMenuOpen);
        Assert.Equal("#InPauseMenu", SteamFriends.RichPresence["steam_display"]);
        Play.Lines("overlay off", "press PauseK", "wait 0.1", "release PauseK", "wait 0.1");
        Assert.False(GlobalVariables.PauseMenuOpen);

        // Turned away after one hit, the node powers down; turned back, it starts again from its
        // inner ring.
        PowerNodeController node = (PowerNodeController)PieceAt(161, 227);
        Play.ClickTile(160, 227);
        Play.Lines("wait 0.4");
        Play.ClickTile(160, 227);
        Play.Lines("wait 8");
        Assert.Equal(0f, node.innerRing.transform.localScale.x);
        Play.ClickTile(160, 227);
        for (int frame = 0; frame < 120 && node.innerRing.transform.localScale.x == 0 && node.midRing.transform.localScale.x == 0; frame++)
        {
            Engine.Frame();
        }
        Assert.True(node.innerRing.transform.localScale.x > 0);
        Assert.Equal(0f, node.midRing.transform.localScale.x);

        // The node's beam, once turned onto it, charges it; it fires and pauses after its scene.
        Play.Lines("wait 20");
        Assert.True(GlobalVariables.powerNodesActive[1]);
        Assert.Contains("NODE_2_ACTIVATED", SteamUserStats.AchievementsSet);
        Assert.True(GlobalVariables.PauseMenuOpen);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PulsesLightTheLastHJEMLetterAndTheSlotThenOffersTheMiniGame()
    {
        string save = Directory.CreateTempSubdirectory().FullName;
        Play.Start(save);
        LevelStateHolder slot = GlobalVariables.GetLevelState(0);
        (slot.CurrentlyUsed, slot.CurrScreenX, slot.CurrScreenY, slot.CurrentGamePhase) = (true, 1, 5, 4);
        slot.HJEMActivated[0] = slot.HJEMActivated[1] = slot.HJEMActivated[2] = true;
        // Three letters don't open the mini game.
        Play.Lines("cell 4 11");
        Play.Click();
        Assert.Equal(0, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        Play.ChooseSlot(0);

        // The way into the M's room, then its two mirrors turn the stream onto the letter.
        Play.ClickTile(24, 76);
        Play.Lines("wait 8");
        Play.ClickTile(28, 76);
        Play.Lines("wait 2");
        Play.ClickTile(32, 76);
        Play.ClickTile(32, 77);
        Play.Lines("wait 10");
        Assert.True(GlobalVariables.HJEMActive[3]);
        Engine.Quit();

        Play.Start(save);
        Play.Lines("cell 4 11");
        Play.Click();
        Play.Lines("wait 0.1");
        Assert.Equal(1, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        Assert.NotNull(Object.FindObjectOfType<HJEMGameController>());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void BossPhaseThreeIsWonFromThePiecesLeftOnItsScreen()
    {
        // The boss shoots its two mirrors on (3,1); the mirrors below them take the beam on, and
        // the mirror at (52,17), clicked, turns it into the mini cannon.
        Play.ContinueWith(3, 1, 10, 3);
        Play.Lines("wait 26");
        Assert.Equal((0, 0), (GlobalVariables.GetTileAt(49, 22), GlobalVariables.GetTileAt(52, 22)));
        Play.ClickTile(52, 17);
        Play.Lines("wait 25");
        Assert.Equal(4, GlobalVariables.CurrentBossPhase);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheMiniCannonFiresItsThreeShotsAtTheGooUnderItsSquares()
    {
        // Four more goo tiles under the cannon at (77,7) on (5,0); fast forward overlaps its scans.
        Play.ContinueWith(5, 0, 10, 1, 75, 5, 6, 76, 5, 6, 78, 5, 6, 79, 5, 6);
        Play.ClickTile(77, 9);
        Play.Lines("press FF", "wait 8");
        // Of the five goo tiles in the 5 x 5 round it, two are left.
        Assert.Equal(2, Enumerable.Range(0, 25).Count(k => GlobalVariables.GetTileAt(75 + (k % 5), 5 + (k / 5)) == 6));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void APulseButtonSwitchesItsDoorsOnAndOffScreen()
    {
        // The button on (10,15) also drives a closed door on (10,16), where nothing is enabled.
        Play.ContinueWith(10, 15, 4, 0, 147, 230, 302);
        for (int frame = 0; frame < 600 && GlobalVariables.GetTileAt(147, 215) != 303; frame++)
        {
            Engine.Frame();
        }
        Assert.Equal((303, 302, 303), (GlobalVariables.GetTileAt(147, 215), GlobalVariables.GetTileAt(148, 215), GlobalVariables.GetTileAt(147, 230)));
        Assert.Empty(Engine.Exceptions);
    }
}
