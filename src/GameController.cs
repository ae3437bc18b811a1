using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering.LWRP;
using UnityEngine.Rendering.PostProcessing;

/// <summary>
/// Sets the main game going and runs it: the slot menu, the world build, the beat clock, travel
/// between screens and saving.
/// </summary>
public class GameController : MonoBehaviour
{
    //================ SCENE
    public LevelBuilder levelBuilder;
    public AudioController audioController;
    public AudioControllerUI audioControllerUI;
    public SettingsController settingsController;
    public TesseractController tesseractController;
    public CursorController interactiveCursor;
    public PauseIconController pauseIcon;
    public HintIconController hintIcon;
    public TimeTravelUIController undoIcon;
    public TimeTravelUIController fastForwardIcon;
    public WishlistURLController wishlistIcon;
    public GameObject treeIndicator;
    public GameObject[] wayMarkers;
    public GameObject[] gooMasks;

    //================ LOOK
    public Material fadedMaterial;
    public Material fadeMaterial;
    public Material glyphMaterial;
    public Material wallMaterial;
    public Color32 lineColour;
    public PostProcessProfile postProcessProfile;
    public LightweightRenderPipelineAsset[] qualityAssets;

    //================ LOADING
    public AudioSource loadingSource;
    public AudioLowPassFilter loadingLowPass;

    //================ PREFABS
    public GameObject MenuRoot;
    public GameObject PauseRoot;
    public GameObject MenuSlotPiece;
    public GameObject MenuDeletePiece;
    public GameObject PausePiece;
    public GameObject PulsePiece;
    public GameObject HintShotPiece;
    public GameObject SaveIconPiece;
    // The slot's map on the pause screen: the world's picture, its mask (the slot's map texture)
    // and the map pointer.
    public GameObject WorldMapPiece;
    GameObject worldMap;

    //================ BEAT
    public float BPM = 120f;
    public int beatsPerBar = 4;
    public float screenChangeTime = 1f;
    // Distortion while fast-forwarding, as after an undo.
    public float fastForwardDistortion = 0.003f;

    //The first screen of a new game
    public int startScreenX = 3;
    public int startScreenY = 16;

    private float beatTime;
    private float barTime;
    private float timeSinceLastBeat;
    private float timeSinceLastBar;
    private int beatCount;

    //================ STATE
    private enum State
    {
        MENU,
        LOADING,
        PLAYING,
        PAUSED
    }

    private State state = State.MENU;
    private bool screenChanging;
    private bool clickHeld;
    private int menuTileValue;
    private readonly GameObject[] menuPieces = new GameObject[9];
    private readonly List<PulseController> pulsePool = new List<PulseController>();

    //================ HANDS
    private int cursorX, cursorY;
    private int lastMouseX = -1, lastMouseY = -1;
    private InteractableController hovered, pressed, carried;
    private int carryFromX, carryFromY;
    private bool undoHeld;
    private bool pauseHeld;
    private bool pauseIconShown, timeIconsShown;
    private bool fastForwarding;

    private static readonly int[] SurroundAmounts = new int[] { 8, 4, 1 };

    void Awake()
    {
        GlobalVariables.SetGameController(this);

        GlobalVariables.AC = audioController;
        GlobalVariables.fadedMaterial = fadedMaterial;
        GlobalVariables.fadeMaterial = fadeMaterial;
        GlobalVariables.glyphMaterial = glyphMaterial;
        GlobalVariables.wallMaterial = wallMaterial;
        GlobalVariables.lineColour = lineColour;
        GlobalVariables.TesseractReference = tesseractController;
        GlobalVariables.HintIconControl = hintIcon;
        GlobalVariables.TreeIndicator = treeIndicator;

        postProcessProfile.TryGetSettings(out GlobalVariables.AberrationSetting);
        postProcessProfile.TryGetSettings(out GlobalVariables.BloomSetting);
        GlobalVariables.SetQualitySettings(qualityAssets);
        // The mini game's last scene leaves its distortion behind.
        GlobalVariables.FastForwardAmount = 0f;
        // Nothing holds the player's hands as a scene starts.
        GlobalVariables.PauseMenuOpen = GlobalVariables.BlockCursor = GlobalVariables.cursorOverrideOff = GlobalVariables.BlockFastForward = false;
        // Tesseract scenes put the glitch rate back to this when they end.
        GlobalVariables.BaseGlitchFrequency = GlobalVariables.GlitchFrequency;

        // At 120 BPM a beat is 0.5 s and a 4-beat bar 2 s.
        beatTime = 60.0f / BPM;
        barTime = beatTime * beatsPerBar;
    }

    void Start()
    {
        PlatformAPIController.SetPlatform();
        PlatformAPIController.APITest();
        PlatformAPIController.SetSteamOverlayCallback();
        PlatformAPIController.SetSteamRichPresence(PlatformAPIController.RichPresence.MAIN_MENU);

        GlobalVariables.LoadLevelStates();
        // Every empty slot gets a blank state, so slot 0 is never null in a written save file.
        for (int i = 0; i < 3; i++)
        {
            if (GlobalVariables.GetLevelState(i) == null)
            {
                GlobalVariables.CreateBlankLevelState(i);
            }
        }
        settingsController.gameObject.SetActive(false);
        PauseRoot.SetActive(false);
        // The HUD stays out of sight until play starts.
        ShowHud(false);
        ShowSlotMenu();
    }

    void Update()
    {
        bool clicked = !clickHeld && IsClickHeld();
        clickHeld = IsClickHeld();

        bool pause = Input.GetButton("PauseC") || Input.GetButton("PauseK");
        bool pausePressed = pause && !pauseHeld;
        pauseHeld = pause;

        if (state == State.MENU)
        {
            UpdateSlotMenu(clicked);
        }
        else if (state == State.PAUSED)
        {
            UpdatePauseScreen(clicked);
            if (pausePressed)
            {
                UnPauseGame();
            }
        }
        else if (state == State.PLAYING)
        {
            if (pausePressed && pauseIcon.CanPause)
            {
                PauseGame();
                return;
            }
            UpdateHands(clicked);
            UpdateFastForward();
            UpdateBeat();
            ProcessFilters();
            UpdateAmbience();

            if (!screenChanging && (GlobalVariables.targetScreenX != GlobalVariables.currentScreenX || GlobalVariables.targetScreenY != GlobalVariables.currentScreenY))
            {
                StartCoroutine(ChangeScreen());
            }

            UpdateCamera();
        }
    }

    bool IsClickHeld()
    {
        return Input.GetButton("ClickM") || Input.GetButton("ClickK") || Input.GetButton("ClickC");
    }

    //================ SLOT MENU

    /// <summary>
    /// Lays out the slot menu from Levels.MenuMap: codes 1-3 are the red, green and blue slots,
    /// 4-6 delete them and 7-9 open their mini game. A delete tile shows only for a slot in use,
    /// a mini game tile only for a slot holding all four HJEM letters.
    /// </summary>
    void ShowSlotMenu()
    {
        state = State.MENU;
        MenuRoot.SetActive(true);
        for (int y = 0; y < GlobalVariables.screenHeightInTiles; y++)
        {
            for (int x = 0; x < GlobalVariables.screenWidthInTiles; x++)
            {
                int tile = GlobalVariables.GetMenuTileAt(x, y);
                if (tile < 1 || tile > 9)
                {
                    continue;
                }
                int slot = (tile - 1) % 3;
                GameObject piece = Instantiate(tile > 3 && tile < 7 ? MenuDeletePiece : MenuSlotPiece, MenuRoot.transform);
                piece.transform.localPosition = new Vector3(x - 7, 7 - y, 0);
                foreach (MeshRenderer mr in piece.GetComponentsInChildren<MeshRenderer>())
                {
                    mr.material = GlobalVariables.GetColourMaterial(false, slot == 0, slot == 1, slot == 2);
                }
                menuPieces[tile - 1] = piece;
                piece.SetActive(IsMenuTileOffered(tile));
            }
        }

        Camera.main.transform.position = MenuRoot.transform.position + new Vector3(0, 0, -10);
        audioControllerUI.StartMusic();
        // The wishlist link shows with the slot menu.
        wishlistIcon.StartFadeIn(1f);
    }

