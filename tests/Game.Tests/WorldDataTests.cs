using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldDataTests
{
    [Fact]
    public void NewSlotHoldsThePiecesTheCodeFixes()
    {
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        int[] level = GlobalVariables.CreateBlankLevelState(0).LevelState;
        int width = GlobalVariables.tileWidth;
        int At(int x, int y) => level[y * width + x];

        foreach (GlobalVariables.Location node in GlobalVariables.powerNodeLocations)
        {
            Assert.Equal(7, At(node.x, node.y));
        }
        for (int i = 0; i < GlobalVariables.HJEMLocations.Length; i++)
        {
            Assert.Equal(185 + i, At(GlobalVariables.HJEMLocations[i].x, GlobalVariables.HJEMLocations[i].y));
        }
        // A glyph lock in each combination column, over the glitch that the combination clears.
        foreach (int x in new[] { 228, 230, 232, 234 })
        {
            int locks = 0;
            for (int y = 0; y < 15; y++)
            {
                locks += At(x, y) == 200 ? 1 : 0;
            }
            Assert.Equal(1, locks);
            Assert.Equal(6, At(x, 2));
        }
        // The tutorial mirrors can be clicked (last digit 5-8).
        Assert.InRange(At(51, 231) % 10, 5, 8);
        Assert.InRange(At(51, 227) % 10, 5, 8);
        // The world is not the Prologue: no trigger for the Tesseract's Prologue appearance.
        Assert.NotEqual(189, At(94, 232));

        // A 317 button with its 318 and 319 doors on another screen, and a glitch under a mini
        // cannon's scan squares (the 5 x 5 tiles round it).
        int ScreenOf(int code)
        {
            int i = System.Array.IndexOf(level, code);
            Assert.NotEqual(-1, i);
            return (i % width / 14 * 100) + (i / width / 14);
        }
        Assert.NotEqual(ScreenOf(317), ScreenOf(318));
        Assert.Equal(ScreenOf(318), ScreenOf(319));
        Assert.Contains(Enumerable.Range(0, level.Length).Where(i => level[i] == 10),
            i => Enumerable.Range(0, 25).Any(k => At((i % width) + (k % 5) - 2, (i / width) + (k / 5) - 2) == 6));

        Dictionary<int, int> teleports = new Dictionary<int, int>();
        foreach (int tile in level)
        {
            if (tile > 200 && tile < 301)
            {
                teleports[tile] = teleports.GetValueOrDefault(tile) + 1;
            }
        }
        Assert.NotEmpty(teleports);
        Assert.All(teleports, pair => Assert.Equal(2, pair.Value));
    }
}
