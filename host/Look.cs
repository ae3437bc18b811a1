using System.Text;

/// <summary>
/// The stand-in for the renderer: the current screen of the world as text, or the HJEM ring.
/// </summary>
public static class Look
{
    private static readonly string colourLetters = ".RGYBMCW";

    public static string Screen()
    {
        StringBuilder sb = new StringBuilder();
        if (GlobalVariables.currentLevelState == null || GlobalVariables.currentScreenX < 0)
        {
            if (HJEMGlobalVariables.BLOCK_ARRAY != null)
            {
                return Ring();
            }
            return "(no world built yet)\n";
        }
        int screenX = GlobalVariables.currentScreenX, screenY = GlobalVariables.currentScreenY;
        int x0 = screenX * GlobalVariables.tileWidthForScreenCalc, y0 = screenY * GlobalVariables.tileHeightforScreenCalc;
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
            if (er.Type != EmitterReceiver.EmitterType.EMIT_ONLY && er.X >= x0 && er.X <= x0 + 14 && er.Y >= y0 && er.Y <= y0 + 14)
            {
                sb.AppendLine("receiver " + er.X + "," + er.Y + " power " + er.CurrentPower + "/" + er.MaxPower + (er.Unlocked ? " unlocked" : ""));
            }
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
            int side = ((UnityEngine.Mathf.RoundToInt((block.getCurAngle() * UnityEngine.Mathf.Rad2Deg + 180f / sides) / step) % sides) + sides) % sides;
            int ring = UnityEngine.Mathf.RoundToInt((block.getCurDist() - HJEMGlobalVariables.CENTRE_SIZE) / HJEMGlobalVariables.SEGMENT_WIDTH);
            if (ring >= 0 && ring < rings)
            {
                cells[side, ring] = HJEMGlobalVariables.BLOCK_ARRAY[side, ring] == block ? '#' : (char)('0' + block.getColourNum());
            }
        }
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("HJEM ring: side by ring, a digit per moving block (its colour), # landed; score " + HJEMGlobalVariables.SCORE);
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
}
