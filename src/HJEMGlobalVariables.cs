/*
 * Static board state shared across the game: a grid of BlockController references indexed [side,
 * ring], the set of falling blocks, and a score kept between 0 and 100. Sides wrap around, while
 * rings outside the grid count as filled. CREATE_NEW_ARRAYS must run before any grid access,
 * because BLOCK_ARRAY starts null.
 */
using System.Collections.Generic;
using UnityEngine;

public class HJEMGlobalVariables
{
    public static UnityEngine.Color32[] pieceColours;
    public static UnityEngine.Color32 BACKGROUND_COLOUR;

    /// <summary>
    /// Changes to the grid dimensions take effect only at the next CREATE_NEW_ARRAYS.
    /// </summary>
    public static int NUM_SIDES = 12;
    public static int NUM_RINGS = 12;
    public static float CENTRE_SIZE = 6;
    public static float SEGMENT_WIDTH = 2;
    public static float SPAWN_SPEED = 2.5f;
    public static float DROP_SPEED = 0.25f;
    public static float HALF_LINE = 0.04f;

    public static int SCORE = 100;

    public static BlockController[,] BLOCK_ARRAY;

    public static void CREATE_NEW_ARRAYS()
    {
        BLOCK_ARRAY = new BlockController[NUM_SIDES, NUM_RINGS];

        CURRENTLY_FALLING = new HashSet<BlockController>();
    }

    public static HashSet<BlockController> CURRENTLY_FALLING = new HashSet<BlockController>();

    public static bool ANY_BLOCKS_DROPPING()
    {
        if(CURRENTLY_FALLING.Count > 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Clamps after adding, so from 90 a +25 gives 100 and a -120 gives 0.
    /// </summary>
    public static void ALTER_SCORE(int value)
    {
        SCORE += value;
        if (SCORE > 100)
        {
            SCORE = 100;
        }
        if (SCORE < 0)
        {
            SCORE = 0;
        }
    }

    public static void DROP_ALL_BLOCKS()
    {
        BlockController block;

        for (int i = 0; i < NUM_RINGS; i++)
        {
            for (int j = 0; j < NUM_SIDES; j++)
            {
                block = GET_BLOCK_AT(j, i);
                if(block != null)
                {
                    block.dropBlockOneRing();
                }
            }
        }
    }

    /// <summary>
    /// Sides wrap by one lap, so with 12 sides -1 means 11 and 12 means 0; any ring outside
    /// 0..NUM_RINGS-1 reports filled, so both ring edges act as occupied.
    /// </summary>
    public static bool IS_POS_FILLED(int pos, int ring)
    {
        if (pos >= NUM_SIDES)
        {
            pos -= NUM_SIDES;
        }

        if (pos < 0)
        {
            pos += NUM_SIDES;
        }

        if(ring < 0 || ring >= NUM_RINGS)
        {
            return true;
        }

        return BLOCK_ARRAY[pos % NUM_SIDES, ring] != null;
    }

    /// <summary>
    /// Unlike IS_POS_FILLED, an out-of-range ring returns null here.
    /// </summary>
    public static BlockController GET_BLOCK_AT(int pos, int ring)
    {
        if (pos >= NUM_SIDES)
        {
            pos -= NUM_SIDES;
        }
        else if (pos < 0)
        {
            pos += NUM_SIDES;
        }
        if (ring >= NUM_RINGS || ring < 0)
        {
            return null;
        }


        if (IS_POS_FILLED(pos,ring))
        {
            return BLOCK_ARRAY[pos, ring];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Writes only into an empty cell, so an occupied cell keeps its block and an out-of-range ring
    /// is ignored; pos is used unwrapped in the write and must already be in range.
    /// </summary>
    public static void SET_BLOCK_AT(BlockController block, int pos, int ring)
    {
        if (!IS_POS_FILLED(pos,ring))
        {
            BLOCK_ARRAY[pos, ring] = block;
        }
    }

    public static void DELETE_BLOCK_AT(int pos, int ring)
    {
        BLOCK_ARRAY[pos, ring] = null;
    }


    /// <summary>
    /// numRings 0 gives true.
    /// </summary>
    public static bool CHECK_FOR_FULL_RINGS(int numRings)
    {
        bool status = true;

        for (int i = 0; i < numRings; i++)
        {
            if (!CHECK_FOR_RING_AT(i))
            {
                status = false;
                break;
            }
        }

        return status;
    }

    public static bool CHECK_FOR_RING_AT(int ring)
    {
        bool status = true;

        for (int i = 0; i < NUM_SIDES; i++)
        {
            if (!IS_POS_FILLED(i,ring))
            {
                status = false;
                break;
            }
        }

        return status;
    }

}
