/*
 * Builds the second settings page from a tile map and keeps its controls showing the current
 * settings. Awake spawns one prefab per map code under Root and records the bloom, aberration, goo
 * flash, VHS, drag-click and surround items in lists or fixed slots. The Set methods then mark the
 * chosen option by swapping materials or calling SelectItem. Update makes the goo material flash
 * brighter every two seconds and then ease back to the base colour.
 */
using System.Collections.Generic;
using UnityEngine;

public class SettingsMenu2Controller : MonoBehaviour
{
    public GameObject Root;
    public GameObject BackIcon;


    [Header("GridItems")]

    public GameObject Bloom0;
    public GameObject Bloom1;
    public GameObject Bloom2;
    public GameObject GooFlashUI;
    public GameObject VHSUI;
    public GameObject Aberation0;
    public GameObject Aberation1;
    public GameObject Aberation2;
    public GameObject DblClick;
    public GameObject DragClick;
    public GameObject SurroundUI;
    public GameObject NextScreen;

    public Material LitMaterial;
    public Material DimmedMaterial;

    /// <summary>
    /// A shared material: Awake sets its base _GooColour and Update animates that property.
    /// </summary>
    public Material gooterial;

    public Material[] ColourMaterials;

    /// <summary>
    /// Items are added in map scan order, row by row and left to right. SetBloomTo and
    /// SetAberationTo use that order to map each item to a level.
    /// </summary>
    private List<GameObject> BloomItems = new List<GameObject>();
    private List<GameObject> AberationItems = new List<GameObject>();
    /// <summary>
    /// In the goo flash, VHS and drag-click pairs, index 0 is the disabled choice and index 1 the
    /// enabled one. Surround has three slots, for levels 0 to 2.
    /// </summary>
    private GooFlashUIController[] GooFlashControllers = new GooFlashUIController[2];
    private VHSUIController[] VHSUIControllers = new VHSUIController[2];
    private DragClickController[] DragClickControllers = new DragClickController[2];
    private SurroundUIController[] SurroundUIControllers = new SurroundUIController[3];
    public GameObject clickExplain;
    private Clickx2ExplanationController clickExplainController;

    private float timeSinceLastFlash;

    private void Awake()
    {
        BuildSettingsMenu2();

        gooterial.SetColor("_GooColour", GlobalVariables.baseZoneColours[6]);

        clickExplainController = clickExplain.GetComponent<Clickx2ExplanationController>();
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        timeSinceLastFlash += Time.deltaTime;
        // Every two seconds the colour jumps 40 higher per channel, unless goo flash is turned
        // off. The timer resets either way.
        if (timeSinceLastFlash >= 2)
        {
            if(!GlobalVariables.GooFlashDisabled)
            {
                Color32 curCol = GlobalVariables.baseZoneColours[6];
                // Each channel stops at 255, so a channel above 215 flashes full instead of wrapping.
                gooterial.SetColor("_GooColour", new Color32((byte)Mathf.Min(curCol.r + 40, 255), (byte)Mathf.Min(curCol.g + 40, 255), (byte)Mathf.Min(curCol.b + 40, 255), 255));
            }
            timeSinceLastFlash = 0f;
        }
        // This runs every frame and eases the colour back toward the base zone colour, so each
        // flash fades over the frames that follow.
        gooterial.SetColor("_GooColour", Easing.CorrectedLerp(gooterial.GetColor("_GooColour"), GlobalVariables.baseZoneColours[6], 0.2f, Time.deltaTime));
    }

