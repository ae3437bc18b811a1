/*
 * A cannon piece that, when pulsed on the target screen, fires at most three shots, one per ring.
 * If a nearby tesseract was reported through GlobalVariables.TriggerTesseractLive, it fires at a
 * point near it. Otherwise SearchForGlitch sweeps its squares one per frame, fires at the first
 * glitch tile (value 6) not yet hit, and shows the rest as scan markers. Each shot fades a ring to
 * RingTargetMaterial and sets shotFired, so Update fades the markers while the three rings spin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MiniCannonController : InteractableController
{
    public MeshRenderer[] Squares;
    public MeshRenderer[] Rings;

    public GameObject[] RingParents;

    public GameObject PowerShot;

    public Material RingTargetMaterial;
    /// <summary>
    /// Counts the shots fired, from 0 to 3. It selects the ring and the sound for the next shot,
    /// and PulseHit stops firing once it reaches 3.
    /// </summary>
    private int shotNumber = 0;
    private bool shotFired = false;

    /// <summary>
    /// Holds the world positions of squares already fired at, with y not negated. The shown code
    /// only adds to this list, so each position is fired at no more than once.
    /// </summary>
    private List<GlobalVariables.Location> foundLocations = new List<GlobalVariables.Location>();
    private Material[] shotMaterials = new Material[3] { GlobalVariables.GetColourMaterial(GlobalVariables.COLOUR.BLUE), GlobalVariables.GetColourMaterial(GlobalVariables.COLOUR.GREEN), GlobalVariables.GetColourMaterial(GlobalVariables.COLOUR.RED) };

    private float currentRingSpeed = 120;

    private AudioController ac;

    /// <summary>
    /// TesseractActive sets this flag. While it is true, every accepted pulse fires at
    /// TesseractLocation instead of scanning.
    /// </summary>
    private bool ShouldAttackTesseract = false;
    private GlobalVariables.Location TesseractLocation;

    // Start is called before the first frame update
    void Start()
    {
        foreach (MeshRenderer mr in Squares)
        {
            mr.gameObject.SetActive(false);
        }
        ac = GlobalVariables.AC;
    }

    // Update is called once per frame
    void Update()
    {
        // Each ring turns half as fast as the next, so with currentRingSpeed at 120 they spin at
        // 120, 60 and 30 degrees per second.
        RingParents[2].transform.Rotate(0f, 0f, Time.deltaTime * currentRingSpeed);
        RingParents[1].transform.Rotate(0f, 0f, Time.deltaTime * (currentRingSpeed / 2));
        RingParents[0].transform.Rotate(0f, 0f, Time.deltaTime * (currentRingSpeed / 4));
        if (shotFired)
        {
            bool stopChecking = true;
            foreach (MeshRenderer mr in Squares)
            {
                if (mr.gameObject.activeSelf)
                {
                    stopChecking = false;
                    // Each channel moves toward black by a fixed fraction per frame, with red
                    // slowest and blue fastest, so the fade speed depends on frame rate. A square
                    // is hidden once its red drops below 0.1.
                    mr.material.color = new Color(Mathf.Lerp(mr.material.color.r, 0, 0.05f), Mathf.Lerp(mr.material.color.g, 0, 0.1f), Mathf.Lerp(mr.material.color.b, 0, 0.2f));
                    if (mr.material.color.r < .1)
                    {
                        mr.gameObject.SetActive(false);
                    }
                }
            }
            // Once no square is visible, the fade checks stop until the next shot sets shotFired
            // again.
            if (stopChecking)
            {
                shotFired = false;
            }
        }
    }
    public override void SetupPiece(int tileX, int tileY, bool drag, bool click, int tileValue, InteractableController.PieceTypes pieceType)
    {
        TileX = tileX;
        TileY = tileY;
        // Click and Drag are forced off whatever the arguments say, so the cannon reacts only to
        // pulses.
        Click = false;
        Drag = false;
        PieceType = pieceType;
        BaseLocation = transform.position;
        VisibleLocation = BaseLocation;
        DeactivateInstant();
        // Subscribes to the global event once per setup; OnDestroy unsubscribes.
        GlobalVariables.TriggerTesseractLive += TesseractActive;
    }

    void OnDestroy()
    {
        GlobalVariables.TriggerTesseractLive -= TesseractActive;
    }

    /// <summary>
    /// A tesseract is accepted only when its squared tile distance is under 20. Example: an offset
    /// of (3, 3) gives 18 and is accepted, while (4, 2) gives 20 and is ignored.
    /// </summary>
    public void TesseractActive(GlobalVariables.Location location)
    {
        float squaredDistance = Mathf.Pow(location.x - TileX, 2) + Mathf.Pow(location.y - TileY, 2);
        if (squaredDistance < 20.0f)
        {
            ShouldAttackTesseract = true;
            TesseractLocation = location;
        }
    }

    public override void PulseHit(byte pulse = 0)
    {
        if (!isActiveAndEnabled)
        {
            return;
        }
        // The tile must lie strictly inside the target screen, which starts at targetScreen *
        // (size - 1), so neighbouring screens share an edge tile. Example: with width 16 and
        // targetScreenX 2 the screen starts at 30, so TileX must be 31 to 45.
        if (TileX > ((GlobalVariables.targetScreenX) * (GlobalVariables.screenWidthInTiles) - (GlobalVariables.targetScreenX))
                && TileX < ((GlobalVariables.targetScreenX) * (GlobalVariables.screenWidthInTiles) - (GlobalVariables.targetScreenX)) + GlobalVariables.screenWidthInTiles 
                && TileY > ((GlobalVariables.targetScreenY) * (GlobalVariables.screenHeightInTiles) - (GlobalVariables.targetScreenY))
                && TileY < ((GlobalVariables.targetScreenY) * (GlobalVariables.screenHeightInTiles) - (GlobalVariables.targetScreenY)) + GlobalVariables.screenHeightInTiles 
            && !GlobalVariables.PauseMenuOpen && !GlobalVariables.GC.isScreenChanging() 
            && shotNumber < 3)
        {
            if (ShouldAttackTesseract)
            {
                AttackTesseract();
            }
            else
            {
                StartCoroutine(SearchForGlitch());
            }
        }
    }

    /// <summary>
    /// Fires at a random point within one tile of the tesseract, and tile y is negated because
    /// tiles sit at negative world y. It passes 3 - shotNumber before the increment, so the shots
    /// get 3, 2 and then 1.
    /// </summary>
    private void AttackTesseract()
    {
        GlobalVariables.GC.UnPauseGame();
        GlobalVariables.GC.ResetPiece();
        GlobalVariables.BlockCursor = true;
        Vector2 offset = Random.insideUnitCircle;
        Vector3 shotPos = new Vector3(TesseractLocation.x + offset.x, -TesseractLocation.y + offset.y, -1);
        StartCoroutine(DisableRing(Rings[shotNumber], 1));
        ac.PlayMiniCannonFireNoise(shotNumber);
        PowerShotController psc = Instantiate(PowerShot, transform).GetComponent<PowerShotController>();
        psc.FireAt(null, ac, shotPos, 3 - shotNumber++, false, true);
    }

    /// <summary>
    /// Yields a frame after each square that is not fired at, so the scan shows as a sweep. The
    /// found flag limits each pass to a single shot.
    /// </summary>
    private IEnumerator SearchForGlitch()
    {
        bool found = false;
        foreach (MeshRenderer mr in Squares)
        {
            // Another scan started on an earlier pulse may have fired the last shot meanwhile.
            if (!found && shotNumber < 3 && GlobalVariables.GetTileAt((int)mr.gameObject.transform.position.x, -(int)mr.gameObject.transform.position.y) == 6
                && !AlreadyFound(mr))
            {
                // The location is stored with y not negated, which matches the coordinates
                // AlreadyFound compares.
                foundLocations.Add(new GlobalVariables.Location((int)mr.gameObject.transform.position.x, (int)mr.gameObject.transform.position.y));
                StartCoroutine(DisableRing(Rings[shotNumber], 1));
                ac.PlayMiniCannonFireNoise(shotNumber);
                PowerShotController psc = Instantiate(PowerShot, transform).GetComponent<PowerShotController>();
                // The tile lookup negates y to turn the world position into map coordinates, and 3
                // - shotNumber++ passes 3, 2 or 1 before advancing the count.
                psc.FireAt(GlobalVariables.GetInteractableControllerAt((int)mr.gameObject.transform.position.x, -(int)mr.gameObject.transform.position.y).GetComponent<GlitchController>(), ac, mr.gameObject.transform.position, 3-shotNumber++, true, false);
                GlobalVariables.PlayExplosionSound = true;
                found = true;
                GlobalVariables.GC.UnPauseGame();
                GlobalVariables.GC.ResetPiece();
                GlobalVariables.BlockCursor = true;
            }
            else
            {
                SetMesh(mr);
                yield return null;
            }
            // This is set after every square, so Update starts fading markers while the sweep is
            // still running.
            shotFired = true;
        }
    }

    /// <summary>
    /// Moves the ring from its current colour to RingTargetMaterial over totalTime seconds, with
    /// red on a quintic curve, green on a cubic curve and blue linear. It then assigns the
    /// material, so the ring ends exactly on the target.
    /// </summary>
    private IEnumerator DisableRing(MeshRenderer ring, float totalTime)
    {
        float time = 0;
        Color initColour = ring.material.color;
        float redDiff = initColour.r - RingTargetMaterial.color.r;
        float greenDiff = initColour.g - RingTargetMaterial.color.g;
        float blueDiff = initColour.b - RingTargetMaterial.color.b;
        while (time < totalTime)
        {
            time += Time.deltaTime;
            float t = time / totalTime;
            ring.material.color = new Color(initColour.r - (Easing.easeInQuin(t) * redDiff), initColour.g - (Easing.easeInCubic(t) * greenDiff), initColour.b - (Easing.linear(t) * blueDiff));
            yield return null;
        }
        ring.material = RingTargetMaterial;
        ring.sharedMaterial = RingTargetMaterial;
    }

    private bool AlreadyFound(MeshRenderer mr)
    {
        foreach (GlobalVariables.Location location in foundLocations)
        {
            // Positions are compared after truncation to whole units, so squares within the same
            // unit count as the same location.
            if (location.x == (int)mr.gameObject.transform.position.x && location.y == (int)mr.gameObject.transform.position.y)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Shows a scanned square in the NONE colour, and Update later fades it out.
    /// </summary>
    private void SetMesh(MeshRenderer mr)
    {
        mr.material = GlobalVariables.GetColourMaterial(GlobalVariables.COLOUR.NONE);
        mr.gameObject.SetActive(true);
    }

    public override void ActivatePiece()
    {
    }

    public override void CheatComplete()
    {
        // This goes through PulseHit, so the same screen, pause and shot-count checks apply.
        PulseHit();
    }

    public override int ClickPiece()
    {
        return -1;
    }

    public override void DeactivatePiece()
    {
    }

    public override void EnablePiece(bool enable)
    {
    }

    public override void FadePiece(bool fade)
    {
    }

    public override void InvalidAdjacent()
    {
    }
}