    bool IsMenuTileOffered(int tile)
    {
        int slot = (tile - 1) % 3;
        if (tile > 6)
        {
            return GlobalVariables.isHJEMActive(slot);
        }
        if (tile > 3)
        {
            return GlobalVariables.GetLevelState(slot).CurrentlyUsed;
        }
        return tile > 0;
    }

    void UpdateSlotMenu(bool clicked)
    {
        int tile = 0;
        if (GetPageTile(MenuRoot.transform, out int x, out int y))
        {
            tile = GlobalVariables.GetMenuTileAt(x, y);
        }
        if (tile < 1 || tile > 9 || !IsMenuTileOffered(tile))
        {
            tile = 0;
        }

        if (tile != menuTileValue && tile != 0)
        {
            if (tile > 3 && tile < 7)
            {
                audioControllerUI.PlayMouseOverDelete();
            }
            else
            {
                audioControllerUI.PlayMouseOverTick();
            }
        }
        menuTileValue = tile;

        if (!clicked || tile == 0)
        {
            return;
        }
        if (tile < 4)
        {
            ChooseSlot(tile - 1);
        }
        else if (tile < 7)
        {
            DeleteSlot(tile - 4);
        }
        else
        {
            PlayMiniGame(tile - 7);
        }
    }

    /// <summary>
    /// The tile of a 15 x 15 page under the mouse: cell (x, y) sits at (x - 7, 7 - y) from the
    /// page's root, as the settings pages are laid out.
    /// </summary>
    bool GetPageTile(Transform root, out int x, out int y)
    {
        Vector3 local = Camera.main.ScreenToWorldPoint(Input.mousePosition) - root.position;
        x = Mathf.RoundToInt(local.x) + 7;
        y = 7 - Mathf.RoundToInt(local.y);
        return x >= 0 && x < GlobalVariables.screenWidthInTiles && y >= 0 && y < GlobalVariables.screenHeightInTiles;
    }

    void DeleteSlot(int slot)
    {
        audioControllerUI.PlayDeleteNoise();
        GlobalVariables.CreateBlankLevelState(slot);
        GlobalVariables.SaveLevelStates();
        for (int tile = slot + 4; tile <= 9; tile += 3)
        {
            if (menuPieces[tile - 1] != null)
            {
                menuPieces[tile - 1].SetActive(false);
            }
        }
    }

    /// <summary>
    /// The HJEM mini game of a slot: its first scene; it comes back to this scene when finished or
    /// quit.
    /// </summary>
    void PlayMiniGame(int slot)
    {
        GlobalVariables.STATE_NUMBER = slot;
        audioControllerUI.PlayFadeOut();
        SceneManager.LoadScene(1);
    }

    /// <summary>
    /// Restores the globals the build reads from the slot and builds its world; a new slot starts
    /// at the start screen.
    /// </summary>
    void ChooseSlot(int slot)
    {
        state = State.LOADING;
        GlobalVariables.STATE_NUMBER = slot;
        LevelStateHolder lsh = GlobalVariables.GetLevelState(slot);

        GlobalVariables.MusicLevel = lsh.MusicLevel;
        GlobalVariables.SoundLevel = lsh.SoundLevel;
        GlobalVariables.GlitchEnabled = lsh.GlitchEnabled;
        GlobalVariables.CameraShakeEnabled = lsh.CameraShakeEnabled;
        GlobalVariables.BloomLevel = lsh.BloomLevel;
        GlobalVariables.GooFlashDisabled = lsh.GooFlashDisabled;
        GlobalVariables.VHSDisabled = lsh.VHSDisabled;
        GlobalVariables.AberationLevel = lsh.AberationLevel;
        GlobalVariables.DragClickDisabled = lsh.DragClickDisabled;
        GlobalVariables.currLanguage = lsh.Language;
        GlobalVariables.BarsTaken = lsh.BarsTaken;
        GlobalVariables.CurrentSample = lsh.CurrentSample;
        GlobalVariables.CurrentBossPhase = lsh.CurrentBossPhase;
        GlobalVariables.CurrentGamePhase = lsh.CurrentGamePhase;
        GlobalVariables.TesseractDead = lsh.TesseractDead;
        GlobalVariables.WhitePercent = lsh.whitePercent;
        GlobalVariables.powerNodesActive = lsh.NodesActivated;
        GlobalVariables.HJEMActive = lsh.HJEMActivated;
        GlobalVariables.TreesEnabled = lsh.TreesEnabled;
        for (int i = 0; i < lsh.TreesEnabled.Length; i++)
        {
            GlobalVariables.SetTreeIndicator(i, lsh.TreesEnabled[i]);
        }
        GlobalVariables.UpdateWhiteBatteryColour();
        audioController.SetSoundLevel(lsh.SoundLevel, false);
        settingsController.SetBloomTo(lsh.BloomLevel);
        settingsController.SetAberationTo(lsh.AberationLevel);
        settingsController.UpdateText();
        SetSurroundType(lsh.SurroundLevel);
        GlobalVariables.SurroundLevel = lsh.SurroundLevel;
        timeSinceLastBeat = lsh.TimeSinceLastBeat;
        timeSinceLastBar = lsh.TimeSinceLastBar;
        HintSystem.LoadHints();
        GlobalVariables.ClearUndoList();

        if (lsh.CurrentlyUsed)
        {
            GlobalVariables.targetScreenX = lsh.CurrScreenX;
            GlobalVariables.targetScreenY = lsh.CurrScreenY;
        }
        else
        {
            UnityAnalytics.SendGameStarted(slot);
            GlobalVariables.targetScreenX = startScreenX;
            GlobalVariables.targetScreenY = startScreenY;
        }

        MenuRoot.SetActive(false);
        wishlistIcon.StartFadeOut(0f);
        audioController.PlayLoadingBar();
        audioControllerUI.PauseMusic(true);
        audioControllerUI.PlayFadeOut();
        levelBuilder.BuildLevel(lsh.LevelState, GlobalVariables.GetCurrentFilterState(), LevelBuilt, audioController, loadingSource, loadingLowPass);
    }

    /// <summary>
    /// Called back by LevelBuilder: the chosen screen is enabled and faded in, the camera placed
    /// and the music started from the slot's sample.
    /// </summary>
    void LevelBuilt()
    {
        GlobalVariables.currentScreenX = GlobalVariables.targetScreenX;
        GlobalVariables.currentScreenY = GlobalVariables.targetScreenY;
        GlobalVariables.DisableAllInteractables();
        EnterScreen(GlobalVariables.currentScreenX, GlobalVariables.currentScreenY);
        GlobalVariables.BaseCameraPositon = GetScreenCentre(GlobalVariables.currentScreenX, GlobalVariables.currentScreenY);

        audioController.LoadHappened();
        audioController.SetMusicTo(GlobalVariables.CurrentSample, true);
        if (!IsIntroComplete())
        {
            // The intro plays its own music on the pause layer, and the player watches the logo
            // form until the boom.
            audioController.introMusicOn = true;
            audioController.SetIntroMusic();
            GlobalVariables.BlockCursor = true;
            PlatformAPIController.SetSteamRichPresence(PlatformAPIController.RichPresence.INTRO_ANIM);
        }
        else
        {
            ShowLettersAtOnce();
            PlatformAPIController.UpdateZone(GlobalVariables.GetCurrentZone());
        }
        audioController.StartMusic();
        audioController.PlayFadeIn();
        for (int node = 0; node < wayMarkers.Length; node++)
        {
            wayMarkers[node].SetActive(!GlobalVariables.powerNodesActive[node]);
        }
        state = State.PLAYING;
        if (GlobalVariables.CheckTesseract != null)
        {
            GlobalVariables.CheckTesseract();
        }
        ShowHud(true);
        FadeInIcons();
        hintIcon.CheckForHintUpdates();
        hintIcon.CheckHintStatus(true);
    }

