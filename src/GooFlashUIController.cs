/*
 * Shows one on/off option as a 3D menu item: SetupGooFlashItem stores the option state and shows
 * the cross for off options, and SelectItem recolours the highlight and the two cross renderers
 * from that state.
 */
using UnityEngine;

public class GooFlashUIController : MonoBehaviour
{
    public float shake = 0.1f;
    public GameObject GlitchItem;
    public GameObject CrossItem;
    public GameObject GlitchQuad;
    public MeshRenderer Highlight;
    public MeshRenderer Cross1;
    public MeshRenderer Cross2;
    public Material Selected;
    public Material Disabled;
    public Material Wall;
    Material Red;
    Material Green;

    Vector3 startPos;
    float timeCounter = 0;
    bool optionOn;

    void Start()
    {
    }
    void Update()
    {

    }

    //SETUP UI
    public void SetupGooFlashItem(bool optionOn)
    {
        // Kept for SelectItem: on items highlight green, the others red with the cross shown.
        this.optionOn = optionOn;

        if (optionOn)
        {
            CrossItem.SetActive(false);
        }
        else
        {
            CrossItem.SetActive(true);
        }
    }

    //UI EVENTS
    public void SelectItem(bool selected)
    {
        // Red and Green are fetched from GlobalVariables on the first SelectItem call and reused
        // afterwards; both are assigned together, so checking Red alone covers both.
        if(Red == null)
        {
            Red = GlobalVariables.GetColourMaterial(false, true, false, false, false);
            Green = GlobalVariables.GetColourMaterial(false, false, true, false, false);
        }

        if(selected)
        {
            // A selected on option shows a green highlight with a dimmed cross, while a selected
            // off option turns highlight and cross red.
            if (optionOn)
            {
                Highlight.material = Green;
                Cross1.material = Disabled;
                Cross2.material = Disabled;
            }
            else
            {
                Highlight.material = Red;
                Cross1.material = Red;
                Cross2.material = Red;
            }
        }
        else
        {
            // When deselected, all three renderers fall back to Disabled whatever the option state.
            Highlight.material = Disabled;
            Cross1.material = Disabled;
            Cross2.material = Disabled;
        }
    }
}
