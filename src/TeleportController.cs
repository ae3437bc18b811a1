/*
 * A spinning ring that speeds up on each beat and, at three fixed tile positions, reports a branch
 * as complete on its first pulse. Update turns the object around z at a base speed plus an eased
 * boost that falls away over two seconds after each pulse. SetupPiece stores the tile data and
 * picks a branch index from the coordinates, and PulseHit uses that index to notify the platform
 * and analytics once.
 */
using UnityEngine;

public class TeleportController : InteractableController {

    public GameObject OuterRing, InnerRing;

    /// <summary>
    /// Speeds are in degrees per second. spinDownTime counts down from 2 after a pulse, and a value
    /// at or below 0 means no boost.
    /// </summary>
    private float currSpinSpeed, spinDownTime = -1f, baseSpinSpeed = 32f, spinIncrease = 360f;

    /// <summary>
    /// -1 means the piece is not a branch trigger; 0, 1 and 2 select a branch.
    /// </summary>
    private int treeLinkages = -1;

    /// <summary>
    /// Makes the branch report happen at most once for this instance.
    /// </summary>
    private bool treeActivated = false;

    // Start is called before the first frame update
    void Start()
    {
        currSpinSpeed = baseSpinSpeed;
    }

    // Update is called once per frame
    void Update() {
        if(spinDownTime > 0f) {
            spinDownTime -= Time.deltaTime;
            // spinDownTime/2 runs from 1 down to 0, so the boost is at its largest just after a
            // pulse and drops to nothing, leaving the base 32.
            currSpinSpeed = baseSpinSpeed + (Easing.easeInCubic(spinDownTime / 2f) * spinIncrease);
        } else {
            currSpinSpeed = baseSpinSpeed;
        }

        transform.Rotate(0f, 0f, currSpinSpeed * Time.deltaTime);
    }

    public override void ActivatePiece()
    {        
    }

    public override void CheatComplete() {        
    }

    public override int ClickPiece() {
        return TileValue;
    }

    public override void DeactivatePiece()
    {        
    }

    public override void EnablePiece(bool enable) {        
    }

    public override void FadePiece(bool fade) {        
    }

    public override void PulseHit(byte pulse = 0) {
        // Every pulse restarts the spin boost, whether or not this piece is a branch trigger.
        spinDownTime = 2f;

        // The platform and analytics calls are skipped when that branch's TreesEnabled flag is
        // already set. Even then, the tree indicator is still set and treeActivated is still
        // marked.
        if(treeLinkages > -1 && gameObject.activeSelf && !treeActivated) {
            if(treeLinkages == 0 && !GlobalVariables.TreesEnabled[0]) {
                PlatformAPIController.ActivateBranchComplete("RED");
                UnityAnalytics.SendBranchCompleted("Red", GlobalVariables.BarsTaken);
            } else if(treeLinkages == 1 && !GlobalVariables.TreesEnabled[1]) {
                PlatformAPIController.ActivateBranchComplete("GREEN");
                // The fast completion is only reported for the green branch, and only when
                // BarsTaken is below 65536.
                if (GlobalVariables.BarsTaken < 65536) {
                    PlatformAPIController.ActivateFastComplete();
                }
                UnityAnalytics.SendBranchCompleted("Green", GlobalVariables.BarsTaken);
            } else if (treeLinkages == 2 && !GlobalVariables.TreesEnabled[2]) {
                PlatformAPIController.ActivateBranchComplete("BLUE");
                UnityAnalytics.SendBranchCompleted("Blue", GlobalVariables.BarsTaken);
            }

            GlobalVariables.SetTreeIndicator(treeLinkages, true);
            treeActivated = true;
        }
    }

    public override void SetupPiece(int tileX, int tileY, bool drag, bool click, int tileValue, PieceTypes pieceType)
    {
        Click = false;
        Drag = false;
        PieceType = pieceType;
        TileX = tileX;
        TileY = tileY;
        TileValue = tileValue;

        CheckIfTreeTrigger();
    }

    private void CheckIfTreeTrigger() {
        // Any coordinates other than these three leave treeLinkages at -1.
        if(TileX == 21 && TileY == 58) {
            treeLinkages = 0;
        } else if(TileX == 16 && TileY == 21) {
            treeLinkages = 1;
        } else if(TileX == 189 && TileY == 110) {
            treeLinkages = 2;
        }
    }

    public override void InvalidAdjacent() {        
    }
}
