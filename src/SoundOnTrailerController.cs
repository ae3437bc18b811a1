/*
 * Steps sound-wave objects through off, inner only, and inner plus outer each time
 * GlobalVariables.ActivatePulse fires, starting from all off.
 */
using UnityEngine;

public class SoundOnTrailerController : MonoBehaviour
{
    public GameObject[] innerWave;
    public GameObject[] outerWave;

    int state;

    // Start is called before the first frame update
    void Start()
    {
        AllOff();

        GlobalVariables.ActivatePulse += UpdateState;
    }

    // Update is called once per frame
    void Update()
    { }

    public void UpdateState() {
        // Wraps 0, 1, 2, 0; state 2 only switches outer on, as inner is still on from state 1.
        state = (state + 1) % 3;

        if (state == 0)
        { // No waves
            AllOff();
        } else if (state == 1) { // Inner waves
            InnerOn();
        } else if (state == 2) { // Inner AND Outer Waves
            OuterOn();
        }
    }

    void AllOff() {
        foreach (GameObject go in innerWave) {
            go.SetActive(false);
        }
        foreach (GameObject go in outerWave)
        {
            go.SetActive(false);
        }
    }
    void InnerOn() {
        foreach (GameObject go in innerWave)
        {
            go.SetActive(true);
        }
    }
    void OuterOn() {
        foreach (GameObject go in outerWave)
        {
            go.SetActive(true);
        }
    }

    private void OnDestroy()
    {
        // Unsubscribing stops the static event from calling into this destroyed object.
        GlobalVariables.ActivatePulse -= UpdateState;
    }
}
