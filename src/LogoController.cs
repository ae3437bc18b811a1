/*
 * A logo placed on the tile map as an inert piece. Setup stores its coordinates and tile value,
 * forces drag and click off and does not set PieceType. Clicking returns -1, and all other hooks
 * are empty.
 */
using UnityEngine;

public class LogoController : InteractableController {

    // Start is called before the first frame update
    void Start() {
        
    }

    public override void ActivatePiece()
    {        
    }

    public override void CheatComplete() {        
    }

    public override int ClickPiece() {
        return -1;
    }

    public override void DeactivatePiece()
    {        
    }

    public override void EnablePiece(bool enable) {        
    }

    public override void FadePiece(bool fade) {        
    }

    public override void InvalidAdjacent() {        
    }

    public override void PulseHit(byte pulse = 0)
    {        
    }

    public override void SetupPiece(int tileX, int tileY, bool drag, bool click, int tileValue, PieceTypes pieceType)
    {
        TileX = tileX;
        TileY = tileY;
        Drag = false;
        Click = false;
        TileValue = tileValue;        
    }
}
