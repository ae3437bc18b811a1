/*
 * Shows the current map screen's X and Y as coloured glyphs, and animates that readout while a
 * move to a target screen is pending. Update compares the screen values in GlobalVariables. A
 * settled change is drawn at once, while a pending target starts a counter that steps both values
 * upward every fifth frame, wrapping from 17 to 0. Each value passes through
 * UpdatePulseByLocation, which splits it into base-16 digits, then SetDigit, which picks colours,
 * then SetGlyphToColour, which toggles glyph parts and recolours them.
 */
using UnityEngine;

public class MapCoordinatesController : MonoBehaviour
{
    /// <summary>
    /// Entries 0 to 2 show X and entries 4 to 6 show Y, and each glyph needs at least four
    /// children.
    /// </summary>
    public GameObject[] ColourGlyphsTopLevel;
    /// <summary>
    /// Starting at -1 means the first Update sees a change for any screen coordinate of zero or
    /// above, so it draws the readout.
    /// </summary>
    private int lastX = -1;
    private int lastY = -1;

    /// <summary>
    /// A value of -1 means no transition has been captured yet. At the start of a transition it
    /// becomes 1, which gives each axis one extra step once it reaches its target.
    /// </summary>
    private int numSkipsX = -1;
    private int numSkipsY = -1;
    private int readoutX;
    private int readoutY;

    private int delayCounter = 0;
    private int targetX;
    private int targetY;

    // Start is called before the first frame update
    void Start()
    {
        PerformInitialSetup();
    }

    // Update is called once per frame
    void Update()
    {
        if (lastX != GlobalVariables.currentScreenX || lastY != GlobalVariables.currentScreenY) 
        {
            lastX = GlobalVariables.currentScreenX;
            lastY = GlobalVariables.currentScreenY;
            UpdatePulseByLocation(lastX, lastY);
            numSkipsX = -1;
            numSkipsY = -1;
        }
        else if (GlobalVariables.currentScreenX != GlobalVariables.targetScreenX || GlobalVariables.currentScreenY != GlobalVariables.targetScreenY)
        {
            if (numSkipsX == -1)
            {
                readoutX = GlobalVariables.currentScreenX;
                readoutY = GlobalVariables.currentScreenY;
                targetX = GlobalVariables.targetScreenX;
                targetY = GlobalVariables.targetScreenY;
                numSkipsX = 1;
                numSkipsY = 1;
            }

            // The post-increment runs a step only when the counter was a multiple of 5. The
            // counter is never reset, so the first step of a transition can come up to four frames
            // late.
            if (delayCounter++ % 5 == 0)
            {
                if (readoutX != targetX)
                {
                    readoutX++;
                }
                else
                {
                    // The extra step moves an axis off its target again, so it climbs a full lap
                    // before stopping with numSkips at 0. Example: readout 3 and target 5 give 4,
                    // 5, 6, then 7 to 17, then 0 to 5, where it stays. An axis that starts on its
                    // target also makes one lap.
                    if (numSkipsX > 0)
                    {
                        readoutX++;
                        numSkipsX--;
                    }
                }

                if (readoutY != targetY)
                {
                    readoutY++;
                }
                else
                {
                    if (numSkipsY > 0)
                    {
                        readoutY++;
                        numSkipsY--;
                    }
                }

                // This keeps the readout in the range 0 to 17, because stepping past 17 gives 18,
                // which wraps to 0.
                if (readoutX > 17)
                {
                    readoutX = 0;
                }

                if (readoutY > 17)
                {
                    readoutY = 0;
                }

                UpdatePulseByLocation(readoutX, readoutY);
            }
        }
    }

    private void PerformInitialSetup()
    {
        foreach(GameObject glyphs in ColourGlyphsTopLevel)
        {
            SetGlyphToColour(Pulse.VOID, glyphs);
        }
    }

