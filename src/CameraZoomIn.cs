using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraZoomIn : MonoBehaviour
{
    public float cameraDelay; //when the camera will zoom in after
    public float cameraTarget; //the value we're trying to get the camera to
    public float zoomOutModifier; //how fast the camera zooms in
    public AudioClip zoomSound;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(ZoomCamera());
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private IEnumerator ZoomCamera()
    {
        // Waits cameraDelay seconds of scaled game time, one frame at a time.
        for (float timer = 0f; timer < cameraDelay; timer += Time.deltaTime)
        {
            yield return null;
        }

        // Needs an AudioSource on the same GameObject.
        GetComponent<AudioSource>().PlayOneShot(zoomSound);

        while (Camera.main.orthographicSize > cameraTarget)
        {
            Camera.main.orthographicSize -= Time.deltaTime * zoomOutModifier;
            yield return null;
        }

        // The last step can overshoot below the target, so snap to it exactly.
        Camera.main.orthographicSize = cameraTarget;
    }
}