    /// <summary>
    /// Past the intro the logo's letters stand at once instead of forming.
    /// </summary>
    void ShowLettersAtOnce()
    {
        foreach (LetterController letter in FindObjectsOfType<LetterController>())
        {
            letter.StopAllCoroutines();
            Vector3 position = letter.transform.position;
            letter.SetupLetterBasic(GlobalVariables.GetTileAt(Mathf.RoundToInt(position.x), -Mathf.RoundToInt(position.y)) - 181);
        }
    }

    void ShowHud(bool show)
    {
        GlobalVariables.DisableUIToggle = !show;
        if (GlobalVariables.DisableUI != null)
        {
            GlobalVariables.DisableUI(!show);
        }
    }

    /// <summary>
    /// Each icon fades in, with its button prompt, once its job first becomes possible: pause and
    /// hints after the intro, undo and fast-forward from game phase 4.
    /// </summary>
    void FadeInIcons()
    {
        if (GlobalVariables.CurrentGamePhase >= 1 && !pauseIconShown)
        {
            pauseIconShown = true;
            pauseIcon.SetButtonText("PauseK");
            pauseIcon.StartFadeIn(0.5f, true);
            hintIcon.SetButtonText("ClickM");
            hintIcon.StartFadeIn(1f, true);
        }
        if (GlobalVariables.CurrentGamePhase >= 4 && !timeIconsShown)
        {
            timeIconsShown = true;
            undoIcon.SetButtonText("Undo");
            undoIcon.StartFadeIn(0.5f, true);
            fastForwardIcon.SetButtonText("FF");
            fastForwardIcon.StartFadeIn(1f, true);
        }
    }

    //================ SCREENS

    /// <summary>
    /// Enables a screen and its surround, fades its pieces in, marks it visited and makes it the
    /// slot's screen.
    /// </summary>
    void EnterScreen(int screenX, int screenY, int fromX = 0, int fromY = 0)
    {
        EnableScreen(screenX, screenY, true, fromX, fromY);
        GlobalVariables.FadeInAllPiecesAtScreen(screenX, screenY);

        int x1 = screenX * GlobalVariables.tileWidthForScreenCalc;
        int y1 = screenY * GlobalVariables.tileHeightforScreenCalc;
        GlobalVariables.SetScreenBounds(new GlobalVariables.RectIntSolas(x1, y1, x1 + GlobalVariables.tileWidthForScreenCalc, y1 + GlobalVariables.tileHeightforScreenCalc));
        // Pieces can't be put down on the border tiles the screen shares with its neighbours.
        GlobalVariables.SetBounds(new GlobalVariables.RectIntSolas(x1 + 1, y1 + 1, x1 + GlobalVariables.tileWidthForScreenCalc - 1, y1 + GlobalVariables.tileHeightforScreenCalc - 1));
        GlobalVariables.SetCurrentScreen(screenX, screenY);
        // After SetCurrentScreen, so a new game's slot is there to unmask the screen on its map.
        GlobalVariables.SetVisitedAt(screenX, screenY);
        GlobalVariables.ChangeZoneColour(screenX, screenY);
    }

    /// <summary>
    /// Disables the screen and its surround, all but the tiles the next screen's area covers too.
    /// </summary>
    void LeaveScreen(int screenX, int screenY, int toX, int toY)
    {
        EnableScreen(screenX, screenY, false, toX, toY);
    }

    /// <summary>
    /// Toward a neighbouring screen, the tiles both screens' areas cover are left as they are, so
    /// the pieces there carry on; toward any other screen, or none, the whole area is set.
    /// </summary>
    void EnableScreen(int screenX, int screenY, bool enabled, int towardX = 0, int towardY = 0)
    {
        bool neighbour = (towardX * towardX) + (towardY * towardY) == 1;
        int xSurround = GlobalVariables.EnableXSurroundAmount, ySurround = GlobalVariables.EnableYSurroundAmount;
        GlobalVariables.EnableInteractablesAtScreen(screenX, screenY, enabled, false, xSurround, ySurround,
            neighbour ? -towardX * (1 + (2 * xSurround)) : 0, neighbour ? -towardY * (1 + (2 * ySurround)) : 0);
    }

    Vector3 GetScreenCentre(int screenX, int screenY)
    {
        return new Vector3((screenX * GlobalVariables.tileWidthForScreenCalc) + 7, -((screenY * GlobalVariables.tileHeightforScreenCalc) + 7), -10);
    }

    /// <summary>
    /// Moves the camera one screen toward the target; the music changes through the gate when the
    /// zone does, and the slot is saved on arrival. Via the map, from the pause screen, the map's
    /// shot flies to the screen while its zone's pause music fades in, and the game stays paused.
    /// </summary>
    IEnumerator ChangeScreen(bool viaMap = false)
    {
        screenChanging = true;
        int oldX = GlobalVariables.currentScreenX, oldY = GlobalVariables.currentScreenY;
        int newX = GlobalVariables.targetScreenX, newY = GlobalVariables.targetScreenY;
        GlobalVariables.Zone oldZone = GlobalVariables.GetZoneAt(oldX, oldY);
        GlobalVariables.Zone newZone = GlobalVariables.GetZoneAt(newX, newY);
        bool zoneChange = oldZone != newZone;
        DeactivateFastForward(false);

        if (viaMap)
        {
            audioController.PlayWorldMapFire();
            audioController.SetUpForZoneChangeViaMap(newZone);
        }
        else
        {
            // Via the map the player stays on the pause screen, and is shown there.
            audioController.PlayCameraNoise();
            PlatformAPIController.UpdateZone(newZone);
            if (zoneChange)
            {
                audioController.SetUpForZoneChangeViaGate(newZone);
            }
        }
        LeaveScreen(oldX, oldY, newX - oldX, newY - oldY);
        EnterScreen(newX, newY, oldX - newX, oldY - newY);

        Vector3 from = GlobalVariables.BaseCameraPositon;
        Vector3 to = GetScreenCentre(newX, newY);
        float timeTaken = 0f;
        while (timeTaken < screenChangeTime)
        {
            timeTaken += Time.deltaTime;
            float percent = Mathf.Min(1f, timeTaken / screenChangeTime);
            GlobalVariables.BaseCameraPositon = Vector3.Lerp(from, to, Easing.easeInOutCubic(percent));
            if (viaMap)
            {
                // The main layer carries the new zone's pause music in over the old.
                audioController.CrossFadeMusicVolumes(percent);
                PointMapAt(Vector3.Lerp(MapPosition(oldX, oldY), MapPosition(newX, newY), Easing.easeInOutCubic(percent)));
            }
            else if (zoneChange)
            {
                // The pause layer carries the new zone's music until the gate is finalised.
                audioController.CrossFadeMusicVolumes(1f - percent);
            }
            yield return null;
        }
        GlobalVariables.BaseCameraPositon = to;

        GlobalVariables.currentScreenX = newX;
        GlobalVariables.currentScreenY = newY;
        if (viaMap)
        {
            audioController.PlayWorldMapHit();
            audioController.FinaliseZoneChangeViaMap(newZone);
            // Still paused, the pause layer, now the new zone's, is the one heard; resumed during
            // the flight, the main layer.
            audioController.CrossFadeMusicVolumes(GlobalVariables.PauseMenuOpen ? 0f : 1f);
        }
        else if (zoneChange)
        {
            audioController.FinaliseZoneChangeViaGate(newZone);
        }

        // Play proper begins once the intro zone is left.
        if (GlobalVariables.CurrentGamePhase < 4 && newZone != GlobalVariables.Zone.INTRO)
        {
            GlobalVariables.CurrentGamePhase = 4;
            FadeInIcons();
        }
        if (GlobalVariables.CheckTesseract != null)
        {
            GlobalVariables.CheckTesseract();
        }
        hintIcon.CheckHintStatus(true);
        SaveGame(true);
        Instantiate(SaveIconPiece, pauseIcon.transform.parent).GetComponent<SaveIconController>().StartFade(0f, 0.5f);
        screenChanging = false;
    }

