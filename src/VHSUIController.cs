using UnityEngine;

public class VHSUIController : MonoBehaviour
{
    public GameObject GlitchItem, CrossItem, VHSItem;
    public MeshRenderer Highlight, Cross1, Cross2;

    public float shake = 0.1f;

    public Material Selected, Disabled, Wall;
    Material Red, Green;
    Vector3 startPos;
    float timeCounter = 0;

    bool optionOn = false;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
 
    public void SetupVHSItem(bool optionOn)
    {
        this.optionOn = optionOn;
        // An on item hides the cross; an off item shows the cross and hides its VHS item.
        if (optionOn)
        {
            CrossItem.SetActive(false);
        }
        else
        {
            CrossItem.SetActive(true);
            VHSItem.SetActive(false);
        }
    }

    public void SelectItem(bool selected)
    {
        // Materials are fetched on first selection, not in Start.
        if (Red == null)
        {
            Red = GlobalVariables.GetColourMaterial(false, true, false, false, false);
            Green = GlobalVariables.GetColourMaterial(false, false, true, false, false);
        }

        if (selected)
        {
            // Selected on items highlight green with a disabled cross; off items turn
            // highlight and cross red.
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
            Highlight.material = Disabled;
            Cross1.material = Disabled;
            Cross2.material = Disabled;
        }
    }
}
