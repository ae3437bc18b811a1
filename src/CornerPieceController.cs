/*
 * A fixed board piece whose four corner splotches are shown or hidden according to its
 * neighbouring tiles. SetupPiece records the position and then runs SetupCornerPiece. That method
 * hides a corner when both tiles touching it count as empty, registers the main background and the
 * backgrounds of the remaining corners for fading, and deactivates the piece. Update only eases
 * the piece toward its visible location.
 */
using UnityEngine;

public class CornerPieceController : InteractableController
{
    public GameObject TopRight;
    public GameObject BottomRight;
    public GameObject BottomLeft;
    public GameObject TopLeft;

    public GameObject MainBackground;
    public GameObject TRBackground;
    public GameObject BRBackground;
    public GameObject BLBackground;
    public GameObject TLBackground;

    void Update()
    {
        if (transform.position != VisibleLocation)
        {
            transform.position = Easing.CorrectedLerp(transform.position, VisibleLocation, GlobalVariables.CursorLerpSpeed, Time.deltaTime);
        }
    }

    /// <summary>
    /// Drag and Click are both false whatever is passed, so this piece cannot be moved or clicked.
    /// </summary>
    public override void SetupPiece(int tileX, int tileY, bool drag, bool click, int tileValue, PieceTypes pieceType)
    {
        TileX = tileX;
        TileY = tileY;
        Drag = false;
        Click = false;
        TileValue = tileValue;
        PieceType = pieceType;
        BaseLocation = transform.position;
        VisibleLocation = BaseLocation;

        SetupCornerPiece();
    }

    /// <summary>
    /// Neighbours are read with y growing downward, so TileY - 1 is treated as up. For example, if
    /// the tiles up and right are both empty, only the top-right splotch is hidden.
    /// </summary>
    void SetupCornerPiece()
    {
        // Get the tiles around us to optimise the splotches
        int tileUp = GlobalVariables.GetTileAt(TileX, TileY - 1);
        int tileRight = GlobalVariables.GetTileAt(TileX + 1, TileY);
        int tileDown = GlobalVariables.GetTileAt(TileX, TileY + 1);
        int tileLeft = GlobalVariables.GetTileAt(TileX - 1, TileY);

        if (tileEmpty(tileUp) && tileEmpty(tileRight))
        {
            TopRight.SetActive(false);
        }

        if (tileEmpty(tileRight) && tileEmpty(tileDown))
        {
            BottomRight.SetActive(false);
        }

        if (tileEmpty(tileDown) && tileEmpty(tileLeft))
        {
            BottomLeft.SetActive(false);
        }

        if (tileEmpty(tileLeft) && tileEmpty(tileUp))
        {
            TopLeft.SetActive(false);
        }

        // Only corners that are still active register their backgrounds, so hidden corners are
        // left out of fades.
        AddPieceToFade(MainBackground.GetComponent<MeshRenderer>());
        if(TopRight.activeSelf)
            AddPieceToFade(TRBackground.GetComponent<MeshRenderer>());
        if(BottomRight.activeSelf)
            AddPieceToFade(BRBackground.GetComponent<MeshRenderer>());
        if(BottomLeft.activeSelf)
            AddPieceToFade(BLBackground.GetComponent<MeshRenderer>());
        if(TopLeft.activeSelf)
            AddPieceToFade(TLBackground.GetComponent<MeshRenderer>());


        DeactivateInstant();
    }

    /// <summary>
    /// Tiles 3, 4 and 11 through 97 count as filled. All other values, including 0, 10 and 98,
    /// count as empty.
    /// </summary>
    bool tileEmpty(int tile)
    {
        if (tile == 3 || tile == 4)
            return false;
        else if (tile > 10 && tile < 98) // THIS WILL ONLY WORK WITH CURRENT ENUM, ASSUMING YOU SETUP ENUM IN A CORRECT WAY AND KEPT IT IN ORDER OF LEVELS RATHER THAN JUST GETTING NEW LEVEL NUMBERS FOR NEW LEVELS ETC.
            return false;

        // Is empty, or not a full set
        return true;
    }

    public override int ClickPiece()
    {
        return -1;
    }

    public override void FadePiece(bool fade)
    {
    }

    public override void EnablePiece(bool enable)
    {
    }

    public override void CheatComplete()
    {
    }

    public override void PulseHit(byte pulse = 0)
    {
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
