using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

/// <summary>
/// The HJEM mini game's scenes, built in code as its Unity scenes would hold them: build index 1
/// is the tutorial, 2 to 4 are levels one to three (a reset always loads 3), 5 is the final
/// scene that takes the rings apart and returns to the main game. The level bars L1-L3 count the
/// level: HJEMGameController fades out those above it, all three in the tutorial.
/// </summary>
public static class HJEMScenes
{
    public const int Tutorial = 1;
    public const int LastLevel = 4;
    public const int Final = 5;

    // Five rings of six sides round the centre; the game's grid has three more rings outside
    // them, where new blocks wait. The turn buttons sit at world y -10, the arrow at y 9.5.
    private const int NumRings = 5;
    private const int NumSectors = 6;
    private const float CentreSize = 2f;
    private const float RingSize = 1f;
    private const float ViewSize = 11f;
    private const float MaskSize = 26f;

    private static readonly Color32 backgroundColour = new Color32(16, 16, 24, 255);
    private static readonly Color32 lineColour = new Color32(200, 200, 200, 255);

    public static void Build(int buildIndex)
    {
        if (buildIndex >= Tutorial && buildIndex <= LastLevel)
        {
            Level(buildIndex);
        }
        else if (buildIndex == Final)
        {
            FinalScene();
        }
        else
        {
            Debug.LogError("No scene at build index " + buildIndex);
        }
    }

    private static void Level(int buildIndex)
    {
        bool tutorial = buildIndex == Tutorial;
        Camera camera = MainCamera();
        if (tutorial)
        {
            // Entering HJEM, the view opens out from a close-up onto the ring.
            camera.orthographicSize = 6f;
            CameraZoomOut zoom = camera.gameObject.AddComponent<CameraZoomOut>();
            zoom.cameraTarget = ViewSize;
            zoom.zoomOutModifier = 10f;
            zoom.zoomSound = Clip("ZoomOut");
        }
        OpeningMask();
        GameObject crash = CrashPrefab();

        CursorController cursor = Quad("Cursor", new Vector3(0, 0, -6), Color.white).gameObject.AddComponent<CursorController>();
        cursor.throbAmount = 0.05f;
        cursor.throbSpeed = 4f;
        cursor.animateToSelectTime = 0.2f;

        HJEMGameController game = Add<HJEMGameController>("GameController", Vector3.zero);
        game.gameObject.AddComponent<AudioSource>();
        game.isTutorial = tutorial;
        game.interactiveCursor = cursor;
        game.crashObject = crash;
        game.Block = BlockPrefab();
        game.soundEffects = Clips("BlocksCleared", "HJEMComplete");
        game.HJEMPostProcessVolume = ScriptableObject.CreateInstance<PostProcessProfile>();
        game.HJEMPostProcessVolume.AddSettings<ChromaticAberration>();
        game.HJEMPostProcessVolume.AddSettings<Bloom>();

        LevelBuilderController builder = Add<LevelBuilderController>("LevelBuilder", Vector3.zero);
        builder.gameObject.AddComponent<AudioSource>();
        builder.soundEffects = Clips("RingBuilt", "RingsDone");
        // Colour 0 is the tutorial's filler; 1 to 3 are the colours that match.
        builder.pieceColours = new Color32[] { new Color32(90, 90, 90, 255), new Color32(255, 40, 40, 255), new Color32(40, 255, 40, 255), new Color32(40, 80, 255, 255) };
        // The look and size of the rings, held alike by the builder and the destroyer.
        (builder.backgroundColour, builder.lineColour, builder.polygonMaterial, builder.numRings, builder.numSectors, builder.centreSize, builder.ringSize) = (backgroundColour, lineColour, NewMaterial("Unlit/Color"), NumRings, NumSectors, CentreSize, RingSize);
        builder.buildDelay = 0.5f;
        builder.buildDelay2 = 0.25f;
        builder.gapBetweenRings = 0.15f;

        AudioSource beat = Add<AudioSource>("BasicBeat", Vector3.zero);
        beat.clip = Clip("BasicBeat");
        beat.loop = true;

        for (int i = 1; i <= 3; i++)
        {
            FadeBar bar = Quad("L" + i, new Vector3(-18.5f + i * 1.2f, 9.5f, 0), lineColour).gameObject.AddComponent<FadeBar>();
            bar.startColour = lineColour;
            bar.endColour = backgroundColour;
        }
        if (tutorial)
        {
            Add<ArrowController>("ArrowObject", Vector3.zero).ArrowMaterial = NewMaterial("Unlit/Color");
        }
        // Controller prompts; the game hides them at start.
        Quad("SwitchX", new Vector3(-2, -10, 0), Color.white);
        Quad("StickIndicator", new Vector3(2, -10, 0), Color.white);

        KeyboardMaskController keyboardMask = Add<KeyboardMaskController>("KeyboardMask", Vector3.zero);
        keyboardMask.maskSize = MaskSize;
        keyboardMask.LoadMaskMaterial = NewMaterial("Unlit/Color");
        keyboardMask.crashObject = crash;
        keyboardMask.HJEMController = game;

        LoseBarController loseBar = Quad("LoseBar", new Vector3(0, 10.5f, 0), Color.white).gameObject.AddComponent<LoseBarController>();
        loseBar.goodColour = new Color32(40, 255, 40, 255);
        loseBar.badColour = new Color32(255, 40, 40, 255);
    }

