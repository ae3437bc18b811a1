/*
 * Bounces an arrow sideways in the direction it points, mirroring it with a negative X scale when
 * pointLeft is set. flipOrientation toggles the direction and applies the scale again.
 */
using UnityEngine;

public class NextScreenUI : MonoBehaviour
{
    public GameObject ArrowWrapper;
    public float bounceSpeed = 50.0f;
    public float bounceAmount = 0.1f;

    public bool pointLeft = false;

    // Start is called before the first frame update
    void Start()
    {
        checkOrientation();
    }

    // Update is called once per frame
    void Update()
    {
        if(pointLeft)
        {
            // Clamping the sine to one side makes the arrow push out and rest rather than swing
            // both ways. Using realtimeSinceStartup keeps it moving when time is scaled or paused.
            ArrowWrapper.transform.localPosition = new Vector3(Mathf.Min(0,Mathf.Sin(Time.realtimeSinceStartup * bounceSpeed) * bounceAmount), 0.0f, 0.0f);
        }
        else
        {
            ArrowWrapper.transform.localPosition = new Vector3(Mathf.Max(0, Mathf.Sin(Time.realtimeSinceStartup * bounceSpeed) * bounceAmount), 0.0f, 0.0f);
        }
    }

    private void checkOrientation()
    {
        if(pointLeft)
        {
            ArrowWrapper.transform.localScale = new Vector3(-1, 1, 1);
        }
        else
        {
            ArrowWrapper.transform.localScale = new Vector3(1, 1, 1);
        }
    }

    public void flipOrientation()
    {
        pointLeft = !pointLeft;
        checkOrientation();
    }
}
