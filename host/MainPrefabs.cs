using System.Linq;
using UnityEngine;
using static MainScene;

/// <summary>
/// The prefabs of scene 0: the LevelBuilder's piece for each tile code and the
/// GameController's pulse, hint shot, save icon and menu tiles. Each carries the script its user
/// takes and the children, renderers, sounds and inner prefabs that script reaches, blank where
/// art would be.
/// </summary>
public static class MainPrefabs
{
    internal static void Fill(LevelBuilder builder, MainScene.Palette look, GameObject powerShot)
    {
        builder.InvalidFloorObject = Prefab<InvalidFloorController>("InvalidFloor", (go, floor) => Quad(go, "Floor"));
        builder.SquigglePiece = Prefab<SquiggleController>("SquigglePiece", (go, squiggle) => Quad(go, "Squiggle"));
        builder.SolidWallPiece = Prefab<WallController>("SolidWallPiece", (go, wall) => wall.Background = QuadObject(go, "Background"));
        builder.CornerWallPiece = CornerWall();
        builder.BlockerPiece = Prefab<BlockerController>("BlockerPiece", (go, blocker) =>
            (blocker.border, blocker.moveIcon) = (QuadObject(go, "Border"), QuadObject(go, "MoveIcon")));
        builder.PowerNode = PowerNode(powerShot);
        builder.GlitchPiece = Prefab<GlitchController>("GlitchPiece", (go, glitch) => glitch.glitchPieces = Many(4, i => QuadObject(go, "Shard" + i)));
        builder.FakeWallPiece = Prefab<FakeWallController>("FakeWallPiece", (go, wall) =>
            (wall.Background, wall.LightsOffVersion) = (QuadObject(go, "Background"), QuadObject(go, "LightsOff", false)));
        builder.MiniCannonPiece = MiniCannon(look, powerShot);
        builder.EmitterPiece = Emitter();
        builder.FilterEmitterPiece = FilterEmitter();
        builder.MirrorPiece = Mirror();
        builder.PrismPiece = Prism();
        builder.TeleportPiece = Prefab<TeleportController>("TeleportPiece", (go, teleport) =>
            (teleport.OuterRing, teleport.InnerRing) = (QuadObject(go, "OuterRing"), QuadObject(go, "InnerRing")));
        builder.PulseDoorPiece = PulseDoor(look);
        builder.PulseButtonPiece = PulseButton(look);
        builder.NodeStatusPiece = NodeStatus();
        builder.NodeDoorPiece = NodeDoor();
        builder.PowerIndicatorPiece = Prefab<PowerIndicatorController>("PowerIndicatorPiece", (go, indicator) =>
        {
            indicator.FillPiece = QuadObject(go, "Fill");
            indicator.ToFade = new[] { Quad(go, "Frame"), indicator.FillPiece.GetComponent<MeshRenderer>() };
        });
        builder.URLPiece = Prefab<URLController>("URLPiece", (go, url) => url.piecesToFade = Many(2, i => Quad(go, "Icon" + i)));
        builder.LetterObject = Letter();
        builder.HJEMObject = HJEM();
        builder.TesseractTriggerPiece = Prefab<TesseractTriggerController>("TesseractTriggerPiece", (go, trigger) => { });
        builder.BossTriggerPiece = Prefab<BossGlitchLocationController>("BossTriggerPiece", (go, trigger) => { });
        builder.GlyphLockPiece = Prefab<GlyphLockController>("GlyphLockPiece", (go, glyphLock) =>
        {
            (glyphLock.RedGlyph, glyphLock.GreenGlyph, glyphLock.BlueGlyph, glyphLock.VoidGlyph) = ColourGlyphs(go);
            glyphLock.piecesToRecolour = Renderers(glyphLock.RedGlyph, glyphLock.GreenGlyph, glyphLock.BlueGlyph, glyphLock.VoidGlyph);
        });
        // The title's three logo parts (codes 191-193) and the header (199).
        builder.LogoObject = Many(3, i => Prefab<LogoController>("Logo" + i, (go, logo) => Quad(go, "Logo")));
        builder.HeaderObject = Prefab<LogoController>("Header", (go, logo) => Quad(go, "Header"));
        builder.ClickPiece = Click();
        builder.DragPiece = Drag();
        builder.FilterPiece = FilterBeam();
    }

