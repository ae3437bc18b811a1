using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// The button prompt shown beside an icon or tutorial tile: its pieces and text fade between black
/// and white, and with doThrob the lit prompt throbs like the tutorial's left-click icon.
/// </summary>
public class ButtonPromptController : MonoBehaviour
{
    public MeshRenderer[] PiecesToFade;
    public TextMeshPro ButtonText;
    public float FadeTime = 0.5f;
    public float ThrobTime = 0.5f;
    public float SmallFontSize = 4f;
    public float LargeFontSize = 6f;

    public bool doThrob = false;

    bool fadeComplete = true;
    bool isWhite = false;
    float throbTimer = 0f;

    // Update is called once per frame
    void Update()
    {
        // Throbs only while lit and not fading: down to grey and back over two ThrobTimes.
        if (doThrob && isWhite && fadeComplete)
        {
            throbTimer += Time.deltaTime;
            float percent = Mathf.PingPong(throbTimer / ThrobTime, 1f);
            SetColour(Color.Lerp(Color.white, Color.grey, Easing.easeInQuad(percent)));
        }
    }

    public void SetTextString(string text, bool changeFontSize)
    {
        ButtonText.text = text;
        // Single keys read large; longer names shrink to fit the prompt.
        if (changeFontSize)
        {
            ButtonText.fontSize = text.Length > 1 ? SmallFontSize : LargeFontSize;
        }
    }

    public void FadeToWhite()
    {
        StartFade(Color.black, Color.white);
        isWhite = true;
    }

    public void FadeToBlack()
    {
        StartFade(Color.white, Color.black);
        isWhite = false;
    }

    public void SetAllToBlack()
    {
        StopAllCoroutines();
        SetColour(Color.black);
        isWhite = false;
        fadeComplete = true;
    }

    public void SetAllToWhite()
    {
        StopAllCoroutines();
        SetColour(Color.white);
        isWhite = true;
        fadeComplete = true;
    }

    public bool isFadeComplete()
    {
        return fadeComplete;
    }

    void StartFade(Color from, Color to)
    {
        StopAllCoroutines();
        throbTimer = 0f;
        // A hidden prompt can't run a coroutine, so it takes the end colour at once.
        if (isActiveAndEnabled)
        {
            StartCoroutine(Fade(from, to));
        }
        else
        {
            SetColour(to);
            fadeComplete = true;
        }
    }

    IEnumerator Fade(Color from, Color to)
    {
        fadeComplete = false;
        float timeTaken = 0f;
        while (timeTaken < FadeTime)
        {
            timeTaken += Time.deltaTime;
            SetColour(Color.Lerp(from, to, Easing.linear(timeTaken / FadeTime)));
            yield return null;
        }
        SetColour(to);
        fadeComplete = true;
    }

    void SetColour(Color colour)
    {
        foreach (MeshRenderer mr in PiecesToFade)
        {
            mr.material.color = colour;
        }
        if (ButtonText != null)
        {
            ButtonText.color = colour;
        }
    }
}
