/*
 * Drives one of four glyph tiles in a combination lock. Each pulse that reaches the tile is
 * reduced to its void, red, green and blue flags, shown as glyph objects and a matching material,
 * and turned into one digit of the shared string GlobalVariables.LockCombination. SetupPiece must
 * run first, since it maps the tile's column to the digit it owns. After each change the whole
 * string is compared with a fixed combination, and a match disables the GlitchController pieces at
 * row 2 in the lock's four columns.
 */
using UnityEngine;

public class GlyphLockController:InteractableController 
{
    public GameObject VoidGlyph; 
    public GameObject RedGlyph; 
    public GameObject GreenGlyph; 
    public GameObject BlueGlyph;
    public MeshRenderer[] piecesToRecolour;
    /// <summary>
    /// Index of this tile's digit in GlobalVariables.LockCombination; SetupPiece sets 0 to 3 for
    /// columns 228, 230, 232 and 234 and leaves -1 for any other column.
    /// </summary>
    int CombinationPosition = -1;
    /// <summary>
    /// Last masked pulse shown; it starts at 0, so a first pulse with no colour flags changes
    /// nothing.
    /// </summary>
    byte CurrentGlyph;

    void Start()
    {
    }

    void Update()
    {

    }

    public override void ActivatePiece()
    {
    }

    public override void CheatComplete()
    {
    }

    public override int ClickPiece()
    {
        return -1;
    }

    public override void DeactivatePiece()
    {
    }

    public override void EnablePiece(bool enable)
    {
    }

    public override void FadePiece(bool fade)
    {
    }

    public override void InvalidAdjacent()
    {
    }

    public override void PulseHit(byte pulse = 0)
    {
        if (isActiveAndEnabled && !GlobalVariables.PauseMenuOpen)
        {
            //We're only interested in the core pulse colours (that we actually care about)
            pulse &= Pulse.ZERO_DIRECTION;

            //Check to make sure that the glyph will actually change
            if (pulse != CurrentGlyph)
            {
                // Recorded before ChangeGlyph, so a repeat of the same pulse skips the sound and
                // the combination update.
                CurrentGlyph = pulse;

                //Change the glyph
                ChangeGlyph((pulse & Pulse.VOID) != 0, (pulse & Pulse.RED) != 0, (pulse & Pulse.GREEN) != 0, (pulse & Pulse.BLUE) != 0);
            }
        }
    }

    //SETUP
    public override void SetupPiece(int tileX, int tileY, bool drag, bool click, int tileValue, PieceTypes pieceType)
    {
        // Click and Drag are forced off whatever the drag and click arguments say.
        Click = false;
        Drag = false;
        PieceType = pieceType;

        TileX = tileX;
        TileY = tileY;
        TileValue = tileValue;

        VoidGlyph.SetActive(false);
        RedGlyph.SetActive(false);
        GreenGlyph.SetActive(false);
        BlueGlyph.SetActive(false);

        if(TileX == 228)
        {
            CombinationPosition = 0;
        }
        else if(TileX == 230)
        {
            CombinationPosition = 1;
        }
        else if(TileX == 232)
        {
            CombinationPosition = 2;
        }
        else if(TileX == 234)
        {
            CombinationPosition = 3;
        }
    }

    //CUSTOM
    void ChangeGlyph(bool voidComp, bool red, bool green, bool blue)
    {
        //Play sound
        GlobalVariables.AC.PlayLightSwitchNoise(false);

        //Change glyphs
        VoidGlyph.SetActive(voidComp);
        RedGlyph.SetActive(red);
        GreenGlyph.SetActive(green);
        BlueGlyph.SetActive(blue);

        //Re-colour pieces
        ReColourGlyths(GlobalVariables.GetColourMaterial(voidComp, red, green, blue, false));

        //Finally, update combination
        int glyphValue = 0;

        // Void adds nothing, so a void-only pulse gives digit 0, while red, green and blue add 1,
        // 2 and 4, so red plus blue gives 5.
        if (voidComp)
        {
            glyphValue = 0;
        }

        if (red)
        {
            glyphValue += 1;
        }

        if (green)
        {
            glyphValue += 2;
        }

        if (blue)
        {
            glyphValue += 4;
        }

        var chars = GlobalVariables.LockCombination.ToCharArray();

        if (glyphValue < 0)
        {
            chars[CombinationPosition] = '-';
        }
        else
        {
            // glyphValue is 0 to 7 here, a single character, so the first character of its text is
            // the whole digit.
            chars[CombinationPosition] = glyphValue.ToString()[0];
        }

        GlobalVariables.LockCombination = new string(chars);

        //Check to see if the combination has been set correctly
        if (GlobalVariables.LockCombination == "0351")
        {
            // The glitch at column 228, row 2 is looked up first; when it is present, a sound
            // plays and it and the glitches at columns 230, 232 and 234 are disabled.
            GlitchController firstGlitch = (GlitchController)GlobalVariables.GetInteractableControllerAt(228, 2);

            //Disable this and the other glitches
            if (firstGlitch != null)
            {
                GlobalVariables.AC.PlayLogoClunk1();
                firstGlitch.DisableGlitch();
                ((GlitchController)GlobalVariables.GetInteractableControllerAt(230, 2)).DisableGlitch();
                ((GlitchController)GlobalVariables.GetInteractableControllerAt(232, 2)).DisableGlitch();
                ((GlitchController)GlobalVariables.GetInteractableControllerAt(234, 2)).DisableGlitch();
            }
        }
    }

    void ReColourGlyths(Material glyphMaterial)
    {
        foreach (MeshRenderer piece in piecesToRecolour)
        {
            piece.material = glyphMaterial;
        }
    }
}
