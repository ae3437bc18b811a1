/*
 * Holds the game's shared state as static fields and helpers around one tile grid of 253 by 253
 * tiles. The grid is laid out as 18 by 18 screens of 15 tiles whose edge rows and columns are
 * shared, and it is stored row-major at y * tileWidth + x. Beam segments ("filters") sit in a
 * parallel grid: CheckForFilterUpdate and RemoveFilterFrom queue the segments a change affects,
 * and CalculateFilterInteraction turns each queued segment's tile into an out direction and spawns
 * the next segments. Pulses live in two byte buffers that FlipPulseState swaps, and controllers,
 * hints, emitters and prism values are kept in dictionaries keyed "x|y".
 * CreateNewInitialLevelState has to run before the grid accessors are used, and saving goes
 * through three LevelStateHolder slots written with BinaryFormatter.
 */
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.Rendering.LWRP;
using Vectrosity;
using TMPro;
using System.Runtime.Serialization.Formatters.Binary;
using MessagePack;
using System.IO;

/// <summary>
/// Every member is static, so this state lives for the whole run until CreateNewInitialLevelState
/// or a setter replaces it.
/// </summary>
public class GlobalVariables
{
    /// <summary>
    /// LoadStandAlone compares this with the SaveType of save slot 0, and a save file whose slot 0
    /// carries any other value is deleted.
    /// </summary>
    public static string CurrentLoadCode = "Octothorpe1.00"; 
   
    public static bool Prologue = false;
    public static bool DisableUIToggle = false;
    public static bool InBetaMode = false;
    public static bool BetaScreenComplete = false;
    
    
    /// <summary>
    /// Language codes indexed by currLanguage. GetCurrentLanguage returns
    /// validLanguages[currLanguage], so currLanguage must stay at 0 or 1.
    /// </summary>
    public static string[] validLanguages = new string[] {"en", "lr"};    //en, lr
    public static int currLanguage = 0;

    /// <summary>
    /// Integer rectangle whose edges are inclusive: IsInBounds, IsOnScreen and IsPlacable accept x1
    /// to x2 and y1 to y2 including both ends.
    /// </summary>
    public struct RectIntSolas
    {
        public int x1, y1, x2, y2;

        public RectIntSolas(int x1, int y1, int x2, int y2)
        {
            this.x1 = x1;
            this.y1 = y1;
            this.x2 = x2;
            this.y2 = y2;
        }
    }

    /// <summary>
    /// Each screen is 15 tiles across, but neighbouring screens share one column, so screen n
    /// starts at tile 14 * n, the value held in tileWidthForScreenCalc.
    /// </summary>
    public static int screenWidthInTiles = 15; 
    
    public static int screenHeightInTiles = 15;
    
    /// <summary>
    /// Static initialisers run in declaration order. These derived sizes must therefore stay below
    /// the fields they read, because placed above them they would read zero.
    /// </summary>
    public static int tileWidthForScreenCalc = screenWidthInTiles - 1;

    public static int tileHeightforScreenCalc = screenHeightInTiles - 1;

    public static int numScreensX = 18;

    public static int numScreensY = 18;

    /// <summary>
    /// Total grid width is 15 * 18 - 17 = 253 tiles, because the 17 borders between 18 screens are
    /// shared. tileHeight works out the same way to 253.
    /// </summary>
    public static int tileWidth = (screenWidthInTiles * numScreensX) - (numScreensX - 1);

    public static int tileHeight = (screenHeightInTiles * numScreensY) - (numScreensY - 1);

    /// <summary>
    /// Middle screen index, counted from the edge: (18 - 1) / 2 = 8.5.
    /// </summary>
    public static float halfNumScreensX = (float)(numScreensX - 1) / 2.0f;

    public static float halfNumScreensY = (float)(numScreensY - 1) / 2.0f;

    /// <summary>
    /// These are screen coordinates, not tile coordinates. GetZoneAt, GetCurrentZone,
    /// GetTilePosOnScreen and the interactable navigation read currentScreenX and currentScreenY.
    /// </summary>
    public static int currentScreenX, currentScreenY, targetScreenX, targetScreenY;

    public static float joystickSpeed = 10.0f;

    public static float mouseMovementReset = 0.25f;

    public static float BaseOrthographicSize = 10f;

    /// <summary>
    /// Extra tiles beyond ScreenBounds that IsOnScreen still accepts: 8 on each side horizontally
    /// and 1 vertically.
    /// </summary>
    public static int EnableXSurroundAmount = 8;

    public static int EnableYSurroundAmount = 1;

    public static UnityEngine.Rendering.PostProcessing.ChromaticAberration AberrationSetting;
    public static float AberrationBase = 0.15f;
    public static UnityEngine.Rendering.PostProcessing.Bloom BloomSetting;
    public static Grayscale GrayscaleSetting;
    
    /// <summary>
    /// Indexed either by a COLOUR value or by a red/green/blue bit mix. Index 0 is the void colour,
    /// and 1 to 7 follow the COLOUR enum order.
    /// </summary>
    public static Color32[] colours = new Color32[] { new Color32(156, 155, 122, 255),    //void colour
                                                      new Color32(255, 000, 000, 255),    //red
                                                      new Color32(000, 255, 000, 255),    //green
                                                      new Color32(255, 255, 000, 255),    //yellow
                                                      new Color32(100, 100, 255, 255),    //blue
                                                      new Color32(255, 000, 255, 255),    //magenta
                                                      new Color32(000, 255, 255, 255),    //cyan
                                                      new Color32(255, 255, 255, 255) };  //white

    /// <summary>
    /// Uses the same indexing as colours. Entries start null, so GetColourMaterial returns null
    /// until they are assigned.
    /// </summary>
    public static Material[] colourMaterials = new Material[8] {null, null, null, null, null, null, null, null};

    public static Material fadedMaterial;
    public static Material fadeMaterial;
    public static Material glyphMaterial;
    public static Material wallMaterial;
    public static Color32 lineColour;
    public static bool fadeStarted = false;

    /// <summary>
    /// Level grid of tile values at y * tileWidth + x. GetTileAt reads it with range checks, while
    /// SetTileAt writes it without any.
    /// </summary>
    public static int[] currentLevelState;
    /// <summary>
    /// One flag per screen, at index ScreenY * numScreensX + ScreenX.
    /// </summary>
    public static bool[] visitedScreens;
    /// <summary>
    /// One flag per tile. FadeInAllPiecesAtScreen uses it so each piece fades in only once, and
    /// EnableInteractableAt turns pieces on lit tiles on instantly.
    /// </summary>
    public static bool[] litTiles;
    /// <summary>
    /// Beam segment grid parallel to currentLevelState. A null entry means the tile has no segment.
    /// </summary>
    public static Filter[] currentFilterState;
    /// <summary>
    /// Grey level that UpdateWhiteBatteryColour adds to the HUB zone colour for each active power
    /// node.
    /// </summary>
    public static int BatteryWhiteIncrease = 16;
    /// <summary>
    /// Indexed by Zone from UNKNOWN through BOSS, which gives seven entries. NONE and END have no
    /// entry here, and the HUB entry is rewritten by UpdateWhiteBatteryColour.
    /// </summary>
    public static Color32[] baseZoneColours = new Color32[] { new Color32(40,  40,  40, 255),     //Void
                                                              new Color32(055, 000, 128, 255),    //UV Blue
                                                              new Color32(000, 028, 100, 255),    //Violet Blue
                                                              new Color32(100, 014, 014, 255),    //Far Red
                                                              new Color32(028, 100, 000, 255),    //Far Green
                                                              new Color32(64,  64,  64, 255),     //Battery
                                                              new Color32(120, 070, 000, 255) };  //Tesseract

    /// <summary>
    /// Indexed by Zone like baseZoneColours, but it has only six entries and ends at HUB.
    /// </summary>
    public static Color32[] pulseZoneColours = new Color32[] { new Color32(86,  86,  86, 255),    //Void
                                                               new Color32(80, 000, 153, 255),    //UV Blue
                                                               new Color32(75, 75, 153, 255),     //Violet Blue
                                                               new Color32(208, 000, 000, 255),   //Far Red
                                                               new Color32(000, 208, 000, 255),   //Far Green
                                                               new Color32(225, 225, 225, 255) }; //Battery
    
    
    /// <summary>
    /// Eight values that are saved with each slot as whitePercent.
    /// </summary>
    public static float[] WhitePercent = new float[8];
    /// <summary>
    /// Per-screen vector lines of invalid tiles, together with their point and colour lists. All
    /// three arrays share the index ScreenY * numScreensX + ScreenX.
    /// </summary>
    public static Vectrosity.VectorLine[] invalidTiles;
    public static List<Vector3>[] invalidTileLocations;
    public static List<Color32>[] invalidTileColours;
    public static TesseractController TesseractReference;
    /// <summary>
    /// Segments waiting for CalculateFilterInteraction. CheckForFilterUpdate appends to this list,
    /// and SetRemainingFilterValue replaces it.
    /// </summary>
    public static List<Filter> filterProcessList = new List<Filter>();
    /// <summary>
    /// A segment spawned in a single direction carries distanceFromEmitter + 1.
    /// CalculateFilterInteraction stops spawning single steps once the count reaches 64.
    /// </summary>
    public static int maxFilterDistance = 64;
    /// <summary>
    /// Eight node flags. UpdateWhiteBatteryColour brightens the HUB colour by BatteryWhiteIncrease
    /// for each flag that is true.
    /// </summary>
    public static bool[] powerNodesActive = new bool[8];
    public static Location[] powerNodeLocations = new Location[] { new Location(115, 185),
                                                                   new Location(161, 227),
                                                                   new Location(231, 161),
                                                                   new Location(189, 091),
                                                                   new Location(   7, 161),
                                                                   new Location(  21, 088),
                                                                   new Location( 133,  35),
                                                                   new Location(  35,  21) };
    /// <summary>
    /// Four flags, saved as HJEMActivated. isHJEMActive reports true only when all four flags in a
    /// slot are set.
    /// </summary>
    public static bool[] HJEMActive = new bool[4];
    public static Location[] HJEMLocations = new Location[] { new Location(113, 141),
                                                              new Location(125, 141),
                                                              new Location(113, 153),
                                                              new Location(125, 153) };
    /// <summary>
    /// Each teleport piece type from 201 upward gets two entries: type t uses index (t - 201) * 2
    /// and the one after it, so 160 entries cover types 201 to 280. CreateNewInitialLevelState sets
    /// every entry to (-1, -1) to mark it empty.
    /// </summary>
    public static Location[] TeleportLocations = new Location[160];

    /// <summary>
    /// The numeric values index baseZoneColours and pulseZoneColours, and GetZoneAt casts
    /// Levels.ZoneMap entries to this type.
    /// </summary>
    public enum Zone
    {
        UNKNOWN = 0,
        INTRO = 1,
        BLUE = 2,
        RED = 3,
        GREEN = 4,
        HUB = 5,
        BOSS = 6,
        NONE = 7,
        END = 8
    }

    /// <summary>
    /// Values 1 to 7 are the sum of RED 1, GREEN 2 and BLUE 4 for each mix, for example YELLOW 3 =
    /// RED + GREEN and WHITE 7 = all three. These values index colours and colourMaterials.
    /// </summary>
    public enum COLOUR
    {
        NONE = 0,
        RED = 1,
        GREEN = 2,
        YELLOW = 3,
        BLUE = 4,
        MAGENTA = 5,
        CYAN = 6,
        WHITE = 7
    }

    /// <summary>
    /// Directions on the tile grid, where UP moves to y - 1 and DOWN to y + 1. Values 1 to 8 are
    /// single directions, and 9 to 16 are prism splits that list their outputs in order. The code
    /// tests &gt;= LEFTRIGHT to mean any split, so a value added after 16 would be treated as a
    /// split.
    /// </summary>
    public enum DIRECTION
    {
        NONE = 0,
        UP = 1,
        UPRIGHT = 2,
        RIGHT = 3,
        DOWNRIGHT = 4,
        DOWN = 5,
        DOWNLEFT = 6,
        LEFT = 7,
        UPLEFT = 8,
        LEFTRIGHT = 9,
        UPDOWN = 10,
        RIGHTLEFT = 11,
        DOWNUP = 12,
        LEFTUPRIGHT = 13,
        UPRIGHTDOWN = 14,
        RIGHTDOWNLEFT = 15,
        DOWNLEFTUP = 16
    }

    /// <summary>
    /// Tile coordinate pair, serializable for BinaryFormatter. The MessagePack keys set the field
    /// order, so renumbering them changes the serialized layout. (-1, -1) marks an unset teleport
    /// slot.
    /// </summary>
    [System.Serializable]
    [MessagePackObject()]
    public struct Location
    {
        [Key(0)]
        public int x;
        [Key(1)]
        public int y;

        public Location(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }

