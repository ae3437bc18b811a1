/*
 * Once StartBurner gives it a tile, fades the burn effect's colour from white toward black over
 * LifeSpan seconds. It then clears that tile in GlobalVariables, destroys any interactable found
 * there and destroys itself.
 */
using UnityEngine;

public class BurnController : MonoBehaviour
{
    public MeshRenderer mr;
    public float LifeSpan;

    float timeSinceBirth = 0;
    float percent = 0;

    bool activated = false;

    int x;
    int y;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (activated)
        {
            percent = (timeSinceBirth / LifeSpan);
            // Each channel starts at 1 and drops along its own easing curve: red quintic, green
            // cubic, blue linear. Red and green therefore hold bright longest while blue falls
            // steadily.
            mr.material.color = new Color(1f + -1f * Easing.easeInQuin(percent), 1f + -1f * Easing.easeInCubic(percent), 1f + -1f * Easing.linear(percent));
            if (percent >= 1)
            {
                InteractableController controller = GlobalVariables.GetInteractableControllerAt(x, y);
                GlobalVariables.SetTileAt(x, y, 0);
                if (controller != null)
                {
                    Destroy(controller.gameObject);
                    GlobalVariables.RemoveInteractableControllerAt(x, y);
                }
                Destroy(gameObject);
            }
            // Time is added after the check, so the first active frame uses percent 0.
            timeSinceBirth += Time.deltaTime;
        }
    }
    
    public void StartBurner(int x, int y)
    {
        this.x = x;
        this.y = y;
        activated = true;
    }
}
