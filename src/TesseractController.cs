using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TesseractController : MonoBehaviour
{
    // Object references
    public GameObject Cube1, Cube2;
    public GameObject FakeCursor;
    public GameObject PowerShot;

    // Audio controls
    public AudioClip DropPiecesNoise;
    public AudioClip ScreamNoise;
    public AudioClip DeathNoise;
    public AudioClip RunAwayNoise;
    private AudioController ac;
    private AudioSource OneShotSource;
    private AudioSource AlarmSource;
    private AudioSource BackgroundNoiseSource;
    private float PreviousEnviroSounds;

    private float startSize = 2.5f;
    private float endSize = 3f;
    public Material glyphMaterial;
    public Material GlitchMaterial;
    public Material voidMaterial;
    private float PreviousGlitchSeverity;

    // Spawn location, number of times hit, camera rotation
    private int TileX;
    private int TileY;
    private int numBossHits;
    private GameObject[] TrackTargets;

    // Assign in editor
    public MeshRenderer[] PiecesToGlitch;
    private Material glitchMaterial;
    private List<GlitchController> localGlitches = new List<GlitchController>();

    // Final boss sequence
    private bool blockFinalBossSequence = false;

    // Final death animation
    private float shrinkSize;
    private bool finalKillHitSent = false;
    private bool firstKillHit = true;

    // Start is called before the first frame update
    void Start()
    {
        // Start at the end size
        Cube1.transform.localScale = Vector3.one * endSize;
        Cube2.transform.localScale = Vector3.one * endSize;
        // The 45° offset on the second cube keeps the two shapes from overlapping exactly.
        Cube2.transform.Rotate(45f, 45f, 45f);

        glitchMaterial = Cube1.GetComponent<MeshRenderer>().material;
        ac = GameObject.Find("AudioController").GetComponent<AudioController>();
        OneShotSource = GetComponents<AudioSource>()[0];
        AlarmSource = GetComponents<AudioSource>()[1];
        BackgroundNoiseSource = GetComponents<AudioSource>()[2];

        GlobalVariables.AddToVolumeEvent(new GlobalVariables.VolumeEvent(ChangeVolume));

        // Set the current volume
        ChangeVolume(GlobalVariables.SoundLevel * GlobalVariables.VolumeMultiplier);
    }

    // Update is called once per frame
    void Update()
    {
        // The two cubes spin at mirrored, different rates per axis.
        Cube1.transform.Rotate(Time.deltaTime * 19f, -Time.deltaTime * 23f, Time.deltaTime * 29f);
        Cube2.transform.Rotate(-Time.deltaTime * 29f, Time.deltaTime * 23f, -Time.deltaTime * 19f);
    }

    public void ChangeVolume(float volume)
    {
        // The order these clips are changed in GetComponents is not reliable, so this fixes it
        if (OneShotSource == null)
        {
            OneShotSource = GetComponents<AudioSource>()[0];
            AlarmSource = GetComponents<AudioSource>()[1];
            BackgroundNoiseSource = GetComponents<AudioSource>()[2];
        }

        OneShotSource.volume = volume;
        AlarmSource.volume = volume;
        BackgroundNoiseSource.volume = volume;
    }

    private void OnDestroy()
    {
        // Removal works with a new delegate instance because C# delegate equality compares target
        // and method.
        GlobalVariables.RemoveFromVolumeEvent(new GlobalVariables.VolumeEvent(ChangeVolume));
    }

    #region Positional calls
    // When played at the start of the game (in an invulnerable state for a bit.
    public void PositionTesseract(int tileX, int tileY)
    {
        // World y is the negated tile y, and z is kept from the current position.
        gameObject.transform.position = new Vector3(tileX, -tileY, gameObject.transform.position.z);
        gameObject.SetActive(true);

        // These two spot offsets must match the ones applied in TriggerAppearance for the same
        // tiles.
        if(tileX == 119 && tileY == 146)
        {
            gameObject.transform.position = new Vector3(tileX, -tileY - 1, gameObject.transform.position.z);
        }
        else if(tileX == 117 && tileY == 6)
        {
            gameObject.transform.position = new Vector3(tileX + 2, -tileY - 3.5f, gameObject.transform.position.z);
        }

        ChangeVolume(GlobalVariables.SoundLevel * GlobalVariables.VolumeMultiplier);
    }

    public void TriggerAppearence(int tileX, int tileY)
    {
        // Position the tesseract, and store the appearance point. Ensure camera moves are not fast forward'ed
        gameObject.transform.position = new Vector3(tileX, -tileY, gameObject.transform.position.z);
        gameObject.SetActive(true);
        TileX = tileX;
        TileY = tileY;
        // Called before any scene starts, so the camera moves play at normal speed.
        GlobalVariables.GC.DeactivateFastForward(false);

        // Mute any wind and hose noises
        PreviousEnviroSounds = GlobalVariables.FactoryNoiseFrequency;
        // -1 mutes the environment noise. Each appearance coroutine restores PreviousEnviroSounds
        // at its end.
        GlobalVariables.FactoryNoiseFrequency = -1f;
        ChangeVolume(GlobalVariables.SoundLevel * GlobalVariables.VolumeMultiplier);

        // Determine which tesseract appearance routine to use
        if (tileX == 92 && tileY == 234)
        {
            UnityAnalytics.SendStartCutscene("First Appearance");
            TriggerFirstAppearance();
        }
        else if (tileX == 94 && tileY == 232)
        {
            UnityAnalytics.SendStartCutscene("Prologue Appearance");
            TriggerPrologueAppearance();
        }
        else if (tileX == 176 && tileY == 245)
        {
            UnityAnalytics.SendStartCutscene("Merge Appearance");
            TriggerMergeAppearance();
        }
        else if (tileX == 119 && tileY == 189)
        {
            UnityAnalytics.SendStartCutscene("Detour Appearance");
            TriggerDetourAppearance();
        }
        else if (tileX == 119 && tileY == 146)
        {
            PlatformAPIController.ActivateBranchComplete("PURPLE");
            UnityAnalytics.SendBranchCompleted("Purple", GlobalVariables.BarsTaken);
            UnityAnalytics.SendStartCutscene("Hub Appearance");
            // This repositions after the generic placement above. The offset matches
            // PositionTesseract.
            gameObject.transform.position = new Vector3(tileX, -tileY - 1, gameObject.transform.position.z);
            TriggerHubAppearance();
        }
        else if (tileX == 21 && tileY == 133)
        {
            UnityAnalytics.SendStartCutscene("Button Appearance");
            TriggerButtonAppearance();
        }
        else if (tileX == 193 && tileY == 151)
        {
            UnityAnalytics.SendStartCutscene("Void Appearance");
            TriggerVoidAppearance();
        }
        else if (tileX == 119 && tileY == 104)
        {
            UnityAnalytics.SendStartCutscene("Gauntlet Appearance");
            TriggerGauntletAppearance();
        }
        else if (tileX == 117 && tileY == 6)
        {
            UnityAnalytics.SendStartCutscene("Helpless Appearance");
            // This offset matches PositionTesseract for this tile.
            gameObject.transform.position = new Vector3(tileX + 2, -tileY - 3.5f, gameObject.transform.position.z);
            TriggerHelplessAppearance();
        }
    }

    void FindMirrorsForBoss()
    {
        // Check the surrounding area for mirrors
        int mirrorsFound = 0;
        // The array is always length 2. If fewer mirrors are found, the rest stay null, and
        // TriggerFinalBossSequenceAppearance then skips the animation.
        TrackTargets = new GameObject[2];
        Debug.Log("BOSS MIRROR SEARCH STARTED");
        for (int x = 15; x <= 27; x++)
        {
            for (int y = 43; y <= 55; y++)
            {
                // GetTileAt and GetInteractableControllerAt take (y, x) here. The scan covers x 15
                // to 27 and y 43 to 55 inclusive.
                if (GlobalVariables.GetTileAt(y, x) == 103 || GlobalVariables.GetTileAt(y, x) == 104)
                {
                    TrackTargets[mirrorsFound++] = GlobalVariables.GetInteractableControllerAt(y, x).gameObject;
                    Debug.Log("Mirror found: " + y + " | " + x + " - " + GlobalVariables.GetTileAt(y, x));
                }
                if (mirrorsFound == 2)
                    break;
            }
        }
        Debug.Log("BOSS MIRRORS FOUND: " + mirrorsFound);
    }

    public void TriggerBossAppearance(int tileX, int tileY)
    {
        // Disable typical appearances
        StopAllCoroutines();

        // Check for mirrors in the local vicinity.
        FindMirrorsForBoss();

        // Position the tesseract, and store the appearance point
        gameObject.transform.position = new Vector3(tileX, -tileY, gameObject.transform.position.z);
        gameObject.SetActive(true);
        TileX = tileX;
        TileY = tileY;

        // Mute any wind
        PreviousEnviroSounds = GlobalVariables.FactoryNoiseFrequency;
        GlobalVariables.FactoryNoiseFrequency = -1f;

        // Make all locked doors disappear
        GlobalVariables.TriggerTesseractLive(new GlobalVariables.Location(TileX, TileY));

        // Determine which tesseract appearance routine to use. Restrict the final one from being used multiple times
        if (!blockFinalBossSequence && GlobalVariables.CurrentBossPhase == 3)
        {
            UnityAnalytics.SendStartCutscene("Final Boss Appearance");
            // Length is always 2 here, whether or not both mirrors were found.
            Debug.Log("Final boss sequence triggered. Num mirrors at this stage: " + TrackTargets.Length);
            TriggerFinalBossSequenceAppearance();
            blockFinalBossSequence = true;
        }
    }
    #endregion
    #region Boss hits
    public void TesseractBossHit()
    {
        // The first two hits only vibrate in place. The third runs the phase-change sequence,
        // which resets numBossHits to 0.
        if (numBossHits < 2)
            StartCoroutine(BasicBossHit(1f));
        else
        {
            StartCoroutine(MoveBossHit(4f));

        }
    }

    public void TesseractKillHit()
    {
        if(firstKillHit)
        {
            OneShotSource.PlayOneShot(DeathNoise);
            OneShotSource.PlayOneShot(DeathNoise);
            firstKillHit = false;
            // The shrink step is fixed once, at 1/25 of the scale at the first kill hit. About 25
            // kill hits bring the scale under 0.01.
            shrinkSize = transform.localScale.x / 25f;

            // Switch to having the player decide to end
            FakeCursor.transform.parent = null;
            FakeCursor.transform.eulerAngles = new Vector3(0, 0, 17);
            FakeCursor.transform.localScale = Vector3.one * 0.4f;
            FakeCursor.SetActive(true);
        }

        transform.localScale -= Vector3.one * shrinkSize;
        // Main volume follows the scale, so the music fades as the tesseract shrinks.
        ac.SetMainVolume(transform.localScale.x);

        // Advance to game outro once the Tesseract is small enough
        if(!finalKillHitSent && transform.localScale.x < 0.01)
        {
            GlobalVariables.CurrentBossPhase++;
            GlobalVariables.GC.TriggerGameOutro();
            BackgroundNoiseSource.volume = 0f;
            finalKillHitSent = true;

            // Start the cursor change routine
            StartCoroutine(TriggerCursorChange());
        }
    }

    private IEnumerator TriggerCursorChange()
    {
        ac.CrossFadeMusicVolumes(0f);
        yield return new WaitForSeconds(16f);
        int colourPhase = 0;
        int numColourPhases = 7;
        float time = 0f;
        float percent = 0f;
        float totalTime = 0.5f;

        // Quickly rotate and grow the cursor, changing the player colour
        while (colourPhase < numColourPhases)
        {
            // Move the cursor a bit
            while (time < totalTime)
            {
                time += Time.deltaTime;
                yield return null;
            }

            colourPhase++;
            time = 0f;
            ac.PlayFinalCursorGrowNoise();

            // Phases 1 to 7 turn the cursor 49° further each step and grow it from 0.5 to 1.1.
            FakeCursor.transform.eulerAngles = new Vector3(0, 0, 17 + 49 * colourPhase);
            FakeCursor.transform.localScale = Vector3.one * (0.4f + colourPhase * 0.1f);

            // Change the player's body
            foreach (MeshRenderer r in PiecesToGlitch)
                r.material = GlobalVariables.GetColourMaterial((GlobalVariables.COLOUR)colourPhase);
        }

        // Travel downwards
        yield return new WaitForSeconds(3f);
        time = 0f;
        totalTime = 2f;
        Vector3 startPos = FakeCursor.transform.position;
        // The deltas are taken from the cursor's current position, so the eased path always ends
        // at (28, -21) wherever the cursor started.
        float xChange = 28f - FakeCursor.transform.position.x;
        float yChange = -21f - FakeCursor.transform.position.y;
        while (time < totalTime)
        {
            time += Time.deltaTime;
            percent = time / totalTime;

            FakeCursor.transform.position = new Vector3(
                startPos.x + Easing.easeInOutCubic(percent) * xChange,
                startPos.y + Easing.easeInOutCubic(percent) * yChange, -4f);
            yield return null;
        }
        // Snap to the exact end point, because the last frame's percent can overshoot 1.
        FakeCursor.transform.position = new Vector3(28f, -21f, -4f);

        // Activate the final bar end button
        yield return new WaitForSeconds(1f);
        ac.PlayPickupPiece();
        // Tile (28, 21) is the world point (28, -21), since world y is the negated tile y.
        GlobalVariables.GetInteractableControllerAt(28, 21).ClickPiece();
        yield return new WaitForSeconds(0.1f);
        ac.PlayPutdownPiece();
    }

    // Wrapper for calling animations
    public void EnableFakeCursor(bool enable)
    {
        FakeCursor.SetActive(enable);
    }

    private IEnumerator BasicBossHit(float totalTime)
    {
        // The counter is raised before the first yield, so it is already updated when
        // StartCoroutine returns to TesseractBossHit.
        numBossHits++;

        // Move randomly around
        float time = 0f;
        float percent = 0f;
        Vector3 startPos = transform.position;

        while (percent < 1f)
        {
            // percent runs from -1 at t = 0 to 1 at t = T, so the (1 - percent) amplitude factor
            // falls from 2 to 0. The loop ends once it reaches 1. Example: on the first hit
            // numBossHits is 1, so the shake starts at ±0.25·2·2 = ±1.0.
            percent = (time / totalTime) * 2 - 1;

            // Vibrate around
            transform.position = new Vector3(
                startPos.x + Random.Range(-0.25f * (numBossHits + 1) * (1 - percent), 0.25f * (numBossHits + 1) * (1 - percent)),
                startPos.y, startPos.z);

            yield return null;
            time += Time.deltaTime;
        }
    }
    #endregion
    private IEnumerator MoveBossHit(float totalTime)
    {
        // Move along its path towards Earth (Orange).
        yield return null;
        GlobalVariables.GC.DeactivateFastForward(false);
        GlobalVariables.BlockCursor = true;
        float time = 0f;
        Vector3 startPos = transform.position;
        bool triggerShooting = true;

        // Hit sound effect
        OneShotSource.PlayOneShot(ScreamNoise);

        // Changes to UI based on different boss hits
        GlobalVariables.CurrentBossPhase++;

        yield return new WaitForSeconds(0.4f);

        GlobalVariables.ChangeZoneColour(GlobalVariables.currentScreenX, GlobalVariables.currentScreenY);
        ac.InstantlySwitchMusic(GlobalVariables.Zone.GREEN);
        float AbberationMax;

        // Chromatic Aberration effect will be reversed based on settings
        if (GlobalVariables.AberrationBase == 0.15f)
            AbberationMax = 1f;
        else if (GlobalVariables.AberrationBase == 0.075f)
            AbberationMax = 0.5f;
        else
            AbberationMax = 0f;
            
        while (time < totalTime)
        {
            // BlockCursor is re-set every frame, so a clear from elsewhere during the sequence
            // does not take effect.
            GlobalVariables.BlockCursor = true;
            time += Time.deltaTime;
            float timeAsPercent = time / totalTime;

            // Music gets louder
            ac.SetMainVolume(0.1f + 0.9f * Easing.easeInCubic(timeAsPercent));

            // Zoom out
            Camera.main.orthographicSize = GlobalVariables.BaseOrthographicSize - 2f * Easing.easeOutCubic(1 - timeAsPercent);

            // Vibration which reduces over time
            transform.position = new Vector3(
                startPos.x + Random.Range(-2f * (1f - timeAsPercent), 2f * (1f - timeAsPercent)),
                startPos.y, startPos.z);

            // Increase chromatic aberration slightly
            GlobalVariables.AberrationSetting.intensity.value = GlobalVariables.AberrationBase + (AbberationMax - GlobalVariables.AberrationBase) * Easing.easeOutCubic(AbberationMax - timeAsPercent);

            // Destroy all the items near the Tesseract in the current phase
            if(triggerShooting && timeAsPercent > 0.15f)
            {
                DestroyItems(totalTime - 1f);
                triggerShooting = false;
            }

            yield return null;
        }

        // Reset
        Camera.main.orthographicSize = GlobalVariables.BaseOrthographicSize;
        GlobalVariables.AberrationSetting.intensity.value = GlobalVariables.AberrationBase;
        ac.SetMainVolume(1f);

        // Move to a new location for the next appearance and reset
        PlatformAPIController.UpdateZone(GlobalVariables.Zone.GREEN);
        numBossHits = 0;
        // Waits out those 3 s of shots before fleeing.
        yield return new WaitForSeconds(totalTime - 1f);

        // The phase, already incremented, picks the flee direction. Phases outside 1 to 4 leave
        // the tesseract in place.
        if (GlobalVariables.CurrentBossPhase == 1)
        {
            ThrobUpwards(0f, -24f);
        }
        else if (GlobalVariables.CurrentBossPhase == 2)
        {
            ThrobUpwards(-24f, 0f);
        }
        else if (GlobalVariables.CurrentBossPhase == 3)
        {
            ThrobUpwards(24f, -24f);
        }
        else if (GlobalVariables.CurrentBossPhase == 4)
        {
            ThrobUpwards(-24f, 0f);
        }

        GlobalVariables.BlockCursor = false;
    }

    private void DestroyItems(float maxTime)
    {
        // Array of destroyed items depending on the phase
        GameObject[] targetObjects = new GameObject[0];

        if(GlobalVariables.CurrentBossPhase == 1)
        {
            targetObjects = new GameObject[5];
            targetObjects[0] = GlobalVariables.GetInteractableControllerAt(71, 14).gameObject;
            targetObjects[1] = GlobalVariables.GetInteractableControllerAt(72, 14).gameObject;
            targetObjects[2] = GlobalVariables.GetInteractableControllerAt(73, 14).gameObject;
            targetObjects[3] = GlobalVariables.GetInteractableControllerAt(74, 14).gameObject;
            targetObjects[4] = GlobalVariables.GetInteractableControllerAt(75, 14).gameObject;
        }
        else if (GlobalVariables.CurrentBossPhase == 2)
        {
            targetObjects = new GameObject[5];
            targetObjects[0] = GlobalVariables.GetInteractableControllerAt(56, 29).gameObject;
            targetObjects[1] = GlobalVariables.GetInteractableControllerAt(56, 30).gameObject;
            targetObjects[2] = GlobalVariables.GetInteractableControllerAt(56, 31).gameObject;
            targetObjects[3] = GlobalVariables.GetInteractableControllerAt(56, 32).gameObject;
            targetObjects[4] = GlobalVariables.GetInteractableControllerAt(56, 33).gameObject;
        }
        else if (GlobalVariables.CurrentBossPhase == 3)
        {
            targetObjects = new GameObject[9];
            targetObjects[0] = GlobalVariables.GetInteractableControllerAt(80, 42).gameObject;
            targetObjects[1] = GlobalVariables.GetInteractableControllerAt(81, 42).gameObject;
            targetObjects[2] = GlobalVariables.GetInteractableControllerAt(82, 42).gameObject;
            targetObjects[3] = GlobalVariables.GetInteractableControllerAt(83, 42).gameObject;
            targetObjects[4] = GlobalVariables.GetInteractableControllerAt(84, 42).gameObject;
            targetObjects[5] = GlobalVariables.GetInteractableControllerAt(84, 41).gameObject;
            targetObjects[6] = GlobalVariables.GetInteractableControllerAt(84, 40).gameObject;
            targetObjects[7] = GlobalVariables.GetInteractableControllerAt(84, 39).gameObject;
            targetObjects[8] = GlobalVariables.GetInteractableControllerAt(84, 38).gameObject;
        }
        else if (GlobalVariables.CurrentBossPhase == 4)
        {
            // Follow a route that stops all the fountains on the way to the factory.
            targetObjects = new GameObject[6];
            targetObjects[0] = GlobalVariables.GetInteractableControllerAt(43, 19).gameObject;
            targetObjects[1] = GlobalVariables.GetInteractableControllerAt(43, 20).gameObject;
            targetObjects[2] = GlobalVariables.GetInteractableControllerAt(43, 21).gameObject;
            targetObjects[3] = GlobalVariables.GetInteractableControllerAt(43, 22).gameObject;
            targetObjects[4] = GlobalVariables.GetInteractableControllerAt(43, 23).gameObject;
            targetObjects[5] = GlobalVariables.GetInteractableControllerAt(49, 21).gameObject;
        }

        StartCoroutine(ShootItems(targetObjects, maxTime));
    }

    private IEnumerator ShootItems(GameObject[] targetObjects, float totalTime)
    {
        float time = 0f;
        int currentTarget = 0;
        // The shots are spread evenly, with the first at T/(n+1) and the last at T·n/(n+1).
        // Example: phase 1 has 5 targets over 3 s, so shots fire at 0.5, 1.0, 1.5, 2.0 and 2.5 s.
        float targetTime = totalTime / (targetObjects.Length + 1);

        while(time < totalTime)
        {
            GlobalVariables.BlockCursor = true;
            time += Time.deltaTime;

            // Create and fire power shots
            if(time > targetTime && currentTarget < targetObjects.Length)
            {
                GameObject ps = Instantiate(PowerShot, transform);
                PowerShotController psc = ps.GetComponent<PowerShotController>();
                psc.ChangeMaterialTo(voidMaterial);
                psc.FireSpecialAt(targetObjects[currentTarget], ac, targetObjects[currentTarget].GetComponent<InteractableController>(), PowerShotController.HitType.DESTROY);

                // Slightly reduce size as shots are fired
                transform.localScale = transform.localScale * 0.99f;

                ac.PlayGlitchFireNoise();
                currentTarget++;

                // Change the next target
                targetTime = totalTime / (targetObjects.Length + 1) * (currentTarget + 1);
            }

            yield return null;
        }
    }
    #region Boss Phase Change Animations
    public void ThrobUpwards(float xOffset, float yOffset, bool resetToZero = true)
    {
        // Tesseract runs away
        OneShotSource.PlayOneShot(RunAwayNoise);

        // Play a movement keyframe animation
        StartCoroutine(MoveTesseract(2f, xOffset, yOffset, resetToZero));
    }

    private IEnumerator MoveTesseract(float totalTime, float xOffset, float yOffset, bool resetToZero)
    {
        float timeTaken = 0;

        Vector3 startPosition = transform.position;
        // The offsets are added to the current position, so y is upward in world space.
        Vector3 targetPosition = startPosition + Vector3.up * yOffset + Vector3.right * xOffset;
        while (timeTaken < totalTime)
        {
            timeTaken += Time.deltaTime;
            float percent = timeTaken / totalTime;

            // Keyframe animation
            float modifiedPercentage = Easing.easeInOutCubic(percent);
            transform.position = new Vector3(
                startPosition.x + (targetPosition.x - startPosition.x) * modifiedPercentage, 
                startPosition.y + (targetPosition.y - startPosition.y) * modifiedPercentage, -5f);
            yield return null;
        }

        // Move back towards the centre
        if (resetToZero)
            transform.position = Vector3.zero;
    }
    #endregion
    #region Power Bar Phase Changes
    private void SearchForLocalGlitches(int tileX, int tileY)
    {
        // Check that there are glitches in range
        for(int y = tileY - 12; y < tileY + 12; y++)
        {
            for(int x = tileX - 12; x < tileX + 12; x++)
            {
                InteractableController ic = GlobalVariables.GetInteractableControllerAt(x, y);
                if (ic != null && ic.PieceType == InteractableController.PieceTypes.GLITCH)
                    localGlitches.Add((GlitchController)ic);
            }
        }
    }

    public void EnableAllGlitches(int tileX, int tileY, PowerNodeController powerNode)
    {
        // Collect the glitches near the tesseract
        SearchForLocalGlitches(tileX, tileY);

        // Pay off a bar
        StartCoroutine(DrainPowerNode(powerNode, 1.8f));

        // Glitches activate one by one
        StartCoroutine(EnableAllGlitches(4f));
    }

    private IEnumerator DrainPowerNode(PowerNodeController powerNode, float delay)
    {
        // Grab the position for later
        Vector3 startLoc = powerNode.gameObject.transform.position;
        ac.PlayTesseractDrain();

        yield return new WaitForSeconds(delay);

        // Grab time stamps relevant to the drain effect
        int colourPos = 2;
        int totalShots = 16;
        // The cooldown between drain shots is 0.248 s, with 16 shots per colour phase and three
        // phases (colourPos 2, 1, 0). That makes 48 shots, about 11.9 s, after the initial delay.
        float timeLeft = 0.248f;
        float shake = 0.3f;
        int shotsLeft = totalShots;

        while (colourPos > -1)
        {
            timeLeft -= Time.deltaTime;


            // Screen shake grows in the tesseract's first colour phase, stays at a set power during the second phase, and tapers off as it ends
            if (colourPos == 2)
            {
                // In the first phase the shake factor ramps from 0 to 15/16 as shots are used up.
                // In the last phase it falls from 1 to 1/16, so the camera settles before
                // CameraModifier is zeroed.
                float percent = 1 - (float)shotsLeft / (float)totalShots;
                GlobalVariables.CameraModifier = new Vector3(Random.Range(-shake, shake) * Easing.easeInCubic(percent), Random.Range(-shake, shake) * Easing.easeInCubic(percent), 0);
            }
            else if(colourPos == 1)
                GlobalVariables.CameraModifier = new Vector3(Random.Range(-shake, shake), Random.Range(-shake, shake), 0);
            else
            {
                float percent = (float)shotsLeft / (float)totalShots;
                GlobalVariables.CameraModifier = new Vector3(Random.Range(-shake, shake) * Easing.easeOutCubic(percent), Random.Range(-shake, shake) * Easing.easeOutCubic(percent), 0);
            }           

            // Add a shot on cooldown
            if (timeLeft <= 0f)
            {
                // Create and fire a shot from the power node
                PowerShotController psc = Instantiate(PowerShot).GetComponent<PowerShotController>();
                psc.transform.position = startLoc;
                // colourPos + 1 passes 3, 2, then 1 as the phases advance.
                psc.FireAt(null, ac, transform.position, colourPos + 1, false, false);

                // Increase tesseract size over the second half of each colour phase
                shotsLeft--;
                timeLeft = 0.248f;

                // Only the last 8 shots of each phase (shotsLeft 8 down to 1) grow the tesseract.
                // That adds 0.015 × 8 = 0.12 per phase, and 0.36 over the whole drain.
                if (shotsLeft < 9)
                    transform.localScale += Vector3.one * 0.015f;

                // Advance to next tesseract colour phase
                if(shotsLeft == 0)
                {
                    // Power node ring stops
                    if (colourPos == 2)
                        powerNode.StopOuterRing();
                    else if (colourPos == 1)
                        powerNode.StopMidRing();
                    else if (colourPos == 0)
                        powerNode.StopInnerRing();

                    // When colourPos reaches -1 the loop ends. Each ring stops exactly once, outer
                    // to inner.
                    colourPos--;
                    shotsLeft = totalShots;
                }
            }

            yield return null;
        }

        // CameraModifier is only cleared here, so stopping this coroutine early would leave the
        // last shake offset in place.
        GlobalVariables.CameraModifier = Vector3.zero;
    }

    private IEnumerator EnableAllGlitches(float delay)
    {
        yield return new WaitForSeconds(delay);

        // Send a shot towards each glitch with a stagger of 0.15 seconds
        float shotTime = 2f;
        float shotDelay = 0.15f;
        float glitchDelay = 0.1f;

        int shotsFired = 0;
        int maxShots = localGlitches.Count;
        // numPulses starts at 1, so the first glitch change comes on pulse 3, not pulse 0.
        int numPulses = 1;
        int maxPulses = 3;
        bool fireGlitchThisTime = true;

        // With zero or one glitch in range this loop never runs, because shotsFired starts at 0
        // and must stay below Count - 1. The last index reached is Count - 1, through the
        // pre-increment in the glitch-pulse branch.
        while (shotsFired < maxShots -1)
        {
            shotTime += Time.deltaTime;

            // Every 3rd pulse, glitches take over
            if(numPulses % maxPulses == 0)
            {
                if(shotTime > glitchDelay)
                {
                    // Sent at the next glitch
                    GlitchController gc = localGlitches[++shotsFired];

                    // However, if that glitch has been disabled, we've also got the chance to skip without it being noticeable
                    if (gc.isActiveAndEnabled)
                    {
                        GameObject ps = Instantiate(PowerShot, transform);
                        PowerShotController psc = ps.GetComponent<PowerShotController>();
                        psc.ChangeMaterialTo(glitchMaterial);
                        psc.FireAt(gc, ac, Vector3.zero, 0, false, false);

                        // One noise plays for every 2 power shots
                        if (fireGlitchThisTime)
                            ac.PlayGlitchFireNoise();
                        fireGlitchThisTime = !fireGlitchThisTime;
                    }

                    numPulses++;
                    shotTime = 0f;
                }
            }
            else
            {
                if (shotTime > shotDelay)
                {
                    // Sent at the current glitch
                    GlitchController gc = localGlitches[shotsFired];
                    if (gc.isActiveAndEnabled)
                    {
                        GameObject ps = Instantiate(PowerShot, transform);
                        PowerShotController psc = ps.GetComponent<PowerShotController>();
                        psc.ChangeMaterialTo(glitchMaterial);
                        psc.FireAt(gc, ac, Vector3.zero, 0, false, false);

                        ac.PlayGlitchFireNoise();
                    }

                    numPulses++;
                    shotTime = 0f;
                }
            }

            yield return null;
        }
    }
    #endregion
    #region Patterns

    // Unique appearance for the first event early in the game
    private void TriggerFirstAppearance()
    {
        GameObject[] alteredObjects = new GameObject[6];

        // Order objects by distance from the centre (ignoring the top node which was already coded in)
        alteredObjects[0] = GlobalVariables.GetInteractableControllerAt(96, 233).gameObject;
        alteredObjects[1] = GlobalVariables.GetInteractableControllerAt(92, 235).gameObject;
        alteredObjects[2] = GlobalVariables.GetInteractableControllerAt(97, 233).gameObject;
        alteredObjects[3] = GlobalVariables.GetInteractableControllerAt(92, 236).gameObject;
        alteredObjects[4] = GlobalVariables.GetInteractableControllerAt(96, 234).gameObject;
        alteredObjects[5] = GlobalVariables.GetInteractableControllerAt(91, 235).gameObject;

        GlobalVariables.CurrentGamePhase = 2;
        StartCoroutine(TriggerBasicAppearance(alteredObjects, 5f, -24f, false, false));
    }

    // Unique appearance for the prologue level
    private void TriggerPrologueAppearance()
    {
        GameObject[] alteredObjects = new GameObject[9];

        // Order objects by distance from the centre (ignoring the top node which was already coded in)
        alteredObjects[0] = GlobalVariables.GetInteractableControllerAt(86, 226).gameObject;
        alteredObjects[1] = GlobalVariables.GetInteractableControllerAt(93, 235).gameObject;
        alteredObjects[2] = GlobalVariables.GetInteractableControllerAt(85, 225).gameObject;
        alteredObjects[3] = GlobalVariables.GetInteractableControllerAt(95, 236).gameObject;
        alteredObjects[4] = GlobalVariables.GetInteractableControllerAt(85, 226).gameObject;
        alteredObjects[5] = GlobalVariables.GetInteractableControllerAt(94, 236).gameObject;
        alteredObjects[6] = GlobalVariables.GetInteractableControllerAt(94, 224).gameObject;
        alteredObjects[7] = GlobalVariables.GetInteractableControllerAt(86, 225).gameObject;
        alteredObjects[8] = GlobalVariables.GetInteractableControllerAt(95, 225).gameObject;

        GlobalVariables.CurrentGamePhase = 2;
        StartCoroutine(TriggerBasicAppearance(alteredObjects, 5f, -24f, false, false));
    }

    // Special, unique appearance for the level where a player can go to Mars/Neptune, or stay on the same path
    private void TriggerMergeAppearance()
    {
        // Destroy only the living center objects
        GameObject[] alteredObjects = new GameObject[5];

        // Order objects by distance from the centre
        alteredObjects[0] = GlobalVariables.GetInteractableControllerAt(169, 239).gameObject;
        alteredObjects[1] = GlobalVariables.GetInteractableControllerAt(171, 242).gameObject;
        alteredObjects[2] = GlobalVariables.GetInteractableControllerAt(180, 250).gameObject;
        alteredObjects[3] = GlobalVariables.GetInteractableControllerAt(179, 241).gameObject;
        alteredObjects[4] = GlobalVariables.GetInteractableControllerAt(175, 249).gameObject;

        StartCoroutine(TriggerBasicAppearance(alteredObjects, -12f, 24f));

    }

    // Special, unique appearance for the detour level where the Phase 2 purple border can disappear
    private void TriggerDetourAppearance()
    {
        GameObject[] alteredObjects = new GameObject[11];

        // Order objects by distance from the centre
        alteredObjects[0] = GlobalVariables.GetInteractableControllerAt(124, 184).gameObject;
        alteredObjects[1] = GlobalVariables.GetInteractableControllerAt(114, 193).gameObject;
        alteredObjects[2] = GlobalVariables.GetInteractableControllerAt(123, 193).gameObject;
        alteredObjects[3] = GlobalVariables.GetInteractableControllerAt(113, 194).gameObject;
        alteredObjects[4] = GlobalVariables.GetInteractableControllerAt(124, 185).gameObject;
        alteredObjects[5] = GlobalVariables.GetInteractableControllerAt(125, 187).gameObject;
        alteredObjects[6] = GlobalVariables.GetInteractableControllerAt(113, 191).gameObject;
        alteredObjects[7] = GlobalVariables.GetInteractableControllerAt(114, 194).gameObject;
        alteredObjects[8] = GlobalVariables.GetInteractableControllerAt(122, 194).gameObject;
        alteredObjects[9] = GlobalVariables.GetInteractableControllerAt(116, 193).gameObject;
        alteredObjects[10] = GlobalVariables.GetInteractableControllerAt(125, 191).gameObject;

        StartCoroutine(TriggerBasicAppearance(alteredObjects, 0f, 24f));
    }

    // Special, unique appearance for the hub level where the row of magenta fountains can disappear
    private void TriggerHubAppearance()
    {
        GameObject[] alteredObjects = new GameObject[9];

        // Order objects by distance from the center
        alteredObjects[0] = GlobalVariables.GetInteractableControllerAt(113, 141).gameObject;
        alteredObjects[1] = GlobalVariables.GetInteractableControllerAt(125, 141).gameObject;
        alteredObjects[2] = GlobalVariables.GetInteractableControllerAt(125, 153).gameObject;
        alteredObjects[3] = GlobalVariables.GetInteractableControllerAt(113, 153).gameObject;
        alteredObjects[4] = GlobalVariables.GetInteractableControllerAt(112, 147).gameObject;
        alteredObjects[5] = GlobalVariables.GetInteractableControllerAt(119, 142).gameObject;
        alteredObjects[6] = GlobalVariables.GetInteractableControllerAt(123, 147).gameObject;
        alteredObjects[7] = GlobalVariables.GetInteractableControllerAt(119, 152).gameObject;
        alteredObjects[8] = GlobalVariables.GetInteractableControllerAt(115, 147).gameObject;

        StartCoroutine(TriggerHubAppearanceCR(alteredObjects, 0f, 24f));
    }

    // Special, unique appearance for the level with the final buttons
    private void TriggerButtonAppearance()
    {
        // Just shoot two fountains near the bottom screen so there's minimal disturbance
        GameObject[] alteredObjects = new GameObject[2];
        alteredObjects[0] = GlobalVariables.GetInteractableControllerAt(25, 130).gameObject;
        alteredObjects[1] = GlobalVariables.GetInteractableControllerAt(17, 128).gameObject;

        StartCoroutine(TriggerShootingAppearance(alteredObjects, PowerShotController.HitType.PULSE_HIT, 24f, -10f));
    }

    // Special, unique appearance for the level with the void spawner
    private void TriggerVoidAppearance()
    {
        // Just shoot the level 3 and 4 lasers, since that's the minimal objects to disturb here
        GameObject[] alteredObjects = new GameObject[2];
        alteredObjects[0] = GlobalVariables.GetInteractableControllerAt(189, 142).gameObject;
        alteredObjects[1] = GlobalVariables.GetInteractableControllerAt(189, 152).gameObject;

        StartCoroutine(TriggerShootingAppearance(alteredObjects, PowerShotController.HitType.CHANGE_TO_VOID, 24f, -10f));
    }

    // Special, unique appearance for the gauntlet branch
    private void TriggerGauntletAppearance()
    {
        // Take 7 fountains from the nodes of the small hexagons around the area.
        GameObject[] alteredObjects = new GameObject[7];
        alteredObjects[0] = GlobalVariables.GetInteractableControllerAt(124, 101).gameObject;
        alteredObjects[1] = GlobalVariables.GetInteractableControllerAt(114, 107).gameObject;
        alteredObjects[2] = GlobalVariables.GetInteractableControllerAt(122, 109).gameObject;
        alteredObjects[3] = GlobalVariables.GetInteractableControllerAt(126, 99).gameObject;
        alteredObjects[4] = GlobalVariables.GetInteractableControllerAt(116, 105).gameObject;
        alteredObjects[5] = GlobalVariables.GetInteractableControllerAt(122, 99).gameObject;
        alteredObjects[6] = GlobalVariables.GetInteractableControllerAt(115, 103).gameObject;

        StartCoroutine(TriggerBasicAppearance(alteredObjects, 0f, 24f, true, true));
    }

    // Special, unique appearance for the helpless Phase 2 achievement
    private void TriggerHelplessAppearance()
    {
        // Wide around the tesseract as it's off centre and appeared to move to the button
        GameObject[] alteredObjects = new GameObject[13];
        alteredObjects[0] = GlobalVariables.GetInteractableControllerAt(114, 2).gameObject;
        alteredObjects[1] = GlobalVariables.GetInteractableControllerAt(121, 4).gameObject;
        alteredObjects[2] = GlobalVariables.GetInteractableControllerAt(125, 12).gameObject;
        alteredObjects[3] = GlobalVariables.GetInteractableControllerAt(126, 1).gameObject;
        alteredObjects[4] = GlobalVariables.GetInteractableControllerAt(114, 13).gameObject;
        alteredObjects[5] = GlobalVariables.GetInteractableControllerAt(124, 14).gameObject;
        alteredObjects[6] = GlobalVariables.GetInteractableControllerAt(112, 7).gameObject;
        alteredObjects[7] = GlobalVariables.GetInteractableControllerAt(124, 2).gameObject;
        alteredObjects[8] = GlobalVariables.GetInteractableControllerAt(112, 2).gameObject;
        alteredObjects[9] = GlobalVariables.GetInteractableControllerAt(117, 4).gameObject;
        alteredObjects[10] = GlobalVariables.GetInteractableControllerAt(125, 12).gameObject;
        alteredObjects[11] = GlobalVariables.GetInteractableControllerAt(117, 14).gameObject;
        alteredObjects[12] = GlobalVariables.GetInteractableControllerAt(125, 7).gameObject;

        StartCoroutine(TriggerShootingAppearance(alteredObjects, PowerShotController.HitType.PULSE_HIT, -24f, 12f));
    }

    private void TriggerFinalBossSequenceAppearance()
    {
        // See if every tracked mirror still exists.
        foreach (GameObject g in TrackTargets)
        {
            // A missing mirror means the shooting sequence has nothing to target, so it is skipped
            // for good.
            if (g == null)
            {
                Debug.Log("Mirrors already destroyed. Skip boss animation and mark as done.");
                blockFinalBossSequence = true;
                return;
            }
        }
        // notBossFight is false, so the trigger tile stays and the tesseract neither flees nor
        // deactivates.
        StartCoroutine(TriggerShootingAppearance(TrackTargets, PowerShotController.HitType.DESTROY, -24f, 0f, true, false));
    }
    #endregion

    #region Old Coroutines
    private void RemoveTrigger()
    {
        // Remove the tesseract from the list, and delete the GameObject
        GlobalVariables.SetTileAt(TileX, TileY, 0);
        // The controller is destroyed before its entry is removed, because the lookup needs the
        // entry to still exist.
        Destroy(GlobalVariables.GetInteractableControllerAt(TileX, TileY).gameObject);
        GlobalVariables.RemoveInteractableControllerAt(TileX, TileY);
    }

    private IEnumerator TriggerBasicAppearance(GameObject[] stolenObjects, float xOffset = -12f, float yOffset = 24f, bool playScream = true, bool gauntletAppearence = false)
    {
        GlobalVariables.BlockCursor = true;
        GlobalVariables.TesseractEvent = true;
        bool soundPlayed = false;
        // The severity is stored in a field shared by every appearance coroutine and restored at
        // the end.
        PreviousGlitchSeverity = GlobalVariables.GlitchSeverity;

        GlobalVariables.GlitchSeverity = 0.05f;
        GlobalVariables.GlitchFrequency = 0.01f;

        Vector3 startPos = transform.position;
        // One frame passes before fast-forward is cancelled and the goo masks move.
        yield return null;
        GlobalVariables.GC.DeactivateFastForward(false);
        GlobalVariables.GC.MoveGooMasks(false);

        // There's an issue with GetComponents, as sometimes it doesn't go in the right order
        if (AlarmSource == null)
        {
            OneShotSource = GetComponents<AudioSource>()[0];
            AlarmSource = GetComponents<AudioSource>()[1];
        }

        // Basic alarm sound effect (repeated at the end). Tesseract shakes at a low scope and silently takes out locked doors and other breakables randomly across the nearby space
        AlarmSource.Play();
        float time = 0f;
        float totalTime = 3f;
        while (time < totalTime)
        {
            GlobalVariables.BlockCursor = true;
            time += Time.deltaTime;
            transform.position = new Vector3(
                startPos.x + Random.Range(-0.15f, 0.15f),
                startPos.y, startPos.z);

            // Stolen objects turn into shambling dead things. Return back to the tesseract colour
            for (int i = 0; i < stolenObjects.Length; i++)
            {
                // Stolen objects orbit at radius 4, at 2 rad/s, spaced evenly by 2π/n around the
                // start point.
                stolenObjects[i].transform.position = new Vector3(
                    startPos.x + Mathf.Sin(time * 2 + Mathf.PI * 2 / stolenObjects.Length * i) * 4,
                    startPos.y + Mathf.Cos(time * 2 + Mathf.PI * 2 / stolenObjects.Length * i) * 4,
                    stolenObjects[i].transform.position.z);
            }

            yield return null;
        }

        // Start the scream
        time = 0f;
        totalTime = 10f;

        // For unique gauntlet animation: Emit a power shot which will "reset" (break) the hint screen
        if(gauntletAppearence)
        {
            PowerShotController psc = Instantiate(PowerShot, transform).GetComponent<PowerShotController>();
            psc.gameObject.transform.position = psc.gameObject.transform.position + Vector3.back * 5;
            psc.ChangeMaterialTo(voidMaterial);
            psc.FireSpecialAt(GlobalVariables.HintIconControl.gameObject, ac, null, PowerShotController.HitType.BREAK_HINTS);
            ac.PlayGlitchFireNoise();
        }

        // Some appearance animations do not scream, and are therefore shortened
        if (!playScream)
            totalTime = 5f;

        // Chromatic Aberration effect will be reversed based on settings
        float AbberationMax;
        if (GlobalVariables.AberrationBase == 0.15f)
            AbberationMax = 1f;
        else if (GlobalVariables.AberrationBase == 0.075f)
            AbberationMax = 0.5f;
        else
            AbberationMax = 0f;

        while (time < totalTime)
        {
            GlobalVariables.BlockCursor = true;
            time += Time.deltaTime;

            // Alteres objects continue to spin through the air
            for (int i = 0; i < stolenObjects.Length; i++)
            {
                stolenObjects[i].transform.position = new Vector3(
                    startPos.x + Mathf.Sin(time * 2 + Mathf.PI * 2 / stolenObjects.Length * i) * 4,
                    startPos.y + Mathf.Cos(time * 2 + Mathf.PI * 2 / stolenObjects.Length * i) * 4,
                    stolenObjects[i].transform.position.z);
            }

            if (playScream && !soundPlayed && time > 4.5f)
            {
                OneShotSource.PlayOneShot(ScreamNoise);
                soundPlayed = true;
            }

            // With totalTime 10, percent runs from 0.01 at 5.05 s up to 1 at 10 s.
            if (playScream && time > 5.05f)
            {
                // Zoom-out c- com-mences... it commences a bit on
                float percent = (time / totalTime) * 2 - 1;

                // Screams, speed up, zooms out
                transform.position = new Vector3(
                    startPos.x + Random.Range(-2f * (1 - percent), 2f * (1 - percent)),
                    startPos.y, startPos.z);

                // Music gets louder
                ac.SetMainVolume(0.1f + 0.9f * Easing.easeInCubic(percent));

                // Zoom out
                Camera.main.orthographicSize = GlobalVariables.BaseOrthographicSize - 2f * Easing.easeOutCubic(1 - percent);

                // Increase chromatic aberration slightly
                GlobalVariables.AberrationSetting.intensity.value = GlobalVariables.AberrationBase + (AbberationMax - GlobalVariables.AberrationBase) * Easing.easeOutCubic(AbberationMax - percent);
            }
            else
            {
                // Vibrate a standard amount whenever that occurs
                transform.position = new Vector3(
                    startPos.x + Random.Range(-0.15f, 0.15f),
                    startPos.y, startPos.z);
            }

            yield return null;
        }

        // Reset the game
        Camera.main.orthographicSize = GlobalVariables.BaseOrthographicSize;
        GlobalVariables.AberrationSetting.intensity.value = GlobalVariables.AberrationBase;
        ac.SetMainVolume(1f);
        // RemoveTrigger runs once the animation ends, so the trigger tile cannot fire again.
        RemoveTrigger();

        // Reset glitch levels
        GlobalVariables.GlitchFrequency = GlobalVariables.BaseGlitchFrequency;
        GlobalVariables.GlitchSeverity = PreviousGlitchSeverity;

        // Dead pieces fall
        OneShotSource.PlayOneShot(DropPiecesNoise);

        // Pause the game after silent or gauntlet appearances
        if (!playScream | gauntletAppearence)
            GlobalVariables.GC.ExternalPauseCall(true, true);

        yield return new WaitForSeconds(1f);

        // Scream twice and run off the screen
        ThrobUpwards(xOffset, yOffset);
        GlobalVariables.BlockCursor = false;
        GlobalVariables.TesseractEvent = false;
        if (playScream)
            GlobalVariables.GC.MoveGooMasks(true);

        // Disable and reset
        yield return new WaitForSeconds(3f);
        gameObject.SetActive(false);
        // The environment noise is restored only after the tesseract is deactivated.
        GlobalVariables.FactoryNoiseFrequency = PreviousEnviroSounds;
    }

    private IEnumerator TriggerShootingAppearance(GameObject[] targetObjects, PowerShotController.HitType hitType, float xOffset = -12f, float yOffset = 24f, bool playScream = true, bool notBossFight = true)
    {
        GlobalVariables.BlockCursor = true;
        GlobalVariables.TesseractEvent = true;
        bool soundPlayed = false;
        PreviousGlitchSeverity = GlobalVariables.GlitchSeverity;

        GlobalVariables.GlitchSeverity = 0.05f;
        GlobalVariables.GlitchFrequency = 0.01f;

        Vector3 startPos = transform.position;
        yield return null;
        GlobalVariables.GC.DeactivateFastForward(false);
        GlobalVariables.GC.MoveGooMasks(false);

        // There's an issue with GetComponents, as sometimes it doesn't go in the right order
        if (AlarmSource == null)
        {
            OneShotSource = GetComponents<AudioSource>()[0];
            AlarmSource = GetComponents<AudioSource>()[1];
        }

        // Basic alarm sound effect (repeated at the end). Tesseract shakes at a low scope and silently takes out locked doors and other breakables randomly across the nearby space
        AlarmSource.Play();
        float time = 0f;
        float totalTime = 3f;
        int currentTarget = 0;

        while (time < totalTime)
        {
            GlobalVariables.BlockCursor = true;
            time += Time.deltaTime;
            transform.position = new Vector3(
                startPos.x + Random.Range(-0.15f, 0.15f),
                startPos.y, startPos.z);

            yield return null;
        }

        // Start the scream
        time = 0f;
        totalTime = 10f;

        // Because I want to start doing things with these targets BEFORE the scream, to stop it looking weird.
        float targetTime = 4.5f / (targetObjects.Length + 1);

        // Some appearance animations do not scream, and are therefore shortened
        if (!playScream)
            totalTime = 5f;

        // Chromatic Aberration effect will be reversed based on settings
        float AbberationMax;
        if (GlobalVariables.AberrationBase == 0.15f)
            AbberationMax = 1f;
        else if (GlobalVariables.AberrationBase == 0.075f)
            AbberationMax = 0.5f;
        else
            AbberationMax = 0f;

        while (time < totalTime)
        {
            GlobalVariables.BlockCursor = true;
            time += Time.deltaTime;

            // Create and fire power shots at the endpoint targets before the scream
            if (time > targetTime && currentTarget < targetObjects.Length)
            {
                GameObject ps = Instantiate(PowerShot, transform);
                PowerShotController psc = ps.GetComponent<PowerShotController>();
                psc.ChangeMaterialTo(voidMaterial);
                psc.FireSpecialAt(targetObjects[currentTarget], ac, targetObjects[currentTarget].GetComponent<InteractableController>(), hitType);
                ac.PlayGlitchFireNoise();
                currentTarget++;

                // Change the next target
                targetTime = 4.5f / (targetObjects.Length + 1) * (currentTarget + 1);
            }

            if (playScream && !soundPlayed && time > 4.5f)
            {
                OneShotSource.PlayOneShot(ScreamNoise);
                soundPlayed = true;
            }

            if (playScream && time > 5.05f)
            {
                // Zoom-out c- com-mences... it commences a bit on
                float percent = (time / totalTime) * 2 - 1;

                // Screams, speed up, zooms out
                Cube1.transform.position = new Vector3(
                    startPos.x + Random.Range(-2f * (1 - percent), 2f * (1 - percent)),
                    startPos.y, startPos.z);
                Cube2.transform.position = Cube1.transform.position;

                // Music gets louder
                ac.SetMainVolume(0.1f + 0.9f * Easing.easeInCubic(percent));

                // Zoom out
                Camera.main.orthographicSize = GlobalVariables.BaseOrthographicSize - 2f * Easing.easeOutCubic(1 - percent);

                // Increase chromatic aberration slightly
                GlobalVariables.AberrationSetting.intensity.value = GlobalVariables.AberrationBase + (AbberationMax - GlobalVariables.AberrationBase) * Easing.easeOutCubic(AbberationMax - percent);
            }
            else
            {
                // Vibrate a standard amount whenever that occurs
                transform.position = new Vector3(
                    startPos.x + Random.Range(-0.2f, 0.2f),
                    startPos.y, startPos.z);
            }

            yield return null;
        }

        // Reset the game
        Camera.main.orthographicSize = GlobalVariables.BaseOrthographicSize;
        GlobalVariables.AberrationSetting.intensity.value = GlobalVariables.AberrationBase;
        ac.SetMainVolume(1f);

        // Not using the mirrors on the roads roads
        if (notBossFight)
            RemoveTrigger();

        // Reset glitch levels
        GlobalVariables.GlitchFrequency = GlobalVariables.BaseGlitchFrequency;
        GlobalVariables.GlitchSeverity = PreviousGlitchSeverity;

        yield return new WaitForSeconds(1f);

        // Scream twice and run off the screen
        if (notBossFight)
            ThrobUpwards(xOffset, yOffset);
        GlobalVariables.BlockCursor = false;
        GlobalVariables.TesseractEvent = false;
        // Unlike TriggerBasicAppearance, the goo masks are always restored here, even without a
        // scream.
        GlobalVariables.GC.MoveGooMasks(true);

        // Disable and reset
        yield return new WaitForSeconds(3f);

        if(notBossFight)
            gameObject.SetActive(false);

        GlobalVariables.FactoryNoiseFrequency = PreviousEnviroSounds;
    }

    private IEnumerator TriggerHubAppearanceCR(GameObject[] alteredObjects, float xOffset, float yOffset)
    {
        GlobalVariables.BlockCursor = true;
        GlobalVariables.TesseractEvent = true;
        PreviousGlitchSeverity = GlobalVariables.GlitchSeverity;

        GlobalVariables.GlitchSeverity = 0.05f;
        GlobalVariables.GlitchFrequency = 0.01f;

        Vector3 startPos = transform.position;
        // This time is measured in the second stage. Clicks on indices 5 to 8 land at 4.0, 5.7,
        // 7.4 and 9.1 s, and the scream plays at 10.8 s when triggerNum equals Length.
        float nextTriggerTime = 4f;
        int triggerNum = -1;

        FakeCursor.SetActive(true);
        FakeCursor.transform.position = startPos;

        yield return null;
        GlobalVariables.GC.DeactivateFastForward(false);
        GlobalVariables.GC.MoveGooMasks(false);

        // There's an issue with GetComponents, as sometimes it doesn't go in the right order
        if (AlarmSource == null)
        {
            OneShotSource = GetComponents<AudioSource>()[0];
            AlarmSource = GetComponents<AudioSource>()[1];
        }

        // Basic alarm sound effect (repeated at the end). Tesseract shakes at a low scope and silently takes out locked doors and other breakables randomly across the nearby space
        AlarmSource.Play();
        float time = 0f;
        float totalTime = 10f;

        while (time < totalTime)
        {
            GlobalVariables.BlockCursor = true;
            time += Time.deltaTime;

            // Move the cursor towards the top of each fountain leading up to the centres. Slower at the start
            if (time > 8f)
                triggerNum = 3;
            else if (time > 6f)
                triggerNum = 2;
            else if (time > 4f)
                triggerNum = 1;
            else if (time > 2f)
                triggerNum = 0;

            // Perhaps a mistake, but it looks lightning-y when the fake cursor skips between points.
            if(triggerNum > -1)
                FakeCursor.transform.position = Vector3.Lerp(FakeCursor.transform.position, alteredObjects[triggerNum].transform.position, 0.01f);

            // Vibrate a standard amount whenever that occurs. The fake cursor shakes harder than the tesseract.
            FakeCursor.transform.position += Vector3.right * Random.Range(-0.05f, 0.05f);
            Cube1.transform.position = new Vector3(
                startPos.x + Random.Range(-0.15f, 0.15f),
                startPos.y, startPos.z);
            Cube2.transform.position = Cube1.transform.position;

            yield return null;
        }

        // Start the scream
        time = 0f;
        totalTime = 14f;
        // Stage two starts at index 5, because indices 0 to 3 were visited in stage one.
        triggerNum = 5;

        // Chromatic Aberration effect will be reversed based on settings
        float AbberationMax;
        if (GlobalVariables.AberrationBase == 0.15f)
            AbberationMax = 1f;
        else if (GlobalVariables.AberrationBase == 0.075f)
            AbberationMax = 0.5f;
        else
            AbberationMax = 0f;

        while (time < totalTime)
        {
            GlobalVariables.BlockCursor = true;
            time += Time.deltaTime;

            // Move the cursor drifts between points and eventually off screen
            if (time > 2f)
            {
                if(triggerNum < alteredObjects.Length)
                    FakeCursor.transform.position = Vector3.Lerp(FakeCursor.transform.position, alteredObjects[triggerNum].transform.position, 0.05f);
                else
                    FakeCursor.transform.position = Vector3.Lerp(FakeCursor.transform.position, startPos, 0.025f);
            }
            else
                FakeCursor.transform.position = Vector3.Lerp(FakeCursor.transform.position, alteredObjects[4].transform.position, 0.01f);

            // Vibrate a standard amount whenever that occurs. The fake cursor shakes harder than the tesseract.
            FakeCursor.transform.position += Vector3.right * Random.Range(-0.05f, 0.05f);

            // Shoot one fountain at a time at the beat (red then blue-ish then red then blue-ish)
            if (nextTriggerTime < time && triggerNum <= alteredObjects.Length)
            {
                // Change the tesseract's material at set points
                if (triggerNum == 5)
                {
                    foreach (MeshRenderer r in PiecesToGlitch)
                        r.material = glyphMaterial;
                }
                else if (triggerNum == 8)
                {
                    foreach (MeshRenderer r in PiecesToGlitch)
                        r.material = glitchMaterial;
                }

                if (triggerNum < alteredObjects.Length)
                {
                    OneShotSource.PlayOneShot(DropPiecesNoise);
                    alteredObjects[triggerNum].GetComponent<InteractableController>().ClickPiece();
                }
                else
                    OneShotSource.PlayOneShot(ScreamNoise);
                triggerNum++;
                nextTriggerTime += 1.7f;
            }

            // Once the fake cursor has reached its target, shake the tesseract more and rapidly increase the shaking. Disable the fake cursor once it reaches it's destination.
            if (time > 11.4f)
            {
                // Zoom-out c- com-mences... it commences a bit on
                float percent = (time / totalTime) * 2 - 1;

                // Screams, speed up, zooms out
                Cube1.transform.position = new Vector3(
                    startPos.x + Random.Range(-2f * (1 - percent), 2f * (1 - percent)),
                    startPos.y, startPos.z);

                Cube2.transform.position = Cube1.transform.position;

                // Music gets louder
                ac.SetMainVolume(0.1f + 0.9f * Easing.easeInCubic(percent));

                // Zoom out
                Camera.main.orthographicSize = GlobalVariables.BaseOrthographicSize - 2f * Easing.easeOutCubic(1 - percent);

                // Increase chromatic aberration slightly
                GlobalVariables.AberrationSetting.intensity.value = GlobalVariables.AberrationBase + (AbberationMax - GlobalVariables.AberrationBase) * Easing.easeOutCubic(AbberationMax - percent);
            }
            else
            {
                // Vibrate a standard amount whenever that occurs
                Cube1.transform.position = new Vector3(
                    startPos.x + Random.Range(-0.5f, 0.5f),
                    startPos.y, startPos.z);
                Cube2.transform.position = Cube1.transform.position;
            }

            yield return null;
        }

        // Reset the game
        Camera.main.orthographicSize = GlobalVariables.BaseOrthographicSize;
        GlobalVariables.AberrationSetting.intensity.value = GlobalVariables.AberrationBase;
        ac.SetMainVolume(1f);
        RemoveTrigger();

        // Reset glitch levels
        GlobalVariables.GlitchFrequency = GlobalVariables.BaseGlitchFrequency;
        GlobalVariables.GlitchSeverity = PreviousGlitchSeverity;

        yield return new WaitForSeconds(3f);

        // Scream twice and run off the screen
        GlobalVariables.GC.ExternalPauseCall(true, true);
        yield return new WaitForSeconds(1f);

        ThrobUpwards(xOffset, yOffset);
        GlobalVariables.BlockCursor = false;
        GlobalVariables.TesseractEvent = false;
        GlobalVariables.GC.MoveGooMasks(true);

        // Disable and reset
        yield return new WaitForSeconds(3f);
        gameObject.SetActive(false);
        GlobalVariables.FactoryNoiseFrequency = PreviousEnviroSounds;
    }
    #endregion
}