    /// <summary>
    /// One beam segment on one tile. It holds the direction it arrived in, the direction or split
    /// it leaves in, its colour bits and its step count from the emitter. The MessagePack keys set
    /// its serialized layout.
    /// </summary>
    [System.Serializable]
    [MessagePackObject()]
    public class Filter
    {
        /// <summary>
        /// Colour bits combined from Pulse.RED, Pulse.GREEN and Pulse.BLUE. A prism hands these
        /// bits out to its outputs one at a time.
        /// </summary>
        [Key(0)]
        public byte colour = Pulse.NOTHING;
        /// <summary>
        /// Direction of travel into this tile. A segment spawned by CalculateFilterInteraction
        /// takes its parent's outDirection here, which is how CheckForFilterUpdate later recognises
        /// downstream segments.
        /// </summary>
        [Key(1)]
        public DIRECTION inDirection;
        /// <summary>
        /// Set by CalculateFilterInteraction from the tile underneath. NONE means the beam stops
        /// here.
        /// </summary>
        [Key(2)]
        public DIRECTION outDirection;
        [Key(3)]
        public bool isPrismOut = false;
        [Key(4)]
        public int xLoc = -1;
        [Key(5)]
        public int yLoc = -1;
        /// <summary>
        /// True on a teleport tile. GetNextFilterTileLoc and GetNextFilter then step from the
        /// paired teleport location instead of from this tile.
        /// </summary>
        [Key(6)]
        public bool teleport = false;
        /// <summary>
        /// Defaults to int.MaxValue, so a segment built without the full constructor never passes
        /// the maxFilterDistance check.
        /// </summary>
        [Key(7)]
        public int distanceFromEmitter = int.MaxValue;

        /// <summary>
        /// Leaves the grid untouched. Only the full constructor registers a segment in
        /// currentFilterState.
        /// </summary>
        public Filter()
        {

        }

        /// <summary>
        /// Registers the new segment at (xLoc, yLoc) in currentFilterState, replacing whatever was
        /// there. When the colour is NOTHING it clears that tile instead. currentFilterState must
        /// already exist when this runs.
        /// </summary>
        public Filter(DIRECTION inDirection, DIRECTION outDirection, byte colour, int xLoc, int yLoc, int distanceFromEmitter)
        {
            this.inDirection = inDirection;
            this.outDirection = outDirection;
            this.colour = colour;
            this.xLoc = xLoc;
            this.yLoc = yLoc;
            this.distanceFromEmitter = distanceFromEmitter;
            if (colour == Pulse.NOTHING)
            {
                SetFilterAt(xLoc, yLoc, null);
            }
            else
            {
                SetFilterAt(xLoc, yLoc, this);
            }
        }
    }

    /// <summary>
    /// Copies a 2D level indexed [row, column] into a row-major array.
    /// </summary>
    public static int[] GetFlattenedArray(int[,] level)
    {
        int[] flattened = new int[level.GetLength(0) * level.GetLength(1)];
        for (int j = 0; j < level.GetLength(0); j++)
        {
            for (int i = 0; i < level.GetLength(1); i++)
            {
                // The row stride is tileWidth rather than the input's own width, so the input must
                // be tileWidth columns wide for each row to land in place.
                flattened[(j * tileWidth) + i] = level[j, i];
            }
        }
        return flattened;
    }

    /// <summary>
    /// Resets the per-level state from a flat tile array. It creates fresh dictionaries, visit and
    /// lit flags and invalid-tile slots, empties the navigation list and the process queue, and
    /// marks every teleport slot unset.
    /// </summary>
    public static void CreateNewInitialLevelState(int[] level, Filter[] liveFilters)
    {
        ClearAllDictionaries();
        currentLevelState = new int[level.Length];
        visitedScreens = new bool[numScreensY * numScreensX];
        // 18 * 19 = 342 slots, one row more than there are screens.
        invalidTiles = new VectorLine[numScreensX * (numScreensY + 1)];
        invalidTileLocations = new List<Vector3>[numScreensX * (numScreensY + 1)];
        invalidTileColours = new List<Color32>[numScreensX * (numScreensY + 1)];
        litTiles = new bool[level.Length];

        //Clear Interactable List
        ClearInteratableList();
        filterProcessList = new List<Filter>();
        // A liveFilters array passed in becomes the segment grid as it is. Otherwise an empty grid
        // the size of the level is made.
        if (liveFilters != null)
        {
            currentFilterState = liveFilters;
        }
        else
        {
            currentFilterState = new Filter[level.Length];
        }

        //Create Pulse States Just Once
        if (pulseState0 == null)
        {
            // The pulse buffers are built only while null, so they keep the length of the first
            // level loaded; later levels must be the same size.
            pulseState0 = new byte[level.Length];
        }

        if (pulseState1 == null)
        {
            pulseState1 = new byte[level.Length];
        }

        // Values are copied into a new array, so later edits to currentLevelState leave the
        // caller's array unchanged.
        for (int i = 0; i < level.Length; i++)
        {
            currentLevelState[i] = level[i];
        }

        // Resetting every slot to (-1, -1) lets SetTeleportLocation detect the first end of each
        // pair by checking x == -1.
        for(int i = 0; i < TeleportLocations.Length; i ++)
        {
            TeleportLocations[i] = new Location(-1, -1);
        }
    }

    public static void CheckOrientation()
    {
    }

    /// <summary>
    /// Builds a colour index by OR-ing the pulse bits and returns colours[index]. voidPulse wins
    /// over the other flags and gives index 0.
    /// </summary>
    public static Color32 GetRawColour(bool voidPulse, bool red, bool green, bool blue)
    {
        if (voidPulse)
        {
            return colours[0];
        }

        byte pulseValue = Pulse.NOTHING;
        if (red)
        {
            pulseValue |= Pulse.RED;
        }
        if (green)
        {
            pulseValue |= Pulse.GREEN;
        }
        if (blue)
        {
            pulseValue |= Pulse.BLUE;
        }

        return colours[pulseValue];
    }

    /// <summary>
    /// Uses the same bit mix as GetRawColour but returns a material. voidPulse takes precedence
    /// first, then anyPulse.
    /// </summary>
    public static Material GetColourMaterial(bool voidPulse, bool red, bool green, bool blue, bool anyPulse = false)
    {
        if (voidPulse)
        {
            return colourMaterials[(int)GlobalVariables.COLOUR.NONE];
        }

        // anyPulse returns index WHITE - 1, which is 6.
        if (anyPulse)
        {
            return colourMaterials[(int)GlobalVariables.COLOUR.WHITE - 1];
        }

        byte pulseValue = Pulse.NOTHING;
        if (red)
        {
            pulseValue |= Pulse.RED;
        }
        if (green)
        {
            pulseValue |= Pulse.GREEN;
        }
        if (blue)
        {
            pulseValue |= Pulse.BLUE;
        }

        return colourMaterials[pulseValue];
    }

    /// <summary>
    /// Indexes directly by the COLOUR value, so NONE gives entry 0.
    /// </summary>
    public static Material GetColourMaterial(COLOUR colour)
    {
        return colourMaterials[(int)colour];
    }

    /// <summary>
    /// Tests the combinations from the most bits to the fewest, so a mix wins over a single colour.
    /// </summary>
    public static COLOUR GetColourEnum(bool red, bool green, bool blue)
    {
        if (blue && green && red)
        {
            return COLOUR.WHITE;
        }
        if (blue && green)
        {
            return COLOUR.CYAN;
        }
        if (blue && red)
        {
            return COLOUR.MAGENTA;
        }
        if (green && red)
        {
            return COLOUR.YELLOW;
        }
        if (blue)
        {
            return COLOUR.BLUE;
        }
        if (green)
        {
            return COLOUR.GREEN;
        }
        // With no flag set at all, the checks fall through to RED.
        return COLOUR.RED;
    }

    /// <summary>
    /// Returns the flags in the order red, green, blue.
    /// </summary>
    public static bool[] GetColourBools(COLOUR colour)
    {
        if (colour == COLOUR.RED)
        {
            return new bool[] { true, false, false };
        }
        if (colour == COLOUR.GREEN)
        {
            return new bool[] { false, true, false };
        }
        if (colour == COLOUR.BLUE)
        {
            return new bool[] { false, false, true };
        }
        if (colour == COLOUR.YELLOW)
        {
            return new bool[] { true, true, false };
        }
        if (colour == COLOUR.MAGENTA)
        {
            return new bool[] { true, false, true };
        }
        if (colour == COLOUR.CYAN)
        {
            return new bool[] { false, true, true };
        }
        else
        {
            // Any value not matched above, including NONE and WHITE, yields all three flags true.
            return new bool[] { true, true, true };
        }

    }

    /// <summary>
    /// Emitter data keyed "x|y". ClearAllDictionaries replaces it at each new level.
    /// </summary>
    public static Dictionary<string, EmitterReceiver> emitters = new Dictionary<string, EmitterReceiver>();

    /// <summary>
    /// Dictionary.Add throws if an emitter is already registered at the same tile.
    /// </summary>
    public static void AddEmitter(int x, int y, EmitterReceiver emitter)
    {
        emitters.Add(x + "|" + y, emitter);
    }

    /// <summary>
    /// Throws KeyNotFoundException when no emitter is registered at the tile.
    /// </summary>
    public static EmitterReceiver GetEmitter(int x, int y)
    {
        return emitters[x + "|" + y];
    }

    /// <summary>
    /// Reads the emitters stored in the save slot, not the live ones. A current slot is required
    /// (CurrScreenX not -1), because GetCurrentLevelState returns null otherwise.
    /// </summary>
    public static EmitterReceiver GetEmitterFromCurrentLevelState(int x, int y)
    {
        return GlobalVariables.GetCurrentLevelState().Emitters[x + "|" + y];
    }

    /// <summary>
    /// Copies power, beat count and pulse type from saved emitters into the live ones by key. For
    /// unlocked entries it first unlocks the controller at the matching tile. Every key in
    /// newEmitters must already exist in emitters, or the indexer throws.
    /// </summary>
    public static void UpdateAllEmitters(Dictionary<string, EmitterReceiver> newEmitters)
    {
        foreach (KeyValuePair<string, EmitterReceiver> pair in newEmitters)
        {
            if (pair.Value.Unlocked)
            {
                ((EmitterController)GetInteractableControllerAt(pair.Value.X, pair.Value.Y)).UnlockEmitter();
            }
            emitters[pair.Key].CurrentPower = pair.Value.CurrentPower;
            emitters[pair.Key].BeatsSinceLastPulse = pair.Value.BeatsSinceLastPulse;
            emitters[pair.Key].PulseType = pair.Value.PulseType;
        }
    }

    /// <summary>
    /// Replaces the queue reference instead of copying the entries.
    /// </summary>
    public static void SetRemainingFilterValue(List<Filter> filterProcesses)
    {
        filterProcessList = filterProcesses;
    }

    /// <summary>
    /// Swaps the double buffer. The buffer that was current is zeroed along with its prism
    /// dictionary and becomes the write target, while data written with currentPulseState false
    /// becomes current. For example, with buffer 0 current a step writes buffer 1; this call then
    /// clears buffer 0 and makes buffer 1 current.
    /// </summary>
    public static void FlipPulseState()
    {
        if (isPulseState0)
        {
            System.Array.Clear(pulseState0, 0, pulseState0.Length);
            prevPrismValue0.Clear();
            isPulseState0 = false;
        }
        else
        {
            System.Array.Clear(pulseState1, 0, pulseState1.Length);
            prevPrismValue1.Clear();
            isPulseState0 = true;
        }
    }

    /// <summary>
    /// currentPulseState true writes the current buffer and false writes the other one; comparing
    /// it with isPulseState0 picks pulseState0 or pulseState1. There is no bounds check.
    /// </summary>
    public static void SetPulseAt(int x, int y, byte pulseDetails, bool currentPulseState = true)
    {
        if (isPulseState0 == currentPulseState)
        {
            pulseState0[(y * tileWidth) + x] = (byte)(Pulse.NOTHING | pulseDetails);
        }
        else
        {
            pulseState1[(y * tileWidth) + x] = (byte)(Pulse.NOTHING | pulseDetails);
        }
    }

    /// <summary>
    /// Chooses the buffer the same way SetPulseAt does.
    /// </summary>
    public static byte GetPulseAt(int x, int y, bool currentPulseState = true)
    {
        if (isPulseState0 == currentPulseState)
        {
            return pulseState0[(y * tileWidth) + x];
        }
        else
        {
            return pulseState1[(y * tileWidth) + x];
        }
    }

    /// <summary>
    /// Masks with Pulse.COLOUR_ONLY so any bits outside the colour are dropped before indexing
    /// colours.
    /// </summary>
    public static Color32 GetPulseColour(byte pulse)
    {
        return colours[pulse & Pulse.COLOUR_ONLY];
    }

    /// <summary>
    /// Always reads the current buffer, whatever was written to the other one.
    /// </summary>
    public static Color32 GetPulseColourAt(int x, int y)
    {
        int colourIndex;
        if (isPulseState0)
        {
            colourIndex = pulseState0[(y * tileWidth) + x] & Pulse.COLOUR_ONLY;
        }
        else
        {
            colourIndex = pulseState1[(y * tileWidth) + x] & Pulse.COLOUR_ONLY;
        }
        return colours[colourIndex];
    }

    /// <summary>
    /// Boss phases 0 to 3 each turn one screen into BOSS: (5,0), (4,2), (5,2) and (3,1)
    /// respectively.
    /// </summary>
    public static Zone GetZoneAt(int ScreenX, int ScreenY)
    {
        switch (CurrentBossPhase)
        {
            case 0:
                if (ScreenX == 5 && ScreenY == 0)
                {
                    return Zone.BOSS;
                }
                break;
            case 1:
                if (ScreenX == 4 && ScreenY == 2)
                {
                    return Zone.BOSS;
                }
                break;
            case 2:
                if (ScreenX == 5 && ScreenY == 2)
                {
                    return Zone.BOSS;
                }
                break;
            case 3:
                if (ScreenX == 3 && ScreenY == 1)
                {
                    return Zone.BOSS;
                }
                break;
        }
        // Any other phase, including the default 4, reads Levels.ZoneMap, which is indexed
        // [ScreenY, ScreenX].
        return (Zone)Levels.ZoneMap[ScreenY, ScreenX];
    }

