/*
 * Shows a receiver's power as a vertical bar that eases each frame toward a height proportional to
 * Power over targetPower, and can tint its listed quads with one colour.
 */
using UnityEngine;

public class ReceiverController : MonoBehaviour
{
    public GameObject RedGlyph;
    public GameObject GreenGlyth;
    public GameObject BlueGlyth;

    public GameObject PowerVisQuad;
    public GameObject[] QuadsToRecolour;

    public int maxPower;
    public int targetPower;

    public float maxVisSize;

    public int Power { get; set; }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Moves 25% of the remaining gap per frame; for example, Power 5, targetPower 10 and
        // maxVisSize 2 aim for a height of 1.
        PowerVisQuad.transform.localScale = new Vector3(0.05f, Mathf.Lerp(PowerVisQuad.transform.localScale.y, maxVisSize * ((float)Power / targetPower), 0.25f), 1.0f);
    }

    public void ChangeGlythColour(bool red, bool green, bool blue)
    {
    }

    private void ReColourGlyths(Color32 colour)
    {
        foreach (var q in QuadsToRecolour)
        {
            q.GetComponent<MeshRenderer>().material.color = colour;
        }
    }
}
