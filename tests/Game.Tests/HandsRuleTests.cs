using UnityEngine;
using Xunit;

/// <summary>
/// Where the player's hands may put pieces, and the click-twice way of moving them, on a screen
/// the world leaves empty (0,0).
/// </summary>
public class HandsRuleTests
{
    static void Drag(int fromX, int fromY, int toX, int toY)
    {
        Play.Lines("tile " + fromX + " " + fromY, "press ClickM", "wait 0.1", "tile " + toX + " " + toY, "wait 0.1", "release ClickM", "wait 0.1");
    }

    [Fact]
    public void PiecesGoDownOnlyOnEmptyTilesInsideTheScreenAndNotBesideAPrism()
    {
        // A movable mirror by a wall, two movable prisms.
        Play.ContinueWith(0, 0, 4, 0, 3, 9, 107, 4, 9, 3, 5, 5, 117, 8, 5, 113);

        Drag(3, 9, 4, 9);
        Assert.Equal(107, GlobalVariables.GetTileAt(3, 9));
        Drag(3, 9, 0, 9);
        Assert.Equal(107, GlobalVariables.GetTileAt(3, 9));
        Assert.Equal(0, GlobalVariables.GetTileAt(0, 9));
        Drag(8, 5, 6, 5);
        Assert.Equal(113, GlobalVariables.GetTileAt(8, 5));
        Drag(8, 5, 7, 7);
        Assert.Equal(113, GlobalVariables.GetTileAt(7, 7));
        Assert.Equal(0, GlobalVariables.GetTileAt(8, 5));

        // Clicked twice: up from one tile, down on another; twice on the same tile turns it.
        GlobalVariables.DragClickDisabled = true;
        Play.ClickTile(3, 9);
        Play.ClickTile(3, 11);
        Assert.Equal(107, GlobalVariables.GetTileAt(3, 11));
        Play.ClickTile(3, 11);
        Play.ClickTile(3, 11);
        Assert.Equal(108, GlobalVariables.GetTileAt(3, 11));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void FastForwardTriplesTheBeatUnlessBlocked()
    {
        Play.ContinueWith(5, 15, 4, 0);
        int beats = 0;
        GlobalVariables.PulseEvent count = () => beats++;
        GlobalVariables.ActivatePulse += count;
        try
        {
            Play.Lines("wait 3");
            int normal = beats;
            beats = 0;
            Play.Lines("press FF", "wait 3", "release FF", "wait 0.1");
            Assert.InRange(beats, normal * 3 - 1, normal * 3 + 1);
            Assert.Equal(0f, GlobalVariables.FastForwardAmount);

            GlobalVariables.BlockFastForward = true;
            beats = 0;
            Play.Lines("press FF", "wait 3", "release FF");
            Assert.InRange(beats, normal - 1, normal + 1);
        }
        finally
        {
            GlobalVariables.ActivatePulse -= count;
        }
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void KeysStepTheCursorBetweenClickablePieces()
    {
        // Two clickable mirrors; the mouse rests on the first.
        Play.ContinueWith(0, 0, 4, 0, 3, 5, 105, 9, 10, 105);
        Play.Lines("tile 3 5", "wait 0.1");

        Play.Lines("press HorizontalK", "axis HorizontalK 1", "wait 0.1", "release HorizontalK", "axis HorizontalK 0", "wait 0.1");
        Play.Lines("press ClickK", "wait 0.1", "release ClickK", "wait 0.1");
        Assert.Equal(105, GlobalVariables.GetTileAt(3, 5));
        Assert.Equal(106, GlobalVariables.GetTileAt(9, 10));
        Assert.Empty(Engine.Exceptions);
    }
}