    /// <summary>
    /// Looks up baseZoneColours by zone number, which has entries only for zones UNKNOWN to BOSS.
    /// </summary>
    public static void ChangeZoneColour(int ScreenX, int ScreenY)
    {
        int zone = (int)GetZoneAt(ScreenX, ScreenY);
        BaseGooColour = baseZoneColours[zone];
    }

    public static Zone GetCurrentZone()
    {
        return GetZoneAt(currentScreenX, currentScreenY);
    }

    /// <summary>
    /// Marks a screen as visited, sending the analytics event only the first time, and clears a
    /// mask in the current save slot when one exists. The null check only logs, so visitedScreens
    /// must exist before this call.
    /// </summary>
    public static void SetVisitedAt(int ScreenX, int ScreenY)
    {
        if (visitedScreens == null)
        {
            Debug.LogError("visitedScreens should have been created by now!");
        }

        // Checked before the flag is set, so the event fires once per screen.
        if (!visitedScreens[(ScreenY * numScreensX) + ScreenX])
        {
            UnityAnalytics.SendLevelActivated(ScreenX, ScreenY, BarsTaken);
        }
        visitedScreens[(ScreenY * numScreensX) + ScreenX] = true;

        LevelStateHolder lsh = GetCurrentLevelState();
        if (lsh != null)
        {
            lsh.clearMaskAt(ScreenX, ScreenY, 2);
        }
    }

    public static bool GetVisitedAt(int ScreenX, int ScreenY)
    {
        if (visitedScreens == null)
        {
            Debug.LogError("visitedScreens should have been created by now!");
        }

        // Screens outside the 18 by 18 range return false instead of throwing.
        if (ScreenX < 0 || ScreenX >= numScreensX || ScreenY < 0 || ScreenY >= numScreensY)
        {
            return false;
        }
        return visitedScreens[(ScreenY * numScreensX) + ScreenX];
    }

    /// <summary>
    /// Stores the given array itself.
    /// </summary>
    public static void SetVisited(bool[] visited)
    {
        visitedScreens = visited;
    }

    /// <summary>
    /// Lit state of one tile. There is no bounds check.
    /// </summary>
    public static bool GetVisitedByTileAt(int tileX, int tileY)
    {
        return litTiles[(tileY * tileWidth) + tileX];
    }

    public static void SetVisitedByTileAt(int tileX, int tileY, bool lit = true)
    {
        litTiles[(tileY * tileWidth) + tileX] = lit;
    }

    public static void SetVisitedByTile(bool[] lit)
    {
        litTiles = lit;
    }

    /// <summary>
    /// On first use for a screen it creates the vector line with its point and colour lists. Every
    /// call, including the first, then appends to those same lists.
    /// </summary>
    public static void AddInvalidTileTo(int ScreenX, int ScreenY, List<Vector3> lines, List<Color32> colours)
    {
        int index = (ScreenY * numScreensX) + ScreenX;
        if (invalidTiles[index] == null)
        {
            invalidTileLocations[index] = new List<Vector3>();
            invalidTileColours[index] = new List<Color32>();
            invalidTiles[index] = new VectorLine("InvalidLines", invalidTileLocations[index], 5f, LineType.Discrete);
        }
        invalidTileLocations[index].AddRange(lines);
        invalidTileColours[index].AddRange(colours);
    }

    /// <summary>
    /// Applies the stored colours and draws that screen's line. The slot must already have been
    /// created by AddInvalidTileTo.
    /// </summary>
    public static void DrawInvalidTilesAt(int ScreenX, int ScreenY)
    {
        invalidTiles[(ScreenY * numScreensX) + ScreenX].SetColors(invalidTileColours[(ScreenY * numScreensX) + ScreenX]);
        invalidTiles[(ScreenY * numScreensX) + ScreenX].Draw3D();
    }

    /// <summary>
    /// Draws every created line once and then hides it. EnableInvalidTilesAt shows the lines near a
    /// screen later.
    /// </summary>
    public static void DrawAllInvalidTiles()
    {
        for (int i = 0; i < invalidTiles.Length; i++)
        {
            if (invalidTiles[i] != null)
            {
                invalidTiles[i].SetColors(invalidTileColours[i]);
                invalidTiles[i].Draw3D();
                invalidTiles[i].active = false;
            }
        }
    }

    /// <summary>
    /// Toggles the lines of the screen and its eight neighbours. Each neighbour's flat index is
    /// checked only against 0 and the array length, and empty slots are skipped.
    /// </summary>
    public static void EnableInvalidTilesAt(int ScreenX, int ScreenY, bool enable)
    {
        if ((ScreenY * numScreensX) + (ScreenX - 1) > -1 && invalidTiles[(ScreenY * numScreensX) + (ScreenX - 1)] != null)
        {
            invalidTiles[(ScreenY * numScreensX) + (ScreenX - 1)].active = enable;
        }
        if (invalidTiles[(ScreenY * numScreensX) + ScreenX] != null)
        {
            invalidTiles[(ScreenY * numScreensX) + ScreenX].active = enable;
        }
        if ((ScreenY * numScreensX) + (ScreenX + 1) < invalidTiles.Length && invalidTiles[(ScreenY * numScreensX) + (ScreenX + 1)] != null)
        {
            invalidTiles[(ScreenY * numScreensX) + (ScreenX + 1)].active = enable;
        }
        if (((ScreenY - 1) * numScreensX) + ScreenX > -1 && invalidTiles[((ScreenY - 1) * numScreensX) + ScreenX] != null)
        {
            invalidTiles[((ScreenY - 1) * numScreensX) + ScreenX].active = enable;
        }
        if (((ScreenY + 1) * numScreensX) + ScreenX < invalidTiles.Length && invalidTiles[((ScreenY + 1) * numScreensX) + ScreenX] != null)
        {
            invalidTiles[((ScreenY + 1) * numScreensX) + ScreenX].active = enable;
        }
        if (((ScreenY - 1) * numScreensX) + (ScreenX - 1) > -1 && invalidTiles[((ScreenY - 1) * numScreensX) + (ScreenX - 1)] != null)
        {
            invalidTiles[((ScreenY - 1) * numScreensX) + (ScreenX - 1)].active = enable;
        }
        if (((ScreenY - 1) * numScreensX) + (ScreenX + 1) > -1 && invalidTiles[((ScreenY - 1) * numScreensX) + (ScreenX + 1)] != null)
        {
            invalidTiles[((ScreenY - 1) * numScreensX) + (ScreenX + 1)].active = enable;
        }
        if (((ScreenY + 1) * numScreensX) + (ScreenX - 1) < invalidTiles.Length && invalidTiles[((ScreenY + 1) * numScreensX) + (ScreenX - 1)] != null)
        {
            invalidTiles[((ScreenY + 1) * numScreensX) + (ScreenX - 1)].active = enable;
        }
        if (((ScreenY + 1) * numScreensX) + (ScreenX + 1) < invalidTiles.Length && invalidTiles[((ScreenY + 1) * numScreensX) + (ScreenX + 1)] != null)
        {
            invalidTiles[((ScreenY + 1) * numScreensX) + (ScreenX + 1)].active = enable;
        }
    }

    public static int PowerDrainPerPulse = 20;
    public static int PowerGainPerPulse = 35;

    public static int TrailScaling = 1;
    public static float CursorLerpSpeed = 1 / 1000000000000000f;
    public static float CursorLockSpeed = 1 / 100000f;
    public static float PieceThrobSpeed = 0.0025f;

    /// <summary>
    /// Reads baseZoneColours, so it must stay declared after that array: static initialisers run
    /// top to bottom, and placed earlier it would meet a null array.
    /// </summary>
    public static UnityEngine.Color32 BaseGooColour = baseZoneColours[(int)Zone.INTRO];
    public static UnityEngine.Color32 PulseGooColour = pulseZoneColours[(int)Zone.INTRO];

    public static float UnlockShaderStartTime = float.MinValue;
    public static float UnlockShaderRadius = 10.0f;
    public static float UnlockShaderPercent = 10.0f;
    public static Vector2 UnlockShaderLocation = Vector2.zero;

    public static float DistortTime = 0f;
    public static float DistortAmount = 0f;

    public static float FastForwardAmount = 0.0f;

    public static bool FadeFastForwardAmount = false;

    public static bool BlockFastForward = false;

    /// <summary>
    /// True while pulseState0 is the current buffer. Every buffer accessor compares its
    /// currentPulseState argument with this flag.
    /// </summary>
    private static bool isPulseState0 = true;

    /// <summary>
    /// Each buffer is indexed y * tileWidth + x, like the level grid.
    /// </summary>
    public static byte[] pulseState0, pulseState1;

    /// <summary>
    /// Prism values keyed "x|y", one dictionary per pulse buffer. FlipPulseState clears the
    /// dictionary of the buffer it empties.
    /// </summary>
    public static Dictionary<string, int> prevPrismValue0, prevPrismValue1;

    public static float FactoryNoiseFrequency = 0.0001f;

    public static float BaseGlitchFrequency = -1.0f;

    public static float GlitchFrequency = 0.0005f;

    public static float GlitchSeverity = 0.005f;

    /// <summary>
    /// Tiles, stored as "x|y" keys, whose pulse is marked for splitting.
    /// </summary>
    private static HashSet<string> needsSplitting = new HashSet<string>();

    public static int QualitySetting = 0;

    public static int BloomLevel = 0;

    public static int AberationLevel = 0;

    public static int SurroundLevel = 0;

    /// <summary>
    /// Appended to Application.persistentDataPath, hence the leading slash.
    /// </summary>
    private static string FILE_NAME = "/Dorch.sav";

    private static string FILE_NAME_PROLOGUE = "/DorchPrologue.sav";

    /// <summary>
    /// Save slot (0 to 2) that GetCurrentLevelState, SetCurrentScreen and the related calls use.
    /// </summary>
    public static int STATE_NUMBER = 0;


    public static int MusicLevel = 8;

    public static int SoundLevel = 9;

    public static float VolumeMultiplier = 0.11112f;

    public static bool PlayExplosionSound = true;

    /// <summary>
    /// Three save slots, where null means the slot is empty.
    /// </summary>
    private static LevelStateHolder[] saveStates = new LevelStateHolder[3];

    public static bool PauseMenuOpen = false;

    public static bool BlockCursor = false;

    public static bool cursorOverrideOff = false;

    public static bool TesseractEvent = false;

    public static bool GlitchEnabled = true;

    public static bool CameraShakeEnabled = true;

    public static bool GooFlashDisabled = false;

    public static bool VHSDisabled = false;

    public static bool DragClickDisabled = false;

    public static bool FilterNoisePlayed = false, MirrorFlipNoisePlayed = false, DoorOnNoisePlayed = false, DoorOffNoisePlayed = false;

    public static Location[] BossGlitchLocations = new Location[8];

    /// <summary>
    /// Phase 4 matches none of the boss cases in GetZoneAt, so no screen is overridden.
    /// </summary>
    public static int CurrentBossPhase = 4;

    /// <summary>
    /// AddActionToUndoList records nothing while this value is below 4.
    /// </summary>
    public static int CurrentGamePhase = 4;

    public static bool HintsActivated = false;
    public static bool[] TreesEnabled = new bool[] { false, false, false };

    public static bool TesseractDead = false;

    /// <summary>
    /// BarsTaken is passed to the analytics event on a screen's first visit and is saved with each
    /// slot.
    /// </summary>
    public static int BarsTaken = 0, CurrentSample = 0;

    public static string LockCombination = "----";

    /// <summary>
    /// The newest action is at the end. AddActionToUndoList keeps at most 50 entries.
    /// </summary>
    public static LinkedList<PlayerAction> UndoList = new LinkedList<PlayerAction>();

    /// <summary>
    /// A recorded move or click. For MOVE, (x1, y1) is where the piece ended up and (x2, y2) is
    /// where it came from; CLICK uses only (x1, y1).
    /// </summary>
    public struct PlayerAction
    {
        public ACTION_TYPE action;
        public int x1, y1, x2, y2;

        public enum ACTION_TYPE
        {
            MOVE,
            CLICK
        }

        public PlayerAction(ACTION_TYPE action, int x1, int y1, int x2, int y2)
        {
            this.action = action;
            this.x1 = x1;
            this.y1 = y1;
            this.x2 = x2;
            this.y2 = y2;
        }
    }

    public static float HintDelay = 150f;

    public static bool[] HintSwapTriggered = new bool[10];

    public static AudioController AC;

    public static HintIconController HintIconControl;

    public static GameObject TreeIndicator;

    /// <summary>
    /// Changes by one on every EnableInteractableAt call for a tile that has a controller, whatever
    /// the controller's previous state was.
    /// </summary>
    public static int numInteractableActive = 0;

    /// <summary>
    /// Controllers keyed by "x|y". GetInteractableControllerKeyAt builds the same key.
    /// </summary>
    private static Dictionary<string, InteractableController> interactableReferences;

    private static Dictionary<string, HintShotController> hintReferences;

    private static Dictionary<string, FilterBeamController> filterControllerReferences;

    public static float perTileInput = 0.0f;

    public static float perTileMoveDelay = 0.25f;

    public static float baseTileMoveDelay = 0.25f;

    public static float nextTileInput = 0;

    public static float nextTileDelay = 0.25f;

    public static UnityEngine.Vector3 BaseCameraPositon, CameraModifier;

    public static UnityEngine.Rendering.LWRP.LightweightRenderPipelineAsset[] qualityAssets;

    /// <summary>
    /// Bounds is used by IsInBounds, and ScreenBounds by IsOnScreen and IsPlacable.
    /// </summary>
    public static RectIntSolas Bounds;
    public static RectIntSolas ScreenBounds;

