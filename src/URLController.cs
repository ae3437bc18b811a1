/*
 * A clickable piece that opens a fixed web address in the system browser on each click and returns
 * its tile value unchanged. Setup forces click on and drag off whatever the arguments, registers
 * the inspector-assigned renderers for fading and starts faded. Activation and deactivation run
 * the base class fade coroutines.
 */
using UnityEngine;

public class URLController : InteractableController {

    public MeshRenderer[] piecesToFade;

    // Start is called before the first frame update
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
        Drag = false;
        Click = true;
        TileValue = tileValue;
        PieceType = pieceType;

        foreach(MeshRenderer mr in piecesToFade) {
            AddPieceToFade(mr);
        }

        DeactivateInstant();
    }

    public override int ClickPiece() {
        // The tile value is never changed, so a click leaves the map as it was.
        Application.OpenURL("http://links.example/SOLAS");
        return TileValue;
    }

    public override void DeactivatePiece()
    {
        StartCoroutine(DeactivatePieceCR());
    }

    public override void ActivatePiece()
    {
        StartCoroutine(ActivatePieceCR());
    }

    public override void FadePiece(bool fade) {        
    }

    public override void CheatComplete() {        
    }

    public override void EnablePiece(bool enable) {        
    }

    public override void InvalidAdjacent() {        
    }

    public override void PulseHit(byte pulse = 0) {        
    }
}
