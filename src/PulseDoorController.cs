/*
 * A door tile that a button switches open or shut through the shared ActuateDoors event.
 * SetupPiece picks a glyph group from the tile value, decides from that value whether the door
 * starts closed or open, and subscribes ActuateDoor until the object is destroyed. An active door
 * fades its glyph and border colours in a coroutine. An inactive one switches at once through
 * SwitchDoorImmediate. Each switch moves TileValue by one within its pair and writes it back to
 * the grid, so the stored value itself records whether the door is open. CheckDoorOpen finishes
 * any fade that was cut short when the door is disabled or the application quits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PulseDoorController : InteractableController
{
    public GameObject BlockerParent;
    public GameObject[] GlyphParents;
    public MeshRenderer DoorPiece;
    public MeshRenderer BorderPiece;

    /// <summary>
    /// Renderers under the live glyph parent, filled in SetupPiece, that are recoloured during
    /// fades.
    /// </summary>
    private List<MeshRenderer> GlyphPieces;

    public Material LineMaterial;
    public GameObject LightsOffVersion;
    private GameObject LiveGlyphParent;

    /// <summary>
    /// Set while a fade runs, so ActuateDoor ignores further actuations until it ends.
    /// </summary>
    private bool actuating = false;
    private bool lightsOut;

    /// <summary>
    /// turningOff and turningOn mark which fade is running, so CheckDoorOpen can complete the right
    /// one.
    /// </summary>
    private bool turningOff;
    private bool turningOn;

    /// <summary>
    /// Set only for values 318 and 319; SwitchDoorImmediate uses it to let such doors open without
    /// a running fade-out.
    /// </summary>
    private bool secretOverride;
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public override void SetupPiece(int tileX, int tileY, bool drag, bool click, int tileValue, PieceTypes pieceType)
    {
        TileX = tileX;
        TileY = tileY;
        Click = false;
        Drag = false;
        PieceType = pieceType;
        TileValue = tileValue;

        // A new list on every call, so glyph renderers from a previous setup are not kept.
        GlyphPieces = new List<MeshRenderer>();
        // 318 and 319 pair with button 317; other values choose glyph groups by their last digit
        // as buttons do, so door 12 or 13 shares group 0 with button 11.
        if (tileValue == 318 || tileValue == 319)
        {
            GlyphParents[3].SetActive(true);
            GlyphParents[7].SetActive(true);
            GlyphParents[11].SetActive(true);
            LiveGlyphParent = GlyphParents[3];
            secretOverride = true;
        }
        else if ((tileValue - 1) % 10 < 3)
        {
            GlyphParents[0].SetActive(true);
            GlyphParents[4].SetActive(true);
            GlyphParents[8].SetActive(true);
            LiveGlyphParent = GlyphParents[0];
        }
        else if ((tileValue - 1) % 10 < 6)
        {
            GlyphParents[1].SetActive(true);
            GlyphParents[5].SetActive(true);
            GlyphParents[9].SetActive(true);
            LiveGlyphParent = GlyphParents[1];
        }
        else if ((tileValue - 1) % 10 < 9)
        {
            GlyphParents[2].SetActive(true);
            GlyphParents[6].SetActive(true);
            GlyphParents[10].SetActive(true);
            LiveGlyphParent = GlyphParents[2];
        }

        // Only the first parent of the chosen group becomes LiveGlyphParent; its renderers fade
        // and it is hidden when the door opens.
        foreach (var q in LiveGlyphParent.GetComponentsInChildren<MeshRenderer>())
        {
            GlyphPieces.Add(q);
        }

        // For example, 12 gives 11 % 10 % 3 = 1, so the door starts closed, while 13 gives 2 and
        // starts open. Opening 12 raises it to 13, and closing 13 lowers it to 12.
        if ((tileValue - 1) % 10 % 3 == 1)
        {
            SetDoor(false);
        }
        else
        {
            SetDoor(true);
        }

        // The subscription is not tied to OnEnable, so disabled doors still switch through the
        // immediate path.
        GlobalVariables.ActuateDoors += ActuateDoor;

        DeactivateInstant();
    }

    public void ActuateDoor(int actuator)
    {
        if (actuating)
            return;

        // Only the one or two values directly above the button's value respond; button 11 reaches
        // 12 and 13, but not 14.
        if (TileValue - actuator > 0 && TileValue - actuator < 3)
        {
            // A closed door (remainder 1) opens; any other door closes.
            if ((TileValue - 1) % 10 % 3 == 1)
            {
                if (isActiveAndEnabled)
                    StartCoroutine(TurnDoorOff(0.4f));
                else
                    SwitchDoorImmediate(false);

            }
            else
            {
                if (isActiveAndEnabled)
                    StartCoroutine(TurnDoorOn(0.4f));
                else
                    SwitchDoorImmediate(true);
            }
        }
    }

    private void SwitchDoorImmediate(bool on)
    {
        if (on)
        {
            DoorPiece.gameObject.SetActive(true);
            BorderPiece.gameObject.SetActive(true);
            LiveGlyphParent.SetActive(true);
            // Closing lowers the value back to the closed member of its pair and updates the grid
            // cell.
            --TileValue;
            GlobalVariables.SetTileAt(TileX, TileY, TileValue);
            GlobalVariables.CheckForFilterUpdate(TileX, TileY);
        }
        else
        {
            // An active door only opens at the end of its fade-out, so the value cannot step up
            // twice; an inactive door, and the 318/319 doors, open at once.
            if (turningOff || secretOverride || !isActiveAndEnabled)
            {
                ++TileValue;
                GlobalVariables.SetTileAt(TileX, TileY, TileValue);
                GlobalVariables.CheckForFilterUpdate(TileX, TileY);
                DoorPiece.gameObject.SetActive(false);
                BorderPiece.gameObject.SetActive(false);
                LiveGlyphParent.SetActive(false);
            }
        }
    }

    private IEnumerator TurnDoorOn(float fadeTime)
    {
        if (GlobalVariables.AC != null)
        {
            GlobalVariables.AC.PlayDoorOn();
        }
        // Closing switches the door at the start and then fades the glyphs in, the reverse of the
        // order used for opening.
        actuating = true;
        turningOn = true;
        SwitchDoorImmediate(true);
        // Hides the lights-off version, then reapplies the stored lights state; with the door now
        // closed it stays hidden.
        LightsOffVersion.SetActive(false);
        LightChangeEvent(lightsOut);
        float timeTaken = 0.0f;
        while (timeTaken < fadeTime)
        {
            timeTaken += Time.deltaTime;
            float per = timeTaken / fadeTime;
            foreach (var q in GlyphPieces)
            {
                // Mathf.Max keeps each channel at or above the line colour, so the glyphs never
                // fade darker than it.
                q.material.color = new Color(Mathf.Max(Easing.easeOutQuin(per), LineMaterial.color.r), Mathf.Max(Easing.easeOutCubic(per), LineMaterial.color.g), Mathf.Max(Easing.linear(per), LineMaterial.color.b));
            }
            BorderPiece.material.color = new Color(Mathf.Max(Easing.easeOutQuin(per), LineMaterial.color.r), Mathf.Max(Easing.easeOutCubic(per), LineMaterial.color.g), Mathf.Max(Easing.linear(per), LineMaterial.color.b));
            yield return null;
        }

        // After the fade, the per-renderer colour is dropped and the shared glyph material put
        // back.
        foreach (var q in GlyphPieces)
        {
            q.material = GlobalVariables.glyphMaterial;
            q.sharedMaterial = GlobalVariables.glyphMaterial;
        }
        BorderPiece.material = GlobalVariables.glyphMaterial;
        BorderPiece.sharedMaterial = GlobalVariables.glyphMaterial;
        actuating = false;
        turningOn = false;
    }

    private IEnumerator TurnDoorOff(float fadeTime)
    {
        if (GlobalVariables.AC != null)
        {
            GlobalVariables.AC.PlayDoorOff();
        }
        actuating = true;
        // Lets the closing SwitchDoorImmediate call at the end of this fade open the door.
        turningOff = true;
        float timeTaken = 0.0f;
        while (timeTaken < fadeTime)
        {
            timeTaken += Time.deltaTime;
            float per = timeTaken / fadeTime;
            foreach (var q in GlyphPieces)
            {
                // Each channel falls on its own curve but never below the line colour.
                q.material.color = new Color(Mathf.Max(1.0f - Easing.easeInQuin(per), LineMaterial.color.r), Mathf.Max(1.0f - Easing.easeInCubic(per), LineMaterial.color.g), Mathf.Max(1.0f - Easing.linear(per), LineMaterial.color.b));
            }
            BorderPiece.material.color = new Color(Mathf.Max(1.0f - Easing.easeInQuin(per), LineMaterial.color.r), Mathf.Max(1.0f - Easing.easeInCubic(per), LineMaterial.color.g), Mathf.Max(1.0f - Easing.linear(per), LineMaterial.color.b));
            yield return null;
        }
        foreach (var q in GlyphPieces)
        {
            q.material = LineMaterial;
            q.sharedMaterial = LineMaterial;
        }
        BorderPiece.material = LineMaterial;
        BorderPiece.sharedMaterial = LineMaterial;
        // The door opens only after the fade, then the lights-off version is shown if lights are
        // out.
        SwitchDoorImmediate(false);
        LightsOffVersion.SetActive(false);
        LightChangeEvent(lightsOut);
        actuating = false;
        turningOff = false;
    }

    private void OnDestroy()
    {
        // Balances the subscription made in SetupPiece.
        GlobalVariables.ActuateDoors -= ActuateDoor;
    }

    private void SetDoor(bool open)
    {
        // The blocker is always shown; only the door, border and live glyphs depend on whether the
        // door starts open.
        BlockerParent.SetActive(true);
        DoorPiece.gameObject.SetActive(!open);
        BorderPiece.gameObject.SetActive(!open);
        LiveGlyphParent.SetActive(!open);
    }

    private void OnDisable()
    {
        actuating = false;
        GlobalVariables.TriggerLights -= LightChangeEvent;
        GlobalVariables.CheckDoors -= CheckDoorOpen;
        // A fade stopped partway would leave the value and materials half-changed, so it is
        // completed here.
        CheckDoorOpen();
    }

    private void OnApplicationQuit()
    {
        CheckDoorOpen();
    }

    public void CheckDoorOpen()
    {
        // A fade-out that did not finish still opens the door and shows the lights-off version if
        // needed.
        if (turningOff)
        {
            SwitchDoorImmediate(false);
            LightsOffVersion.SetActive(false);
            LightChangeEvent(lightsOut);
            turningOff = false;
            foreach (var q in GlyphPieces)
            {
                q.material = LineMaterial;
                q.sharedMaterial = LineMaterial;
            }
            BorderPiece.material = LineMaterial;
            BorderPiece.sharedMaterial = LineMaterial;
        }
        else if (turningOn)
        {
            // A fade-in has already changed the value at its start, so only the glyph material is
            // restored.
            turningOn = false;
            foreach (var q in GlyphPieces)
            {
                q.material = GlobalVariables.glyphMaterial;
                q.sharedMaterial = GlobalVariables.glyphMaterial;
            }
            BorderPiece.material = GlobalVariables.glyphMaterial;
            BorderPiece.sharedMaterial = GlobalVariables.glyphMaterial;
        }
    }

    private void OnEnable()
    {
        GlobalVariables.TriggerLights += LightChangeEvent;
        GlobalVariables.CheckDoors += CheckDoorOpen;
    }

    public void LightChangeEvent(bool lightsOut)
    {
        this.lightsOut = lightsOut;
        if (lightsOut)
        {
            // The lights-off version appears only while the door piece is hidden, that is, while
            // the door is open.
            if (!DoorPiece.gameObject.activeSelf)
            {
                LightsOffVersion.SetActive(true);
            }
        }
        else
        {
            LightsOffVersion.SetActive(false);
        }
    }

    public override void PulseHit(byte pulse = 0)
    {
    }

    public override void ActivatePiece()
    {
        StartCoroutine(ActivatePieceCR(1.0f));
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
        StartCoroutine(DeactivatePieceCR(1.0f));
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