    /// <summary>
    /// Shared between SaveStandAlone and the save thread. A new stream is created only after any
    /// previous save thread has been joined.
    /// </summary>
    private static MemoryStream memStream;
    private static Thread saveThread;

    private static byte[] saveBytes;

    /// <summary>
    /// Multicast hooks that other code subscribes to. ChangeVolume is managed through
    /// AddToVolumeEvent and RemoveFromVolumeEvent.
    /// </summary>
    public delegate void ActuateDoorEvent(int actuator);
    public delegate void CheckDoorOpen();
    public delegate void LightChangeEvent(bool lightsOut);
    public delegate void VolumeEvent(float volume);
    public delegate void PulseEvent();
    public delegate void TesseractLiveEvent(Location location);
    public delegate void CheckTesseractEvent();
    public delegate void DisableUIEvent(bool disable);
    public static ActuateDoorEvent ActuateDoors;
    public static CheckDoorOpen CheckDoors;
    public static PulseEvent ActivateHalfSpeedPulse, ActivatePulse;
    public static LightChangeEvent TriggerLights;
    public static TesseractLiveEvent TriggerTesseractLive;
    public static CheckTesseractEvent CheckTesseract;
    public static DisableUIEvent DisableUI;
    public static VolumeEvent ChangeVolume;

    public static void AddToVolumeEvent(VolumeEvent ve)
    {
        ChangeVolume += ve;
    }

    public static void RemoveFromVolumeEvent(VolumeEvent ve)
    {
        ChangeVolume -= ve;
    }

    /// <summary>
    /// Starts from the red channel of the UNKNOWN colour (40) and adds 16 per active node, then
    /// writes that grey into the HUB slot. With 3 active nodes this gives 40 + 48 = 88, and with
    /// all 8 it gives 168.
    /// </summary>
    public static void UpdateWhiteBatteryColour()
    {
        int colour = baseZoneColours[(int)Zone.UNKNOWN].r;
        foreach (bool active in powerNodesActive)
        {
            if (active)
            {
                colour += BatteryWhiteIncrease;
            }
        }
        baseZoneColours[(int)Zone.HUB] = new Color32((byte)colour, (byte)colour, (byte)colour, 255);
    }

    /// <summary>
    /// Stores the level, and applies it at once when a game controller is registered.
    /// </summary>
    public static void SetSurroundLevel(int level)
    {
        SurroundLevel = level;
        if(GC != null)
        {
            GC.SetSurroundType(level);
        }
    }

    /// <summary>
    /// Pieces that can be clicked or dragged. GetNextInteractableFromList and
    /// GetPrevInteractableFromList search this list.
    /// </summary>
    public static List<InteractableController> ActiveInteractables = new List<InteractableController>();
    /// <summary>
    /// -1 while the list is empty, 0 otherwise.
    /// </summary>
    private static int currentICListPosition = 0;

    /// <summary>
    /// Swaps in new empty dictionaries instead of clearing the old ones, so any reference taken
    /// before the reset still holds the old contents.
    /// </summary>
    private static void ClearAllDictionaries()
    {
        emitters = new Dictionary<string, EmitterReceiver>();
        prevPrismValue0 = new Dictionary<string, int>();
        prevPrismValue1 = new Dictionary<string, int>();
        interactableReferences = new Dictionary<string, InteractableController>();
        hintReferences = new Dictionary<string, HintShotController>();
        filterControllerReferences = new Dictionary<string, FilterBeamController>() ;
    }

    //add to list
    public static void AddInteractableToList(InteractableController item)
    {
        ActiveInteractables.Add(item);
        if(currentICListPosition == -1)
        {
            currentICListPosition = 0;
        }
    }

    //remove from list
    public static void RemoveIteractableFromList(InteractableController item)
    {
        // Setting -1 when the list empties matches the marker that ClearInteratableList sets.
        ActiveInteractables.Remove(item);
        if(ActiveInteractables.Count == 0)
        {
            currentICListPosition = -1;
        }
    }

    //clear the list
    public static void ClearInteratableList()
    {
        ActiveInteractables.Clear();
        currentICListPosition = -1;
    }

    //get next item
    public static InteractableController GetNextInteractableFromList(int x, int y)
    {
        // Picks the next piece in reading order on the current screen. Tiles are ranked by x + y *
        // tileWidth, and the smallest position after (x, y) wins. For example, on screen 0 from
        // (5,3), at position 764, pieces at (2,3) = 761, (9,3) = 768 and (1,4) = 1013 give (9,3).
        // Returns null when no piece is on the screen.
        InteractableController closestIC = null, firstIC = null;
        int currPosition = x + (y * GlobalVariables.tileWidth);
        int itrPosition;
        int dis = int.MaxValue, first = int.MaxValue;
        foreach (InteractableController ic in ActiveInteractables)
        {
            // The current screen's tile range runs from 14 * screen to 14 * screen + 14 inclusive;
            // screen 2, for example, covers tiles 28 to 42.
            if (ic.TileX >= (GlobalVariables.screenWidthInTiles * GlobalVariables.currentScreenX) - GlobalVariables.currentScreenX &&
               ic.TileX <= (GlobalVariables.screenWidthInTiles * (GlobalVariables.currentScreenX + 1)) - GlobalVariables.currentScreenX - 1 &&
               ic.TileY >= (GlobalVariables.screenHeightInTiles * GlobalVariables.currentScreenY) - GlobalVariables.currentScreenY &&
               ic.TileY <= (GlobalVariables.screenHeightInTiles * (GlobalVariables.currentScreenY + 1)) - GlobalVariables.currentScreenY - 1)
            {
                itrPosition = ic.TileX + ic.TileY * GlobalVariables.tileWidth;
                // A piece at exactly (x, y) has distance 0 and is never chosen as next.
                if (itrPosition - currPosition > 0 && itrPosition - currPosition < dis)
                {
                    closestIC = ic;
                    dis = itrPosition - currPosition;
                }
                if (itrPosition < first)
                {
                    firstIC = ic;
                    first = itrPosition;
                }
            }
        }

        // When no piece lies later, it wraps to the first one: from (1,4) in the example, the
        // result is (2,3).
        if (closestIC == null && firstIC != null)
        {
            return firstIC;
        }
        else
        {
            return closestIC;
        }
    }

    public static InteractableController GetPrevInteractableFromList(int x, int y)
    {
        // Mirror of GetNextInteractableFromList. It picks the nearest piece before (x, y) in
        // reading order and wraps to the last piece on the screen when none comes before.
        InteractableController closestIC = null, lastIC = null;
        int currPosition = x + (y * GlobalVariables.tileWidth);
        int itrPosition;
        int dis = int.MinValue, last = int.MinValue;
        foreach (InteractableController ic in ActiveInteractables)
        {
            if (ic.TileX >= (GlobalVariables.screenWidthInTiles * GlobalVariables.currentScreenX) - GlobalVariables.currentScreenX &&
                ic.TileX <= (GlobalVariables.screenWidthInTiles * (GlobalVariables.currentScreenX + 1)) - GlobalVariables.currentScreenX - 1 &&
                ic.TileY >= (GlobalVariables.screenHeightInTiles * GlobalVariables.currentScreenY) - GlobalVariables.currentScreenY &&
                ic.TileY <= (GlobalVariables.screenHeightInTiles * (GlobalVariables.currentScreenY + 1)) - GlobalVariables.currentScreenY - 1)
            {
                itrPosition = ic.TileX + ic.TileY * GlobalVariables.tileWidth;
                if (itrPosition - currPosition < 0 && itrPosition - currPosition > dis)
                {
                    closestIC = ic;
                    dis = itrPosition - currPosition;
                }
                if (itrPosition > last)
                {
                    lastIC = ic;
                    last = itrPosition;
                }
            }
        }
        if (closestIC == null && lastIC != null)
        {
            return lastIC;
        }
        else
        {
            return closestIC;
        }
    }

    //overlay override for deactivating the game when it's on
    public static GameController GC = null;

    public static void SetGameController(GameController liveGC)
    {
        GC = liveGC;
    }

    public static void UnsetGameController()
    {
        GC = null;
    }

    /// <summary>
    /// Pauses the game when a controller is registered; otherwise it only logs.
    /// </summary>
    public static void OverlayEventCaptured()
    {
        Debug.Log("OverlayEventCaptured()");
        if (GC != null)
        {
            Debug.Log("gc != null");
            GC.PauseGame();
        }
    }

    /// <summary>
    /// which indexes both TreesEnabled and the indicator's child transforms, so it must be 0 to 2
    /// and follow the child order.
    /// </summary>
    public static void SetTreeIndicator(int which, bool state)
    {
        TreesEnabled[which] = state;
        TreeIndicator.transform.GetChild(which).gameObject.SetActive(state);
    }

    /// <summary>
    /// Does nothing before game phase 4.
    /// </summary>
    public static void AddActionToUndoList(PlayerAction.ACTION_TYPE action, int x1, int y1, int x2 = -1, int y2 = -1)
    {
        if(CurrentGamePhase < 4)
        {
            return;
        }

        // At 50 stored entries the oldest one is dropped before the new one is added, so the list
        // never exceeds 50.
        if(UndoList.Count == 50)
        {
            UndoList.RemoveFirst();
        }
        UndoList.AddLast(new PlayerAction(action, x1, y1, x2, y2));
    }

    /// <summary>
    /// Reverts the newest action and then removes it, returning false when the list is empty. A
    /// CLICK is replayed by clicking the same piece again, and a MOVE is reverted by moving the
    /// piece back.
    /// </summary>
    public static bool PerformUndoAction()
    {
        if(UndoList.Last == null)
        {
            return false;
        }

        PlayerAction outAction = UndoList.Last.Value;

        if(outAction.action == PlayerAction.ACTION_TYPE.CLICK)
        {
            InteractableController ic = GetInteractableControllerAt(outAction.x1, outAction.y1);
            ic.ClickPiece();
            CheckForFilterUpdate(outAction.x1, outAction.y1, true);
        }
        else if (outAction.action == PlayerAction.ACTION_TYPE.MOVE)
        {
            //Move piece back to the old location
            InteractableController ic = GetInteractableControllerAt(outAction.x1, outAction.y1);
            // Tile y grows downward while world y grows upward, so the world position uses -y.
            ic.BaseLocation = new Vector3(outAction.x2, -outAction.y2, ic.BaseLocation.z);
            ic.VisibleLocation = ic.BaseLocation;
            ic.TileX = outAction.x2;
            ic.TileY = outAction.y2;
            // The tile value is moved back first and the source tile then set to 0.
            SetTileAt(outAction.x2, outAction.y2, GetTileAt(outAction.x1, outAction.y1));
            SetTileAt(outAction.x1, outAction.y1, 0);

            // addToUndo is false so the undo is not itself recorded as a new move.
            MoveInteractableController(outAction.x1, outAction.y1, outAction.x2, outAction.y2, false);

            // Both the old and the new tile are rechecked, so beams through either position are
            // recomputed.
            CheckForFilterUpdate(outAction.x1, outAction.y1, false);
            CheckForFilterUpdate(outAction.x2, outAction.y2, false);
        }

        FastForwardAmount = 0.003f;
        FadeFastForwardAmount = true;

        AC.PlayUndoNoise();
        // The entry is removed only after it has been replayed.
        UndoList.RemoveLast();
        return true;
    }

    public static void ClearUndoList()
    {
        UndoList.Clear();
    }

    public static string GetCurrentLanguage()
    {
        return validLanguages[currLanguage];
    }

    /// <summary>
    /// Maps teleport piece type t to (t - 201) * 2, the first of its two slots; for example, 201
    /// maps to 0 and 203 to 4.
    /// </summary>
    private static int AlignPieceTypeToTeleportArray(int pieceType)
    {
        pieceType -= 201;
        pieceType *= 2;
        return pieceType;
    }

    /// <summary>
    /// The first location seen for a type fills the even slot and any later one fills the odd slot,
    /// so a third call overwrites the second.
    /// </summary>
    public static void SetTeleportLocation(int x, int y, int pieceType)
    {
        pieceType = AlignPieceTypeToTeleportArray(pieceType);

        if (TeleportLocations[pieceType].x == -1)
        {
            TeleportLocations[pieceType] = new Location(x, y);
        }
        else
        {
            TeleportLocations[pieceType + 1] = new Location(x, y);
        }
    }

    /// <summary>
    /// Returns the other end of the pair: the odd slot when (x, y) is the even slot's location,
    /// otherwise the even slot. When only one end has been placed, asking from that end returns
    /// (-1, -1).
    /// </summary>
    public static Location GetTeleportOutput(int x, int y, int pieceType)
    {
        pieceType = AlignPieceTypeToTeleportArray(pieceType);
        if (TeleportLocations[pieceType].x == x && TeleportLocations[pieceType].y == y)
        {
            return TeleportLocations[pieceType + 1];
        }
        else
        {
            return TeleportLocations[pieceType];
        }
    }

    private static int AlignPieceTypeToDoorButtonArray(int pieceType)
    {
        return pieceType;
    }

    private static void SetButtonLocation(int x, int y, int pieceType)
    {
        pieceType = AlignPieceTypeToDoorButtonArray(pieceType);
    }

    public static void SetBounds(RectIntSolas bounds)
    {
        Bounds = bounds;
    }

    public static void SetScreenBounds(RectIntSolas screenBounds)
    {
        ScreenBounds = screenBounds;
    }

    /// <summary>
    /// All four edges are inclusive.
    /// </summary>
    public static bool IsInBounds(int x, int y)
    {
        return x >= Bounds.x1 && x <= Bounds.x2 && y >= Bounds.y1 && y <= Bounds.y2;

    }

