using System;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.LWRP;
using UnityEngine.Rendering.PostProcessing;

/// <summary>
/// Scene 0, the main game, built in code as the Unity scene holds it. Its scripts wake in this
/// order: the main camera's HUD, "AudioController", AudioControllerUI, the settings pages, the
/// LevelBuilder (its piece prefabs are in MainPrefabs), the cursor, and last the GameController, so
/// every script it is handed has woken before it does; the Tesseract stays inactive until a
/// trigger places it. Blank where art would be: quads carry empty renderers, clips are silent,
/// sprites and fonts are named placeholders.
/// </summary>
public static class MainScene
{
    /// <summary>Flag sprites by language code, in flag order; their names become validLanguages.</summary>
    private static readonly string[] FlagCodes = { "GB", "FR", "DE", "ES", "IT", "JP", "KR", "CN", "CN-TW", "RU", "UA", "BG", "GR", "TH", "AE" };

    /// <summary>The length of each music clip: four minutes, so the beat clock has a position to read.</summary>
    private const float MusicSeconds = 240f;

    public static void Build()
    {
        Palette look = new Palette();
        // The HUD rides in front of the camera.
        GameObject hud = Place(Node(MakeCamera(), "HUD"), 0f, 0f, 5f);
        AudioController audio = MakeAudioController();
        AudioControllerUI audioUI = MakeAudioControllerUI();
        SettingsController settings = MakeSettings(look);

        GameObject powerShot = MainPrefabs.PowerShot();
        LevelBuilder builder = new GameObject("LevelBuilder").AddComponent<LevelBuilder>();
        MainPrefabs.Fill(builder, look, powerShot);
        builder.ParentObject = new GameObject("Level");
        MakeLoadingBar(builder, hud);
        TesseractController tesseract = MakeTesseract(look, powerShot);

        PauseIconController pauseIcon = Node(hud, "PauseIcon").AddComponent<PauseIconController>();
        (pauseIcon.Root, pauseIcon.FadeToWhite, pauseIcon.FadeToBlack, pauseIcon.ButtonPrompt) = IconParts(pauseIcon.gameObject);
        TimeTravelUIController undoIcon = MakeTimeTravelIcon(hud, "UndoIcon");
        undoIcon.UndoPiece = true;
        MakeHudDisplays(hud);

        CursorController cursor = new GameObject("Cursor").AddComponent<CursorController>();
        (cursor.throbAmount, cursor.throbSpeed, cursor.animateToSelectTime) = (0.05f, 3f, 0.25f);
        Quad(cursor.gameObject, "Pointer");
        new GameObject("OnCloseListener").AddComponent<OnCloseListener>();
        GameObject loading = new GameObject("LoadingSource");

        GameController game = new GameObject("GameController").AddComponent<GameController>();
        game.levelBuilder = builder;
        game.audioController = audio;
        game.audioControllerUI = audioUI;
        game.settingsController = settings;
        game.tesseractController = tesseract;
        game.interactiveCursor = cursor;
        game.pauseIcon = pauseIcon;
        game.hintIcon = MakeHintIcon(hud);
        game.undoIcon = undoIcon;
        game.fastForwardIcon = MakeTimeTravelIcon(hud, "FastForwardIcon");
        game.wishlistIcon = MakeWishlist(hud);
        // The icons along the top right of the view, the wishlist link below them.
        Place(pauseIcon.gameObject, 16, 8.5f, 5);
        Place(game.hintIcon.gameObject, 14, 8.5f, 5);
        Place(undoIcon.gameObject, 12, 8.5f, 5);
        Place(game.fastForwardIcon.gameObject, 10, 8.5f, 5);
        Place(game.wishlistIcon.gameObject, 16, -8.5f, 5);
        // One child per branch (red, green, blue), lit as each branch is finished.
        game.treeIndicator = Node(hud, "TreeIndicator");
        Many(3, i => QuadObject(game.treeIndicator, "Tree" + i, false));
        // A marker over each power node until it fires.
        game.wayMarkers = GlobalVariables.powerNodeLocations.Select((node, i) => Place(new GameObject("WayMarker" + i), node.x, -node.y, -1f)).ToArray();
        game.gooMasks = Many(2, i => new GameObject("GooMask" + i));
        (game.fadedMaterial, game.fadeMaterial, game.glyphMaterial, game.wallMaterial) = (look.Faded, look.Fade, look.Glyph, look.Wall);
        game.lineColour = Palette.LineColour;
        game.postProcessProfile = MakeProfile();
        game.qualityAssets = Many(4, i => Named(ScriptableObject.CreateInstance<LightweightRenderPipelineAsset>(), "Quality" + i));
        game.loadingSource = loading.AddComponent<AudioSource>();
        game.loadingSource.clip = Clip("LoadingHum", 10f);
        game.loadingLowPass = loading.AddComponent<AudioLowPassFilter>();
        game.MenuRoot = new GameObject("MenuRoot");
        game.PauseRoot = new GameObject("PauseRoot");
        game.MenuSlotPiece = MainPrefabs.Tile("MenuSlotPiece");
        game.MenuDeletePiece = MainPrefabs.Tile("MenuDeletePiece");
        game.PausePiece = MainPrefabs.Tile("PausePiece");
        game.PulsePiece = MainPrefabs.PulsePiece();
        game.HintShotPiece = MainPrefabs.HintShotPiece();
        game.WorldMapPiece = MainPrefabs.WorldMapPiece();
        // The save icon comes up beside the icons along the top.
        game.SaveIconPiece = Place(MainPrefabs.SaveIconPiece(), 8, 8.5f, 5);
    }

