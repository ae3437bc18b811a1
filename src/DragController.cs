/*
 * Shows a hint icon that loops a drag gesture: it fades in, slides four units sideways, fades out
 * and snaps back. SetupPiece must run before EnablePiece, since it records the icon's start
 * position and the tile value that picks the slide direction. The first enable starts the looping
 * AnimateDrag coroutine, and after that only disabling does anything visible. Fades tint
 * per-renderer material copies and end by swapping in the shared wall or glyph material.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DragController : InteractableController
{
    public GameObject Background;
    public GameObject WholeIcon;
    public MeshRenderer[] PiecesToFadeLocal;

    public ButtonPromptController ButtonController;

    bool animateDrag = false;
    bool animatedAtLeastOnce = false;
    Vector3 startLoc;

    /// <summary>
    /// Forces this object active and hides the button prompt at startup.
    /// </summary>
    private void Start()
    {
        gameObject.SetActive(true);
        ButtonController.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
    }

    public override void SetupPiece(int tileX, int tileY, bool drag, bool click, int tileValue, PieceTypes pieceType)
    {
        startLoc = WholeIcon.transform.position;
        Drag = false;
        Click = false;
        TileValue = tileValue;

        AddPieceToFade(Background.GetComponent<MeshRenderer>());

        ButtonController.SetAllToBlack();

        DeactivateInstant();
    }

    public override void EnablePiece(bool enable)
    {
        // Stopping every coroutine first keeps a running loop, fade or slide from fighting the new
        // state. After the first enable, enabling again only reactivates the object and does not
        // restart the loop.
        StopAllCoroutines();
        if(enable)
            gameObject.SetActive(true);

        if (!animatedAtLeastOnce)
        {
            WholeIcon.SetActive(enable);
            if (enable)
            {
                animateDrag = true;
                StartCoroutine(AnimateDrag());
            }
        }
        else
        {
            if(!enable)
                StartCoroutine(FadeOut(1f));
        }
    }

    IEnumerator AnimateDrag()
    {
        // The icon starts on the wall material, so it stays dark until the first FadeIn.
        foreach (MeshRenderer m in PiecesToFadeLocal)
        {
            m.material = GlobalVariables.wallMaterial;
            m.sharedMaterial = GlobalVariables.wallMaterial;
        }

        animatedAtLeastOnce = true;
        // One cycle takes 7.5 s: 2.5 s hidden, a 1 s fade-in inside a 1.5 s wait, a 2 s slide
        // inside a 2.5 s wait, then a 1 s fade-out. Fades and slides run as separate coroutines,
        // so these waits set their spacing.
        while (animateDrag)
        {
            WholeIcon.transform.position = startLoc;
            yield return new WaitForSeconds(2.5f);
            StartCoroutine(FadeIn(1f));
            yield return new WaitForSeconds(1.5f);
            StartCoroutine(AnimateMovement(2f, WholeIcon));
            yield return new WaitForSeconds(2.5f);
            StartCoroutine(FadeOut(1f));
            yield return new WaitForSeconds(1f);
        }
    }

    IEnumerator AnimateDragIcon()
    {
        ButtonController.SetAllToBlack();
        animatedAtLeastOnce = true;
        // Runs the same 7.5 s cycle as AnimateDrag, but fades and moves the button prompt,
        // starting from the icon's recorded position.
        while (animateDrag)
        {
            ButtonController.transform.position = startLoc;
            yield return new WaitForSeconds(2.5f);
            ButtonController.FadeToWhite();
            yield return new WaitForSeconds(1.5f);
            StartCoroutine(AnimateMovement(2f, ButtonController.gameObject));
            yield return new WaitForSeconds(2.5f);
            ButtonController.FadeToBlack();
            yield return new WaitForSeconds(1f);
        }
    }

    IEnumerator AnimateMovement(float moveTime, GameObject go)
    {
        float timeTaken = 0f;

        // The start x always comes from WholeIcon, whichever object moves. Tile value 196 slides
        // right and any other value slides left, so an icon at x 10 gives a target of 14 or 6.
        float xPos = WholeIcon.transform.position.x;
        float xTar = 0f;
        if(TileValue == 196)
        {
            xTar = xPos + 4f;
        }
        else
        {
            xTar = xPos - 4f;
        }

        while(timeTaken < moveTime)
        {
            timeTaken += Time.deltaTime;
            var percent = timeTaken / moveTime;

            go.transform.position = new Vector3(xPos + (xTar - xPos) * Easing.easeInOutQuar(percent), go.transform.position.y, go.transform.position.z);
            
            yield return null;
        }
    }

    IEnumerator FadeOut(float fadeTime)
    {
        float timeTaken = 0f;
        float percent = 0f;

        // Starting from the first piece's current colour lets a fade-out begun during a fade-in
        // darken from where it is, with no jump to white.
        Color startColour = PiecesToFadeLocal[0].material.color;

        while (timeTaken < fadeTime)
        {
            timeTaken += Time.deltaTime;
            percent = timeTaken / fadeTime;

            foreach(MeshRenderer mr in PiecesToFadeLocal)
                mr.material.color = new Color(startColour.r + (0f-startColour.r) * Easing.easeInQuin(percent), startColour.g + (0f-startColour.g) * Easing.easeInCubic(percent), startColour.b + (0f-startColour.b) * Easing.linear(percent));

            yield return null;
        }

        foreach (MeshRenderer mr in PiecesToFadeLocal)
        {
            mr.material = GlobalVariables.wallMaterial;
            mr.sharedMaterial = GlobalVariables.wallMaterial;
        }
    }

    IEnumerator FadeIn(float fadeTime)
    {
        float timeTaken = 0f;
        float percent = 0f;

        while (timeTaken < fadeTime)
        {
            timeTaken += Time.deltaTime;
            percent = timeTaken / fadeTime;

            foreach (MeshRenderer mr in PiecesToFadeLocal)
                mr.material.color = new Color(Easing.easeOutQuin(percent), Easing.easeOutCubic(percent), Easing.linear(percent));

            yield return null;
        }

        foreach (MeshRenderer mr in PiecesToFadeLocal)
        {
            mr.material = GlobalVariables.glyphMaterial;
            mr.sharedMaterial = GlobalVariables.glyphMaterial;
        }
    }

    IEnumerator FinalFade()
    {
        float fadeTime = 1f;
        float timeTaken = 0f;
        float percent = 0f;

        while (timeTaken < fadeTime)
        {
            timeTaken += Time.deltaTime;
            percent = timeTaken / fadeTime;

            foreach (MeshRenderer mr in PiecesToFadeLocal)
                mr.material.color = new Color(1f - Easing.easeInQuin(percent), 1f - Easing.easeInCubic(percent), 1f - Easing.linear(percent));

            yield return null;
        }
    }

    public override int ClickPiece()
    {
        return -1;
    }

    public override void FadePiece(bool fade)
    { }

    public override void CheatComplete()
    { }

    public override void PulseHit(byte pulse = 0)
    { }

    public override void DeactivatePiece()
    {
        StartCoroutine(DeactivatePieceCR(1f));
    }

    public override void ActivatePiece()
    {
        StartCoroutine(ActivatePieceCR(1f));
    }

    public override void InvalidAdjacent()
    { }
}