    /// <summary>The shot power nodes, mini cannons and the Tesseract fire: a trail, three glyphs, an explosion.</summary>
    public static GameObject PowerShot()
    {
        return Prefab<PowerShotController>("PowerShot", (go, shot) =>
        {
            go.AddComponent<TrailRenderer>();
            shot.glyphs = Many(3, i => QuadObject(go, "Glyph" + i, false));
            shot.toRecolour = Renderers(shot.glyphs);
            shot.ParticleEffect = Particles(go, "Explosion", active: false).gameObject;
        });
    }

    /// <summary>A menu or pause tile: one quad.</summary>
    public static GameObject Tile(string name)
    {
        return Engine.Asset(() =>
        {
            GameObject go = new GameObject(name);
            Quad(go, "Quad");
            return go;
        });
    }

    public static GameObject PulsePiece()
    {
        return Prefab<PulseController>("PulsePiece", (go, pulse) =>
        {
            (pulse.RedGlyph, pulse.GreenGlyph, pulse.BlueGlyph, pulse.VoidGlyph) = ColourGlyphs(go);
            pulse.QuadsToRecolour = Many(2, i => Quad(go, "Body" + i));
            pulse.Trail = Engine.Asset(() => new GameObject("PulseTrail", typeof(TrailRenderer)));
        });
    }

    /// <summary>A hint shot: its icon in flight, then a burst and a looping marker at the tile.</summary>
    public static GameObject HintShotPiece()
    {
        return Prefab<HintShotController>("HintShotPiece", (go, hint) =>
        {
            hint.ShotIcon = QuadObject(go, "ShotIcon");
            hint.indicators = new[] { Particles(go, "Burst"), Particles(go, "Marker", loop: true) };
        });
    }

    /// <summary>
    /// The world map of the pause screen, seven cells square above its buttons: the world's
    /// picture (blank here), the slot's mask over it and the pulsing pointer.
    /// </summary>
    public static GameObject WorldMapPiece()
    {
        return Prefab<MeshRenderer>("WorldMapPiece", (go, picture) =>
        {
            go.AddComponent<MeshFilter>();
            go.transform.localScale = new Vector3(7, 7, 1);
            Place(go, 0, 4, 0);
            Place(QuadObject(go, "Mask"), 0, 0, -0.1f);
            MapPointerController pointer = Node(go, "MapPointer").AddComponent<MapPointerController>();
            pointer.PointerObject = QuadObject(pointer.gameObject, "Pointer");
        });
    }

    public static GameObject SaveIconPiece()
    {
        return Prefab<SaveIconController>("SaveIconPiece", (go, save) =>
        {
            save.GOs = Many(2, i => QuadObject(go, "Part" + i));
            save.FadeItems = Renderers(save.GOs);
        });
    }

    private static GameObject CornerWall()
    {
        return Prefab<CornerPieceController>("CornerWallPiece", (go, corner) =>
        {
            corner.MainBackground = QuadObject(go, "MainBackground");
            (corner.TopRight, corner.TRBackground) = Corner(go, "TopRight");
            (corner.BottomRight, corner.BRBackground) = Corner(go, "BottomRight");
            (corner.BottomLeft, corner.BLBackground) = Corner(go, "BottomLeft");
            (corner.TopLeft, corner.TLBackground) = Corner(go, "TopLeft");
        });
    }

    /// <summary>A corner splotch and its background quad.</summary>
    private static (GameObject, GameObject) Corner(GameObject parent, string name)
    {
        GameObject corner = Node(parent, name);
        return (corner, QuadObject(corner, "Background"));
    }

