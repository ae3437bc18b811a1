/*
 * Static wall piece that cannot be dragged or clicked, eases each frame toward its
 * VisibleLocation, and fades its background through the inherited activation coroutines.
 */
using UnityEngine;

public class WallController : InteractableController
{
    public GameObject Background;
    
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {   
        // Unity compares Vector3 approximately, so the lerp stops once the position is within a
        // tiny distance of the target.
        if(this.transform.position != VisibleLocation)
		{
			//If the position isn't close enough, keep lerping
			transform.position = Easing.CorrectedLerp(transform.position, VisibleLocation, GlobalVariables.CursorLerpSpeed, Time.deltaTime);
		}
    }

    public override void CheatComplete()
    {
    }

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

    public override void PulseHit(byte pulse = 0)
    {
    }

    public override void SetupPiece(int tileX, int tileY, bool drag, bool click, int tileValue, PieceTypes pieceType)
    {
		TileX = tileX; TileY = tileY; 
        Click = false;
        Drag = false;
		PieceType = PieceTypes.WALL;
        // The scene position becomes both home and target, so Update has nothing to do until
        // VisibleLocation changes.
        BaseLocation = this.transform.position;
        VisibleLocation = BaseLocation;
        
        AddPieceToFade(Background.GetComponent<MeshRenderer>());
        // Starts deactivated without animation; ActivatePiece then fades it in over one second.
        DeactivateInstant();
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
