/*
 * Shows a wishlist link icon and text that fade from black up to the glyph colour and back. Start
 * puts the renderers on the wall material and the text black; StartFadeIn and StartFadeOut run the
 * fades as coroutines, and SetWhiteInstant jumps straight to the lit state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class WishlistURLController : MonoBehaviour
{
    public TextMeshPro text;
    public GameObject URLIcon;

    public MeshRenderer[] FadeToWhite;

    // Start is called before the first frame update
    void Start()
    {
        foreach(MeshRenderer MR in FadeToWhite)
        {
            MR.material = GlobalVariables.wallMaterial;
        }
        text.color = Color.black;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    
    public void SetWhiteInstant()
    {
        foreach(MeshRenderer MR in FadeToWhite)
        {
            MR.material = GlobalVariables.glyphMaterial;
            MR.gameObject.SetActive(true);
        }
        URLIcon.SetActive(true);
        text.gameObject.SetActive(true);
        
        // The text takes the glyph material's colour so it matches the renderers.
        text.color = GlobalVariables.glyphMaterial.color;
    }

    public void StartFadeIn(float delay, bool activateIcon = false)
    {
        StartCoroutine(FadeIn(delay, 0.5f));
    }

    private IEnumerator FadeIn(float delay, float fadeToWhiteTime)
    {
        GlobalVariables.PauseMenuOpen = false;
        float timeTaken = 0f;
        float ratio = 0f;
        
        // A fixed half-second wait comes before the icon and text appear, then the caller's delay
        // before the glow starts; with delay 1 the fade begins 1.5 s after the call.
        yield return new WaitForSeconds(0.5f);
        
        URLIcon.SetActive(true);
        text.gameObject.SetActive(true);
        
        yield return new WaitForSeconds(delay);
        
        timeTaken = 0f;
        ratio = 0f;
        
        foreach(MeshRenderer MR in FadeToWhite)
        {
            MR.gameObject.SetActive(true);
        }
        
        while (timeTaken < fadeToWhiteTime)
        {
            timeTaken += Time.deltaTime;
            ratio = timeTaken / fadeToWhiteTime;
            
            foreach(MeshRenderer MR in FadeToWhite)
            {
                // Red rises first, then green, then blue, and the text follows the renderers frame
                // by frame.
                MR.material.color = new Color(Easing.easeOutQuin(ratio),Easing.easeOutCubic(ratio),Easing.linear(ratio));
            }
            text.color = new Color(Easing.easeOutQuin(ratio),Easing.easeOutCubic(ratio),Easing.linear(ratio));
            
            
            yield return null;
        }
        
        // Ends on the shared glyph material so every renderer shares one look.
        foreach(MeshRenderer MR in FadeToWhite)
        {
            MR.material = GlobalVariables.glyphMaterial;
        }
        
        text.color = GlobalVariables.glyphMaterial.color;
    }

    public void StartFadeOut(float delay)
    {
        StartCoroutine(FadeOut(delay, 0.5f, 1f));
    }

    private IEnumerator FadeOut(float delay, float fadeToBlackTime, float fadeToWhiteTime)
    {
        float timeTaken = 0f;
        float ratio = 0f;
        
        yield return new WaitForSeconds(delay);
        
        // Fades glyphs and text down over one second, then hides the renderers, icon and text.
        while (timeTaken < fadeToWhiteTime)
        {
            timeTaken += Time.deltaTime;
            ratio = timeTaken / fadeToWhiteTime;
            
            foreach(MeshRenderer MR in FadeToWhite)
            {
                MR.material.color = new Color(1-Easing.easeInQuin(ratio),1-Easing.easeInCubic(ratio),1-Easing.linear(ratio));
            }
            
            text.color = new Color(1-Easing.easeInQuin(ratio),1-Easing.easeInCubic(ratio),1-Easing.linear(ratio));
            
            yield return null;
        }

        timeTaken = 0;
        ratio = 0;

        foreach(MeshRenderer MR in FadeToWhite)
        {
            MR.gameObject.SetActive(false);
        }
        
        // Hidden only once the fade has finished.
        URLIcon.SetActive(false);
        text.gameObject.SetActive(false);
    }
}
