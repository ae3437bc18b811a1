using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class will act as a backbone for all interactable entries in the game. The expected methods
/// will be overridden as necessary to suit how those pieces will function. Note that only objects who are interacted with
/// physically in the game and may need to communicate/interact with other objects are put here.
/// </summary>
public abstract class InteractableController : MonoBehaviour {
    /// <summary>
    /// Renderers registered by subclasses through AddPieceToFade; every fade and material swap in
    /// this class walks this list, so a renderer left out never fades.
    /// </summary>
    private List<MeshRenderer> PiecesToFade = new List<MeshRenderer>();
    private List<Color32> OriginalColours = new List<Color32>();
    private List<Material> OriginalMaterials = new List<Material>();

    protected bool pieceEnabled;

    private EmitterReceiver emitter;

    /// <summary>
    /// Floor of the fade, in 0-255 channel units: a deactivated piece settles at grey (75, 75, 75)
    /// rather than black.
    /// </summary>
    private byte fadeAmount = 75;

    public enum PieceTypes
    {
        WALL, FAKE_WALL, MIRROR, EMITTER, PRISM, FILTER, CORNER, BLOCKER, POWER_NODE, GLITCH, INVALID_FLOOR, SQUIGGLE, CLICK, DRAG,
        BEAT_MIRROR, TELEPORT, PULSE_BUTTON, PULSE_DOOR, NODE_STATUS, NODE_DOOR, HJEM, TESSERACT_TRIGGER,
        MINI_CANNON, GLYPH_LOCK, URL
    }

    /// <summary>
    /// Description: Setup Piece will be tasked with fetching the appropriate variables for the physical interactable piece.
    /// This will change these interactables as necessary based on the information included.
    /// </summary>
    /// <param name="tileX: Used to define x coordinate in tile map;"></param>
    /// <param name="tileY: Used to define y coordinate in tile map"></param>
    /// <param name="drag: Used to enable dragging of the interactable and how it should behave when mouse interaction begins/ends"></param>
    /// <param name="click: Used to enable clicking of the interactable"></param>
    /// <param name="tileValue: Used to determine what this interactable should display to the player"></param>
    /// <param name="pieceType: Used to define which piece is being setup"></param>
    public abstract void SetupPiece(int tileX, int tileY, bool drag, bool click, int tileValue, PieceTypes pieceType);

    /// <summary>
    /// Description: Click piece is used to communicate custom behaviour for the pieces when they are clicked on by the player, the return value will always be the new
    /// tileValue of tileX, tileY.
    /// </summary>
    public abstract int ClickPiece();

    /// <summary>
    /// Description: Fade Piece will be given a boolean. This will set the appropriate variables when interactables are being dragged across.
    /// </summary>
    /// <param name="fade: Defines if the interactable piece should be fading in/out or activated/deactivated/"></param>
    public abstract void FadePiece(bool fade);

    /// <summary>
    /// Description: Enable Piece will be given a boolean. This will set whether or not the interactable is enabled (Clickable, interactable)
    /// </summary>
    /// <param name="enable: Defines if the interactable piece should be active or not"></param>
    public abstract void EnablePiece(bool enable);

    /// <summary>
    /// Description: Cheat complete will be called when the cheat program has been completed. The purpose of this is to enable or disable
    /// visual cues and resemble the same reset functionality for the game, in addition, what the interactable piece should look like.
    /// </summary>
    public abstract void CheatComplete();

    /// <summary>
    /// Description: Pulse Hit will be used to indicate interactables which react to the tempo of the song.
    /// </summary>
    public abstract void PulseHit(byte pulse = 0);

    /// <summary>
    /// Description: Covers any implementation to change water adjacent to entity functionality. This method as of now will be primarily used
    /// with the player's mouse.
    /// </summary>
    public abstract void InvalidAdjacent();

    /// <summary>
    /// Description: Inactivate Piece will be the method tasked for communicating when the level has been succesfully completed.
    /// </summary>
    public abstract void DeactivatePiece();

    /// <summary>
    /// Description: Activate Piece will be the method tasked to communicated when the user returns to a level. This effectively fades in its associated visual cues.
    /// </summary>
    public abstract void ActivatePiece();

    /// <summary>
    /// Subclasses call this during SetupPiece, before DeactivateInstant, so the instant deactivate
    /// already covers the new renderers.
    /// </summary>
    protected void AddPieceToFade(MeshRenderer mr)
    {
        PiecesToFade.Add(mr);
    }

    /// <summary>
    /// Swaps materials outright with no animation; used at setup so pieces start faded. Sets
    /// pieceEnabled false so a later ActivatePieceCR will run.
    /// </summary>
    public void DeactivateInstant() {
        for (int i = 0; i < PiecesToFade.Count; i++) {
            PiecesToFade[i].material = GlobalVariables.fadedMaterial;
            PiecesToFade[i].sharedMaterial = GlobalVariables.fadedMaterial;
        }

        pieceEnabled = false;
    }

