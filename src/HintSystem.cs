using System.Collections.Generic;

/// <summary>
/// The hints of the world, per screen, from Levels.Hints: each screen hands its hints out in
/// order, and each is used up as it is given. The updates switch the hints of their rooms once
/// each, flagged in GlobalVariables.HintSwapTriggered.
/// </summary>
public static class HintSystem
{
    private static Dictionary<string, Queue<GlobalVariables.Location>> hints;

    /// <summary>
    /// Every screen's hints as the world starts, and no update switched yet.
    /// </summary>
    public static void LoadHints()
    {
        hints = new Dictionary<string, Queue<GlobalVariables.Location>>();
        AddHints(Levels.Hints);
        GlobalVariables.HintSwapTriggered = new bool[GlobalVariables.HintSwapTriggered.Length];
    }

    /// <summary>
    /// Adds hints given as screenX, screenY, tileX, tileY; a screen named anew loses the hints it
    /// had left.
    /// </summary>
    private static void AddHints(int[] data)
    {
        HashSet<string> named = new HashSet<string>();
        for (int i = 0; i < data.Length; i += 4)
        {
            string key = data[i] + "|" + data[i + 1];
            if (named.Add(key))
            {
                hints[key] = new Queue<GlobalVariables.Location>();
            }
            hints[key].Enqueue(new GlobalVariables.Location(data[i + 2], data[i + 3]));
        }
    }

    private static Queue<GlobalVariables.Location> HintsAt(int screenX, int screenY)
    {
        if (hints == null)
        {
            LoadHints();
        }
        hints.TryGetValue(screenX + "|" + screenY, out Queue<GlobalVariables.Location> queue);
        return queue;
    }

    public static bool IsNewHint(int screenX, int screenY)
    {
        Queue<GlobalVariables.Location> queue = HintsAt(screenX, screenY);
        return queue != null && queue.Count > 0;
    }

    /// <summary>
    /// The screen's next hint tile, used up; (-1, -1) when none is left.
    /// </summary>
    public static GlobalVariables.Location GetNewHint(int screenX, int screenY)
    {
        if (!IsNewHint(screenX, screenY))
        {
            return new GlobalVariables.Location(-1, -1);
        }
        return HintsAt(screenX, screenY).Dequeue();
    }

    private static void SwitchHints(int update)
    {
        if (hints == null)
        {
            LoadHints();
        }
        if (!GlobalVariables.HintSwapTriggered[update])
        {
            GlobalVariables.HintSwapTriggered[update] = true;
            AddHints(Levels.HintUpdates[update]);
        }
    }

    public static void UpdateHintsFirstPurpleUpdate()
    {
        SwitchHints(0);
    }

    public static void UpdateHintsSecondPurpleUpdate()
    {
        SwitchHints(1);
    }

    public static void UpdateHintsPurpleDetour()
    {
        SwitchHints(2);
    }

    public static void UpdateHintsFirstBlueDetour()
    {
        SwitchHints(3);
    }

    public static void UpdateHintsBlueBoss1()
    {
        SwitchHints(4);
    }

    public static void UpdateHintsRedMiniDetour1()
    {
        SwitchHints(5);
    }

    public static void UpdateHintsRedSwitchRoom()
    {
        SwitchHints(6);
    }

    public static void UpdateHintsRedEndOfDetour()
    {
        SwitchHints(7);
    }

    public static void UpdateHintsRedBossRoom()
    {
        SwitchHints(8);
    }

    public static void UpdateHintsFinalRedRoom()
    {
        SwitchHints(9);
    }
}
