/*
 * Shows the share of active power nodes as a bar: each time it is enabled it counts the true
 * entries in GlobalVariables.powerNodesActive and scales a fill piece to that fraction of its full
 * width. As a board piece it fades in and out and reports its tile value.
 */
using UnityEngine;

public class PowerIndicatorController : InteractableController
{
    public GameObject FillPiece;
    public MeshRenderer[] ToFade;

    private float fillStartSize;

    private void Awake()
    {
        // Captured in Awake, before OnEnable resizes the piece, so this stays the full width.
        fillStartSize = FillPiece.transform.localScale.x;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void OnEnable()
    {
        int amountActiveNodes = 0;
        int amountNodes = GlobalVariables.powerNodesActive.Length;

        foreach (bool b in GlobalVariables.powerNodesActive)
        {
            if (b) amountActiveNodes++;
        }

        // Example: 3 of 4 nodes active gives 0.75; with a full width of 2, desiredSize is 1.5.
        float activePercentage = (float)amountActiveNodes / (float)amountNodes;

        float desiredSize = activePercentage * fillStartSize;

        FillPiece.transform.localScale = new Vector3(desiredSize, FillPiece.transform.localScale.y, 1);
        // Keeps the left edge fixed: for the example, x = -1 + 0.75 = -0.25, so the bar spans -1
        // to 0.5.
        FillPiece.transform.localPosition = new Vector3((-fillStartSize / 2.0f) + (desiredSize / 2.0f), 0, -0.02f);
    }

    public override void ActivatePiece()
    {
        StartCoroutine(ActivatePieceCR(1.0f));
    }

    public override void DeactivatePiece()
    {
        StartCoroutine(DeactivatePieceCR(1.0f));
    }

    public override void CheatComplete()
    {
        //Not applicable.
    }

    public override int ClickPiece()
    {
        return TileValue;
    }

    public override void EnablePiece(bool enable)
    {

    }

    public override void FadePiece(bool fade)
    {

    }

    public override void PulseHit(byte pulse = 0)
    {

    }

    public override void SetupPiece(int tileX, int tileY, bool drag, bool click, int tileValue, PieceTypes pieceType)
    {
        TileX = tileX;
        TileY = tileY;
        // Drag and Click are forced off whatever the caller passes.
        Drag = false;
        Click = false;
        TileValue = tileValue;
        PieceType = pieceType;

        // Renderers are registered for fading, then the piece is deactivated at once until
        // ActivatePiece runs.
        foreach (MeshRenderer mr in ToFade)
        {
            AddPieceToFade(mr);
        }

        DeactivateInstant();
    }

    public override void InvalidAdjacent()
    {
        
    }
}
