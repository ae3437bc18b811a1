/*
 * OnClose forwards to GlobalVariables.GC's quit handling when GC is set; WebGLLink holds nothing.
 */
using UnityEngine;

public class OnCloseListener : MonoBehaviour
{
    public void OnClose()
    {
        if(GlobalVariables.GC != null)
        {
            Debug.Log("Callback called from JS...");
            GlobalVariables.GC.OnApplicationQuit();
        }
    }
}

public class WebGLLink : MonoBehaviour
{
    
}