    private static void FinalScene()
    {
        Camera camera = MainCamera();
        // The view closes in on the centre while the rings go.
        CameraZoomIn zoom = camera.gameObject.AddComponent<CameraZoomIn>();
        zoom.cameraDelay = 3f;
        zoom.cameraTarget = 7f;
        zoom.zoomOutModifier = 1f;
        zoom.zoomSound = Clip("ZoomIn");
        OpeningMask();

        LevelDestroyerController destroyer = Add<LevelDestroyerController>("LevelDestroyer", Vector3.zero);
        destroyer.gameObject.AddComponent<AudioSource>();
        destroyer.TopBars = Bars("TopBar", new Vector3(-1.2f, 9.5f, 0), Vector3.right);
        destroyer.SideBars = Bars("SideBar", new Vector3(-17f, 1.2f, 0), Vector3.down);
        destroyer.soundEffects = Clips("RingGone", "BarsOn", "Distort");
        (destroyer.backgroundColour, destroyer.lineColour, destroyer.polygonMaterial, destroyer.numRings, destroyer.numSectors, destroyer.centreSize, destroyer.ringSize) = (backgroundColour, lineColour, NewMaterial("Unlit/Color"), NumRings, NumSectors, CentreSize, RingSize);
        destroyer.ringDestroyDelay = 1f;
        destroyer.ringDestroyGap = 0.3f;
    }

    /// <summary>The orthographic main camera looking at the ring, with an AudioSource for the zooms.</summary>
    private static Camera MainCamera()
    {
        Camera camera = Add<Camera>("Main Camera", new Vector3(0, 0, -10));
        camera.gameObject.AddComponent<AudioSource>();
        camera.tag = "MainCamera";
        camera.orthographic = true;
        camera.orthographicSize = ViewSize;
        camera.backgroundColor = backgroundColour;
        return camera;
    }

    /// <summary>The hexagon that opens over a scene as it starts.</summary>
    private static void OpeningMask()
    {
        LoadMaskController mask = Add<LoadMaskController>("LoadMaskController", Vector3.zero);
        mask.isOpening = true;
        mask.maskSize = MaskSize;
        mask.LoadMaskMaterial = NewMaterial("Unlit/Transparent Cutout");
    }

    /// <summary>The glitch left over a scene change; it outlives the load for 3.5 s.</summary>
    private static GameObject CrashPrefab()
    {
        return Engine.Asset(() => Add<CrashOverSceneController>("CrashOver", Vector3.zero).gameObject);
    }

    /// <summary>A block: the piece whose mesh it shapes, and a hidden glyph child for each colour 1-3.</summary>
    private static GameObject BlockPrefab()
    {
        return Engine.Asset(() =>
        {
            BlockController block = Add<BlockController>("Block", Vector3.zero);
            block.BlockPrefab = Quad("BlockPiece", Vector3.zero, Color.white).gameObject;
            block.GlyphPrefabs = new GameObject[3];
            for (int i = 0; i < block.GlyphPrefabs.Length; i++)
            {
                GameObject glyph = Quad("Glyph" + (i + 1), Vector3.zero, Color.white).gameObject;
                glyph.transform.SetParent(block.transform, false);
                glyph.SetActive(false);
                block.GlyphPrefabs[i] = glyph;
            }
            return block.gameObject;
        });
    }

    /// <summary>Three bars in a row from start, one unit and a bit apart along step.</summary>
    private static GameObject[] Bars(string name, Vector3 start, Vector3 step)
    {
        GameObject[] bars = new GameObject[3];
        for (int i = 0; i < bars.Length; i++)
        {
            bars[i] = Quad(name + (i + 1), start + step * (i * 1.2f), lineColour).gameObject;
        }
        return bars;
    }

    private static T Add<T>(string name, Vector3 position) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.position = position;
        return go.AddComponent<T>();
    }

    /// <summary>A blank mesh with its own material; renderers copy it when the game recolours them.</summary>
    private static MeshRenderer Quad(string name, Vector3 position, Color colour)
    {
        MeshRenderer renderer = Add<MeshRenderer>(name, position);
        renderer.gameObject.AddComponent<MeshFilter>();
        renderer.sharedMaterial = NewMaterial("Unlit/Color");
        renderer.sharedMaterial.color = colour;
        return renderer;
    }

    private static Material NewMaterial(string shader)
    {
        return new Material(Shader.Find(shader));
    }

    private static AudioClip Clip(string name)
    {
        return AudioClip.Create(name, 44100, 1, 44100, false);
    }

    private static AudioClip[] Clips(params string[] names)
    {
        return System.Array.ConvertAll(names, Clip);
    }
}
