using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The HJEM mini game played from its scenes as the host builds them: blocks spawn and fall on
/// the beat, the stick and the ring's turn buttons steer them, and each level ends in a load.
/// </summary>
public class HJEMSceneTests
{
    private const int LevelOne = HJEMScenes.Tutorial + 1;

    public HJEMSceneTests()
    {
        Engine.Clear();
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        Engine.SceneBuilder = Scenes.Build;
    }

    [Fact]
    public void LevelOneBlocksFallOnTheBeatTurnWithStickAndClickAndTheLevelEndsInALoad()
    {
        Engine.LoadScene(LevelOne);
        HJEMGameController game = GameObject.Find("GameController").GetComponent<HJEMGameController>();

        // The rings are built and the first three blocks wait on the outer ring for the next bar.
        Engine.Run(5f);
        BlockController[] blocks = HJEMGlobalVariables.CURRENTLY_FALLING.ToArray();
        Assert.Equal(3, blocks.Length);
        int[] sides = blocks.Select(Side).ToArray();
        Assert.All(blocks, b => Assert.Equal(OuterRing, Ring(b)));

        // The stick to the left turns them one side round (the game's moveBlocksRight).
        Input.SetAxis("Horizontal", -1f);
        Engine.Run(0.1f);
        Input.SetAxis("Horizontal", 0f);
        Assert.Equal(sides.Select(s => (s + 1) % HJEMGlobalVariables.NUM_SIDES), blocks.Select(Side));

        // So does a click on the turn button left of the quit button below the ring.
        Engine.Run(0.2f);
        Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(-2, -10, 0));
        Input.SetButton("ClickM", true);
        Engine.Run(0.1f);
        Input.SetButton("ClickM", false);
        Assert.Equal(2, game.curTileValue);
        Assert.Equal(sides.Select(s => (s + 2) % HJEMGlobalVariables.NUM_SIDES), blocks.Select(Side));

        // From the next bar (at about 6.3 s) they fall a ring a beat (0.6 s) and land on the centre.
        Engine.Run(3f);
        Assert.All(blocks, b => Assert.InRange(Ring(b), OuterRing - 5, OuterRing - 3));
        Engine.Run(4f);
        Assert.All(blocks, b => Assert.Same(b, HJEMGlobalVariables.BLOCK_ARRAY[Side(b), 0]));

        // Left alone, the blocks fill the rings until the score runs out, and the level reloads.
        for (int frame = 0; frame < 60 * 600 && game != null; frame++)
        {
            Engine.Frame();
        }
        Assert.Equal(0, HJEMGlobalVariables.SCORE);
        Assert.Equal(LevelOne, SceneManager.GetActiveScene().buildIndex);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TutorialLoadsLevelOneOnceThreeBlocksAreTurnedIntoTheGap()
    {
        Engine.LoadScene(HJEMScenes.Tutorial);
        ArrowController arrow = GameObject.Find("ArrowObject").GetComponent<ArrowController>();

        // Each coloured block waits at side 3 until turned to the gap at side 0, then drops in.
        Input.SetAxis("Horizontal", -1f);
        for (int frame = 0; frame < 60 * 120 && SceneManager.GetActiveScene().buildIndex == HJEMScenes.Tutorial; frame++)
        {
            Engine.Frame();
        }
        Assert.Equal(LevelOne, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(3, arrow.pieceColour);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ABlockLandingBeyondRingFourInAMatchCostsItsScoreOnce()
    {
        Engine.LoadScene(LevelOne);
        Engine.Run(1f);
        HJEMGameController game = GameObject.Find("GameController").GetComponent<HJEMGameController>();
        BlockController Block(int ring)
        {
            BlockController block = Object.Instantiate(game.Block).GetComponent<BlockController>();
            block.createIndividualBlock(1, ring, 1, false, true);
            block.startDrop(game);
            return block;
        }
        HJEMGlobalVariables.SET_BLOCK_AT(Block(4), 1, 4);
        HJEMGlobalVariables.SET_BLOCK_AT(Block(5), 1, 5);
        BlockController top = Block(6);
        Engine.Run(0.1f);

        // Landing on ring 6, it makes three of a colour: 2 for the landing, 10 for each block.
        HJEMGlobalVariables.SCORE = 50;
        top.dropBlockOneRing();
        Engine.Run(0.1f);
        Assert.Equal(22, HJEMGlobalVariables.SCORE);
        Assert.Null(HJEMGlobalVariables.GET_BLOCK_AT(1, 4));
    }

    private static int OuterRing
    {
        get { return HJEMGlobalVariables.NUM_RINGS - 1; }
    }

    // A block's side and ring, read back from the angle and radius it is drawn at.
    private static int Side(BlockController block)
    {
        int sides = HJEMGlobalVariables.NUM_SIDES;
        return (Mathf.RoundToInt(block.getCurAngle() * Mathf.Rad2Deg * sides / 360f + 0.5f) + sides) % sides;
    }

    private static int Ring(BlockController block)
    {
        return Mathf.RoundToInt((block.getCurDist() - HJEMGlobalVariables.CENTRE_SIZE) / HJEMGlobalVariables.SEGMENT_WIDTH);
    }
}
