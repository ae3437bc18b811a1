/*
 * Shows whether shaking is on: when active, ShakeItem jitters on x for one second in every four
 * and the cross is hidden, otherwise the cross is shown. SelectItem colours the highlight and
 * cross green, red or Disabled from the selection and that flag.
 */
using UnityEngine;

public class ShakeUIController : MonoBehaviour
{

    public GameObject ShakeItem;
    public GameObject CrossItem;

    public MeshRenderer Highlight;
    public MeshRenderer Cross1;
    public MeshRenderer Cross2;

    public Material Selected;
    public Material Disabled;
    Material Red;
    Material Green;

    Vector3 startPos;
    float timeCounter;
    public float shake = 0.1f;

    bool activeShake;


    // Start is called before the first frame update
    void Start()
    {   
        startPos = ShakeItem.transform.localPosition;
    }

    // Update is called once per frame
    void Update()
    {
        timeCounter += Time.deltaTime;
        // The modulo picks the first second of each four-second cycle; the offset is random within
        // ±shake and only on x.
        if (activeShake && timeCounter % 4 < 1) {
            ShakeItem.transform.localPosition = new Vector3(startPos.x + Random.Range(-shake, shake), startPos.y, startPos.z);
        } else {
            ShakeItem.transform.localPosition = startPos;
        }

        // Subtracting 1000, a multiple of 4, keeps the cycle phase while stopping the float from
        // growing.
        if (timeCounter > 1000) { timeCounter -= 1000; }
    }

    public void SetupShakeItem(bool activeShake) {
        this.activeShake = activeShake;

        if (activeShake) {
            CrossItem.SetActive(false);
        } else {
            CrossItem.SetActive(true);
        }
    }

    public void SelectItem(bool selected) {
        // Red and Green are fetched on the first call only and stay null until then.
        if (Red == null) {
            Red = GlobalVariables.GetColourMaterial(false, true, false, false, false);
            Green = GlobalVariables.GetColourMaterial(false, false, true, false, false);
        }

        if (selected) {
            // Selected with shake on shows a green highlight and a disabled cross; with shake off
            // all three turn red.
            if (activeShake) {
                Highlight.material = Green;
                Cross1.material = Disabled;
                Cross2.material = Disabled;
            } else {
                Highlight.material = Red;
                Cross1.material = Red;
                Cross2.material = Red;
            }
        } else {
            Highlight.material = Disabled;
            Cross1.material = Disabled;
            Cross2.material = Disabled;
        }
    }
}
