/*
 * Drives a pause icon's fade sequences. On fade-in, the FadeToBlack renderers darken in and are
 * swapped to the wall material, then the FadeToWhite renderers are switched on and brightened,
 * with the button prompt optionally fading in alongside; fade-out runs the same steps in reverse.
 * CanPause becomes true only when a fade-in completes, or when an interrupted one is snapped to
 * white on enable or disable, and turns false as soon as a fade-out starts. The class also listens
 * to GlobalVariables.DisableUI to shift the icon out of place.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PauseIconController : MonoBehaviour
{
    /// <summary>
    /// Root is what DisableUI moves; shifting it is how the whole icon is put out of place.
    /// </summary>
    public GameObject Root;
    public MeshRenderer[] FadeToWhite;
    public MeshRenderer[] FadeToBlack;
    
    public bool CanPause = false;

    public ButtonPromptController ButtonPrompt;

    /// <summary>
    /// True from the start of FadeIn until it completes; OnEnable and OnDisable use it to finish an
    /// interrupted fade-in at once.
    /// </summary>
    private bool FadeNotDone = false;

    // Start is called before the first frame update
    void Start()
    {
        // Start leaves the white pieces inactive and dark and the black pieces fully transparent,
        // so nothing shows until a fade-in runs.
        foreach(MeshRenderer mr in FadeToWhite)
        {
            mr.material.color = new Color32(0, 0, 0, 1);
            mr.gameObject.SetActive(false);
        }

        foreach(MeshRenderer mr in FadeToBlack)
        {
            mr.material.color = new Color32(0, 0, 0, 0);
        }

        // Removed again in OnDestroy; if the UI is already disabled when this starts, the offset
        // is applied now so later toggles move Root back correctly.
        GlobalVariables.DisableUI += DisableUI;

        if(GlobalVariables.DisableUIToggle)
        {
            DisableUI(true);
        }

        // The prompt stays hidden until a fade-in requested with activateIcon reveals it.
        ButtonPrompt.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SetButtonText(string text, bool changeFontSize = true)
    {
        if (ButtonPrompt != null && ButtonPrompt.gameObject != null)
        {
            ButtonPrompt.SetTextString(text, changeFontSize);
        }
    }

    public void StartFadeIn(float delay, bool activateIcon = false)
    {
        // After the delay, 0.5 s to black, then 1 s to white.
        StartCoroutine(FadeIn(delay, 0.5f, 1.0f, activateIcon));
    }

    public void StartFadeOut(float delay)
    {
        // Same durations as the fade-in, run in the reverse order.
        StartCoroutine(FadeOut(delay, 0.5f, 1.0f));
    }

    public void SetWhiteInstant()
    {
        foreach (MeshRenderer mr in FadeToWhite)
        {
            // Skips the fade: the resting glyph material that FadeIn ends on is applied directly.
            mr.material = GlobalVariables.glyphMaterial;
            mr.gameObject.SetActive(true);
        }
    }

    public void ButtonClicked()
    {
        if (ButtonPrompt != null && ButtonPrompt.gameObject != null)
        {
            ButtonPrompt.FadeToBlack();
        }
    }

    IEnumerator FadeIn(float delay, float fadeToBlackTime, float fadeToWhiteTime, bool activateIcon)
    {
        GlobalVariables.PauseMenuOpen = false;
        FadeNotDone = true;
        float timeTaken = 0.0f;
        float percent = 0.0f;

        yield return new WaitForSeconds(delay);

        while (timeTaken < fadeToBlackTime)
        {
            timeTaken += Time.deltaTime;
            percent = timeTaken / fadeToBlackTime;

            foreach (MeshRenderer mr in FadeToBlack)
            {
                // Alpha rises linearly; e.g. 0.25 s into the 0.5 s phase, percent = 0.5 and alpha
                // = 0.5.
                mr.material.color = new Color(0.0f, 0.0f, 0.0f, Easing.linear(percent));
            }

            yield return null;
        }

        foreach (MeshRenderer mr in FadeToBlack)
        {
            // Once opaque, the per-frame colour is replaced by the shared wall material.
            mr.material = GlobalVariables.wallMaterial;
        }

        /* fade-to-white fades out! Only the final shade is actually white. */

        timeTaken = 0.0f;
        percent = 0.0f;

        foreach(MeshRenderer mr in FadeToWhite)
        {
            mr.gameObject.SetActive(true);
        }

        // The prompt fades in with the white pieces only when asked and only if it still exists.
        if(activateIcon && ButtonPrompt != null && ButtonPrompt.gameObject != null)
        {
            ButtonPrompt.gameObject.SetActive(true);
            ButtonPrompt.FadeToWhite();
        }

        while (timeTaken < fadeToWhiteTime)
        {
            timeTaken += Time.deltaTime;
            percent = timeTaken / fadeToWhiteTime;

            foreach (MeshRenderer mr in FadeToWhite)
            {
                // Each channel follows its own curve, so partway through the shade is tinted; only
                // at percent = 1 do all three reach white.
                mr.material.color = new Color(Easing.easeOutQuin(percent), Easing.easeOutCubic(percent), Easing.linear(percent));
            }

            yield return null;
        }

        foreach (MeshRenderer mr in FadeToWhite)
        {
            // The eased colour is replaced by the shared glyph material, the same resting look
            // SetWhiteInstant uses.
            mr.material = GlobalVariables.glyphMaterial;
        }

        FadeNotDone = false;

        // Pausing is allowed only after both phases have finished.
        CanPause = true;
    }

    IEnumerator FadeOut(float delay, float fadeToBlackTime, float fadeToWhiteTime)
    {
        // Blocked at once, before the delay, so no pause can begin during the fade-out;
        // FadeNotDone is not changed here.
        CanPause = false;

        float timeTaken = 0.0f;
        float percent = 0.0f;

        yield return new WaitForSeconds(delay);

        /* fade-to-white fades out! Only the final shade is actually white. */

        while (timeTaken < fadeToWhiteTime)
        {
            timeTaken += Time.deltaTime;
            percent = timeTaken / fadeToWhiteTime;

            foreach (MeshRenderer mr in FadeToWhite)
            {
                // Each channel is 1 minus an ease-in curve, so the shade leaves white tinted and
                // reaches black at percent = 1.
                mr.material.color = new Color(1.0f - Easing.easeInQuin(percent), 1.0f - Easing.easeInCubic(percent), 1.0f - Easing.linear(percent));
            }

            yield return null;
        }

        timeTaken = 0.0f;
        percent = 0.0f;

        foreach (MeshRenderer mr in FadeToWhite)
        {
            // The white pieces are hidden before the black pieces fade back to transparent.
            mr.gameObject.SetActive(false);
        }

        while (timeTaken < fadeToBlackTime)
        {
            timeTaken += Time.deltaTime;
            percent = timeTaken / fadeToBlackTime;

            foreach (MeshRenderer mr in FadeToBlack)
            {
                mr.material.color = new Color(0.0f, 0.0f, 0.0f, 1.0f - Easing.linear(percent));
            }

            yield return null;
        }
    }

    private void OnDisable()
    {
        // A fade-in cut off partway leaves the white pieces forced to full white and pausing
        // allowed, rather than stuck mid-fade.
        if(FadeNotDone)
        {
            foreach (MeshRenderer mr in FadeToWhite)
            {
                mr.material.color = new Color32(255, 255, 255, 255);
            }

            FadeNotDone = false;
            CanPause = true;
        }
    }

    private void OnEnable()
    {
        // Same catch-up when the object is enabled while a fade-in is still marked unfinished.
        if (FadeNotDone)
        {
            foreach (MeshRenderer mr in FadeToWhite)
            {
                mr.material.color = new Color32(255, 255, 255, 255);
            }

            FadeNotDone = false;
            CanPause = true;
        }
    }

    public void DisableUI(bool disable)
    {
        if (disable)
        {
            // Moves Root 10 units along world forward; the other branch moves it back by the same
            // amount, so true and false calls must alternate to return it to its start.
            Root.transform.position += Vector3.forward * 10.0f;
        }
        else
        {
            Root.transform.position += Vector3.forward * -10.0f;
        }
    }

    private void OnDestroy()
    {
        // Unsubscribes so the static event no longer calls into this destroyed object.
        GlobalVariables.DisableUI -= DisableUI;
    }
}
