/*
 * Draws a triangular arrow above the play area and, after a delay, makes it pulse between the
 * background colour and one piece colour. Start builds the triangle and hides it by painting its
 * material in the background colour. Update counts time, and once delayTime has passed it moves a
 * blend value up to 1 and back to 0 at one unit per second.
 */
using UnityEngine;

public class ArrowController : MonoBehaviour
{
    public Material ArrowMaterial;
    public float delayTime = 15f;
    public int pieceColour = 1;

    private Material assignedMaterial;

    private bool towardPieceColour = true;
    private float countToDelay;
    private float lerpValue;
    // Start is called before the first frame update
    void Start()
    {
        RegularPolygonCreator polygonCreator = new RegularPolygonCreator("Arrow", 3, 0.5f, ArrowMaterial, HJEMGlobalVariables.pieceColours[pieceColour]);
        polygonCreator.gameObject.transform.position = new Vector2(0.0f, 9.5f);
        // Renderer.material gives this renderer its own material instance, so recolouring it
        // affects only this arrow.
        assignedMaterial = polygonCreator.gameObject.GetComponent<MeshRenderer>().material;
        assignedMaterial.color = HJEMGlobalVariables.BACKGROUND_COLOUR;
    }

    // Update is called once per frame
    void Update()
    {
        countToDelay += Time.deltaTime;

        // countToDelay is never reset, so once the delay has passed the pulse keeps running on
        // every frame.
        if (countToDelay >= delayTime)
        {
            if (towardPieceColour)
            {
                lerpValue += Time.deltaTime;
                assignedMaterial.color = Color32.Lerp(HJEMGlobalVariables.BACKGROUND_COLOUR, HJEMGlobalVariables.pieceColours[pieceColour], lerpValue);

                // lerpValue can overshoot 1, or drop below 0, by one frame's delta before the
                // direction flips; Color32.Lerp clamps t, so the colour just holds at its end
                // value.
                if (lerpValue >= 1)
                {
                    towardPieceColour = false;
                }
            }
            else
            {
                lerpValue -= Time.deltaTime;
                assignedMaterial.color = Color32.Lerp(HJEMGlobalVariables.BACKGROUND_COLOUR, HJEMGlobalVariables.pieceColours[pieceColour], lerpValue);
                if (lerpValue <= 0)
                {
                    towardPieceColour = true;
                }
            }
        }
    }
}
