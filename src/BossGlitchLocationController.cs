/*
 * Marks a board tile as a possible boss location and otherwise does nothing when clicked, faded or
 * pulsed. The first enable is ignored, but once the object has been disabled, each later enable
 * compares its tile with the location listed for the current boss phase in GlobalVariables. On a
 * match it asks the shared tesseract reference to trigger the boss appearance at that tile.
 */
using UnityEngine;

public class BossGlitchLocationController : InteractableController
{
    private bool destroyOnAppearence = false;
    // Start is called before the first frame update
    void Start()
    {
        enabled = true;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnDisable()
    {
        // Arms the check in OnEnable, so the first activation, which happens before any disable,
        // never triggers the boss.
        destroyOnAppearence = true;
    }

    private void OnEnable()
    {
        if (!destroyOnAppearence)
        {
            return;
        }
        GlobalVariables.Location location = GlobalVariables.BossGlitchLocations[GlobalVariables.CurrentBossPhase];
        if (TileX == location.x && TileY == location.y)
        {
            GlobalVariables.TesseractReference.TriggerBossAppearance(TileX, TileY);
        }
    }

    /// <summary>
    /// Ignores the drag, click and pieceType arguments, so the piece is always non-draggable,
    /// non-clickable and typed as a tesseract trigger.
    /// </summary>
    public override void SetupPiece(int tileX, int tileY, bool drag, bool click, int tileValue, PieceTypes pieceType)
    {
        TileX = tileX;
        TileY = tileY;
        TileValue = tileValue;
        Drag = false;
        Click = false;
        PieceType = PieceTypes.TESSERACT_TRIGGER;
    }

    public override int ClickPiece()
    {
        return -1;
    }

    public override void FadePiece(bool fade) { }

    public override void EnablePiece(bool enable) { }

    public override void CheatComplete() { }

    public override void PulseHit(byte pulse = 0) { }

    public override void InvalidAdjacent() { }

    public override void DeactivatePiece() { }

    public override void ActivatePiece() { }
}
