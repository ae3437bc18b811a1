using UnityEngine;

/// <summary>
/// Highlights a draggable item green when its option is on and red when it is not, and greys it when
/// not selected.
/// </summary>
public class DragClickController : MonoBehaviour
{
    public GameObject GlitchItem, CrossItem, MouseItem;
    public MeshRenderer Highlight, Cross1, Cross2;
    public Material Selected, Disabled, Wall;

    private Material Red, Green;
    public float shake = 0.1f;
    Vector3 startPos;
    private float timeCounter;
    private bool optionOn;

    // Start is called before the first frame update
    private void Start()
    {
    }
    

    // Update is called once per frame
    private void Update()
    {
    }


    public void SetupDragClickItem(bool optionOn)
    {
        this.optionOn = optionOn;
    }

    public void SelectItem(bool selected)
    {
        // The colour materials are fetched lazily on the first selection and cached for later
        // calls.
        if (Red == null)
        {
            Red = GlobalVariables.GetColourMaterial(false,
                red: true,
                green: false, blue: false);
            Green = GlobalVariables.GetColourMaterial(false,
                red: false,
                green: true, blue: false);
        }
        if (selected)
        {
            // optionOn comes from SetupDragClickItem and must be set before the first SelectItem
            // call to get the right colour.
            if (optionOn)
            {
                Highlight.material = Green;
                Cross1.material = Selected;
                Cross2.material = Selected;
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
