/*
 * Board piece that, once it has been disabled and enabled again, has the shared tesseract either
 * play its appearance at this tile or just move there, depending on whether the tile lies inside
 * the target screen. It acts only when GlobalVariables.CheckTesseract is raised, subscribing in
 * Start and unsubscribing in OnDestroy. It cannot be dragged or clicked and ignores pulses.
 */
using UnityEngine;

public class TesseractTriggerController : InteractableController
{
    bool destroyOnAppearence = false;

    // Start is called before the first frame update
    void Start()
    {
        enabled = true;
        GlobalVariables.CheckTesseract += CheckTesseractState;
    }

    // Update is called once per frame
    void Update()
    {
    }
    
    public void CheckTesseractState()
    {
        // destroyOnAppearence becomes true only in OnDisable, so until the piece has been disabled
        // once every check returns here.
        if(!destroyOnAppearence || !isActiveAndEnabled)
        {
            return;
        }
        
        // Screen n starts at n*(width-1), so neighbouring screens share an edge tile. Example:
        // width 16 and targetScreenX 2 give minX 30 and maxX 46, and the strict tests count only
        // tiles 31 to 45 as inside.
        int minX = GlobalVariables.targetScreenX * GlobalVariables.screenWidthInTiles - GlobalVariables.targetScreenX;
        int minY = GlobalVariables.targetScreenY * GlobalVariables.screenHeightInTiles - GlobalVariables.targetScreenY;
        int maxX = minX + GlobalVariables.screenWidthInTiles;
        int maxY = minY + GlobalVariables.screenHeightInTiles;
        
        if(TileX > minX  && TileX < maxX && TileY > minY && TileY < maxY)
        {
            GlobalVariables.TesseractReference.TriggerAppearence(TileX, TileY);
        }
        else
        {
            GlobalVariables.TesseractReference.PositionTesseract(TileX, TileY);
        }
    }

    void OnDisable()
    {
        destroyOnAppearence = true;
    }
    private void OnEnable()
    {
    }

    /// <summary>
    ///     Set up function to make sure the piece has the right values on VSTART
    /// </summary>
    public override void SetupPiece(int tileX, int tileY, bool drag, bool click, int tileValue, PieceTypes pieceType)
    {
        // Only the tile position is kept; the drag, click, value and type arguments are replaced
        // by fixed values.
        TileX = tileX;
        TileY = tileY;
        Drag = false;
        Click = false;
        PieceType = PieceTypes.TESSERACT_TRIGGER;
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

    public override void InvalidAdjacent()
    {
        
    }
    
    public override void DeactivatePiece()
    {
    }

    public override void ActivatePiece()
    {
    }
    
    void OnDestroy() 
    {
        GlobalVariables.CheckTesseract -= CheckTesseractState;
    }
}
