using UnityEngine;
using UnityEngine.SceneManagement;

public class CrashOverSceneController : MonoBehaviour {

	float time;
	// Use this for initialization
	void Start () {
		// Kept alive across the scene load that follows a crash, then removed after 3.5 seconds.
		DontDestroyOnLoad(gameObject);
	}
	
	// Update is called once per frame
	void Update () {
		time += Time.deltaTime;
		if(time > 3.5f)
		{
			Destroy(gameObject);
		}

	}
}
