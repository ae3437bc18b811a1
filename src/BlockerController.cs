/*
 * A movable board piece that eases toward its visible position each frame and throbs by shrinking
 * when a pulse hits it, then easing back to its recorded size. SetupPiece must run first, since it
 * records the base location and the size that Update restores. Clicking returns the stored tile
 * value, and fading swaps the border's material.
 */
using UnityEngine;

public class BlockerController : InteractableController
{
    public GameObject border;
    public GameObject moveIcon;

    private Vector3 startSize;

    void Update()
    {
        if (transform.position != VisibleLocation)
        {
            transform.position = Easing.CorrectedLerp(transform.position, VisibleLocation, GlobalVariables.CursorLerpSpeed, Time.deltaTime);
        }

        if (transform.localScale.x < startSize.x)
        {
            transform.localScale = Easing.CorrectedLerp(transform.localScale, startSize, GlobalVariables.PieceThrobSpeed, Time.deltaTime);
        }
    }

    /// <summary>
    /// Drag and Click are forced to true and false whatever arguments are passed.
    /// </summary>
    public override void SetupPiece(int tileX, int tileY, bool drag, bool click, int tileValue, PieceTypes pieceType)
    {
        TileX = tileX;
        TileY = tileY;
        Drag = true;
        Click = false;
        TileValue = tileValue;
        PieceType = pieceType;
        BaseLocation = transform.position;
        VisibleLocation = BaseLocation;
        startSize = transform.localScale;

        AddPieceToFade(border.GetComponent<MeshRenderer>());

        DeactivateInstant();
    }

    public override int ClickPiece()
    {
        return TileValue;
    }

    public override void FadePiece(bool fade)
    {
        if (fade)
        {
            border.GetComponent<MeshRenderer>().material = GlobalVariables.fadedMaterial;
        }
        else
        {
            border.GetComponent<MeshRenderer>().material = GlobalVariables.glyphMaterial;
        }
    }

    public override void EnablePiece(bool enable)
    {
    }

    public override void CheatComplete()
    {
    }

    /// <summary>
    /// Takes x and y 0.2 below the recorded size, for example from 1 to 0.8. Update then sees x
    /// under startSize.x and eases it back up to 1.
    /// </summary>
    public override void PulseHit(byte pulse = 0)
    {
        transform.localScale = new Vector3(startSize.x - 0.2f, startSize.y - 0.2f, startSize.z);
    }

    public override void DeactivatePiece()
    {
        StartCoroutine(DeactivatePieceCR(1f));
    }

    public override void ActivatePiece()
    {
        StartCoroutine(ActivatePieceCR(1f));
    }

    public override void InvalidAdjacent()
    {

    }
}
