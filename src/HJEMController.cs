/*
 * Shows one of four letter models on a tile, picked by tile value 185 to 188, and turns a run of
 * pulse hits into a one-time effect. The first four pulses step the letter through red, green,
 * blue and yellow. The fifth pulse starts a 5 s camera shake, then diamond-shaped rings of burners
 * spread out from the tile. The letter's flag in GlobalVariables.HJEMActive is then set and the
 * matching marker tile lights up. Marker tiles, found by their position in HJEMLocations, show
 * only the letters already set, in white. Volume follows a global event, which is subscribed in
 * Start and removed in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HJEMController : InteractableController
{
    public GameObject H;
    public GameObject J;
    public GameObject E;
    public GameObject M;
    public GameObject Quad;
    public GameObject Sizer;

    public GameObject Burner;

    public AudioClip TurnOn;
    public AudioClip Interrupt;

    public AudioSource audioSource;

    /// <summary>
    /// Pulse count: 0 is idle, 1 to 4 are the colour steps, 5 means the effect has started, and
    /// further pulses stop at 7. A letter that was already activated gets 128, which matches no
    /// branch in PulseHit.
    /// </summary>
    int numBeeps = 0;
    
    /// <summary>
    /// Renderers of the visible letter, filled by SetupPiece. UpdateColour walks this array, so
    /// SetupPiece must run before any colour change.
    /// </summary>
    MeshRenderer[] mrs;

    GlobalVariables.COLOUR curColour = GlobalVariables.COLOUR.NONE;
    float timeTaken = 0;
    float totalTime = 0.5f;
    /// <summary>
    /// Stays at -1 until the first counted pulse, and the reset check in Update needs a positive
    /// value.
    /// </summary>
    float lastHitTime = -1;

    /// <summary>
    /// Set when this tile's coordinates equal an entry of GlobalVariables.HJEMLocations.
    /// </summary>
    bool marker;

    /// <summary>
    /// Set once StartBurning begins and never cleared in this class, so PulseHit ignores every
    /// later pulse.
    /// </summary>
    bool burnActivated;

    // Start is called before the first frame update
    void Start()
    {
        // Applies the current volume right away as well, since the event only reports later
        // changes.
        GlobalVariables.AddToVolumeEvent(ChangeVolume);
        ChangeVolume(GlobalVariables.SoundLevel * GlobalVariables.VolumeMultiplier);
    }

    // Update is called once per frame
    void Update()
    {
        // Spins the quad at 10 degrees per second of game time.
        Quad.transform.Rotate(0, 0, Time.deltaTime * 10);
        if(curColour != GlobalVariables.COLOUR.NONE)
        {
            timeTaken += Time.deltaTime;

            // Only yellow, magenta and cyan advance. For red, green, blue and white the 0.5 s
            // timer simply restarts.
            if(timeTaken >= totalTime)
            {
                if (curColour == GlobalVariables.COLOUR.YELLOW)
                    UpdateColour(GlobalVariables.COLOUR.MAGENTA);
                else if (curColour == GlobalVariables.COLOUR.MAGENTA)
                    UpdateColour(GlobalVariables.COLOUR.CYAN);
                else if (curColour == GlobalVariables.COLOUR.CYAN)
                    UpdateColour(GlobalVariables.COLOUR.YELLOW);
                timeTaken = 0;
            }

            // Without a new pulse for 2.5 s of real time, the sequence resets, unless the letter
            // is already white or its effect has started.
            if(lastHitTime > 0 && Time.realtimeSinceStartup - lastHitTime > 2.5f && curColour != GlobalVariables.COLOUR.WHITE && numBeeps < 5)
            {
                ResetLetter();
            }
        }
    }

    public void ChangeVolume(float volume)
    {
        // Falls back to the AudioSource on this object when none was assigned in the inspector.
        if (audioSource == null)
            audioSource = GetComponent<AudioSource>();

        audioSource.volume = volume;
    }

    /// <summary>
    /// Returns the letter to blank and count 0, plays the Interrupt clip at the current global
    /// volume, and releases the fast-forward block that PulseHit took.
    /// </summary>
    void ResetLetter()
    {
        curColour = GlobalVariables.COLOUR.NONE;
        UpdateColour(curColour);
        numBeeps = 0;
        audioSource.Stop();
        ChangeVolume(GlobalVariables.SoundLevel * GlobalVariables.VolumeMultiplier);
        audioSource.clip = Interrupt;
        audioSource.Play();
        GlobalVariables.BlockFastForward = false;
    }

    public override void ActivatePiece()
    {
        
    }

    public override void CheatComplete()
    {
        
    }

    public override int ClickPiece()
    {
        return TileValue;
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

    public override void PulseHit(byte pulse = 0)
    {
        if (!isActiveAndEnabled || burnActivated)
            return;
        if (curColour == GlobalVariables.COLOUR.WHITE)
            return;

        //First check if the player is on the wrong screen
        int sX = GlobalVariables.targetScreenX * GlobalVariables.screenWidthInTiles - GlobalVariables.targetScreenX;
        int sY = GlobalVariables.targetScreenY * GlobalVariables.screenHeightInTiles - GlobalVariables.targetScreenY;

        int eX = sX + GlobalVariables.screenWidthInTiles;
        int eY = sY + GlobalVariables.screenHeightInTiles;

        // Pulses are also ignored while the pause menu is open or the screen is changing.
        if(TileX > sX && TileX < eX && TileY > sY && TileY < eY && !GlobalVariables.PauseMenuOpen && !GlobalVariables.GC.isScreenChanging())
        {
            lastHitTime = Time.realtimeSinceStartup;
            // The first counted pulse turns fast forward off and blocks it. ResetLetter or the end
            // of StartBurning unblocks it.
            if (!GlobalVariables.BlockFastForward && !burnActivated)
            {
                GlobalVariables.GC.DeactivateFastForward(false);
                GlobalVariables.BlockFastForward = true;
            }
        }
        else
        {
            return;
        }

        if (!isActiveAndEnabled || GlobalVariables.PauseMenuOpen)
            return;

        if(numBeeps < 4)
        {

            // The TurnOn clip plays only on the first pulse of a sequence.
            if(numBeeps == 0)
            {
                audioSource.clip = TurnOn;
                audioSource.Play();
            }

            numBeeps++;

            if (numBeeps == 1)
                UpdateColour(GlobalVariables.COLOUR.RED);
            else if (numBeeps == 2)
                UpdateColour(GlobalVariables.COLOUR.GREEN);
            else if (numBeeps == 3)
                UpdateColour(GlobalVariables.COLOUR.BLUE);
            else if (numBeeps == 4)
                UpdateColour(GlobalVariables.COLOUR.YELLOW);
        }
        else
        {
            // The fifth pulse finds the letter cycling yellow, magenta and cyan, and starts the
            // effect. Pulses during the 5 s shake only raise the count to 7.
            if(numBeeps == 4)
            {
                StartCoroutine(TriggerEffect());
                numBeeps++;
            }
            else if(numBeeps < 7)
            {
                numBeeps++;
            }
        }
    }

    public override void SetupPiece(int tileX, int tileY, bool drag, bool click, int tileValue, PieceTypes pieceType)
    {
        TileX = tileX;
        TileY = tileY;
        // The drag and click arguments are ignored, and the piece is always made fixed and of type
        // HJEM.
        Drag = false;
        Click = false;
        TileValue = tileValue;

        PieceType = PieceTypes.HJEM;

        foreach (GlobalVariables.Location l in GlobalVariables.HJEMLocations)
            if (TileX == l.x && TileY == l.y)
            {
                marker = true;
                // Marker tiles draw their letter at 0.4 scale.
                Sizer.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
            }

        // Tile values 185, 186, 187 and 188 map to H, J, E and M, and to HJEMActive indices 0 to
        // 3.
        if (tileValue == 185)
        {
            H.SetActive(true);
            mrs = H.GetComponentsInChildren<MeshRenderer>();
            StartHJEM(GlobalVariables.HJEMActive[0]);
        }
        else if (tileValue == 186)
        {
            J.SetActive(true);
            mrs = J.GetComponentsInChildren<MeshRenderer>();
            StartHJEM(GlobalVariables.HJEMActive[1]);
        }
        else if (tileValue == 187)
        {
            E.SetActive(true);
            mrs = E.GetComponentsInChildren<MeshRenderer>();
            StartHJEM(GlobalVariables.HJEMActive[2]);
        }
        else if (tileValue == 188)
        {
            M.SetActive(true);
            mrs = M.GetComponentsInChildren<MeshRenderer>();
            StartHJEM(GlobalVariables.HJEMActive[3]);
        }

        // A marker shows white with no quad, and keeps its letter visible only if that letter has
        // already been activated.
        if(marker)
        {
            UpdateColour(GlobalVariables.COLOUR.WHITE);
            Quad.SetActive(false);
            if (!GlobalVariables.HJEMActive[0])
                H.SetActive(false);
            if (!GlobalVariables.HJEMActive[1])
                J.SetActive(false);
            if (!GlobalVariables.HJEMActive[2])
                E.SetActive(false);
            if (!GlobalVariables.HJEMActive[3])
                M.SetActive(false);
        }
    }

    void StartHJEM(bool activated)
    {
        // An activated letter starts white, and PulseHit returns early on white. Otherwise it
        // starts blank with a count of 0. The loop calls UpdateColour once per renderer, and each
        // call recolours all of them.
        if (activated)
        {
            foreach (MeshRenderer m in mrs)
                UpdateColour(GlobalVariables.COLOUR.WHITE);
            numBeeps = 128;
        }
        else
        {
            foreach(MeshRenderer m in mrs)
                UpdateColour(GlobalVariables.COLOUR.NONE);
            numBeeps = 0;
        }        
    }

    /// <summary>
    /// Every renderer gets the shared material returned for the colour, and curColour is stored so
    /// Update and PulseHit can branch on it.
    /// </summary>
    void UpdateColour(GlobalVariables.COLOUR colour)
    {
        curColour = colour;
        foreach (MeshRenderer m in mrs)
        {
            m.material = GlobalVariables.GetColourMaterial(colour);
        }
    }

    /// <summary>
    /// Holds the cursor, then shakes the camera for 5 s. The offset is drawn every other frame,
    /// within ±easeInCubic(t/5)×0.5 on each axis. Afterwards it clears the offset, starts the burn,
    /// and reports the secret with TileValue. These locals shadow the fields of the same names, so
    /// the colour cycle in Update keeps its own timer.
    /// </summary>
    IEnumerator TriggerEffect()
    {
        GlobalVariables.BlockCursor = true;

        float timeTaken = 0;
        float totalTime = 5f;

        bool changedLastFrame = false;

        while(timeTaken < totalTime)
        {
            float magn = Easing.easeInCubic(timeTaken / totalTime) * 0.5f;
            if (!changedLastFrame)
                GlobalVariables.CameraModifier = new Vector3(Random.Range(-magn, magn), Random.Range(-magn, magn), Random.Range(-magn, magn));
            changedLastFrame = !changedLastFrame;
            timeTaken += Time.deltaTime;
            yield return null;
        }

        GlobalVariables.CameraModifier = Vector3.zero;

        StartCoroutine(StartBurning());

        PlatformAPIController.ActivateSecretAchievement(TileValue);

        UnityAnalytics.SendSecretCompleted(TileValue, GlobalVariables.BarsTaken);
        yield return null;
    }

    IEnumerator StartBurning()
    {
        burnActivated = true;
        GlobalVariables.Location markerTile = new GlobalVariables.Location();

        if(TileValue == 185)
        {
            GlobalVariables.HJEMActive[0] = true;
            markerTile = GlobalVariables.HJEMLocations[0];
        }
        else if(TileValue == 186)
        {
            GlobalVariables.HJEMActive[1] = true;
            markerTile = GlobalVariables.HJEMLocations[1];
        }
        else if (TileValue == 187)
        {
            GlobalVariables.HJEMActive[2] = true;
            markerTile = GlobalVariables.HJEMLocations[2];
        }
        else if (TileValue == 188)
        {
            GlobalVariables.HJEMActive[3] = true;
            markerTile = GlobalVariables.HJEMLocations[3];
        }
        // Lights up the matching marker tile. An x of 0 means no letter value matched and markerTile
        // was left at its default, so nothing is lit.
        if(markerTile.x != 0 && !GlobalVariables.Prologue)
            GlobalVariables.GetInteractableControllerAt(markerTile.x, markerTile.y).GetComponent<HJEMController>().TurnOnMarker();

        UpdateColour(GlobalVariables.COLOUR.WHITE);
        // Starting above the 0.11 s interval makes the first ring spawn on the first frame.
        float timeTaken = 0.2f;
        float totalTime = 0.11f;
        int distance = 0;
        List<GlobalVariables.Location> locations = new List<GlobalVariables.Location>();

        // Every 0.11 s the ring distance grows by 1, up to 12. A burner is spawned at each offset
        // within ±6 whose Manhattan distance equals the ring. Rings 1 to 6 hold 4d tiles, for
        // example 4 at d = 1. The square clips larger rings to 4(13 − d), for example 24 at d = 7
        // and 4 at d = 12.
        while (distance < 12)
        {
            timeTaken += Time.deltaTime;
            if(timeTaken >= totalTime)
            {
                distance++;
                locations.Clear();

                for(int x = -6; x <= 6; x++)
                {
                    for(int y = -6; y <= 6; y++)
                    {
                        if(Mathf.Abs(y)+Mathf.Abs(x) == distance)
                        {
                            // World y is the negated tile y. The burner gets the same offset tile
                            // in grid coordinates.
                            GameObject newBurner = Instantiate(Burner, new Vector3(TileX + y, -(TileY+x), -1), Quaternion.identity);
                            newBurner.GetComponent<BurnController>().StartBurner(TileX + y, TileY + x);
                        }
                    }
                }

                timeTaken = 0;
            }

            yield return null;
        }

        // Releases the cursor and fast-forward blocks taken by TriggerEffect and PulseHit.
        GlobalVariables.BlockCursor = false;
        GlobalVariables.BlockFastForward = false;
    }

    /// <summary>
    /// StartBurning calls this on the marker tile. It turns the marker white and shows its letter
    /// once the matching HJEMActive flag is set.
    /// </summary>
    public void TurnOnMarker()
    {
        UpdateColour(GlobalVariables.COLOUR.WHITE);
        if(TileValue == 185 && GlobalVariables.HJEMActive[0])
        {
            H.SetActive(true);
        }
        if (TileValue == 186 && GlobalVariables.HJEMActive[1])
        {
            J.SetActive(true);
        }
        if (TileValue == 187 && GlobalVariables.HJEMActive[2])
        {
            E.SetActive(true);
        }
        if (TileValue == 188 && GlobalVariables.HJEMActive[3])
        {
            M.SetActive(true);
        }
    }

    public override void InvalidAdjacent()
    {
        
    }

    void OnDestroy()
    {
        GlobalVariables.RemoveFromVolumeEvent(ChangeVolume);
    }
}
