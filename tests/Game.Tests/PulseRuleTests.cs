using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules pulses follow, on a screen the world leaves empty (0,0) laid out for each case.
/// </summary>
public class PulseRuleTests
{
    static EmitterReceiver Receiver(int x, int y)
    {
        return GlobalVariables.GetEmitter(x, y);
    }

    [Fact]
    public void PrismsSplitWhiteIntoItsColoursAndTeleportsCarryPulsesOn()
    {
        // The teleport pair 239 is moved here from where the world has it.
        List<int> tiles = new List<int>
        {
            // A white line into a prism: red turns up, green goes on, blue turns down.
            2, 7, 72, 6, 7, 111, 6, 3, 15, 10, 7, 26, 6, 11, 47,
            // A red line into a teleport comes out of its pair.
            2, 1, 12, 4, 1, 239, 10, 13, 239, 12, 13, 16,
            // A yellow line doesn't charge a green receiver.
            8, 1, 32, 12, 1, 26
        };
        for (int y = 0; y < GlobalVariables.tileHeight; y++)
        {
            for (int x = 0; x < GlobalVariables.tileWidth; x++)
            {
                if (Levels.level1[y, x] == 239)
                {
                    tiles.AddRange(new[] { x, y, 0 });
                }
            }
        }
        Play.ContinueWith(0, 0, 4, 0, tiles.ToArray());
        Play.Lines("wait 8");

        Assert.True(Receiver(6, 3).Unlocked);
        Assert.True(Receiver(10, 7).Unlocked);
        Assert.True(Receiver(6, 11).Unlocked);
        Assert.True(Receiver(12, 13).Unlocked);
        Assert.Equal(0, Receiver(12, 1).CurrentPower);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AnyColourReceiversTakeTheColourTheyGetAndClosedDoorsStopPulses()
    {
        Play.ContinueWith(0, 0, 4, 0,
            // An any-colour receiver takes the red that reaches it first, then refuses blue.
            2, 3, 42, 6, 3, 86, 6, 1, 13,
            // A closed door before a receiver.
            2, 11, 22, 5, 11, 302, 9, 11, 26);
        Play.Lines("wait 8");

        EmitterReceiver any = Receiver(6, 3);
        Assert.True(any.Unlocked);
        Assert.Equal(Pulse.RED, any.GetColour());
        Assert.Equal(0, Receiver(9, 11).CurrentPower);
        Assert.Equal(0, GlobalVariables.GetPulseAt(6, 11));
        Assert.Empty(Engine.Exceptions);
    }
}
