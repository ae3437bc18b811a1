/*
 * Shows one letter from letterParents, chosen by index, either at once through SetupLetterBasic or
 * through SetupLetter. SetupLetter starts two coroutines together: one waits, reveals the All
 * group and eases the glyphsToFade colour to black over two seconds. The other waits, flickers the
 * chosen letter on and off and then leaves it on. Awake assigns the recoloured glyphs' material
 * first, so a later hideGlyph call tints that material's colour.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LetterController : MonoBehaviour {

    public GameObject[] letterParents;

    public GameObject[] glythsToRecolour;

    public GameObject All;

    public MeshRenderer[] glyphsToFade;

    private void Awake() {
        foreach (GameObject go in glythsToRecolour) {
            go.GetComponent<MeshRenderer>().material = GlobalVariables.GetColourMaterial(false, true, false, false, false);
        }
    }

    public void SetupLetterBasic(int letterType, bool hideGlyph = false) {
        // Indices at or beyond the array length are skipped, so an out-of-range letter type simply
        // shows no letter; every later SetActive call uses the same check.
        if (letterType < letterParents.Length) {
            letterParents[letterType].SetActive(true);
        }

        // hideGlyph changes only the colour of the material already assigned in Awake and does not
        // swap the material.
        if (hideGlyph) {
            foreach (GameObject go in glythsToRecolour) {                
                go.GetComponent<MeshRenderer>().material.color = GlobalVariables.GetRawColour(
                    false, true, false, false);
            }
        }    
    }

    /// <summary>
    /// Both coroutines are counted from this call, so the flicker begins delay seconds after the
    /// fade starts, not after it ends. The fade length is fixed at two seconds here.
    /// </summary>
    public void SetupLetter(int letterType, float initDelay, float delay) {        
        StartCoroutine(InitialiseLetter(initDelay, 2f));
        StartCoroutine(TurnOnLetter(letterType, initDelay + delay));
    }

    private IEnumerator InitialiseLetter(float delay, float totalTime) {
        yield return new WaitForSeconds(delay);

        All.SetActive(true);

        float timeTaken = 0f;
        float percent = 0f;
        while (timeTaken < totalTime) {
            timeTaken += Time.deltaTime;

            percent = timeTaken / totalTime;

            // All three channels start from 1 at percent 0 and are eased by different curves on
            // the same percent, so they fall toward black at different rates. Blue falls in a
            // straight line.
            Color colour = new Color(1f - Easing.easeInQuin(percent),
                    1f - Easing.easeInCubic(percent),
                    1f - Easing.linear(percent));

            foreach (MeshRenderer mr in glyphsToFade) {
                mr.material.color = colour;
            }

            yield return null;
        }

        // The last loop frame can pass percent 1, so the final colour is set to black explicitly.
        foreach(MeshRenderer mr in glyphsToFade) {
            mr.material.color = Color.black;
        }
    }

    /// <summary>
    /// Every wait adds up deltaTime frame by frame, and the timer is reset before each phase. Each
    /// phase can therefore run up to one frame longer than its figure.
    /// </summary>
    private IEnumerator TurnOnLetter(int letterType, float delay) {
        float timeTaken = 0f;

        while (timeTaken < delay) {
            timeTaken += Time.deltaTime;
            yield return null;
        }

        timeTaken = 0f;
        if (letterType < letterParents.Length) {
            letterParents[letterType].SetActive(true);
        }

        // The flicker runs on for 0.155 s, off for 0.035 s, on for 0.11 s and off for 0.7 s, then
        // stays on. That totals 1.0 s after the initial delay.
        while (timeTaken < 0.155f) {
            timeTaken += Time.deltaTime;
            yield return null;
        }

        timeTaken = 0f;
        if (letterType < letterParents.Length) {
            letterParents[letterType].SetActive(false);
        }

        while (timeTaken < 0.035f) {
            timeTaken += Time.deltaTime;
            yield return null;
        }

        timeTaken = 0f;
        if (letterType < letterParents.Length) {
            letterParents[letterType].SetActive(true);
        }

        while (timeTaken < 0.11f) {
            timeTaken += Time.deltaTime;
            yield return null;
        }

        timeTaken = 0f;
        if (letterType < letterParents.Length) {
            letterParents[letterType].SetActive(false);
        }

        while (timeTaken < 0.7f) {
            timeTaken += Time.deltaTime;
            yield return null;
        }

        timeTaken = 0f;
        // The final show has no timer after it, so the letter stays visible once the coroutine
        // ends.
        if (letterType < letterParents.Length) {
            letterParents[letterType].SetActive(true);
        }
    }
}