    /// <summary>Three rings (red, green, blue), a glyph per node of which one is shown, and the rings' sounds.</summary>
    private static GameObject PowerNode(GameObject powerShot)
    {
        return Prefab<PowerNodeController>("PowerNode", (go, node) =>
        {
            (node.innerRing, node.midRing, node.OuterRing) = (QuadObject(go, "InnerRing"), QuadObject(go, "MidRing"), QuadObject(go, "OuterRing"));
            node.Rings = Renderers(node.innerRing, node.midRing, node.OuterRing);
            node.Glyphs = Many(GlobalVariables.powerNodeLocations.Length, i => QuadObject(go, "Glyph" + i, false));
            node.PowerShot = powerShot;
            node.LocalAudioSource = go.AddComponent<AudioSource>();
            BlankClips(node);
        });
    }

    private static GameObject MiniCannon(MainScene.Palette look, GameObject powerShot)
    {
        return Prefab<MiniCannonController>("MiniCannonPiece", (go, cannon) =>
        {
            cannon.RingParents = Many(3, i => Node(go, "RingParent" + i));
            cannon.Rings = Many(3, i => Quad(cannon.RingParents[i], "Ring"));
            // The scan squares cover the 5 x 5 tiles round the cannon (the art's layout is a guess):
            // the goo under them is what the cannon shoots.
            int[] cells = Enumerable.Range(0, 25).Where(k => k != 12).ToArray();
            cannon.Squares = cells.Select(k => Place(QuadObject(go, "Square" + k), k % 5 - 2, k / 5 - 2, -0.1f).GetComponent<MeshRenderer>()).ToArray();
            cannon.PowerShot = powerShot;
            cannon.RingTargetMaterial = look.Faded;
        });
    }

    /// <summary>
    /// An emitter or receiver: the colour glyphs under "ColourGlyph", the emitter's and the
    /// receiver's quads (power bars, unlock bars, the lock lit on unlock), unlock particles and
    /// its sounds.
    /// </summary>
    private static GameObject Emitter()
    {
        return Prefab<EmitterController>("EmitterPiece", (go, emitter) =>
        {
            emitter.GlyphParent = Node(go, "ColourGlyph");
            (emitter.RedGlyph, emitter.GreenGlyph, emitter.BlueGlyph, emitter.VoidGlyph) = ColourGlyphs(emitter.GlyphParent);
            emitter.OpenGlyph = QuadObject(emitter.GlyphParent, "OpenGlyph");
            emitter.QuadsToRecolour = new[] { emitter.RedGlyph, emitter.GreenGlyph, emitter.BlueGlyph, emitter.VoidGlyph };
            (emitter.EmitterQuads, emitter.ReceiverQuads) = (Node(go, "EmitterQuads"), Node(go, "ReceiverQuads"));
            emitter.PowerVisQuads = Many(2, i => QuadObject(emitter.ReceiverQuads, "PowerVis" + i));
            emitter.UnlockQuads = Many(2, i => QuadObject(emitter.ReceiverQuads, "Unlock" + i));
            emitter.PiecesForFade = new[] { QuadObject(emitter.EmitterQuads, "Body"), QuadObject(emitter.ReceiverQuads, "Body") };
            emitter.PiecesToActivate = new[] { Quad(emitter.ReceiverQuads, "Lock") };
            emitter.UnlockParticles = Particles(go, "UnlockParticles");
            emitter.LocalAudioSource = go.AddComponent<AudioSource>();
            BlankClips(emitter);
        });
    }

    /// <summary>A filter emitter: its glyphs and body, and an opening with arrows on each side, shown where a beam can leave.</summary>
    private static GameObject FilterEmitter()
    {
        return Prefab<FilterEmitterController>("FilterEmitterPiece", (go, filter) =>
        {
            (filter.RedGlyph, filter.GreenGlyph, filter.BlueGlyph, _) = ColourGlyphs(go, false);
            filter.ToRecolour = Renderers(filter.RedGlyph, filter.GreenGlyph, filter.BlueGlyph);
            filter.FadePieces = new[] { Quad(go, "Body") };
            (filter.UpOpen, filter.UpArrow) = Opening(go, "UpOpen");
            (filter.RightOpen, filter.RightArrow) = Opening(go, "RightOpen");
            (filter.DownOpen, filter.DownArrow) = Opening(go, "DownOpen");
            (filter.LeftOpen, filter.LeftArrow) = Opening(go, "LeftOpen");
        });
    }