    /// <summary>
    /// Like IsPlacable, but widened by EnableXSurroundAmount (8) to the left and right and by
    /// EnableYSurroundAmount (1) up and down.
    /// </summary>
    public static bool IsOnScreen(int x, int y)
    {
        return x >= ScreenBounds.x1 - EnableXSurroundAmount && x <= ScreenBounds.x2 + EnableXSurroundAmount && y >= ScreenBounds.y1 - EnableYSurroundAmount && y <= ScreenBounds.y2 + EnableYSurroundAmount;
    }

    /// <summary>
    /// Exactly the inclusive ScreenBounds, with no margin.
    /// </summary>
    public static bool IsPlacable(int x, int y)
    {
        return x >= ScreenBounds.x1 && x <= ScreenBounds.x2 && y >= ScreenBounds.y1 && y <= ScreenBounds.y2;
    }

    /// <summary>
    /// -1 marks any tile off the grid. The catch turns any other failure, such as a grid not yet
    /// created, into -1 as well.
    /// </summary>
    public static int GetTileAt(int x, int y)
    {
        try
        {
            if (x < 0 || y < 0)
            {
                return -1;
            }

            if (x >= GlobalVariables.tileWidth || y >= GlobalVariables.tileHeight)
            {
                return -1;
            }

            return currentLevelState[(y * tileWidth) + x];
        }
        catch(System.Exception)
        {
            return -1;
        }
    }

    /// <summary>
    /// Prism tiles are values 111 to 119, and a placed tile that is not a prism is always valid.
    /// For a prism, every orthogonal neighbour that is also a prism is told InvalidAdjacent and the
    /// result is false. All four sides are checked, so each offending neighbour is flagged;
    /// off-grid neighbours read -1 and never count.
    /// </summary>
    public static bool ValidPrismPosition(int prevTileValue, int x, int y)
    {
        int tileValue = prevTileValue;
        bool valid = true;

        if(tileValue <= 110 || tileValue >= 120)
        {
            return true;
        }

        tileValue = GetTileAt(x, y - 1);
        if (tileValue > 110 && tileValue < 120)
        {
            GetInteractableControllerAt(x, y - 1).InvalidAdjacent();
            valid = false;
        }
        tileValue = GetTileAt(x + 1, y);
        if (tileValue > 110 && tileValue < 120)
        {
            GetInteractableControllerAt(x + 1, y).InvalidAdjacent();
            valid = false;
        }
        tileValue = GetTileAt(x, y + 1);
        if (tileValue > 110 && tileValue < 120)
        {
            GetInteractableControllerAt(x, y + 1).InvalidAdjacent();
            valid = false;
        }
        tileValue = GetTileAt(x - 1, y);
        if (tileValue > 110 && tileValue < 120)
        {
            GetInteractableControllerAt(x - 1, y).InvalidAdjacent();
            valid = false;
        }

        return valid;
    }

    /// <summary>
    /// The menu, settings, intro and pause maps are indexed [y, x], and these getters do no bounds
    /// checks.
    /// </summary>
    public static int GetMenuTileAt(int x, int y)
    {
        return Levels.MenuMap[y, x];
    }

    public static int GetSettingsTileAt(int x, int y)
    {
        return Levels.SettingsMap[y, x];
    }

    public static int GetSettings2TileAt(int x, int y)
    {
        return Levels.SettingsMap2[y, x];
    }

    public static int GetFirstIntroTileAt(int x, int y)
    {
        return Levels.FirstIntroMap[y, x];
    }

    public static int GetPauseTileAt(int x, int y)
    {
        return Levels.PauseMap[y, x];
    }

    public static int GetBetaPt1TileAt(int x, int y)
    {
        return Levels.IntroMap1[y, x];
    }

    /// <summary>
    /// No bounds check, unlike GetTileAt.
    /// </summary>
    public static void SetTileAt(int x, int y, int tileType)
    {
        currentLevelState[(y * tileWidth) + x] = tileType;
    }

    public static void SetFilterAt(int x, int y, Filter filter)
    {
        currentFilterState[(y * tileWidth) + x] = filter;

    }

    /// <summary>
    /// Returns null for tiles off the grid, so callers can probe neighbours without their own range
    /// checks.
    /// </summary>
    public static Filter GetFilterAt(int x, int y)
    {
        if(x < 0 || y < 0 || x >= tileWidth || y >= tileHeight)
        {
            return null;
        }
        return currentFilterState[(y * tileWidth) + x];
    }

    public static int GetTileWidth()
    {
        return tileWidth;
    }

    public static int GetTileHeight()
    {
        return tileHeight;
    }

    /// <summary>
    /// Converts to coordinates within the current screen by subtracting the screen origin 14 *
    /// screen. For example, tile (30, 16) on screen (2, 1) has origin (28, 14) and gives (2, 2).
    /// </summary>
    public static Location GetTilePosOnScreen(int tileX, int tileY)
    {
        return new Location(tileX - ((currentScreenX * screenWidthInTiles) - currentScreenX), tileY - ((currentScreenY * screenHeightInTiles) - currentScreenY));
    }

    /// <summary>
    /// Reads the prism dictionary of the chosen buffer; -1 means no value is stored.
    /// </summary>
    public static int GetPrevPrismValue(int tileX, int tileY, bool currentState = true)
    {
        string key = tileX + "|" + tileY;
        if(isPulseState0 == currentState)
        {
            if (prevPrismValue0.ContainsKey(key))
            {
                return prevPrismValue0[tileX + "|" + tileY];
            }
        }
        else
        {
            if (prevPrismValue1.ContainsKey(key))
            {
                return prevPrismValue1[tileX + "|" + tileY];
            }
        }
        
        return -1;
    }

    /// <summary>
    /// Adds or overwrites the tile's value in the chosen buffer's dictionary.
    /// </summary>
    public static void SetPrevPrismValue(int tileX, int tileY, int tileValue, bool currentState = true)
    {
        string key = tileX + "|" + tileY;
        if(isPulseState0 == currentState)
        {
            if (!prevPrismValue0.ContainsKey(key))
            {
                prevPrismValue0.Add(key, tileValue);
            }
            else
            {
                prevPrismValue0[key] = tileValue;
            }
        }
        else
        {
            if (!prevPrismValue1.ContainsKey(key))
            {
                prevPrismValue1.Add(key, tileValue);
            }
            else
            {
                prevPrismValue1[key] = tileValue;
            }
        }
    }

    /// <summary>
    /// Removing a key that is not present does nothing.
    /// </summary>
    public static void RemovePrevPrismLocation(int tileX, int tileY, bool currentState = true)
    {
        if(isPulseState0 == currentState)
        {
            prevPrismValue0.Remove(tileX + "|" + tileY);
        }
        else
        {
            prevPrismValue1.Remove(tileX + "|" + tileY);
        }
        
    }

    /// <summary>
    /// Returns the dictionary object itself, so changes made through it alter the stored values.
    /// </summary>
    public static Dictionary<string, int> GetPrismValues(bool currentState = true)
    {
        if (isPulseState0 == currentState)
        {
            return prevPrismValue0;
        }
        else
        {
            return prevPrismValue1;
        }
    }

    /// <summary>
    /// Installs the given dictionary for the chosen buffer as it is.
    /// </summary>
    public static void SetPrismValues(Dictionary<string, int> prismValues, bool currentState = true)
    {
        if (isPulseState0 == currentState)
        {
            prevPrismValue0 = prismValues;
        }
        else
        {
            prevPrismValue1 = prismValues;
        }
    }

    //Hint Dictionaries
    public static HintShotController GetHintShotControllerAt(int x, int y)
    {
        // Hint controllers keyed "x|y". Lookups return null for tiles without a hint.
        if (hintReferences.ContainsKey(x + "|" + y))
        {
            return hintReferences[x + "|" + y];
        }
        else
        {
            return null;
        }
    }

    public static void DestroyHintAt(int x, int y)
    {
        // Calls DestroyHint before dropping the entry. Does nothing when no hint exists at the
        // tile.
        if (hintReferences.ContainsKey(x + "|" + y))
        {
            hintReferences[x + "|" + y].DestroyHint();
            hintReferences.Remove(x + "|" + y);
        }
    }

    public static void RemoveHintShotControllerAt(int x, int y)
    {
        hintReferences.Remove(x + "|" + y);
    }

    public static void AddHintShotControllerAt(int x, int y, HintShotController hc)
    {
        // Add throws if a hint is already stored for the tile.
        hintReferences.Add(x + "|" + y, hc);
    }

    /// <summary>
    /// Tiles without a hint are skipped.
    /// </summary>
    public static void EnableHintShotControllerAt(int x, int y, bool enabled)
    {
        if (hintReferences.ContainsKey(x + "|" + y))
        {
            if (enabled)
            {
                hintReferences[x + "|" + y].RenableHint();
            }
            else
            {
                hintReferences[x + "|" + y].DisableHint();
            }
        }
    }
    //-----------------------

    public static string GetInteractableControllerKeyAt(int x, int y)
    {
        // The "x|y" format matches every other key built in this class, and lookups depend on
        // that.
        return x + "|" + y;
    }

    public static InteractableController GetInteractableControllerAt(int x, int y)
    {
        if (interactableReferences.ContainsKey(x + "|" + y))
        {
            return interactableReferences[x + "|" + y];
        }
        else
        {
            return null;
        }
    }

    public static int GetNumInteractableController()
    {
        return interactableReferences.Count;
    }

    public static InteractableController GetInteractableController(string key)
    {
        // The indexer throws when the key is missing.
        return interactableReferences[key];
    }

    public static void RemoveInteractableController(string key)
    {
        interactableReferences.Remove(key);
    }

    public static void RemoveInteractableControllerAt(int x, int y)
    {
        // Throws when the tile has no controller. Only click or drag pieces are removed from
        // ActiveInteractables, matching how EnableInteractableAt adds them.
        InteractableController ic = interactableReferences[x + "|" + y];
        if (ic.Click || ic.Drag)
        {
            RemoveIteractableFromList(ic);
        }
        interactableReferences.Remove(x + "|" + y);
    }

    public static void AddInteractableControllerAt(int x, int y, InteractableController ic)
    {
        interactableReferences.Add(x + "|" + y, ic);
    }

    public static void AddInteractableController(string key, InteractableController ic)
    {
        interactableReferences.Add(key, ic);
    }

    /// <summary>
    /// Rotating only triggers a beam recheck at the tile.
    /// </summary>
    public static void RotateInteractableController(int x, int y)
    {
        CheckForFilterUpdate(x, y, true);
    }

    /// <summary>
    /// Rekeys the controller from (x1, y1) to (x2, y2). The undo entry stores the destination first
    /// so PerformUndoAction can find the piece.
    /// </summary>
    public static void MoveInteractableController(int x1, int y1, int x2, int y2, bool addToUndo = true)
    {
        MoveInteractableController(x1 + "|" + y1, x2 + "|" + y2);
        if (addToUndo)
        {
            AddActionToUndoList(GlobalVariables.PlayerAction.ACTION_TYPE.MOVE, x2, y2, x1, y1);
        } 
    }

    public static void MoveInteractableController(string prevKey, string newKey)
    {
        // An occupied destination is refused. Otherwise the entry is added under the new key
        // before the old key is removed.
        if (interactableReferences.ContainsKey(newKey))
        {
            Debug.LogError("ERROR! The following key already exists in the dictionary: " + newKey);
            return;
        }
        AddInteractableController(newKey, GetInteractableController(prevKey));
        RemoveInteractableController(prevKey);
    }

