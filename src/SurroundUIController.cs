using UnityEngine;

/// <summary>
/// One surround option on the second settings page: level 0, 1 or 2 shows that many surround
/// rings, and the selected level highlights green.
/// </summary>
public class SurroundUIController : MonoBehaviour
{
    public GameObject[] LevelItems;
    public MeshRenderer Highlight;
    public Material Disabled;
    Material Green;

    //SETUP UI
    public void SetupUIItem(int level)
    {
        // Item i shows only at level i or above, so level 0 shows just the first one.
        for (int i = 0; i < LevelItems.Length; i++)
        {
            LevelItems[i].SetActive(i <= level);
        }
    }

    //UI EVENTS
    public void SelectItem(bool selected)
    {
        if (Green == null)
        {
            Green = GlobalVariables.GetColourMaterial(false, false, true, false, false);
        }

        if (selected)
        {
            Highlight.material = Green;
        }
        else
        {
            Highlight.material = Disabled;
        }
    }
}
