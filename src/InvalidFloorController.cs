/*
 * A floor piece that takes no part in interaction: setup only forces drag and click off and stores
 * no tile data, clicking returns -1 rather than a tile value, and every other hook does nothing.
 */
using UnityEngine;

public class InvalidFloorController : InteractableController {
    public override int ClickPiece()
    {
        return -1;
    }

    public override void EnablePiece(bool enable)
    {
    }

    public override void FadePiece(bool fade)
    {
    }

    public override void SetupPiece(int tileX, int tileY, bool drag, bool click, int tileValue, PieceTypes pieceType)
    {
        Drag = false;
        Click = false;
    }

    public override void CheatComplete()
    {
    }

    public override void PulseHit(byte pulse = 0)
    {
    }

    public override void DeactivatePiece()
    {
    }

    public override void ActivatePiece()
    {
    }

    public override void InvalidAdjacent()
    {
    }
}