    /// <summary>The materials the scene's fields point at among the project's assets.</summary>
    internal sealed class Palette
    {
        public static readonly Color32 LineColour = new Color32(50, 50, 50, 255);
        public readonly Material Faded = Mat("Faded", new Color32(75, 75, 75, 255));
        public readonly Material Fade = Mat("Fade", new Color32(75, 75, 75, 255));
        public readonly Material Glyph = Mat("Glyph", Color.white);
        public readonly Material Wall = Mat("Wall", Color.black);
        public readonly Material Line = Mat("Line", LineColour);
        /// <summary>One per COLOUR, from the game's colour table: void, red … white.</summary>
        public readonly Material[] Colours = Many(8, i => Mat("Colour" + i, GlobalVariables.colours[i]));
    }

    private static GameObject MakeCamera()
    {
        GameObject go = Place(new GameObject("Main Camera"), 0f, 0f, -10f);
        go.tag = "MainCamera";
        Camera camera = go.AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = GlobalVariables.BaseOrthographicSize;
        return go;
    }

    /// <summary>Sources in the order Awake reads them: pause layer, main layer, effects.</summary>
    private static AudioController MakeAudioController()
    {
        AudioController audio = new GameObject("AudioController").AddComponent<AudioController>();
        AudioSource[] sources = Many(3, i => audio.gameObject.AddComponent<AudioSource>());
        sources[0].loop = sources[1].loop = true;
        BlankClips(audio);
        // One clip per zone (GlobalVariables.Zone 0-7); zone 1 is also the intro.
        audio.MainMusicClips = Many(8, i => Clip("Main" + i, MusicSeconds));
        audio.PauseMusicClips = Many(8, i => Clip("Pause" + i, MusicSeconds));
        return audio;
    }

    /// <summary>Sources in the order Awake reads them: music, effects, delete.</summary>
    private static AudioControllerUI MakeAudioControllerUI()
    {
        AudioControllerUI audio = new GameObject("AudioControllerUI").AddComponent<AudioControllerUI>();
        Many(3, i => audio.gameObject.AddComponent<AudioSource>());
        BlankClips(audio);
        return audio;
    }

