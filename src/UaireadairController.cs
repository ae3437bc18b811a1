/*
 * Shows GlobalVariables.BarsTaken as coloured glyphs in base 16. Update redraws only when the
 * count changes; each of the lowest four hex digits is drawn by a small and a big glyph pair, and
 * the fifth digit lights up to three super glyphs. Colours are set by toggling four child objects
 * of a glyph and giving its active renderers a shared colour material.
 */
using UnityEngine;

public class UaireadairController : MonoBehaviour
{
    public GameObject[] ColourGlyphsTopLevel;
    public GameObject[] SuperGlyphs;

    /// <summary>
    /// Forces a draw on the first Update unless BarsTaken is itself -1.
    /// </summary>
    int lastTime = -1;
    
    // Start is called before the first frame update
    void Start()
    {
        PerformInitialSetup();
    }

    // Update is called once per frame
    void Update()
    {
        if (lastTime != GlobalVariables.BarsTaken)
        {
            UpdatePulseByTime(GlobalVariables.BarsTaken);
            lastTime = GlobalVariables.BarsTaken;
        }
    }

    /// <summary>
    /// Setup all lights to off
    /// </summary>
    void PerformInitialSetup()
    {
        foreach (GameObject topLevel in ColourGlyphsTopLevel)
        {
            SetGlyphToColour(Pulse.VOID, topLevel);
        }
    }

    /// <summary>
    /// Update the light configuration to match a change in pulse
    /// </summary>
    void UpdatePulseByTime(int numBars)
    {
        // Eight slots hold every base-16 digit of a positive int; a zero or negative count leaves
        // them all 0.
        int[] digitsInBase16 = new int[8];
        int digit;
        int idx = 0;
        
        while (numBars > 0)
        {
            digit = numBars % 16;
            numBars = Mathf.FloorToInt(numBars/16);
            digitsInBase16[idx++] = digit;
        }
        
        // Example: 100 bars is 0x64, so the digits are 4, 6, 0, 0; pair 0 shows 4, pair 1 shows 6
        // and the rest are blank. ColourGlyphsTopLevel needs at least eight entries.
        SetDigit(ColourGlyphsTopLevel[0], ColourGlyphsTopLevel[1], digitsInBase16[0]);
        SetDigit(ColourGlyphsTopLevel[2], ColourGlyphsTopLevel[3], digitsInBase16[1]);
        SetDigit(ColourGlyphsTopLevel[4], ColourGlyphsTopLevel[5], digitsInBase16[2]);
        SetDigit(ColourGlyphsTopLevel[6], ColourGlyphsTopLevel[7], digitsInBase16[3]);

        SuperGlyphs[0].SetActive(false);
        SuperGlyphs[1].SetActive(false);
        SuperGlyphs[2].SetActive(false);
        
        // The fifth digit turns on one super glyph per unit, capped at three; digits above it are
        // not shown.
        if (digitsInBase16[4] > 0)
        {
            SuperGlyphs[0].SetActive(true);
        }
        if (digitsInBase16[4] > 1)
        {
            SuperGlyphs[1].SetActive(true);
        }
        if (digitsInBase16[4] > 2)
        {
            SuperGlyphs[2].SetActive(true);
        }
    }

    void SetDigit(GameObject smallDigit, GameObject bigDigit, int value)
    {
        // Zero blanks both glyphs.
        if (value == 0)
        {
            SetGlyphToColour(Pulse.VOID, smallDigit);
            SetGlyphToColour(Pulse.VOID, bigDigit);
            return;
        }
        
        // A digit 1-15 is 1 + small + 3*big, with small 0-2 and big 0-4. Example: 6 gives small 2
        // (blue) and big 1 (yellow); 15 gives blue and white.
        int smallValue = (value - 1) % 3;
        int bigValue = Mathf.FloorToInt((value - 1) / 3);
        
        if (smallValue == 0)
        {
            SetGlyphToColour(Pulse.RED, smallDigit);
        }
        else if (smallValue == 1)
        {
            SetGlyphToColour(Pulse.GREEN, smallDigit);
        }
        else if (smallValue == 2)
        {
            SetGlyphToColour(Pulse.BLUE, smallDigit);
        }
        else
        {
            SetGlyphToColour(Pulse.VOID, smallDigit);
        }
        
        
        if (bigValue == 0)
        {
            SetGlyphToColour(Pulse.VOID, bigDigit);
            return;
        }
        
        if (bigValue == 1)
        {
            SetGlyphToColour(Pulse.YELLOW, bigDigit);
            return;
        }
        
        if (bigValue == 2)
        {
            SetGlyphToColour(Pulse.MAGENTA, bigDigit);
            return;
        }
        
        if (bigValue == 3)
        {
            SetGlyphToColour(Pulse.CYAN, bigDigit);
            return;
        }
        
        if (bigValue == 4)
        {
            SetGlyphToColour(Pulse.WHITE, bigDigit);
            return;
        }
        
        SetGlyphToColour(Pulse.VOID, bigDigit);
    }
    
    /// <summary>
    /// Fade in the glyph to the correct colour
    /// </summary>
    void SetGlyphToColour(byte colour, GameObject glyph)
    {
        // Each flag is tested separately, so a colour carrying several bits shows several child
        // glyphs at once.
        bool isVoid = (colour & Pulse.VOID) != 0;
        bool isRed = (colour & Pulse.RED) != 0;
        bool isGreen = (colour & Pulse.GREEN) != 0;
        bool isBlue = (colour & Pulse.BLUE) != 0;
        
        // Each glyph needs at least four children in the order red, green, blue, void.
        glyph.transform.GetChild(0).gameObject.SetActive(isRed);
        glyph.transform.GetChild(1).gameObject.SetActive(isGreen);
        glyph.transform.GetChild(2).gameObject.SetActive(isBlue);
        glyph.transform.GetChild(3).gameObject.SetActive(isVoid);
        
        Material mat = GlobalVariables.GetColourMaterial(isVoid, isRed, isGreen, isBlue, false);
        RecolourGlyphs(mat, glyph);
    }

    /// <summary>
    /// Recolour a glyph with a function
    /// </summary>
    void RecolourGlyphs(Material colourMat, GameObject glyph)
    {
        // GetComponentsInChildren skips inactive objects, so only the children just switched on,
        // plus any other active renderers, take the material.
        MeshRenderer[] mrs = glyph.GetComponentsInChildren<MeshRenderer>();
        
        foreach (MeshRenderer mr in mrs)
        {
            mr.material = colourMat;
        }
    }
}
