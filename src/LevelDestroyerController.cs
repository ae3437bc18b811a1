/*
 * Plays the closing sequence of the ring level. Start hides the bar objects, publishes the layout
 * into HJEMGlobalVariables, builds the whole centre and ring set at once while recording each
 * shape in ringObjects, and then starts a coroutine. The coroutine removes the shapes two at a
 * time from the outermost inwards and reveals the top and side bars. It then ramps a random
 * fast-forward distortion for nine seconds, reports completion to PlatformAPIController and loads
 * scene 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelDestroyerController : MonoBehaviour
{
    public GameObject[] TopBars;
    public GameObject[] SideBars;

    public AudioClip[] soundEffects;

    public Color32 backgroundColour;
    public Color32 lineColour;
    public Material polygonMaterial;

    public int numRings;
    public int numSectors;
    public float centreSize;
    public float ringSize;

    public float ringDestroyDelay;
    public float ringDestroyGap;

    private AudioSource audioSource;

    /// <summary>
    /// Holds shapes in creation order, fill then border for each level, so the last two entries are
    /// always the outermost remaining pair.
    /// </summary>
    private List<GameObject> ringObjects = new List<GameObject>();

    // Start is called before the first frame update
    void Start()
    {
        foreach (GameObject bar in TopBars)
        {
            bar.SetActive(false);
        }

        foreach (GameObject bar in SideBars)
        {
            bar.SetActive(false);
        }

        HJEMGlobalVariables.BACKGROUND_COLOUR = backgroundColour;
        HJEMGlobalVariables.NUM_RINGS = numRings + 3;
        HJEMGlobalVariables.NUM_SIDES = numSectors;
        HJEMGlobalVariables.SEGMENT_WIDTH = ringSize;
        HJEMGlobalVariables.CENTRE_SIZE = centreSize;
        audioSource = GetComponent<AudioSource>();
        // buildLevel must run before the coroutine starts, because the coroutine drains
        // ringObjects.
        buildLevel();
        populateLevel();
        StartCoroutine(destroyRings());
    }

    void buildLevel()
    {
        int ringDone = 0;
        float distance = 1f;
        RegularPolygonCreator centreBlock = new RegularPolygonCreator("CentralBlock", numSectors, HJEMGlobalVariables.CENTRE_SIZE - 0.1f, polygonMaterial, backgroundColour);
        centreBlock.gameObject.transform.position = new Vector3(0f, 0f, distance);
        distance += 0.01f;
        ringObjects.Add(centreBlock.gameObject);
        RegularPolygonCreator centreBorder = new RegularPolygonCreator("CentralBorder", numSectors, HJEMGlobalVariables.CENTRE_SIZE, polygonMaterial, lineColour);
        centreBorder.gameObject.transform.position = new Vector3(0f, 0f, distance);
        distance += 0.01f;
        ringObjects.Add(centreBorder.gameObject);

        while (ringDone < numRings)
        {
            RegularPolygonCreator ring = new RegularPolygonCreator("RingCentre" + ringDone, numSectors, (HJEMGlobalVariables.CENTRE_SIZE + HJEMGlobalVariables.SEGMENT_WIDTH * (ringDone + 1)) - 0.1f, polygonMaterial, backgroundColour);
            ring.gameObject.transform.position = new Vector3(0f, 0f, distance);
            distance += 0.01f;
            ringObjects.Add(ring.gameObject);
            ring = new RegularPolygonCreator("RingBorder" + ringDone, numSectors, (HJEMGlobalVariables.CENTRE_SIZE + HJEMGlobalVariables.SEGMENT_WIDTH * (ringDone + 1)), polygonMaterial, lineColour);
            ring.gameObject.transform.position = new Vector3(0f, 0f, distance);
            distance += 0.01f;
            ringObjects.Add(ring.gameObject);

            ringDone++;
        }
    }

    void populateLevel()
    {

    }

    IEnumerator destroyRings()
    {
        float timer = 0f;
        while (timer < ringDestroyDelay)
        {
            yield return null;
            timer += Time.deltaTime;
        }
        while (ringObjects.Count > 0)
        {
            audioSource.PlayOneShot(soundEffects[0]);
            // The list always holds an even count, 2 + 2*numRings, so each step removes one fill
            // and its border together without running out mid-pair.
            for (int i = 0; i < 2; i++)
            {
                int index = ringObjects.Count - 1;
                GameObject ringObject = ringObjects[index];
                ringObjects.RemoveAt(index);
                Destroy(ringObject);
            }
            timer = 0f;
            while (timer < ringDestroyGap)
            {
                yield return null;
                timer += Time.deltaTime;
            }
        }
        // The waits that follow share one timer, so the top bars appear 1 s after the last ring,
        // the side bars at 2 s, and the glitch sound at 3 s.
        timer = 0f;
        while (timer < 1f)
        {
            yield return null;
            timer += Time.deltaTime;
        }
        foreach (GameObject bar in TopBars)
        {
            bar.SetActive(true);
        }
        audioSource.PlayOneShot(soundEffects[1]);
        while (timer < 2f)
        {
            yield return null;
            timer += Time.deltaTime;
        }
        foreach (GameObject bar in SideBars)
        {
            bar.SetActive(true);
        }
        audioSource.PlayOneShot(soundEffects[1]);

        while (timer < 3f)
        {
            yield return null;
            timer += Time.deltaTime;
        }
        timer = 0f;
        // soundEffects needs three clips here: index 0 per removed ring, index 1 for each bar
        // reveal, index 2 for the glitch.
        audioSource.PlayOneShot(soundEffects[2]);
        while (timer < 9f)
        {
            yield return null;
            // The distortion is a random value within ±2·tan(timer/50), growing from 0 to about
            // ±0.36 after 9 seconds.
            GlobalVariables.FastForwardAmount = Random.Range(-Mathf.Tan(timer / 50f) * 2f, Mathf.Tan(timer / 50f) * 2f);
            timer += Time.deltaTime;
        }
        // Ends on the positive limit, about 0.36, instead of a random value.
        GlobalVariables.FastForwardAmount = Mathf.Tan(timer / 50f) * 2f;
        PlatformAPIController.ActivateHJEMComplete();
        SceneManager.LoadScene(0);
    }
}
