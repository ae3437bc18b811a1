/*
 * Builds and animates one tile of a coloured beam passing through a filter. SetUpFilterPiece must
 * run first. It places, rotates, colours and narrows the in, out, extension and glyph pieces, and
 * stores the tile position, attenuation, audio controller and shared colour material that the
 * coroutines rely on. It then registers the controller with GlobalVariables and starts a fade-in
 * if needed. RemoveFilterPiece unregisters the controller, cancels any running fade and either
 * fades out before destroying or destroys at once when inactive.
 */
using UnityEngine;

public class FilterBeamController : MonoBehaviour
{
    public MeshRenderer[] ToRecolour;
    public GameObject InPiece;
    public GameObject OutPiece;
    public GameObject ColourGlyph;

    public GameObject ExtendPiece;

    public GameObject PrismMask;

    public GameObject GlitchParent;
    public GameObject RedGlyph;
    public GameObject GreenGlyph;
    public GameObject BlueGlyph;
    public GameObject[] GlitchPieces;
    /// <summary>
    /// The shared colour material from ChangeFilterColour; fadeInFilter reads its colour as the
    /// fade target and puts it back on every renderer when the fade ends.
    /// </summary>
    private Material targetMaterial;
    private bool initialFadeDone;
    private int tileX;
    private int tileY;
    /// <summary>
    /// Beam width factor, 1 at the emitter and 0.75 at maxFilterDistance.
    /// </summary>
    private float attenuation;
    /// <summary>
    /// Reciprocal of attenuation; both fades multiply the glitch scale by it.
    /// </summary>
    private float attenuationInvert;
    private AudioController ac;
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Setups a filter piece with all its details. Initial fade allows
    /// it to be setup without fading in for cases when we want the beams
    /// already lit on load.
    /// </summary>
    /// <param name="ac">Audiocontroller used to dispatch sound to come from the filter.</param>
    public void SetUpFilterPiece(GlobalVariables.Filter filter, AudioController ac, bool initialFadeDone = false)
    {
        this.ac = ac;
        // For example, with maxFilterDistance 20 and distance 10 this gives 1 - 0.5 * 0.25 =
        // 0.875, so attenuationInvert is about 1.143. Distances beyond the maximum drop below
        // 0.75.
        attenuation = 1f - ((float)filter.distanceFromEmitter / (float)GlobalVariables.maxFilterDistance) * 0.25f;
        attenuationInvert = 1f / attenuation;
        tileX = filter.xLoc;
        tileY = filter.yLoc;
        this.initialFadeDone = initialFadeDone;

        // Every part is reset to a default here, and the later branches only switch parts off or
        // on, so setting up the object again starts from a known state.
        InPiece.SetActive(true);
        OutPiece.SetActive(true);
        ColourGlyph.SetActive(true);
        ExtendPiece.SetActive(false);
        PrismMask.SetActive(false);
        if (filter.distanceFromEmitter >= GlobalVariables.maxFilterDistance)
        {
            GlitchParent.SetActive(true);
            foreach (GameObject g in GlitchPieces)
            {
                // Rotate adds to the current angle, so each setup turns every glitch piece a
                // further random 0 to 45 degrees.
                g.transform.Rotate(0, 0, UnityEngine.Random.Range(0f, 45f));
            }
        }
        else
        {
            GlitchParent.SetActive(false);
        }

        // Tile rows map to negative local y, so row 3 sits at y = -3.
        transform.localPosition = new Vector2(filter.xLoc, -filter.yLoc);
        // Directions map clockwise: UP 0, RIGHT -90, DOWN -180, LEFT -270. Any other value leaves
        // the in piece's previous rotation.
        if (filter.inDirection == GlobalVariables.DIRECTION.UP)
        {
            InPiece.transform.eulerAngles = new Vector3(0, 0, 0);
        }
        else if (filter.inDirection == GlobalVariables.DIRECTION.RIGHT)
        {
            InPiece.transform.eulerAngles = new Vector3(0, 0, -90f);
        }
        else if (filter.inDirection == GlobalVariables.DIRECTION.DOWN)
        {
            InPiece.transform.eulerAngles = new Vector3(0, 0, -180f);
        }
        else if (filter.inDirection == GlobalVariables.DIRECTION.LEFT)
        {
            InPiece.transform.eulerAngles = new Vector3(0, 0, -270f);
        }

        if (filter.outDirection == GlobalVariables.DIRECTION.NONE)
        {
            // A beam with no exit shows no out piece.
            OutPiece.SetActive(false);
        }
        else if (filter.outDirection == GlobalVariables.DIRECTION.UP)
        {
            OutPiece.transform.eulerAngles = new Vector3(0, 0, 0);
        }
        else if (filter.outDirection == GlobalVariables.DIRECTION.RIGHT)
        {
            OutPiece.transform.eulerAngles = new Vector3(0, 0, -90f);
        }
        else if (filter.outDirection == GlobalVariables.DIRECTION.DOWN)
        {
            OutPiece.transform.eulerAngles = new Vector3(0, 0, -180f);
        }
        else if (filter.outDirection == GlobalVariables.DIRECTION.LEFT)
        {
            OutPiece.transform.eulerAngles = new Vector3(0, 0, -270f);
        }
        ChangeGlyth(filter.colour);
        if (filter.inDirection == filter.outDirection)
        {
            // Unity reads eulerAngles back in the range 0 to 360, so a RIGHT out piece set to -90
            // reads 270 and the glyph gets -270, which is the same as +90. The glyph shows only
            // when the beam goes straight through.
            ColourGlyph.transform.localEulerAngles = new Vector3(0f, 0f, OutPiece.transform.eulerAngles.z * -1f);
        }
        else
        {
            ColourGlyph.SetActive(false);
        }
        if (filter.teleport || filter.isPrismOut)
        {
            // A teleport or prism exit hides the out piece and shows the mask instead, whatever
            // the out direction was.
            OutPiece.SetActive(false);
            PrismMask.SetActive(true);
        }
        // Only the cross-beam axis is narrowed. The glyph, whose base size is 0.3, narrows along x
        // for RIGHT or LEFT exits and along y otherwise.
        if (attenuation < 1f)
        {
            InPiece.transform.localScale = new Vector3(attenuation, InPiece.transform.localScale.y, 1f);
            OutPiece.transform.localScale = new Vector3(attenuation, OutPiece.transform.localScale.y, 1f);
            ExtendPiece.transform.localScale = new Vector3(attenuation, ExtendPiece.transform.localScale.y, 1f);
            if (filter.outDirection == GlobalVariables.DIRECTION.RIGHT || filter.outDirection == GlobalVariables.DIRECTION.LEFT)
            {
                ColourGlyph.transform.localScale = new Vector3(0.3f * attenuation, 0.3f, 1f);
            }
            else
            {
                ColourGlyph.transform.localScale = new Vector3(0.3f, 0.3f * attenuation, 1f);
            }
        }

        //Set up a tiny extension in this direction so the beam overlaps nicely.
        int extendX = tileX;
        // The extension points back toward the tile the beam came from. For example, an UP entry
        // at (5, 4) checks (5, 5).
        int extendY = tileY;
        if (filter.inDirection == GlobalVariables.DIRECTION.UP)
        {
            ExtendPiece.transform.eulerAngles = new Vector3(0, 0, 0);
            extendY++;
        }
        else if (filter.inDirection == GlobalVariables.DIRECTION.RIGHT)
        {
            ExtendPiece.transform.eulerAngles = new Vector3(0, 0, -90f);
            extendX--;
        }
        else if (filter.inDirection == GlobalVariables.DIRECTION.DOWN)
        {
            ExtendPiece.transform.eulerAngles = new Vector3(0, 0, -180f);
            extendY--;
        }
        else if (filter.inDirection == GlobalVariables.DIRECTION.LEFT)
        {
            ExtendPiece.transform.eulerAngles = new Vector3(0, 0, -270f);
            extendX++;
        }
        int neighbourTile = GlobalVariables.GetTileAt(extendX, extendY);
        // The extension is shown only when the neighbour's tile value is 201 to 239 or 111 to 119.
        // Otherwise it stays off from the reset above.
        if ((neighbourTile > 200 && neighbourTile < 240) || (neighbourTile > 110 && neighbourTile < 120))
        {
            ExtendPiece.SetActive(true);
        }


        // Registration comes before the on-screen check, so off-screen filters can still be found
        // in the lookup while their object is deactivated and never fades.
        GlobalVariables.AddFilterControllerAt(tileX, tileY, this);
        if (!GlobalVariables.IsOnScreen(tileX, tileY))
        {
            gameObject.SetActive(false);
            return;
        }

        if (!initialFadeDone)
        {
            if (isActiveAndEnabled)
            {
                foreach (MeshRenderer r in ToRecolour)
                {
                    // Reading r.material gives each renderer its own material copy. Setting it to
                    // black first keeps the beam from showing at full colour before the
                    // coroutine's first step.
                    r.material.color = Color.black;
                }
                StartCoroutine(fadeInFilter());
            }
        }
    }

