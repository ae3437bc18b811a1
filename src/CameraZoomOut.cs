/*
 * Waits cameraDelay seconds, plays zoomSound once through the attached AudioSource, then widens
 * the main camera's orthographic size by zoomOutModifier per second until it reaches cameraTarget.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CameraZoomOut : MonoBehaviour {

	public float cameraDelay;
	public float cameraTarget;
	public float zoomOutModifier;
	public AudioClip zoomSound;

	void Start ()
	{
		StartCoroutine(ZoomCamera());
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	IEnumerator ZoomCamera()
	{
		for(float timer = 0.0f; timer < cameraDelay; timer+= Time.deltaTime)
		{
			yield return null;
		}

		GetComponent<AudioSource>().PlayOneShot(zoomSound);

		while(Camera.main.orthographicSize < cameraTarget)
		{
			Camera.main.orthographicSize += Time.deltaTime * zoomOutModifier;
			yield return null;
		}

		// Snaps to the exact target, because the last frame's step usually overshoots it.
		Camera.main.orthographicSize = cameraTarget;
	}

}