    /// <summary>
    /// Now and then the factory noises sound and, with glitches on, the screen glitches; Tesseract
    /// scenes turn the rates up or the noises off.
    /// </summary>
    void UpdateAmbience()
    {
        if (Random.value < GlobalVariables.FactoryNoiseFrequency)
        {
            audioController.PlayFactoryNoise();
        }
        if (GlobalVariables.GlitchEnabled && Random.value < GlobalVariables.GlitchFrequency)
        {
            GlobalVariables.DistortTime = Time.realtimeSinceStartup;
            GlobalVariables.DistortAmount = GlobalVariables.GlitchSeverity;
            audioController.PlayGlitchNoise();
        }
        GlobalVariables.DistortAmount = Mathf.Max(0f, GlobalVariables.DistortAmount - (Time.deltaTime * GlobalVariables.GlitchSeverity * 4f));
    }

    void UpdateCamera()
    {
        Vector3 shake = GlobalVariables.CameraShakeEnabled ? GlobalVariables.CameraModifier : Vector3.zero;
        Camera.main.transform.position = GlobalVariables.BaseCameraPositon + shake;
    }

    //================ BEAT

    /// <summary>
    /// Counts beats and bars from the main music's position, so the beat stays with the music.
    /// </summary>
    void UpdateBeat()
    {
        if (!GlobalVariables.PauseMenuOpen)
        {
            audioController.StartMusic(false);
        }

        float interval = audioController.GetTimeIntervalSinceLastCheck();
        timeSinceLastBeat += interval;
        timeSinceLastBar += interval;

        while (timeSinceLastBar >= barTime)
        {
            timeSinceLastBar -= barTime;
            GlobalVariables.BarsTaken++;
        }

        while (timeSinceLastBeat >= beatTime)
        {
            timeSinceLastBeat -= beatTime;
            Beat();
        }
        AnimatePulses();
    }

    void Beat()
    {
        beatCount++;
        GlobalVariables.FilterNoisePlayed = GlobalVariables.MirrorFlipNoisePlayed = GlobalVariables.DoorOnNoisePlayed = GlobalVariables.DoorOffNoisePlayed = false;

        if (!GlobalVariables.PauseMenuOpen)
        {
            MovePulses();
            ShowPulses();
        }

        if (GlobalVariables.ActivatePulse != null)
        {
            GlobalVariables.ActivatePulse();
        }
        if (beatCount % 2 == 0 && GlobalVariables.ActivateHalfSpeedPulse != null)
        {
            GlobalVariables.ActivateHalfSpeedPulse();
        }
    }

    //================ PULSES

    /// <summary>
    /// One beat of the pulses on and around the current screen: each pulse moves a tile into the
    /// next buffer, emitters fire, receivers age, and the buffers flip.
    /// </summary>
    void MovePulses()
    {
        foreach (GlobalVariables.Location tile in GetPulseLocations())
        {
            byte pulse = GlobalVariables.GetPulseAt(tile.x, tile.y);
            byte colour = (byte)(pulse & Pulse.COLOUR_PLUS_VOID);
            // A pulse that came into a prism last beat has its prism value in this beat's state.
            if (GlobalVariables.GetPrevPrismValue(tile.x, tile.y) != -1)
            {
                SplitPulse(tile.x, tile.y, (byte)(pulse & Pulse.DIRECTION_ONLY), colour);
            }
            else
            {
                foreach (byte direction in Directions)
                {
                    if ((pulse & direction) != 0)
                    {
                        SendPulse(tile.x, tile.y, direction, colour);
                    }
                }
            }
        }

        foreach (EmitterReceiver er in GlobalVariables.emitters.Values)
        {
            // Receivers pass the pulse on while they are full.
            bool canFire = er.Type == EmitterReceiver.EmitterType.EMIT_ONLY || er.CurrentPower == er.MaxPower;
            // An emitter whose tile was cleared (burnt or shot away) is gone; the letter's one
            // stays.
            int tile = GlobalVariables.GetTileAt(er.X, er.Y);
            bool present = (tile > 10 && tile < 90) || tile == 184;
            if (canFire && present && GlobalVariables.IsOnScreen(er.X, er.Y) && (er.PulseType & Pulse.COLOUR_PLUS_VOID) != 0)
            {
                SendPulse(er.X, er.Y, er.GetDirection(), (byte)(er.PulseType & Pulse.COLOUR_PLUS_VOID));
            }
            er.BeatPast();
        }

        GlobalVariables.FlipPulseState();
    }

    private static readonly byte[] Directions = new byte[] { Pulse.UP, Pulse.RIGHT, Pulse.DOWN, Pulse.LEFT };

    GlobalVariables.RectIntSolas GetPulseArea()
    {
        GlobalVariables.RectIntSolas screen = GlobalVariables.ScreenBounds;
        int xSurround = GlobalVariables.EnableXSurroundAmount, ySurround = GlobalVariables.EnableYSurroundAmount;
        return new GlobalVariables.RectIntSolas(Mathf.Max(0, screen.x1 - xSurround), Mathf.Max(0, screen.y1 - ySurround),
            Mathf.Min(GlobalVariables.tileWidth - 1, screen.x2 + xSurround), Mathf.Min(GlobalVariables.tileHeight - 1, screen.y2 + ySurround));
    }

    /// <summary>
    /// A pulse enters the next tile in its direction: a filter beam there filters its colour, and
    /// it passes, turns, splits, jumps or stops by the rules CalculateFilterInteraction gives
    /// beams, and hits the piece it meets.
    /// </summary>
    void SendPulse(int fromX, int fromY, byte direction, byte colour)
    {
        int x = fromX, y = fromY;
        if (direction == Pulse.UP) { y--; }
        else if (direction == Pulse.RIGHT) { x++; }
        else if (direction == Pulse.DOWN) { y++; }
        else if (direction == Pulse.LEFT) { x--; }

        if (!GlobalVariables.IsOnScreen(x, y))
        {
            return;
        }
        int tile = GlobalVariables.GetTileAt(x, y);
        if (tile < 0)
        {
            return;
        }
        // A colour filter's beam lets through only its own colours; a pulse with none left goes
        // out.
        GlobalVariables.Filter filter = GlobalVariables.GetFilterAt(x, y);
        if (filter != null && filter.colour != Pulse.NOTHING)
        {
            colour &= filter.colour;
            if (colour == Pulse.NOTHING)
            {
                return;
            }
        }
        byte pulse = (byte)(direction | colour);
        InteractableController ic = GlobalVariables.GetInteractableControllerAt(x, y);

        if (tile < 3)
        {
            PlacePulse(x, y, pulse);
        }
        else if ((tile > 100 && tile < 110) || (tile > 120 && tile < 130))
        {
            // Even mirrors turn up and down clockwise, odd ones anticlockwise; a beat mirror flips
            // when hit, after the pulse has turned.
            bool vertical = direction == Pulse.UP || direction == Pulse.DOWN;
            bool clockwise = (tile % 2 == 0) == vertical;
            PlacePulse(x, y, clockwise ? Pulse.RotatePulse90Clockwise(pulse) : Pulse.RotatePulse90AntiClockwise(pulse));
            HitPiece(ic, pulse);
        }
        else if (tile > 110 && tile < 120)
        {
            // The pulse splits on the next beat, even if the prism is moved meanwhile.
            PlacePulse(x, y, pulse);
            GlobalVariables.SetPrevPrismValue(x, y, tile, false);
            HitPiece(ic, pulse);
        }
        else if (tile > 200 && tile < 240)
        {
            GlobalVariables.Location output = GlobalVariables.GetTeleportOutput(x, y, tile);
            HitPiece(ic, 0);
            PlacePulse(output.x, output.y, pulse);
        }
        else if (tile > 300)
        {
            // Closed doors stop the pulse; buttons and open doors let it through.
            HitPiece(ic, pulse);
            if ((tile - 1) % 10 % 3 != 1)
            {
                PlacePulse(x, y, pulse);
            }
        }
        else if (tile > 10 && tile < 90)
        {
            ReceivePulse(x, y, colour);
        }
        else
        {
            HitPiece(ic, pulse);
        }
    }

    void PlacePulse(int x, int y, byte pulse)
    {
        GlobalVariables.SetPulseAt(x, y, (byte)(GlobalVariables.GetPulseAt(x, y, false) | pulse), false);
    }

    void HitPiece(InteractableController ic, byte pulse)
    {
        if (ic != null)
        {
            ic.PulseHit(pulse);
        }
    }