    /// <summary>
    /// Removes this filter piece, fading it out and stopping its coroutines.
    /// </summary>
    public void RemoveFilterPiece()
    {
        // Stopping a running fade-in skips its final step, so the fade-out then starts from
        // whatever part-faded colour the copy holds.
        StopAllCoroutines();
        GlobalVariables.RemoveFilterControllerAt(tileX, tileY);
        if (isActiveAndEnabled)
        {
            StartCoroutine(fadeOutFilter());
        }
        else
        {
            // An inactive object cannot start a coroutine, so it is destroyed at once with no
            // fade.
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Changes the glyth on a filter to reflect its colour.
    /// </summary>
    private void ChangeGlyth(byte colour)
    {
        // Each colour bit is tested on its own. For example, red plus blue shows two glyphs and
        // requests the material for (red, not green, blue).
        bool red = (colour & Pulse.RED) != 0;
        bool green = (colour & Pulse.GREEN) != 0;
        bool blue = (colour & Pulse.BLUE) != 0;
        RedGlyph.SetActive(red);
        GreenGlyph.SetActive(green);
        BlueGlyph.SetActive(blue);
        ChangeFilterColour(GlobalVariables.GetColourMaterial(false, red, green, blue, false));
    }

    /// <summary>
    /// Actually changes the colour/brightness of the beam.
    /// </summary>
    private void ChangeFilterColour(Material colourMaterial)
    {
        foreach (MeshRenderer r in ToRecolour)
        {
            r.material = colourMaterial;
        }
        targetMaterial = colourMaterial;
    }

    /// <summary>
    /// Fades in a filter from the moment it's activated, allowing for better visual flow.
    /// </summary>
    private System.Collections.IEnumerator fadeInFilter(float totalTime = 1.0f)
    {
        if (tileX == 41 && tileY == 90)
        {
            Debug.Log("Break point!");
        }
        if (ac != null)
        {
            ac.PlayFilterOn();
        }
        float timeTaken = 0f;
        float percent = 0f;
        // The fade ramps each renderer's own material copy up to this colour. The copy is
        // destroyed and the shared material put back once the fade finishes.
        Color originalColour = targetMaterial.color;
        initialFadeDone = true; //Try to prevent further interruptions to this func
        // The loop ends once elapsed time reaches totalTime, so the last step can pass percent 1.
        // With frames of 0.4 s, percent runs 0.4, 0.8 and then 1.2.
        while (timeTaken < totalTime)
        {
            timeTaken += Time.deltaTime;
            percent = timeTaken / totalTime;
            foreach (MeshRenderer r in ToRecolour)
            {
                r.material.color = new Color(originalColour.r * Easing.easeOutCubic(percent), originalColour.g * Easing.easeOutCubic(percent), originalColour.b * Easing.easeOutCubic(percent), 1f);
            }
            // The ease input starts at 0.2 and reaches 1.0, so the glitch pieces start at
            // easeOutQuin(0.2) of full size rather than at zero.
            GlitchParent.transform.localScale = new Vector3(Easing.easeOutQuin(0.2f + (percent * 0.8f)) * attenuationInvert, Easing.easeOutQuin(0.2f + (percent * 0.8f)) * attenuationInvert, 1f);
            yield return null;
        }
        foreach (MeshRenderer r in ToRecolour)
        {
            // Destroying the per-renderer copies made during the fade frees them before the shared
            // target material goes back on.
            Destroy(r.material);
            r.material = targetMaterial;
        }
    }

    /// <summary>
    /// Fades out a filter for when it's destroyed/moved.
    /// </summary>
    private System.Collections.IEnumerator fadeOutFilter(float totalTime = 0.5f)
    {
        if (ac != null)
        {
            ac.PlayFilterOff();
        }
        float timeTaken = 0f;
        float percent = 0f;
        // The first renderer's colour is used as the starting colour for all of them.
        Color originalColour = ToRecolour[0].material.color;
        // The loop stops at percent 0.5, which is a quarter second with the default time, so the
        // colour has only reached easeInCubic(0.5) of its start when the object is destroyed.
        while (percent < 0.5f)
        {
            timeTaken += Time.deltaTime;
            percent = timeTaken / totalTime;
            foreach (MeshRenderer r in ToRecolour)
            {
                r.material.color = new Color(originalColour.r * Easing.easeInCubic(1f - percent), originalColour.g * Easing.easeInCubic(1f - percent), originalColour.b * Easing.easeInCubic(1f - percent), 1f);
            }
            GlitchParent.transform.localScale = new Vector3(Easing.easeInQuad(1f - percent) * attenuationInvert, Easing.easeInQuad(1f - percent) * attenuationInvert, 1f);
            yield return null;
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// Integer rectangle given by two corners. The constructor stores them as passed, with no
    /// ordering check.
    /// </summary>
    public struct RectInt
    {
        public int x1, y1, x2, y2;
        public RectInt(int x1, int y1, int x2, int y2)
        {
            this.x1 = x1;
            this.y1 = y1;
            this.x2 = x2;
            this.y2 = y2;
        }
    }
}
