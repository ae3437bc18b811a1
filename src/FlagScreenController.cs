/*
 * Builds a flag-selection grid and keeps the chosen language in GlobalVariables.currLanguage.
 * Awake publishes the flag names as GlobalVariables.validLanguages and spawns the pointer, Start
 * lays out one sprite per flag, and Update bobs the pointer above the current flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlagScreenController : MonoBehaviour
{
    public SpriteRenderer EmptySprite;
    public GameObject FlagParent;

    public GameObject FlagPointer;
    private GameObject FlagPointerGO;
    private Vector3 BasePointerPosition;

    //  X Pos = 2 * (i%5)
    //  Y Pos = -2 * (ith floor)

    void Awake()
    {
        // Each language's identifier is the name of its flag sprite.
        string[] availableFlags = new string[Flags.Length];
        for (int i = 0; i < Flags.Length; i++)
            availableFlags[i] = Flags[i].name;
        GlobalVariables.validLanguages = new string[Flags.Length];
        availableFlags.CopyTo(GlobalVariables.validLanguages, 0);

        // The pointer sits one unit above the flag, so for language 7 it is at (4, -1): column 2,
        // row 1.
        BasePointerPosition = new Vector3(2 * (GlobalVariables.currLanguage % 5),
            -2 * Mathf.FloorToInt(GlobalVariables.currLanguage / 5) + 1, 0);
        FlagPointerGO = Instantiate(FlagPointer, FlagParent.transform);

    }

    private void Start()
    {
        for (int i = 0; i < Flags.Length; i++)
        {
            SpriteRenderer sr = Instantiate(EmptySprite, FlagParent.transform);
            sr.sprite = Flags[i];
            // Flags fill rows of five, 2 units apart horizontally and downward.
            sr.transform.localPosition = new Vector3(2 * (i % 5), -2 * Mathf.FloorToInt(i / 5), 0);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The sine bob moves the pointer up to 0.1 units from its base position.
        FlagPointerGO.transform.localPosition = BasePointerPosition + Vector3.up * (Mathf.Sin(Time.realtimeSinceStartup * 2) / 10);
    }

    public int GetFlagNumber(int x, int y)
    {
        // Example: (5, 3) becomes (2, 2), then (1, 1), giving index 6 and result 518; odd offsets
        // land between flags and return 0.
        x -= 3;
        y -= 1;
        if (x < 0 || x > 8) return 0;
        if (y < 0 || y > 10) return 0;

        if (x % 2 == 1) return 0;
        if (y % 2 == 1) return 0;

        x /= 2; y /= 2;

        int flagIndex = (y * 5 + x);

        if (flagIndex < 0 || flagIndex >= Flags.Length) return 0;

        // The 512 offset keeps flag 0 distinct from the 0 that means no flag.
        return flagIndex + 512;
    }


    public Sprite GetFlag()
    {
        return Flags[GlobalVariables.currLanguage];
    }

    public void SetFlagNumber(int language)
    {
        // FlagPointerGO is created in Awake, so this needs Awake to have run first.
        GlobalVariables.currLanguage = language;
        BasePointerPosition = new Vector3(2 * (GlobalVariables.currLanguage % 5),
            -2 * Mathf.FloorToInt(GlobalVariables.currLanguage / 5) + 1, 0);
        FlagPointerGO.transform.localPosition = BasePointerPosition + Vector3.up * (Mathf.Sin(Time.realtimeSinceStartup * 2) / 10);
    }



    public Sprite[] Flags;
}