    /// <summary>
    /// The settings pages, active at load: SettingsController's Awake publishes the colour
    /// materials the pieces read, and the flag page and page 2 wake before its Start hides them.
    /// </summary>
    private static SettingsController MakeSettings(Palette look)
    {
        SettingsController settings = new GameObject("SettingsController").AddComponent<SettingsController>();
        settings.Root = Node(settings.gameObject, "Root");
        GameObject emptyFlag = Engine.Asset(() => new GameObject("EmptyFlag", typeof(SpriteRenderer)));
        GameObject backIcon = Item("BackIcon");
        GameObject nextScreen = Prefab<NextScreenUI>("NextScreen", (go, next) => next.ArrowWrapper = QuadObject(go, "Arrow"));
        settings.FlagScreen = MakeFlagScreen(settings.gameObject, emptyFlag);
        SettingsMenu2Controller page2 = MakeSettingsMenu2(settings.gameObject, look, backIcon, nextScreen);
        settings.SettingsMenu2 = page2.gameObject;

        settings.BackIcon = backIcon;
        (settings.Quality1, settings.Quality2, settings.Quality3, settings.Quality4) = (Item("Quality1", 2), Item("Quality2", 2), Item("Quality3", 2), Item("Quality4", 2));
        (settings.MusicOff, settings.MusicMax, settings.SoundOff, settings.SoundMax) = (Item("MusicOff"), Item("MusicMax"), Item("SoundOff"), Item("SoundMax"));
        // Lit and dimmed through its own renderer.
        settings.VolumeBarPiece = Engine.Asset(() => new GameObject("VolumeBarPiece", typeof(MeshFilter), typeof(MeshRenderer)));
        (settings.ScaleCentre, settings.ScalePiece) = (Item("ScaleCentre"), Item("ScalePiece"));
        settings.ScaleTrailPiece = Prefab<SettingsTrailController>("ScaleTrailPiece", (go, slider) =>
        {
            slider.trail = Quad(go, "Trail");
            (slider.RedGlyph, slider.GreenGlyph, slider.BlueGlyph, _) = ColourGlyphs(go, false);
            slider.piecesToRecolour = Renderers(slider.RedGlyph, slider.GreenGlyph, slider.BlueGlyph);
        });
        settings.ShakeUI = Prefab<ShakeUIController>("ShakeUI", (go, ui) =>
        {
            (ui.ShakeItem, ui.Selected, ui.Disabled) = (QuadObject(go, "ShakeItem"), look.Glyph, look.Faded);
            (ui.CrossItem, ui.Highlight, ui.Cross1, ui.Cross2) = ToggleParts(go);
        });
        settings.GlitchUI = Prefab<GlitchUIController>("GlitchUI", (go, ui) =>
        {
            (ui.GlitchItem, ui.GlitchQuad, ui.Selected, ui.Disabled, ui.Wall) = (Node(go, "GlitchItem"), QuadObject(go, "GlitchQuad"), look.Glyph, look.Faded, look.Wall);
            (ui.CrossItem, ui.Highlight, ui.Cross1, ui.Cross2) = ToggleParts(go);
        });
        settings.EmptyFlag = emptyFlag;
        settings.NextScreen = nextScreen;
        (settings.LitMaterial, settings.DimmedMaterial, settings.ColourMaterials) = (look.Glyph, look.Faded, look.Colours);
        settings.QualityDimmer = QuadObject(settings.Root, "QualityDimmer");

        // Labels 0-5 and 15 sit on page 1, 6-12 and 16 on page 2, and 13-14 are the click
        // explainer's texts; each section label 0-12 has a background sized to it.
        Clickx2ExplanationController explain = page2.clickExplain.GetComponent<Clickx2ExplanationController>();
        settings.Texts = Many(17, i => i == 13 || i == 14 ? null : Text(i < 6 || i == 15 ? settings.Root : page2.Root, "Text" + i));
        (settings.Texts[13], settings.Texts[14]) = (explain.dblClickText, explain.dragText);
        settings.Backgrounds = Many(13, i => QuadObject(settings.Texts[i].transform.parent.gameObject, "Background" + i));
        settings.LanguageFile = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Languages.json")));
        (settings.TMPBasic, settings.TMPSimpleChinese, settings.TMPJapanese, settings.TMPKorean) = (Font("Basic"), Font("SimpleChinese"), Font("Japanese"), Font("Korean"));
        (settings.TMPThai, settings.TMPArabic, settings.TMPMixedCaps) = (Font("Thai"), Font("Arabic"), Font("MixedCaps"));
        return settings;
    }

