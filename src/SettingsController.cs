/*
 * Builds a tile-based settings menu and keeps its controls in step with the game's global
 * settings. Awake scans Levels.SettingsMap row by row and instantiates a prefab under Root for
 * each known cell code, keeping the quality, volume, colour-slider, shake and glitch pieces in
 * lists and arrays. The public setters restyle those pieces by swapping materials, write values
 * into GlobalVariables, and mirror most changes to SettingsMenu2Controller. UpdateText loads
 * localised strings from LanguageFile and picks a font for the current language code, then has
 * Update resize the text background boxes over the next two frames. Root is shown or hidden
 * opposite FlagScreen and SettingsMenu2.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class SettingsController : MonoBehaviour
{
    public GameObject Root;
    public GameObject FlagScreen;
    public GameObject SettingsMenu2;

    public GameObject BackIcon;
    public GameObject Quality1;
    public GameObject Quality2;
    public GameObject Quality3;
    public GameObject Quality4;
    public GameObject MusicOff;
    public GameObject MusicMax;
    public GameObject SoundOff;
    public GameObject SoundMax;
    public GameObject VolumeBarPiece;
    public GameObject ScaleCentre;
    public GameObject ScalePiece;
    public GameObject ScaleTrailPiece;
    public GameObject ShakeUI;
    public GameObject GlitchUI;
    public GameObject EmptyFlag;
    public GameObject NextScreen;

    public Material LitMaterial;
    public Material DimmedMaterial;
    public Material[] ColourMaterials;

    public GameObject QualityDimmer;

    public GameObject[] Backgrounds;
    public TextMeshPro[] Texts;

    public TextAsset LanguageFile;
    public TMP_FontAsset TMPBasic;
    public TMP_FontAsset TMPSimpleChinese;
    public TMP_FontAsset TMPJapanese;
    public TMP_FontAsset TMPKorean;
    public TMP_FontAsset TMPThai;
    public TMP_FontAsset TMPArabic;
    public TMP_FontAsset TMPMixedCaps;

    private SpriteRenderer FlagSprite;

    /// <summary>
    /// Each volume bar's Y scale is this value times its 1-based order within its group, so bars
    /// grow left to right; for example, the third music bar gets 0.07778 × 3 ≈ 0.233.
    /// </summary>
    float volumeSizeStep = 0.07778f;
    /// <summary>
    /// Counters start at 1 and advance once per bar built, so sound and music bars are numbered
    /// independently.
    /// </summary>
    int soundStepNum = 1;
    int musicStepNum = 1;
    /// <summary>
    /// Filled in map scan order (row by row, then column), so the index here is the level number
    /// that SetQualityTo compares against.
    /// </summary>
    List<GameObject> QualityItems = new List<GameObject>();
    List<GameObject> MusicItems = new List<GameObject>();
    List<GameObject> SoundItems = new List<GameObject>();
    /// <summary>
    /// Only slots 1 to 6 are filled by BuildSettingsMenu; slots 0 and 7 stay null.
    /// </summary>
    SettingsTrailController[] ColourSliders = new SettingsTrailController[8];
    ShakeUIController[] ShakeUIControllers = new ShakeUIController[2];
    GlitchUIController[] GlitchUIControllers = new GlitchUIController[2];

    FlagScreenController flagScreenController;
    SettingsMenu2Controller settingsMenu2Controller;

    /// <summary>
    /// Frame countdown for resizing the text boxes. -1 means idle. UpdateText sets it to 2, and
    /// Update then calls UpdateBoxWidths while it is positive, on two frames (2→1→0).
    /// </summary>
    int boxWidthsDirty = -1;

    LanguageInfo langInfo = new LanguageInfo();
    /// <summary>
    /// True when the second screen's text is stale. ShowSettings2Screen clears it after refreshing,
    /// and SetLanguageTo sets it again.
    /// </summary>
    bool updateSecondScreen = true;

    void Awake()
    {
        GlobalVariables.colourMaterials = ColourMaterials;
        // The menu is built first so that QualityItems is populated before SetQualityTo highlights
        // the engine's current quality level.
        BuildSettingsMenu();

        // Strings are only parsed here; nothing is written to Texts until UpdateText runs.
        langInfo.CreateFromJSON(LanguageFile.text);

        SetQualityTo(QualitySettings.GetQualityLevel());

        flagScreenController = FlagScreen.GetComponent<FlagScreenController>();
        settingsMenu2Controller = SettingsMenu2.GetComponent<SettingsMenu2Controller>();
    }

    // Start is called before the first frame update
    void Start()
    {
        // Only Root stays visible at start; the other screens are shown through ShowFlagScreen and
        // ShowSettings2Screen.
        FlagScreen.SetActive(false);
        SettingsMenu2.SetActive(false);
        QualityDimmer.SetActive(false);
    }

    /// <summary>
    /// Loads the strings for the current language, chooses a matching font for every text, fills
    /// Texts by fixed index, and schedules a two-frame resize of the backgrounds.
    /// </summary>
    public void UpdateText()
    {
        Debug.Log("Settings text set to: " + GlobalVariables.GetCurrentLanguage());
        langInfo.SetLanguage(GlobalVariables.GetCurrentLanguage());

        // A language with fewer than 6 loaded strings is treated as incomplete, and the whole set
        // falls back to "GB". The dictionary lookups below throw if a key is missing.
        if (langInfo.LangStrings.Count < 6)
        {
            langInfo.SetLanguage("GB");
        }

        // Arabic strings are reshaped in place with ArabicFixer before assignment, because
        // TextMeshPro does not join or reorder Arabic letters itself.
        if (GlobalVariables.GetCurrentLanguage() == "AE")
        {
            UpdateFont(TMPArabic);

            langInfo.LangStrings["SETTINGS.QUALITY"] = ArabicSupport.ArabicFixer.Fix(langInfo.LangStrings["SETTINGS.QUALITY"]);
            langInfo.LangStrings["SETTINGS.EFFECTS"] = ArabicSupport.ArabicFixer.Fix(langInfo.LangStrings["SETTINGS.EFFECTS"]);
            langInfo.LangStrings["SETTINGS.GLITCH"] = ArabicSupport.ArabicFixer.Fix(langInfo.LangStrings["SETTINGS.GLITCH"]);
            langInfo.LangStrings["SETTINGS.SHAKE"] = ArabicSupport.ArabicFixer.Fix(langInfo.LangStrings["SETTINGS.SHAKE"]);
            langInfo.LangStrings["SETTINGS.VOLUMES"] = ArabicSupport.ArabicFixer.Fix(langInfo.LangStrings["SETTINGS.VOLUMES"]);
            langInfo.LangStrings["SETTINGS.CONTRAST"] = ArabicSupport.ArabicFixer.Fix(langInfo.LangStrings["SETTINGS.CONTRAST"]);
            langInfo.LangStrings["SETTINGS.BLOOM"] = ArabicSupport.ArabicFixer.Fix(langInfo.LangStrings["SETTINGS.BLOOM"]);
            langInfo.LangStrings["SETTINGS.FLASH"] = ArabicSupport.ArabicFixer.Fix(langInfo.LangStrings["SETTINGS.FLASH"]);
            langInfo.LangStrings["SETTINGS.VIDEO"] = ArabicSupport.ArabicFixer.Fix(langInfo.LangStrings["SETTINGS.VIDEO"]);
            langInfo.LangStrings["SETTINGS.DISTORTION"] = ArabicSupport.ArabicFixer.Fix(langInfo.LangStrings["SETTINGS.DISTORTION"]);
            langInfo.LangStrings["SETTINGS.SURROUND"] = ArabicSupport.ArabicFixer.Fix(langInfo.LangStrings["SETTINGS.SURROUND"]);
            langInfo.LangStrings["SETTINGS.INPUT"] = ArabicSupport.ArabicFixer.Fix(langInfo.LangStrings["SETTINGS.INPUT"]);
            langInfo.LangStrings["SETTINGS.CLICK1"] = ArabicSupport.ArabicFixer.Fix(langInfo.LangStrings["SETTINGS.CLICK1"]);
            langInfo.LangStrings["SETTINGS.CLICK2"] = ArabicSupport.ArabicFixer.Fix(langInfo.LangStrings["SETTINGS.CLICK2"]);
            langInfo.LangStrings["SETTINGS.DRAG1"] = ArabicSupport.ArabicFixer.Fix(langInfo.LangStrings["SETTINGS.DRAG1"]);
            langInfo.LangStrings["SETTINGS.DRAG2"] = ArabicSupport.ArabicFixer.Fix(langInfo.LangStrings["SETTINGS.DRAG2"]);
            langInfo.LangStrings["SETTINGS.MORE"] = ArabicSupport.ArabicFixer.Fix(langInfo.LangStrings["SETTINGS.MORE"]);
        }
        else if (GlobalVariables.GetCurrentLanguage() == "TH")
        {
            UpdateFont(TMPThai);
        }
        else if (GlobalVariables.GetCurrentLanguage() == "JP")
        {
            UpdateFont(TMPJapanese);
        }
        else if (GlobalVariables.GetCurrentLanguage() == "KR")
        {
            UpdateFont(TMPKorean);
        }
        else if (GlobalVariables.GetCurrentLanguage() == "CN")
        {
            UpdateFont(TMPSimpleChinese);
        }
        else if (GlobalVariables.GetCurrentLanguage() == "CN-TW")
        {
            // Traditional Chinese reuses the simplified Chinese font asset.
            UpdateFont(TMPSimpleChinese);
        }
        else if (GlobalVariables.GetCurrentLanguage() == "GR" ||
                 GlobalVariables.GetCurrentLanguage() == "BG" ||
                 GlobalVariables.GetCurrentLanguage() == "RU" ||
                 GlobalVariables.GetCurrentLanguage() == "UA")
        {
            UpdateFont(TMPMixedCaps);
        }
        else
        {
            UpdateFont(TMPBasic);
        }

        // The index-to-key mapping is fixed: Texts[9] reuses the EFFECTS string, 13 and 14 are
        // filled by UpdateExplainerText, and 15 and 16 share MORE. Texts therefore needs at least
        // 17 entries.
        Texts[0].text = langInfo.LangStrings["SETTINGS.QUALITY"];
        Texts[1].text = langInfo.LangStrings["SETTINGS.GLITCH"];
        Texts[2].text = langInfo.LangStrings["SETTINGS.SHAKE"];
        Texts[3].text = langInfo.LangStrings["SETTINGS.CONTRAST"];
        Texts[4].text = langInfo.LangStrings["SETTINGS.EFFECTS"];
        Texts[5].text = langInfo.LangStrings["SETTINGS.VOLUMES"];
        Texts[6].text = langInfo.LangStrings["SETTINGS.BLOOM"];
        Texts[7].text = langInfo.LangStrings["SETTINGS.FLASH"];
        Texts[8].text = langInfo.LangStrings["SETTINGS.VIDEO"];
        Texts[9].text = langInfo.LangStrings["SETTINGS.EFFECTS"];
        Texts[10].text = langInfo.LangStrings["SETTINGS.DISTORTION"];
        Texts[11].text = langInfo.LangStrings["SETTINGS.SURROUND"];
        Texts[12].text = langInfo.LangStrings["SETTINGS.INPUT"];
        Texts[15].text = Texts[16].text = langInfo.LangStrings["SETTINGS.MORE"];

        UpdateExplainerText();

        boxWidthsDirty = 2;
    }

    /// <summary>
    /// Fills the two explainer lines with click wording or drag wording, depending on
    /// GlobalVariables.DragClickDisabled.
    /// </summary>
    public void UpdateExplainerText()
    {
        // If no strings are loaded yet, it returns without touching the texts, so the key lookups
        // below are never reached.
        if (langInfo.LangStrings.Count == 0)
        {
            return;
        }

        if (GlobalVariables.DragClickDisabled)
        {
            Texts[13].text = langInfo.LangStrings["SETTINGS.CLICK1"];
            Texts[14].text = langInfo.LangStrings["SETTINGS.CLICK2"];
        }
        else
        {
            Texts[13].text = langInfo.LangStrings["SETTINGS.DRAG1"];
            Texts[14].text = langInfo.LangStrings["SETTINGS.DRAG2"];
        }
    }

    void UpdateFont(TMP_FontAsset fontAsset)
    {
        // Every entry in Texts gets the same font, so a language switch never leaves a mix of
        // fonts.
        foreach (TextMeshPro textMesh in Texts)
        {
            textMesh.font = fontAsset;
        }
    }

    /// <summary>
    /// Each Backgrounds[i] is paired with Texts[i], so Texts must be at least as long as
    /// Backgrounds. Width is the text's rendered width plus 0.3 padding, with a fixed height of
    /// 0.75; for example, a rendered width of 2.1 gives an X scale of 2.4.
    /// </summary>
    void UpdateBoxWidths()
    {
        // Decrementing first means the two calls scheduled by UpdateText end with the counter at
        // 0, which stops Update from calling again.
        boxWidthsDirty--;
        for (int i = 0; i < Backgrounds.Length; i++)
        {
            // A zero rendered width leaves the previous box scale unchanged.
            if (Texts[i].renderedWidth > 0)
            {
                Backgrounds[i].transform.localScale = new Vector3(Texts[i].renderedWidth + 0.3f, 0.75f, 1.0f);
            }
        }
    }

    void Update()
    {
        if (boxWidthsDirty > 0)
        {
            UpdateBoxWidths();
        }
    }

    /// <summary>
    /// Lights the first `level` music bars and dims the rest. Level 0 dims all bars, and a level at
    /// or above the bar count lights all of them; for example, level 3 with 8 bars lights indices 0
    /// to 2.
    /// </summary>
    public void SetMusicTo(int level)
    {
        for (int i = 0; i < MusicItems.Count; i++)
        {
            if (i < level)
            {
                MusicItems[i].GetComponent<MeshRenderer>().material = LitMaterial;
            }
            else
            {
                MusicItems[i].GetComponent<MeshRenderer>().material = DimmedMaterial;
            }
        }
    }

    /// <summary>
    /// Same fill rule as SetMusicTo, applied to the sound bars.
    /// </summary>
    public void SetSoundTo(int level)
    {
        for (int i = 0; i < SoundItems.Count; i++)
        {
            if (i < level)
            {
                SoundItems[i].GetComponent<MeshRenderer>().material = LitMaterial;
            }
            else
            {
                SoundItems[i].GetComponent<MeshRenderer>().material = DimmedMaterial;
            }
        }
    }

    /// <summary>
    /// Unlike the volume bars, only the single item whose index equals `level` is lit. Within each
    /// item, only child renderers tagged "FadeIn" change material; other children are left as they
    /// are. A level outside the list range dims every item.
    /// </summary>
    public void SetQualityTo(int level)
    {
        for (int i = 0; i < QualityItems.Count; i++)
        {
            if (i == level)
            {
                //Ensure all bits light up for selected setting
                MeshRenderer[] bits = QualityItems[i].GetComponentsInChildren<MeshRenderer>();

                for (int j = 0; j < bits.Length; j++)
                {
                    if (bits[j].transform.tag == "FadeIn")
                    {
                        bits[j].material = LitMaterial;
                    }
                }
            }
            else
            {
                MeshRenderer[] bits = QualityItems[i].GetComponentsInChildren<MeshRenderer>();

                for (int j = 0; j < bits.Length; j++)
                {
                    if (bits[j].transform.tag == "FadeIn")
                    {
                        bits[j].material = DimmedMaterial;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The mapping is inverted: level 2 gives the lowest bloom (1.0), level 1 gives 3.0, and any
    /// other value, including 0 or out-of-range levels, gives 5.0. The chosen level is then passed
    /// to the second menu so both screens agree.
    /// </summary>
    public void SetBloomTo(int level)
    {
        if (level == 2)
        {
            GlobalVariables.BloomSetting.intensity.value = 1.0f;
        }
        else if (level == 1)
        {
            GlobalVariables.BloomSetting.intensity.value = 3.0f;
        }
        else
        {
            GlobalVariables.BloomSetting.intensity.value = 5.0f;
        }

        settingsMenu2Controller.SetBloomTo(level);
    }

    /// <summary>
    /// Level 2 turns chromatic aberration off, level 1 gives 0.075, and anything else gives 0.15.
    /// The value is also stored in AberrationBase after it is set, and the level is mirrored to the
    /// second menu.
    /// </summary>
    public void SetAberationTo(int level)
    {
        if (level == 2)
        {
            GlobalVariables.AberrationSetting.intensity.value = 0.0f;
        }
        else if (level == 1)
        {
            GlobalVariables.AberrationSetting.intensity.value = 0.075f;
        }
        else
        {
            GlobalVariables.AberrationSetting.intensity.value = 0.15f;
        }

        GlobalVariables.AberrationBase = GlobalVariables.AberrationSetting.intensity.value;

        settingsMenu2Controller.SetAberationTo(level);
    }

    /// <summary>
    /// The level is stored through GlobalVariables first and then shown on the second menu.
    /// </summary>
    public void SetSurroundTo(int level)
    {
        GlobalVariables.SetSurroundLevel(level);

        settingsMenu2Controller.SetSurroundTo(level);
    }

    /// <summary>
    /// Returns to the main settings view by hiding both sub-screens.
    /// </summary>
    public void ResetSettingsScreens()
    {
        FlagScreen.SetActive(false);
        SettingsMenu2.SetActive(false);
        Root.SetActive(true);
    }

    /// <summary>
    /// Root and the flag screen are mutually exclusive; passing false closes the flag screen and
    /// brings Root back.
    /// </summary>
    public void ShowFlagScreen(bool enable = true)
    {
        FlagScreen.SetActive(enable);
        Root.SetActive(!enable);
    }

    /// <summary>
    /// Text is refreshed only on the first opening after start-up or after a language change;
    /// closing the screen never refreshes it.
    /// </summary>
    public void ShowSettings2Screen(bool enable = true)
    {
        if (updateSecondScreen && enable)
        {
            UpdateText();
            updateSecondScreen = false;
        }

        SettingsMenu2.SetActive(enable);   
        Root.SetActive(!enable);
    }

    /// <summary>
    /// Passes straight through to the flag screen's grid lookup.
    /// </summary>
    public int GetFlagTileVal(int x, int y)
    {
        return flagScreenController.GetFlagNumber(x, y);
    }

    /// <summary>
    /// Records the chosen flag, updates the flag icon and the main menu text, returns to Root, and
    /// marks the second screen's text stale for its next opening.
    /// </summary>
    public void SetLanguageTo(int language)
    {
        flagScreenController.SetFlagNumber(language);
        SetFlagIcon();
        UpdateText();
        ShowFlagScreen(false);
        updateSecondScreen = true;
    }

    /// <summary>
    /// Picks the slider by tile code: up to 65 → slot 1, 66–70 → slot 3, 71–75 → slot 2, 76–80 →
    /// slot 5, 81–85 → slot 4, anything higher → slot 6. Each scale band of ten codes is split in
    /// half between two sliders.
    /// </summary>
    public void SetColourTo(int tile, int tileLocX)
    {
        SettingsTrailController colourSlider;
        if (tile <= 65)
        {
            colourSlider = ColourSliders[1];
        }
        else if (tile <= 70)
        {
            colourSlider = ColourSliders[3];
        }
        else if (tile <= 75)
        {
            colourSlider = ColourSliders[2];
        }
        else if (tile <= 80)
        {
            colourSlider = ColourSliders[5];
        }
        else if (tile <= 85)
        {
            colourSlider = ColourSliders[4];
        }
        else
        {
            colourSlider = ColourSliders[6];
        }

        // The column is converted to an offset from the screen centre using integer division; for
        // example, a 16-tile-wide screen and tileLocX 10 give 10 − 8 = 2.
        colourSlider.UpdateTrail(tileLocX - GlobalVariables.screenWidthInTiles / 2);
    }

    /// <summary>
    /// Restores every slider from GlobalVariables.WhitePercent and does nothing while that is null.
    /// The lower slot of each pair maps p to floor(−6 + 4p), and the upper slot maps it to floor(6
    /// − 4p). For example, p = 0.5 gives −4 and 4, and p = 1 gives −2 and 2.
    /// </summary>
    public void SetAllColours()
    {
        if (GlobalVariables.WhitePercent != null)
        {
            ColourSliders[1].UpdateTrail(Mathf.FloorToInt(-6.0f + (GlobalVariables.WhitePercent[1] * 4.0f)));
            ColourSliders[3].UpdateTrail(Mathf.FloorToInt(6.0f + (GlobalVariables.WhitePercent[3] * -4.0f)));
            ColourSliders[2].UpdateTrail(Mathf.FloorToInt(-6.0f + (GlobalVariables.WhitePercent[2] * 4.0f)));
            ColourSliders[5].UpdateTrail(Mathf.FloorToInt(6.0f + (GlobalVariables.WhitePercent[5] * -4.0f)));
            ColourSliders[4].UpdateTrail(Mathf.FloorToInt(-6.0f + (GlobalVariables.WhitePercent[4] * 4.0f)));
            ColourSliders[6].UpdateTrail(Mathf.FloorToInt(6.0f + (GlobalVariables.WhitePercent[6] * -4.0f)));
        }
    }

    /// <summary>
    /// Index 0 of each pair was built as the "false" item and index 1 as the "true" item. Exactly
    /// one of each pair is selected to match the global flag, and the second menu then syncs itself
    /// from this controller.
    /// </summary>
    public void SetBinaryOptions()
    {
        if (GlobalVariables.CameraShakeEnabled)
        {
            ShakeUIControllers[0].SelectItem(false);
            ShakeUIControllers[1].SelectItem(true);
        }
        else
        {
            ShakeUIControllers[0].SelectItem(true);
            ShakeUIControllers[1].SelectItem(false);
        }

        if (GlobalVariables.GlitchEnabled)
        {
            GlitchUIControllers[0].SelectItem(false);
            GlitchUIControllers[1].SelectItem(true);
        }
        else
        {
            GlitchUIControllers[0].SelectItem(true);
            GlitchUIControllers[1].SelectItem(false);
        }

        settingsMenu2Controller.SetBinaryOptions(this);
    }

    public void SetFlagIcon()
    {
        // FlagSprite is assigned only if the map contains a cell with code 10; without one, this
        // dereferences null.
        FlagSprite.sprite = flagScreenController.GetFlag();
    }

    /// <summary>
    /// Walks the grid row by row and instantiates the prefab for each recognised cell code under
    /// Root. Pieces that later need restyling are recorded in order as they are found. Unrecognised
    /// codes produce no object.
    /// </summary>
    void BuildSettingsMenu()
    {
        Vector3 pos = Vector3.zero;

        GameObject piece;

        int numRows = Levels.SettingsMap.GetLength(0);
        int numCols = Levels.SettingsMap.GetLength(1);

        for (int i = 0; i < numRows; i++)
        {
            for (int j = 0; j < numCols; j++)
            {
                // Column 7 and row 7 land at the origin, and rows go downward; for example, cell
                // (0,0) is placed at (−7, 7). A z of −0.2 places pieces slightly toward the
                // camera.
                pos.x = j - 7;
                pos.y = 7 - i;
                pos.z = -0.2f;

                int item = Levels.SettingsMap[i, j];

                if (item == 2)
                {
                    piece = Instantiate(BackIcon, Root.transform);
                }
                else if (item == 111)
                {
                    piece = Instantiate(ShakeUI, Root.transform);
                    // If the map held more than one cell with this code, each later cell would
                    // overwrite this slot.
                    ShakeUIControllers[0] = piece.GetComponent<ShakeUIController>();
                    ShakeUIControllers[0].SetupShakeItem(false);
                }
                else if (item == 112)
                {
                    piece = Instantiate(ShakeUI, Root.transform);
                    ShakeUIControllers[1] = piece.GetComponent<ShakeUIController>();
                    ShakeUIControllers[1].SetupShakeItem(true);
                }
                else if (item == 113)
                {
                    piece = Instantiate(NextScreen, Root.transform);
                }
                else if (item == 6)
                {
                    piece = Instantiate(GlitchUI, Root.transform);
                    GlitchUIControllers[0] = piece.GetComponent<GlitchUIController>();
                    GlitchUIControllers[0].SetupGlitchItem(false);
                }
                else if (item == 8)
                {
                    piece = Instantiate(GlitchUI, Root.transform);
                    GlitchUIControllers[1] = piece.GetComponent<GlitchUIController>();
                    GlitchUIControllers[1].SetupGlitchItem(true);
                }
                else if (item == 7)
                {
                    piece = Instantiate(ScaleCentre, Root.transform);
                }
                else if (item == 10)
                {
                    piece = Instantiate(EmptyFlag, Root.transform);
                    FlagSprite = piece.GetComponent<SpriteRenderer>();
                }
                else if (item == 15)
                {
                    piece = Instantiate(Quality1, Root.transform);
                    QualityItems.Add(piece);
                }
                else if (item == 16)
                {
                    piece = Instantiate(Quality2, Root.transform);
                    QualityItems.Add(piece);
                }
                else if (item == 17)
                {
                    piece = Instantiate(Quality3, Root.transform);
                    QualityItems.Add(piece);

                }
                else if (item == 18)
                {
                    piece = Instantiate(Quality4, Root.transform);
                    QualityItems.Add(piece);

                }
                else if (item == 22)
                {
                    piece = Instantiate(MusicOff, Root.transform);
                }
                else if (item == 24)
                {
                    piece = Instantiate(MusicMax, Root.transform);
                }
                else if (item == 32)
                {
                    piece = Instantiate(SoundOff, Root.transform);
                }
                else if (item == 34)
                {
                    piece = Instantiate(SoundMax, Root.transform);
                }
                else if (item > 40 && item < 50)
                {
                    piece = Instantiate(VolumeBarPiece, Root.transform);
                    piece.transform.localScale = new Vector3(0.7f, volumeSizeStep * musicStepNum, 1.0f);
                    musicStepNum++;
                    MusicItems.Add(piece);
                }
                else if (item > 50 && item < 60)
                {
                    piece = Instantiate(VolumeBarPiece, Root.transform);
                    piece.transform.localScale = new Vector3(0.7f, volumeSizeStep * soundStepNum, 1.0f);
                    soundStepNum++;
                    SoundItems.Add(piece);
                }
                else if (item > 60 && item <= 70)
                {
                    piece = Instantiate(ScalePiece, Root.transform);

                    if (item == 61)
                    {
                        ColourSliders[1] = Instantiate(ScaleTrailPiece, Root.transform).GetComponent<SettingsTrailController>();
                        ColourSliders[1].gameObject.transform.localPosition = pos;
                        ColourSliders[1].SetupGlyph(true, false, false, 1);
                    }
                    else if (item == 70)
                    {
                        ColourSliders[3] = Instantiate(ScaleTrailPiece, Root.transform).GetComponent<SettingsTrailController>();
                        ColourSliders[3].gameObject.transform.localPosition = pos;
                        ColourSliders[3].SetupGlyph(true, true, false, 3);
                    }
                }
                else if (item > 70 && item <= 80)
                {
                    piece = Instantiate(ScalePiece, Root.transform);

                    if (item == 71)
                    {
                        ColourSliders[2] = Instantiate(ScaleTrailPiece, Root.transform).GetComponent<SettingsTrailController>();
                        ColourSliders[2].gameObject.transform.localPosition = pos;
                        ColourSliders[2].SetupGlyph(false, true, false, 2);
                    }
                    else if (item == 80)
                    {
                        ColourSliders[5] = Instantiate(ScaleTrailPiece, Root.transform).GetComponent<SettingsTrailController>();
                        ColourSliders[5].gameObject.transform.localPosition = pos;
                        ColourSliders[5].SetupGlyph(true, false, true, 5);
                    }
                }
                else if (item > 80 && item <= 90)
                {
                    piece = Instantiate(ScalePiece, Root.transform);

                    if (item == 81)
                    {
                        ColourSliders[4] = Instantiate(ScaleTrailPiece, Root.transform).GetComponent<SettingsTrailController>();
                        ColourSliders[4].gameObject.transform.localPosition = pos;
                        ColourSliders[4].SetupGlyph(false, false, true, 4);
                    }
                    else if (item == 90)
                    {
                        ColourSliders[6] = Instantiate(ScaleTrailPiece, Root.transform).GetComponent<SettingsTrailController>();
                        ColourSliders[6].gameObject.transform.localPosition = pos;
                        ColourSliders[6].SetupGlyph(false, true, true, 6);
                    }
                }
                else
                {
                    piece = null;
                }

                // Trail sliders are positioned inside their own branch; this step places only the
                // main piece.
                if (piece != null)
                {
                    piece.transform.localPosition = pos;
                }
            }
        }
    }
}
