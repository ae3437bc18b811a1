/*
 * fadeBar takes the MeshRenderer's material and lerps its colour from startColour to endColour
 * over the given seconds, then sets endColour exactly.
 */
using UnityEngine;
using System.Collections;

public class FadeBar : MonoBehaviour {

	public Color32 startColour;
	public Color32 endColour;

	Material material;

	public void fadeBar(float time = 1.0f)
	{
		material = gameObject.GetComponent<MeshRenderer>().material;
		StartCoroutine(animateFadeBar(time));
	}

	IEnumerator animateFadeBar(float time)
	{
		float timer = 0.0f;

		while(timer < time)
		{
			material.color = Color32.Lerp(startColour, endColour, timer/time);
			timer += Time.deltaTime;
			yield return null;
		}
		material.color = endColour;

	}


}