    private static (GameObject, MeshRenderer[]) Opening(GameObject parent, string name)
    {
        GameObject side = Node(parent, name, false);
        return (side, Many(2, i => Quad(side, "Arrow" + i)));
    }

    /// <summary>A mirror: the mirror turns in RotateGroup; move and rotate hints; the beat mirror's quads.</summary>
    private static GameObject Mirror()
    {
        return Prefab<MirrorController>("MirrorPiece", (go, mirror) =>
        {
            mirror.RotateGroup = Node(go, "RotateGroup");
            (mirror.MirrorQuad, mirror.MaskQuad) = (QuadObject(mirror.RotateGroup, "MirrorQuad"), QuadObject(mirror.RotateGroup, "MaskQuad"));
            (mirror.MoveQuad, mirror.RotateQuad, mirror.rotateTime) = (QuadObject(go, "MoveQuad"), QuadObject(go, "RotateQuad"), 0.5f);
            mirror.beatMirrorQuads = Many(2, i => QuadObject(go, "BeatQuad" + i));
        });
    }

    private static GameObject Prism()
    {
        return Prefab<PrismController>("PrismPiece", (go, prism) =>
        {
            prism.RotateElement = Node(go, "RotateElement");
            prism.BackgroundQuad = QuadObject(prism.RotateElement, "BackgroundQuad");
            (prism.MoveQuad, prism.RotateQuad, prism.rotateTime) = (QuadObject(go, "MoveQuad"), QuadObject(go, "RotateQuad"), 0.5f);
        });
    }

    /// <summary>A door: the door, its border and twelve glyph sets (three shown per group) behind the blocker.</summary>
    private static GameObject PulseDoor(MainScene.Palette look)
    {
        return Prefab<PulseDoorController>("PulseDoorPiece", (go, door) =>
        {
            door.BlockerParent = Node(go, "BlockerParent");
            (door.DoorPiece, door.BorderPiece) = (Quad(door.BlockerParent, "Door"), Quad(door.BlockerParent, "Border"));
            door.GlyphParents = GlyphSets(door.BlockerParent, 12);
            (door.LineMaterial, door.LightsOffVersion) = (look.Line, QuadObject(go, "LightsOff", false));
        });
    }

    private static GameObject PulseButton(MainScene.Palette look)
    {
        return Prefab<PulseButtonController>("PulseButtonPiece", (go, button) =>
        {
            button.GlyphParents = GlyphSets(go, 8);
            button.FlashPieces = Many(2, i => Quad(go, "Line" + i));
            (button.LineMaterial, button.VoidMaterial) = (look.Line, look.Colours[(int)GlobalVariables.COLOUR.NONE]);
            button.LightsOffVersion = QuadObject(go, "LightsOff", false);
        });
    }

    /// <summary>Hidden glyph sets; setup shows those of the piece's group.</summary>
    private static GameObject[] GlyphSets(GameObject parent, int count)
    {
        return Many(count, i => Hidden(parent, "GlyphParent" + i));
    }

    /// <summary>A hidden child holding one quad.</summary>
    private static GameObject Hidden(GameObject parent, string name)
    {
        GameObject holder = Node(parent, name, false);
        Quad(holder, "Quad");
        return holder;
    }

    private static GameObject NodeStatus()
    {
        return Prefab<NodeStatusController>("NodeStatusPiece", (go, status) =>
        {
            status.Deactivated = QuadObject(go, "Deactivated");
            status.Activated = Node(go, "Activated");
            (status.OuterPiece, status.MidPiece, status.InnerPiece) = (QuadObject(status.Activated, "Outer"), QuadObject(status.Activated, "Mid"), QuadObject(status.Activated, "Inner"));
            status.ToFade = Renderers(status.Deactivated, status.OuterPiece, status.MidPiece, status.InnerPiece);
        });
    }

