/*
 * A status light for one power node that shows either Activated or Deactivated, chosen from
 * GlobalVariables.powerNodesActive whenever the object is enabled. LinkToCorrectNode only records
 * the node, so the display changes on the next enable. SetupPiece registers the meshes for fading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NodeStatusController : InteractableController
{
    public GameObject Deactivated;
    public GameObject Activated;
    public GameObject OuterPiece;
    public GameObject MidPiece;
    public GameObject InnerPiece;
    public MeshRenderer[] ToFade;
    private int NodeNumber;

    private float currentRingSpeed = 120;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void OnEnable()
    {
        // Both objects are hidden first, so exactly one is shown afterwards. Until
        // LinkToCorrectNode runs, NodeNumber is 0.
        Deactivated.SetActive(false);
        Activated.SetActive(false);
        if(GlobalVariables.powerNodesActive[NodeNumber])
        {
            Activated.SetActive(true);
        }
        else
        {
            Deactivated.SetActive(true);
        }
    }

    public void LinkToCorrectNode(int nodeNumber)
    {
        NodeNumber = nodeNumber;
    }

    public override void ActivatePiece()
    {
        StartCoroutine(ActivatePieceCR(1.0f));
    }
    public override void DeactivatePiece()
    {
        StartCoroutine(DeactivatePieceCR(1.0f));
    }

    public override void CheatComplete()
    {
    }

    public override int ClickPiece()
    {
        return TileValue;
    }

    public override void EnablePiece(bool enable)
    {
    }

    public override void FadePiece(bool fade)
    {
    }

    public override void PulseHit(byte pulse = 0)
    {
    }
    public override void SetupPiece(int tileX, int tileY, bool drag, bool click, int tileValue, InteractableController.PieceTypes pieceType)
    {
        TileX = tileX;
        TileY = tileY;
        // Drag and Click are forced off whatever the arguments say.
        Drag = false;
        Click = false;
        TileValue = tileValue;
        PieceType = pieceType;
        foreach (MeshRenderer mr in ToFade)
        {
            AddPieceToFade(mr);
        }
    }

    public override void InvalidAdjacent()
    {
    }
}