    /// <summary>
    /// Runs only if the piece is enabled, so a second call while already off does nothing. Fades
    /// each renderer's own material instance from white to the fade floor.
    /// </summary>
    protected IEnumerator DeactivatePieceCR(float maxTime = 1f) {
        if (pieceEnabled) {
            pieceEnabled = false;

            float timeTaken = 0f;

            while (timeTaken < maxTime) {
                timeTaken += Time.deltaTime;

                // Channel = 75 + 180 * easeInCubic(1 - t). At t = 0 that is 255; at t = 0.5 it is
                // 75 + 180 * 0.125 = 97.5, so most of the dimming happens early. Once timeTaken
                // overshoots maxTime the eased input goes below zero, which is why the final
                // colour is set again after the loop.
                Color colour = new Color32((byte)(fadeAmount + ((255 - fadeAmount) * Easing.easeInCubic(1 - (timeTaken / maxTime)))),
                    (byte)(fadeAmount + ((255 - fadeAmount) * Easing.easeInCubic(1 - (timeTaken / maxTime)))),
                        (byte)(fadeAmount + ((255 - fadeAmount) * Easing.easeInCubic(1 - (timeTaken / maxTime)))),
                        (byte)255);
                for (int i = 0; i < PiecesToFade.Count; i++) {
                    PiecesToFade[i].material.SetColor("_Color", colour);
                }

                yield return null;
            }

            // Pins the exact end colour, since the last frame's timeTaken rarely lands on maxTime.
            foreach (MeshRenderer mr in PiecesToFade) {
                mr.material.SetColor("_Color", new Color32(fadeAmount, fadeAmount, fadeAmount, 255));
            }
        }
    }

    /// <summary>
    /// Clearing the property block first stops any per-renderer overrides from hiding the shared
    /// glyph material.
    /// </summary>
    public void ActivateInstant() {
        for (int i = 0; i < PiecesToFade.Count; i++) {
            PiecesToFade[i].SetPropertyBlock(null);
            PiecesToFade[i].material = GlobalVariables.glyphMaterial;
            PiecesToFade[i].sharedMaterial = GlobalVariables.glyphMaterial;
        }

        pieceEnabled = true;
    }
    
    /// <summary>
    /// All pieces share GlobalVariables.fadeMaterial while fading in, so one colour change animates
    /// every piece at once.
    /// </summary>
    protected IEnumerator ActivatePieceCR(float maxTime = 1f) {
        if (!pieceEnabled) {
            foreach (MeshRenderer mr in PiecesToFade) {
                mr.material = GlobalVariables.fadeMaterial;
            }

            // Set before the first yield so a second call during the fade is ignored.
            pieceEnabled = true;

            // Only the first piece to start drives the shared material's colour; later pieces just
            // wait the same time and then swap to the glyph material.
            if (!GlobalVariables.fadeStarted) {
                Debug.Log("Starting fade...");
                GlobalVariables.fadeStarted = true;
                float timeTaken = 0f;

                while (timeTaken < maxTime) {
                    timeTaken += Time.deltaTime;

                    // Mathf.Min caps each channel at 255, because timeTaken / maxTime can pass 1
                    // on the last frame and the byte cast would otherwise wrap.
                    Color colour = new Color32((byte)Mathf.Min(255f, fadeAmount +
                        ((255 - fadeAmount) * Easing.easeInCubic(timeTaken / maxTime))),
                    (byte)Mathf.Min(255f, fadeAmount + ((255 - fadeAmount) * Easing.easeInCubic(timeTaken / maxTime))),
                        (byte)Mathf.Min(255f, fadeAmount + ((255 - fadeAmount) * Easing.easeInCubic(timeTaken / maxTime))),
                        255);
                    GlobalVariables.fadeMaterial.color = colour;
                    yield return null;
                }
            } else {
                float timeTaken = 0f;

                while (timeTaken < maxTime) {
                    timeTaken += Time.deltaTime;
                    yield return null;
                }
            }

            foreach (MeshRenderer mr in PiecesToFade) {
                mr.material = GlobalVariables.glyphMaterial;
                mr.sharedMaterial = GlobalVariables.glyphMaterial;
            }

            // Cleared by whichever piece finishes, so the next batch of activations can drive the
            // shared fade again.
            GlobalVariables.fadeStarted = false;
        }
    }

    public int TileX { get; set; }

    public int TileY { get; set; }

    public bool Click { get; set; }

    public bool Drag { get; set; }

    public int TileValue { get; set; }

    public PieceTypes PieceType { get; set; }

    public Vector3 VisibleLocation { get; set; }

    public Vector3 BaseLocation { get; set; }
}
