/*
 * Drives a black hexagon mask used for scene transitions. Start builds the mask and, depending on
 * isOpening, either shrinks it from full size to nothing or grows it from nothing. The growing
 * path ends by loading LevelToLoad. Other code can call the public CloseMask overload to choose a
 * scene and start closing, or call OpenMask to run the opening animation again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadMaskController : MonoBehaviour
{
    public bool isOpening;
    public int LevelToLoad;
    public float maskSize;

    public Material LoadMaskMaterial;

    private GameObject polygonMask;

    // Start is called before the first frame update
    void Start()
    {
        createHexagon();
        if (isOpening)
        {
            LoadMaskMaterial.SetFloat("_Cutoff", 0f);
            OpenMask();
        }
        else
        {
            LoadMaskMaterial.SetFloat("_Cutoff", 1f);
            CloseMask();
        }
    }

    void createHexagon()
    {
        RegularPolygonCreator mask = new RegularPolygonCreator("Mask", 6, maskSize, LoadMaskMaterial, Color.black);
        polygonMask = mask.gameObject;
        // Shifts the mask 6 units along -z, away from the z range of 1 and above that the level
        // polygons use.
        polygonMask.transform.position += Vector3.back * 6f;
    }

    private void CloseMask()
    {
        StartCoroutine(AnimateCloseMask());
    }

    public void CloseMask(int LevelToLoad)
    {
        this.LevelToLoad = LevelToLoad;
        CloseMask();
    }

    public void OpenMask()
    {
        StartCoroutine(AnimateOpenMask());
    }
    
    IEnumerator AnimateCloseMask()
    {
        float scale = 0;
        polygonMask.transform.localScale = new Vector3(scale, scale, 1);
        while (scale < 1)
        {
            polygonMask.transform.localScale = new Vector3(scale, scale, 1);
            // Scale changes by deltaTime, so each animation lasts about one second regardless of
            // frame rate.
            scale += Time.deltaTime;
            yield return null;
        }
        // Forces the exact final size, because the loop exits at whatever value first passes 1.
        polygonMask.transform.localScale = new Vector3(1, 1, 1);
        // The scene loads only once the mask is at full size.
        SceneManager.LoadScene(LevelToLoad);
    }

    IEnumerator AnimateOpenMask()
    {
        float scale = 1;
        polygonMask.transform.localScale = new Vector3(scale, scale, 1);
        while (scale > 0)
        {
            polygonMask.transform.localScale = new Vector3(scale, scale, 1);
            scale -= Time.deltaTime;
            yield return null;
        }
        // Snaps to zero, because the loop stops at the first scale at or below 0, which can be
        // negative.
        polygonMask.transform.localScale = new Vector3(0f, 0f, 1);
    }
}
