/*
 * A board glitch piece that grows in when placed, throbs larger when a pulse hits it, and shrinks
 * away when disabled. Growing and shrinking each take two seconds. reactToPulses is off during
 * both, so PulseHit does not fight the scaling. Removal clears the tile, drops the controller and
 * asks for a filter update. The deleting flag lets OnDisable finish that removal if the object is
 * deactivated mid-shrink.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GlitchController : InteractableController
{
    public GameObject[] glitchPieces;

    bool reactToPulses = true;

    Vector3 startSize;

    bool deleting = false;

    // Start is called before the first frame update
    void Start()
    {
        foreach (GameObject go in glitchPieces)
        {
            // Each piece is shifted up to 0.1 on x and y and given a whole-degree rotation from 0
            // to 359.
            go.transform.localPosition = new Vector2(go.transform.localPosition.x + Random.Range(-0.1f, 0.1f), go.transform.localPosition.y + Random.Range(-0.1f, 0.1f));
            go.transform.localRotation = Quaternion.Euler(new Vector3(0f,0f,Random.Range(0,360)));
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (transform.position != VisibleLocation)
        {
            transform.position = Easing.CorrectedLerp(transform.position, VisibleLocation, GlobalVariables.CursorLerpSpeed, Time.deltaTime);
        }

        // PulseHit enlarges the scale by 0.2, and this eases it back down while x is above the
        // recorded size.
        if (transform.localScale.x > startSize.x)
        {
            transform.localScale = Easing.CorrectedLerp(transform.localScale, startSize, GlobalVariables.PieceThrobSpeed, Time.deltaTime);
        }
    }

    public void DisableGlitch()
    {
        // An inactive object cannot run coroutines, so removal happens at once instead of after
        // the shrink.
        if (isActiveAndEnabled)
        {
            reactToPulses = false;
            StartCoroutine(ShrinkGlitch());
        }
        else
        {
            reactToPulses = false;
            RemoveGlitch();
        }
    }

    IEnumerator ShrinkGlitch(float totalTime = 2f)
    {
        deleting = true;
        float timeTaken = 0f;
        float percent = 0f;
        while (timeTaken < totalTime)
        {
            timeTaken += Time.deltaTime;
            percent = timeTaken / totalTime;

            float scale = Easing.easeInOutCubic(1f - percent);
            transform.localScale = new Vector3(scale, scale, 1f);

            yield return null;
        }

        transform.localScale = new Vector3(0f,0f,1f);

        RemoveGlitch();
    }

    private void OnDisable()
    {
        // Deactivation stops the shrink coroutine before it reaches RemoveGlitch, so the removal
        // is finished here instead.
        if (deleting)
        {
            RemoveGlitch();
        }
    }

    void RemoveGlitch()
    {
        GlobalVariables.SetTileAt(TileX, TileY, 0);
        GlobalVariables.RemoveInteractableControllerAt(TileX, TileY);
        GlobalVariables.CheckForFilterUpdate(TileX, TileY, false);
        deleting = false;
    }

    public void EnableGlitch()
    {
        if (isActiveAndEnabled)
        {
            GlobalVariables.SetTileAt(TileX, TileY, 6);
            StartCoroutine(GrowGlitch());
        }
    }

    public bool isOnScreen()
    {
        // Finds the window of tiles on the current screen. With currentScreenX 2, width 16 and
        // targetScreenX 0, xStart is 32 and xEnd is 48. Only TileX 33 to 47 passes, since both
        // edges are excluded.
        int xStart = (GlobalVariables.currentScreenX * GlobalVariables.screenWidthInTiles) - GlobalVariables.targetScreenX;
        int yStart = (GlobalVariables.currentScreenY * GlobalVariables.screenHeightInTiles) - GlobalVariables.targetScreenY;
        int xEnd = xStart + GlobalVariables.screenWidthInTiles;
        int yEnd = yStart + GlobalVariables.screenHeightInTiles;
        return TileX > xStart && TileX < xEnd && TileY > yStart && TileY < yEnd;
    }

    IEnumerator GrowGlitch(float totalTime = 2f)
    {
        float timeTaken = 0f;
        float percent = 0f;
        while (timeTaken < totalTime)
        {
            timeTaken += Time.deltaTime;
            percent = timeTaken / totalTime;

            float scale = Easing.easeOutCubic(percent);
            transform.localScale = new Vector3(scale, scale, 1f);

            yield return null;
        }

        reactToPulses = true;

        // Ends at scale 1 on x and y rather than at startSize.
        transform.localScale = new Vector3(1f,1f,1f);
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
        if (reactToPulses)
        {
            transform.localScale = new Vector3(startSize.x + 0.2f, startSize.y + 0.2f, startSize.z);
        }
    }

    public override void SetupPiece(int tileX, int tileY, bool drag, bool click, int tileValue, PieceTypes pieceType)
    {
        Click = false;
        Drag = false;
        PieceType = pieceType;
        TileX = tileX;
        TileY = tileY;
        BaseLocation = transform.position;
        VisibleLocation = BaseLocation;
        startSize = transform.localScale;

        // startSize is recorded before the scale is zeroed, so later pulses throb around the
        // original size. A value of 8 starts the glitch invisible, with pulses ignored until
        // GrowGlitch finishes.
        if (tileValue == 8) // Player put the glitch there - need to set starting size and enable for pulses
        {
            reactToPulses = false;
            transform.localScale = new Vector3(0f,0f,1f);
        }
    }

    public override void DeactivatePiece()
    {
    }

    public override void ActivatePiece()
    {
    }

    public override void InvalidAdjacent()
    {
    }
}