    private static GameObject MakeFlagScreen(GameObject parent, GameObject emptyFlag)
    {
        FlagScreenController flags = Node(parent, "FlagScreen").AddComponent<FlagScreenController>();
        flags.Flags = FlagCodes.Select(Sprite.Create).ToArray();
        flags.EmptySprite = emptyFlag.GetComponent<SpriteRenderer>();
        flags.FlagParent = Node(flags.gameObject, "FlagParent");
        // Flag 0 sits on cell (3, 1) of the page, where GetFlagNumber looks for it.
        flags.FlagParent.transform.localPosition = new Vector3(-4, 6, 0);
        flags.FlagPointer = Item("FlagPointer");
        return flags.gameObject;
    }

    private static SettingsMenu2Controller MakeSettingsMenu2(GameObject parent, Palette look, GameObject backIcon, GameObject nextScreen)
    {
        SettingsMenu2Controller page = Node(parent, "SettingsMenu2").AddComponent<SettingsMenu2Controller>();
        page.Root = Node(page.gameObject, "Root");
        page.BackIcon = backIcon;
        (page.Bloom0, page.Bloom1, page.Bloom2) = (Item("Bloom0", 1), Item("Bloom1", 2), Item("Bloom2", 3));
        // Each aberration level shows its fringes in the colour materials, one per tagged renderer.
        (page.Aberation0, page.Aberation1, page.Aberation2) = (Item("Aberation0", 3), Item("Aberation1", 3), Item("Aberation2", 3));
        page.GooFlashUI = Prefab<GooFlashUIController>("GooFlashUI", (go, ui) =>
        {
            (ui.GlitchItem, ui.GlitchQuad, ui.Selected, ui.Disabled, ui.Wall) = (Node(go, "GlitchItem"), QuadObject(go, "GooQuad"), look.Glyph, look.Faded, look.Wall);
            (ui.CrossItem, ui.Highlight, ui.Cross1, ui.Cross2) = ToggleParts(go);
        });
        page.VHSUI = Prefab<VHSUIController>("VHSUI", (go, ui) =>
        {
            (ui.GlitchItem, ui.VHSItem, ui.Selected, ui.Disabled, ui.Wall) = (Node(go, "GlitchItem"), QuadObject(go, "VHSItem"), look.Glyph, look.Faded, look.Wall);
            (ui.CrossItem, ui.Highlight, ui.Cross1, ui.Cross2) = ToggleParts(go);
        });
        page.DblClick = MakeDragClick("DblClick", look);
        page.DragClick = MakeDragClick("DragClick", look);
        page.SurroundUI = Prefab<SurroundUIController>("SurroundUI", (go, ui) =>
        {
            ui.LevelItems = Many(3, i => QuadObject(go, "Ring" + i));
            (ui.Highlight, ui.Disabled) = (Quad(go, "Highlight"), look.Faded);
        });
        page.NextScreen = nextScreen;
        (page.LitMaterial, page.DimmedMaterial, page.ColourMaterials) = (look.Glyph, look.Faded, look.Colours);
        page.gooterial = new Material(Shader.Find("Custom/Goo")) { name = "Goo" };

        Clickx2ExplanationController explain = Node(page.Root, "ClickExplain").AddComponent<Clickx2ExplanationController>();
        explain.RotateGroup = Node(explain.gameObject, "RotateGroup");
        Quad(explain.RotateGroup, "Mirror");
        explain.MoveGroup = QuadObject(explain.gameObject, "MoveGroup");
        explain.JoiningLine = QuadObject(explain.gameObject, "JoiningLine");
        (explain.dblClickText, explain.dragText) = (Text(explain.gameObject, "DblClickText"), Text(explain.gameObject, "DragText"));
        page.clickExplain = explain.gameObject;
        return page;
    }

