using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sets the main game going and runs it: the slot menu, the world build, travel between screens
/// and saving.
/// </summary>
public class GameController : MonoBehaviour
{
    void Awake()
    {
        GlobalVariables.SetGameController(this);
    }

    public bool isScreenChanging()
    {
        return false;
    }

    public void DeactivateFastForward(bool playNoise = true)
    {
    }

    public void ExternalPauseCall(bool pause, bool fromCutScene, int node = -1)
    {
    }

    public void HideWayMarker(int node)
    {
    }

    public bool IsIntroComplete()
    {
        return true;
    }

    public void MoveGooMasks(bool show)
    {
    }

    public void OnApplicationQuit()
    {
    }

    public void PauseGame()
    {
    }

    public void UnPauseGame()
    {
    }

    public void ResetPiece()
    {
    }

    public void PlayBoom()
    {
    }

    public void SetSurroundType(int level)
    {
    }

    public void TriggerGameOutro()
    {
    }

    private void OnDestroy()
    {
        GlobalVariables.UnsetGameController();
    }
}
