/*
 * A wall piece that takes no part in play: a click returns -1, and the pulse, fade and enable
 * callbacks do nothing. While enabled it listens to GlobalVariables.TriggerLights and shows
 * LightsOffVersion when the lights go out. SetupPiece registers its background for fading and
 * starts it deactivated.
 */
using UnityEngine;

public class FakeWallController : InteractableController
{
    public GameObject Background;
    public GameObject LightsOffVersion;
    private Vector3 startSize;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void OnDisable()
    {
        // Unsubscribing here means a disabled or destroyed wall is not called when the lights
        // change.
        GlobalVariables.TriggerLights -= LightChangeEvent;
    }

    void OnEnable()
    {
        GlobalVariables.TriggerLights += LightChangeEvent;
    }
    public void LightChangeEvent(bool lightsOut)
    {
        LightsOffVersion.SetActive(lightsOut);
    }
    public override void CheatComplete()
    {

    }

    public override int ClickPiece()
    {
        // Returns -1 where the emitter returns its TileValue.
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

    /// <summary>
    /// Unlike the emitter, this does not store tile coordinates or a tile value. Fading uses the
    /// wall's current position as both the base and the visible location.
    /// </summary>
    public override void SetupPiece(int tileX, int tileY, bool drag, bool click, int tileValue, PieceTypes pieceType)
    {

        this.Click = false;
        this.Drag = false;

        this.PieceType = pieceType;

        BaseLocation = this.transform.position;
        VisibleLocation = this.BaseLocation;

        AddPieceToFade(Background.GetComponent<MeshRenderer>());

        DeactivateInstant();
        
        this.startSize = this.transform.localScale;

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
        return;
    }
}
