/*
 * A button tile that opens and closes doors when a pulse reaches it. SetupPiece stores the grid
 * position and tile value, and turns on one pair of glyph objects picked from that value. PulseHit
 * raises the shared ActuateDoors event with the tile value; PulseDoorController handles that event
 * in ActuateDoor. It then runs a short flash that starts at the void colour and eases back to the
 * line colour. The lights-off subscription is added in OnEnable and removed in OnDisable, so only
 * enabled buttons follow light changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PulseButtonController : InteractableController
{
    public GameObject[] GlyphParents;
    public MeshRenderer[] FlashPieces;

    public Material LineMaterial;
    public Material VoidMaterial;
    public GameObject LightsOffVersion;

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public override void SetupPiece(int tileX, int tileY, bool drag, bool click, int tileValue, PieceTypes pieceType)
    {
        TileX = tileX;
        TileY = tileY;
        Click = false;
        Drag = false;
        PieceType = pieceType;
        TileValue = tileValue;

        // The glyph pair comes from the last digit of tileValue minus one. For example, 14 gives
        // 13 % 10 = 3, so pair 1 and 5 is used; 11 gives 0, so pair 0 and 4. Values ending in 0
        // give 9 and match no branch, so no glyph turns on. 317 is checked first because 316 % 10
        // = 6 would otherwise pick pair 2 and 6.
        if (tileValue == 317)
        {
            GlyphParents[3].SetActive(true);
            GlyphParents[7].SetActive(true);
        }
        else if ((tileValue - 1) % 10 < 3)
        {
            GlyphParents[0].SetActive(true);
            GlyphParents[4].SetActive(true);
        }
        else if ((tileValue - 1) % 10 < 6)
        {
            GlyphParents[1].SetActive(true);
            GlyphParents[5].SetActive(true);
        }
        else if ((tileValue - 1) % 10 < 9)
        {
            GlyphParents[2].SetActive(true);
            GlyphParents[6].SetActive(true);
        }

        DeactivateInstant();
    }

    public override void PulseHit(byte pulse = 0)
    {
        // Starting a coroutine on an inactive object fails in Unity, so a disabled button neither
        // signals doors nor flashes.
        if (isActiveAndEnabled)
        {
            // Doors whose value is one or two above this value respond; for example, button 11
            // switches doors 12 and 13.
            GlobalVariables.ActuateDoors.Invoke(TileValue);
            StartCoroutine(FlashButton(0.4f));
        }
    }

    private IEnumerator FlashButton(float flashTime)
    {
        float timeTaken = 0.0f;

        // The per-channel gaps are computed once, so each frame's colour is the line colour plus
        // an eased fraction of the gap.
        float redDiff = VoidMaterial.color.r - LineMaterial.color.r;
        float greenDiff = VoidMaterial.color.g - LineMaterial.color.g;
        float blueDiff = VoidMaterial.color.b - LineMaterial.color.b;

        foreach (var s in FlashPieces)
        {
            // Writing through .material gives each renderer its own copy, so only this button
            // flashes.
            s.material.color = VoidMaterial.color;
        }

        while (timeTaken < flashTime)
        {
            timeTaken += Time.deltaTime;
            float per = timeTaken / flashTime;
            // Each channel follows its own curve (quintic red, cubic green, linear blue), so the
            // colour drifts in hue as it fades back to the line colour.
            Color currentColour = new Color(LineMaterial.color.r + ((1 - Easing.easeInQuin(per)) * redDiff), LineMaterial.color.g + ((1 - Easing.easeInCubic(per)) * greenDiff), LineMaterial.color.b + ((1 - Easing.linear(per)) * blueDiff));
            foreach (var s in FlashPieces)
            {
                s.material.color = currentColour;
            }

            yield return null;
        }

        // The per-renderer copy that setting .material.color created during the flash is
        // destroyed, and the shared line material restored.
        foreach (var s in FlashPieces)
        {
            Destroy(s.material);
            s.material = LineMaterial;
            s.sharedMaterial = LineMaterial;
        }
    }

    public override void ActivatePiece()
    {
        StartCoroutine(ActivatePieceCR(1.0f));
    }

    /// <summary>
    /// Puts the line material back so a flash cut short does not leave the flash colour on the
    /// pieces.
    /// </summary>
    private void OnDisable()
    {
        foreach (var s in FlashPieces)
        {
            s.material = LineMaterial;
            s.sharedMaterial = LineMaterial;
        }
        GlobalVariables.TriggerLights -= LightChangeEvent;
    }

    private void OnEnable()
    {
        GlobalVariables.TriggerLights += LightChangeEvent;
    }

    public void LightChangeEvent(bool lightsOut)
    {
        LightsOffVersion.SetActive(lightsOut);
    }

    public override void CheatComplete()
    {
    }

    public override int ClickPiece()
    {
        return TileValue;
    }

    public override void DeactivatePiece()
    {
        StartCoroutine(DeactivatePieceCR(1.0f));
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
}
