/*
 * Animates a looping explanation display. Every timeToRotate seconds Update starts an eased turn
 * of RotateGroup, alternating between z angles 0 and 90, while MoveGroup sways side to side on a
 * sine. MirrorPosition records which target the last turn aimed for, so the next timeout picks the
 * other one. Callers can also set the two labels and move JoiningLine to either side.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class Clickx2ExplanationController : MonoBehaviour
{
    public GameObject RotateGroup;
    public GameObject MoveGroup;
    public GameObject JoiningLine;
    public TextMeshPro dblClickText, dragText;
    /// <summary>
    /// Starts at 0, so the first turn begins on the very first frame and aims for angle 0.
    /// </summary>
    private float timeSinceRotate;
    private float timeToRotate = 2f;
    private float rotateTime = 0.5f;
    private int MirrorPosition;

    // Start is called before the first frame update
    private void Start()
    {

    }

    // Update is called once per frame
    private void Update()
    {
        timeSinceRotate -= Time.deltaTime;
        if (timeSinceRotate < 0)
        {
            if (MirrorPosition == 0)
            {
                StartCoroutine(AnimateToPosition1());
            }
            else
            {
                StartCoroutine(AnimateToPosition0());
            }
            timeSinceRotate = timeToRotate;
        }

        // x = sin(t·0.5)·0.5, so the group sways between -0.5 and 0.5 and repeats about every 12.6
        // seconds (4π).
        MoveGroup.transform.localPosition = new Vector3(Mathf.Sin(Time.timeSinceLevelLoad * 0.5f) * 0.5f, -0.8f);
    }

    public void UpdateTranslationText(string newdblClickText, string newDragText)
    {
        dblClickText.text = newdblClickText;
        dragText.text = newDragText;
    }

    public void UpdateJoiningLine(bool onLeft)
    {
        if (onLeft)
        {
            // The line goes to the side opposite the flag: x = 2 when onLeft is true and x = -2
            // otherwise. z = 0.01 places it slightly behind other children.
            JoiningLine.transform.localPosition = new Vector3(2, 0, 0.01f);
        }
        else
        {
            JoiningLine.transform.localPosition = new Vector3(-2, 0, 0.01f);
        }
    }

    private IEnumerator AnimateToPosition0()
    {
        // The start angle is read from the transform when the turn begins, so the turn starts from
        // wherever RotateGroup is at that moment.
        float rotation = RotateGroup.transform.eulerAngles.z;
        float timeTaken = 0;
        MirrorPosition = 0;

        while (timeTaken < rotateTime)
        {
            timeTaken += Time.deltaTime;
            float angleChange = 90 - rotation;
            float newAngle = rotation + (angleChange * (Easing.easeInOutCubic(timeTaken / rotateTime)));
            RotateGroup.transform.eulerAngles = new Vector3(0, 0, newAngle);

            yield return null;
        }
        // Sets the exact target after the loop, because the last frame's time fraction can
        // overshoot or stop short of 1.
        RotateGroup.transform.eulerAngles = new Vector3(0, 0, 90);

    }

    private IEnumerator AnimateToPosition1()
    {
        float rotation = RotateGroup.transform.eulerAngles.z;
        float timeTaken = 0;
        MirrorPosition = 1;

        while (timeTaken < rotateTime)
        {
            timeTaken += Time.deltaTime;
            float angleChange = -rotation;
            float newAngle = rotation + (angleChange * (Easing.easeInOutCubic(timeTaken / rotateTime)));
            RotateGroup.transform.eulerAngles = new Vector3(0, 0, newAngle);

            yield return null;
        }
        RotateGroup.transform.eulerAngles = new Vector3(0, 0, 0);
    }
}
