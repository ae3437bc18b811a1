using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pointer that throbs in scale every frame and animates between a default tilted pose (45°, scale
/// 0.25), a select pose (0°, scale 1) and a map pose (0°, scale 0.4).
/// </summary>
public class CursorController : MonoBehaviour
{
    public float throbAmount, throbSpeed;
    private float curScale;
    private float baseScale = 0.25f;
    private void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // The Abs keeps the throb above baseScale; for example throbAmount 0.05 gives scale
        // between 0.25 and 0.30 in the default pose.
        curScale = baseScale + Mathf.Abs(Mathf.Sin(Time.timeSinceLevelLoad * throbSpeed) * throbAmount);
        transform.localScale = new Vector3(curScale, curScale, 1);
    }

    private bool isAtSelect;
    public float animateToSelectTime;
    //select position makes it become a selection pointer and spin
    //Must be called after the pointer has been in a different position
    public void AnimateToSelectPosition()
    {
        // isAtSelect stops a repeated call from restarting the animation from part-way.
        if (gameObject.activeSelf && !isAtSelect)
        {
            // Any running pose animation is cancelled first so two coroutines never write
            // baseScale at once.
            StopAllCoroutines();
            if (this.isActiveAndEnabled)
            {
                StartCoroutine(AnimateToSelect());
            }
            // The flag is set even when the component is disabled and no animation ran, so the
            // pose is recorded without being shown.
            isAtSelect = true;
        }

    }

    private IEnumerator AnimateToSelect()
    {
        float rotation = this.transform.eulerAngles.z;
        float scale = this.baseScale;
        float timeTaken = 0;

        while (timeTaken < animateToSelectTime)
        {
            timeTaken += Time.deltaTime;
            float angleChange = -rotation;
            float newAngle = rotation + (angleChange * (Easing.easeInOutCubic(timeTaken / animateToSelectTime)));
            float sizeChange = 1 - scale;
            // Only baseScale is animated here; Update applies it to the transform together with
            // the throb.
            baseScale = scale + (sizeChange * Easing.easeInOutCubic(timeTaken / animateToSelectTime));
            this.transform.eulerAngles = new Vector3(0, 0, newAngle);

            yield return null;
        }
        this.transform.eulerAngles = new Vector3(0, 0, 0);
        baseScale = 1;
    }

    //If the pointer is switched to and from slection position very quickly then
    //there would be a coroutine skip, so this is used to set the cursor position
    //between states instantly
    public void SetDeselectedPositionInstantly()
    {
        // Also resets the select flag so the next AnimateToSelectPosition call is accepted;
        // isAtMap is left as it is. A running pose animation is stopped first, so it cannot
        // overwrite the pose set here.
        StopAllCoroutines();
        isAtSelect = false;

        transform.eulerAngles = new Vector3(0, 0, 45);
        baseScale = 0.25f;
        // The scale is written directly because Update may not run before the next state change.
        transform.localScale = new Vector3(baseScale, baseScale, 1);
    }


    //Animates the cursor back to its defaults
    public void AnimateFromSelectPosition()
    {
        if (isAtSelect)
        {
            StopAllCoroutines();
            if (this.isActiveAndEnabled)
            {
                StartCoroutine(AnimateFromSelect());
            }
            isAtSelect = false;
        }

    }

    private IEnumerator AnimateFromSelect()
    {
        float rotation = this.transform.eulerAngles.z;
        float scale = this.baseScale;
        float timeTaken = 0;

        while (timeTaken < animateToSelectTime)
        {
            timeTaken += Time.deltaTime;
            // Targets the default 45° pose; from 0° the change is +45 and the scale goes from 1
            // back to 0.25.
            float angleChange = 45 - rotation;
            float newAngle = rotation + (angleChange * (Easing.easeInOutCubic(timeTaken / animateToSelectTime)));
            float sizeChange = 0.25f - scale;
            baseScale = scale + (sizeChange * Easing.easeInOutCubic(timeTaken / animateToSelectTime));
            this.transform.eulerAngles = new Vector3(0, 0, newAngle);

            yield return null;
        }
        transform.eulerAngles = new Vector3(0, 0, 45);
        baseScale = 0.25f;
    }

    //similar to select position is just a user hint position so lay flat
    //Must be called after the pointer has been in a different position
    public void AnimateToMapPosition()
    {
        // Same guard pattern as the select pose, but keyed on isAtMap, so the two flags are
        // independent.
        if (gameObject.activeSelf && !isAtMap)
        {
            StopAllCoroutines();
            if (this.isActiveAndEnabled)
            {
                StartCoroutine(AnimateToMap());
            }
            isAtMap = true;
        }

    }

    private IEnumerator AnimateToMap()
    {
        float rotation = this.transform.eulerAngles.z;
        float scale = this.baseScale;
        float timeTaken = 0;

        while (timeTaken < animateToSelectTime)
        {
            timeTaken += Time.deltaTime;
            float angleChange = -rotation;
            float newAngle = rotation + (angleChange * (Easing.easeInOutCubic(timeTaken / animateToSelectTime)));
            float sizeChange = 0.4f - scale;
            baseScale = scale + (sizeChange * Easing.easeInOutCubic(timeTaken / animateToSelectTime));
            this.transform.eulerAngles = new Vector3(0, 0, newAngle);

            yield return null;
        }
        this.transform.eulerAngles = new Vector3(0, 0, 0);
        baseScale = 0.4f;
    }

    private bool isAtMap;
    public void AnimateFromMapPosition()
    {
        if (isAtMap)
        {
            StopAllCoroutines();
            if (this.isActiveAndEnabled)
            {
                // Map exit reuses the select exit animation, since both return to 45° and scale
                // 0.25.
                StartCoroutine(AnimateFromSelect());
            }
            isAtMap = false;
        }
    }
}
