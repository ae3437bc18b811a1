/*
 * Moves one projectile from its spawn point to a target over totalTime along an ease-out curve,
 * applies its effect once on arrival, and schedules its own destruction. FireAt or FireSpecialAt
 * sets the target and sets fired; until then Update does nothing. A FireAt shot either disables
 * its glitch or, with the override, inverts that choice and may hit the tesseract. A FireSpecialAt
 * shot acts on an InteractableController according to its HitType, or breaks hints.
 * Explosion-sound alternation and cursor blocking are shared with the game through
 * GlobalVariables.
 */
using System;
using UnityEngine;

public class PowerShotController : MonoBehaviour
{
    public GameObject[] glyphs;
    /// <summary>
    /// Flight time in seconds; FireAt shortens it to 0.8 when disableGlitchOverride is set.
    /// </summary>
    private float totalTime = 1.5f;
    private float timeTaken;
    private float percent;
    private float multiplier;
    /// <summary>
    /// True means the arrival disables the target glitch; false selects the other outcomes.
    /// </summary>
    private bool disableGlitch = true;
    private bool fired;
    private Vector3 StartPosition;
    private Vector3 TargetPosition;
    private GlitchController gc;
    private AudioController ac;
    public MeshRenderer[] toRecolour;
    private TrailRenderer tr;
    private InteractableController ic;
    /// <summary>
    /// Set only by FireSpecialAt; FireAt shots keep the enum default PULSE_HIT.
    /// </summary>
    private HitType hitType;
    public GameObject ParticleEffect;
    private bool attackTesseract = false;
    // Start is called before the first frame update
    void Start()
    {
        // Start runs before this object's first Update, after FireAt, so the start point is
        // wherever the shot was spawned.
        StartPosition = transform.position;
        tr = GetComponent<TrailRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        if (fired)
        {
            timeTaken += Time.deltaTime;
            percent = (timeTaken / totalTime);
            // Position is StartPosition plus the offset to the target times multiplier; on the
            // last frame percent can exceed 1.
            multiplier = Easing.easeOutCubic(percent);
            if (hitType == HitType.BREAK_HINTS)
            {
                // BREAK_HINTS shots fly at z -6 and all others at z -0.9.
                transform.position = new Vector3(StartPosition.x + ((TargetPosition.x - StartPosition.x) * multiplier), StartPosition.y + ((TargetPosition.y - StartPosition.y) * multiplier), -6.0f);
            }
            else
            {
                transform.position = new Vector3(StartPosition.x + ((TargetPosition.x - StartPosition.x) * multiplier), StartPosition.y + ((TargetPosition.y - StartPosition.y) * multiplier), -0.9f);
            }
            if (timeTaken >= totalTime)
            {
                if (disableGlitch)
                {
                    if (gc != null)
                    {
                        gc.DisableGlitch();
                    }
                    // Return cursor unblock after tutorial
                    if (GlobalVariables.GC.IsIntroComplete())
                    {

                        GlobalVariables.BlockCursor = false;
                    }
                    // Explosion effect
                    ParticleEffect.SetActive(true);
                    if (GlobalVariables.PlayExplosionSound)
                    {
                        ac.PlayPowerNodeExplosion();
                    }
                    // Toggled after each disabling shot, so the explosion sound plays on every
                    // other one.
                    GlobalVariables.PlayExplosionSound = !GlobalVariables.PlayExplosionSound;
                }
                else
                {
                    if (gc != null)
                    {
                        gc.EnableGlitch();
                    }
                    if (ic != null)
                    {
                        // Detached first so the explosion survives when the shot object is
                        // destroyed.
                        ParticleEffect.transform.parent = null;
                        ParticleEffect.SetActive(true);
                        if (GlobalVariables.PlayExplosionSound)
                        {
                            ac.PlayPowerNodeExplosion();
                        }
                        switch (hitType)
                        {
                            case HitType.PULSE_HIT:
                                ic.PulseHit();
                                break;
                            case HitType.CHANGE_TO_VOID:
                                ((EmitterController)ic).ChangeEmitterColour(true, false, false, false);
                                break;
                            case HitType.DESTROY:
                                // DESTROY removes the piece from the grid and clears its tile at
                                // once, then destroys its object 0.6 s later.
                                GlobalVariables.RemoveInteractableControllerAt(ic.TileX, ic.TileY);
                                GlobalVariables.SetTileAt(ic.TileX, ic.TileY, 0);
                                Destroy(ic.gameObject, 0.6f);
                                break;
                            default:
                                break;
                        }
                    }
                    // SPECIAL CASE TO BREAK HINTS
                    else if (hitType == HitType.BREAK_HINTS)
                    {
                        ParticleEffect.transform.parent = null;
                        ParticleEffect.SetActive(true);
                        ac.PlayPowerNodeExplosion();
                        GlobalVariables.HintIconControl.TesseractHit();
                        GlobalVariables.CurrentGamePhase = 10;
                    }
                    if (attackTesseract)
                    {
                        // Below boss phase 4 the hit is a boss hit; from phase 4 on it is a kill
                        // hit.
                        if (GlobalVariables.CurrentBossPhase < 4)
                        {
                            GlobalVariables.TesseractReference.TesseractBossHit();
                        }
                        else
                        {
                            GlobalVariables.TesseractReference.TesseractKillHit();
                        }
                        ParticleEffect.SetActive(true);
                        ac.PlayPowerNodeExplosion();
                        GlobalVariables.BlockCursor = false;
                    }
                }
                fired = false;
                foreach (GameObject go in glyphs)
                {
                    go.SetActive(false);
                }
                // Glyphs are hidden immediately, but the object lasts another 2.5 s.
                Destroy(gameObject, 2.5f);
            }
        }
    }

