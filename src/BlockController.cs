/*
 * Controls one block on a circular grid, placed by a side index curPos around NUM_SIDES sides and
 * a ring index curRing counted outward from the centre. createIndividualBlock sets the block's
 * cell and colour and builds its mesh, and moveLeft and moveRight step it around the circle,
 * wrapping at the ends. dropBlockOneRing moves the block one ring inward while that cell is free;
 * otherwise it records the block in the shared HJEMGlobalVariables grid. A frame later it clears
 * any connected group of three or more of its colour, removes a block left beyond ring 4, and
 * checks whether the level is complete.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;

public class BlockController : MonoBehaviour
{
    public GameObject BlockPrefab;
    public GameObject[] GlyphPrefabs;

    private GameObject block;
    private int curPos;
    private int curRing = 11;
    /// <summary>
    /// Each side's arc in degrees; with 8 sides it is 45. angleAdjust shifts by minus half a side
    /// (-22.5), so side 0 is centred on the top of the circle.
    /// </summary>
    private float angleStep = 360.0f / HJEMGlobalVariables.NUM_SIDES;
    private float angleAdjust = 180.0f / -HJEMGlobalVariables.NUM_SIDES;
    private float timer = 0;
    private bool isFalling = false;
    private bool isFreeToMove = true;
    private bool isMovementLocked = false;
    private int colourNum = -1;
    private HJEMGameController gameController;
    /// <summary>
    /// The default of -99 is a value the wrapping in moveLeft and moveRight never produces.
    /// </summary>
    private int targetSide = -99;
    private BlockController[] surroundingBlocks = new BlockController[4];

    private float inputDelay = 0.1f;
    private float inputTimer;
    private bool addedScore = false;

    // Start is called before the first frame update
    void Start()
    {
        HJEMGlobalVariables.CURRENTLY_FALLING.Add(this);
    }

    public void startDrop(HJEMGameController gameController)
    {
        this.gameController = gameController;
        isFalling = true;
        isFreeToMove = true;
    }

    // Update is called once per frame
    void Update()
    {
        // Once the block reaches its target side, it locks and notifies the controller a single
        // time; the lock stops this check from firing again.
        if (!isMovementLocked && curPos == targetSide)
        {
            isMovementLocked = true;
            isFalling = true;
            isFreeToMove = true;
            GameObject.Find("GameController").GetComponent<HJEMGameController>().BlockHitTarget(this);
        }
    }

    public bool canMoveLeft()
    {
        // A locked block reports that it can move, but moveLeft then does nothing for it.
        if (isMovementLocked)
        {
            return true;
        }
        return !HJEMGlobalVariables.IS_POS_FILLED(curPos - 1, curRing);
    }

    public bool canMoveRight()
    {
        if (isMovementLocked)
        {
            return true;
        }
        return !HJEMGlobalVariables.IS_POS_FILLED(curPos + 1, curRing);
    }

    public void moveLeft()
    {
        if (isMovementLocked)
        {
            return;
        }
        curPos--;
        // Wraps around the circle: with 8 sides, moving left from side 0 gives -1, which becomes
        // 7.
        if (curPos < 0)
        {
            curPos += HJEMGlobalVariables.NUM_SIDES;
        }
        updateVerticies(curPos, curRing);
    }

    public void moveRight()
    {
        if (isMovementLocked)
        {
            return;
        }
        curPos++;
        if (curPos >= HJEMGlobalVariables.NUM_SIDES)
        {
            curPos -= HJEMGlobalVariables.NUM_SIDES;
        }
        updateVerticies(curPos, curRing);
    }

    public void dropBlockOneRing()
    {
        // When the ring below is free, the block leaves its current grid cell; it is only written
        // into the grid when it lands.
        if (!HJEMGlobalVariables.IS_POS_FILLED(curPos, curRing - 1))
        {
            HJEMGlobalVariables.DELETE_BLOCK_AT(curPos, curRing);
            curRing--;
            updateVerticies(curPos, curRing);
            HJEMGlobalVariables.CURRENTLY_FALLING.Add(this);

        }
        else
        {
            // Landing: the block is locked in place, stored in the grid, removed from the falling
            // list, and then tested for matches.
            isMovementLocked = true;
            HJEMGlobalVariables.SET_BLOCK_AT(this, curPos, curRing);
            isFalling = false;
            HJEMGlobalVariables.CURRENTLY_FALLING.Remove(this);


            testMatches();

            // addedScore ensures the landing bonus of 2 is added only once per block.
            if (!addedScore)
            {
                HJEMGlobalVariables.ALTER_SCORE(2);
                addedScore = true;
            }
        }
        timer = 0;


    }

    private void testMatches()
    {
        // Unity's overloaded null check stops a destroyed block from starting the coroutine.
        if (this != null)
        {
            StartCoroutine(testMatchesDelay());
        }
    }

    private IEnumerator testMatchesDelay()
    {
        // The one-frame wait runs the search after the rest of this frame's updates, so blocks
        // that land in the same frame are already in the grid.
        yield return null;
        // Colour 0 never takes part in matches.
        if (colourNum != 0)
        {
            List<BlockController> surroundings = new List<BlockController>();
            surroundings = GetSurroundingOfSameColour(surroundings, colourNum);
            // A group needs three or more blocks. Each block subtracts 10 from the score, and the
            // controller is told 10 per block; for example, 4 blocks gives 40.
            if (surroundings.Count > 2)
            {
                foreach (BlockController matchedBlock in surroundings)
                {
                    matchedBlock.tellBlockToDestroy(10);
                }
                gameController.BlocksDestroyed(10 * surroundings.Count);
            }
        }

        // Any block that lands beyond ring 4 is removed, unless a match has already cleared it.
        if (curRing > 4 && HJEMGlobalVariables.GET_BLOCK_AT(curPos, curRing) == this)
        {
            tellBlockToDestroy(10);
            gameController.BlocksDestroyed(10);
        }
        // The second wait lets this frame's Destroy calls take effect before the full-ring check.
        yield return null;

        if (gameController != null && HJEMGlobalVariables.CHECK_FOR_FULL_RINGS(5))
        {
            gameController.LevelComplete();
            // Stops this block's coroutines once the level is complete.
            StopAllCoroutines();
        }

    }

    /// <summary>
    /// Depth-first flood fill over the four neighbours, outward, inward and to either side, sharing
    /// one list. The Contains check stops revisits, so each block is added once, and recursion
    /// depth grows with the size of the group.
    /// </summary>
    public List<BlockController> GetSurroundingOfSameColour(List<BlockController> currentBlocks, int colour)
    {
        if (currentBlocks.Contains(this))
        {
            return currentBlocks;
        }

        if (colourNum != colour)
        {
            return currentBlocks;
        }
        currentBlocks.Add(this);

        BlockController neighbour;

        neighbour = HJEMGlobalVariables.GET_BLOCK_AT(curPos, curRing + 1);
        if (neighbour != null)
        {
            currentBlocks = neighbour.GetSurroundingOfSameColour(currentBlocks, colour);
        }

        neighbour = HJEMGlobalVariables.GET_BLOCK_AT(curPos, curRing - 1);
        if (neighbour != null)
        {
            currentBlocks = neighbour.GetSurroundingOfSameColour(currentBlocks, colour);
        }

        neighbour = HJEMGlobalVariables.GET_BLOCK_AT(curPos + 1, curRing);
        if (neighbour != null)
        {
            currentBlocks = neighbour.GetSurroundingOfSameColour(currentBlocks, colour);
        }

        neighbour = HJEMGlobalVariables.GET_BLOCK_AT(curPos - 1, curRing);
        if (neighbour != null)
        {
            currentBlocks = neighbour.GetSurroundingOfSameColour(currentBlocks, colour);
        }

        return currentBlocks;
    }

    /// <summary>
    /// Removes the block by charging scoreHit against the score, clearing its grid cell, and
    /// destroying its GameObject.
    /// </summary>
    public void tellBlockToDestroy(int scoreHit)
    {
        HJEMGlobalVariables.ALTER_SCORE(-scoreHit);

        HJEMGlobalVariables.DELETE_BLOCK_AT(curPos, curRing);
        Destroy(gameObject);
    }


    public void createIndividualBlock(int startPos, int startRing, int colourNumber, bool fallImmediately, bool isMovementLocked = false, int targetSide = -99)
    {
        curPos = startPos;
        curRing = startRing;
        colourNum = colourNumber;
        this.targetSide = targetSide;

        // The visible mesh is a child instance of BlockPrefab; updateVerticies reshapes it.
        block = Instantiate(BlockPrefab, transform);
        block.GetComponent<MeshRenderer>().material.color = HJEMGlobalVariables.pieceColours[colourNumber];
        // Colour n shows GlyphPrefabs[n-1], so colour 0 has no glyph.
        if (colourNum > 0)
        {
            GlyphPrefabs[colourNum - 1].SetActive(true);
        }
        updateVerticies(curPos, curRing);
        // fallImmediately sets both isFalling and isFreeToMove.
        isFalling = fallImmediately;
        isFreeToMove = fallImmediately;
        this.isMovementLocked = isMovementLocked;
    }

    private void updateVerticies(int position, int ring)
    {
        // Unity's null check returns early if this component has already been destroyed.
        if (this == null)
        {
            return;
        }

        if (gameObject == null)
        {
            return;
        }

        // MeshFilter.mesh gives this block its own mesh copy, so reshaping it leaves other blocks
        // unchanged.
        Mesh mesh = block.GetComponent<MeshFilter>().mesh;

        // The block is a segment of a ring: ring r spans CENTRE_SIZE + r·SEGMENT_WIDTH to
        // CENTRE_SIZE + (r+1)·SEGMENT_WIDTH. Vertices 0 and 1 sit on the outer edge and 2 and 3 on
        // the inner edge, at the side's start and end angles.
        float outerDist = HJEMGlobalVariables.CENTRE_SIZE + ((ring + 1) * HJEMGlobalVariables.SEGMENT_WIDTH);
        float innerDist = HJEMGlobalVariables.CENTRE_SIZE + ((ring) * HJEMGlobalVariables.SEGMENT_WIDTH);

        Vector3[] vertices = new Vector3[] {
            new Vector3(Mathf.Sin((position * angleStep + angleAdjust) * Mathf.Deg2Rad) * outerDist, Mathf.Cos((position * angleStep + angleAdjust) * Mathf.Deg2Rad) * outerDist, 0.0f),
            new Vector3(Mathf.Sin(((position + 1) * angleStep + angleAdjust) * Mathf.Deg2Rad) * outerDist, Mathf.Cos(((position + 1) * angleStep + angleAdjust) * Mathf.Deg2Rad) * outerDist, 0.0f),
            new Vector3(Mathf.Sin((position * angleStep + angleAdjust) * Mathf.Deg2Rad) * innerDist, Mathf.Cos((position * angleStep + angleAdjust) * Mathf.Deg2Rad) * innerDist, 0.0f),
            new Vector3(Mathf.Sin(((position + 1) * angleStep + angleAdjust) * Mathf.Deg2Rad) * innerDist, Mathf.Cos(((position + 1) * angleStep + angleAdjust) * Mathf.Deg2Rad) * innerDist, 0.0f)
        };
        mesh.vertices = vertices;

        // Two triangles, (1,2,0) and (1,3,2), cover the four corners.
        mesh.triangles = new int[] { 1, 2, 0, 1, 3, 2 };
        mesh.RecalculateNormals();

        // The glyph sits at the average of the four corners, at z -1.
        float avgX = 0;
        float avgY = 0;
        for (int i = 0; i < 4; i++)
        {
            avgX += vertices[i].x;
            avgY += vertices[i].y;
        }
        avgX /= 4;
        avgY /= 4;

        if (colourNum > 0)
        {
            GlyphPrefabs[colourNum - 1].transform.localPosition = new Vector3(avgX, avgY, -1.0f);
        }
    }

    public int getColourNum()
    {
        return colourNum;
    }

    public float getCurAngle()
    {
        // Returns the angle of the side's starting edge in radians, not its centre.
        return (curPos * angleStep + angleAdjust) * Mathf.Deg2Rad;
    }

    public float getCurDist()
    {
        // Returns the inner radius of the current ring.
        return HJEMGlobalVariables.CENTRE_SIZE + curRing * HJEMGlobalVariables.SEGMENT_WIDTH;
    }
}
