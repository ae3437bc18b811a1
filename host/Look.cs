/*
 * Turns what the game currently shows into text. Screen tests the views in a fixed order and
 * returns the first that applies: the HJEM ring when the active scene is not 0 or there is no game
 * controller, then the slot menu, the pause page with its world map, the language flags, settings
 * page two, settings page one, a notice while the world is built, and finally the current screen
 * of tiles with its pulses, the receivers in view and the HUD. Page lays out any 15 x 15 grid from
 * a tile function, while Map, Ring, Glyphs and Lit read what scene objects currently show. Each
 * call builds its text anew.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The stand-in for the renderer: the page or current screen of the world as text, or the HJEM
/// ring.
/// </summary>
public static class Look
{
    /// <summary>
    /// Indexed by a three-bit colour mask: bit 0 red, bit 1 green, bit 2 blue. For example, 3 (red
    /// and green) gives 'Y', 6 (green and blue) gives 'C', 7 gives 'W' and 0 gives '.'.
    /// </summary>
    private static readonly string colourLetters = ".RGYBMCW";

    public static string Screen()
    {
        GameController game = GlobalVariables.GC;
        // The order of these checks matters. The settings object stays active on all three
        // settings pages, so the flag screen and page two must be tested before the plain settings
        // check.
        if (SceneManager.GetActiveScene().buildIndex != 0 || game == null)
        {
            return HJEMGlobalVariables.BLOCK_ARRAY != null ? Ring() : "(nothing to show)\n";
        }
        SettingsController settings = game.settingsController;
        if (game.MenuRoot.activeSelf)
        {
            // Only the cells whose piece shows: a slot's delete and mini game pieces hide while it has none.
            return Page("slot menu: 1-3 play the red, green, blue slot; 4-6 delete it; 7-9 its mini game",
                (x, y) => game.MenuRoot.transform.Cast<Transform>().Any(p => p.gameObject.activeInHierarchy && p.localPosition == new Vector3(x - 7, 7 - y, 0)) ? GlobalVariables.GetMenuTileAt(x, y) : 0);
        }
        if (game.PauseRoot.activeSelf)
        {
            return Page("pause: 1 resume, 2 settings", GlobalVariables.GetPauseTileAt) + Map(game);
        }
        if (settings.gameObject.activeSelf && settings.FlagScreen.activeSelf)
        {
            // Languages are numbered from 1 by their position in the list. Flag tile values of 511
            // or less print as blank, and larger ones are shifted down, so 512 prints as 1.
            return Page("languages: " + string.Join(", ", Array.ConvertAll(GlobalVariables.validLanguages, l => Array.IndexOf(GlobalVariables.validLanguages, l) + 1 + " " + l)),
                (x, y) => Math.Max(0, settings.GetFlagTileVal(x, y) - 511));
        }
        if (settings.gameObject.activeSelf && settings.SettingsMenu2.activeSelf)
        {
            return Page("settings 2: 2/113 back, 11-13 bloom, 35-37 distortion, 21/23 goo flash off/on, 25/27 VHS off/on, 26 click twice, 28 drag, 33/38/31 surround 0/1/2",
                GlobalVariables.GetSettings2TileAt);
        }
        if (settings.gameObject.activeSelf)
        {
            return Page("settings: 2 back, 10 language, 15-18 quality, 6/8 glitch off/on, 111/112 shake off/on, 22/41-49/24 music, 32/51-59/34 sound, 61-90 colours, 113 next page",
                GlobalVariables.GetSettingsTileAt);
        }
        // The world is treated as not ready while there is no level state or while the builder's
        // WholeBar is still showing.
        if (GlobalVariables.currentLevelState == null || game.levelBuilder.WholeBar.activeSelf)
        {
            return "(the world is being built)\n";
        }
        StringBuilder sb = new StringBuilder();
        int screenX = GlobalVariables.currentScreenX, screenY = GlobalVariables.currentScreenY;
        int x0 = screenX * GlobalVariables.tileWidthForScreenCalc, y0 = screenY * GlobalVariables.tileHeightforScreenCalc;
        // The header labels a fixed span of 15 tiles from the screen's origin on each axis.
        sb.AppendLine("screen " + screenX + "," + screenY + ": tiles x " + x0 + "-" + (x0 + 14) + ", y " + y0 + "-" + (y0 + 14) + " (code, *colour where a pulse is)");
        sb.Append("     ");
        for (int i = 0; i < GlobalVariables.screenWidthInTiles; i++)
        {
            sb.Append((x0 + i).ToString().PadLeft(6));
        }
        sb.AppendLine();
        for (int j = 0; j < GlobalVariables.screenHeightInTiles; j++)
        {
            sb.Append((y0 + j).ToString().PadLeft(5));
            for (int i = 0; i < GlobalVariables.screenWidthInTiles; i++)
            {
                int code = GlobalVariables.GetTileAt(x0 + i, y0 + j);
                byte pulse = GlobalVariables.GetPulseAt(x0 + i, y0 + j);
                string cell = code == 0 ? "." : code.ToString();
                // A cell with a pulse gets '*' and the letter for the pulse's colour bits, after
                // its tile code.
                if (pulse != 0)
                {
                    cell += "*" + colourLetters[pulse & Pulse.COLOUR_ONLY];
                }
                sb.Append(cell.PadLeft(6));
            }
            sb.AppendLine();
        }
        foreach (EmitterReceiver er in GlobalVariables.emitters.Values)
        {
            // Only pieces that can receive are listed, that is any type but EMIT_ONLY, and only
            // within the same 15-tile window as the grid.
            if (er.Type != EmitterReceiver.EmitterType.EMIT_ONLY && er.X >= x0 && er.X <= x0 + 14 && er.Y >= y0 && er.Y <= y0 + 14)
            {
                sb.AppendLine("receiver " + er.X + "," + er.Y + " power " + er.CurrentPower + "/" + er.MaxPower + (er.Unlocked ? " unlocked" : ""));
            }
        }
        // The HUD as its controllers set it.
        MapCoordinatesController coordinates = UnityEngine.Object.FindObjectOfType<MapCoordinatesController>();
        UaireadairController clock = UnityEngine.Object.FindObjectOfType<UaireadairController>();
        // Super glyphs print as '*' where lit. Tree indicators print as R, G and B in the order of
        // the indicator's children.
        sb.AppendLine("HUD: coordinates " + Glyphs(coordinates.ColourGlyphsTopLevel) + ", bar clock " + Glyphs(clock.ColourGlyphsTopLevel) + " " + Lit(clock.SuperGlyphs, "***")
            + " (BarsTaken " + GlobalVariables.BarsTaken + "), trees " + Lit(game.treeIndicator.transform.Cast<Transform>().Select(t => t.gameObject), "RGB"));
        return sb.ToString();
    }

    /// <summary>
    /// A 15 x 15 page in view, its cells as the "cell X Y" word counts them.
    /// </summary>
    private static string Page(string title, Func<int, int, int> tile)
    {
        StringBuilder sb = new StringBuilder(title + "\n   ");
        for (int x = 0; x < 15; x++)
        {
            sb.Append(x.ToString().PadLeft(4));
        }
        sb.AppendLine();
        for (int y = 0; y < 15; y++)
        {
            sb.Append(y.ToString().PadLeft(3));
            for (int x = 0; x < 15; x++)
            {
                int code = tile(x, y);
                sb.Append((code == 0 ? "." : code.ToString()).PadLeft(4));
            }
            sb.AppendLine();
        }
        return sb.ToString();
    }

    /// <summary>
    /// The pause screen's world map as it shows: each screen masked (#) or not (.), N where a
    /// node's mark shows, @ under the pointer.
    /// </summary>
    private static string Map(GameController game)
    {
        // The first pointer under the pause root is used, and the mask texture is read from its
        // parent's "Mask" child.
        MapPointerController pointer = game.PauseRoot.GetComponentsInChildren<MapPointerController>()[0];
        Texture2D mask = (Texture2D)pointer.transform.parent.Find("Mask").GetComponent<MeshRenderer>().material.mainTexture;
        // Texture rows count up from the bottom, so y is flipped. A pixel whose alpha is above 0.5
        // counts as masked.
        Func<int, int, bool> black = (x, y) => mask.GetPixel(x, GlobalVariables.tileHeight - 1 - y).a > 0.5f;
        int step = GlobalVariables.tileWidthForScreenCalc;
        game.MapScreenAt(pointer.transform.localPosition, out int pointerX, out int pointerY);
        StringBuilder sb = new StringBuilder("world map (map X Y points at a screen): # masked, . visited, N a node's mark, @ the pointer\n");
        for (int y = 0; y < GlobalVariables.numScreensY; y++)
        {
            for (int x = 0; x < GlobalVariables.numScreensX; x++)
            {
                // One pixel, 7 tiles into each screen on both axes, decides whether the whole
                // screen is masked. A visited screen is then marked N if a node in it still has a
                // masked pixel at its own tile.
                char c = black((x * step) + 7, (y * step) + 7) ? '#' : '.';
                if (c == '.' && GlobalVariables.powerNodeLocations.Any(n => n.x / step == x && n.y / step == y && black(n.x, n.y)))
                {
                    c = 'N';
                }
                // The pointer's '@' replaces whatever mark the screen would otherwise show.
                sb.Append(' ').Append(x == pointerX && y == pointerY ? '@' : c);
            }
            sb.AppendLine();
        }
        return sb.ToString();
    }

    /// <summary>
    /// The ring: every block by side and ring, the colour number of a moving block, '#' for a
    /// landed one.
    /// </summary>
    private static string Ring()
    {
        int sides = HJEMGlobalVariables.NUM_SIDES, rings = HJEMGlobalVariables.NUM_RINGS;
        char[,] cells = new char[sides, rings];
        foreach (BlockController block in UnityEngine.Object.FindObjectsOfType<BlockController>())
        {
            float step = 360f / sides;
            // The angle in degrees gets half a side added, is divided by the side width and
            // rounded. The double modulo keeps negative angles in range. With 6 sides, -30° gives
            // (0 / 60) = side 0, and 100° gives 130 / 60 ≈ 2.17, which rounds to side 2.
            int side = ((UnityEngine.Mathf.RoundToInt((block.getCurAngle() * UnityEngine.Mathf.Rad2Deg + 180f / sides) / step) % sides) + sides) % sides;
            // The ring index is the distance beyond the centre measured in segment widths. Blocks
            // outside rings 0 to rings - 1 are left out.
            int ring = UnityEngine.Mathf.RoundToInt((block.getCurDist() - HJEMGlobalVariables.CENTRE_SIZE) / HJEMGlobalVariables.SEGMENT_WIDTH);
            if (ring >= 0 && ring < rings)
            {
                // A block counts as landed only when the array holds this very block at its cell.
                // Otherwise the digit of its colour number is shown.
                cells[side, ring] = HJEMGlobalVariables.BLOCK_ARRAY[side, ring] == block ? '#' : (char)('0' + block.getColourNum());
            }
        }
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("HJEM scene " + SceneManager.GetActiveScene().buildIndex + ", ring: side by ring, a digit per moving block (its colour), # landed; score " + HJEMGlobalVariables.SCORE);
        // The outermost ring is printed first, so the centre ends up at the bottom.
        for (int ring = rings - 1; ring >= 0; ring--)
        {
            sb.Append(ring.ToString().PadLeft(3) + " ");
            for (int side = 0; side < sides; side++)
            {
                sb.Append(' ').Append(cells[side, ring] == '\0' ? '.' : cells[side, ring]);
            }
            sb.AppendLine();
        }
        return sb.ToString();
    }

    /// <summary>Colour glyphs as they show: each one's letter for its lit red, green and blue parts, '.' for void.</summary>
    private static string Glyphs(GameObject[] glyphs)
    {
        // A glyph's first three children are its red, green and blue parts. The bits of the lit
        // parts sum to an index into colourLetters, so lit red and blue gives 'M'.
        return string.Concat(glyphs.Select(g => colourLetters[Enumerable.Range(0, 3).Sum(i => g.transform.GetChild(i).gameObject.activeInHierarchy ? 1 << i : 0)]));
    }

    /// <summary>Parts as they show: each one's letter where it is lit, '.' where not.</summary>
    private static string Lit(IEnumerable<GameObject> parts, string letters)
    {
        // The letter for a part is taken by its position, so part i shows letters[i] when it is
        // lit.
        return string.Concat(parts.Select((part, i) => part.activeInHierarchy ? letters[i] : '.'));
    }
}
