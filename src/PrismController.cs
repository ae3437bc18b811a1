/*
 * A prism piece that switches between 45 degrees and 0 degrees according to the parity of its tile
 * value. SetupPiece sets that angle at once, adds the background quad to the base class fade list
 * and starts faded. ClickPiece writes the paired tile value to the global map and always animates
 * the turn. Update eases the position and grows the scale back after a pulse, and InvalidAdjacent
 * briefly shakes the prism sideways.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PrismController : InteractableController {

    public GameObject MoveQuad, RotateQuad, BackgroundQuad, RotateElement;

    public int PrismPosition { get; set; }

    public float rotateTime;

    private Vector3 startSize;

    /// <summary>
    /// Set by FadePiece; while dragging, it stops the pulse shrink.
    /// </summary>
    private bool beingDragged;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Moves only while away from VisibleLocation, so other code moves the piece by setting
        // that property.
        if (transform.position != VisibleLocation) {
            transform.position = Easing.CorrectedLerp(transform.position, VisibleLocation, GlobalVariables.CursorLerpSpeed, Time.deltaTime);
        }

        if (transform.localScale.x < startSize.x) {
            transform.localScale = Easing.CorrectedLerp(transform.localScale, startSize,
                GlobalVariables.PieceThrobSpeed, Time.deltaTime);
        }
    }

    public override void SetupPiece(int tileX, int tileY, bool drag, bool click, int tileValue, PieceTypes pieceType) {
        TileX = tileX;
        TileY = tileY;
        Drag = drag;
        Click = click;
        TileValue = tileValue;
        PieceType = pieceType;

        BaseLocation = transform.position;
        VisibleLocation = BaseLocation;

        // Odd values give position 1 (0 degrees) and even values give position 0 (45 degrees).
        PrismPosition = tileValue % 2;

        MoveQuad.SetActive(drag);
        RotateQuad.SetActive(click);
        AddPieceToFade(BackgroundQuad.GetComponent<MeshRenderer>());

        if (PrismPosition == 0) {
            RotateElement.transform.eulerAngles = new Vector3(0, 0, 45f);
        } else {
            RotateElement.transform.eulerAngles = new Vector3(0, 0, 0f);
        }

        // Read after the rotation element is set; only the root's scale is used for the pulse
        // throb.
        startSize = transform.localScale;

        DeactivateInstant();
    }

    public override int ClickPiece() {
        // Stops every coroutine on this piece, not only a rotation, so a click also ends a running
        // shake or a base class fade.
        StopAllCoroutines();

        // An odd n becomes n+1 and an even n becomes n-1, so the parity always matches
        // PrismPosition.
        if (TileValue % 2 == 1) {
            GlobalVariables.SetTileAt(TileX, TileY, ++TileValue);
        } else {
            GlobalVariables.SetTileAt(TileX, TileY, --TileValue);
        }

        if(PrismPosition == 0) {
            StartCoroutine(AnimateToPosition1());
        } else {
            StartCoroutine(AnimateToPosition0());
        }

        GlobalVariables.AC.PlayMirrorFlip();
        return TileValue;
    }

    public override void FadePiece(bool fade) {
        beingDragged = fade;

        if (fade) {
            BackgroundQuad.GetComponent<MeshRenderer>().material =
                    GlobalVariables.fadedMaterial;
        } else {
            BackgroundQuad.GetComponent<MeshRenderer>().material =
                    GlobalVariables.glyphMaterial;
        }
    }

    private IEnumerator AnimateToPosition0() {
        float rotation = RotateElement.transform.eulerAngles.z;
        float timeTaken = 0;

        PrismPosition = 0;
        while(timeTaken < rotateTime) {
            timeTaken += Time.deltaTime;

            // Eases from the current angle to 45 degrees, and the assignment after the loop
            // removes the last frame's overshoot.
            float z = rotation + ((45 - rotation) * Easing.easeInOutCubic(timeTaken / rotateTime));
            RotateElement.transform.eulerAngles = new Vector3(0, 0, z);

            yield return null;
        }

        RotateElement.transform.eulerAngles = new Vector3(0, 0, 45f);
    }

    private IEnumerator AnimateToPosition1() {
        float rotation = RotateElement.transform.eulerAngles.z;
        float timeTaken = 0;

        PrismPosition = 1;
        while (timeTaken < rotateTime) {
            timeTaken += Time.deltaTime;

            // eulerAngles.z reads between 0 and 360, so a start near 45 is interpolated down to 0.
            float z = rotation + ((0 - rotation) * Easing.easeInOutCubic(timeTaken / rotateTime));
            RotateElement.transform.eulerAngles = new Vector3(0, 0, z);

            yield return null;
        }

        RotateElement.transform.eulerAngles = new Vector3(0, 0, 0f);
    }

    public override void EnablePiece(bool enable) {
    }

    public override void CheatComplete() {
    }

    public override void PulseHit(byte pulse = 0) {
        if(!beingDragged) {
            // The shrink is skipped while dragged; Update restores the scale afterwards.
            transform.localScale = new Vector3(startSize.x - 0.2f, startSize.y - 0.2f, startSize.z);
        }
    }

    public override void DeactivatePiece()
    {
        StartCoroutine(DeactivatePieceCR());
    }

    public override void ActivatePiece()
    {
        StartCoroutine(ActivatePieceCR());
    }

    public override void InvalidAdjacent() {
        StartCoroutine(ShakePrism());
    }

    /// <summary>
    /// The angle grows by 3600 degrees per second, which gives ten sine cycles a second along world
    /// x with 0.1 amplitude. The default 0.2 s therefore gives two cycles, and then the start
    /// position is restored.
    /// </summary>
    private IEnumerator ShakePrism(float shakeTime = 0.2f) {
        float timeTaken = 0f;

        Vector3 startPos = transform.position;
        while(timeTaken < shakeTime) {
            timeTaken += Time.deltaTime;

            float angle = timeTaken * 3600 * Mathf.Deg2Rad;
            transform.position = startPos + Vector3.right * Mathf.Sin(angle) * 0.1f;

            yield return null;
        }

        transform.position = startPos;
    }
}
