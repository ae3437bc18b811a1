/*
 * A serializable record of one emitter or receiver: its tile, its power, its pulse bits, and a
 * beat counter that drains the power when no valid pulse arrives in time. BeatPast runs once per
 * beat, and ValidPulseReceived runs when a matching pulse lands. Colour and direction are read
 * back by masking PulseType.
 */
using System;
using MessagePack;
using UnityEngine;

[Serializable, MessagePackObject(false)]
public class EmitterReceiver
{
    public enum EmitterType
    {
        EMIT_ONLY,
        EMIT_AND_RECEIVE,
        RECEIVE_ONLY
    }

    /// <summary>
    /// MessagePack writes these properties by their integer keys, so changing a key number breaks
    /// reading data saved before the change.
    /// </summary>
    [Key(0)]
    public int X { get; set; }
    [Key(1)]
    public int Y { get; set; }
    [Key(2)]
    public int CurrentPower { get; set; }
    [Key(3)]
    public int MaxPower { get; set; }
    [Key(4)]
    public int BeatsSinceLastPulse { get; set; }
    [Key(5)]
    public int MaxBeatsUntilReset { get; set; }
    [Key(6)]
    public byte PulseType { get; set; }
    [Key(7)]
    public EmitterType Type { get; set; }
    [Key(8)]
    public bool Unlocked { get; set; }
    [Key(9)]
    public bool AnyPulse { get; set; }

    public EmitterReceiver()
    {
    }

    public EmitterReceiver(int x, int y, int currentPower, byte pulseType, EmitterType type,
        bool anyPulse)
    {
        X = x;
        Y = y;
        MaxPower = 100;
        MaxBeatsUntilReset = 7;
        CurrentPower = currentPower;
        PulseType = pulseType;
        Type = type;
        Unlocked = false;
        AnyPulse = anyPulse;
    }

    public void BeatPast()
    {
        if (Type == EmitterType.EMIT_ONLY)
            return;

        BeatsSinceLastPulse++;
        // With MaxBeatsUntilReset at 7, the seventh beat after the last pulse drops power to 0.
        // The counter is not reset here, so later beats keep power at 0 and the log fires only
        // once.
        if (BeatsSinceLastPulse >= MaxBeatsUntilReset)
        {
            // Allow all
            if (AnyPulse)
            {
                PulseType &= Pulse.ZERO_COLOUR_PLUS_VOID;
            }

            if (CurrentPower > 0)
            {
                Debug.Log("Emitter deactivated at x: " + X + " | y: " + Y);
            }

            CurrentPower = 0;
        }
    }

    public void ValidPulseReceived()
    {
        CurrentPower = Mathf.Min(MaxPower, CurrentPower += GlobalVariables.PowerGainPerPulse);
        // For a non-negative count this gives 0, which restarts the countdown to reset.
        BeatsSinceLastPulse = Mathf.Min(0, BeatsSinceLastPulse);
    }

    public void ValidPulseReceived(byte colour)
    {
        // Set pulse to the new colour
        PulseType &= Pulse.ZERO_COLOUR_PLUS_VOID;
        PulseType |= colour;

        CurrentPower = Mathf.Min(MaxPower, CurrentPower += GlobalVariables.PowerGainPerPulse);
        BeatsSinceLastPulse = Mathf.Min(0, BeatsSinceLastPulse);
    }

    public byte GetColour()
    {
        return (byte) (PulseType & Pulse.COLOUR_ONLY);
    }

    public byte GetDirection()
    {
        return (byte) (PulseType & Pulse.DIRECTION_ONLY);
    }
}