    private static GameObject MakeDragClick(string name, Palette look)
    {
        return Prefab<DragClickController>(name, (go, ui) =>
        {
            (ui.GlitchItem, ui.MouseItem, ui.Selected, ui.Disabled, ui.Wall) = (Node(go, "GlitchItem"), QuadObject(go, "MouseItem"), look.Glyph, look.Faded, look.Wall);
            (ui.CrossItem, ui.Highlight, ui.Cross1, ui.Cross2) = ToggleParts(go);
        });
    }

    /// <summary>
    /// The loading bar: Bar grows from nothing to its full width as rows are built, and the builder
    /// hides the whole bar once the world is built.
    /// </summary>
    private static void MakeLoadingBar(LevelBuilder builder, GameObject hud)
    {
        builder.WholeBar = Node(hud, "WholeBar");
        builder.Bar = QuadObject(builder.WholeBar, "Bar");
        builder.Bar.transform.localScale = new Vector3(8f, 0.25f, 1f);
        builder.BarPiecesToFade = new[] { builder.Bar.GetComponent<MeshRenderer>(), Quad(builder.WholeBar, "Frame") };
        builder.loadingBarSource = new GameObject("LoadingBarSource");
        Many(2, i => builder.loadingBarSource.AddComponent<AudioSource>());
        builder.loadingBarFadeClip = Clip("LoadingBarFade");
    }

    /// <summary>Inactive until a trigger places it; its scripts then wake and find their sources.</summary>
    private static TesseractController MakeTesseract(Palette look, GameObject powerShot)
    {
        TesseractController tesseract = new GameObject("Tesseract").AddComponent<TesseractController>();
        tesseract.Cube1 = QuadObject(tesseract.gameObject, "Cube1");
        tesseract.Cube2 = QuadObject(tesseract.gameObject, "Cube2");
        tesseract.FakeCursor = QuadObject(tesseract.gameObject, "FakeCursor", false);
        tesseract.PowerShot = powerShot;
        tesseract.PiecesToGlitch = Renderers(tesseract.Cube1, tesseract.Cube2);
        (tesseract.glyphMaterial, tesseract.GlitchMaterial, tesseract.voidMaterial) = (look.Glyph, Mat("Glitch", GlobalVariables.baseZoneColours[6]), look.Colours[0]);
        // One-shot, alarm and background noise, in that order.
        Many(3, i => tesseract.gameObject.AddComponent<AudioSource>());
        BlankClips(tesseract);
        tesseract.gameObject.SetActive(false);
        return tesseract;
    }

    private static HintIconController MakeHintIcon(GameObject hud)
    {
        HintIconController hint = Node(hud, "HintIcon").AddComponent<HintIconController>();
        (hint.Root, hint.FadeToWhite, hint.FadeToBlack, hint.ButtonPrompt) = IconParts(hint.gameObject);
        hint.FadeToGrey = new[] { Quad(hint.Root, "Grey") };
        hint.TimerQuad = QuadObject(hint.Root, "TimerQuad");
        (hint.QuestionMark, hint.Cross, hint.Broken) = (QuadObject(hint.Root, "QuestionMark"), QuadObject(hint.Root, "Cross"), QuadObject(hint.Root, "Broken", false));
        hint.ActivateEffect = Particles(hint.Root, "ActivateEffect");
        return hint;
    }

    private static TimeTravelUIController MakeTimeTravelIcon(GameObject hud, string name)
    {
        TimeTravelUIController icon = Node(hud, name).AddComponent<TimeTravelUIController>();
        (icon.Root, icon.FadeToWhite, icon.FadeToBlack, icon.ButtonPrompt) = IconParts(icon.gameObject);
        return icon;
    }

