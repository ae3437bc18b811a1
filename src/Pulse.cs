/// <summary>
/// Holds a pulse's tile coordinates and a status byte, with masks and rotations for that byte. Bits
/// 0 to 2 hold colour (RED 1, GREEN 2, BLUE 4, with mixes formed by OR, e.g. YELLOW 3 = RED|GREEN
/// and WHITE 7), bits 3 to 6 hold the directions UP 8, RIGHT 16, DOWN 32 and LEFT 64, and bit 7 is
/// VOID. Each ZERO_ value is 255 minus a bit or group, e.g. ZERO_UP 247 = 255 - 8, for clearing it
/// with &amp;. The rotations touch only direction bits, so colour and void pass through unchanged.
/// </summary>
public class Pulse
{
    // Public Static
    public static byte NOTHING = 0;
    public static byte VOID = 128;
    public static byte RED = 1;
    public static byte GREEN = 2;
    public static byte BLUE = 4;
    public static byte YELLOW = 3;
    public static byte MAGENTA = 5;
    public static byte CYAN = 6;
    public static byte WHITE = 7;
    public static byte UP = 8;
    public static byte RIGHT = 16;
    public static byte DOWN = 32;
    public static byte LEFT = 64;
    public static byte COLOUR_PLUS_VOID = 135;
    public static byte COLOUR_ONLY = 7;
    /// <summary>
    /// 8 + 16 + 32 + 64: every direction bit.
    /// </summary>
    public static byte DIRECTION_ONLY = 120;
    public static byte ZERO_UP = 247;
    public static byte ZERO_RIGHT = 239;
    public static byte ZERO_DOWN = 223;
    public static byte ZERO_LEFT = 191;
    /// <summary>
    /// Same value as COLOUR_PLUS_VOID: clearing every direction keeps the colour and void bits.
    /// </summary>
    public static byte ZERO_DIRECTION = 135;
    public static byte ZERO_COLOUR = 248;
    public static byte ZERO_COLOUR_PLUS_VOID = 120;
    public static byte ZERO_VOID = 127;

    // Public
    public int X { get { return x; } set { x = value; } }
    public int Y { get { return y; } set { y = value; } }
    public byte Status { get { return status; } set { status = value; } }

    // Private
    private int x, y;
    private byte status;

    // Functions
    public Pulse(int x, int y, byte status)
    {
        this.x = x;
        this.y = y;
        this.status = status;
    }

    public static byte RotatePulse90Clockwise(byte pulse)
    {
        // Adjacent pairs are tested first so a diagonal rotates as a unit; e.g. UP|RIGHT (24)
        // drops UP and gains DOWN, giving RIGHT|DOWN (48). Only the first matching branch runs.
        if (((pulse & Pulse.UP) != 0) && ((pulse & Pulse.RIGHT) != 0))
        {
            pulse &= Pulse.ZERO_UP;
            pulse |= Pulse.DOWN;
        }
        else if (((pulse & Pulse.RIGHT) != 0) && ((pulse & Pulse.DOWN) != 0))
        {
            pulse &= Pulse.ZERO_RIGHT;
            pulse |= Pulse.LEFT;
        }
        else if (((pulse & Pulse.DOWN) != 0) && ((pulse & Pulse.LEFT) != 0))
        {
            pulse &= Pulse.ZERO_DOWN;
            pulse |= Pulse.UP;
        }
        else if (((pulse & Pulse.LEFT) != 0) && ((pulse & Pulse.UP) != 0))
        {
            pulse &= Pulse.ZERO_LEFT;
            pulse |= Pulse.RIGHT;
        }
        else if ((pulse & Pulse.UP) != 0)
        {
            // A single direction moves to its clockwise neighbour, e.g. RED|UP (9) becomes
            // RED|RIGHT (17). With no direction bits set, the byte is returned unchanged.
            pulse &= Pulse.ZERO_UP;
            pulse |= Pulse.RIGHT;
        }
        else if ((pulse & Pulse.RIGHT) != 0)
        {
            pulse &= Pulse.ZERO_RIGHT;
            pulse |= Pulse.DOWN;
        }
        else if ((pulse & Pulse.DOWN) != 0)
        {
            pulse &= Pulse.ZERO_DOWN;
            pulse |= Pulse.LEFT;
        }
        else if ((pulse & Pulse.LEFT) != 0)
        {
            pulse &= Pulse.ZERO_LEFT;
            pulse |= Pulse.UP;
        }
        return pulse;
    }