    public void ChangeMaterialTo(Material material)
    {
        foreach (MeshRenderer mr in toRecolour)
        {
            mr.material = material;
        }
        GetComponent<TrailRenderer>().material = material;
    }

    public void FireAt(GlitchController gc, AudioController ac, Vector3 target, int type = -1, bool disableGlitchOverride = false, bool attackTesseract = false)
    {
        this.gc = gc;
        this.ac = ac;
        if (gc != null)
        {
            TargetPosition = gc.gameObject.transform.position;
        }
        else
        {
            TargetPosition = target;
        }
        // type picks the glyph. 0 uses glyph 0 with no recolour; 1 to 3 use glyphs 0 to 2 and
        // clear disableGlitch; the default -1 picks a random glyph from 0 to 2 and keeps
        // disableGlitch true. For example, type 2 becomes glyph 1 coloured with
        // colourMaterials[2].
        if (type != 0)
        {
            type--;
            int glyphIndex;
            if (type >= 0)
            {
                glyphIndex = type;
                disableGlitch = false;
            }
            else
            {
                glyphIndex = UnityEngine.Random.Range(0, 3);
            }
            glyphs[glyphIndex].SetActive(true);
            Material glyphColour;
            // Glyph 2 maps to colour material 4, and glyphs 0 and 1 map to materials 1 and 2.
            if (glyphIndex == 2)
            {
                glyphColour = GlobalVariables.colourMaterials[4];
            }
            else
            {
                glyphColour = GlobalVariables.colourMaterials[glyphIndex + 1];
            }

            foreach(MeshRenderer mr in toRecolour)
            {
                mr.material = glyphColour;
            }
            // Fetched here because FireAt runs right after Instantiate, before Start has cached
            // tr.
            tr = GetComponent<TrailRenderer>();
            tr.startColor = glyphColour.color;
            tr.endColor = glyphColour.color;
        }
        else
        {
            glyphs[0].SetActive(true);
            disableGlitch = false;
        }
        // For example, the power node's boss shot passes type -1 with the override: disableGlitch
        // starts true, is inverted to false, and attackTesseract makes the arrival hit the
        // tesseract.
        if (disableGlitchOverride)
        {
            // Invert desisions
            disableGlitch = !disableGlitch;
            totalTime = 0.8f;
        }
        fired = true;
        this.attackTesseract = attackTesseract;
    }

    public void FireSpecialAt(GameObject go, AudioController ac, InteractableController ic, HitType hitType)
    {
        // Forces the next explosion sound to play; this special path does not toggle the flag
        // afterwards.
        GlobalVariables.PlayExplosionSound = true;
        gc = null;
        this.ac = ac;
        disableGlitch = false;
        this.hitType = hitType;
        TargetPosition = go.transform.position;
        this.ic = ic;
        glyphs[0].SetActive(true);
        fired = true;
    }

    public enum HitType
    {
        PULSE_HIT, CHANGE_TO_VOID, DESTROY, BREAK_HINTS
    }

}
