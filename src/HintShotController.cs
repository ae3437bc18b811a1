/*
 * Moves a hint marker. FireHint sets the target tile, with y negated and z -5.5, registers this
 * object at that tile, and plays the fire sound. Update then moves toward the target by a tenth of
 * the remaining distance each frame. When it is within 0.01, it hides the shot icon, settles at z
 * -4.5, starts every indicator and plays the hit sound. DisableHint and RenableHint hide and
 * restore the marker, and DestroyHint removes it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HintShotController : MonoBehaviour
{

    public GameObject ShotIcon;
    public ParticleSystem[] indicators;
    Vector3 target;

    bool targetReached = false;
    bool disableHint = false;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (target != null)
        {
            if (!targetReached)
            {
                // A tenth per frame means a 1-unit gap falls below 0.01 after about 44 frames.
                transform.position = Vector3.Lerp(transform.position, target, 0.1f);

                if (Vector3.Distance(transform.position, target) < 0.01f)
                {
                    {
                        ShotIcon.SetActive(false);
                        targetReached = true;
                        transform.position = new Vector3(target.x, target.y, -4.5f);
                        foreach (ParticleSystem p in indicators)
                            p.Play();
                        GlobalVariables.AC.PlayHintHit();
                    }
                }
            }
        }
    }

    public void FireHint(GlobalVariables.Location targetLoc)
    {
        target = new Vector3(targetLoc.x, -targetLoc.y, -5.5f);
        GlobalVariables.AddHintShotControllerAt(targetLoc.x, targetLoc.y, this);

        GlobalVariables.AC.PlayHintFire();
    }

    public void RenableHint()
    {
        disableHint = false;
        gameObject.SetActive(true);

        // Restarts indicator 1 at once, prewarmed and with no delay, if it stopped while hidden.
        // indicators needs at least two entries.
        if(!indicators[1].isEmitting)
        {
            ParticleSystem.MainModule main = indicators[1].main;
            main.startDelay = 0f;
            main.prewarm = true;
            indicators[1].Play();
        }
    }

    public void DisableHint()
    {
        disableHint = true;
        StartCoroutine(DisableHintLater());
    }

    /// <summary>
    /// The object is deactivated one frame later, and a RenableHint in between cancels it by
    /// clearing the flag.
    /// </summary>
    public IEnumerator DisableHintLater()
    {
        yield return null;
        if (disableHint)
            gameObject.SetActive(false);
    }

    public void DestroyHint()
    {
        // Indicator 1 is detached, set not to loop, and set to destroy itself when it stops, so
        // its particles finish after this object is gone.
        ParticleSystem.MainModule main = indicators[1].main;
        main.stopAction = ParticleSystemStopAction.Destroy;
        main.loop = false;
        indicators[1].transform.SetParent(null);
        Destroy(gameObject);
    }
}