    private static WishlistURLController MakeWishlist(GameObject hud)
    {
        WishlistURLController wishlist = Node(hud, "Wishlist").AddComponent<WishlistURLController>();
        wishlist.text = Text(wishlist.gameObject, "Text");
        wishlist.URLIcon = QuadObject(wishlist.gameObject, "URLIcon");
        wishlist.FadeToWhite = new[] { Quad(wishlist.gameObject, "Frame") };
        return wishlist;
    }

    /// <summary>The map coordinates, the bar clock, the map pointer, the trailer waves and the flashes.</summary>
    private static void MakeHudDisplays(GameObject hud)
    {
        MapCoordinatesController coordinates = Node(hud, "MapCoordinates").AddComponent<MapCoordinatesController>();
        coordinates.ColourGlyphsTopLevel = Many(7, i => ColourGlyph(coordinates.gameObject, "Glyph" + i));
        UaireadairController clock = Node(hud, "Uaireadair").AddComponent<UaireadairController>();
        clock.ColourGlyphsTopLevel = Many(8, i => ColourGlyph(clock.gameObject, "Glyph" + i));
        clock.SuperGlyphs = Many(3, i => QuadObject(clock.gameObject, "SuperGlyph" + i));
        MapPointerController pointer = Node(hud, "MapPointer").AddComponent<MapPointerController>();
        pointer.PointerObject = QuadObject(pointer.gameObject, "Pointer");
        SoundOnTrailerController trailer = Node(hud, "SoundOnTrailer").AddComponent<SoundOnTrailerController>();
        trailer.innerWave = Many(2, i => QuadObject(trailer.gameObject, "InnerWave" + i));
        trailer.outerWave = Many(2, i => QuadObject(trailer.gameObject, "OuterWave" + i));
        for (int i = 0; i < 2; i++)
        {
            GameObject flash = Node(hud, "FlashSprite" + i);
            flash.AddComponent<SpriteRenderer>();
            flash.AddComponent<FlashSpriteController>();
        }
    }

    private static PostProcessProfile MakeProfile()
    {
        PostProcessProfile profile = Named(ScriptableObject.CreateInstance<PostProcessProfile>(), "MainProfile");
        profile.AddSettings<ChromaticAberration>().intensity.value = GlobalVariables.AberrationBase;
        profile.AddSettings<Bloom>().intensity.value = 1f;
        return profile;
    }

    //================ PARTS: the repeated patterns of the scene and its prefabs

