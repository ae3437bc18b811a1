using UnityEngine;

public class LoseBarController : MonoBehaviour
{
    public Color32 goodColour;
    public Color32 badColour;

    private Material material;

    // Start is called before the first frame update
    void Start()
    {
        material = GetComponent<MeshRenderer>().material;
    }

    // Update is called once per frame
    void Update()
    {
        // A score of 50 gives full x scale; at 100 the bar is twice as wide.
        gameObject.transform.localScale = new Vector3(HJEMGlobalVariables.SCORE / 50f, 0.05f, 1f);
        // Colour moves from bad at score 0 to good at score 100; Lerp clamps, so scores past 100
        // stay good.
        material.color = Color32.Lerp(badColour, goodColour, HJEMGlobalVariables.SCORE / 100f);
    }
}
