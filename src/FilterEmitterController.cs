using UnityEngine;

public class FilterEmitterController : InteractableController
{

    public MeshRenderer[] FadePieces;
    public MeshRenderer[] ToRecolour;
    public GameObject RedGlyph;
    public GameObject GreenGlyph;
    public GameObject BlueGlyph;
    public GameObject UpOpen;
    public GameObject RightOpen;
    public GameObject DownOpen;
    public GameObject LeftOpen;
    public MeshRenderer[] UpArrow;
    public MeshRenderer[] RightArrow;
    public MeshRenderer[] DownArrow;
    public MeshRenderer[] LeftArrow;
    public byte Colour;

    private void Start()
    {

    }

    private void Update()
    {

    }

    public override void SetupPiece(int tileX, int tileY, bool drag, bool click, int tileValue, PieceTypes pieceType)
    {
        TileX = tileX;
        TileY = tileY;
        // Emitters ignore the drag and click arguments and can never be dragged or clicked.
        Drag = false;
        Click = false;
        TileValue = tileValue;
        PieceType = pieceType;
        foreach (MeshRenderer piece in FadePieces)
        {
            AddPieceToFade(piece);
        }
    }

    /// <summary>
    /// The pulse byte packs the open sides and the colour bits. Each open side shows its opening
    /// and adds its arrows to the fade set.
    /// </summary>
    public void SetupFilterEmitter(byte pulse)
    {
        if ((pulse & Pulse.UP) != 0)
        {
            UpOpen.SetActive(true);
            foreach (MeshRenderer arrow in UpArrow)
            {
                AddPieceToFade(arrow);
            }
        }
        if ((pulse & Pulse.RIGHT) != 0)
        {
            RightOpen.SetActive(true);
            foreach (MeshRenderer arrow in RightArrow)
            {
                AddPieceToFade(arrow);
            }
        }
        if ((pulse & Pulse.DOWN) != 0)
        {
            DownOpen.SetActive(true);
            foreach (MeshRenderer arrow in DownArrow)
            {
                AddPieceToFade(arrow);
            }
        }
        if ((pulse & Pulse.LEFT) != 0)
        {
            LeftOpen.SetActive(true);
            foreach (MeshRenderer arrow in LeftArrow)
            {
                AddPieceToFade(arrow);
            }
        }

        // Only the colour bits are kept, so the direction bits never reach the beams that spread
        // from here.
        Colour = (byte)(pulse & Pulse.COLOUR_ONLY);
        ChangeGlyth((pulse & Pulse.RED) != 0, (pulse & Pulse.GREEN) != 0, (pulse & Pulse.BLUE) != 0);

        // The emitter starts in the deactivated state; beams are seeded only once ActivatePiece or
        // OnEnable runs.
        DeactivateInstant();
    }

    /// <summary>
    /// Changes the glyph on an emitter to display its colour type. Changing
    /// on/off is handled by setting the glyphs to be active in other code, this
    /// handles changing the colour/fade of the emitter for when it's enabled/disabled.
    /// </summary>
    /// <param name="red">If the red glyph should show.</param>
    /// <param name="green">"</param>
    /// <param name="blue">"</param>
    private void ChangeGlyth(bool red, bool green, bool blue)
    {
        RedGlyph.SetActive(red);
        GreenGlyph.SetActive(green);
        BlueGlyph.SetActive(blue);
        ChangeFilterColour(GlobalVariables.GetColourMaterial(false, red, green, blue, false));
    }

    /// <summary>
    /// Actually chnages the colourimetric brightness of the emitter's background to change
    /// its colour.
    /// </summary>
    private void ChangeFilterColour(Material colourMaterial)
    {
        foreach (MeshRenderer r in ToRecolour)
        {
            r.material = colourMaterial;
        }
    }

    private bool tileEmpty(int tile)
    {
        // Tiles 3 and 4, and anything from 11 to 97, count as occupied.
        if (tile == 3 || tile == 4)
        {
            return false;
        }
        else if (tile > 10 && tile < 98)            //Anything in the active range
        {
            return false;
        }
        return true;
    }

    public override int ClickPiece()
    {
        return TileValue;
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

        StartCoroutine(AddFirstPieces());
    }

    private void OnEnable()
    {
        // Re-enabling an emitter, for example when it scrolls back on screen, seeds its beams
        // again. The null checks in AddFirstPieces stop duplicates.
        if (pieceEnabled) //If this isn't true then the level wasn't set up yet
        {
            StartCoroutine(AddFirstPieces());
        }
    }

    /// <summary>
    /// Adds a filter to the 4 surrounding tiles and sets up the process list with
    /// them if the tiles are empty (no already added filters, this is to prevent loops).
    /// </summary>
    private System.Collections.IEnumerator AddFirstPieces(float waitTime = 1f)
    {
        yield return new WaitForSeconds(waitTime);  //Delay for safety as some pieces may not have spawned
        // Up lowers tile Y. Each seeded filter enters moving outward with no exit yet and a
        // distance of 1. A side is skipped if a filter is already there.
        if (UpOpen.activeSelf && GlobalVariables.GetFilterAt(TileX, TileY - 1) == null)
        {
            GlobalVariables.filterProcessList.Add(new GlobalVariables.Filter(GlobalVariables.DIRECTION.UP, GlobalVariables.DIRECTION.NONE,
                Colour, TileX, TileY - 1, 1));
        }
        if (RightOpen.activeSelf && GlobalVariables.GetFilterAt(TileX + 1, TileY) == null)
        {
            GlobalVariables.filterProcessList.Add(new GlobalVariables.Filter(GlobalVariables.DIRECTION.RIGHT, GlobalVariables.DIRECTION.NONE,
                Colour, TileX + 1, TileY, 1));
        }
        if (DownOpen.activeSelf && GlobalVariables.GetFilterAt(TileX, TileY + 1) == null)
        {
            GlobalVariables.filterProcessList.Add(new GlobalVariables.Filter(GlobalVariables.DIRECTION.DOWN, GlobalVariables.DIRECTION.NONE,
                Colour, TileX, TileY + 1, 1));
        }
        if (LeftOpen.activeSelf && GlobalVariables.GetFilterAt(TileX - 1, TileY) == null)
        {
            GlobalVariables.filterProcessList.Add(new GlobalVariables.Filter(GlobalVariables.DIRECTION.LEFT, GlobalVariables.DIRECTION.NONE,
                Colour, TileX - 1, TileY, 1));
        }
    }

    public override void InvalidAdjacent()
    {

    }
}