    public static void DisableAllInteractables()
    {
        foreach (KeyValuePair<string, InteractableController> kvp in interactableReferences)
        {
            kvp.Value.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows or hides the controller at a tile and keeps ActiveInteractables in step for click or
    /// drag pieces.
    /// </summary>
    public static void EnableInteractableAt(int x, int y, bool enabled, bool overrideOn = false)
    {
        if (interactableReferences.ContainsKey(x + "|" + y))
        {
            InteractableController ic = interactableReferences[x + "|" + y];
            ic.gameObject.SetActive(enabled);
            if (ic.Click || ic.Drag)
            {
                if (enabled)
                {
                    AddInteractableToList(ic);
                }
                else
                {
                    RemoveIteractableFromList(ic);
                }
            }

            // The counter moves on every call, so it stays meaningful only while enable and
            // disable calls alternate for each tile.
            if (enabled)
            {
                numInteractableActive++;
            }
            else
            {
                numInteractableActive--;
            }

            // ActivateInstant runs when overrideOn is set or the tile is lit, whichever value
            // enabled has.
            if (overrideOn || GetVisitedByTileAt(x, y))
            {
                if (interactableReferences.ContainsKey(x + "|" + y))
                {
                    ic.ActivateInstant();
                }
            }
        }
    }

    /// <summary>
    /// Applies EnableInteractableAt, EnableFilterAt and EnableHintShotControllerAt over a screen
    /// plus a margin. x1 = 14 * screenX - xSurroundAmount, and the exclusive end x2 = x1 + 15 + 2 *
    /// xSurroundAmount, so screen 1 with a margin of 1 covers tiles 13 to 29.
    /// </summary>
    public static void EnableInteractablesAtScreen(int screenX, int screenY, bool enabled, bool overrideOn = false, int xSurroundAmount = 1, int ySurroundAmount = 1, int xOffsetAmount = 0, int yOffsetAmount = 0)
    {
        int x1 = (screenX * screenWidthInTiles) - screenX - xSurroundAmount;
        int y1 = (screenY * screenHeightInTiles) - screenY - ySurroundAmount;
        int x2 = x1 + screenWidthInTiles + (xSurroundAmount * 2);
        int y2 = y1 + screenHeightInTiles + (ySurroundAmount * 2);

        bool visited = GetVisitedAt(screenX, screenY);

        // A positive offset trims tiles from the low side and a negative one from the high side; y
        // works the same way.
        if (xOffsetAmount > 0)
        {
            x1 += xOffsetAmount;
        }
        else if (xOffsetAmount < 0)
        {
            x2 += xOffsetAmount;
        }

        if (yOffsetAmount > 0)
        {
            y1 += yOffsetAmount;
        }
        else if (yOffsetAmount < 0)
        {
            y2 += yOffsetAmount;
        }

        for (int y = y1; y < y2; y++)
        {
            for (int x = x1; x < x2; x++)
            {
                GlobalVariables.EnableInteractableAt(x, y, enabled, overrideOn);
                GlobalVariables.EnableFilterAt(x, y, enabled);
                GlobalVariables.EnableHintShotControllerAt(x, y, enabled);
            }
        }

        GlobalVariables.EnableInvalidTilesAt(screenX, screenY, enabled);
    }
    //-----------------------
    
    //New filter dictionary
    public static void RemoveFilterControllerAt(int x, int y)
    {
        // Filter beam controllers keyed "x|y". Removing a key that is absent does nothing.
        if (filterControllerReferences.ContainsKey(x + "|" + y))
        {
            filterControllerReferences.Remove(x + "|" + y);
        }
    }

    /// <summary>
    /// Adds the controller for the tile, or replaces the one already there.
    /// </summary>
    public static void AddFilterControllerAt(int x, int y, FilterBeamController fbc)
    {
        if (filterControllerReferences.ContainsKey(x + "|" + y))
        {
            filterControllerReferences[x + "|" + y] = fbc;
        }
        else
        {
            filterControllerReferences.Add(x + "|" + y, fbc);
        }
    }

    public static FilterBeamController GetFilterControllerAt(int x, int y)
    {
        if (filterControllerReferences.ContainsKey(x + "|" + y))
        {
            return filterControllerReferences[x + "|" + y];
        }
        return null;
    }

    /// <summary>
    /// An entry whose controller compares equal to null, as a destroyed Unity object does, is
    /// removed instead of toggled.
    /// </summary>
    public static void EnableFilterAt(int x, int y, bool enabled)
    {
        if (filterControllerReferences.ContainsKey(x + "|" + y))
        {
            if(filterControllerReferences[x + "|" + y] == null)
            {
                RemoveFilterControllerAt(x, y);
                return;
            }
            filterControllerReferences[x + "|" + y].gameObject.SetActive(enabled);
        }
    }

    /// <summary>
    /// Covers the 15 by 15 tiles of a screen starting at origin 14 * screen. Only tiles not yet lit
    /// are marked lit and faded in, so each piece fades in once.
    /// </summary>
    public static void FadeInAllPiecesAtScreen(int screenX, int screenY)
    {
        int x1 = (screenX * screenWidthInTiles) - screenX;
        int y1 = (screenY * screenHeightInTiles) - screenY;
        int x2 = x1 + screenWidthInTiles;
        int y2 = y1 + screenHeightInTiles;

        for (int j = y1; j < y2; j++)
        {
            for (int i = x1; i < x2; i++)
            {
                if (!GetVisitedByTileAt(i, j))
                {
                    SetVisitedByTileAt(i, j, true);
                    if (interactableReferences.ContainsKey(i + "|" + j))
                    {
                        interactableReferences[i + "|" + j].ActivatePiece();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Activates every piece on the screen without checking or changing the lit flags.
    /// </summary>
    public static void FadeInAllPiecesSaveOnly(int screenX, int screenY)
    {
        int x1 = (screenX * screenWidthInTiles) - screenX;
        int y1 = (screenY * screenHeightInTiles) - screenY;
        int x2 = x1 + screenWidthInTiles;
        int y2 = y1 + screenHeightInTiles;

        for (int j = y1; j < y2; j++)
        {
            for (int i = x1; i < x2; i++)
            {
                if (interactableReferences.ContainsKey(i + "|" + j))
                {
                    interactableReferences[i + "|" + j].ActivatePiece();
                }
            }
        }
    }

    /// <summary>
    /// Gradual deactivation over the same 15 by 15 area.
    /// </summary>
    public static void FadeOutAllPiecesAtScreen(int screenX, int screenY)
    {
        int x1 = (screenX * screenWidthInTiles) - screenX;
        int y1 = (screenY * screenHeightInTiles) - screenY;
        int x2 = x1 + screenWidthInTiles;
        int y2 = y1 + screenHeightInTiles;

        for (int j = y1; j < y2; j++)
        {
            for (int i = x1; i < x2; i++)
            {
                if (interactableReferences.ContainsKey(i + "|" + j))
                {
                    interactableReferences[i + "|" + j].DeactivatePiece();
                }
            }
        }
    }

    /// <summary>
    /// Same area as FadeOutAllPiecesAtScreen, but it calls DeactivateInstant instead.
    /// </summary>
    public static void ImmediatelyFadeOutAllPiecesAtScreen(int screenX, int screenY)
    {
        int x1 = (screenX * screenWidthInTiles) - screenX;
        int y1 = (screenY * screenHeightInTiles) - screenY;
        int x2 = x1 + screenWidthInTiles;
        int y2 = y1 + screenHeightInTiles;

        for (int j = y1; j < y2; j++)
        {
            for (int i = x1; i < x2; i++)
            {
                if (interactableReferences.ContainsKey(i + "|" + j))
                {
                    interactableReferences[i + "|" + j].DeactivateInstant();
                }
            }
        }
    }

    /// <summary>
    /// Split markers live in a HashSet of "x|y" keys.
    /// </summary>
    public static bool DoesPulseNeedSplitting(int x, int y)
    {
        return needsSplitting.Contains(x + "|" + y);
    }

    /// <summary>
    /// Adding a tile twice keeps one entry, and removing an absent tile does nothing.
    /// </summary>
    public static void AddSplitPulse(int x, int y)
    {
        needsSplitting.Add(x + "|" + y);
    }

    public static void RemoveSplitPulse(int x, int y)
    {
        needsSplitting.Remove(x + "|" + y);
    }

    /// <summary>
    /// Empties the three slots before loading, so they stay empty when no save file exists.
    /// </summary>
    public static void LoadLevelStates()
    {
        saveStates = new LevelStateHolder[3];
        LoadStandAlone();
    }

    /// <summary>
    /// The slot must be loaded. Returns true only when all four flags are set.
    /// </summary>
    public static bool isHJEMActive(int saveSlot)
    {
        bool active = true;
        for(int i = 0; i < 4; i++)
        {
            if (!saveStates[saveSlot].HJEMActivated[i])
            {
                active = false;
            }
        }
        return active;
    }

    /// <summary>
    /// Deserialises the whole three-slot array from the save file.
    /// </summary>
    private static void LoadStandAlone()
    {
        if (File.Exists(Application.persistentDataPath + FILE_NAME))
        {
            BinaryFormatter bf = new BinaryFormatter();
            using (FileStream file = File.Open(Application.persistentDataPath + FILE_NAME, FileMode.Open))
            {
                saveStates = (LevelStateHolder[])bf.Deserialize(file);
            }
            // If slot 0 is empty or its SaveType differs from CurrentLoadCode, the file is deleted
            // and all slots reset, which discards slots 1 and 2 as well.
            if (saveStates[0] == null || saveStates[0].SaveType != CurrentLoadCode)
            {
                System.IO.File.Delete(Application.persistentDataPath + FILE_NAME);
                saveStates = new LevelStateHolder[3];
            }
        }
    }

    /// <summary>
    /// Builds a fresh slot from Levels.level1 with default settings. A CurrScreenX of -1 marks it
    /// as unstarted, so GetCurrentLevelState returns null for it until SetCurrentScreen or
    /// UpdateLevelState sets a screen.
    /// </summary>
    public static LevelStateHolder CreateBlankLevelState(int stateNumber, bool saveToSaveStates = true)
    {
        LevelStateHolder lsh = new LevelStateHolder();
        lsh.TimeSinceLastBeat = 0.0f;
        lsh.TimeSinceLastBar = 0.0f;
        lsh.CurrentlyUsed = false;
        lsh.CurrScreenX = -1;
        lsh.CurrScreenY = -1;
        // (253 * 253) / 14 = 64009 / 14 = 4572 entries, using integer division.
        lsh.VisitedScreens = new bool[(tileWidth * tileHeight) / tileHeightforScreenCalc];
        lsh.LitTiles = new bool[tileWidth * tileHeight];
        lsh.LevelState = GetFlattenedArray(Levels.level1);
        lsh.PulseLocations = new List<Location>();
        lsh.Emitters = new Dictionary<string, EmitterReceiver>();

        // Blank slots start at music and sound level 1, not the static defaults of 8 and 9.
        lsh.MusicLevel = 1;
        lsh.SoundLevel = 1;
        lsh.GlitchEnabled = true;
        lsh.CameraShakeEnabled = true;
        lsh.BloomLevel = 0;
        lsh.GooFlashDisabled = false;
        lsh.VHSDisabled = false;
        lsh.AberationLevel = 0;
        lsh.SurroundLevel = 0;
        lsh.DragClickDisabled = false;
        lsh.whitePercent = new float[8];
        lsh.NodesActivated = new bool[8];
        lsh.HJEMActivated = new bool[4];

        lsh.CurrentFilterState = new Filter[tileWidth * tileHeight];
        lsh.FilterProcessList = new List<Filter>();

        lsh.prevPrismValue = new Dictionary<string, int>();
        lsh.currPrismValue = new Dictionary<string, int>();
        lsh.BarsTaken = 0;
        lsh.CurrentSample = 0;
        lsh.CurrentBossPhase = 0;
        lsh.CurrentGamePhase = 0;
        lsh.TreesEnabled = new bool[]{false, false, false};
        lsh.TesseractDead = false;
        lsh.Language = 0;
        lsh.PulseState = new byte[tileWidth * tileHeight];

        // With saveToSaveStates false the slot array is left untouched, and only the caller
        // receives the holder.
        if (saveToSaveStates)
        {
            saveStates[stateNumber] = lsh;
        }
        
        return lsh;
    }

    /// <summary>
    /// Writes the live state into an existing slot, which must not be null. Settings, grids and
    /// collections are assigned from the static fields. The current buffer's pulses and prism
    /// values go to PulseState and currPrismValue, and the other buffer's prism values go to
    /// prevPrismValue.
    /// </summary>
    public static void UpdateLevelState(int stateNumber, List<Location> pulseLocations, float timeSinceLastBeat, float timeSinceLastBar, int currentSample)
    {
        float startTime = Time.realtimeSinceStartup;

        LevelStateHolder lsh0 = saveStates[stateNumber];
        lsh0.CurrentlyUsed = true;
        lsh0.TimeSinceLastBeat = timeSinceLastBeat;
        lsh0.TimeSinceLastBar = timeSinceLastBar;
        lsh0.CurrScreenX = currentScreenX;
        lsh0.CurrScreenY = currentScreenY;
        lsh0.MusicLevel = MusicLevel;
        lsh0.SoundLevel = SoundLevel;
        lsh0.GlitchEnabled = GlitchEnabled;
        lsh0.CameraShakeEnabled = CameraShakeEnabled;
        lsh0.BloomLevel = BloomLevel;
        lsh0.GooFlashDisabled = GooFlashDisabled;
        lsh0.VHSDisabled = VHSDisabled;
        lsh0.AberationLevel = AberationLevel;
        lsh0.SurroundLevel = SurroundLevel;
        lsh0.DragClickDisabled = DragClickDisabled;
        lsh0.BarsTaken = BarsTaken;
        lsh0.CurrentSample = currentSample;
        lsh0.CurrentBossPhase = CurrentBossPhase;
        lsh0.CurrentGamePhase = CurrentGamePhase;
        lsh0.TesseractDead = TesseractDead;
        lsh0.Language = currLanguage;

        lsh0.LevelState = currentLevelState;
        lsh0.VisitedScreens = visitedScreens;
        lsh0.LitTiles = litTiles;
        lsh0.PulseState = GetPulseState(true);
        lsh0.whitePercent = WhitePercent;
        lsh0.NodesActivated = powerNodesActive;
        lsh0.HJEMActivated = HJEMActive;
        lsh0.TreesEnabled = TreesEnabled;

        lsh0.CurrentFilterState = currentFilterState;
        lsh0.PulseLocations = pulseLocations;
        lsh0.FilterProcessList = filterProcessList;
        lsh0.Emitters = emitters;

        lsh0.currPrismValue = GetPrismValues();
        lsh0.prevPrismValue = GetPrismValues(false);

        saveStates[stateNumber] = lsh0;
    }

    /// <summary>
    /// Settings are shared by all slots, so each non-null slot receives the current audio, visual,
    /// language and WhitePercent values.
    /// </summary>
    public static void SetAudioLevelsInSaveStates()
    {
        for (int i = 0; i < 3; i++)
        {
            if (saveStates[i] != null)
            {
                saveStates[i].SoundLevel = SoundLevel;
                saveStates[i].MusicLevel = MusicLevel;
                saveStates[i].whitePercent = WhitePercent;

                saveStates[i].GlitchEnabled = GlitchEnabled;
                saveStates[i].CameraShakeEnabled = CameraShakeEnabled;
                saveStates[i].Language = currLanguage;

                saveStates[i].BloomLevel = BloomLevel;
                saveStates[i].GooFlashDisabled = GooFlashDisabled;
                saveStates[i].VHSDisabled = VHSDisabled;
                saveStates[i].AberationLevel = AberationLevel;
                saveStates[i].SurroundLevel = SurroundLevel;
                saveStates[i].DragClickDisabled = DragClickDisabled;
            }
        }
    }

    /// <summary>
    /// Returns the buffer array itself, chosen the same way GetPulseAt chooses.
    /// </summary>
    public static byte[] GetPulseState(bool currentPulseState = true)
    {
        if (isPulseState0 == currentPulseState)
        {
            return pulseState0;
        }
        else
        {
            return pulseState1;
        }
    }

    /// <summary>
    /// Replaces the chosen buffer. The array's length must match the level grid for the y *
    /// tileWidth + x indexes to work.
    /// </summary>
    public static void SetPulseState(byte[] state, bool currentPulseState = true)
    {
        if (isPulseState0 == currentPulseState)
        {
            pulseState0 = state;
        }
        else
        {
            pulseState1 = state;
        }
    }

    public static void SaveLevelStates(bool saveInThread = false)
    {
        SaveStandAlone(saveInThread);
    }

    /// <summary>
    /// Serialises all three slots into memory on the calling thread, then writes the bytes either
    /// right away or on a new thread. File.Create overwrites any existing save.
    /// </summary>
    private static void SaveStandAlone(bool saveInThread)
    {
        float time0 = Time.realtimeSinceStartup;
        string savePath = Application.persistentDataPath + FILE_NAME;

        // A save still being written on its thread finishes first, so its stream is not replaced
        // while it writes.
        saveThread?.Join();
        // 49120 is only the starting capacity; the stream grows as needed.
        memStream = new MemoryStream(49120);
        BinaryFormatter bf = new BinaryFormatter();

        bf.Serialize(memStream, saveStates);
        Debug.Log("Save serialised. Time taken: " + (Time.realtimeSinceStartup - time0));

        float time1 = Time.realtimeSinceStartup;

        if (saveInThread)
        {
            // Only the file write happens on the new thread, and the save path is passed as the
            // thread argument.
            saveThread = new Thread(new ParameterizedThreadStart(SaveOnNewThread));
            saveThread.Start(Application.persistentDataPath + FILE_NAME);
        }
        else
        {
            using (FileStream file = System.IO.File.Create(savePath))
            {
                memStream.WriteTo(file);
            }
        }
    }

    /// <summary>
    /// Exceptions are caught and logged here, so a failed write on this thread only produces a log
    /// entry.
    /// </summary>
    static void SaveOnNewThread(System.Object path)
    {
        try
        {
            using (FileStream file = System.IO.File.Create((string)path))
            {
                memStream.WriteTo(file);
            }
        }catch(System.Exception e)
        {
            Debug.Log(e.ToString());
        }
    }

    public static LevelStateHolder GetLevelState(int stateNumber)
    {
        if (saveStates[stateNumber] != null)
        {
            return saveStates[stateNumber];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Returns null when the slot is empty or has no screen yet (CurrScreenX of -1).
    /// </summary>
    public static LevelStateHolder GetCurrentLevelState()
    {
        if (saveStates[STATE_NUMBER] != null && saveStates[STATE_NUMBER].CurrScreenX != -1)
        {
            return saveStates[STATE_NUMBER];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Skips the screen check, so it can return an unstarted slot.
    /// </summary>
    public static LevelStateHolder GetCurrentLevelStateNoScreenCheck()
    {
        return saveStates[STATE_NUMBER];
    }

    public static Filter[] GetCurrentFilterState()
    {
        if (GetCurrentLevelState() != null)
        {
            return GetCurrentLevelState().CurrentFilterState;
        }
        return null;
    }

    /// <summary>
    /// Has no effect on an empty slot.
    /// </summary>
    public static void SetCurrentScreen(int currX, int currY)
    {
        if (saveStates[STATE_NUMBER] != null)
        {
            saveStates[STATE_NUMBER].CurrScreenX = currX;
            saveStates[STATE_NUMBER].CurrScreenY = currY;
        }
    }

    /// <summary>
    /// True only when all three slots are empty.
    /// </summary>
    public static bool IsFirstLoad()
    {
        if (GetLevelState(0) == null && GetLevelState(1) == null && GetLevelState(2) == null)
        {
            return true;
        }
        return false;
    }

    public static void SetQualitySettings(LightweightRenderPipelineAsset[] assets)
    {
        qualityAssets = assets;
    }

    /// <summary>
    /// Applies the asset for the given level directly; QualitySetting is not changed here.
    /// </summary>
    public static void SetQualityNumber(int level)
    {
        UnityEngine.Rendering.GraphicsSettings.renderPipelineAsset = qualityAssets[level];
    }

    public static LightweightRenderPipelineAsset GetCurrentQualitySetting()
    {
        return qualityAssets[QualitySetting];
    }

    /// <summary>
    /// Cycles the index: with 3 assets it goes 0, 1, 2, 0. Only the index changes; SetQualityNumber
    /// is what applies an asset.
    /// </summary>
    public static void UpdateGraphicsSettingNumber()
    {
        QualitySetting = (QualitySetting + 1) % qualityAssets.Length;
    }

    /// <summary>
    /// Called when a piece at a tile changes. With a single outgoing step, the segment this one
    /// spawned loses its colour and is queued, and this segment is queued to be recomputed. With a
    /// split and rotate false, each neighbour on the side it was entered from is cleared and
    /// queued. With a split and rotate true, nothing is queued.
    /// </summary>
    public static void CheckForFilterUpdate(int xLoc, int yLoc, bool rotate = false)
    {
        Filter filter = GetFilterAt(xLoc, yLoc);
        Filter nextFilter = null;
        if(filter == null)
        {
            return;
        }

        int[] nextLocation = GetNextFilterTileLoc(filter);
        // Length 2 covers both a single step and NONE, which returns the segment's own tile.
        if (nextLocation.Length == 2)
        {
            nextFilter = GetFilterAt(nextLocation[0], nextLocation[1]);
            if(nextFilter != null && nextFilter.inDirection == filter.outDirection)
            {
                nextFilter.colour = Pulse.NOTHING;
                filterProcessList.Add(nextFilter);
            }
            // Reset so CalculateFilterInteraction works out the direction again from the tile as
            // it is now.
            filter.outDirection = DIRECTION.NONE;
            filterProcessList.Add(filter);
        }
        else if (!rotate)
        {
            for (int i = 0; i < nextLocation.Length; i+= 2)
            {
                nextFilter = GetFilterAt(nextLocation[i], nextLocation[i + 1]);
                if (nextFilter != null)
                {
                    // A neighbour with a lower y that was entered travelling UP lies downstream of
                    // this split; the other three sides follow the same pattern.
                    if (nextFilter.yLoc < filter.yLoc && nextFilter.inDirection == DIRECTION.UP)
                    {
                        nextFilter.colour = Pulse.NOTHING;
                        filterProcessList.Add(nextFilter);
                    }
                    else if (nextFilter.xLoc > filter.xLoc && nextFilter.inDirection == DIRECTION.RIGHT)
                    {
                        nextFilter.colour = Pulse.NOTHING;
                        filterProcessList.Add(nextFilter);
                    }
                        else if (nextFilter.yLoc > filter.yLoc && nextFilter.inDirection == DIRECTION.DOWN)
                    {
                        nextFilter.colour = Pulse.NOTHING;
                        filterProcessList.Add(nextFilter);
                    }
                            else if (nextFilter.xLoc < filter.xLoc && nextFilter.inDirection == DIRECTION.LEFT)
                    {
                        nextFilter.colour = Pulse.NOTHING;
                        filterProcessList.Add(nextFilter);
                    }
                }
            }
            filter.outDirection = DIRECTION.NONE;
            filterProcessList.Add(filter);
        }
    }

    /// <summary>
    /// Takes a segment off the grid and removes its visual, then collects into newList the
    /// surrounding segments that need recomputing. These are upstream neighbours that could feed
    /// this tile and the downstream segments it fed, whose colour is cleared.
    /// </summary>
    public static void RemoveFilterFrom(Filter filter, List<Filter> newList)
    {
        FilterBeamController fbc = GetFilterControllerAt(filter.xLoc, filter.yLoc);
        if(fbc != null)
        {
            fbc.RemoveFilterPiece();
        }
        SetFilterAt(filter.xLoc, filter.yLoc, null);

        bool alreadyExists;

        Filter previousFilter;

        // The neighbour above is queued when its outDirection is DOWN or any split (values 9 to
        // 16). It is not examined when this segment's inDirection is DOWN or its outDirection is
        // UP, and the other three sides follow the same pattern.
        if (filter.inDirection != DIRECTION.DOWN && filter.outDirection != DIRECTION.UP)
        {
            previousFilter = GetFilterAt(filter.xLoc, filter.yLoc - 1);
            if (previousFilter != null)
            {
                if (previousFilter.outDirection == DIRECTION.DOWN || previousFilter.outDirection >= DIRECTION.LEFTRIGHT)
                {
                    newList.Add(previousFilter);
                }
            }
        }

        if (filter.inDirection != DIRECTION.LEFT && filter.outDirection != DIRECTION.RIGHT)
        {
            previousFilter = GetFilterAt(filter.xLoc + 1, filter.yLoc);
            if (previousFilter != null)
            {
                if (previousFilter.outDirection == DIRECTION.LEFT || previousFilter.outDirection >= DIRECTION.LEFTRIGHT)
                {
                    newList.Add(previousFilter);
                }
            }
        }
            
        if (filter.inDirection != DIRECTION.UP && filter.outDirection != DIRECTION.DOWN)
        {
            previousFilter = GetFilterAt(filter.xLoc, filter.yLoc + 1);
            if (previousFilter != null)
            {
                if (previousFilter.outDirection == DIRECTION.UP || previousFilter.outDirection >= DIRECTION.LEFTRIGHT)
                {
                    newList.Add(previousFilter);
                }
            }
        }
        
        if (filter.inDirection != DIRECTION.RIGHT && filter.outDirection != DIRECTION.LEFT)
        {
            previousFilter = GetFilterAt(filter.xLoc - 1, filter.yLoc);
            if (previousFilter != null)
            {
                if (previousFilter.outDirection == DIRECTION.RIGHT || previousFilter.outDirection >= DIRECTION.LEFTRIGHT)
                {
                    newList.Add(previousFilter);
                }
            }
        }

        // The downstream pass uses the out direction the segment had before it was removed.
        int[] nextLocation = GetNextFilterTileLoc(filter);

        Filter nextFilter = null;

        if (nextLocation.Length == 2)
        {
            nextFilter = GetFilterAt(nextLocation[0], nextLocation[1]);
            if (nextFilter != null)
            {
                // A segment whose inDirection equals this outDirection was spawned from this one,
                // so its colour is cleared.
                if (nextFilter.inDirection == filter.outDirection)
                {
                    nextFilter.colour = Pulse.NOTHING;
                    newList.Add(nextFilter);
                }

                // Segments facing each other head-on are queued even when they were not spawned
                // from this one.
                if(filter.outDirection == DIRECTION.UP && nextFilter.outDirection == DIRECTION.DOWN)
                {
                    newList.Add(nextFilter);
                }
                else if(filter.outDirection == DIRECTION.RIGHT && nextFilter.outDirection == DIRECTION.LEFT)
                {
                    newList.Add(nextFilter);
                }
                else if(filter.outDirection == DIRECTION.DOWN && nextFilter.outDirection == DIRECTION.UP)
                {
                    newList.Add(nextFilter);
                }
                else if(filter.outDirection == DIRECTION.LEFT && nextFilter.outDirection == DIRECTION.RIGHT)
                {
                    newList.Add(nextFilter);
                }
                else if(nextFilter.outDirection >= DIRECTION.LEFTRIGHT)
                {
                    // A split is queued only once per tile; the branches above may add the same
                    // segment more than once.
                    alreadyExists = false;
                    foreach(Filter f in newList)
                    {
                        if(f.xLoc == nextFilter.xLoc && f.yLoc == nextFilter.yLoc)
                        {
                            alreadyExists = true;
                        }
                    }
                    if (!alreadyExists)
                    {
                        newList.Add(nextFilter);
                    }
                }
            }
        }
        else
        {
            // For a split, a neighbour counts as downstream when it lies on the side matching its
            // inDirection; for example, the tile at x - 1 qualifies if it was entered travelling
            // LEFT.
            for (int i = 0; i < nextLocation.Length; i += 2)
            {
                nextFilter = GetFilterAt(nextLocation[i], nextLocation[i + 1]);
                if (nextFilter != null)
                {
                    if (nextLocation[i] == filter.xLoc - 1 && nextFilter.inDirection == DIRECTION.LEFT)
                    {
                        nextFilter.colour = Pulse.NOTHING;
                        newList.Add(nextFilter);
                    }
                    else if (nextLocation[i] == filter.xLoc + 1 && nextFilter.inDirection == DIRECTION.RIGHT)
                    {
                        nextFilter.colour = Pulse.NOTHING;
                        newList.Add(nextFilter);
                    }
                    else if (nextLocation[i + 1] == filter.yLoc - 1 && nextFilter.inDirection == DIRECTION.UP)
                    {
                        nextFilter.colour = Pulse.NOTHING;
                        newList.Add(nextFilter);
                    }
                    else if (nextLocation[i + 1] == filter.yLoc + 1 && nextFilter.inDirection == DIRECTION.DOWN)
                    {
                        nextFilter.colour = Pulse.NOTHING;
                        newList.Add(nextFilter);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets outDirection from the tile under the segment and appends the segments it spawns to
    /// newList. teleport and isPrismOut are reset first and set again only by the matching branch.
    /// Tile values that match no branch below leave outDirection as it was.
    /// </summary>
    public static void CalculateFilterInteraction(Filter filter, List<Filter> newList)
    {
        int filterTileValue = GetTileAt(filter.xLoc, filter.yLoc);
        filter.teleport = filter.isPrismOut = false;

        // Values below 3, including -1 for off-grid, let the beam pass straight on.
        if (filterTileValue < 3)
        {
            filter.outDirection = filter.inDirection;
        }
        else if((filterTileValue > 100 && filterTileValue < 110) ||(filterTileValue > 120 && filterTileValue < 130))
        {
            if (filterTileValue % 2 == 0)
            {
                if (filter.inDirection == DIRECTION.UP)
                {
                    filter.outDirection = DIRECTION.RIGHT;
                }
                else if (filter.inDirection == DIRECTION.RIGHT)
                {
                    filter.outDirection = DIRECTION.UP;
                }
                else if (filter.inDirection == DIRECTION.DOWN)
                {
                    filter.outDirection = DIRECTION.LEFT;
                }
                else if (filter.inDirection == DIRECTION.LEFT)
                {
                    filter.outDirection = DIRECTION.DOWN;
                }
            }
            else
            {
                if (filter.inDirection == DIRECTION.UP)
                {
                    filter.outDirection = DIRECTION.LEFT;
                }
                else if (filter.inDirection == DIRECTION.RIGHT)
                {
                    filter.outDirection = DIRECTION.DOWN;
                }
                else if (filter.inDirection == DIRECTION.DOWN)
                {
                    filter.outDirection = DIRECTION.RIGHT;
                }
                else if (filter.inDirection == DIRECTION.LEFT)
                {
                    filter.outDirection = DIRECTION.UP;
                }
            }
        }
        else if(filterTileValue > 110 && filterTileValue < 120)
        {
            filter.isPrismOut = true;
            if (filter.inDirection == DIRECTION.UP)
            {
                if (filter.colour == Pulse.WHITE)
                {
                    filter.outDirection = DIRECTION.LEFTUPRIGHT;
                }
                else
                {
                    filter.outDirection = DIRECTION.LEFTRIGHT;
                }
            }
            else if (filter.inDirection == DIRECTION.RIGHT)
            {
                if (filter.colour == Pulse.WHITE)
                {
                    filter.outDirection = DIRECTION.UPRIGHTDOWN;
                }
                else
                {
                    filter.outDirection = DIRECTION.UPDOWN;
                }
            }
            else if (filter.inDirection == DIRECTION.DOWN)
            {
                if (filter.colour == Pulse.WHITE)
                {
                    filter.outDirection = DIRECTION.RIGHTDOWNLEFT;
                }
                else
                {
                    filter.outDirection = DIRECTION.RIGHTLEFT;
                }
            }
            else if (filter.inDirection == DIRECTION.LEFT)
            {
                if (filter.colour == Pulse.WHITE)
                {
                    filter.outDirection = DIRECTION.DOWNLEFTUP;
                }
                else
                {
                    filter.outDirection = DIRECTION.DOWNUP;
                }
            }
        }
        else if(filterTileValue > 200 && filterTileValue < 240)
        {
            filter.teleport = true;
            filter.outDirection = filter.inDirection;

            //pulse to tell the actual instance to flash
            GetInteractableControllerAt(filter.xLoc, filter.yLoc).PulseHit(0);
        }
        else if (filterTileValue > 300)
        {
            if ((filterTileValue - 1) % 10 % 3 == 1)
            {
                filter.outDirection = DIRECTION.NONE;
            }
            else
            {
                filter.outDirection = filter.inDirection;
            }

        }

        // Only a beam that leaves the tile spawns anything.
        if (filter.outDirection != DIRECTION.NONE)
        {
            int[] nextLocations = GetNextFilterTileLoc(filter);
            if (nextLocations.Length == 2)
            {
                // A new segment is made only below maxFilterDistance and on an empty tile. Its
                // constructor registers it in currentFilterState at once, so later segments in the
                // same pass see it.
                if (filter.distanceFromEmitter < maxFilterDistance && GetFilterAt(nextLocations[0], nextLocations[1]) == null)
                {
                    newList.Add(new Filter(filter.outDirection, DIRECTION.NONE, filter.colour, nextLocations[0], nextLocations[1], filter.distanceFromEmitter + 1));
                }
            }
            else
            {
                // Each output takes the next colour bit in the order red, green, blue, following
                // the direction order in tempDirections, so white travelling UP sends red LEFT,
                // green UP and blue RIGHT. When the beam has fewer bits than outputs, the last bit
                // is reused: pure red entering a two-way split sends red both ways.
                byte remainingColour = filter.colour, newPrismColour = Pulse.NOTHING;

                DIRECTION[] tempDirections = new DIRECTION[3];
                int locationIndex = 0;
                if (filter.outDirection == DIRECTION.LEFTUPRIGHT)
                {
                    tempDirections[0] = DIRECTION.LEFT;
                    tempDirections[1] = DIRECTION.UP;
                    tempDirections[2] = DIRECTION.RIGHT;
                }
                else if (filter.outDirection == DIRECTION.UPRIGHTDOWN)
                {
                    tempDirections[0] = DIRECTION.UP;
                    tempDirections[1] = DIRECTION.RIGHT;
                    tempDirections[2] = DIRECTION.DOWN;
                }
                else if (filter.outDirection == DIRECTION.RIGHTDOWNLEFT)
                {
                    tempDirections[0] = DIRECTION.RIGHT;
                    tempDirections[1] = DIRECTION.DOWN;
                    tempDirections[2] = DIRECTION.LEFT;
                }
                else if (filter.outDirection == DIRECTION.DOWNLEFTUP)
                {
                    tempDirections[0] = DIRECTION.DOWN;
                    tempDirections[1] = DIRECTION.LEFT;
                    tempDirections[2] = DIRECTION.UP;
                }
                else if (filter.outDirection == DIRECTION.LEFTRIGHT)
                {
                    tempDirections[0] = DIRECTION.LEFT;
                    tempDirections[1] = DIRECTION.RIGHT;
                }
                else if (filter.outDirection == DIRECTION.UPDOWN)
                {
                    tempDirections[0] = DIRECTION.UP;
                    tempDirections[1] = DIRECTION.DOWN;
                }
                else if (filter.outDirection == DIRECTION.RIGHTLEFT)
                {
                    tempDirections[0] = DIRECTION.RIGHT;
                    tempDirections[1] = DIRECTION.LEFT;
                }
                else if (filter.outDirection == DIRECTION.DOWNUP)
                {
                    tempDirections[0] = DIRECTION.DOWN;
                    tempDirections[1] = DIRECTION.UP;
                }

                while (locationIndex < nextLocations.Length)
                {
                    if ((remainingColour & Pulse.RED) != 0)
                    {
                        newPrismColour = Pulse.RED;
                        remainingColour &= (byte)~Pulse.RED;
                    }
                    else if((remainingColour & Pulse.GREEN) != 0)
                    {
                        newPrismColour = Pulse.GREEN;
                        remainingColour &= (byte)~Pulse.GREEN;
                    }
                    else if((remainingColour & Pulse.BLUE) != 0)
                    {
                        newPrismColour = Pulse.BLUE;
                        remainingColour &= (byte)~Pulse.BLUE;
                    }

                    // An occupied tile is skipped, but the colour bit has already been used up for
                    // that output.
                    if (GetFilterAt(nextLocations[locationIndex], nextLocations[locationIndex + 1]) == null)
                    {
                        newList.Add(new Filter(tempDirections[locationIndex / 2], DIRECTION.NONE, newPrismColour, nextLocations[locationIndex], nextLocations[locationIndex + 1], filter.distanceFromEmitter + 1));
                    }

                    locationIndex += 2;
                }
            }
        }
    }

    /// <summary>
    /// Finds the segment one step on from this one, stepping by inDirection when useInDirection is
    /// true and by outDirection otherwise. Teleport segments first jump to the paired teleport
    /// location. Only the four straight directions move; any other value looks up the starting tile
    /// itself.
    /// </summary>
    public static Filter GetNextFilter(Filter filter, bool useInDirection = false)
    {
        int tempXLoc = filter.xLoc, tempYLoc = filter.yLoc;
        if (useInDirection)
        {
            if (filter.teleport)
            {
                Location teleportOutput = GetTeleportOutput(tempXLoc, tempYLoc, GetTileAt(tempXLoc, tempYLoc));
                tempXLoc = teleportOutput.x;
                tempYLoc = teleportOutput.y;
            }

            if (filter.inDirection == DIRECTION.RIGHT)
            {
                tempXLoc += 1;
            }
            else if (filter.inDirection == DIRECTION.LEFT)
            {
                tempXLoc -= 1;
            }
            else if (filter.inDirection == DIRECTION.UP)
            {
                tempYLoc -= 1;
            }
            else if (filter.inDirection == DIRECTION.DOWN)
            {
                tempYLoc += 1;
            }
        }
        else
        {
            if (filter.teleport)
            {
                Location teleportOutput = GetTeleportOutput(tempXLoc, tempYLoc, GetTileAt(tempXLoc, tempYLoc));
                tempXLoc = teleportOutput.x;
                tempYLoc = teleportOutput.y;
            }

            if (filter.outDirection == DIRECTION.RIGHT)
            {
                tempXLoc += 1;
            }
            else if (filter.outDirection == DIRECTION.LEFT)
            {
                tempXLoc -= 1;
            }
            else if (filter.outDirection == DIRECTION.UP)
            {
                tempYLoc -= 1;
            }
            else if (filter.outDirection == DIRECTION.DOWN)
            {
                tempYLoc += 1;
            }
        }
        return GetFilterAt(tempXLoc, tempYLoc);
    }

    /// <summary>
    /// Returns the target tiles as flat x, y pairs in output order. A single direction gives one
    /// pair, a two-way split two pairs and a three-way split three. Diagonal values match no branch
    /// and give an empty array.
    /// </summary>
    private static int[] GetNextFilterTileLoc(Filter filter)
    {
        int tempXLoc = filter.xLoc, tempYLoc = filter.yLoc;
        List<int> tempList = new List<int>();
        
        if (filter.teleport)
        {
            Location teleportOutput = GetTeleportOutput(tempXLoc, tempYLoc, GetTileAt(tempXLoc, tempYLoc));
            tempXLoc = teleportOutput.x;
            tempYLoc = teleportOutput.y;
        }
        // NONE returns the segment's own tile, after any teleport jump, as a single pair.
        if (filter.outDirection == DIRECTION.NONE)
        {
            return new int[]{ tempXLoc, tempYLoc };
        }
        else if (filter.outDirection == DIRECTION.RIGHT)
        {
            tempList.Add(tempXLoc + 1);
            tempList.Add(tempYLoc);
        }
        else if (filter.outDirection == DIRECTION.LEFT)
        {
            tempList.Add(tempXLoc - 1);
            tempList.Add(tempYLoc);
        }
        else if (filter.outDirection == DIRECTION.UP)
        {
            tempList.Add(tempXLoc);
            tempList.Add(tempYLoc - 1);
        }
        else if (filter.outDirection == DIRECTION.DOWN)
        {
            tempList.Add(tempXLoc);
            tempList.Add(tempYLoc + 1);
        }
        else if(filter.outDirection == DIRECTION.LEFTRIGHT)
        {
            tempList.Add(tempXLoc - 1);
            tempList.Add(tempYLoc);
            tempList.Add(tempXLoc + 1);
            tempList.Add(tempYLoc);
        }
        else if(filter.outDirection == DIRECTION.UPDOWN)
        {
            tempList.Add(tempXLoc);
            tempList.Add(tempYLoc - 1);
            tempList.Add(tempXLoc);
            tempList.Add(tempYLoc + 1);
        }
        else if(filter.outDirection == DIRECTION.RIGHTLEFT)
        {
            tempList.Add(tempXLoc + 1);
            tempList.Add(tempYLoc);
            tempList.Add(tempXLoc - 1);
            tempList.Add(tempYLoc);
        }
        else if(filter.outDirection == DIRECTION.DOWNUP)
        {
            tempList.Add(tempXLoc);
            tempList.Add(tempYLoc + 1);
            tempList.Add(tempXLoc);
            tempList.Add(tempYLoc - 1);
        }
        else if(filter.outDirection == DIRECTION.LEFTUPRIGHT)
        {
            tempList.Add(tempXLoc - 1);
            tempList.Add(tempYLoc);
            tempList.Add(tempXLoc);
            tempList.Add(tempYLoc - 1);
            tempList.Add(tempXLoc + 1);
            tempList.Add(tempYLoc);
        }
        else if(filter.outDirection == DIRECTION.UPRIGHTDOWN)
        {
            tempList.Add(tempXLoc);
            tempList.Add(tempYLoc - 1);
            tempList.Add(tempXLoc + 1);
            tempList.Add(tempYLoc);
            tempList.Add(tempXLoc);
            tempList.Add(tempYLoc + 1);
        }
        else if(filter.outDirection == DIRECTION.RIGHTDOWNLEFT)
        {
            tempList.Add(tempXLoc + 1);
            tempList.Add(tempYLoc);
            tempList.Add(tempXLoc);
            tempList.Add(tempYLoc + 1);
            tempList.Add(tempXLoc - 1);
            tempList.Add(tempYLoc);
        }
        else if(filter.outDirection == DIRECTION.DOWNLEFTUP)
        {
            tempList.Add(tempXLoc);
            tempList.Add(tempYLoc + 1);
            tempList.Add(tempXLoc - 1);
            tempList.Add(tempYLoc);
            tempList.Add(tempXLoc);
            tempList.Add(tempYLoc - 1);
        }
        return tempList.ToArray();
    }
}