    /// <summary>
    /// A receiver takes a pulse of its own colour; an any-colour receiver with no colour takes the
    /// colour it gets.
    /// </summary>
    void ReceivePulse(int x, int y, byte colour)
    {
        EmitterReceiver er = GlobalVariables.GetEmitter(x, y);
        if (er.Type == EmitterReceiver.EmitterType.EMIT_ONLY)
        {
            return;
        }
        byte wanted = (byte)(er.PulseType & Pulse.COLOUR_PLUS_VOID);
        if (er.AnyPulse && wanted == Pulse.NOTHING)
        {
            er.ValidPulseReceived(colour);
        }
        else if (wanted == colour)
        {
            er.ValidPulseReceived();
        }
    }

    /// <summary>
    /// Splits a pulse leaving a prism as CalculateFilterInteraction splits a beam: white goes left,
    /// on and right of its direction, other colours left and right, one colour component each
    /// (red first), the last one repeating when there are fewer components than ways.
    /// </summary>
    void SplitPulse(int x, int y, byte direction, byte colour)
    {
        foreach (byte inDirection in Directions)
        {
            if ((direction & inDirection) == 0)
            {
                continue;
            }
            List<byte> ways = new List<byte> { Pulse.RotatePulse90AntiClockwise(inDirection) };
            if (colour == Pulse.WHITE)
            {
                ways.Add(inDirection);
            }
            ways.Add(Pulse.RotatePulse90Clockwise(inDirection));

            byte remaining = colour, part = Pulse.NOTHING;
            foreach (byte way in ways)
            {
                foreach (byte component in new byte[] { Pulse.RED, Pulse.GREEN, Pulse.BLUE })
                {
                    if ((remaining & component) != 0)
                    {
                        part = component;
                        remaining &= (byte)~component;
                        break;
                    }
                }
                if (part != Pulse.NOTHING)
                {
                    SendPulse(x, y, way, part);
                }
            }
        }
    }

    /// <summary>
    /// Each pulse on and around the screen shows through a pooled PulseController gliding to its
    /// next tile over the beat.
    /// </summary>
    void ShowPulses()
    {
        int used = 0;
        foreach (GlobalVariables.Location tile in GetPulseLocations())
        {
            if (used == pulsePool.Count)
            {
                pulsePool.Add(Instantiate(PulsePiece).GetComponent<PulseController>());
            }
            pulsePool[used++].SetupPulse(tile.x, tile.y, GlobalVariables.GetPulseAt(tile.x, tile.y));
        }
        for (int i = used; i < pulsePool.Count; i++)
        {
            if (pulsePool[i].IsActive)
            {
                pulsePool[i].SetIsActive(false);
            }
        }
    }

    void AnimatePulses()
    {
        float percent = timeSinceLastBeat / beatTime;
        foreach (PulseController pc in pulsePool)
        {
            if (pc.IsActive)
            {
                pc.AnimateLocation(percent);
            }
        }
    }

    /// <summary>
    /// The tiles on and around the screen that hold a pulse.
    /// </summary>
    List<GlobalVariables.Location> GetPulseLocations()
    {
        List<GlobalVariables.Location> locations = new List<GlobalVariables.Location>();
        GlobalVariables.RectIntSolas area = GetPulseArea();
        for (int y = area.y1; y <= area.y2; y++)
        {
            for (int x = area.x1; x <= area.x2; x++)
            {
                if (GlobalVariables.GetPulseAt(x, y) != Pulse.NOTHING)
                {
                    locations.Add(new GlobalVariables.Location(x, y));
                }
            }
        }
        return locations;
    }

    //================ FILTERS

    /// <summary>
    /// Works one round of the beam worklist on and around the screen, so a beam grows a tile a
    /// frame: stopped beams (no colour) are torn down, the others routed on and shown. What the
    /// round adds waits for the next one, as does what lies off the screen.
    /// </summary>
    void ProcessFilters()
    {
        List<GlobalVariables.Filter> working = GlobalVariables.filterProcessList;
        if (working.Count == 0)
        {
            return;
        }
        List<GlobalVariables.Filter> newList = new List<GlobalVariables.Filter>();
        GlobalVariables.SetRemainingFilterValue(newList);
        foreach (GlobalVariables.Filter filter in working)
        {
            if (!GlobalVariables.IsOnScreen(filter.xLoc, filter.yLoc))
            {
                newList.Add(filter);
            }
            // A beam already taken off its tile has been dealt with.
            else if (GlobalVariables.GetFilterAt(filter.xLoc, filter.yLoc) != filter)
            {
                continue;
            }
            else if (filter.colour == Pulse.NOTHING)
            {
                GlobalVariables.RemoveFilterFrom(filter, newList);
            }
            else
            {
                GlobalVariables.CalculateFilterInteraction(filter, newList);
                ShowFilter(filter);
            }
        }
    }

    void ShowFilter(GlobalVariables.Filter filter)
    {
        FilterBeamController old = GlobalVariables.GetFilterControllerAt(filter.xLoc, filter.yLoc);
        if (old != null)
        {
            old.RemoveFilterPiece();
        }
        GameObject piece = Instantiate(levelBuilder.FilterPiece, levelBuilder.ParentObject.transform);
        piece.GetComponent<FilterBeamController>().SetUpFilterPiece(filter, audioController);
    }

    //================ HANDS

    /// <summary>
    /// The cursor follows the mouse, or steps between the screen's clickable pieces on the keys
    /// and pad, and clicks, drags and undoes unless something holds it.
    /// </summary>
    void UpdateHands(bool clicked)
    {
        bool held = IsClickHeld();
        if (GlobalVariables.BlockCursor || GlobalVariables.cursorOverrideOff || GlobalVariables.PauseMenuOpen || screenChanging)
        {
            if (carried != null && !held)
            {
                ResetPiece();
            }
            return;
        }

        UpdateCursor();

        if (clicked && carried == null && IsMouseOver(hintIcon.Root))
        {
            UseHint();
            return;
        }
        if (GlobalVariables.DragClickDisabled)
        {
            ClickTwice(clicked);
        }
        else
        {
            ClickAndDrag(clicked, held);
        }

        bool undo = Input.GetButton("Undo");
        if (undo && !undoHeld && carried == null && GlobalVariables.PerformUndoAction())
        {
            undoIcon.ButtonClicked();
        }
        undoHeld = undo;
    }

    void UpdateCursor()
    {
        // The mouse takes the cursor whenever the tile under it changes, as it moves or the camera
        // does; otherwise the keys keep their choice.
        Vector3 mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        int mouseX = Mathf.RoundToInt(mouse.x), mouseY = -Mathf.RoundToInt(mouse.y);
        if (mouseX != lastMouseX || mouseY != lastMouseY)
        {
            lastMouseX = cursorX = mouseX;
            lastMouseY = cursorY = mouseY;
        }

        // Keys and pad step to the next or previous clickable piece, once per delay while held.
        float step = Input.GetAxis("Horizontal");
        if (Input.GetButton("HorizontalK"))
        {
            step = Input.GetAxis("HorizontalK");
        }
        if (step != 0 && Time.time >= GlobalVariables.nextTileInput)
        {
            InteractableController next = step > 0 ? GlobalVariables.GetNextInteractableFromList(cursorX, cursorY) : GlobalVariables.GetPrevInteractableFromList(cursorX, cursorY);
            if (next != null)
            {
                cursorX = next.TileX;
                cursorY = next.TileY;
            }
            GlobalVariables.nextTileInput = Time.time + GlobalVariables.nextTileDelay;
        }
        else if (step == 0)
        {
            GlobalVariables.nextTileInput = 0;
        }

        hovered = GetInteractableOnScreen(cursorX, cursorY);
        if (hovered != null || carried != null)
        {
            interactiveCursor.AnimateToSelectPosition();
            interactiveCursor.transform.position = Easing.CorrectedLerp(interactiveCursor.transform.position, new Vector3(cursorX, -cursorY, -6), GlobalVariables.CursorLockSpeed, Time.deltaTime);
        }
        else
        {
            interactiveCursor.AnimateFromSelectPosition();
            interactiveCursor.transform.position = Easing.CorrectedLerp(interactiveCursor.transform.position, new Vector3(mouse.x, mouse.y, -6), GlobalVariables.CursorLerpSpeed, Time.deltaTime);
        }
        if (carried != null)
        {
            carried.VisibleLocation = new Vector3(cursorX, -cursorY, carried.BaseLocation.z);
        }
    }

