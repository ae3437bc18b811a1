/*
 * Turns a flat array of integer tile codes into scene objects and registers each piece with
 * GlobalVariables. The work runs as a coroutine that builds one grid row per frame, widening a
 * loading bar and raising the volume, pitch and low-pass cutoff of the supplied audio as it goes.
 * Each code is matched by value or range to a prefab, which is instantiated at (x, -y), parented
 * under ParentObject, set up, and stored against its grid cell. Some codes call helper methods
 * that read digits of the code to set colour, direction or reflection. Once every row exists,
 * invalid tiles are filled in, power nodes search for glitches, saved state is reapplied, and the
 * bar and audio fade while the caller's callback waits for the bar fade to finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds a level in the background of the scene. Row 0 of the grid is placed at world y 0, and
/// each later row one unit lower, so grid y and world y have opposite signs.
/// </summary>
public class LevelBuilder : MonoBehaviour
{
    //Instantiating the level pieces
    public GameObject InvalidFloorObject; public GameObject SquigglePiece; public GameObject SolidWallPiece; public GameObject CornerWallPiece; 
    /// <summary>
    /// Prefabs instantiated for each tile code. Each is expected to carry the controller component
    /// that its branch fetches with GetComponent.
    /// </summary>
    public GameObject BlockerPiece; public GameObject PowerNode; public GameObject GlitchPiece; public GameObject FakeWallPiece; 
    public GameObject EmitterPiece; public GameObject MirrorPiece; public GameObject PrismPiece; public GameObject FilterEmitterPiece; public GameObject TeleportPiece;
    public GameObject PulseDoorPiece; public GameObject PulseButtonPiece; public GameObject ParentObject; public GameObject NodeStatusPiece; public GameObject NodeDoorPiece; public GameObject PowerIndicatorPiece;
    public GameObject URLPiece; public GameObject LetterObject; public GameObject HJEMObject; public GameObject TesseractTriggerPiece; public GameObject MiniCannonPiece;
    /// <summary>
    /// LogoObject is indexed by tile code minus 191, so codes 191 to 193 need at least three
    /// entries.
    /// </summary>
    public GameObject BossTriggerPiece; public GameObject GlyphLockPiece; public GameObject[] LogoObject; public GameObject HeaderObject; public GameObject ClickPiece;
    public GameObject DragPiece; public GameObject FilterPiece;

    /// <summary>
    /// WholeBar is hidden once the fade ends. Only Bar's x scale changes while rows are built.
    /// </summary>
    public GameObject WholeBar; public GameObject Bar;
    /// <summary>
    /// Renderers whose material colour FadeBarOut drives towards black.
    /// </summary>
    public MeshRenderer[] BarPiecesToFade;

    /// <summary>
    /// Filled as power nodes are built, then walked once the whole grid exists.
    /// </summary>
    private List<PowerNodeController> powerNodeControllers = new List<PowerNodeController>();// Keeping track of the powerNodes built in, so we can check it there's nothing weird happening
    /// <summary>
    /// Per-letter timings for letter codes 181 to 183, handed out in the order those tiles are met
    /// in the row-by-row scan.
    /// </summary>
    private float[] letterTimes = new float[] { 2.5f, 3.2f, 2.75f, 3.5f };
    /// <summary>
    /// Callback that runs only after the loading bar has finished fading, not when building ends.
    /// </summary>
    public delegate void CallOnReturn();

    public AudioClip loadingBarFadeClip;
    /// <summary>
    /// Its second AudioSource component is played when building finishes, so the object needs at
    /// least two.
    /// </summary>
    public GameObject loadingBarSource;

    // Start is called before the first frame update
    private int onLetter = 0;
    void Start()
    {

    }

    /// <summary>
    /// Builds the initial levelstateholder from the start, can play in the background while the timeline is fading out and the black square is appearing
    /// </summary>
    /// <param name="level"></param>
    /// <param name="callOnReturn"></param>
    public void BuildLevel(int[] level, GlobalVariables.Filter[] liveFilters, CallOnReturn callOnReturn, AudioController ac, AudioSource source, AudioLowPassFilter lowPassFilter)
    {
        // Returns at once. The pieces appear over several frames, and callOnReturn fires after the
        // build and a one-second bar fade.
        StartCoroutine(BuildLevelASync(level, liveFilters, callOnReturn, ac, source, lowPassFilter));
    }
    
    /// <summary>
    /// Each outer-loop pass builds one row and then yields, so a level of worldHeight rows takes at
    /// least worldHeight frames before the final setup runs.
    /// </summary>
    private IEnumerator BuildLevelASync(int[] level, GlobalVariables.Filter[] liveFilters, CallOnReturn callOnReturn, AudioController ac, AudioSource source, AudioLowPassFilter lowPassFilter)
    {
        // The bar's inspector scale is the full width. It is collapsed to zero here and regrown
        // row by row.
        float MaxBarWidth = Bar.transform.localScale.x;
        float BarHeight = Bar.transform.localScale.y;
        Bar.transform.localScale = new Vector3(0, BarHeight,1);

        // Level state is created before any piece is registered into it.
        GlobalVariables.CreateNewInitialLevelState(level, liveFilters);

        int worldHeight = GlobalVariables.tileHeight;
        // Per-row audio steps. With worldHeight 60, the cutoff rises 30 per row and 1800 in total,
        // and the pitch rises about 0.0042 per row and 0.25 in total. Volume rises in 5% steps of
        // the target level.
        float volIncrement = 0.05f * GlobalVariables.SoundLevel * GlobalVariables.VolumeMultiplier;
        float pitchIncrement = 0.25f / worldHeight;
        float cutOffIncrement = 1800f / worldHeight;
        //We need to go through and create all of the level peices
        for (int y = 0; y < worldHeight; y++)
        {
            lowPassFilter.cutoffFrequency += cutOffIncrement;
            // The volume stops rising once it has reached the target, so a short level may never
            // reach it and a tall one holds there.
            if (source.volume < GlobalVariables.SoundLevel * GlobalVariables.VolumeMultiplier)
                source.volume += volIncrement;
            source.pitch += pitchIncrement;
            // The cell index is row-major: with tileWidth 20, cell (3, 2) is entry 43 of both
            // level and liveFilters.
            for (int x = 0; x < GlobalVariables.tileWidth; x++)
            {
                //Filters are a special case - we pass them by reference
                if (liveFilters != null && liveFilters[y*GlobalVariables.tileWidth+x] != null)
                {
                    // A live filter is built inactive and does not stop the level tile in the same
                    // cell from being built below.
                    GameObject FilterObject = Instantiate(FilterPiece, new Vector3(x, -y, 0), Quaternion.identity);
                    FilterObject.transform.SetParent(ParentObject.transform);
                    FilterBeamController FBC = FilterObject.GetComponent<FilterBeamController>();
                    FBC.SetUpFilterPiece(liveFilters[y * GlobalVariables.tileWidth + x], null, true);
                    FBC.gameObject.SetActive(false);
                }

                int currentTile = level[y * GlobalVariables.tileWidth + x];
                // Codes that match no branch create nothing. This includes 90, 100, 110, 120, 130,
                // 140–160, 170, 180 and 190.
                if (currentTile != 0)//Only drawing a tile if it's nonzero
                {
                    //Invalid Tile
                    if (currentTile == 1)
                    {
                        // Invalid tiles get no GameObject. The world y (-y) is passed, and
                        // DrawInvalidTile converts it back to a grid row.
                        DrawInvalidTile(x, -y);
                    }
                    //Squiggle Piece
                    else if (currentTile == 2)
                    {
                        // Most branches follow the same four steps: instantiate at (x, -y), parent
                        // under ParentObject, call SetupPiece with grid (x, y) and the raw code,
                        // then register the controller for that cell.
                        GameObject SquigglicWiggleciePiece = Instantiate(SquigglePiece, new Vector3(x, -y, 0), Quaternion.identity);
                        SquigglicWiggleciePiece.transform.SetParent(ParentObject.transform);
                        SquiggleController SC = SquigglicWiggleciePiece.GetComponent<SquiggleController>();
                        SC.SetupPiece(x, y, false, false, currentTile, InteractableController.PieceTypes.SQUIGGLE);
                        GlobalVariables.AddInteractableControllerAt(x, y, SC);
                    }
                    //Wall piece
                    else if (currentTile == 3)
                    {
                        GameObject WallyIAmNowMrsThing = Instantiate(SolidWallPiece, new Vector3(x, -y, 0), Quaternion.identity);
                        WallyIAmNowMrsThing.transform.SetParent(ParentObject.transform);
                        WallController WC = WallyIAmNowMrsThing.GetComponent<WallController>();
                        WC.SetupPiece(x, y, false, false, currentTile, InteractableController.PieceTypes.WALL);
                        GlobalVariables.AddInteractableControllerAt(x, y, WC);
                    }
                    //Corner piece
                    else if (currentTile == 4)
                    {
                        GameObject CornerWallyIAmNowMrConnor = Instantiate(CornerWallPiece, new Vector3(x, -y, 0), Quaternion.identity);
                        CornerWallyIAmNowMrConnor.transform.SetParent(ParentObject.transform);
                        CornerPieceController CPC = CornerWallyIAmNowMrConnor.GetComponent<CornerPieceController>();
                        CPC.SetupPiece(x, y, false, false, currentTile, InteractableController.PieceTypes.CORNER);
                        GlobalVariables.AddInteractableControllerAt(x, y, CPC);
                    }
                    //Blocker Piece
                    else if (currentTile == 5)
                    {
                        // Blockers sit one unit nearer the camera at z -1. They are the only
                        // simple piece that passes true as SetupPiece's third argument.
                        GameObject BlockingPiece = Instantiate(BlockerPiece, new Vector3(x, -y, -1), Quaternion.identity);
                        BlockingPiece.transform.SetParent(ParentObject.transform);
                        BlockerController BC = BlockingPiece.GetComponent<BlockerController>();
                        BC.SetupPiece(x, y, true, false, currentTile, InteractableController.PieceTypes.BLOCKER);
                        GlobalVariables.AddInteractableControllerAt(x, y, BC);
                    }
                    //Glitch Piece
                    else if (currentTile == 6 || currentTile == 8)
                    {
                        // Codes 6 and 8 share one prefab. The raw code is still passed through so
                        // setup can tell them apart.
                        GameObject GlitchingPiece = Instantiate(GlitchPiece, new Vector3(x, -y, 0), Quaternion.identity);
                        GlitchingPiece.transform.SetParent(ParentObject.transform);
                        InteractableController IC = GlitchingPiece.GetComponent<InteractableController>();
                        IC.SetupPiece(x, y, false, false, currentTile, InteractableController.PieceTypes.GLITCH);
                        GlobalVariables.AddInteractableControllerAt(x, y, IC);
                    }
                    //Node Piece
                    else if (currentTile == 7)
                    {
                        // Power nodes are also kept in powerNodeControllers, so they can be
                        // searched after the grid is complete.
                        GameObject PoweryNodePiece = Instantiate(PowerNode, new Vector3(x, -y, 0), Quaternion.identity);
                        PoweryNodePiece.transform.SetParent(ParentObject.transform);
                        PowerNodeController PNC = PoweryNodePiece.GetComponent<PowerNodeController>();
                        PNC.SetupPiece(x, y, false, false, currentTile, InteractableController.PieceTypes.POWER_NODE);
                        GlobalVariables.AddInteractableControllerAt(x, y, PNC);
                        //Adding in to the powerNode list we have for search purposes
                        powerNodeControllers.Add(PNC);
                    }
                    //Fake Wall
                    else if (currentTile == 9)
                    {
                        GameObject fakeWall = Instantiate(FakeWallPiece, new Vector3(x, -y, 0), Quaternion.identity);
                        fakeWall.transform.SetParent(ParentObject.transform);
                        FakeWallController fakeWallController = fakeWall.GetComponent<FakeWallController>();
                        fakeWallController.SetupPiece(x, y, false, false, currentTile, InteractableController.PieceTypes.FAKE_WALL);
                        GlobalVariables.AddInteractableControllerAt(x, y, fakeWallController);
                    }
                    //Miniature Cannon
                    else if (currentTile == 10)
                    {
                        GameObject MC = Instantiate(MiniCannonPiece, new Vector3(x, -y, 0), Quaternion.identity);
                        MC.transform.SetParent(ParentObject.transform);
                        MiniCannonController MCC = MC.GetComponent<MiniCannonController>();
                        MCC.SetupPiece(x, y, false, false, currentTile, InteractableController.PieceTypes.MINI_CANNON);
                        GlobalVariables.AddInteractableControllerAt(x, y, MCC);
                    }
                    //Emitter
                    else if(currentTile > 10 && currentTile < 90)
                    {
                        // Codes 11 to 89 are emitters. Those ending 5–9 (and 0) also receive, and
                        // codes 85–89 accept any pulse.
                        CreateEmitterOrReceiver(x, y, currentTile);
                    }
                    //Filter Emitter
                    else if(currentTile > 90 && currentTile < 100)
                    {
                        // Codes 91 to 99 are filter emitters.
                        CreateFilter(x, y, currentTile);
                    }
                    //Mirror
                    else if(currentTile > 100 && currentTile < 110)
                    {
                        // Codes 101 to 109 are plain mirrors and 121 to 129 beat mirrors. Both
                        // share CreateMirror, which reads only the last digit for reflection.
                        CreateMirror(x, y, currentTile, false);//Normal mirror
                    }
                    //Prism
                    else if(currentTile > 110 && currentTile < 120)
                    {
                        CreatePrism(x, y, currentTile);
                    }
                    //Beat Mirror
                    else if (currentTile > 120 && currentTile < 130)
                    {
                        CreateMirror(x, y, currentTile, true);//Beat mirror
                    }
                    //Boss glitch trigger
                    else if (currentTile > 130 && currentTile < 140)
                    {
                        // Codes 131 to 139 store their location in slots 0 to 8 of
                        // BossGlitchLocations; for example, 133 goes in slot 2.
                        GlobalVariables.BossGlitchLocations[currentTile - 131] = new GlobalVariables.Location(x,y);
                        GameObject BGT = Instantiate(BossTriggerPiece, new Vector3(x, -y, 0), Quaternion.identity);
                        BGT.transform.SetParent(ParentObject.transform);
                        BossGlitchLocationController BGLC = BGT.GetComponent<BossGlitchLocationController>();
                        BGLC.SetupPiece(x, y, false, false, currentTile, InteractableController.PieceTypes.TESSERACT_TRIGGER);
                        GlobalVariables.AddInteractableControllerAt(x, y, BGLC);
                    }
                    //Node status piece
                    else if (currentTile > 160 && currentTile < 170)
                    {
                        // Codes 161 to 169 are linked to node 0 to 8 by (code - 1) % 10.
                        CreateNodeStatus(x, y, currentTile);
                    }
                    //Node door piece
                    else if (currentTile > 170 && currentTile < 179)
                    {
                        // Codes 171 to 178 are linked to nodes 0 to 7. Code 179 is the URL piece
                        // instead.
                        CreateNodeDoor(x, y, currentTile);
                    }
                    //URL piece
                    else if (currentTile == 179)
                    {
                        GameObject URL = Instantiate(URLPiece, new Vector3(x, -y, 0), Quaternion.identity);
                        URL.transform.SetParent(ParentObject.transform);
                        URLController URLC = URL.GetComponent<URLController>();
                        URLC.SetupPiece(x, y, false, false, currentTile, InteractableController.PieceTypes.URL);
                        GlobalVariables.AddInteractableControllerAt(x, y, URLC);
                    }
                    //Letter piece
                    else if (currentTile > 180 && currentTile < 185)
                    {
                        // Codes 181 to 184 are letters, and 184 also adds a hidden red emitter and
                        // starts the timed noises.
                        CreateLetter(x, y, currentTile);
                    }
                    //HJEM Piece
                    else if (currentTile > 184 && currentTile < 189)
                    {
                        CreateHJEM(x, y, currentTile);
                    }
                    //Tesserat trigger
                    else if (currentTile == 189)
                    {
                        GameObject tessy = Instantiate(TesseractTriggerPiece, new Vector3(x, -y, 0), Quaternion.identity);
                        tessy.transform.SetParent(ParentObject.transform);
                        TesseractTriggerController TTC = tessy.GetComponent<TesseractTriggerController>();
                        TTC.SetupPiece(x, y, false, false, currentTile, InteractableController.PieceTypes.TESSERACT_TRIGGER);
                        GlobalVariables.AddInteractableControllerAt(x, y, TTC);
                    }
                    //Logo Piece
                    else if (currentTile > 190 && currentTile < 194)
                    {
                        // Codes 191 to 193 choose a logo prefab by index. Logos and the 199 header
                        // get no SetupPiece call, only registration.
                        CreateLogo(x, y, currentTile);
                    }
                    //From Header object
                    else if (currentTile == 199)
                    {
                        GameObject header = Instantiate(HeaderObject, new Vector3(x, -y, 0), Quaternion.identity);
                        header.transform.SetParent(ParentObject.transform);
                        LogoController LC = header.GetComponent<LogoController>();
                        GlobalVariables.AddInteractableControllerAt(x, y, LC);
                    }
                    //Glyph lock
                    else if(currentTile == 200)
                    {
                        GameObject glyph = Instantiate(GlyphLockPiece, new Vector3(x, -y, 0), Quaternion.identity);
                        glyph.transform.SetParent(ParentObject.transform);
                        GlyphLockController GLC = glyph.GetComponent<GlyphLockController>();
                        GLC.SetupPiece(x, y, false, false, currentTile, InteractableController.PieceTypes.GLYPH_LOCK);
                        GlobalVariables.AddInteractableControllerAt(x, y, GLC);
                    }
                    //Adding in the different types of tiles for colour change
                    else if(currentTile == 194 || currentTile == 195)
                    {
                        GameObject clickTile = Instantiate(ClickPiece, new Vector3(x, -y, 0), Quaternion.identity);
                        clickTile.transform.SetParent(ParentObject.transform);
                        ClickController CC = clickTile.GetComponent<ClickController>();
                        CC.SetupPiece(x, y, false, false, currentTile, InteractableController.PieceTypes.CLICK);
                        GlobalVariables.AddInteractableControllerAt(x, y, CC);
                        if(currentTile == 194)
                        {
                            // Code 194 builds an enabled click tile, and 195 the same tile
                            // disabled.
                            CC.EnablePiece(true);
                        }
                        else if(currentTile == 195)
                        {
                            CC.EnablePiece(false);
                        }
                    }
                    else if (currentTile == 196 || currentTile == 197)
                    {
                        // Codes 196 and 197 both build a drag tile that starts disabled.
                        GameObject DragTile = Instantiate(DragPiece, new Vector3(x, -y, 0), Quaternion.identity);
                        DragTile.transform.SetParent(ParentObject.transform);
                        DragController DC = DragTile.GetComponent<DragController>();
                        DC.SetupPiece(x,y,false,false,currentTile, InteractableController.PieceTypes.DRAG);
                        GlobalVariables.AddInteractableControllerAt(x, y, DC);
                        DC.EnablePiece(false);
                    }
                    else if (currentTile == 198)
                    {
                        GameObject power = Instantiate(PowerIndicatorPiece, new Vector3(x, -y, 0), Quaternion.identity);
                        power.transform.SetParent(ParentObject.transform);
                        PowerIndicatorController PIC = power.GetComponent<PowerIndicatorController>();
                        PIC.SetupPiece(x, y, false, false, currentTile, InteractableController.PieceTypes.DRAG);
                        GlobalVariables.AddInteractableControllerAt(x, y, PIC);
                    }
                    //Button or Door
                    else if (currentTile > 300)
                    {
                        CreateDoorOrButton(x, y, currentTile);
                    }
                    //Teleports
                    else if (currentTile > 200)
                    {
                        CreateTeleport(x, y, currentTile);
                    }
                }
            }
            // The bar width after row y is y / worldHeight of the full width. For example, after
            // row 4 of 10 it is 0.4.
            Bar.transform.localScale = new Vector3((float)y / ((float)worldHeight)*MaxBarWidth, BarHeight, 1);
            // Yielding here spreads the build over frames, one row per frame.
            yield return null;

        }
        //Once we're done, generating the pieces, we need to genenrate something for filling in all of the invalid spaces outside of the cam grid. Shounldn't be too bad
        GlobalVariables.DrawAllInvalidTiles();

        // Nodes search only once every piece in the level is registered.
        foreach (PowerNodeController PNC in powerNodeControllers)
        {
            PNC.SearchForLocalGlitches();
            PNC.TurnOnIfNecessary();
        }

        LevelStateHolder LSH = GlobalVariables.GetCurrentLevelStateNoScreenCheck();
        if(LSH != null)
        {
            LSH.applyDrawChanges();
        }
        //CallBack
        StartCoroutine(FadeBarOut(1f, callOnReturn));
        StartCoroutine(FadeAudioSource(source, 1f));
        AudioSource[] loadingSources = loadingBarSource.GetComponents<AudioSource>();
        // The loading sound plays at the current sound level times the volume multiplier.
        loadingSources[1].volume = GlobalVariables.SoundLevel * GlobalVariables.VolumeMultiplier;
        loadingSources[1].Play();
        // Destroy on an AudioSource removes only that component, here after five seconds, well
        // after its one-second fade.
        Destroy(source, 5f);
        // Runs in this same frame, before the fades finish and before the callback.
        LoadAllOtherLevelDetails();

    }

    //Creates invalid tiles 
    private void DrawInvalidTile(float x, float y)
    {
        // Points are stored as consecutive start/end pairs, with one colour per pair: two points
        // for each colour entry.
        List<Vector3> positions = new List<Vector3>();
        List<Color32> colours = new List<Color32>();

        //Outer Square
        positions.Add(new Vector3(x, y + 0.45f, 8)); positions.Add(new Vector3(x, y - 0.45f, 8));
        // A black vertical and horizontal cross through the cell centre at depth 8, the farthest
        // layer.
        colours.Add(Color.black);
        positions.Add(new Vector3(x - 0.45f, y, 8)); positions.Add(new Vector3(x + 0.45f, y, 8));
        colours.Add(Color.black);

        //X lines - Written in this way to match the order they appear in the array of the square tiles
        positions.Add(new Vector3(x + 0.15f, y + 0.45f, 7.9f)); positions.Add(new Vector3(x + 0.45f, y + 0.15f, 7.9f)); colours.Add(GlobalVariables.lineColour);
        // Diagonal hatching lines, all running from upper left to lower right, at depth 7.9 in
        // front of the cross.
        positions.Add(new Vector3(x - 0.15f, y + 0.45f, 7.9f)); positions.Add(new Vector3(x + 0.45f, y - 0.15f, 7.9f)); colours.Add(GlobalVariables.lineColour);
        positions.Add(new Vector3(x - 0.45f, y + 0.45f, 7.9f)); positions.Add(new Vector3(x + 0.45f, y - 0.45f, 7.9f)); colours.Add(GlobalVariables.lineColour);
        positions.Add(new Vector3(x - 0.45f, y + 0.15f, 7.9f)); positions.Add(new Vector3(x + 0.15f, y - 0.45f, 7.9f)); colours.Add(GlobalVariables.lineColour);
        positions.Add(new Vector3(x - 0.45f, y - 0.15f, 7.9f)); positions.Add(new Vector3(x - 0.15f, y - 0.45f, 7.9f)); colours.Add(GlobalVariables.lineColour);

        //Outer Square
        positions.Add(new Vector3(x - 0.45f, y + 0.45f, 7.8f)); positions.Add(new Vector3(x + 0.45f, y + 0.45f, 7.8f)); colours.Add(Color.black);
        // The four black outline edges at depth 7.8, in front of the hatching.
        positions.Add(new Vector3(x + 0.45f, y + 0.45f, 7.8f)); positions.Add(new Vector3(x + 0.45f, y - 0.45f, 7.8f)); colours.Add(Color.black);
        positions.Add(new Vector3(x + 0.45f, y - 0.45f, 7.8f)); positions.Add(new Vector3(x - 0.45f, y - 0.45f, 7.8f)); colours.Add(Color.black);
        positions.Add(new Vector3(x - 0.45f, y - 0.45f, 7.8f)); positions.Add(new Vector3(x - 0.45f, y + 0.45f, 7.8f)); colours.Add(Color.black);
        // Converts the cell to a screen index. For example, if tileWidthForScreenCalc were 20, x =
        // 25 would go to screen column 1. The y argument is negated back to a positive grid row.
        GlobalVariables.AddInvalidTileTo(Mathf.FloorToInt(x / GlobalVariables.tileWidthForScreenCalc), Mathf.FloorToInt(-y / GlobalVariables.tileHeightforScreenCalc), positions, colours);
    }
    /// <summary>
    /// Drives the volume from full level down to zero over totalTime seconds using
    /// Easing.easeOutQuad of the time remaining.
    /// </summary>
    IEnumerator FadeAudioSource(AudioSource source, float totalTime = 1f)
    {
        float timeTaken = 0;
        float percent = 0;
        while (percent < 1)
        {
            timeTaken += Time.deltaTime;
            // On the last frame percent can pass 1, so the volume is forced to 0 after the loop.
            percent = timeTaken / totalTime;
            source.volume = Easing.easeOutQuad(1-percent) * GlobalVariables.SoundLevel * GlobalVariables.VolumeMultiplier;

            yield return null;
        }
        source.volume = 0;
    }
    /// <summary>
    /// Pushes the stored pulse, visited screens, lit tiles, emitters, filter progress and prism
    /// values from the current level state into GlobalVariables. Nothing is pushed when there is no
    /// current state.
    /// </summary>
    private void LoadAllOtherLevelDetails()
    {
        LevelStateHolder LSH = GlobalVariables.GetCurrentLevelState();
        if (LSH != null)
        {
            
            GlobalVariables.SetPulseState(LSH.PulseState, true);
            GlobalVariables.SetVisited(LSH.VisitedScreens);
            GlobalVariables.SetVisitedByTile(LSH.LitTiles);
            GlobalVariables.UpdateAllEmitters(LSH.Emitters);
            GlobalVariables.SetRemainingFilterValue(LSH.FilterProcessList);
            GlobalVariables.SetPrismValues(LSH.currPrismValue, true);
            GlobalVariables.SetPrismValues(LSH.prevPrismValue, false);
        }
    }
    /// <summary>
    /// Fades the bar's colour to black over fadeTime, then hides the whole bar and invokes the
    /// callback exactly once.
    /// </summary>
    IEnumerator FadeBarOut(float fadeTime, CallOnReturn callOnReturn)
    {
        float timeTaken = 0;
        float percent = 0;
        while (timeTaken < fadeTime)
        {
            timeTaken += Time.deltaTime;
            percent = timeTaken / fadeTime;

            // Red, green and blue drop with different easing curves (quintic, cubic and linear),
            // so the colour shifts as it darkens. Alpha stays at its default of 1.
            foreach(MeshRenderer M in BarPiecesToFade)
                M.material.color = new Color( 1 - Easing.easeInQuin(percent), 1 - Easing.easeInCubic(percent), 1 - Easing.linear(percent));

            yield return null;
        }
        WholeBar.SetActive(false);
        callOnReturn();
    }

    /// <summary>
    /// Codes whose value is 85 to 89 become any-pulse emitters with no colour. All other codes get
    /// a colour from their tens digit.
    /// </summary>
    private void CreateEmitterOrReceiver(int x, int y, int value)
    {

        if (value > 84 && value < 90) //checks for singlepulse
        {
            CreateEmitter(x, y, value, true);
        }
        else
        {
            CreateEmitter(x, y, value);
        }
    }

    /// <summary>
    /// Reflection comes from the last digit: 0–2 none, 3–4 DR, 5–6 LD, 7–8 both, and 9 matches no
    /// branch so it stays none. For example, 104 reflects DR and 127 reflects both.
    /// </summary>
    private void CreateMirror(int x, int y, int value, bool beatMirror)
    {
        GameObject mirror = Instantiate(MirrorPiece, new Vector3(x, -y, 0), Quaternion.identity);
        mirror.transform.SetParent(ParentObject.transform);
        MirrorController MC = mirror.GetComponent<MirrorController>();
        bool reflectDR = false, reflectLD = false;
        int lastDigit = value % 10;
        if (lastDigit < 3) { reflectLD = reflectDR = false; }
        else if (lastDigit < 5) { reflectDR = true; }
        else if (lastDigit < 7) { reflectLD = true; }
        else if (lastDigit < 9) { reflectLD = reflectDR = true; }

        if (reflectLD || reflectDR)
        {
            // Mirrors with any reflection move one unit towards the camera (Vector3.back is z -1).
            mirror.transform.position += Vector3.back;
        }

        if (beatMirror)
        {

            MC.SetupPiece(x, y, reflectDR, reflectLD, value, InteractableController.PieceTypes.BEAT_MIRROR);
        }
        else
        {
            MC.SetupPiece(x, y, reflectDR, reflectLD, value, InteractableController.PieceTypes.MIRROR);
        }
        GlobalVariables. AddInteractableControllerAt(x, y, MC);
    }

    /// <summary>
    /// Uses the whole code rather than its last digit: 111–112 none, 113–114 DR, 115–116 LD,
    /// 117–118 both, and 119 none.
    /// </summary>
    private void CreatePrism(int x, int y, int value)
    {
        GameObject prism = Instantiate(PrismPiece, new Vector3(x, -y, 0), Quaternion.identity);
        prism.transform.SetParent(ParentObject.transform);
        PrismController PC = prism.GetComponent<PrismController>();
        bool reflectDR = false, reflectLD = false;
        if (value < 113) { reflectLD = reflectDR = false; }
        else if (value < 115) { reflectDR = true; }
        else if (value < 117) { reflectLD = true; }
        else if (value < 119) { reflectLD = reflectDR = true; }

        if (reflectLD || reflectDR)
        {
            prism.transform.position += Vector3.back;
        }
        PC.SetupPiece(x, y, reflectDR, reflectLD, value, InteractableController.PieceTypes.PRISM);
        GlobalVariables.AddInteractableControllerAt(x, y, PC);
    }

    /// <summary>
    /// The colour comes from the code minus 90 (91 red through 98 void), and 99 gives no colour. A
    /// direction bit is then added for each neighbouring tile that tileEmpty accepts.
    /// </summary>
    private void CreateFilter(int x, int y, int value)
    {
        GameObject filter = Instantiate(FilterEmitterPiece, new Vector3(x, -y, 0), Quaternion.identity);
        filter.transform.SetParent(ParentObject.transform);
        FilterEmitterController FEC = filter.GetComponent<FilterEmitterController>();
        byte wantedColours = Pulse.NOTHING;

        switch (value - 90)
        {
            case 1: wantedColours |= Pulse.RED; break;
            case 2: wantedColours |= Pulse.GREEN; break;
            case 3: wantedColours |= Pulse.YELLOW; break;
            case 4: wantedColours |= Pulse.BLUE; break;
            case 5: wantedColours |= Pulse.MAGENTA; break;
            case 6: wantedColours |= Pulse.CYAN; break;
            case 7: wantedColours |= Pulse.WHITE; break;
            case 8: wantedColours |= Pulse.VOID; break;
        }

        
        // Neighbours are read from the grid with y - 1 as up, matching the row-major grid where
        // rows grow downward.
        int up = GlobalVariables.GetTileAt(x, y - 1);
        int right = GlobalVariables.GetTileAt(x + 1, y);
        int down = GlobalVariables.GetTileAt(x, y + 1);
        int left = GlobalVariables.GetTileAt(x - 1, y);
        // Example: code 92 with a wall above and open tiles elsewhere gives GREEN | RIGHT | DOWN |
        // LEFT.
        if (tileEmpty(up)) { wantedColours |= Pulse.UP; }
        if (tileEmpty(right)) { wantedColours |= Pulse.RIGHT; }
        if (tileEmpty(down)) { wantedColours |= Pulse.DOWN; }
        if (tileEmpty(left)) { wantedColours |= Pulse.LEFT; }

        FEC.SetupPiece(x, y, false, false, value, InteractableController.PieceTypes.FILTER);
        FEC.SetupFilterEmitter(wantedColours);
        GlobalVariables.AddInteractableControllerAt(x, y, FEC);
    }

    private void CreateTeleport(int x, int y, int pieceType)
    {
        GameObject teleport = Instantiate(TeleportPiece, new Vector3(x, -y, 0), Quaternion.identity);
        teleport.transform.SetParent(ParentObject.transform);
        TeleportController TC = teleport.GetComponent<TeleportController>();
        TC.SetupPiece(x, y, false, false, pieceType, InteractableController.PieceTypes.TELEPORT);
        GlobalVariables.AddInteractableControllerAt(x, y, TC);
        // Also records this cell under its teleport code in GlobalVariables.
        GlobalVariables.SetTeleportLocation(x, y, pieceType);
    }

    private void CreateDoorOrButton(int x, int y, int pieceType)
    {
        // The code minus 1 is taken to its last digit, then mod 3. Codes ending 1, 4, 7 or 0
        // become buttons: 301 gives 0 % 3 = 0, and 304 gives 3 % 3 = 0. Codes ending in other
        // digits become doors, for example 302 gives 1.
        if ((pieceType-1)%10%3 == 0)
        {

            GameObject button = Instantiate(PulseButtonPiece, new Vector3(x, -y, 0), Quaternion.identity);
            button.transform.SetParent(ParentObject.transform);
            PulseButtonController BC = button.GetComponent<PulseButtonController>();
            BC.SetupPiece(x, y, false, false, pieceType, InteractableController.PieceTypes.PULSE_BUTTON);
            GlobalVariables.AddInteractableControllerAt(x, y, BC);
        }
        else
        {
            GameObject door = Instantiate(PulseDoorPiece, new Vector3(x, -y, 0), Quaternion.identity);
            door.transform.SetParent(ParentObject.transform);
            PulseDoorController DC = door.GetComponent<PulseDoorController>();
            DC.SetupPiece(x, y, false, false, pieceType, InteractableController.PieceTypes.PULSE_BUTTON);
            GlobalVariables.AddInteractableControllerAt(x, y, DC);
        }
    }

    /// <summary>
    /// Counts a neighbour as blocked when it is -1, a wall (3), a corner (4), or any code from 11
    /// to 97, which covers emitters and filter emitters. Everything else, including 0 and 98,
    /// counts as open.
    /// </summary>
    private bool tileEmpty(int tile)
    {
        if (tile == -1 || tile == 3 || tile == 4)
            return false;
        if (tile > 10 && tile < 98)
            return false;
        return true;
    }
    //Creates emitters based the integer passed in
    private void CreateEmitter(int x, int y, int value, bool anyPulse = false)
    {
        byte wantedColours = Pulse.NOTHING;

        GameObject Emitter = Instantiate(EmitterPiece, new Vector3(x, -y, 0), Quaternion.identity);
        EmitterController EC = Emitter.GetComponent<EmitterController>();
        Emitter.transform.SetParent(ParentObject.transform);
        // The prefab needs a child named ColourGlyph. Find returns null without one, and the
        // Rotate calls below would then fail.
        Transform innerColourObject = Emitter.transform.Find("ColourGlyph");
        //Getting the first digit
        if (!anyPulse)
        {
            int firstDigit = Mathf.FloorToInt(value / 10);
            //Colours
            switch (firstDigit)
            {
                case 1: wantedColours |= Pulse.RED; break;
                case 2: wantedColours |= Pulse.GREEN; break;
                case 3: wantedColours |= Pulse.YELLOW; break;
                case 4: wantedColours |= Pulse.BLUE; break;
                case 5: wantedColours |= Pulse.MAGENTA; break;
                case 6: wantedColours |= Pulse.CYAN; break;
                case 7: wantedColours |= Pulse.WHITE; break;
                case 8: wantedColours |= Pulse.VOID; break;
            }
        }

        //Getting the second digit
        int secondDigit = value % 10;
        // Directions: 2/6 right, 3/7 down, 4/8 left, and anything else (0, 1, 5, 9) up. The glyph
        // is turned back by the same angle so it keeps its orientation while the body turns.
        switch (secondDigit)
        {
            case 2:
            case 6:
                Emitter.transform.Rotate(0, 0, 270);
                innerColourObject.Rotate(0, 0, -270);
                wantedColours |= Pulse.RIGHT;
                break;
            case 3:
            case 7:
                Emitter.transform.Rotate(0, 0, 180);
                innerColourObject.Rotate(0, 0, -180);
                wantedColours |= Pulse.DOWN;
                break;
            case 4:
            case 8:
                Emitter.transform.Rotate(0, 0, 90);
                innerColourObject.Rotate(0, 0, -90);
                wantedColours |= Pulse.LEFT;
                break;

            default:
                wantedColours |= Pulse.UP;
                break;
        }

        EmitterReceiver ER;
        // Units digits 0–4 make an emit-only emitter built with 100 as its third argument. Digits
        // 5–9 make an emit-and-receive emitter built with 0. For example, 23 is a green,
        // down-facing emit-only emitter, and 46 is a blue, right-facing one that also receives.
        if (value % 10 < 5)
        {
            ER = new EmitterReceiver(x, y, 100, wantedColours, EmitterReceiver.EmitterType.EMIT_ONLY, anyPulse);
        }
        else
        {
            ER = new EmitterReceiver(x, y, 0, wantedColours, EmitterReceiver.EmitterType.EMIT_AND_RECEIVE, anyPulse);
        }

        EC.SetupPiece(x, y, false, false, value, InteractableController.PieceTypes.EMITTER);
        // Passes the void, any-pulse, red, green and blue bits as separate flags alongside the
        // full mask and the EmitterReceiver.
        EC.SetupEmitter((wantedColours & Pulse.VOID) != 0 ? true : false, anyPulse, (wantedColours & Pulse.RED) != 0 ? true : false, (wantedColours & Pulse.GREEN) != 0 ? true : false, 
            (wantedColours & Pulse.BLUE) != 0 ? true : false, wantedColours, ER);
        GlobalVariables.AddInteractableControllerAt(x, y, EC);
        // The same EmitterReceiver is registered both in the cell's controller and in the emitter
        // list.
        GlobalVariables.AddEmitter(x, y, ER);
    }

    private void CreateNodeStatus(int x, int y, int type)
    {
        GameObject nodeStatus = Instantiate(NodeStatusPiece, new Vector3(x, -y, 0), Quaternion.identity);
        nodeStatus.transform.SetParent(ParentObject.transform);
        NodeStatusController NSC = nodeStatus.GetComponent<NodeStatusController>();
        NSC.SetupPiece(x, y, false, false, type, InteractableController.PieceTypes.NODE_STATUS);
        // Codes 161 to 169 give node index 0 to 8.
        NSC.LinkToCorrectNode((type-1) % 10);
        GlobalVariables.AddInteractableControllerAt(x, y, NSC);
    }

    private void CreateNodeDoor(int x, int y, int type)
    {
        GameObject nodeDoor = Instantiate(NodeDoorPiece, new Vector3(x, -y, 0), Quaternion.identity);
        nodeDoor.transform.SetParent(ParentObject.transform);
        NodeDoorController NDC = nodeDoor.GetComponent<NodeDoorController>();
        NDC.SetupPiece(x, y, false, false, type, InteractableController.PieceTypes.NODE_DOOR);
        // Codes 171 to 178 give node index 0 to 7.
        NDC.LinkToCorrectNode((type - 1) % 10);
        GlobalVariables.AddInteractableControllerAt(x, y, NDC);
    }

    public void CreateLetter(int x, int y, int type)//X, Y, Letter to build, Total Time, Time to this letter
    {
        GameObject letter = Instantiate(LetterObject, new Vector3(x, -y, 0), Quaternion.identity);
        LetterController LC = letter.GetComponent<LetterController>();
        letter.transform.SetParent(ParentObject.transform);
        // Letter index is the code minus 181, so 184 is letter 3. All letters share the 80.3 value
        // used as PlayNoises' delay.
        if (type == 184)
        {
            LC.SetupLetter(type - 181, 80.3f, 4.2f);//Just a little extra wait here
            //Hardcoding an emitter for the red line going up
            byte wantedColours = Pulse.NOTHING;
            wantedColours |= Pulse.RED;
            wantedColours |= Pulse.UP;
            // A red, upward, emit-only emitter is registered in this cell with no emitter
            // GameObject of its own.
            EmitterReceiver ER = new EmitterReceiver(x, y, 100, wantedColours, EmitterReceiver.EmitterType.EMIT_ONLY, false);
            GlobalVariables.AddEmitter(x, y, ER);
            StartCoroutine(PlayNoises());

        }
        else if (type < 184)
        {
            // Letters 181 to 183 take their times in scan order: the first one met gets 2.5, the
            // next 3.2, then 2.75.
            LC.SetupLetter(type-181, 80.3f, letterTimes[onLetter]);
            onLetter++;
        }
    }

    /// <summary>
    /// Waits the same 80.3 seconds used for the letters, then plays the clunk, logo noise and boom
    /// 2.45 and 2.85 seconds apart. It does this only while the intro is not complete.
    /// </summary>
    public IEnumerator PlayNoises()
    {
        yield return new WaitForSeconds(80.3f);
        if (!GlobalVariables.GC.IsIntroComplete())
        {
            GlobalVariables.AC.PlayLogoClunk1();
            yield return new WaitForSeconds(2.45f);
            GlobalVariables.AC.PlayLogoNoise();
            yield return new WaitForSeconds(2.85f);
            GlobalVariables.GC.PlayBoom(); //oh no you broke iiit
        }
    }

    /// <summary>
    /// Codes 185 to 188 all use the same HJEM prefab, with the raw code passed to SetupPiece.
    /// </summary>
    public void CreateHJEM(int x, int y, int type)
    {
        GameObject HJEM = Instantiate(HJEMObject, new Vector3(x, -y, 0), Quaternion.identity);
        HJEMController HC = HJEM.GetComponent<HJEMController>();
        HJEM.transform.SetParent(ParentObject.transform);
        HC.SetupPiece(x, y, false, false, type, InteractableController.PieceTypes.HJEM);
        GlobalVariables.AddInteractableControllerAt(x, y, HC);
    }

    public void CreateLogo(int x, int y, int type)
    {
        // Example: code 192 instantiates LogoObject[1].
        GameObject logo = Instantiate(LogoObject[(type-191)], new Vector3(x, -y, 0), Quaternion.identity);
        logo.transform.SetParent(ParentObject.transform);
        LogoController LC = logo.GetComponent<LogoController>();
        GlobalVariables.AddInteractableControllerAt(x, y, LC);
    }



}
