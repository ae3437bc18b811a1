using UnityEngine;

/// <summary>
/// An inert tile that ignores activation, fading, pulses and cheats.
/// </summary>
public class SquiggleController : InteractableController
{
    // Start is called before the first frame update
    void Start()
    { }

    // Update is called once per frame
    void Update()
    { }

    public override void ActivatePiece()
    { }

    public override void CheatComplete() // nothing to do for a squiggle
    { }

    public override int ClickPiece()
    {
        // Clicking still reports the tile value.
        return TileValue;
    }

    public override void DeactivatePiece()
    { }

    public override void EnablePiece(bool enable)
    { }

    public override void FadePiece(bool fade)
    { }

    public override void PulseHit(byte pulse = 0)
    { }

    /// <summary>
    /// Ignores the drag, click and pieceType arguments, so the tile is always a non-draggable,
    /// non-clickable SQUIGGLE.
    /// </summary>
    public override void SetupPiece(int tileX, int tileY, bool drag, bool click, int tileValue, PieceTypes pieceType)
    {
        TileX = tileX;
        TileY = tileY;
        Drag = false;
        Click = false;
        TileValue = tileValue;
        PieceType = PieceTypes.SQUIGGLE;
    }

    public override void InvalidAdjacent() {}
}