    /// <summary>
    /// The low base-16 digit goes to a glyph pair and the next digit to a single glyph. Values of
    /// zero or below leave both digits at 0, which blanks their glyphs. Example: 17 gives 1 and 1,
    /// and 5 gives 5 and 0.
    /// </summary>
    private void UpdatePulseByLocation(int x, int y)
    {
        int[] digits = new int[4] { 0, 0, 0, 0 };              
        int count = 0;
        int digit;                                              // the current value mod 16
        while (x > 0)                                        // Standard decimal to base-16 conversion of x.
        {
            digit = (x % 16);
            x = (int)Mathf.Floor((float)x / 16);
            digits[count++] = digit;
        }
        SetDigit(ColourGlyphsTopLevel[0], ColourGlyphsTopLevel[1], digits[0]);
        SetDigit(ColourGlyphsTopLevel[2], null, digits[1]);


        digits = new int[4] { 0, 0, 0, 0 };                               // reset the digits
        count = 0;
        while (y > 0)                                        // Same as the x loop
        {
            digit = (y % 16);
            y = (int)Mathf.Floor((float)y / 16);
            digits[count++] = digit;
        }
        SetDigit(ColourGlyphsTopLevel[4], ColourGlyphsTopLevel[5], digits[0]);
        SetDigit(ColourGlyphsTopLevel[6], null, digits[1]);
    }

    /// <summary>
    /// A digit from 1 to 15 sets the small glyph from (value - 1) % 3 and the big glyph from (value
    /// - 1) / 3, and 0 blanks both. Example: 5 gives 1, green, and 1, yellow, while 15 gives 2,
    /// blue, and 4, white.
    /// </summary>
    private void SetDigit(GameObject smallDigit, GameObject bigDigit, int value)
    {
        if(value == 0)
        {
            SetGlyphToColour(Pulse.VOID, smallDigit);
            SetGlyphToColour(Pulse.VOID, bigDigit);
            return;
        }
        int smallValue = (value - 1) % 3;
        int bigValue = Mathf.FloorToInt((value - 1) / 3);
        switch (smallValue)
        {
            case 0:
                SetGlyphToColour(Pulse.RED, smallDigit);
                break;
            case 1:
                SetGlyphToColour(Pulse.GREEN, smallDigit);
                break;
            case 2:
                SetGlyphToColour(Pulse.BLUE, smallDigit);
                break;
            default:
                SetGlyphToColour(Pulse.VOID, smallDigit);
                break;
        }
        switch (bigValue)
        {
            case 0:
                SetGlyphToColour(Pulse.VOID, bigDigit);
                break;
            case 1:
                SetGlyphToColour(Pulse.YELLOW, bigDigit);
                break;
            case 2:
                SetGlyphToColour(Pulse.MAGENTA, bigDigit);
                break;
            case 3:
                SetGlyphToColour(Pulse.CYAN, bigDigit);
                break;
            case 4:
                SetGlyphToColour(Pulse.WHITE, bigDigit);
                break;
            default:
                SetGlyphToColour(Pulse.VOID, bigDigit);
                break;
        }
    }

    /// <summary>
    /// The colour is read as a bit mask, and the VOID, RED, GREEN and BLUE bits each switch one
    /// child part. A null glyph is ignored, which SetDigit relies on when a digit has no big glyph.
    /// </summary>
    private void SetGlyphToColour(byte colour, GameObject glyph)
    {
        if (glyph == null)
        {
            return;
        }
        bool isVoid = (colour & Pulse.VOID)!=0;
        bool red = (colour & Pulse.RED)!=0;
        bool green = (colour & Pulse.GREEN)!=0;
        bool blue = (colour & Pulse.BLUE)!=0;
        // Children 0 to 3 must be the red, green, blue and void parts, in that order. They are
        // switched before recolouring because GetComponentsInChildren skips inactive objects by
        // default, so the parts just turned off keep their old material.
        glyph.transform.GetChild(0).gameObject.SetActive(red);
        glyph.transform.GetChild(1).gameObject.SetActive(green);
        glyph.transform.GetChild(2).gameObject.SetActive(blue);
        glyph.transform.GetChild(3).gameObject.SetActive(isVoid);
        Material colourMat = GlobalVariables.GetColourMaterial(isVoid, red, green, blue, false);
        RecolourGlyphs(colourMat, glyph);
    }

    private void RecolourGlyphs(Material colourMat, GameObject glyph)
    {
        MeshRenderer[] glyphs = glyph.GetComponentsInChildren<MeshRenderer>();
        foreach(MeshRenderer mr in glyphs)
        {
            mr.material = colourMat;
        }
    }
}
