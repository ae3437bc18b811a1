/*
 * Drives a time-travel button made of two renderer sets: FadeToBlack renderers fade in as a dark
 * backing, then FadeToWhite glyphs light up, and fade-out runs the reverse. CanTimeTravel marks
 * the button as usable; a finished fade-in sets it and clears the shared undo list, while fade-out
 * clears it at once. When UndoPiece is set, Update instead ties the button to whether the undo
 * list has entries. Text and clicks are passed to ButtonPrompt, and the whole UI is shifted along
 * z when GlobalVariables.DisableUI is raised.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TimeTravelUIController : MonoBehaviour {
    public GameObject Root;
    public MeshRenderer[] FadeToWhite;
    public MeshRenderer[] FadeToBlack;

    public bool CanTimeTravel;
    public bool UndoPiece;
    public ButtonPromptController ButtonPrompt;
    
    private bool FadeNotDone = false; 
    
    // Start is called before the first frame update
    void Start()
    {
        // Unsubscribed in OnDestroy; if DisableUIToggle is already set the UI is pushed away at
        // once below.
        GlobalVariables.DisableUI += DisableUI;
        
        
        //Make sure icon is reset
        foreach(MeshRenderer MR in FadeToWhite)
        {
            // Glyphs start black and hidden and the backing fully transparent, ready for FadeIn.
            MR.material.color = new Color32(0,0,0,1);
            MR.gameObject.SetActive(false);
        }

        foreach(MeshRenderer MR in FadeToBlack)
        {
            MR.material.color = new Color32(0,0,0,0);
        }
        
        if(GlobalVariables.DisableUIToggle)
        {
            DisableUI(true);
        }

        ButtonPrompt.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        CheckActiveState();
    }

    private void CheckActiveState()
    {
        // Only undo buttons track the undo list: an empty list turns the button off silently, a
        // non-empty one turns it on with the switch noise. Each branch flips CanTimeTravel, so the
        // switch happens once rather than every frame.
        if (UndoPiece)
        {
            if (CanTimeTravel && GlobalVariables.UndoList.Count == 0)
            {
                DeactivateButton();
            }
            else if(!CanTimeTravel && GlobalVariables.UndoList.Count > 0)
            {
                ActivateButton(true);
            }
        }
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
        if (UndoPiece)
        {
            // Undo buttons fade only to 0.4 brightness instead of full white.
            StartCoroutine(FadeIn(delay, 0.5f, 1, 0.4f, activateIcon));
        }
        else
        {
            StartCoroutine(FadeIn(delay, 0.5f, 1, 1, activateIcon));
        }
    }

    public void StartFadeOut(float delay)
    {
        StartCoroutine(FadeOut(delay, 0.5f, 1f));
    }

    public void SetWhiteInstant()
    {
        // Glyphs snap to full white when usable, otherwise to 0.4 grey.
        if (CanTimeTravel)
        {
            foreach (MeshRenderer MR in FadeToWhite)
            {
                MR.material.color = new Color(1, 1, 1, 1);
                MR.gameObject.SetActive(true);
            }
        }
        else
        {
            foreach (MeshRenderer MR in FadeToWhite)
            {
                MR.material.color = new Color(0.4f, 0.4f, 0.4f, 1f);
                MR.gameObject.SetActive(true);
            }
        }
    }

    public void ButtonClicked()
    {
        if (ButtonPrompt != null && ButtonPrompt.gameObject != null)
        {
            ButtonPrompt.FadeToBlack();
        }
    }
    
    private IEnumerator FadeIn(float delay, float fadeToBlackTime, float fadeToWhiteTime, float fadeTo, bool activateIcon)
    {
        // FadeNotDone stays true until the end, so if the object is disabled mid-fade, which stops
        // its coroutines, OnEnable knows to finish up.
        GlobalVariables.PauseMenuOpen = false;
        FadeNotDone = true;
        float timeTaken = 0f;
        float ratio = 0f;
        
        yield return new WaitForSeconds(delay);
        
        // timeTaken grows by frame time, so the step count depends on frame rate and the loop ends
        // on the first frame past the duration.
        while (timeTaken < fadeToBlackTime)
        {
            timeTaken += Time.deltaTime;
            ratio = timeTaken / fadeToBlackTime;
            
            foreach(MeshRenderer MR in FadeToBlack)
            {
                MR.material.color = new Color(0, 0, 0, Easing.linear(ratio));
            }
            
            yield return null;
        }
        
        foreach(MeshRenderer MR in FadeToBlack)
        {
            // Writing material.color gives each renderer its own material copy; assigning the
            // shared wall and glyph materials afterwards puts them back on the common look.
            MR.material = GlobalVariables.wallMaterial;
        }
        
        timeTaken = 0f;
        ratio = 0f;
        
        foreach(MeshRenderer MR in FadeToWhite)
        {
            MR.gameObject.SetActive(true);
        }

        if (activateIcon && ButtonPrompt != null && ButtonPrompt.gameObject != null)
        {
            ButtonPrompt.gameObject.SetActive(true);
            ButtonPrompt.FadeToWhite();
        }
        
        while (timeTaken < fadeToWhiteTime)
        {
            timeTaken += Time.deltaTime;
            ratio = timeTaken / fadeToWhiteTime;
            
            foreach(MeshRenderer MR in FadeToWhite)
            {
                // Red, green and blue use different easing curves, each scaled by fadeTo, so red
                // rises first, then green, then blue.
                MR.material.color = new Color(Easing.easeOutQuin(ratio) * fadeTo,Easing.easeOutCubic(ratio) * fadeTo,Easing.linear(ratio) * fadeTo);
            }
            
            yield return null;
        }
        
        foreach(MeshRenderer MR in FadeToWhite)
        {
            MR.material = GlobalVariables.glyphMaterial;
        }

        // Reached only if the fade runs to the end.
        FadeNotDone = false;
        CanTimeTravel = true;
        GlobalVariables.ClearUndoList();
    }
    
    private IEnumerator FadeOut(float delay, float fadeToBlackTime, float fadeToWhiteTime)
    {
        // Cleared before the delay so the button stops counting as usable at once.
        CanTimeTravel = false;
        
        float timeTaken = 0f;
        float ratio = 0f;
        
        yield return new WaitForSeconds(delay);
        
        // Runs the glyph fade first (1 s from StartFadeOut) and the backing fade second, the
        // reverse order of FadeIn.
        while (timeTaken < fadeToWhiteTime)
        {
            timeTaken += Time.deltaTime;
            ratio = timeTaken / fadeToWhiteTime;
            
            foreach(MeshRenderer MR in FadeToWhite)
            {
                MR.material.color = new Color(1-Easing.easeInQuin(ratio),1-Easing.easeInCubic(ratio),1-Easing.linear(ratio));
            }
            
            yield return null;
        }

        timeTaken = 0;
        ratio = 0;

        foreach(MeshRenderer MR in FadeToWhite)
        {
            MR.gameObject.SetActive(false);
        }

        while (timeTaken < fadeToBlackTime)
        {
            timeTaken += Time.deltaTime;
            ratio = timeTaken / fadeToBlackTime;
            
            foreach(MeshRenderer MR in FadeToBlack)
            {
                MR.material.color = new Color(0, 0, 0, 1-Easing.linear(ratio));
            }
            
            yield return null;
        }
    }

    /// <summary>
    /// Turn the button on
    /// </summary>
    public void ActivateButton(bool playNoise = false)
    {
        if (playNoise)
        {
            // Activation passes false and deactivation true to the light-switch sound.
            GlobalVariables.AC.PlayLightSwitchNoise(false);
        }

        CanTimeTravel = true;
        
        foreach (MeshRenderer mr in FadeToWhite)
        {
            mr.material = GlobalVariables.glyphMaterial;
        }
    }

    /// <summary>
    /// Turn the button off
    /// </summary>
    public void DeactivateButton(bool playNoise = false)
    {
        if (playNoise)
        {
            GlobalVariables.AC.PlayLightSwitchNoise(true);
        }
        
        CanTimeTravel = false;
        
        foreach (MeshRenderer mr in FadeToWhite)
        {
            mr.material = GlobalVariables.fadedMaterial;
        }
    }
    
    void OnEnable()
    {
        if(FadeNotDone)
        {
            // Stops whatever fade remains and, for non-undo buttons, snaps the glyphs to white.
            StopAllCoroutines();
            if(!UndoPiece)
            {
                foreach(MeshRenderer MR in FadeToWhite)
                {
                    MR.material.color = new Color(1, 1, 1);
                }
            }
            
            FadeNotDone = false;
        }
    }

    public void DisableUI(bool disable)
    {
        if(disable)
        {
            // Moves Root 10 units along z and the opposite call moves it back, so calls must
            // alternate or the offset builds up.
            Root.transform.position += Vector3.forward * 10;

        }
        else
        {
            Root.transform.position += Vector3.forward * -10;
        }
    }

    void OnDestroy() 
    {
        GlobalVariables.DisableUI -= DisableUI;
    }
}
