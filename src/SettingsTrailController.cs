/*
 * Colours a glyph and its trail from a red, green and blue flag set, then stretches the trail and
 * blends its colour toward white as the glyph moves along x. SetupGlyph must run before
 * UpdateTrail, which uses the stored colour and slot index. UpdateTrail also writes its white
 * fraction to GlobalVariables.WhitePercent at that slot.
 */
using UnityEngine;

public class SettingsTrailController : MonoBehaviour
{
    public MeshRenderer trail;
    public GameObject RedGlyph;
    public GameObject GreenGlyph;
    public GameObject BlueGlyph;

    public MeshRenderer[] piecesToRecolour;

    int colourPos;
    Color32 fullColour;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    { }

    public void SetupGlyph(bool red, bool green, bool blue, int colourPos) {

        // A single material is assigned to the trail and every recoloured piece.
        Material mat = GlobalVariables.GetColourMaterial(false, red, green, blue, false);
        fullColour = GlobalVariables.GetRawColour(false, red, green, blue);
        this.colourPos = colourPos;

        RedGlyph.SetActive(red);
        GreenGlyph.SetActive(green);
        BlueGlyph.SetActive(blue);
        foreach (MeshRenderer mr in piecesToRecolour) 
        {
            mr.material = mat;
        }
        trail.material = mat;

        // Places the trail on the centre side of the glyph at 1.5 times its x scale; glyph at x -4
        // with scale 4 puts the trail at 2.
        if (transform.localPosition.x < 0) {
            trail.transform.localPosition = new Vector3(transform.localPosition.x + trail.transform.localScale.x * 1.5f, trail.transform.localPosition.y, trail.transform.localPosition.z);
        } else {
            trail.transform.localPosition = new Vector3(transform.localPosition.x - trail.transform.localScale.x * 1.5f, trail.transform.localPosition.y, trail.transform.localPosition.z);
        }

    }

    public void UpdateTrail(int distFromCenter) {

        transform.localPosition = new Vector3(distFromCenter, transform.localPosition.y, transform.localPosition.z);
        trail.transform.localScale = new Vector3(Mathf.Abs(distFromCenter), trail.transform.localScale.y, trail.transform.localScale.z);

        if (transform.localPosition.x < 0)
        {
            trail.transform.localPosition = new Vector3(transform.localPosition.x + trail.transform.localScale.x * 1.5f, trail.transform.localPosition.y, trail.transform.localPosition.z);
        } else {
            trail.transform.localPosition = new Vector3(transform.localPosition.x - trail.transform.localScale.x * 1.5f, trail.transform.localPosition.y, trail.transform.localPosition.z);
        }

        // Distance 2 gives 1 (white), 4 gives 0.5 and 6 gives 0 (pure colour); outside 2 to 6 the
        // value leaves the 0 to 1 range.
        float whitePer = 1 - (Mathf.Abs(distFromCenter) - 2) / 4.0f;
        GlobalVariables.WhitePercent[colourPos] = whitePer;

        // Writes the shared material, so the pieces using it change too; red glyph at whitePer 0.5
        // gives green 0 + 255 × 0.5 = 127.5, cast to 127.
        trail.sharedMaterial.color = new Color32((byte)(fullColour.r + (255 - fullColour.r) * whitePer), (byte)(fullColour.g + (255 - fullColour.g) * whitePer), (byte)(fullColour.b + (255 - fullColour.b) * whitePer), 255);
    }

    public void MoveToPos() {

    }
}
