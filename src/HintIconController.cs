/*
 * Runs the hint icon. It shows a question mark when HintSystem has a new hint for the current
 * screen, a cross when it has none, and a broken graphic from game phase 10 on. GiveHint takes a
 * hint and starts a countdown of HintDelay, shown by a shrinking TimerQuad. When the countdown
 * ends, Update recomputes CanHint and plays an effect and a sound. FadeIn and FadeOut bring the
 * icon's meshes in through black to white and back. Reaching or having visited certain screens
 * advances HintSystem's state. The DisableUI event shifts the whole icon in depth.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HintIconController : MonoBehaviour
{
    public GameObject Root;
    
    /// <summary>
    /// Three mesh groups. White parts fade to full white, black parts fade in as a backing, and
    /// grey parts fade to lineColor.
    /// </summary>
    public MeshRenderer[] FadeToWhite;
    public MeshRenderer[] FadeToBlack;
    public MeshRenderer[] FadeToGrey;

    public GameObject TimerQuad;

    public GameObject QuestionMark;
    public GameObject Cross;
    public GameObject Broken;

    public ParticleSystem ActivateEffect;

    /// <summary>
    /// True while a new hint may be requested. It is cleared by GiveHint and by any status check
    /// that finds no new hint.
    /// </summary>
    public bool CanHint;

    public ButtonPromptController ButtonPrompt;

    /// <summary>
    /// True while FadeIn is running, so OnEnable and OnDisable can snap white parts to their final
    /// colour if the fade is cut off.
    /// </summary>
    bool FadeNotDone = false;

    /// <summary>
    /// -99 marks the first frame, a positive value is the remaining countdown, and 0 means idle.
    /// </summary>
    float timeToHint = -99;
    float percent;

    /// <summary>
    /// Taken from the first grey part in Awake, before it is cleared, so FadeToGrey must not be
    /// empty.
    /// </summary>
    Color lineColor;

    void Awake()
    {
        lineColor = FadeToGrey[0].material.color;
        foreach (MeshRenderer m in FadeToWhite)
        {
            // Alpha 1 of 255 makes the white parts start as almost transparent black, hidden until
            // FadeIn enables them.
            m.material.color = new Color32(0, 0, 0, 1);
            m.gameObject.SetActive(false);
        }

        foreach (MeshRenderer m in FadeToBlack)
        {
            m.material.color = new Color32(0, 0, 0, 0);
        }

        foreach (MeshRenderer m in FadeToGrey)
        {
            m.material.color = new Color32(0, 0, 0, 0);
        }

        Cross.SetActive(false);

        // From phase 10 on the question mark stays hidden, matching CheckHintStatus.
        if (GlobalVariables.CurrentGamePhase > 9)
            QuestionMark.SetActive(false);

        TimerQuad.SetActive(false);

    }

    // Start is called before the first frame update
    void Start()
    {
        GlobalVariables.DisableUI += DisableUI;
        // Applies a DisableUI state that was already set before this object subscribed.
        if (GlobalVariables.DisableUIToggle) DisableUI(true);

        // The prompt stays hidden until FadeIn is called with activateIcon.
        ButtonPrompt.gameObject.SetActive(false);

        
    }

    // Update is called once per frame
    void Update()
    {
        if (timeToHint >= 0)
        {
            if (timeToHint == 0)
                return;

            timeToHint -= Time.deltaTime;
            // percent is the fraction of HintDelay still remaining.
            percent = timeToHint / GlobalVariables.HintDelay;
            TimerQuad.transform.localScale = new Vector3(1, percent, 0);
            // Keeps the top edge fixed at 0.5. At percent 0.5, for example, the height is 0.5 and
            // the centre 0.25, so the bar spans 0 to 0.5 and shrinks upward.
            TimerQuad.transform.localPosition = new Vector3(0, 0.5f - TimerQuad.transform.localScale.y / 2f, -0.1f);
        }
        else
        {
            // Whatever CanHint is, the timer ends up hidden.
            if(!CanHint)
                TimerQuad.SetActive(true);
            TimerQuad.SetActive(false);
            // Reached once the countdown goes below zero, or on the first frame while the value is
            // still -99. It refreshes CanHint for the current screen (never raised from game phase
            // 10 on) and then parks timeToHint at 0.
            CanHint = GlobalVariables.CurrentGamePhase <= 9 && HintSystem.IsNewHint(GlobalVariables.currentScreenX, GlobalVariables.currentScreenY);
            // The effect and sound play only when a countdown has just run out, not on the first
            // frame from -99.
            if(timeToHint > -99)
            {
                ActivateEffect.Play();
                GlobalVariables.AC.PlayHintActive();
            }
            timeToHint = 0;
        }
    }

    public void SetButtonText(string text, bool changeFontSize = true)
    {
        if (ButtonPrompt != null && ButtonPrompt.gameObject != null)
        {
            ButtonPrompt.SetTextString(text, changeFontSize);
        }
    }

    public void ButtonClicked()
    {
        if (ButtonPrompt != null && ButtonPrompt.gameObject != null)
        {
            ButtonPrompt.FadeToBlack();
        }
    }

    /// <summary>
    /// Sets the icons for the current screen and ends by checking for a screen-based hint update. A
    /// value of -99 still counts as no running countdown, so updateCanHint can refresh CanHint on
    /// the first frame. While a countdown runs, CanHint is not raised.
    /// </summary>
    public void CheckHintStatus(bool updateCanHint = false)
    {
        if (GlobalVariables.CurrentGamePhase > 9)
        {
            QuestionMark.SetActive(false);
            Cross.SetActive(false);
            CanHint = false;
        }
        else
        {
            Broken.SetActive(false);
            if (HintSystem.IsNewHint(GlobalVariables.currentScreenX, GlobalVariables.currentScreenY))
            {
                QuestionMark.SetActive(true);
                Cross.SetActive(false);
                if(updateCanHint && timeToHint <= 0)
                    CanHint = HintSystem.IsNewHint(GlobalVariables.currentScreenX, GlobalVariables.currentScreenY);
            }
            else
            {
                QuestionMark.SetActive(false);
                Cross.SetActive(true);
                CanHint = false;
            }
        }

        CheckScreenUpdate();
    }

    /// <summary>
    /// Hides both hint icons and grows the broken graphic over 0.5 s.
    /// </summary>
    public void TesseractHit()
    {
        QuestionMark.SetActive(false);
        Cross.SetActive(false);
        StartCoroutine(ShowDamage());
    }

    IEnumerator ShowDamage(float totalTime = 0.5f)
    {
        Broken.transform.localScale = new Vector3(0, 0, 1);
        Broken.SetActive(true);
        float percent = 0;
        float timeTaken = 0;
        while (percent < 1)
        {
            timeTaken += Time.deltaTime;
            percent = timeTaken / totalTime;
            Broken.transform.localScale = new Vector3(Easing.easeOutQuin(percent), Easing.easeOutQuin(percent), 1);

            yield return null;
        }

        // Snaps to full size, since the last frame's eased value may not land exactly on 1.
        Broken.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Skipped during the prologue. The current screen is matched against nine fixed screens, and
    /// at most one update runs per call.
    /// </summary>
    void CheckScreenUpdate()
    {
        if(!GlobalVariables.Prologue)
        {
            if(GlobalVariables.currentScreenX == 9 && GlobalVariables.currentScreenY == 14)
            {
                Debug.Log("Updating hints! Reason: First purple update triggered!");
                HintSystem.UpdateHintsFirstPurpleUpdate();
            }
            else if (GlobalVariables.currentScreenX == 8 && GlobalVariables.currentScreenY == 15)
            {
                Debug.Log("Updating hints! Reason: Second purple update triggered!");
                HintSystem.UpdateHintsSecondPurpleUpdate();
            }
            else if (GlobalVariables.currentScreenX == 12 && GlobalVariables.currentScreenY == 14)
            {
                Debug.Log("Updating hints! Reason: Purple Detour end!");
                HintSystem.UpdateHintsPurpleDetour();
            }
            else if (GlobalVariables.currentScreenX == 17 && GlobalVariables.currentScreenY == 11)
            {
                Debug.Log("Updating hints! Reason: Blue Mini-Detour end!");
                HintSystem.UpdateHintsFirstBlueDetour();
            }
            else if (GlobalVariables.currentScreenX == 15 && GlobalVariables.currentScreenY == 5)
            {
                Debug.Log("Updating hints! Reason: Blue boss area update, pt.1!");
                HintSystem.UpdateHintsBlueBoss1();
            }
            else if (GlobalVariables.currentScreenX == 4 && GlobalVariables.currentScreenY == 12)
            {
                Debug.Log("Updating hints! Reason: Red Mini Detour Area, pt.1!");
                HintSystem.UpdateHintsRedMiniDetour1();
            }
            else if (GlobalVariables.currentScreenX == 0 && GlobalVariables.currentScreenY == 13)
            {
                Debug.Log("Updating hints! Reason: Red switch room passed!");
                HintSystem.UpdateHintsRedSwitchRoom();
            }
            else if (GlobalVariables.currentScreenX == 0 && GlobalVariables.currentScreenY == 12)
            {
                Debug.Log("Updating hints! Reason: Red end of detour reached!");
                HintSystem.UpdateHintsRedEndOfDetour();
            }
            else if (GlobalVariables.currentScreenX == 2 && GlobalVariables.currentScreenY == 7)
            {
                Debug.Log("Updating hints! Reason: Reached final room in red boss loop!");
                HintSystem.UpdateHintsRedBossRoom();
            }
        }
    }

    /// <summary>
    /// Replays the updates for every listed screen already visited, in the order below, plus the
    /// final red room once powerNodesActive[5] is set. Unlike CheckScreenUpdate, there is no
    /// prologue check and every match applies.
    /// </summary>
    public void CheckForHintUpdates()
    {
        
        if (GlobalVariables.GetVisitedAt(9, 14))
            {
                Debug.Log("Updating hints! Reason: First purple update already triggered!");
                HintSystem.UpdateHintsFirstPurpleUpdate();
            }

            if (GlobalVariables.GetVisitedAt(8, 15))
            {
                Debug.Log("Updating hints! Reason: Second purple update already triggered!");
                HintSystem.UpdateHintsSecondPurpleUpdate();
            }

            if (GlobalVariables.GetVisitedAt(12, 14))
            {
                Debug.Log("Updating hints! Reason: Purple Detour already reached!");
                HintSystem.UpdateHintsPurpleDetour();
            }

            if (GlobalVariables.GetVisitedAt(17, 11))
            {
                Debug.Log("Updating hints! Reason: Blue Mini-Detour already reached!");
                HintSystem.UpdateHintsFirstBlueDetour();
            }

            if (GlobalVariables.GetVisitedAt(15, 5))
            {
                Debug.Log("Updating hints! Reason: Blue boss area pt.1 already reached!");
                HintSystem.UpdateHintsBlueBoss1();
            }

            if (GlobalVariables.GetVisitedAt(4, 12))
            {
                Debug.Log("Updating hints! Reason: Red Mini Detour Area pt.1 already reached!");
                HintSystem.UpdateHintsRedMiniDetour1();
            }

            if (GlobalVariables.GetVisitedAt(0, 13))
            {
                Debug.Log("Updating hints! Reason: Red switch room already reached!");
                HintSystem.UpdateHintsRedSwitchRoom();
            }

            if (GlobalVariables.GetVisitedAt(0, 12))
            {
                Debug.Log("Updating hints! Reason: Red end of detour already reached!");
                HintSystem.UpdateHintsRedEndOfDetour();
            }

            if (GlobalVariables.GetVisitedAt(2, 7))
            {
                Debug.Log("Updating hints! Reason: Reached final room in red boss loop already!");
                HintSystem.UpdateHintsRedBossRoom();
            }

        if(GlobalVariables.powerNodesActive[5])
        {
            Debug.Log("Updating hints! Reason: Final red branch node already activated!");
            HintSystem.UpdateHintsFinalRedRoom();
        }
            
        
    }

    /// <summary>
    /// CanHint is cleared and the countdown started before the hint is taken. The later
    /// CheckHintStatus then shows whether a further hint remains on this screen.
    /// </summary>
    public GlobalVariables.Location GiveHint()
    {
        CanHint = false;
        timeToHint = GlobalVariables.HintDelay;
        TimerQuad.SetActive(true);
        GlobalVariables.Location newHintLoc = HintSystem.GetNewHint(GlobalVariables.currentScreenX, GlobalVariables.currentScreenY);
        CheckHintStatus();
        return newHintLoc;
    }

    public void StartFadeIn(float delay, bool activateIcon = false)
    {
        // Fixed timings are used: 0.5 s for the black phase and 1 s for the white phase.
        StartCoroutine(FadeIn(delay, 0.5f, 1f, activateIcon));
    }

    public void StartFadeOut(float delay)
    {
        StartCoroutine(FadeOut(delay, 0.5f, 1f));
    }

    /// <summary>
    /// Jumps straight to the final materials that FadeIn would end on.
    /// </summary>
    public void SetWhiteInstant()
    {
        foreach(MeshRenderer m in FadeToWhite)
        {
            m.material = GlobalVariables.glyphMaterial;
            m.gameObject.SetActive(true);
        }

        foreach(MeshRenderer m in FadeToGrey)
        {
            m.material = GlobalVariables.fadedMaterial;
        }
    }

    IEnumerator FadeIn(float delay, float fadeToBlackTime, float fadeToWhiteTime, bool activateIcon)
    {
        // Refreshes the icons and CanHint before the delay, so the right icon is shown when the
        // parts appear.
        CheckHintStatus(true);

        GlobalVariables.PauseMenuOpen = false;
        FadeNotDone = true;

        float timeTaken = 0;
        float percent = 0;

        yield return new WaitForSeconds(delay);

        // From phase 10 the broken graphic starts at zero scale and grows during the white phase.
        if(GlobalVariables.CurrentGamePhase > 9)
        {
            Broken.transform.localScale = new Vector3(0, 0, 1);
            Broken.SetActive(true);
        }

        while (timeTaken < fadeToBlackTime)
        {
            timeTaken += Time.deltaTime;
            percent = timeTaken / fadeToBlackTime;

            foreach (MeshRenderer m in FadeToBlack)
                m.material.color = new Color(0, 0, 0, Easing.linear(percent));

            yield return null;
        }

        // Once the backing is opaque, the per-instance colour is replaced by the shared wall
        // material.
        foreach (MeshRenderer m in FadeToBlack)
            m.material = GlobalVariables.wallMaterial;

        timeTaken = 0;
        percent = 0;

        foreach (MeshRenderer m in FadeToWhite)
        {            
            m.gameObject.SetActive(true);
        }

        if(activateIcon && ButtonPrompt != null && ButtonPrompt.gameObject != null)
        {
            ButtonPrompt.gameObject.SetActive(true);
            ButtonPrompt.FadeToWhite();
        }

        while (timeTaken < fadeToWhiteTime)
        {
            timeTaken += Time.deltaTime;
            percent = timeTaken / fadeToWhiteTime;

            // Each channel eases at its own rate: red with quintic, green with cubic and blue
            // linearly. The parts pass through warm tints before reaching white, and the grey
            // parts follow scaled by lineColor.
            foreach (MeshRenderer m in FadeToWhite)
                m.material.color = new Color(Easing.easeOutQuin(percent), Easing.easeOutCubic(percent), Easing.linear(percent));
            foreach (MeshRenderer m in FadeToGrey)
                m.material.color = new Color(Easing.easeOutQuin(percent) * lineColor.r, Easing.easeOutCubic(percent) * lineColor.g, Easing.linear(percent) * lineColor.b);

            Broken.transform.localScale = new Vector3(Easing.easeOutQuin(percent), Easing.easeOutQuin(percent), 1);
            yield return null;
        }

        foreach (MeshRenderer m in FadeToWhite)
            m.material = GlobalVariables.glyphMaterial;
        foreach (MeshRenderer m in FadeToGrey)
            m.material = GlobalVariables.fadedMaterial;
        Broken.transform.localScale = Vector3.one;

        FadeNotDone = false;
    }

    /// <summary>
    /// Runs FadeIn in reverse. White and grey parts darken first, using ease-in curves, then the
    /// white parts are disabled, then the black backing's alpha drops from 1 to 0.
    /// </summary>
    IEnumerator FadeOut(float delay, float fadeToBlackTime, float fadeToWhiteTime)
    {
        float timeTaken = 0;
        float percent = 0;

        yield return new WaitForSeconds(delay);

        while (timeTaken < fadeToWhiteTime)
        {
            timeTaken += Time.deltaTime;
            percent = timeTaken / fadeToWhiteTime;
            foreach (MeshRenderer m in FadeToWhite)
                m.material.color = new Color(1f - Easing.easeInQuin(percent), 1f - Easing.easeInCubic(percent), 1f - Easing.linear(percent));
            foreach (MeshRenderer m in FadeToGrey)
                m.material.color = new Color((1f - Easing.easeInQuin(percent)) * lineColor.r, (1f - Easing.easeInCubic(percent)) * lineColor.g, (1f - Easing.linear(percent)) * lineColor.b);
            yield return null;
        }

        timeTaken = 0;
        percent = 0;
        foreach (MeshRenderer m in FadeToWhite)
            m.gameObject.SetActive(false);

        while (timeTaken < fadeToBlackTime)
        {
            timeTaken += Time.deltaTime;
            percent = timeTaken / fadeToBlackTime;

            foreach (MeshRenderer m in FadeToBlack)
                m.material.color = new Color(0, 0, 0, 1f - Easing.linear(percent));

            yield return null;
        }
    }

    private void OnDisable()
    {
        // A fade cut short by disabling the object would leave the white parts part-way, so they
        // are set to white and the flag is cleared.
        if(FadeNotDone)
        {
            foreach(MeshRenderer m in FadeToWhite)
            {
                m.material.color = new Color(1, 1, 1);
            }
            FadeNotDone = false;
        }
    }

    private void OnEnable()
    {
        if (FadeNotDone)
        {
            foreach (MeshRenderer m in FadeToWhite)
            {
                m.material.color = new Color(1, 1, 1);
            }
            FadeNotDone = false;
        }
    }

    /// <summary>
    /// Moves the root 10 units along world z and back. Calls must alternate, because two disables
    /// in a row move it 20.
    /// </summary>
    public void DisableUI(bool disable)
    {
        if (disable)
        {
            Root.transform.position = Root.transform.position + Vector3.forward * 10;
        }
        else
        {
            Root.transform.position = Root.transform.position + Vector3.forward * -10;
        }
    }

    void OnDestroy()
    {
        GlobalVariables.DisableUI -= DisableUI;
    }
}
