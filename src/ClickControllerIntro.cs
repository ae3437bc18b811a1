/*
 * Animates an intro hint. While animateLeftClick is set, the LeftClick renderer alternates between
 * fading up to white and down to black, ThrobTime seconds each way. The object also sways along
 * its local x axis around its starting position.
 */
using UnityEngine;

public class ClickControllerIntro : MonoBehaviour
{
    public MeshRenderer LeftClick;
    public float ThrobTime = 0.5f;
    /// <summary>
    /// Starting at pi/2 puts the sway at sin = 1, one unit right of the rest position.
    /// </summary>
    private float timeSinceStart = Mathf.PI / 2f;

    private float timeTaken = 0;
    private float percent = 0;
    private bool fadeToWhite;
    public bool animateLeftClick = false;

    Vector3 position;

    // Start is called before the first frame update
    void Start()
    {
        // Captures the rest position that the sine sway is offset from.
        position = transform.localPosition;

    }

    // Update is called once per frame
    void Update()
    {
        if (animateLeftClick)
        {
            if (fadeToWhite)
            {
                timeTaken += Time.deltaTime;
                percent = timeTaken / ThrobTime;
                LeftClick.material.color = new Color(Easing.easeInQuad(percent), Easing.easeInQuad(percent), Easing.easeInQuad(percent));
                if (percent >= 1)
                {
                    timeTaken = 0;
                    fadeToWhite = false;
                }
            }
            else
            {
                timeTaken += Time.deltaTime;
                percent = timeTaken / ThrobTime;
                LeftClick.material.color = new Color(1f - Easing.easeInQuad(percent), 1f - Easing.easeInQuad(percent), 1f - Easing.easeInQuad(percent));
                if (percent >= 1)
                {
                    timeTaken = 0;
                    fadeToWhite = true;
                }
            }
            timeSinceStart += Time.deltaTime;
        }
        // Runs even while animation is off, so the object holds its current offset, which is one
        // unit right until animation first starts.
        transform.localPosition = position + Vector3.right * Mathf.Sin(timeSinceStart) * 1f;
    }

}