    /// <summary>An empty child (a root when parent is null), at its parent's origin.</summary>
    internal static GameObject Node(GameObject parent, string name, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent.transform, false);
        }
        go.SetActive(active);
        return go;
    }

    /// <summary>A child quad: a mesh with a blank renderer, where the art would be.</summary>
    internal static MeshRenderer Quad(GameObject parent, string name, bool active = true)
    {
        GameObject go = Node(parent, name, active);
        go.AddComponent<MeshFilter>();
        return go.AddComponent<MeshRenderer>();
    }

    internal static GameObject QuadObject(GameObject parent, string name, bool active = true)
    {
        return Quad(parent, name, active).gameObject;
    }

    internal static GameObject Place(GameObject go, float x, float y, float z = 0f)
    {
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    internal static T[] Many<T>(int count, Func<int, T> make)
    {
        return Enumerable.Range(0, count).Select(make).ToArray();
    }

    internal static MeshRenderer[] Renderers(params GameObject[] parts)
    {
        return parts.Select(part => part.GetComponent<MeshRenderer>()).ToArray();
    }

    internal static T Named<T>(T asset, string name) where T : UnityEngine.Object
    {
        asset.name = name;
        return asset;
    }

    /// <summary>A prefab: an asset object with the script T, which build fills in.</summary>
    internal static GameObject Prefab<T>(string name, Action<GameObject, T> build) where T : Component
    {
        return Engine.Asset(() =>
        {
            GameObject go = new GameObject(name);
            build(go, go.AddComponent<T>());
            return go;
        });
    }

    /// <summary>
    /// A menu item prefab: a quad, and its tagged quads, which the settings pages recolour to show
    /// the chosen level.
    /// </summary>
    internal static GameObject Item(string name, int fadeIns = 0)
    {
        return Engine.Asset(() =>
        {
            GameObject go = new GameObject(name);
            Quad(go, "Quad");
            for (int i = 0; i < fadeIns; i++)
            {
                QuadObject(go, "Lit" + i).tag = "FadeIn";
            }
            return go;
        });
    }

    /// <summary>Red, green, blue and (unless withVoid is false) void glyphs under parent, in that child order.</summary>
    internal static (GameObject Red, GameObject Green, GameObject Blue, GameObject Void) ColourGlyphs(GameObject parent, bool withVoid = true)
    {
        return (QuadObject(parent, "RedGlyph"), QuadObject(parent, "GreenGlyph"), QuadObject(parent, "BlueGlyph"), withVoid ? QuadObject(parent, "VoidGlyph") : null);
    }

    /// <summary>A glyph whose first four children are its red, green, blue and void parts.</summary>
    internal static GameObject ColourGlyph(GameObject parent, string name)
    {
        GameObject glyph = Node(parent, name);
        ColourGlyphs(glyph);
        return glyph;
    }

    /// <summary>A button prompt: the key's outline and its text, faded together.</summary>
    internal static ButtonPromptController Prompt(GameObject parent, string key = "")
    {
        ButtonPromptController prompt = Node(parent, "ButtonPrompt").AddComponent<ButtonPromptController>();
        prompt.PiecesToFade = new[] { Quad(prompt.gameObject, "Outline") };
        prompt.ButtonText = Text(prompt.gameObject, "Key");
        prompt.ButtonText.text = key;
        return prompt;
    }

    /// <summary>A HUD icon's root, its fade-to-white and fade-to-black quads and its button prompt.</summary>
    private static (GameObject, MeshRenderer[], MeshRenderer[], ButtonPromptController) IconParts(GameObject icon)
    {
        GameObject root = Node(icon, "Root");
        return (root, Many(2, i => Quad(root, "White" + i)), new[] { Quad(root, "Black") }, Prompt(root));
    }

    /// <summary>An on/off widget's cross (two strokes) and its highlight.</summary>
    private static (GameObject, MeshRenderer, MeshRenderer, MeshRenderer) ToggleParts(GameObject widget)
    {
        GameObject cross = Node(widget, "CrossItem");
        return (cross, Quad(widget, "Highlight"), Quad(cross, "Cross1"), Quad(cross, "Cross2"));
    }

    internal static ParticleSystem Particles(GameObject parent, string name, bool loop = false, bool active = true)
    {
        ParticleSystem particles = Node(parent, name, active).AddComponent<ParticleSystem>();
        (particles.duration, particles.loop) = (1f, loop);
        return particles;
    }

    internal static TextMeshPro Text(GameObject parent, string name)
    {
        return Node(parent, name).AddComponent<TextMeshPro>();
    }

    private static TMP_FontAsset Font(string name)
    {
        return Named(new TMP_FontAsset(), name);
    }

    internal static Material Mat(string name, Color colour)
    {
        return new Material(Shader.Find("Unlit/Color")) { name = name, color = colour };
    }

    /// <summary>A silent clip at 44.1 kHz.</summary>
    internal static AudioClip Clip(string name, float seconds = 1f)
    {
        return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    }

    /// <summary>
    /// Fills every AudioClip field of a script with a silent clip named after the field, and every
    /// AudioClip array with three: the sound files the inspector would hold.
    /// </summary>
    internal static void BlankClips(MonoBehaviour script)
    {
        foreach (FieldInfo field in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            if (field.FieldType == typeof(AudioClip))
            {
                field.SetValue(script, Clip(field.Name));
            }
            else if (field.FieldType == typeof(AudioClip[]))
            {
                field.SetValue(script, Many(3, i => Clip(field.Name + i)));
            }
        }
    }
}
