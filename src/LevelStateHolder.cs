/*
 * Holds one save slot that MessagePack reads and writes by integer key, plus display settings kept
 * out of that data, and builds a map texture from the slot on demand. MapTexture starts as black
 * and shows the visited screens; clearMaskAt and drawColouredDiamondAt paint on it through
 * MapTexture, with rows flipped by FlipY. Nothing painted shows until applyDrawChanges uploads it.
 */
using System;
using System.Collections.Generic;
using MessagePack;
using UnityEngine;

/// <summary>
/// One save slot: the world's tiles, pulses, filters, emitters and settings. Key numbers fix the
/// MessagePack layout and must follow GeneratedMessagePackFormatters; the map texture is drawn
/// from the slot and is not saved.
/// </summary>
[Serializable, MessagePackObject(false)]
public class LevelStateHolder
{
    /// <summary>
    /// Each new holder takes the current load code when it is constructed.
    /// </summary>
    [Key(0)]
    public string SaveType { get; set; } = GlobalVariables.CurrentLoadCode;
    [Key(1)]
    public int[] LevelState { get; set; }
    [Key(2)]
    public bool[] VisitedScreens { get; set; }
    [Key(3)]
    public bool[] LitTiles { get; set; }
    [Key(4)]
    public byte[] PulseState { get; set; }
    [Key(5)]
    public int CurrScreenX { get; set; }
    [Key(6)]
    public int CurrScreenY { get; set; }
    [Key(7)]
    public bool CurrentlyUsed { get; set; }
    [Key(8)]
    public List<GlobalVariables.Location> PulseLocations { get; set; }
    [Key(9)]
    public Dictionary<string, EmitterReceiver> Emitters { get; set; }
    [Key(10)]
    public float TimeSinceLastBeat { get; set; }
    [Key(11)]
    public float TimeSinceLastBar { get; set; }
    [Key(12)]
    public int MusicLevel { get; set; }
    [Key(13)]
    public int SoundLevel { get; set; }
    [Key(14)]
    public float[] whitePercent { get; set; }
    [Key(15)]
    public bool GlitchEnabled { get; set; }
    [Key(16)]
    public bool CameraShakeEnabled { get; set; }
    [Key(17)]
    public bool[] NodesActivated { get; set; }
    [Key(18)]
    public bool[] HJEMActivated { get; set; }
    [Key(19)]
    public GlobalVariables.Filter[] CurrentFilterState { get; set; }
    [Key(20)]
    public List<GlobalVariables.Filter> FilterProcessList { get; set; }
    [Key(21)]
    public Dictionary<string, int> prevPrismValue { get; set; }
    [Key(22)]
    public Dictionary<string, int> currPrismValue { get; set; }
    [Key(23)]
    public int BarsTaken { get; set; }
    [Key(24)]
    public int CurrentSample { get; set; }
    [Key(25)]
    public int CurrentBossPhase { get; set; }
    [Key(26)]
    public bool[] TreesEnabled { get; set; }
    [Key(27)]
    public bool TesseractDead { get; set; }

    /// <summary>
    /// These members are not in the MessagePack data, so a holder built from saved bytes leaves
    /// them at 0 or false until something sets them.
    /// </summary>
    [IgnoreMember]
    public int BloomLevel { get; set; }
    [IgnoreMember]
    public bool GooFlashDisabled { get; set; }
    [IgnoreMember]
    public bool VHSDisabled { get; set; }
    [IgnoreMember]
    public int AberationLevel { get; set; }
    [IgnoreMember]
    public int SurroundLevel { get; set; }
    [IgnoreMember]
    public bool DragClickDisabled { get; set; }
    [IgnoreMember]
    public int CurrentGamePhase { get; set; }
    [IgnoreMember]
    public int Language { get; set; }

    //One pixel a tile: unvisited screens stay masked in black
    [NonSerialized]
    private Texture2D mapTexture;

    [IgnoreMember]
    public Texture2D MapTexture
    {
        get
        {
            // The texture is built only once, so later draws add to the same pixels rather than
            // starting over.
            if (mapTexture == null)
            {
                mapTexture = new Texture2D(GlobalVariables.tileWidth, GlobalVariables.tileHeight);
                Color32[] mask = new Color32[GlobalVariables.tileWidth * GlobalVariables.tileHeight];
                for (int i = 0; i < mask.Length; i++)
                {
                    // Color converts to an opaque black Color32, so every pixel starts fully
                    // masked.
                    mask[i] = Color.black;
                }
                mapTexture.SetPixels32(mask);
                //A loaded slot shows again the screens it has visited
                for (int screenY = 0; screenY < GlobalVariables.numScreensY; screenY++)
                {
                    for (int screenX = 0; screenX < GlobalVariables.numScreensX; screenX++)
                    {
                        // Screens are stored row by row: with numScreensX 4, screen (2,1) is index
                        // 6. If VisitedScreens is null, the whole map stays black.
                        if (VisitedScreens != null && VisitedScreens[(screenY * GlobalVariables.numScreensX) + screenX])
                        {
                            // mapTexture is already set at this point, so MapTexture inside
                            // clearMaskAt returns it and does not build it again. The getter never
                            // calls Apply.
                            clearMaskAt(screenX, screenY, 0);
                        }
                    }
                }
            }
            return mapTexture;
        }
    }

    /// <summary>
    /// Unmasks a screen on the map, with a border of n pixels around it.
    /// </summary>
    public void clearMaskAt(int screenX, int screenY, int n)
    {
        // Both loops include their end value, so the span is the screen size plus 1 plus 2n. With
        // a screen width of 10, screenX 2 and n 1, x runs from 19 to 31, which is 13 columns.
        int x1 = (screenX * GlobalVariables.tileWidthForScreenCalc) - n;
        int y1 = (screenY * GlobalVariables.tileHeightforScreenCalc) - n;
        for (int y = y1; y <= y1 + GlobalVariables.tileHeightforScreenCalc + (n * 2); y++)
        {
            for (int x = x1; x <= x1 + GlobalVariables.tileWidthForScreenCalc + (n * 2); x++)
            {
                MapTexture.SetPixel(x, FlipY(y), Color.clear);
            }
        }
    }

    /// <summary>
    /// Draws a diamond of radius n in colour c centred on a tile.
    /// </summary>
    public void drawColouredDiamondAt(int tileX, int tileY, Color c, int n)
    {
        for (int y = -n; y <= n; y++)
        {
            for (int x = -n; x <= n; x++)
            {
                // Only pixels whose Manhattan distance from the centre is at most n are drawn: n 1
                // gives 5 pixels and n 0 gives one.
                if (Mathf.Abs(x) + Mathf.Abs(y) <= n)
                {
                    MapTexture.SetPixel(tileX + x, FlipY(tileY + y), c);
                }
            }
        }
    }

    /// <summary>
    /// SetPixel only changes the texture's memory copy, and Apply uploads the batch. Call this
    /// after a run of draws rather than after each one.
    /// </summary>
    public void applyDrawChanges()
    {
        MapTexture.Apply();
    }

    //Tile rows run down the world, texture rows up
    private static int FlipY(int tileY)
    {
        // With tileHeight 100, tile row 0 maps to texture row 99.
        return GlobalVariables.tileHeight - 1 - tileY;
    }
}
