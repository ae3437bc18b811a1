/*
 * Drives an emitter or receiver tile around a shared EmitterReceiver. SetupEmitter must run before
 * Update, which reads Emitter. For types other than EMIT_ONLY, Update grows power bars toward the
 * charge ratio and unlocks the receiver when it is full. It plays a discharge sound when the
 * charge drops to zero, and it follows changes to Emitter.PulseType. Unlocking plays particles and
 * sound, records shader globals, enables tutorial pieces and animates to an end state.
 * FinaliseUnlock also sets that end state, directly. ClickPiece moves the camera target one screen
 * along the pulse's axis.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EmitterController : InteractableController
{
    /// <summary>
    /// Filled by SetupEmitter from QuadsToRecolour. Until then ReColourGlyths has nothing to
    /// colour.
    /// </summary>
    List<MeshRenderer> quadRenderers = new List<MeshRenderer>();

    public GameObject GlyphParent;
    public GameObject RedGlyph, GreenGlyph, BlueGlyph, VoidGlyph, OpenGlyph, EmitterQuads, ReceiverQuads;
    public GameObject[] PowerVisQuads, UnlockQuads, QuadsToRecolour, PiecesForFade;
    public MeshRenderer[] PiecesToActivate;
    public ParticleSystem UnlockParticles;
    public AudioSource LocalAudioSource;
    public AudioClip Unlock, Discharge;

    public float maxVisSize = 0.3f;
    private bool UnlockComplete = false;
    /// <summary>
    /// Full bar height, read from the first unlock quad in Start before all quads are collapsed to
    /// height 0.
    /// </summary>
    private float UnlockSize;
    private int prevPower = 0;

    private EmitterReceiver Emitter;
    private Material glyphMaterial;
    private bool flashGlyph = false;

    public byte pulse { get; set; }

    private void Start()
    {
        UnlockSize = UnlockQuads[0].transform.localScale.y;
        foreach (var quad in UnlockQuads)
        {
            quad.transform.localScale = new Vector3(0.05f, 0, 1);
        }
    }

    private void Update()
    {
        if (Emitter != null && Emitter.Type != EmitterReceiver.EmitterType.EMIT_ONLY)
        {
            foreach (var quad in PowerVisQuads)
            {
                // Each frame moves 10% of the way toward maxVisSize times the charge ratio.
                // Example: CurrentPower 2 of MaxPower 4 gives a ratio of 0.5 and a target height
                // of 0.15.
                quad.transform.localScale = new Vector3(0.05f, Mathf.Lerp(quad.transform.localScale.y,
                    maxVisSize * (Mathf.Min(Emitter.MaxPower, (float)Emitter.CurrentPower / Emitter.MaxPower)), 0.1f), 1);
            }

            // Click stays false until an unlock sets it, so this unlock fires only once and never
            // while the pause menu is open.
            if (!Click)
            {
                if (Emitter.CurrentPower == Emitter.MaxPower && !GlobalVariables.PauseMenuOpen)
                {
                    UnlockReceiver();
                }
            }

            // prevPower holds last frame's charge, so the sound plays only on the frame power
            // falls to zero.
            if (Emitter.CurrentPower == 0 && prevPower > 0)
            {
                //Play empty sound

                PlayDischargeSound();
                if (Emitter.AnyPulse)
                {
                    VoidGlyph.SetActive(false);
                    RedGlyph.SetActive(false);
                    GreenGlyph.SetActive(false);
                    BlueGlyph.SetActive(false);
                }
            }
            else if (Emitter.CurrentPower == Emitter.MaxPower)
            {
                // Reapplies the stored glyph material on every frame that power is full.
                ReColourGlyths(glyphMaterial);
                flashGlyph = false;
            }

            prevPower = Emitter.CurrentPower;
        }

        // pulse holds the last value handled. Any difference from Emitter.PulseType means the
        // emitter changed pulse, and the glyphs and material are rebuilt.
        if (Emitter.AnyPulse && Emitter.PulseType != pulse)
        {
            //Emitter can change pulse
            pulse = Emitter.PulseType;
            // Pulse values are bit flags, so each colour is tested with a bitwise AND.
            bool voidPulse = (pulse & Pulse.VOID) != 0;
            bool red = (pulse & Pulse.RED) != 0;
            bool green = (pulse & Pulse.GREEN) != 0;
            bool blue = (pulse & Pulse.BLUE) != 0;

            VoidGlyph.SetActive(voidPulse);
            RedGlyph.SetActive(red);
            GreenGlyph.SetActive(green);
            BlueGlyph.SetActive(blue);
            glyphMaterial = GlobalVariables.GetColourMaterial(voidPulse, red, green, blue);
            ReColourGlyths(glyphMaterial);
        }
    }

    /** Sets up the emitter to have the right colours and right data
     * 
     */
    public void SetupEmitter(bool voidPulse, bool anyPulse, bool red, bool green, bool blue, byte pulse, EmitterReceiver emitter)
    {
        this.pulse = pulse;
        this.Emitter = emitter;

        OpenGlyph.SetActive(anyPulse);
        VoidGlyph.SetActive(voidPulse);
        RedGlyph.SetActive(red);
        GreenGlyph.SetActive(green);
        BlueGlyph.SetActive(blue);

        foreach (var quad in QuadsToRecolour)
        {
            //Add all mesh renderers to list for easy colouring
            quadRenderers.Add(quad.GetComponent<MeshRenderer>());
        }
        glyphMaterial = GlobalVariables.GetColourMaterial(voidPulse, red, green, blue);
        ReColourGlyths(glyphMaterial);

        // Must follow the assignment of Emitter, because SetupType reads Emitter.Type.
        SetupType();

        foreach (var piece in PiecesForFade)
        {
            AddPieceToFade(piece.GetComponent<MeshRenderer>());
        }

        DeactivateInstant();

        GlobalVariables.AddToVolumeEvent(ChangeVolume);
    }

    public void ChangeEmitterColour(bool voidPulse, bool red, bool green, bool blue)
    {
        VoidGlyph.SetActive(voidPulse);
        RedGlyph.SetActive(red);
        GreenGlyph.SetActive(green);
        BlueGlyph.SetActive(blue);
        glyphMaterial = GlobalVariables.GetColourMaterial(voidPulse, red, green, blue);
        ReColourGlyths(glyphMaterial);

        byte newPulse = pulse;

        // Keeps only the bits that Pulse.ZERO_COLOUR_PLUS_VOID allows, before ORing in the chosen
        // colour and void flags.
        newPulse &= Pulse.ZERO_COLOUR_PLUS_VOID;

        if (voidPulse)
            newPulse |= Pulse.VOID;
        if (red)
            newPulse |= Pulse.RED;
        if (green)
            newPulse |= Pulse.GREEN;
        if (blue)
            newPulse |= Pulse.BLUE;

        pulse = newPulse;
        // Writing the same value to the emitter keeps pulse equal to Emitter.PulseType, so
        // Update's change check does not fire again.
        Emitter.PulseType = newPulse;

        int newTileValue = this.TileValue;

        // The tile value's last digit picks the new value 80 plus that digit. Example: 23 becomes
        // 83. Last digits other than 1 to 4 keep the current value.
        if (this.TileValue % 10 == 1)
        {
            newTileValue = 81;
        }
        else if (this.TileValue % 10 == 2)
        {
            newTileValue = 82;
        }
        else if (this.TileValue % 10 == 3)
        {
            newTileValue = 83;
        }
        else if (this.TileValue % 10 == 4)
        {
            newTileValue = 84;
        }

        GlobalVariables.SetTileAt(TileX, TileY, newTileValue);
    }

    public void UnlockEmitter()
    {
        // Unlocks at once without particles, sound or tutorial changes. Setting Click stops Update
        // from unlocking again.
        FinaliseUnlock();
        Click = true;
        Emitter.Unlocked = true;
    }

    private void SetupType()
    {
        // EMIT_ONLY hides the receiver parts and power bars. Every other type hides the emitter
        // quads and moves the glyphs to z = -1.
        if (Emitter.Type == EmitterReceiver.EmitterType.EMIT_ONLY)
        {
            ReceiverQuads.SetActive(false);
            foreach (var quad in PowerVisQuads)
            {
                quad.SetActive(false);
            }
        }
        else
        {
            EmitterQuads.SetActive(false);
            GlyphParent.transform.localPosition = new Vector3(0, 0, -1);
        }
    }

    private void ReColourGlyths(Material glyphMaterial)
    {
        foreach (var mr in quadRenderers)
        {
            mr.material = glyphMaterial;
        }
    }

    private void UnlockReceiver()
    {
        UnlockParticles.Play();
        // The unlock animation lasts half of the particle system's duration.
        StartCoroutine(AnimateUnlock(UnlockParticles.main.duration / 2));
        Click = true;
        Emitter.Unlocked = true;

        TestForTutorialOn();

        PlayUnlockSound();
        GlobalVariables.UnlockShaderStartTime = Time.realtimeSinceStartup;
        // Divides the screen point by the screen size to get 0–1 coordinates. Example: (960, 540)
        // on a 1920×1080 screen gives (0.5, 0.5).
        GlobalVariables.UnlockShaderLocation = Camera.main.WorldToScreenPoint(transform.position);
        GlobalVariables.UnlockShaderLocation.x /= Screen.width;
        GlobalVariables.UnlockShaderLocation.y /= Screen.height;

        GlobalVariables.AddInteractableToList(this);
    }

    private void TestForTutorialOn()
    {
        // Only the tiles tested here enable a neighbouring piece. Prologue decides which
        // coordinates apply; the (73, 224) case applies either way.
        if (!GlobalVariables.Prologue && TileX == 56 && TileY == 227)
        {
            if (GlobalVariables.GetInteractableControllerAt(56, 226) != null)
            {
                GlobalVariables.GetInteractableControllerAt(56, 226).EnablePiece(true);
            }
        }
        else if (TileX == 73 && TileY == 224)
        {
            if (GlobalVariables.GetInteractableControllerAt(72, 224) != null)
            {
                GlobalVariables.GetInteractableControllerAt(72, 224).EnablePiece(true);
            }
        }
        else if (GlobalVariables.Prologue && TileX == 56 && TileY == 228)
        {
            if (GlobalVariables.GetInteractableControllerAt(56, 227) != null)
            {
                GlobalVariables.GetInteractableControllerAt(56, 227).EnablePiece(true);
            }
        }
    }

    /// <summary>
    /// Mirrors TestForTutorialOn for the same tiles. It disables the pieces that were enabled and,
    /// in two cases, enables a piece further along.
    /// </summary>
    private void TestForTutorialOff()
    {
        if (!GlobalVariables.Prologue && TileX == 56 && TileY == 227)
        {
            if (GlobalVariables.GetInteractableControllerAt(56, 226) != null)
            {
                GlobalVariables.GetInteractableControllerAt(56, 226).EnablePiece(false);
            }
            if (GlobalVariables.GetInteractableControllerAt(69, 226) != null)
            {
                GlobalVariables.GetInteractableControllerAt(69, 226).EnablePiece(true);
            }
        }
        else if (TileX == 73 && TileY == 224)
        {
            if (GlobalVariables.GetInteractableControllerAt(72, 224) != null)
            {
                GlobalVariables.GetInteractableControllerAt(72, 224).EnablePiece(false);
            }
            if (GlobalVariables.GetInteractableControllerAt(74, 224) != null)
            {
                GlobalVariables.GetInteractableControllerAt(74, 224).EnablePiece(false);
            }
        }
        else if (GlobalVariables.Prologue && TileX == 56 && TileY == 228)
        {
            if (GlobalVariables.GetInteractableControllerAt(56, 227) != null)
            {
                GlobalVariables.GetInteractableControllerAt(56, 227).EnablePiece(false);
            }
            if (GlobalVariables.GetInteractableControllerAt(69, 227))
            {
                GlobalVariables.GetInteractableControllerAt(69, 227).EnablePiece(true);
            }
        }


    }

    public void ChangeVolume(float volume)
    {
        LocalAudioSource.volume = volume;
    }

    private void PlayUnlockSound()
    {
        LocalAudioSource.clip = Unlock;
        LocalAudioSource.Play();
    }

    private void PlayDischargeSound()
    {
        LocalAudioSource.clip = Discharge;
        LocalAudioSource.Play();
    }

    private void OnDestroy()
    {
        GlobalVariables.RemoveFromVolumeEvent(ChangeVolume);
    }

    private IEnumerator AnimateUnlock(float totalTime)
    {
        //Iterate scale of all unlock quads (default 0.05 x 1)
        float time = 0;

        // Uses the first piece's red channel as the starting grey level for every piece.
        var initialColourValue = PiecesToActivate[0].material.color.r;
        var colourOffset = 1 - initialColourValue;

        while (time < totalTime)
        {
            time += Time.deltaTime;
            var percentage = time / totalTime;
            foreach (var quad in UnlockQuads)
            {
                quad.transform.localScale = new Vector3(0.05f, UnlockSize * Easing.easeInOutQuad(percentage), 1);
            }
            foreach (var piece in PiecesToActivate)
            {
                // Each channel moves from the starting grey toward 1 as percentage rises, giving a
                // grey that brightens to white.
                piece.material.color = new Color(
                    initialColourValue + Easing.easeOutQuad(percentage) * colourOffset,
                    initialColourValue + Easing.easeOutQuad(percentage) * colourOffset,
                    initialColourValue + Easing.easeOutQuad(percentage) * colourOffset);
            }
            yield return null;
        }
        FinaliseUnlock();
    }

    private void FinaliseUnlock()
    {
        // Stops AnimateUnlock and any other coroutine on this component, including activate or
        // deactivate fades. This prevents them from overwriting the final state set below.
        StopAllCoroutines();
        foreach (var quad in UnlockQuads)
        {
            quad.transform.localScale = new Vector3(0.05f, UnlockSize, 1);
        }
        foreach (var piece in PiecesToActivate)
        {
            // Replaces each piece's material with the shared glyph material, which drops the
            // per-instance colour the animation used.
            piece.material = GlobalVariables.glyphMaterial;
        }
        UnlockComplete = true;
    }

    #region IntController Functions




    public override void SetupPiece(int tileX, int tileY, bool drag, bool click, int tileValue, PieceTypes pieceType)
    {
        this.TileX = tileX;
        this.TileY = tileY;
        // Drag and click are forced to false whatever the caller passes; Click later becomes true
        // through an unlock.
        this.Drag = false;
        this.Click = false;
        this.TileValue = tileValue;

        this.PieceType = pieceType;
    }

    public override int ClickPiece()
    {
        
        var tilePosition = GlobalVariables.GetTilePosOnScreen(TileX, TileY);

        // Clicking before the animation ends skips straight to its final state.
        if (!UnlockComplete)
        {
            FinaliseUnlock();
        }
        // The horizontal flags are checked first. A pulse with both horizontal and vertical flags
        // moves only in x.
        if((pulse & Pulse.RIGHT) != 0 || (pulse & Pulse.LEFT) != 0)
        {
            //Check which direction to shift camera
            if(tilePosition.x < GlobalVariables.screenWidthInTiles / 2)
            {
                // Tiles in the left half step the target one screen left. Example: with a width of
                // 16 tiles, tile x 5 is below 8, so targetScreenX decreases.
                GlobalVariables.targetScreenX--;
            }
            else
            {
                GlobalVariables.targetScreenX++;
            }
        }
        else if ((pulse & Pulse.UP) != 0 || (pulse & Pulse.DOWN) != 0)
        {
            if (tilePosition.y < GlobalVariables.screenHeightInTiles / 2)
            {
                GlobalVariables.targetScreenY--;
            }
            else
            {
                GlobalVariables.targetScreenY++;
            }
        }
        TestForTutorialOff();
        return TileValue;
    }

    public override void FadePiece(bool fade)
    {
        return;
    }

    public override void EnablePiece(bool enable)
    {
        return;
    }

    public override void CheatComplete()
    {
        // Switching to EMIT_ONLY before the unlock means Update skips the power handling
        // afterwards.
        Emitter.Type = EmitterReceiver.EmitterType.EMIT_ONLY;
        Click = true;
        Emitter.CurrentPower = Emitter.MaxPower;
        UnlockReceiver();
    }

    public override void PulseHit(byte pulse = 0)
    {
        return;
    }
    #endregion

    public override void DeactivatePiece()
    {
        // Fades out over one second using the base class coroutine.
        StartCoroutine(DeactivatePieceCR(1f));
    }

    public override void ActivatePiece()
    {
        StartCoroutine(ActivatePieceCR(1f));
    }

    public override void InvalidAdjacent()
    {
        return;
    }
}
