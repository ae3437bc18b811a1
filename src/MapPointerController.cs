using UnityEngine;

public class MapPointerController : MonoBehaviour
{
    public GameObject PointerObject;

    private float curSize;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Scales the pointer between 0.9 and 1.1, a full cycle taking about 3.14 seconds.
        curSize = 1 + Mathf.Sin(Time.timeSinceLevelLoad*2) * 0.1f;
        PointerObject.transform.localScale = new Vector3(curSize, curSize, 1);
    }
}
