/*
 * Drives one travelling pulse on the tile grid. SetupPulse reads direction bits from the pulse
 * byte to find the neighbouring target cell, picks a depth offset from the colour bits, places the
 * object at the start cell and shows the matching glyphs, quad material and a new trail. Each
 * frame AnimateLocation is given a progress fraction. It either eases the object toward the target
 * or, if the pulse does not move, fades and then hides its quads. Grid rows map to negative world
 * y. Trails are detached instead of being hidden with the pulse, so they finish on their own and
 * are destroyed after three seconds.
 */
using UnityEngine;

public class PulseController : MonoBehaviour
{
    public GameObject RedGlyph;
    public GameObject GreenGlyph;
    public GameObject BlueGlyph;
    public GameObject VoidGlyph;

    public MeshRenderer[] QuadsToRecolour;

    public GameObject Trail;
    /// <summary>
    /// The trail made by the latest ChangePulseColour; it is unparented before a new pulse starts
    /// or when the pulse is deactivated.
    /// </summary>
    private GameObject currentTrail;
    private TrailRenderer currentTR;
    public bool IsActive { get; set; }

    private int startX;
    private int startY;
    private int targetX;
    private int targetY;

    private Texture2D TrailQuadTexture;

    private float red;
    private float green;
    private float blue;

    private Color[] colourBlock = new Color[25];

    /// <summary>
    /// Z offset of the trail behind the pulse, taken from the colour bits in SetupPulse.
    /// </summary>
    private float colourOffset;
    void Start()
    {
        IsActive = false;
    }

    public void SetupPulse(int startX, int startY, byte pulse)
    {
        // Detaching the previous trail leaves it where it was instead of dragging it to the new
        // start.
        if (currentTrail)
        {
            currentTrail.transform.SetParent(null);
        }
        // These locals shadow the fields and only reach them through SetLocation. Setting both UP
        // and DOWN, or both LEFT and RIGHT, cancels out and leaves the pulse in place.
        int targetX = startX;
        int targetY = startY;

        if ((pulse & Pulse.UP) != 0)
        {
            targetY--;
        }
        if ((pulse & Pulse.RIGHT) != 0)
        {
            targetX++;
        }
        if ((pulse & Pulse.DOWN) != 0)
        {
            targetY++;
        }
        if ((pulse & Pulse.LEFT) != 0)
        {
            targetX--;
        }

        // For example, a masked colour value of 3 gives 3 / 7 ≈ 0.43, so the trail sits at z ≈
        // 4.57; void pulses always use z = 5.
        colourOffset = (byte)(pulse & Pulse.COLOUR_ONLY) / 7.0f;
        if ((pulse & Pulse.VOID) != 0)
        {
            colourOffset = 0.0f;
        }
        SetLocation(startX, startY, targetX, targetY);
        ChangeGlyth((pulse & Pulse.VOID) != 0, (pulse & Pulse.RED) != 0, (pulse & Pulse.GREEN) != 0, (pulse & Pulse.BLUE) != 0);

        IsActive = true;
        gameObject.SetActive(true);
    }

    public void SetLocation(int startX, int startY, int targetX, int targetY)
    {
        this.startX = startX;
        this.startY = startY;
        this.targetX = targetX;
        this.targetY = targetY;
        // Grid y grows downward while world y grows upward, so the row is negated.
        transform.position = new Vector3(startX, -startY);
    }

    public void ChangeGlyth(bool voidPulse, bool red, bool green, bool blue)
    {
        VoidGlyph.SetActive(voidPulse);
        RedGlyph.SetActive(red);
        GreenGlyph.SetActive(green);
        BlueGlyph.SetActive(blue);

        ChangePulseColour(GlobalVariables.GetColourMaterial(voidPulse, red, green, blue, false));
    }

    public void ChangePulseColour(Material material)
    {
        foreach (var q in QuadsToRecolour)
        {
            q.gameObject.SetActive(true);
            q.material = material;
        }
        // A new trail is made for each colour change and parented to the pulse so it follows the
        // movement.
        currentTrail = Instantiate(Trail, transform);
        currentTrail.transform.localPosition = new Vector3(0, 0, 5 - colourOffset);
        currentTR = currentTrail.GetComponent<TrailRenderer>();
        currentTR.material = material;
        // Thinner trails are used on taller screens; for example, a 720-pixel camera fails the
        // first test and gets 0.03.
        if (Camera.main.pixelHeight < 700)
        {
            currentTR.startWidth = 0.04f;
            currentTR.endWidth = 0.04f;
        }
        else if (Camera.main.pixelHeight < 1000)
        {
            currentTR.startWidth = 0.03f;
            currentTR.endWidth = 0.03f;
        }
        else
        {
            currentTR.startWidth = 0.02f;
            currentTR.endWidth = 0.02f;
        }
        Destroy(currentTrail, 3.0f);
    }

    public void AnimateLocation(float percent)
    {
        // Capping progress keeps a moving pulse from overshooting its target cell.
        if (percent > 1f)
        {
            percent = 1f;
        }
        if (startX != targetX || startY != targetY)
        {
            // Both axes use the same quintic ease-in, so the pulse starts slowly and speeds up
            // into the target.
            transform.position = new Vector3(startX + (targetX - startX) * Easing.easeInQuin(percent), -startY - (targetY - startY) * Easing.easeInQuin(percent), 0.0f);
        }
        else
        {
            foreach (var q in QuadsToRecolour)
            {
                if (percent < 0.80f)
                {
                    // Each call scales the current colour again, so the darkening compounds over
                    // frames instead of following a fixed curve.
                    q.material.color = new Color((q.material.color.r) * (1 - Easing.easeInQuin(percent)), (q.material.color.g) * (1 - Easing.easeInCubic(percent)), (q.material.color.b) * (1 - Easing.linear(percent)), 1.0f);
                }
                else
                {
                    // From 80% progress the quads are hidden; ChangePulseColour turns them on
                    // again for the next pulse.
                    q.gameObject.SetActive(false);
                }
            }
        }
    }

    public void SetIsActive(bool isActive)
    {
        // The trail is unparented before the object is deactivated so the visible trail is not
        // hidden along with it.
        if (!isActive)
        {
            if (currentTrail)
            {
                currentTrail.transform.SetParent(null);
            }
        }
        IsActive = isActive;
        gameObject.SetActive(IsActive);
    }
}