    /// <summary>A node door with the glyph of each node, of which the linked one is shown.</summary>
    private static GameObject NodeDoor()
    {
        return Prefab<NodeDoorController>("NodeDoorPiece", (go, door) =>
        {
            door.DoorPiece = QuadObject(go, "Door");
            door.Glyph = Node(go, "Glyph");
            door.Glyphs = Many(GlobalVariables.powerNodeLocations.Length, i => QuadObject(door.Glyph, "Glyph" + i, false));
            door.ToFade = Renderers(door.DoorPiece);
        });
    }

    /// <summary>A title letter: four letter shapes (one shown), and the glyphs that fade in under "All".</summary>
    private static GameObject Letter()
    {
        return Prefab<LetterController>("LetterObject", (go, letter) =>
        {
            letter.letterParents = Many(4, i => QuadObject(go, "Letter" + i, false));
            letter.All = Node(go, "All", false);
            letter.glyphsToFade = Many(2, i => Quad(letter.All, "Glyph" + i));
            letter.glythsToRecolour = new[] { QuadObject(letter.All, "RedGlyph") };
        });
    }

    /// <summary>An H, J, E or M letter (setup shows one), its spinning quad, and the burner it spreads.</summary>
    private static GameObject HJEM()
    {
        return Prefab<HJEMController>("HJEMObject", (go, hjem) =>
        {
            hjem.Sizer = Node(go, "Sizer");
            hjem.Quad = QuadObject(hjem.Sizer, "Quad");
            (hjem.H, hjem.J, hjem.E, hjem.M) = (Hidden(hjem.Sizer, "H"), Hidden(hjem.Sizer, "J"), Hidden(hjem.Sizer, "E"), Hidden(hjem.Sizer, "M"));
            hjem.Burner = Prefab<BurnController>("Burner", (burner, burn) => (burn.mr, burn.LifeSpan) = (Quad(burner, "Quad"), 1f));
            hjem.audioSource = go.AddComponent<AudioSource>();
            BlankClips(hjem);
        });
    }

    /// <summary>The click tutorial tile: its background, the throbbing mouse icon and a button prompt prefab.</summary>
    private static GameObject Click()
    {
        return Prefab<ClickController>("ClickPiece", (go, click) =>
        {
            click.Background = QuadObject(go, "Background");
            click.WholeIcon = Node(go, "WholeIcon");
            click.LeftClick = Quad(click.WholeIcon, "LeftClick");
            click.PiecesToFadeLocal = new[] { click.LeftClick, Quad(click.WholeIcon, "Mouse") };
            click.ButtonControllerPrefab = Engine.Asset(() => Prompt(null, "ClickM").gameObject);
        });
    }

    private static GameObject Drag()
    {
        return Prefab<DragController>("DragPiece", (go, drag) =>
        {
            drag.Background = QuadObject(go, "Background");
            drag.WholeIcon = Node(go, "WholeIcon");
            drag.PiecesToFadeLocal = Many(2, i => Quad(drag.WholeIcon, "Icon" + i));
            drag.ButtonController = Prompt(go, "ClickM");
        });
    }

    /// <summary>A filter beam segment: in, out and extension pieces, its colour glyph, a prism mask and glitch shards.</summary>
    private static GameObject FilterBeam()
    {
        return Prefab<FilterBeamController>("FilterPiece", (go, beam) =>
        {
            (beam.InPiece, beam.OutPiece, beam.ExtendPiece) = (QuadObject(go, "In"), QuadObject(go, "Out"), QuadObject(go, "Extend"));
            beam.PrismMask = QuadObject(go, "PrismMask");
            beam.ColourGlyph = Node(go, "ColourGlyph");
            (beam.RedGlyph, beam.GreenGlyph, beam.BlueGlyph, _) = ColourGlyphs(beam.ColourGlyph, false);
            beam.GlitchParent = Node(go, "GlitchParent");
            beam.GlitchPieces = Many(3, i => QuadObject(beam.GlitchParent, "Shard" + i));
            beam.ToRecolour = Renderers(beam.InPiece, beam.OutPiece, beam.ExtendPiece, beam.RedGlyph, beam.GreenGlyph, beam.BlueGlyph);
        });
    }
}
