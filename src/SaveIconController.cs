/*
 * Fades a set of renderers from black toward white and back with coroutines, showing the GOs
 * objects first. Start blacks the FadeItems and hides GOs. StartFade fades in, then fades out for
 * the same time and destroys this GameObject. StartFadeIn and StartFadeOut run half-second fades
 * that keep the object, and InstantlyEnable jumps to white, then fades out and destroys.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SaveIconController : MonoBehaviour
{
    public GameObject[] GOs;
    public MeshRenderer[] FadeItems;

    // Start is called before the first frame update
    void Start() 
    {
        // Reading mr.material gives each renderer its own material instance in Unity, so the black
        // tint stays off other objects that share the asset.
        foreach(MeshRenderer mr in FadeItems) { mr.material.color = Color.black; }
        foreach (GameObject go in GOs) { go.SetActive(false); }
    }

    public void SetWhiteInstant() {
        foreach (MeshRenderer mr in FadeItems) { 
            // Swaps in the glyph material and shows each renderer without starting any fade or
            // touching GOs.
            mr.material = GlobalVariables.glyphMaterial;
            mr.gameObject.SetActive(true);
        }
    }

    public void StartFade(float delay = 3, float fadeTime = 1)
    {
        StartCoroutine(FadeIn(delay, fadeTime));
    }
    public void StartFadeIn(float delay)
    {
        StartCoroutine(FadeIn(delay, 0.5f, false));
    }
    public void StartFadeOut(float delay)
    {
        StartCoroutine(FadeOut(delay, 0.5f, false));
    }
    public void InstantlyEnable()
    {
        foreach (GameObject go in GOs) { go.SetActive(true); }
        foreach (MeshRenderer mr in FadeItems) { mr.material.color = Color.white; }
        // With a one-second fade and FadeOut's default destroyAfter, this GameObject is removed
        // once the fade ends.
        StartCoroutine(FadeOut(0, 1));
    }

    /// <summary>
    /// Smoothly fade the items in and, optionally, back out
    /// </summary>
    IEnumerator FadeIn(float delay, float fadeTime, bool fadeOutImmediately = true)
    {
        yield return new WaitForSeconds(delay);
        foreach (GameObject go in GOs) { go.SetActive(true); }

        float timeTaken = 0;
        float percent = 0;

        // With fadeTime 0 the loop never runs and no colour is written. On the last frame percent
        // can go above 1 because timeTaken overshoots.
        while (timeTaken < fadeTime)
        {
            timeTaken += Time.deltaTime;
            percent = timeTaken / fadeTime;
            foreach (MeshRenderer mr in FadeItems)
            {
                // Each channel follows its own easing curve on the same percent, so red, green and
                // blue rise at different rates.
                mr.material.color = new Color(Easing.easeOutQuin(percent), Easing.easeOutCubic(percent), Easing.linear(percent));
            }
            yield return null;
        }

        // The fade-out reuses this fade's length and keeps FadeOut's default destroyAfter, so a
        // StartFade ends by destroying the object.
        if (fadeOutImmediately)  {StartCoroutine(FadeOut(0, fadeTime));}
    }

    IEnumerator FadeOut(float delay = 0, float fadeTime = 1, bool destroyAfter = true)
    {
        yield return new WaitForSeconds(delay);
        float timeTaken = 0;
        float percent = 0;

        while (timeTaken < fadeTime)
        {
            timeTaken += Time.deltaTime;
            percent = timeTaken / fadeTime;
            foreach (MeshRenderer mr in FadeItems)
            {
                // Subtracts ease-in curves from 1 so each channel runs from its bright value back
                // toward 0.
                mr.material.color = new Color(1 - Easing.easeInQuin(percent), 1 - Easing.easeInCubic(percent), 1 - Easing.linear(percent));
            }
            yield return null;
        }

        if (destroyAfter)
        {
            // Destroys the whole GameObject this component sits on, not only the fade items.
            Destroy(gameObject);
        }
    }
}
