/*
 * Grows a hexagon mask while a reset or quit input is held and shrinks it on release; when the
 * scale reaches 1 the chosen action runs once. Reset loads build index 3, and quit fades the mask
 * before loading build index 0. A click on HJEMController's tile button 1 also counts as quit.
 * Input is ignored until the reset and pause buttons have been released for one second in total.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class KeyboardMaskController : MonoBehaviour {

	public float maskSize;
	public Material LoadMaskMaterial;
	GameObject polygonMask;

	float curSize;

	enum MASK_REASON
	{
		NONE,
		RESET,
		QUIT
	}

	public GameObject crashObject;

    public HJEMGameController HJEMController;

	MASK_REASON maskReason;
	// Use this for initialization
	void Start ()
	{
		maskReason = MASK_REASON.NONE;
		createHexagon();
	}

	float releaseTime;
	bool hadInitialReset;
	
	// Update is called once per frame
	void Update ()
	{

		if(hadInitialReset)
		{

			if(Input.GetButton("Undo"))
			{
				maskReason = MASK_REASON.RESET;
			}
			else if(Input.GetButton("PauseC") || Input.GetButton("PauseK") || Input.GetButton("FF")) //gamepad R1
			{
				maskReason = MASK_REASON.QUIT;
			}
			else
			{
				maskReason = MASK_REASON.NONE;
			}

            if((Input.GetButton("ClickM") || Input.GetButton("ClickK") || Input.GetButton("ClickC")) && HJEMController.curTileValue == 1)
            {
                maskReason = MASK_REASON.QUIT;
            }
		}
		else
		{
			// releaseTime is never reset, so that second of release need not be continuous.
			if(!Input.GetButton("Undo") && !Input.GetButton("PauseC") && !Input.GetButton("PauseK"))
			{
				releaseTime += Time.deltaTime;

			}

			if(releaseTime > 1.0f)
			{
				hadInitialReset = true;
			}

		}

		// Holding grows the mask by 0.5 per second, so two seconds from zero reach full size;
		// releasing shrinks it at 1 per second.
		if(maskReason == MASK_REASON.NONE)
		{
			if(curSize > 0)
			{
				curSize -= Time.deltaTime;
			}
		}

		if(curSize < 0)
		{
			curSize = 0;
		}

		if(maskReason != MASK_REASON.NONE)
		{
			curSize += (Time.deltaTime/2.0f);
		}

		polygonMask.gameObject.transform.localScale = new Vector3(curSize,curSize,1);

		if(curSize >= 1)
		{
			// resetCalled is never cleared, so the action runs at most once for this object.
			if(resetCalled == false)
			{
				resetCalled = true;
				enactMaskReason();
			}
		}


	}

	bool resetCalled;
	void enactMaskReason()
	{
		if(maskReason == MASK_REASON.RESET)
		{
			SceneManager.LoadScene(3);
		}
		else if(maskReason == MASK_REASON.QUIT)
		{
			StartCoroutine(QuitFade());
		}
	}

	void createHexagon()
	{
		RegularPolygonCreator polygonMaskObject = new RegularPolygonCreator("KeyboardMask", 6, maskSize, LoadMaskMaterial, Color.white);
		polygonMask = polygonMaskObject.gameObject;
		polygonMask.transform.position += Vector3.back * 7;
	}

	/// <summary>
	/// Sets all three colour channels to Easing.easeInQuad(1 - percent) as percent rises from 0 to
	/// 1 over totalTime, then loads build index 0.
	/// </summary>
	IEnumerator QuitFade(float totalTime = 1.0f)
	{
		float timeTaken = 0;
		float percent = 0.0f;

		Material polyMaterial = polygonMask.GetComponent<MeshRenderer>().material;

		Instantiate(crashObject);

		while (percent < 1)
		{
			timeTaken += Time.deltaTime;
			percent = timeTaken / totalTime;
			polyMaterial.color = new Color(Easing.easeInQuad(1 - percent), Easing.easeInQuad(1 - percent), Easing.easeInQuad(1 - percent));
			yield return null;
		}

        polyMaterial = GlobalVariables.wallMaterial;
        SceneManager.LoadScene(0);
    }

}
