/*
 * Builds the ring level's backdrop over time and then starts gameplay. Awake copies the inspector
 * layout and colours into HJEMGlobalVariables so they are set before any Start runs. Start
 * launches a coroutine that waits, draws the centre polygon, then adds one ring every
 * gapBetweenRings seconds with a sound. Finally it calls StartBlocks on the HJEMGameController
 * found on the GameController object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelBuilderController : MonoBehaviour
{
    public AudioClip[] soundEffects;
    public Color32[] pieceColours;
    public Color32 backgroundColour;
    public Color32 lineColour;
    public Material polygonMaterial;

    private AudioSource audioSource;

    public int numRings;
    public int numSectors;
    public float centreSize;
    public float ringSize;

    public float buildDelay;
    public float buildDelay2;
    public float gapBetweenRings;

    private void Awake()
    {
        HJEMGlobalVariables.pieceColours = pieceColours;
        HJEMGlobalVariables.BACKGROUND_COLOUR = backgroundColour;
        // The shared ring count is three more than the number of rings drawn here.
        HJEMGlobalVariables.NUM_RINGS = numRings + 3;
        HJEMGlobalVariables.NUM_SIDES = numSectors;
        HJEMGlobalVariables.SEGMENT_WIDTH = ringSize;
        HJEMGlobalVariables.CENTRE_SIZE = centreSize;
    }

    // Start is called before the first frame update
    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        StartCoroutine(BuildLevelBasics());
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    IEnumerator BuildLevelBasics()
    {
        float timer = 0f;
        while (timer < buildDelay)
        {
            timer += Time.deltaTime;
            yield return null;
        }

        // soundEffects needs at least two clips: index 0 plays for each build step and index 1 for
        // the late-ring cue.
        audioSource.PlayOneShot(soundEffects[0]);

        float distance = 1f;
        // Each level is a background-coloured fill 0.1 smaller than a line-coloured polygon,
        // placed 0.01 apart in z, so the larger one shows as a 0.1-wide outline around the fill.
        RegularPolygonCreator centreBlock = new RegularPolygonCreator("CentralBlock", numSectors, HJEMGlobalVariables.CENTRE_SIZE - 0.1f, polygonMaterial, backgroundColour);
        centreBlock.gameObject.transform.position = new Vector3(0f, 0f, distance);
        distance += 0.01f;
        RegularPolygonCreator centreBorder = new RegularPolygonCreator("CentralBorder", numSectors, HJEMGlobalVariables.CENTRE_SIZE, polygonMaterial, lineColour);
        centreBorder.gameObject.transform.position = new Vector3(0f, 0f, distance);
        distance += 0.01f;

        timer = 0f;
        while (timer < buildDelay2)
        {
            timer += Time.deltaTime;
            yield return null;
        }

        int ringDone = 0;

        while (ringDone < numRings)
        {
            timer = 0;
            while (timer < gapBetweenRings)
            {
                timer += Time.deltaTime;
                yield return null;
            }

            audioSource.PlayOneShot(soundEffects[0]);

            // Ring n has outer radius CENTRE_SIZE + SEGMENT_WIDTH*(n+1); for example, centre 1 and
            // width 0.5 give radii 1.5, 2 and 2.5 for rings 0 to 2.
            RegularPolygonCreator ring = new RegularPolygonCreator("RingCentre" + ringDone, numSectors, (HJEMGlobalVariables.CENTRE_SIZE + HJEMGlobalVariables.SEGMENT_WIDTH * (ringDone + 1)) - 0.1f, polygonMaterial, backgroundColour);
            ring.gameObject.transform.position = new Vector3(0f, 0f, distance);
            distance += 0.01f;
            ring = new RegularPolygonCreator("RingBorder" + ringDone, numSectors, (HJEMGlobalVariables.CENTRE_SIZE + HJEMGlobalVariables.SEGMENT_WIDTH * (ringDone + 1)), polygonMaterial, lineColour);
            ring.gameObject.transform.position = new Vector3(0f, 0f, distance);
            distance += 0.01f;

            ringDone++;
            // ringDone was already incremented, so this cue plays once, just after the
            // second-to-last ring is drawn, and never when numRings is 1.
            if (ringDone == numRings - 1)
            {
                audioSource.PlayOneShot(soundEffects[1]);
            }
        }

        // Hands control to the game controller only after every ring exists.
        GameObject.Find("GameController").GetComponent<HJEMGameController>().StartBlocks();
    }
}
