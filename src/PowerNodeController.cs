/*
 * Drives a power node piece. Successive pulse hits grow and spin three concentric rings. A fourth
 * hit starts a long sequence that shakes the camera, speeds up the rings, fires PowerShot
 * projectiles at nearby glitches or at a boss target, and then marks the node active in
 * GlobalVariables. Update spins each powered ring and, while firing, counts toward resetTime; if
 * no new hit arrives in time the rings shrink away and the count returns to zero. SetupPiece,
 * SearchForLocalGlitches and TurnOnIfNecessary must run first, because PulseHit and ShootGlitches
 * read the tile position, glitch list and nodeNumber they set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PowerNodeController : InteractableController
{
    /// <summary>
    /// True while the matching ring spins in Update. The Start* methods set it and the Stop*
    /// methods clear it, independently of the scale tween running at the same time.
    /// </summary>
    private bool innerRingPowered, MidRingPowered, OuterRingPowered;
    /// <summary>
    /// Materials are set here in Start and rotated by index in ShootGlitches; indexes 0 to 2 are
    /// used directly, so at least three entries are needed.
    /// </summary>
    public MeshRenderer[] Rings;
    /// <summary>
    /// Degrees per second for the inner ring; Update turns the middle ring at half and the outer
    /// ring at a quarter of currentRingSpeed.
    /// </summary>
    private float baseRingSpeed = 120.0f;
    public GameObject innerRing, midRing, OuterRing;
    /// <summary>
    /// Step counter advanced by PulseHit: values 0 to 3 pick the next ring or the firing sequence,
    /// and 4 means done. Only the timed reset in Update sets it back to 0.
    /// </summary>
    private int numRingsActive = 0;
    /// <summary>
    /// Grows by one per colour swap and is never reset, so the next sequence continues the colour
    /// rotation from where the last one stopped.
    /// </summary>
    private int colourOffset = 0;
    private float currentRingSpeed;
    /// <summary>
    /// Filled by SearchForLocalGlitches and read by index in ShootGlitches; it is only ever
    /// appended to.
    /// </summary>
    private List<GlitchController> localGlitches = new List<GlitchController>();
    /// <summary>
    /// While this is non-null, ShootGlitches aims its shots here instead of at the glitch list.
    /// </summary>
    private GameObject BossTarget;
    private bool isFiring = false;
    /// <summary>
    /// Index into GlobalVariables.powerNodeLocations; stays -1 until TurnOnIfNecessary finds a
    /// match.
    /// </summary>
    private int nodeNumber = -1;
    private float resetTime = 4.0f;
    public GameObject PowerShot;
    public AudioSource LocalAudioSource;
    private AudioController ac;
    public GameObject[] Glyphs;

    public AudioClip[] RingNoises;

    /// <summary>
    /// Seconds since the last accepted hit while isFiring; each hit zeroes it.
    /// </summary>
    private float timeToReset = 0.0f;

    void Start()
    {
        innerRingPowered = MidRingPowered = OuterRingPowered = false;
        // Rings start at zero scale so PowerUpRing can grow them from nothing.
        innerRing.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
        midRing.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
        OuterRing.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
        Rings[0].material = GlobalVariables.GetColourMaterial(false, true, false, false, false);
        Rings[1].material = GlobalVariables.GetColourMaterial(false, false, true, false, false);
        Rings[2].material = GlobalVariables.GetColourMaterial(false, false, false, true, false);
        currentRingSpeed = baseRingSpeed;
        // Requires a scene object named AudioController that carries that component.
        ac = GameObject.Find("AudioController").GetComponent<AudioController>();
    }

    void Update()
    {
        if (innerRingPowered)
        {
            // Rotation uses deltaTime, so it is frame-rate independent; at 120 deg/s the inner
            // ring turns a full circle in 3 s and the outer ring in 12 s.
            innerRing.transform.Rotate(0.0f, 0.0f, Time.deltaTime * currentRingSpeed);
        }
        if (MidRingPowered)
        {
            midRing.transform.Rotate(0.0f, 0.0f, Time.deltaTime * (currentRingSpeed / 2.0f));
        }
        if (OuterRingPowered)
        {
            OuterRing.transform.Rotate(0.0f, 0.0f, Time.deltaTime * (currentRingSpeed / 4.0f));
        }

        if (isFiring)
        {
            // The cursor stays blocked for as long as the node is mid-sequence.
            GlobalVariables.BlockCursor = true;
            timeToReset += Time.deltaTime;
            // After 4 s with no hit the rings shrink with delay 0.5: the outer ring starts at 0.25
            // s, the middle at 0.75 s and the inner at 1.25 s.
            if (timeToReset > resetTime)
            {
                // StopAllCoroutines first ends any ring still scaling up; the next hit starts
                // again from the inner ring.
                StopAllCoroutines();
                StartCoroutine(PowerDownAllRings(0.5f));
                numRingsActive = 0;
                isFiring = false;
                GlobalVariables.BlockCursor = false;
            }
        }
    }

    public void StartInnerRing()
    {
        StartCoroutine(PowerUpRing(innerRing, 2.0f));
        // Resets the inner ring's angle so the middle and outer rings can be placed relative to
        // it.
        innerRing.transform.rotation = Quaternion.Euler(0, 0, 0);
        innerRingPowered = true;
    }

    public void StartMidRing()
    {
        StartCoroutine(PowerUpRing(midRing, 2.0f));
        // Placed 45 degrees ahead of the inner ring's current angle; the outer ring is offset
        // another 45 degrees from this one.
        midRing.transform.rotation = Quaternion.Euler(0, 0, innerRing.transform.rotation.eulerAngles.z + 45);
        MidRingPowered = true;
    }

    public void StartOuterRing()
    {
        StartCoroutine(PowerUpRing(OuterRing, 2.0f));
        OuterRing.transform.rotation = Quaternion.Euler(0, 0, midRing.transform.rotation.eulerAngles.z + 45);
        OuterRingPowered = true;
    }

    public void StopInnerRing()
    {
        StartCoroutine(PowerDownRing(innerRing, 2.0f));
        // Clearing the flag stops rotation immediately, even though the shrink tween is still
        // running.
        innerRingPowered = false;
    }

    public void StopMidRing()
    {
        StartCoroutine(PowerDownRing(midRing, 2.0f));
        MidRingPowered = false;
    }

    public void StopOuterRing()
    {
        StartCoroutine(PowerDownRing(OuterRing, 2.0f));
        OuterRingPowered = false;
    }

    public void StartAllRings(float delay)
    {
        StartCoroutine(PowerUpAllRings(delay));
    }

    public void StopAllRings(float delay)
    {
        // Cancels running tweens, including ShootGlitches, so a ring that is still growing does
        // not keep writing its scale during the shrink.
        StopAllCoroutines();
        StartCoroutine(PowerDownAllRings(delay));
    }

    public void ChangeVolume(float volume)
    {
        // Volume follows global volume changes only once the node is fully active, which the
        // fourth hit or TurnOnIfNecessary sets up.
        if (numRingsActive > 3)
        {
            LocalAudioSource.volume = volume;
        }
    }

    IEnumerator PowerUpAllRings(float delay)
    {
        // Rings start outer first: with delay 2, the outer ring starts at 1 s, the middle at 3 s
        // and the inner at 5 s.
        yield return new WaitForSeconds(delay / 2.0f);
        StartOuterRing();
        yield return new WaitForSeconds(delay);
        StartMidRing();
        yield return new WaitForSeconds(delay);
        StartInnerRing();
    }

    /// <summary>
    /// Its callers stop every coroutine on the node first, including ShootGlitches and the other
    /// ring tweens, so it must only run once firing is done. (Stopped from inside, it would stop
    /// itself too.)
    /// </summary>
    IEnumerator PowerDownAllRings(float delay)
    {
        yield return new WaitForSeconds(delay / 2.0f);
        StopOuterRing();
        yield return new WaitForSeconds(delay);
        StopMidRing();
        yield return new WaitForSeconds(delay);
        StopInnerRing();
    }

    IEnumerator PowerUpRing(GameObject ring, float totalTime)
    {
        float time = 0.0f;
        // Volume rises from its value at the start of the tween, so each ring adds up to 0.333
        // times VolumeMultiplier times SoundLevel. PowerDownRing takes the same amount back.
        float startVolume = LocalAudioSource.volume;
        while (time < totalTime)
        {
            time += Time.deltaTime;
            // time can overshoot totalTime on the last frame, so the scale is snapped to exactly 1
            // after the loop.
            float multiplier = Easing.easeOutCubic(time / totalTime);
            // Only x and y are eased; z stays at 1 during the tween.
            ring.transform.localScale = new Vector3(multiplier, multiplier, 1);
            LocalAudioSource.volume = startVolume + (multiplier * 0.333f * GlobalVariables.VolumeMultiplier * GlobalVariables.SoundLevel);

            yield return null;
        }
        ring.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
    }

    IEnumerator PowerDownRing(GameObject ring, float totalTime)
    {
        float time = 0.0f;
        float startVolume = LocalAudioSource.volume;
        while (time < totalTime)
        {
            time += Time.deltaTime;
            float percent = (time / totalTime);
            float multiplier = 1 - Easing.easeInCubic(percent);
            ring.transform.localScale = new Vector3(multiplier, multiplier, 1);
            LocalAudioSource.volume = startVolume - ((1 - multiplier) * 0.333f * GlobalVariables.VolumeMultiplier * GlobalVariables.SoundLevel);
            yield return null;
        }
        // Ends at zero scale on every axis, matching the state Start sets up.
        ring.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
    }

    public override void SetupPiece(int tileX, int tileY, bool drag, bool click, int tileValue, PieceTypes pieceType)
    {
        // The drag and click arguments are ignored: the node is neither clickable nor draggable
        // and is driven by pulses instead.
        this.Click = false;
        this.Drag = false;
        this.PieceType = pieceType;
        this.TileX = tileX;
        this.TileY = tileY;
        // Subscribes ChangeVolume to the global volume event; OnDestroy removes the subscription.
        GlobalVariables.AddToVolumeEvent(new GlobalVariables.VolumeEvent(ChangeVolume));
    }

    public void SearchForLocalGlitches()
    {
        InteractableController other;
        // Scans a 21 by 21 tile square centred on the node, from 10 tiles before to 10 tiles after
        // on each axis.
        for (int y = TileY - 10; y < TileY + 11; y++)
        {
            for (int x = TileX - 10; x < TileX + 11; x++)
            {
                other = GlobalVariables.GetInteractableControllerAt(x, y);
                if (other != null)
                {
                    // The tile value is checked before the piece type, so a piece with tile value
                    // 135 becomes BossTarget and is never queued as a glitch. If several exist,
                    // the last one scanned wins.
                    if (other.TileValue == 135)
                    {
                        BossTarget = other.gameObject;
                    }
                    else if (other.PieceType == PieceTypes.GLITCH)
                    {
                        // Each call appends; the list is not cleared first.
                        localGlitches.Add((GlitchController)other);
                    }
                }
            }
        }
    }

    public void TurnOnIfNecessary()
    {
        nodeNumber = GetNodeNumber();
        // If the tile is not in powerNodeLocations, the node logs a message and stays inert,
        // keeping nodeNumber negative.
        if (nodeNumber < 0)
        {
            Debug.Log("Power node at x: " + TileX + " | y: " + TileY + " has not been defined!");
            return;
        }
        // Glyphs and powerNodesActive are indexed by node number, so each needs an entry for every
        // defined location.
        Glyphs[nodeNumber].SetActive(true);
        if (GlobalVariables.powerNodesActive[nodeNumber])
        {
            // Nodes that are already active skip the hit sequence: the rings power up with a delay
            // of 0, and numRingsActive 4 makes PulseHit ignore later hits.
            StartAllRings(0.0f);
            numRingsActive = 4;
            LevelStateHolder lsh = GlobalVariables.GetCurrentLevelStateNoScreenCheck();
            if (lsh != null)
            {
                lsh.drawColouredDiamondAt(TileX, TileY, Color.black, 2);
            }
        }
    }

    /// <summary>
    /// Interaction stubs: the node does nothing on click, fade, enable or cheat.
    /// </summary>
    public override int ClickPiece() { return -1; }
    public override void FadePiece(bool fade) { }
    public override void EnablePiece(bool enable) { }
    public override void CheatComplete() { }
    public override void PulseHit(byte pulse = 0)
    {
        if (!isActiveAndEnabled)
        {
            return;
        }
        // Screen bounds in tiles start at targetScreen times (width - 1), so neighbouring screens
        // share one edge tile. For example, width 16 and targetScreenX 2 give min 30 and max 46,
        // and the strict tests accept TileX 31 to 45.
        int minTargetX = ((GlobalVariables.targetScreenX * GlobalVariables.screenWidthInTiles) - GlobalVariables.targetScreenX);
        int minTargetY = ((GlobalVariables.targetScreenY * GlobalVariables.screenHeightInTiles) - GlobalVariables.targetScreenY);
        int maxTargetX = minTargetX + GlobalVariables.screenWidthInTiles;
        int maxTargetY = minTargetY + GlobalVariables.screenHeightInTiles;
        if ((TileX > minTargetX) && (TileX < maxTargetX) && (TileY > minTargetY) && (TileY < maxTargetY)
            && (!GlobalVariables.PauseMenuOpen) && (!GlobalVariables.GC.isScreenChanging()))
        {
            // Each accepted hit advances one step and restarts the reset timer. Hits 1 to 3 grow
            // the inner, middle and outer rings with their own sound, and hit 4 starts
            // ShootGlitches. At 4 no branch matches, so later hits do nothing.
            if (numRingsActive == 0)
            {
                LocalAudioSource.PlayOneShot(RingNoises[0]);
                isFiring = true;
                StartInnerRing();
                numRingsActive++;
                timeToReset = 0.0f;
            }
            else if (numRingsActive == 1)
            {
                LocalAudioSource.PlayOneShot(RingNoises[1]);
                isFiring = true;
                StartMidRing();
                numRingsActive++;
                timeToReset = 0.0f;
            }
            else if (numRingsActive == 2)
            {
                LocalAudioSource.PlayOneShot(RingNoises[2]);
                isFiring = true;
                StartOuterRing();
                numRingsActive++;
                timeToReset = 0.0f;
            }
            else if (numRingsActive == 3)
            {
                isFiring = true;
                StartCoroutine(ShootGlitches());
                numRingsActive++;
                timeToReset = 0.0f;
            }
        }
    }

    void OnDestroy()
    {
        // Undoes the subscription made in SetupPiece.
        GlobalVariables.RemoveFromVolumeEvent(new GlobalVariables.VolumeEvent(ChangeVolume));
    }

    IEnumerator ShootGlitches()
    {
        // Fast forward is switched off and blocked for the whole sequence; at the end it is
        // released only for nodes below 7.
        GlobalVariables.GC.DeactivateFastForward();
        GlobalVariables.BlockFastForward = true;
        float timeTaken = 0.0f;
        // The sequence has three phases. timeTaken advances only during spin-up (until percent
        // reaches 0.5, about 5 of the 10 s) and during wind-down. The shooting phase in between
        // does not advance it, so its length depends on the number of shots.
        float totalTime = 10.0f;
        float multiplier = 0.0f;
        float percent = 0.0f;
        float ringSwapTime = 1.0f;
        float ringSwapTotal = 1.0f;
        // Starts above shotDelay so the first shot leaves on the first shooting frame; later shots
        // are at least 0.2 s apart.
        float shotTime = 2.0f;
        float shotDelay = 0.2f;
        float afterShotDelay = 2.0f;
        float shake = 1.0f;
        int shotsFired = 0;
        // Captured once, so glitches added to the list after the sequence starts are not targeted.
        int maxShots = localGlitches.Count;
        int bossShotsFired = 0;
        ac.PlayPowerNodeSpin();
        GlobalVariables.GC.HideWayMarker(nodeNumber);
        while (timeTaken < totalTime)
        {
            // Holding the reset timer at zero every frame keeps Update from powering the node down
            // mid-sequence.
            timeToReset = 0.0f;
            if (percent < 0.5f)
            {
                timeTaken += Time.deltaTime;
                ringSwapTime -= Time.deltaTime;
                percent = (timeTaken / totalTime);
                multiplier = Easing.easeInCubic(percent);
                // Shake amplitude is a random offset of up to 1 unit per axis, scaled by the eased
                // percent.
                GlobalVariables.CameraModifier = new Vector3(UnityEngine.Random.Range(-shake, shake) * multiplier, UnityEngine.Random.Range(-shake, shake) * multiplier, 0.0f);
                // Ring speed climbs from 120 toward 120 + 7680 deg/s as the eased percent grows.
                currentRingSpeed = baseRingSpeed + (Easing.easeInCubic(percent) * (baseRingSpeed * 64.0f));
                // Each swap shifts the three coloured materials one place along Rings. The
                // interval shrinks by 0.8 each time (1, 0.8, 0.64 s and so on), so swaps speed up.
                if (ringSwapTime <= 0.0f)
                {
                    colourOffset += 1;
                    Rings[colourOffset % Rings.Length].material = GlobalVariables.GetColourMaterial(false, true, false, false, false);
                    Rings[(1 + colourOffset) % Rings.Length].material = GlobalVariables.GetColourMaterial(false, false, true, false, false);
                    Rings[(2 + colourOffset) % Rings.Length].material = GlobalVariables.GetColourMaterial(false, false, false, true, false);
                    ringSwapTotal *= 0.8f;
                    ringSwapTime = ringSwapTotal;
                }
            }
            else
            {
                // FIRE THOSE GLITCHES!!!
                if (shotsFired < maxShots)
                {
                    shotTime += Time.deltaTime;
                    // Every ring shows the glyph material while shots are being fired.
                    Rings[0].material = GlobalVariables.glyphMaterial;
                    Rings[1].material = GlobalVariables.glyphMaterial;
                    Rings[2].material = GlobalVariables.glyphMaterial;
                    GlobalVariables.CameraModifier = new Vector3(UnityEngine.Random.Range(-shake, shake) * multiplier, UnityEngine.Random.Range(-shake, shake) * multiplier, 0.0f);
                    if (shotTime > shotDelay)
                    {
                        // While a boss target exists, shots go to it and shotsFired does not
                        // advance. After 25 boss shots BossTarget is cleared and the glitch list
                        // is worked through.
                        if (BossTarget == null)
                        {
                            // shotsFired and the 0.2 s spacing advance even when the glitch is
                            // skipped, so inactive or off-screen glitches still use up their turn.
                            GlitchController gc = localGlitches[shotsFired++];
                            if (gc.isActiveAndEnabled && gc.isOnScreen())
                            {
                                // Spawned as a child of the node, so the shot starts at the node's
                                // position.
                                GameObject ShotGameObject = Instantiate(PowerShot, transform);
                                PowerShotController psc = ShotGameObject.GetComponent<PowerShotController>();
                                psc.FireAt(gc, ac, Vector3.zero);
                                ac.PlayPowerNodeFire();
                            }
                            shotTime = 0.0f;
                        }
                        else
                        {
                            // Aim is scattered by up to one unit around the target, at z -1.
                            Vector2 offset = UnityEngine.Random.insideUnitCircle;
                            Vector3 target = new Vector3(BossTarget.transform.position.x + offset.x, BossTarget.transform.position.y + offset.y, -1.0f);
                            GameObject ShotGameObject = Instantiate(PowerShot, transform);
                            PowerShotController psc = ShotGameObject.GetComponent<PowerShotController>();
                            // Given FireAt's argument handling, this shot ends in a tesseract hit
                            // rather than disabling a glitch.
                            psc.FireAt(null, ac, target, -1, true, true);
                            ac.PlayPowerNodeFire();
                            shotTime = 0.0f;
                            if (++bossShotsFired == 25)
                            {
                                BossTarget = null;
                            }
                        }
                    }
                }
                else if (shotsFired == maxShots)
                {
                    // Shake before colour change
                    GlobalVariables.CameraModifier = new Vector3(UnityEngine.Random.Range(-shake, shake) * multiplier, UnityEngine.Random.Range(-shake, shake) * multiplier, 0.0f);
                    // Counts a 2 s pause after the last shot, which zeroed shotTime. Pushing
                    // shotsFired past maxShots then selects wind-down. With no glitches at all,
                    // shotTime is still 2 from the start, so the pause ends at once.
                    shotTime += Time.deltaTime;
                    if (shotTime >= afterShotDelay)
                    {
                        shotsFired++;
                    }
                }
                else
                {
                    timeTaken += Time.deltaTime;
                    ringSwapTime -= Time.deltaTime;
                    percent = (timeTaken / totalTime);
                    // Mirrors the spin-up: percent runs from 0.5 to 1, so easing on 1 - percent
                    // brings shake and extra speed back down.
                    multiplier = Easing.easeInCubic(1.0f - percent);
                    GlobalVariables.CameraModifier = new Vector3(UnityEngine.Random.Range(-shake, shake) * multiplier, UnityEngine.Random.Range(-shake, shake) * multiplier, 0.0f);
                    currentRingSpeed = baseRingSpeed + (Easing.easeInCubic(1.0f - percent) * (baseRingSpeed * 64.0f));
                    if (ringSwapTime <= 0.0f)
                    {
                        colourOffset += 1;
                        Rings[colourOffset % Rings.Length].material = GlobalVariables.GetColourMaterial(false, true, false, false, false);
                        Rings[(1 + colourOffset) % Rings.Length].material = GlobalVariables.GetColourMaterial(false, false, true, false, false);
                        Rings[(2 + colourOffset) % Rings.Length].material = GlobalVariables.GetColourMaterial(false, false, false, true, false);
                        // The swap interval now grows by 1.19 each time, so colour swaps slow
                        // down.
                        ringSwapTotal *= 1.19f;
                        ringSwapTime = ringSwapTotal;
                    }
                }
            }
            yield return null;
        }
        // Restores the starting material order, though colourOffset keeps its value.
        Rings[0].material = GlobalVariables.GetColourMaterial(false, true, false, false, false);
        Rings[1].material = GlobalVariables.GetColourMaterial(false, false, true, false, false);
        Rings[2].material = GlobalVariables.GetColourMaterial(false, false, false, true, false);
        GlobalVariables.CameraModifier = Vector3.zero;
        currentRingSpeed = baseRingSpeed;

        // Signal node turned on
        GlobalVariables.powerNodesActive[nodeNumber] = true;
        PlatformAPIController.ActivateNodeAchievement(nodeNumber);
        UnityAnalytics.SendNodeActivated(nodeNumber, GlobalVariables.BarsTaken);
        // Draws the same black diamond that TurnOnIfNecessary draws for nodes that are already
        // active, and here also applies the changes.
        LevelStateHolder lsh = GlobalVariables.GetCurrentLevelStateNoScreenCheck();
        if (lsh != null)
        {
            lsh.drawColouredDiamondAt(TileX, TileY, Color.black, 2);
            lsh.applyDrawChanges();
        }
        GlobalVariables.UpdateWhiteBatteryColour();
        // numRingsActive stays at 4, so the node ignores further hits and the reset timer stays
        // idle.
        isFiring = false;
        // For node 7 and above, the cursor and fast forward stay blocked and cursorOverrideOff is
        // set instead.
        if (nodeNumber < 7)
        {
            GlobalVariables.BlockCursor = false;
            GlobalVariables.BlockFastForward = false;
        }
        else
        {
            GlobalVariables.cursorOverrideOff = true;
        }
        
        //Activate hints if last node (for red)
        if (nodeNumber == 5)
        {
            Debug.Log("Updating hints! Reason: Final red branch node activated!");
            HintSystem.UpdateHintsFinalRedRoom();
        }
        
        // Advance the current game phase
        if (nodeNumber == 6)
        {
            GlobalVariables.CurrentGamePhase = 11;
        }
        else if (nodeNumber == 7)
        {
            GlobalVariables.CurrentGamePhase = 12;
        }

        // Only do cut scenes if any node BUT eight is activated
        if (nodeNumber < 7)
        {
            GlobalVariables.GC.ExternalPauseCall(true, true, nodeNumber);
        }
    }
    public override void DeactivatePiece() { }
    public override void ActivatePiece() { }

    int GetNodeNumber()
    {
        // Linear search that returns the first location whose x and y both match the tile, or -1
        // if none does.
        for (int i = 0; i < GlobalVariables.powerNodeLocations.Length; i++)
        {
            if (TileX == GlobalVariables.powerNodeLocations[i].x && TileY == GlobalVariables.powerNodeLocations[i].y)
            {
                return i;
            }
        }
        return -1;
    }

    public override void InvalidAdjacent()
    {
        
    }
}