    public static byte RotatePulse45Clockwise(byte pulse)
    {
        // Eight steps make a full turn: a diagonal drops its anticlockwise bit (UP|RIGHT becomes
        // RIGHT), and a single direction gains its clockwise neighbour. So UP 8 goes to 24, then
        // 16, then 48, then 32, and so on.
        if (((pulse & Pulse.UP) != 0) && ((pulse & Pulse.RIGHT) != 0))
        {
            pulse &= Pulse.ZERO_UP;
        }
        else if (((pulse & Pulse.RIGHT) != 0) && ((pulse & Pulse.DOWN) != 0))
        {
            pulse &= Pulse.ZERO_RIGHT;
        }
        else if (((pulse & Pulse.DOWN) != 0) && ((pulse & Pulse.LEFT) != 0))
        {
            pulse &= Pulse.ZERO_DOWN;
        }
        else if (((pulse & Pulse.LEFT) != 0) && ((pulse & Pulse.UP) != 0))
        {
            pulse &= Pulse.ZERO_LEFT;
        }
        else if ((pulse & Pulse.UP) != 0)
        {
            pulse |= Pulse.RIGHT;
        }
        else if ((pulse & Pulse.RIGHT) != 0)
        {
            pulse |= Pulse.DOWN;
        }
        else if ((pulse & Pulse.DOWN) != 0)
        {
            pulse |= Pulse.LEFT;
        }
        else if ((pulse & Pulse.LEFT) != 0)
        {
            pulse |= Pulse.UP;
        }
        return pulse;
    }

    public static byte RotatePulse90AntiClockwise(byte pulse)
    {
        // Mirror of the clockwise turn: UP|RIGHT (24) loses RIGHT and gains LEFT, giving UP|LEFT
        // (72), and a single UP becomes LEFT.
        if (((pulse & Pulse.UP) != 0) && ((pulse & Pulse.RIGHT) != 0))
        {
            pulse &= Pulse.ZERO_RIGHT;
            pulse |= Pulse.LEFT;
        }
        else if (((pulse & Pulse.LEFT) != 0) && ((pulse & Pulse.UP) != 0))
        {
            pulse &= Pulse.ZERO_UP;
            pulse |= Pulse.DOWN;
        }
        else if (((pulse & Pulse.DOWN) != 0) && ((pulse & Pulse.LEFT) != 0))
        {
            pulse &= Pulse.ZERO_LEFT;
            pulse |= Pulse.RIGHT;
        }
        else if (((pulse & Pulse.RIGHT) != 0) && ((pulse & Pulse.DOWN) != 0))
        {
            pulse &= Pulse.ZERO_DOWN;
            pulse |= Pulse.UP;
        }
        else if ((pulse & Pulse.UP) != 0)
        {
            pulse &= Pulse.ZERO_UP;
            pulse |= Pulse.LEFT;
        }
        else if ((pulse & Pulse.LEFT) != 0)
        {
            pulse &= Pulse.ZERO_LEFT;
            pulse |= Pulse.DOWN;
        }
        else if ((pulse & Pulse.DOWN) != 0)
        {
            pulse &= Pulse.ZERO_DOWN;
            pulse |= Pulse.RIGHT;
        }
        else if ((pulse & Pulse.RIGHT) != 0)
        {
            pulse &= Pulse.ZERO_RIGHT;
            pulse |= Pulse.UP;
        }
        return pulse;
    }

    public static byte RotatePulse45AntiClockwise(byte pulse)
    {
        // Mirror of the 45 degree clockwise step: UP|RIGHT becomes UP by dropping RIGHT, and a
        // single UP becomes UP|LEFT (72).
        if (((pulse & Pulse.UP) != 0) && ((pulse & Pulse.RIGHT) != 0))
        {
            pulse &= Pulse.ZERO_RIGHT;
        }
        else if (((pulse & Pulse.LEFT) != 0) && ((pulse & Pulse.UP) != 0))
        {
            pulse &= Pulse.ZERO_UP;
        }
        else if (((pulse & Pulse.DOWN) != 0) && ((pulse & Pulse.LEFT) != 0))
        {
            pulse &= Pulse.ZERO_LEFT;
        }
        else if (((pulse & Pulse.RIGHT) != 0) && ((pulse & Pulse.DOWN) != 0))
        {
            pulse &= Pulse.ZERO_DOWN;
        }
        else if ((pulse & Pulse.UP) != 0)
        {
            pulse |= Pulse.LEFT;
        }
        else if ((pulse & Pulse.LEFT) != 0)
        {
            pulse |= Pulse.DOWN;
        }
        else if ((pulse & Pulse.DOWN) != 0)
        {
            pulse |= Pulse.RIGHT;
        }
        else if ((pulse & Pulse.RIGHT) != 0)
        {
            pulse |= Pulse.UP;
        }
        return pulse;
    }
}