    bool IsMouseOver(GameObject icon)
    {
        Vector3 mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Vector3 position = icon.transform.position;
        return Mathf.Abs(mouse.x - position.x) <= 0.5f && Mathf.Abs(mouse.y - position.y) <= 0.5f;
    }

    /// <summary>
    /// The hint icon, when it can hint, gives the screen's next hint: a shot flies from the icon to
    /// the hinted tile and marks it.
    /// </summary>
    void UseHint()
    {
        if (!hintIcon.CanHint)
        {
            return;
        }
        GlobalVariables.Location hint = hintIcon.GiveHint();
        hintIcon.ButtonClicked();
        if (hint.x >= 0 && GlobalVariables.GetHintShotControllerAt(hint.x, hint.y) == null)
        {
            Instantiate(HintShotPiece, hintIcon.Root.transform.position, Quaternion.identity).GetComponent<HintShotController>().FireHint(hint);
        }
    }

    /// <summary>
    /// A piece the player can click or move, enabled on the current screen.
    /// </summary>
    InteractableController GetInteractableOnScreen(int x, int y)
    {
        InteractableController ic = GlobalVariables.GetInteractableControllerAt(x, y);
        if (ic != null && (ic.Click || ic.Drag) && GlobalVariables.IsPlacable(x, y) && GlobalVariables.ActiveInteractables.Contains(ic))
        {
            return ic;
        }
        return null;
    }

    /// <summary>
    /// Click a piece to turn it; hold on a movable piece and move off its tile to carry it, and
    /// let go to put it down.
    /// </summary>
    void ClickAndDrag(bool clicked, bool held)
    {
        if (clicked)
        {
            pressed = hovered;
        }
        if (held && carried == null && pressed != null && pressed.Drag && (cursorX != pressed.TileX || cursorY != pressed.TileY))
        {
            PickUp(pressed);
        }
        if (!held && pressed != null)
        {
            if (carried != null)
            {
                PutDown(cursorX, cursorY);
            }
            else if (pressed == hovered && pressed.Click)
            {
                ClickPiece(pressed);
            }
            pressed = null;
        }
    }

    /// <summary>
    /// The click-twice way: a click picks a movable piece up and the next puts it down; a click on
    /// the tile it came from turns it instead.
    /// </summary>
    void ClickTwice(bool clicked)
    {
        if (!clicked)
        {
            return;
        }
        if (carried != null)
        {
            InteractableController piece = carried;
            if (cursorX == carryFromX && cursorY == carryFromY)
            {
                ResetPiece();
                if (piece.Click)
                {
                    ClickPiece(piece);
                }
            }
            else
            {
                PutDown(cursorX, cursorY);
            }
        }
        else if (hovered != null && hovered.Drag)
        {
            PickUp(hovered);
        }
        else if (hovered != null && hovered.Click)
        {
            ClickPiece(hovered);
        }
    }

    /// <summary>
    /// Turns a piece; a new tile value is written, the beams rechecked and the click can be undone.
    /// </summary>
    void ClickPiece(InteractableController ic)
    {
        GlobalVariables.DestroyHintAt(ic.TileX, ic.TileY);
        int before = GlobalVariables.GetTileAt(ic.TileX, ic.TileY);
        int after = ic.ClickPiece();
        if (after >= 0 && after != before)
        {
            GlobalVariables.SetTileAt(ic.TileX, ic.TileY, after);
            GlobalVariables.RotateInteractableController(ic.TileX, ic.TileY);
            GlobalVariables.AddActionToUndoList(GlobalVariables.PlayerAction.ACTION_TYPE.CLICK, ic.TileX, ic.TileY);
        }
    }

    void PickUp(InteractableController ic)
    {
        carried = ic;
        carryFromX = ic.TileX;
        carryFromY = ic.TileY;
        GlobalVariables.DestroyHintAt(carryFromX, carryFromY);
        ic.FadePiece(true);
        audioController.PlayPickupPiece();
    }

    /// <summary>
    /// Puts the carried piece on an empty tile inside the screen, moving its tile value and its
    /// place in the dictionary (which records the undo); elsewhere it goes back with the bad-drop
    /// sound.
    /// </summary>
    void PutDown(int x, int y)
    {
        InteractableController ic = carried;
        int value = GlobalVariables.GetTileAt(carryFromX, carryFromY);
        // The piece leaves its own tile first, so a prism isn't its own neighbour.
        GlobalVariables.SetTileAt(carryFromX, carryFromY, 0);
        bool placable = GlobalVariables.IsPlacable(x, y) && GlobalVariables.IsInBounds(x, y) && GlobalVariables.GetTileAt(x, y) == 0
            && GlobalVariables.GetInteractableControllerAt(x, y) == null && GlobalVariables.ValidPrismPosition(value, x, y);
        if (!placable)
        {
            GlobalVariables.SetTileAt(carryFromX, carryFromY, value);
            if (x != carryFromX || y != carryFromY)
            {
                audioController.PlayBadDropPiece();
            }
            ResetPiece();
            return;
        }

        GlobalVariables.SetTileAt(x, y, value);
        ic.TileX = x;
        ic.TileY = y;
        ic.BaseLocation = new Vector3(x, -y, ic.BaseLocation.z);
        ic.VisibleLocation = ic.BaseLocation;
        GlobalVariables.MoveInteractableController(carryFromX, carryFromY, x, y);
        GlobalVariables.CheckForFilterUpdate(carryFromX, carryFromY, false);
        GlobalVariables.CheckForFilterUpdate(x, y, false);
        audioController.PlayPutdownPiece();
        ic.FadePiece(false);
        carried = null;
    }

    /// <summary>
    /// Drops a carried piece back where it came from.
    /// </summary>
    public void ResetPiece()
    {
        if (carried != null)
        {
            carried.VisibleLocation = carried.BaseLocation;
            carried.FadePiece(false);
            carried = null;
        }
        pressed = null;
    }

    /// <summary>
    /// Holding FF runs the music and so the beat three times as fast, unless it is blocked; the
    /// icon follows whether it can be used.
    /// </summary>
    void UpdateFastForward()
    {
        bool wanted = Input.GetButton("FF") && !GlobalVariables.BlockFastForward && !screenChanging && !GlobalVariables.PauseMenuOpen;
        if (wanted && !fastForwarding)
        {
            fastForwarding = true;
            audioController.SetFastForward(true, audioController.introMusicOn);
            GlobalVariables.FastForwardAmount = fastForwardDistortion;
            GlobalVariables.FadeFastForwardAmount = false;
            fastForwardIcon.ButtonClicked();
        }
        else if (!wanted && fastForwarding)
        {
            DeactivateFastForward(false);
        }

        if (GlobalVariables.BlockFastForward == fastForwardIcon.CanTimeTravel)
        {
            if (GlobalVariables.BlockFastForward)
            {
                fastForwardIcon.DeactivateButton();
            }
            else
            {
                fastForwardIcon.ActivateButton();
            }
        }

        // An undo's distortion dies away.
        if (GlobalVariables.FadeFastForwardAmount)
        {
            GlobalVariables.FastForwardAmount = Mathf.Max(0f, GlobalVariables.FastForwardAmount - (Time.deltaTime * fastForwardDistortion));
            GlobalVariables.FadeFastForwardAmount = GlobalVariables.FastForwardAmount > 0f;
        }
    }

    //================ PAUSE AND SETTINGS

    /// <summary>
    /// Puts a page where the camera looks.
    /// </summary>
    void ShowPage(GameObject page)
    {
        page.SetActive(true);
        page.transform.position = new Vector3(GlobalVariables.BaseCameraPositon.x, GlobalVariables.BaseCameraPositon.y, -5);
    }

    void HidePauseScreen()
    {
        foreach (Transform piece in PauseRoot.transform)
        {
            Destroy(piece.gameObject);
        }
        PauseRoot.SetActive(false);
    }