    /// <summary>
    /// Lights the FadeIn meshes of the item whose reversed index matches the level and dims the
    /// FadeIn meshes of all other items; untagged meshes are not changed. Example with three items:
    /// level 0 lights item 2, and level 2 lights item 0.
    /// </summary>
    public void SetBloomTo(int level)
    {
        for(int i = 0; i < BloomItems.Count; i++)
        {
            if((2 - i) == level)
            {
                foreach(MeshRenderer mr in BloomItems[i].GetComponentsInChildren<MeshRenderer>())
                {
                    if(mr.transform.tag == "FadeIn")
                    {
                        mr.material = LitMaterial;
                    }
                }
            }
            else
            {
                foreach (MeshRenderer mr in BloomItems[i].GetComponentsInChildren<MeshRenderer>())
                {
                    if (mr.transform.tag == "FadeIn")
                    {
                        mr.material = DimmedMaterial;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same selection as SetBloomTo, but the chosen item's FadeIn meshes take ColourMaterials in
    /// child order. ColourMaterials therefore needs at least as many entries as that item has
    /// FadeIn meshes.
    /// </summary>
    public void SetAberationTo(int level)
    {
        for(int i = 0; i < AberationItems.Count; i++)
        {
            if((2 - i) == level)
            {
                int colourIndex = 0;
                foreach (MeshRenderer mr in AberationItems[i].GetComponentsInChildren<MeshRenderer>())
                {
                    if (mr.transform.tag == "FadeIn")
                    {
                        mr.material = ColourMaterials[colourIndex++];
                    }
                }
            }
            else
            {
                foreach (MeshRenderer mr in AberationItems[i].GetComponentsInChildren<MeshRenderer>())
                {
                    if (mr.transform.tag == "FadeIn")
                    {
                        mr.material = DimmedMaterial;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clears every surround item and then selects one. The level must be 0 to 2, and all three
    /// slots must have been filled by the build, or the index or the call throws.
    /// </summary>
    public void SetSurroundTo(int level)
    {
        foreach(var ui in SurroundUIControllers)
        {
            ui.SelectItem(false);
        }
        SurroundUIControllers[level].SelectItem(true);
    }

    /// <summary>
    /// The goo flash and VHS pairs follow their flags. For drag-click, both branches also move the
    /// explainer and ask the given SettingsController to refresh its text.
    /// </summary>
    public void SetBinaryOptions(SettingsController controller)
    {
        if (GlobalVariables.GooFlashDisabled)
        {
            GooFlashControllers[0].SelectItem(true);
            GooFlashControllers[1].SelectItem(false);
        }
        else
        {
            GooFlashControllers[0].SelectItem(false);
            GooFlashControllers[1].SelectItem(true);
        }

        if (GlobalVariables.VHSDisabled)
        {
            VHSUIControllers[0].SelectItem(true);
            VHSUIControllers[1].SelectItem(false);
        }
        else
        {
            VHSUIControllers[0].SelectItem(false);
            VHSUIControllers[1].SelectItem(true);
        }

        if (GlobalVariables.DragClickDisabled)
        {
            DragClickControllers[0].SelectItem(true);
            DragClickControllers[1].SelectItem(false);
            MoveClickExplainer();
            controller.UpdateExplainerText();
        }
        else
        {
            DragClickControllers[0].SelectItem(false);
            DragClickControllers[1].SelectItem(true);
            MoveClickExplainer();
            controller.UpdateExplainerText();
        }
    }

    private void MoveClickExplainer()
    {
        // The explainer goes to x -5.1 when drag-click is off and to 5.1 when it is on, and its
        // joining line is updated to match.
        if(GlobalVariables.DragClickDisabled)
        {
            clickExplain.transform.localPosition = new Vector2(-5.1f, -3.0f);
            clickExplainController.UpdateJoiningLine(true);
        }
        else
        {
            clickExplain.transform.localPosition = new Vector2(5.1f, -3.0f);
            clickExplainController.UpdateJoiningLine(false);
        }
    }

    /// <summary>
    /// Walks the map row by row and spawns a prefab under Root for each known code; unknown codes
    /// spawn nothing. Cell (x, y) goes to local (x - 7, 7 - y, -0.2), so column 7 is centred and
    /// row 0 is at the top. For example, cell (10, 3) lands at (3, 4).
    /// </summary>
    private void BuildSettingsMenu2()
    {
        Vector3 targetPos = Vector3.zero;
        GameObject toSpawn;
        for (int y = 0; y < Levels.SettingsMap.GetLength(0); y++)
        {
            for (int x = 0; x < Levels.SettingsMap.GetLength(1); x++)
            {
                targetPos.x = x - 7;
                targetPos.y = 7 - y;
                targetPos.z = -0.2f;
                switch (Levels.SettingsMap2[y, x])
                {
                    case 2:
                        toSpawn = Instantiate(BackIcon, Root.transform);
                        break;

                    case 11:
                        toSpawn = Instantiate(Bloom0, Root.transform);
                        BloomItems.Add(toSpawn);
                        break;
                    case 12:
                        toSpawn = Instantiate(Bloom1, Root.transform);
                        BloomItems.Add(toSpawn);
                        break;
                    case 13:
                        toSpawn = Instantiate(Bloom2, Root.transform);
                        BloomItems.Add(toSpawn);
                        break;

                    // Codes 21 and 23 fill goo flash slots 0 and 1, and each passes its slot's
                    // enabled state to SetupGooFlashItem.
                    case 21:
                        toSpawn = Instantiate(GooFlashUI, Root.transform);
                        GooFlashControllers[0] = toSpawn.GetComponent<GooFlashUIController>();
                        GooFlashControllers[0].SetupGooFlashItem(false);
                        break;
                    case 23:
                        toSpawn = Instantiate(GooFlashUI, Root.transform);
                        GooFlashControllers[1] = toSpawn.GetComponent<GooFlashUIController>();
                        GooFlashControllers[1].SetupGooFlashItem(true);
                        break;

                    case 25:
                        toSpawn = Instantiate(VHSUI, Root.transform);
                        VHSUIControllers[0] = toSpawn.GetComponent<VHSUIController>();
                        VHSUIControllers[0].SetupVHSItem(false);
                        break;
                    case 27:
                        toSpawn = Instantiate(VHSUI, Root.transform);
                        VHSUIControllers[1] = toSpawn.GetComponent<VHSUIController>();
                        VHSUIControllers[1].SetupVHSItem(true);
                        break;

                    case 26:
                        toSpawn = Instantiate(DblClick, Root.transform);
                        DragClickControllers[0] = toSpawn.GetComponent<DragClickController>();
                        DragClickControllers[0].SetupDragClickItem(true);
                        break;
                    case 28:
                        toSpawn = Instantiate(DragClick, Root.transform);
                        DragClickControllers[1] = toSpawn.GetComponent<DragClickController>();
                        DragClickControllers[1].SetupDragClickItem(true);
                        break;

                    // Surround codes are not in slot order: 33 fills slot 0, 38 fills slot 1 and
                    // 31 fills slot 2, and each is set up with its slot number.
                    case 31:
                        toSpawn = Instantiate(SurroundUI, Root.transform);
                        SurroundUIControllers[2] = toSpawn.GetComponent<SurroundUIController>();
                        SurroundUIControllers[2].SetupUIItem(2);
                        break;
                    case 33:
                        toSpawn = Instantiate(SurroundUI, Root.transform);
                        SurroundUIControllers[0] = toSpawn.GetComponent<SurroundUIController>();
                        SurroundUIControllers[0].SetupUIItem(0);
                        break;

                    case 35:
                        toSpawn = Instantiate(Aberation0, Root.transform);
                        AberationItems.Add(toSpawn);
                        break;
                    case 36:
                        toSpawn = Instantiate(Aberation1, Root.transform);
                        AberationItems.Add(toSpawn);
                        break;
                    case 37:
                        toSpawn = Instantiate(Aberation2, Root.transform);
                        AberationItems.Add(toSpawn);
                        break;

                    case 38:
                        toSpawn = Instantiate(SurroundUI, Root.transform);
                        SurroundUIControllers[1] = toSpawn.GetComponent<SurroundUIController>();
                        SurroundUIControllers[1].SetupUIItem(1);
                        break;

                    case 113:
                        toSpawn = Instantiate(NextScreen, Root.transform);
                        // Toggles the arrow away from the direction set on the prefab.
                        toSpawn.GetComponent<NextScreenUI>().flipOrientation();
                        break;

                    default:
                        toSpawn = null;
                        break;
                }
                // Only objects that were spawned get positioned, since default codes leave toSpawn
                // null.
                if (toSpawn != null)
                {
                    toSpawn.transform.localPosition = targetPos;
                }
            }
        }
    }
}
