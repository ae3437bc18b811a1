using System.IO;
using UnityEngine;

/// <summary>
/// Plays scene 0 as a player does in the host: typed lines for the mouse, buttons and waits.
/// </summary>
public static class Play
{
    /// <summary>
    /// A fresh player on scene 0 with its save folder; the slot menu is up after this.
    /// </summary>
    public static void Start(string dataPath = null)
    {
        Engine.Clear();
        Application.persistentDataPath = dataPath ?? Directory.CreateTempSubdirectory().FullName;
        Engine.SceneBuilder = Scenes.Build;
        Engine.LoadScene(0);
        Engine.Frame();
    }

    public static void Lines(params string[] lines)
    {
        foreach (string line in lines)
        {
            Program.Command(line);
        }
    }

    /// <summary>
    /// A click of the left mouse button where the mouse is.
    /// </summary>
    public static void Click()
    {
        Lines("press ClickM", "wait 0.05", "release ClickM", "wait 0.05");
    }

    /// <summary>
    /// Picks a slot (0 red, 1 green, 2 blue) on the slot menu and waits for its world.
    /// </summary>
    public static void ChooseSlot(int slot)
    {
        Lines("cell " + (4 + (3 * slot)) + " 7");
        Click();
        Lines("wait 8");
    }

    /// <summary>
    /// Continues slot 0 as saved on a screen at a game and boss phase, from the slot menu, the
    /// slot's world also holding the given x, y, code tiles.
    /// </summary>
    public static void ContinueWith(int screenX, int screenY, int gamePhase, int bossPhase, params int[] tiles)
    {
        Start();
        LevelStateHolder slot = GlobalVariables.GetLevelState(0);
        for (int i = 0; i < tiles.Length; i += 3)
        {
            slot.LevelState[(tiles[i + 1] * GlobalVariables.tileWidth) + tiles[i]] = tiles[i + 2];
        }
        slot.CurrentlyUsed = true;
        slot.CurrScreenX = screenX;
        slot.CurrScreenY = screenY;
        slot.CurrentGamePhase = gamePhase;
        slot.CurrentBossPhase = bossPhase;
        ChooseSlot(0);
    }

    public static void ClickTile(int x, int y)
    {
        Lines("tile " + x + " " + y);
        Click();
    }
}