    /// <summary>
    /// The cursor works whichever page is showing: the pause screen (1 resume, 2 settings), the
    /// two settings pages or the flag page.
    /// </summary>
    void UpdatePauseScreen(bool clicked)
    {
        if (!clicked)
        {
            return;
        }
        if (PauseRoot.activeSelf)
        {
            // The screen under the cursor, if it is over the map.
            if (MapScreenAt(worldMap.transform.InverseTransformPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition)), out int screenX, out int screenY))
            {
                // Only screens already visited can be travelled to.
                if (!screenChanging && GlobalVariables.GetVisitedAt(screenX, screenY) && (screenX != GlobalVariables.currentScreenX || screenY != GlobalVariables.currentScreenY))
                {
                    GlobalVariables.targetScreenX = screenX;
                    GlobalVariables.targetScreenY = screenY;
                    StartCoroutine(ChangeScreen(true));
                }
            }
            else if (GetPageTile(PauseRoot.transform, out int x, out int y))
            {
                int tile = GlobalVariables.GetPauseTileAt(x, y);
                if (tile == 1)
                {
                    UnPauseGame();
                }
                else if (tile == 2)
                {
                    OpenSettings();
                }
            }
        }
        else if (GetPageTile(settingsController.transform, out int x, out int y))
        {
            if (settingsController.FlagScreen.activeSelf)
            {
                int flag = settingsController.GetFlagTileVal(x, y);
                if (flag >= 512)
                {
                    settingsController.SetLanguageTo(flag - 512);
                }
            }
            else if (settingsController.SettingsMenu2.activeSelf)
            {
                Settings2TileClicked(GlobalVariables.GetSettings2TileAt(x, y));
            }
            else
            {
                SettingsTileClicked(GlobalVariables.GetSettingsTileAt(x, y), x);
            }
        }
    }

    void OpenSettings()
    {
        HidePauseScreen();
        UnityAnalytics.SendUIScreenVisited("Settings");
        ShowPage(settingsController.gameObject);
        settingsController.ResetSettingsScreens();
        ShowSettings();
    }

    /// <summary>
    /// Lights every setting as it stands.
    /// </summary>
    void ShowSettings()
    {
        settingsController.UpdateText();
        settingsController.SetFlagIcon();
        settingsController.SetQualityTo(GlobalVariables.QualitySetting);
        settingsController.SetMusicTo(GlobalVariables.MusicLevel);
        settingsController.SetSoundTo(GlobalVariables.SoundLevel);
        settingsController.SetBloomTo(GlobalVariables.BloomLevel);
        settingsController.SetAberationTo(GlobalVariables.AberationLevel);
        settingsController.SetSurroundTo(GlobalVariables.SurroundLevel);
        settingsController.SetAllColours();
        settingsController.SetBinaryOptions();
    }

    /// <summary>
    /// The first settings page (Levels.SettingsMap): back, glitch, shake, the flag, quality, music
    /// and sound volume, the colour sliders and the way to the second page.
    /// </summary>
    void SettingsTileClicked(int tile, int x)
    {
        if (tile == 2)
        {
            settingsController.gameObject.SetActive(false);
            ShowPauseScreen();
            return;
        }
        if (tile == 6 || tile == 8)
        {
            GlobalVariables.GlitchEnabled = tile == 8;
        }
        else if (tile == 111 || tile == 112)
        {
            GlobalVariables.CameraShakeEnabled = tile == 112;
        }
        else if (tile == 10)
        {
            UnityAnalytics.SendUIScreenVisited("Languages");
            settingsController.ShowFlagScreen();
        }
        else if (tile >= 15 && tile <= 18)
        {
            GlobalVariables.QualitySetting = tile - 15;
            GlobalVariables.SetQualityNumber(GlobalVariables.QualitySetting);
            QualitySettings.SetQualityLevel(GlobalVariables.QualitySetting);
            settingsController.SetQualityTo(GlobalVariables.QualitySetting);
        }
        else if (tile == 22 || tile == 24 || (tile > 40 && tile < 50))
        {
            int level = tile == 22 ? 0 : tile == 24 ? 9 : tile - 40;
            audioController.SetMusicLevel(level, true);
            settingsController.SetMusicTo(level);
        }
        else if (tile == 32 || tile == 34 || (tile > 50 && tile < 60))
        {
            int level = tile == 32 ? 0 : tile == 34 ? 9 : tile - 50;
            audioController.SetSoundLevel(level);
            settingsController.SetSoundTo(level);
        }
        else if (tile > 60 && tile <= 90)
        {
            settingsController.SetColourTo(tile, x);
        }
        else if (tile == 113)
        {
            UnityAnalytics.SendUIScreenVisited("Settings 2");
            settingsController.ShowSettings2Screen();
        }
        settingsController.SetBinaryOptions();
    }

    /// <summary>
    /// The second settings page (Levels.SettingsMap2): bloom, aberration, goo flash, VHS, click or
    /// drag input and surround; its first item in scan order is the highest level.
    /// </summary>
    void Settings2TileClicked(int tile)
    {
        if (tile == 2 || tile == 113)
        {
            settingsController.ShowSettings2Screen(false);
            return;
        }
        if (tile >= 11 && tile <= 13)
        {
            GlobalVariables.BloomLevel = 13 - tile;
            settingsController.SetBloomTo(GlobalVariables.BloomLevel);
        }
        else if (tile >= 35 && tile <= 37)
        {
            GlobalVariables.AberationLevel = 37 - tile;
            settingsController.SetAberationTo(GlobalVariables.AberationLevel);
        }
        else if (tile == 21 || tile == 23)
        {
            GlobalVariables.GooFlashDisabled = tile == 21;
        }
        else if (tile == 25 || tile == 27)
        {
            GlobalVariables.VHSDisabled = tile == 25;
        }
        else if (tile == 26 || tile == 28)
        {
            GlobalVariables.DragClickDisabled = tile == 26;
        }
        else if (tile == 33 || tile == 38 || tile == 31)
        {
            settingsController.SetSurroundTo(tile == 33 ? 0 : tile == 38 ? 1 : 2);
        }
        settingsController.SetBinaryOptions();
    }

    //================ SAVING

    void SaveGame(bool saveInThread)
    {
        GlobalVariables.UpdateLevelState(GlobalVariables.STATE_NUMBER, GetPulseLocations(), timeSinceLastBeat, timeSinceLastBar, audioController.GetCurrentSample());
        GlobalVariables.SaveLevelStates(saveInThread);
    }

    public void OnApplicationQuit()
    {
        if (state == State.PLAYING || state == State.PAUSED)
        {
            UnityAnalytics.SendScreenQuit(GlobalVariables.currentScreenX, GlobalVariables.currentScreenY);
            SaveGame(false);
        }
    }

    //================ CALLED BY THE PIECES

    public bool isScreenChanging()
    {
        return screenChanging;
    }

    /// <summary>
    /// Ends fast-forward; the switch-off click plays unless a cut-scene asks for quiet.
    /// </summary>
    public void DeactivateFastForward(bool playNoise = true)
    {
        if (!fastForwarding)
        {
            return;
        }
        fastForwarding = false;
        audioController.SetFastForward(false, audioController.introMusicOn);
        GlobalVariables.FastForwardAmount = 0f;
        if (playNoise)
        {
            audioController.PlayLightSwitchNoise(true);
        }
    }

    /// <summary>
    /// Opens (or closes) the pause screen from a cut-scene once it has ended.
    /// </summary>
    public void ExternalPauseCall(bool pause, bool fromCutScene, int node = -1)
    {
        if (pause)
        {
            PauseGame();
            // After the first cut-scene the game is in play proper.
            if (fromCutScene && GlobalVariables.CurrentGamePhase < 4)
            {
                GlobalVariables.CurrentGamePhase = 4;
                FadeInIcons();
            }
        }
        else
        {
            UnPauseGame();
        }
    }

    /// <summary>
    /// A node's way marker goes once the node starts firing.
    /// </summary>
    public void HideWayMarker(int node)
    {
        wayMarkers[node].SetActive(false);
    }

    /// <summary>
    /// The intro is game phase 0; the boom ends it.
    /// </summary>
    public bool IsIntroComplete()
    {
        return GlobalVariables.CurrentGamePhase > 0;
    }

    /// <summary>
    /// The goo masks slide away while a Tesseract scene plays and back when it ends.
    /// </summary>
    public void MoveGooMasks(bool show)
    {
        for (int i = 0; i < gooMasks.Length; i++)
        {
            gooMasks[i].SetActive(show);
            audioController.PlayMaskSlide(i);
        }
    }

    /// <summary>
    /// Opens the pause screen: pulses and pieces stop, the sounds pause and the music goes over to
    /// its pause layer.
    /// </summary>
    public void PauseGame()
    {
        if (state != State.PLAYING)
        {
            return;
        }
        state = State.PAUSED;
        GlobalVariables.PauseMenuOpen = true;
        ResetPiece();
        DeactivateFastForward(false);
        audioController.PauseAllAudio(true);
        audioController.PauseMusic(false);
        audioController.CrossFadeMusicVolumes(0f);
        if (audioController.introMusicOn)
        {
            audioController.PauseIntroMusic();
        }
        pauseIcon.ButtonClicked();
        interactiveCursor.AnimateToMapPosition();
        PlatformAPIController.SetSteamRichPresence(PlatformAPIController.RichPresence.PAUSE_MENU);
        ShowPauseScreen();
    }

    /// <summary>
    /// The pause screen as Levels.PauseMap lays it out.
    /// </summary>
    void ShowPauseScreen()
    {
        UnityAnalytics.SendUIScreenVisited("Pause");
        ShowPage(PauseRoot);
        for (int y = 0; y < GlobalVariables.screenHeightInTiles; y++)
        {
            for (int x = 0; x < GlobalVariables.screenWidthInTiles; x++)
            {
                if (GlobalVariables.GetPauseTileAt(x, y) != 0)
                {
                    Instantiate(PausePiece, PauseRoot.transform).transform.localPosition = new Vector3(x - 7, 7 - y, 0);
                }
            }
        }
        worldMap = Instantiate(WorldMapPiece, PauseRoot.transform);
        worldMap.transform.Find("Mask").GetComponent<MeshRenderer>().material.mainTexture = GlobalVariables.GetCurrentLevelState().MapTexture;
        PointMapAt(MapPosition(GlobalVariables.currentScreenX, GlobalVariables.currentScreenY));
    }

    /// <summary>
    /// The centre of a screen on the map, in the map's own units (-0.5 to 0.5, y up); the map has
    /// a pixel a tile.
    /// </summary>
    public Vector3 MapPosition(int screenX, int screenY)
    {
        float x = ((screenX * GlobalVariables.tileWidthForScreenCalc) + 7.5f) / GlobalVariables.tileWidth;
        float y = ((screenY * GlobalVariables.tileHeightforScreenCalc) + 7.5f) / GlobalVariables.tileHeight;
        return new Vector3(x - 0.5f, 0.5f - y, 0);
    }

    void PointMapAt(Vector3 position)
    {
        if (worldMap != null)
        {
            worldMap.GetComponentsInChildren<MapPointerController>()[0].transform.localPosition = position;
        }
    }

    /// <summary>
    /// The screen at a point in the map's own units, as MapPosition places them; false off the map.
    /// </summary>
    public bool MapScreenAt(Vector3 onMap, out int screenX, out int screenY)
    {
        screenX = Mathf.FloorToInt((onMap.x + 0.5f) * GlobalVariables.tileWidth) / GlobalVariables.tileWidthForScreenCalc;
        screenY = Mathf.FloorToInt((0.5f - onMap.y) * GlobalVariables.tileHeight) / GlobalVariables.tileHeightforScreenCalc;
        return Mathf.Abs(onMap.x) < 0.5f && Mathf.Abs(onMap.y) < 0.5f;
    }

    /// <summary>
    /// Back to the game; the settings chosen go into every slot and the save file.
    /// </summary>
    public void UnPauseGame()
    {
        if (state != State.PAUSED)
        {
            return;
        }
        HidePauseScreen();
        settingsController.gameObject.SetActive(false);
        state = State.PLAYING;
        GlobalVariables.PauseMenuOpen = false;
        // The main music plays on under the pause; the beat goes on from where the pause stopped it.
        audioController.GetTimeIntervalSinceLastCheck();
        ShowNodeStates();
        audioController.PauseAllAudio(false);
        if (audioController.introMusicOn)
        {
            audioController.RestartIntroMusic();
        }
        else
        {
            audioController.CrossFadeMusicVolumes(1f);
        }
        interactiveCursor.AnimateFromMapPosition();
        PlatformAPIController.UpdateZone(GlobalVariables.GetCurrentZone());

        GlobalVariables.SetAudioLevelsInSaveStates();
        GlobalVariables.SaveLevelStates();
    }

    /// <summary>
    /// Node doors and node status pieces read their node when enabled, so those on the screen are
    /// enabled again to show a node that fired in the cut-scene before this pause.
    /// </summary>
    void ShowNodeStates()
    {
        GlobalVariables.RectIntSolas bounds = GlobalVariables.ScreenBounds;
        for (int y = bounds.y1; y <= bounds.y2; y++)
        {
            for (int x = bounds.x1; x <= bounds.x2; x++)
            {
                InteractableController ic = GlobalVariables.GetInteractableControllerAt(x, y);
                if (ic is NodeDoorController || ic is NodeStatusController)
                {
                    ic.gameObject.SetActive(false);
                    ic.gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// The end of the intro: the logo breaks with a boom, the zone's music takes over from the
    /// intro's, the screen glitches, the camera shakes and play begins.
    /// </summary>
    public void PlayBoom()
    {
        GlobalVariables.CurrentGamePhase = 1;
        GlobalVariables.BlockCursor = false;
        PlatformAPIController.ActivateError();
        PlatformAPIController.UpdateZone(GlobalVariables.GetCurrentZone());
        audioController.introMusicOn = false;
        audioController.PlayLogoClunk2();
        audioController.CrossFadeMusicVolumes(1f);
        GlobalVariables.DistortTime = Time.realtimeSinceStartup;
        GlobalVariables.DistortAmount = GlobalVariables.GlitchSeverity * 10f;
        StartCoroutine(ShakeCamera(1f, 0.5f));
        FadeInIcons();
        SaveGame(true);
    }

    IEnumerator ShakeCamera(float totalTime, float shake)
    {
        float timeTaken = 0f;
        while (timeTaken < totalTime)
        {
            timeTaken += Time.deltaTime;
            float multiplier = 1f - Easing.easeInCubic(timeTaken / totalTime);
            GlobalVariables.CameraModifier = new Vector3(Random.Range(-shake, shake) * multiplier, Random.Range(-shake, shake) * multiplier, 0);
            yield return null;
        }
        GlobalVariables.CameraModifier = Vector3.zero;
    }

    /// <summary>
    /// Surround level 0 enables the most of the neighbouring screens around the current one, 2 the
    /// least.
    /// </summary>
    public void SetSurroundType(int level)
    {
        bool inPlay = state == State.PLAYING && !screenChanging;
        if (inPlay)
        {
            EnableScreen(GlobalVariables.currentScreenX, GlobalVariables.currentScreenY, false);
        }
        GlobalVariables.EnableXSurroundAmount = SurroundAmounts[level];
        if (inPlay)
        {
            EnableScreen(GlobalVariables.currentScreenX, GlobalVariables.currentScreenY, true);
        }
    }

    /// <summary>
    /// The Tesseract is beaten: the outro music plays, the game is reported complete and the slot
    /// saved; the Tesseract's fake cursor takes over.
    /// </summary>
    public void TriggerGameOutro()
    {
        GlobalVariables.TesseractDead = true;
        audioController.StartOutroMusic();
        UnityAnalytics.SendGameCompleted(GlobalVariables.STATE_NUMBER, GlobalVariables.BarsTaken);
        tesseractController.EnableFakeCursor(true);
        SaveGame(true);
    }

    private void OnDestroy()
    {
        GlobalVariables.UnsetGameController();
    }
}
