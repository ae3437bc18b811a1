using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The start: does the host's part as Unity would. It builds the scene of a build index in code,
/// runs frames at a fixed step, feeds Input from typed lines and prints what the game logs.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        int scene = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 0;
        Engine.SceneBuilder = Scenes.Build;
        Engine.LoadScene(scene);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!Command(line))
            {
                break;
            }
        }
        Engine.Quit();
        return 0;
    }

    /// <summary>
    /// One typed line: press NAME, release NAME, axis NAME VALUE, mouse X Y (screen pixels),
    /// tile X Y (the mouse onto a world tile), cell X Y (onto a cell of the page in view), wait
    /// SECONDS, overlay on|off (the Steam overlay), look, close (the browser page closing), quit.
    /// Blank lines and # comments are skipped.
    /// </summary>
    public static bool Command(string line)
    {
        string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return true;
        }
        try
        {
            switch (words[0].ToLowerInvariant())
            {
                case "press":
                    Input.SetButton(words[1], true);
                    break;
                case "release":
                    Input.SetButton(words[1], false);
                    break;
                case "axis":
                    Input.SetAxis(words[1], Number(words[2]));
                    break;
                case "mouse":
                    Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0);
                    break;
                case "tile":
                    Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(Number(words[1]), -Number(words[2]), 0));
                    break;
                case "cell":
                    // A cell of the 15 x 15 page the camera looks at (slot menu, pause, settings).
                    Vector3 centre = Camera.main.transform.position;
                    Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(centre.x + Number(words[1]) - 7, centre.y + 7 - Number(words[2]), 0));
                    break;
                case "map":
                    // A screen of the world map on the pause screen.
                    Transform map = GlobalVariables.GC.PauseRoot.GetComponentsInChildren<MapPointerController>()[0].transform.parent;
                    Input.mousePosition = Camera.main.WorldToScreenPoint(map.TransformPoint(GlobalVariables.GC.MapPosition((int)Number(words[1]), (int)Number(words[2]))));
                    break;
                case "wait":
                    Engine.Run(Number(words[1]));
                    break;
                case "overlay":
                    // The Steam overlay opening (on) or closing (off).
                    Steamworks.SteamUtils.SimulateOverlay(words[1] == "on");
                    break;
                case "look":
                    Console.Out.Write(Look.Screen());
                    break;
                case "close":
                    // What the page's script does as the page closes: OnClose on that object.
                    GameObject.Find("OnCloseListener")?.GetComponent<OnCloseListener>().OnClose();
                    return false;
                case "quit":
                    return false;
                default:
                    Console.Out.WriteLine("? words: press, release, axis, mouse, tile, cell, map, wait, overlay, look, close, quit");
                    break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
        {
            Console.Out.WriteLine("? " + line);
        }
        return true;
    }

    private static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }
}
