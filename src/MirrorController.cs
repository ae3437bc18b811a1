/*
 * A mirror piece that switches between two orientations, 90 degrees and 0 degrees, chosen by the
 * parity of its tile value. SetupPiece reads that parity, sets the angle at once, adds its
 * renderers to the base class fade list and starts faded. ClickPiece writes the paired tile value
 * to the global map and then animates the rotation. Update eases the position toward
 * VisibleLocation and grows the scale back after PulseHit shrinks it. A beat mirror also flips on
 * every pulse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MirrorController : InteractableController {

    public GameObject MoveQuad, RotateQuad, MaskQuad, MirrorQuad, RotateGroup;

    public GameObject[] beatMirrorQuads;

    public float rotateTime;

    /// <summary>
    /// Set by FadePiece; while it is true, pulses neither shrink nor flip the mirror.
    /// </summary>
    private bool beingDragged;

    /// <summary>
    /// This is the rest scale recorded at setup. PulseHit shrinks the piece below it, and Update
    /// grows it back.
    /// </summary>
    private Vector3 startSize;

    public int MirrorPosition { get; set; }

    /// <summary>
    /// Kept so that a new click can stop an unfinished rotation before starting the next one.
    /// </summary>
    private Coroutine rotateCoroutine;

    void Start() {
        
    }

    private void Update() {
        // Moves only while the position differs from VisibleLocation, so other code can move the
        // piece just by changing that property.
        if(transform.position != VisibleLocation) {
            transform.position = Easing.CorrectedLerp(transform.position, VisibleLocation, GlobalVariables.CursorLerpSpeed, Time.deltaTime);
        }
        
        // Only x is compared. A pulse takes 0.2 off x and y, so the piece eases back up, while a
        // scale larger than startSize is left alone.
        if(transform.localScale.x < startSize.x) {
            transform.localScale = Easing.CorrectedLerp(transform.localScale, startSize,
                GlobalVariables.PieceThrobSpeed, Time.deltaTime);
        }
    }

    public override void SetupPiece(int tileX, int tileY, bool drag, bool click, int tileValue, PieceTypes pieceType) {
        TileX = tileX;
        TileY = tileY;
        Drag = drag;
        Click = click;
        TileValue = tileValue;
        PieceType = pieceType;

        // The current transform position becomes the rest location, so the object must already be
        // placed when setup runs.
        BaseLocation = transform.position;
        VisibleLocation = BaseLocation;

        startSize = transform.localScale;

        // Odd values give position 1 (0 degrees) and even values give position 0 (90 degrees). For
        // example, 5 gives 1 and 6 gives 0.
        MirrorPosition = tileValue % 2;
        
        MoveQuad.SetActive(drag);
        RotateQuad.SetActive(click);

        // Registers the mirror quad so that the base class fade coroutines and the instant
        // activate and deactivate methods recolour it.
        AddPieceToFade(MirrorQuad.GetComponent<MeshRenderer>());

        if(MirrorPosition == 0) {
            RotateGroup.transform.eulerAngles = new Vector3(0, 0, 90f);
        } else {
            RotateGroup.transform.eulerAngles = new Vector3(0, 0, 0f);
        }        

        // Only beat mirrors keep their extra quads. Their child renderers join the fade list so
        // they fade together with the mirror.
        if(pieceType != PieceTypes.BEAT_MIRROR) {
            foreach(GameObject go in beatMirrorQuads) {
                go.SetActive(false);
            }
        } else {
            foreach (GameObject go in beatMirrorQuads) {
                MeshRenderer[] mrs = go.GetComponentsInChildren<MeshRenderer>();
                for (int i = 0; i < mrs.Length; i++) {
                    AddPieceToFade(mrs[i]);
                }
            }
        }

        // Each mirror starts faded and with pieceEnabled false until it is activated.
        DeactivateInstant();
    }

    public override int ClickPiece() {
        // Stopping the earlier rotation keeps two coroutines from writing the angle at once. The
        // new one starts from whatever angle was reached.
        if(rotateCoroutine != null) {
            StopCoroutine(rotateCoroutine);
        }

        TestForTutorial();

        // Switches within a pair: an odd n becomes n+1 and an even n becomes n-1, so 5 goes to 6
        // and back to 5. This keeps the parity in step with MirrorPosition.
        if (TileValue % 2 == 1) {
            GlobalVariables.SetTileAt(TileX, TileY, ++TileValue);
        } else {
            GlobalVariables.SetTileAt(TileX, TileY, --TileValue);
        }

        // Coroutines cannot start on an inactive object, so that case snaps straight to the other
        // orientation without animation or sound.
        if (isActiveAndEnabled) {
            if (MirrorPosition == 0) {
                rotateCoroutine = StartCoroutine(AnimateToPosition1());
            } else {
                rotateCoroutine = StartCoroutine(AnimateToPosition0());
            }

            GlobalVariables.AC.PlayMirrorFlip();
        } else {
            if (MirrorPosition == 0) {
                MirrorPosition = 1;
                RotateGroup.transform.eulerAngles = new Vector3(0, 0, 0f);
            } else {
                MirrorPosition = 0;
                RotateGroup.transform.eulerAngles = new Vector3(0, 0, 90f);
            }
        }
        // Returns the new value, which has already been written to the global map.
        return TileValue;
    }

    /// <summary>
    /// At fixed tile coordinates, which differ between the prologue and the main game, clicking
    /// turns specific other pieces' enabled state on or off. Each lookup is null-checked because no
    /// piece may exist at that tile.
    /// </summary>
    private void TestForTutorial() {
        if (!GlobalVariables.Prologue) {
            if (TileX == 51 && TileY == 231) {
                if (GlobalVariables.GetInteractableControllerAt(51, 232) != null) {
                    GlobalVariables.GetInteractableControllerAt(51, 232).EnablePiece(false);
                }

                if (GlobalVariables.GetInteractableControllerAt(51, 226) != null) {
                    GlobalVariables.GetInteractableControllerAt(51, 226).EnablePiece(true);
                }
            } else if (TileX == 51 && TileY == 227) {
                if (GlobalVariables.GetInteractableControllerAt(51, 226) != null) {
                    GlobalVariables.GetInteractableControllerAt(51, 226).EnablePiece(false);
                }
            }
        } else {
            if (TileX == 50 && TileY == 234) {
                if (GlobalVariables.GetInteractableControllerAt(49, 234) != null) {
                    GlobalVariables.GetInteractableControllerAt(49, 234).EnablePiece(false);
                }

                if (GlobalVariables.GetInteractableControllerAt(49, 228) != null) {
                    GlobalVariables.GetInteractableControllerAt(49, 228).EnablePiece(true);
                }
            } else if (TileX == 50 && TileY == 228) {
                if (GlobalVariables.GetInteractableControllerAt(49, 228) != null) {
                    GlobalVariables.GetInteractableControllerAt(49, 228).EnablePiece(false);
                }
            }
        }
    }

    private IEnumerator AnimateToPosition0() {
        // Starts from the current angle so that an interrupted turn carries on smoothly.
        // MirrorPosition changes before the loop runs, so a click mid-turn already sees the new
        // position.
        float rotation = RotateGroup.transform.eulerAngles.z;
        float timeTaken = 0;

        MirrorPosition = 0;
        while (timeTaken < rotateTime) {
            timeTaken += Time.deltaTime;

            float z = rotation + ((90 - rotation) * Easing.easeInOutCubic(timeTaken / rotateTime));
            RotateGroup.transform.eulerAngles = new Vector3(0, 0, z);

            yield return null;
        }

        // The last frame's fraction can pass 1, so the exact angle is set afterwards.
        RotateGroup.transform.eulerAngles = new Vector3(0, 0, 90f);
    }

    private IEnumerator AnimateToPosition1() {
        float rotation = RotateGroup.transform.eulerAngles.z;
        float timeTaken = 0;

        MirrorPosition = 1;
        while (timeTaken < rotateTime) {
            timeTaken += Time.deltaTime;

            // eulerAngles.z reads between 0 and 360, so a start at 90 is interpolated down to 0.
            float z = rotation + ((0 - rotation) * Easing.easeInOutCubic(timeTaken / rotateTime));
            RotateGroup.transform.eulerAngles = new Vector3(0, 0, z);

            yield return null;
        }

        RotateGroup.transform.eulerAngles = new Vector3(0, 0, 0f);
    }

    public override void FadePiece(bool fade) {
        // Dragging swaps only the mirror quad's material, to the faded one and back to the glyph
        // one on release; beat mirror quads keep theirs.
        beingDragged = fade;

        if (fade) {
            MirrorQuad.GetComponent<MeshRenderer>().material =
                    GlobalVariables.fadedMaterial;
        } else {
            MirrorQuad.GetComponent<MeshRenderer>().material =
                    GlobalVariables.glyphMaterial;
        }
    }

    public override void EnablePiece(bool enable) {
    }

    public override void CheatComplete() {
    }

    /// <summary>
    /// Each pulse shrinks the mirror for Update to grow back. A beat mirror also flips as if
    /// clicked and then asks for a filter update at its own tile.
    /// </summary>
    public override void PulseHit(byte pulse = 0) {
        if(!beingDragged) {
            transform.localScale = new Vector3(startSize.x - 0.2f, startSize.y - 0.2f, startSize.z);

            if (PieceType == PieceTypes.BEAT_MIRROR) {
                ClickPiece();
                GlobalVariables.CheckForFilterUpdate(TileX, TileY, false);
            }
        }
    }

    public override void DeactivatePiece()
    {
        StartCoroutine(DeactivatePieceCR());
    }

    public override void ActivatePiece()
    {
        StartCoroutine(ActivatePieceCR());
    }

    public override void InvalidAdjacent() {        
    }
}
