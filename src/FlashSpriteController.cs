using UnityEngine;

public class FlashSpriteController : MonoBehaviour
{
    private SpriteRenderer sr;
    private Color32 baseColour;

    // Start is called before the first frame update
    void Start()
    {
        sr = GetComponent<SpriteRenderer>();
        baseColour = (Color32)sr.color;
        // The handler is removed again in OnDestroy, so a destroyed sprite is never called on
        // later pulses.
        GlobalVariables.ActivateHalfSpeedPulse += PulseFired;
    }

    // Update is called once per frame
    void Update()
    {
        // This is a frame-rate dependent ease: each frame covers 1.5% of the remaining gap back to
        // the base colour.
        sr.color = Color.Lerp(sr.color, GlobalVariables.BaseGooColour, 0.015f);
    }

    public void PulseFired()
    {
        sr.color = Color.white;
    }

    private void OnDestroy()
    {
        GlobalVariables.ActivateHalfSpeedPulse -= PulseFired;
    }
}
