/*
 * Shows one coloured glyph variant and applies the matching shared colour material to the listed
 * renderers.
 */
using UnityEngine;

public class GlyphController : MonoBehaviour
{
    public GameObject RedGlyph;
    public GameObject GreenGlyph;
    public GameObject BlueGlyph;
    public MeshRenderer[] PiecesToRecolour;


    public void RecolourGlyph(bool red, bool green, bool blue)
    {
        // Red wins over green, and blue is shown whenever neither red nor green is set, even with
        // all three false.
        if (red) RedGlyph.SetActive(true);
        else if (green) GreenGlyph.SetActive(true);
        else BlueGlyph.SetActive(true);

        Material mat = GlobalVariables.GetColourMaterial(false, red, green, blue, false);
        foreach (MeshRenderer r in PiecesToRecolour)
            r.material = mat;
    }

}
