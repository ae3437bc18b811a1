/*
 * A door piece tied to one power node, shown closed while that node is off and open once it is on.
 * LinkToCorrectNode picks the node, moves the shared glyph one unit left or right and shows that
 * node's glyph. SetupPiece registers the meshes to fade and hides the piece.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NodeDoorController : InteractableController
{
    public GameObject DoorPiece;
    public MeshRenderer[] ToFade;
    public GameObject Glyph;
    public GameObject[] Glyphs;
    private int NodeNumber;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// The check runs each time the object is enabled. NodeNumber stays 0 until LinkToCorrectNode
    /// runs, so an earlier enable reads node 0.
    /// </summary>
    private void OnEnable()
    {
        DoorPiece.SetActive(true);
        if(GlobalVariables.powerNodesActive[NodeNumber])
        {
            DoorPiece.SetActive(false);
        }
    }

    public void LinkToCorrectNode(int nodeNumber)
    {
        NodeNumber = nodeNumber;
        if(NodeNumber == 0 || NodeNumber == 4 || NodeNumber == 5 || NodeNumber == 6)
        {
            // Nodes 0, 4, 5 and 6 put the glyph one unit left and all other nodes one unit right.
            // Each call moves it again.
            Glyph.transform.position = new Vector3(Glyph.transform.position.x - 1, Glyph.transform.position.y, Glyph.transform.position.z);
        }
        else
        {
            Glyph.transform.position = new Vector3(Glyph.transform.position.x + 1, Glyph.transform.position.y, Glyph.transform.position.z);
        }
        Glyphs[NodeNumber].SetActive(true);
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
        Drag = false;
        Click = false;
        TileValue = tileValue;
        PieceType = pieceType;
        foreach (MeshRenderer mr in ToFade)
        {
            AddPieceToFade(mr);
        }
        DeactivateInstant();
    }

    public override void InvalidAdjacent()
    {
    }
}
