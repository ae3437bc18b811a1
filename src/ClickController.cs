/*
 * Shows a throbbing left-click hint icon and a button prompt that fade between the wall and glyph
 * materials as the piece is enabled or disabled. Awake creates and places the prompt, and
 * SetupPiece then blacks it out, so Awake must come first. Update loops the icon colour while
 * animateLeftClick is set. FadeIn and FadeOut clear that flag, and FadeIn sets it again when it
 * finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClickController : InteractableController
{
    // Background to fade to black here
    public GameObject Background;

    // Left click icon to animate here - set these from inspector
    public float ThrobTime = 0.5f;
    public MeshRenderer LeftClick;
    public GameObject WholeIcon;
    public MeshRenderer[] PiecesToFadeLocal;
    public GameObject ButtonControllerPrefab;


    // Should left click animate?
    bool animateLeftClick = true;
    float timeTaken = 0f;
    float percent = 0f;
    bool fadeToWhite = false;

    bool firstEnable = true;

    ButtonPromptController ButtonController;

    private void Awake()
    {
        // The prompt is parented to this piece and placed by exact comparison of this piece's
        // world position. At y -226 it goes above, at y -224 and x 74 it goes to the right, at y
        // -224 and any other x it goes to the left, and at every other y it goes below.
        GameObject buttonPrompt = Instantiate(ButtonControllerPrefab, transform);
        buttonPrompt.transform.localScale = new Vector3(0.75f, 0.75f, 1f);

        if (transform.position.y == -226f) // Same for all three top
        {
            buttonPrompt.transform.localPosition = new Vector3(0f, 0.1f, -0.02f);
        }
        else if (transform.position.y == -224f) // Same for all left | right
        {
            if (transform.position.x == 74f)
            {
                buttonPrompt.transform.localPosition = new Vector3(0.1f, 0f,-0.02f);
            }
            else // -70f and anything else
            {
                buttonPrompt.transform.localPosition = new Vector3(-0.1f, 0f, -0.02f);
            }
        }
        else // remaining bottoms are the -222 Ys
        {
            buttonPrompt.transform.localPosition = new Vector3(0f, -0.1f, -0.02f);
        }

        ButtonController = buttonPrompt.GetComponent<ButtonPromptController>();
        ButtonController.doThrob = true;
        // The prompt starts hidden, with throbbing already switched on for when it is shown.
        ButtonController.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // Each phase lasts ThrobTime seconds, so with 0.5 a frame 0.25 s into a phase gives
        // percent 0.5. On the frame percent reaches 1, the timer resets and the direction flips.
        if (animateLeftClick)
        {
            if (fadeToWhite)
            {
                timeTaken += Time.deltaTime;
                percent = timeTaken / ThrobTime;

                LeftClick.material.color = new Color(Easing.easeInQuad(percent), Easing.easeInQuad(percent), Easing.easeInQuad(percent));

                if (percent >= 1f)
                {
                    timeTaken = 0f;
                    fadeToWhite = false;
                }
            }
            else // Fade left click to black
            {
                timeTaken += Time.deltaTime;
                percent = timeTaken / ThrobTime;

                LeftClick.material.color = new Color(1f - Easing.easeInQuad(percent), 1f - Easing.easeInQuad(percent), 1f - Easing.easeInQuad(percent));

                if (percent >= 1f)
                {
                    timeTaken = 0f;
                    fadeToWhite = true;
                }
            }
        }
    }

    /// <summary>
    /// Tile position and value are not stored here; only the flags, the background fade and the
    /// prompt's colour are set up.
    /// </summary>
    public override void SetupPiece(int tileX, int tileY, bool drag, bool click, int tileValue, PieceTypes pieceType)
    {
        Drag = false;
        Click = false;

        AddPieceToFade(Background.GetComponent<MeshRenderer>());

        ButtonController.SetAllToBlack();

        DeactivateInstant();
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
        // The first call sets the starting look with no animation. Disabled swaps the icon to the
        // wall material and stops the throb, while enabled only whitens the prompt. Later calls
        // fade instead.
        if (firstEnable)
        {
            if (!enable)
            {
                foreach (MeshRenderer mr in PiecesToFadeLocal)
                {
                    mr.material = GlobalVariables.wallMaterial;
                    mr.sharedMaterial = GlobalVariables.wallMaterial;
                }

                if(ButtonController != null && ButtonController.gameObject != null)
                    ButtonController.SetAllToBlack();

                animateLeftClick = false;
            }
            else
            {
                if (ButtonController != null && ButtonController.gameObject != null)
                    ButtonController.SetAllToWhite();
            }
            firstEnable = false;
        }
        else if (enable)
        {
            // Fades in only if the first icon piece's red channel is 0, as FadeOut leaves it, or
            // if the prompt is showing. PiecesToFadeLocal needs at least one renderer.
            if (PiecesToFadeLocal[0].material.color.r == 0f || (ButtonController != null && ButtonController.gameObject.activeSelf))
                StartCoroutine(FadeIn(1f));
        }
        else
        {
            // && binds tighter than ||, so this fades out when the icon is active with nonzero
            // red, or when the prompt reports its fade complete.
            if (PiecesToFadeLocal[0].material.color.r > 0f && WholeIcon.activeSelf || (ButtonController != null && ButtonController.isFadeComplete()))
            {
                if(!enable)
                    StartCoroutine(FadeOut(1f));
            }
        }
    }

    IEnumerator FadeOut(float fadeTime)
    {
        // These locals hide the fields of the same name, so the fade leaves Update's throb timer
        // untouched.
        float timeTaken = 0f;
        float percent = 0f;

        animateLeftClick = false;

        while (timeTaken < fadeTime)
        {
            timeTaken += Time.deltaTime;
            percent = timeTaken / fadeTime;

            // Red, green and blue follow different curves (quintic, cubic, linear), so the hue
            // shifts while it darkens. Reading material gives each renderer its own copy to
            // recolour.
            foreach (MeshRenderer mr in PiecesToFadeLocal)
                mr.material.color = new Color(1f - Easing.easeInQuin(percent), 1f - Easing.easeInCubic(percent), 1f - Easing.linear(percent));

            yield return null;
        }

        foreach (MeshRenderer mr in PiecesToFadeLocal)
        {
            mr.material = GlobalVariables.wallMaterial;
            mr.sharedMaterial = GlobalVariables.wallMaterial;
        }

        // The icon is hidden at the end; a later FadeIn shows it again.
        WholeIcon.SetActive(false);
    }

    IEnumerator FadeIn(float fadeTime)
    {
        float timeTaken = 0f;
        float percent = 0f;

        animateLeftClick = false;
        WholeIcon.SetActive(true);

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
        
        // Throbbing restarts in the fade-to-black phase, because the pieces have just reached full
        // brightness.
        animateLeftClick = true;
        fadeToWhite = false;
    }

    public override void CheatComplete()
    {}

    public override void PulseHit(byte pulse = 0)
    {}

    public override void DeactivatePiece()
    {
        StartCoroutine(DeactivatePieceCR(1f));
    }

    public override void ActivatePiece()
    {
        StartCoroutine(ActivatePieceCR(1f));
    }

    public override void InvalidAdjacent()
    {}
}
