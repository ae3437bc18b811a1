/*
 * Runs the main ring-drop game against a beat clock derived from BPM. Each frame checkTiming flags
 * beat and bar boundaries. On a bar, queued blocks move from blocksToDrop into droppingBlocks and
 * a fresh set may be queued, and on every beat the dropping set is lowered by one ring. Keyboard
 * axes or clicks on three on-screen tile buttons shift the dropping set sideways as a group. A
 * tutorial mode replaces random spawning with scripted rows and three target blocks, and score,
 * distortion wobble, bar fades and level transitions are driven from here too.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering.PostProcessing;

public class HJEMGameController : MonoBehaviour
{
    //================ CONTROLLER VARIABLES
    public float BPM = 100f;
    /// <summary>
    /// Beats per bar and bars per pattern are read only in Start, where they derive the bar and
    /// pattern lengths.
    /// </summary>
    public int beatsPerBar = 4;
    public int barsPerPattern = 3;
    public int numSegments = 6;

	/// <summary>
	/// Moved every frame by UpdateCursor, either following the mouse or easing onto a tile button.
	/// </summary>
	public CursorController interactiveCursor;

    /// <summary>
    /// Selects the scripted tutorial path in Update and StartBlocks instead of random spawning.
    /// </summary>
    public bool isTutorial;

    //================= BEAT COUNTING
    private float beatTime;
    private float barTime;
    private float patternTime;

    private float timeSinceLastBeat;
    private float timeSinceLastBar;
    private float timeSinceLastPattern;

    /// <summary>
    /// Each flag is true for a single frame only, because checkTiming clears all three before
    /// testing the counters.
    /// </summary>
    private bool beatThisFrame;
    private bool barThisFrame;
    private bool patternThisFrame;

    //=========== BLOCK CONTROL
    List<BlockController> blocksToDrop = new List<BlockController>(); //Queue
    /// <summary>
    /// Blocks released from blocksToDrop on a bar; these are lowered a ring on each beat and
    /// shifted together by input, while blocksToDrop holds spawned blocks that have not been
    /// released yet.
    /// </summary>
    List<BlockController> droppingBlocks = new List<BlockController>();
    bool gameStarted;
    /// <summary>
    /// A request to create blocks on the next bar; in the normal game Update raises it whenever
    /// HJEMGlobalVariables reports nothing falling.
    /// </summary>
    bool spawnNewBlock;
    public GameObject Block;

    /// <summary>
    /// Minimum gap in seconds between sideways moves, so a held key or button repeats at most about
    /// five times a second.
    /// </summary>
    float timeBetweenMoves = 0.2f;
    float timeSinceLastMove;

    AudioSource audioSource;
    /// <summary>
    /// Wobble strength that Update writes into GlobalVariables.FastForwardAmount; BlocksDestroyed
    /// sets it to 0.2.
    /// </summary>
    float distortAmount;

    public AudioClip[] soundEffects;

    float segmentSize;
    int currentSegment;
    int targetSegment;
	Vector3 mousePosition;
	/// <summary>
	/// 0 when the cursor is off the buttons, otherwise 1, 2 or 3; it is public because
	/// KeyboardMaskController treats a click on button 1 as quit.
	/// </summary>
	public int curTileValue = 0;
    Vector3 joystickOffset = Vector3.zero;
    Vector3 joyOffsetThisTick = Vector3.zero;
	Vector3 screenPoint;

	public GameObject crashObject;

    /// <summary>
    /// Makes the first spawn of the normal game a fixed three-block pattern with colours 1, 2 and
    /// 3.
    /// </summary>
    bool firstDrop = true;

    public PostProcessProfile HJEMPostProcessVolume;
    private ChromaticAberration aberration;
    private Bloom bloom;

    /// <summary>
    /// Colour of the current tutorial target block; it goes 1, 2, 3, and the third landing ends the
    /// level.
    /// </summary>
    int targetBlock = 1;
    //---------------- START
    void Start()
    {
        // With this false, the game stops updating while the window lacks focus.
        Application.runInBackground = false;

        //SET UP VARIABLES
        segmentSize = 128f / numSegments;

        Cursor.visible = false;
        audioSource = GetComponent<AudioSource>();

        // The score and grid are reset on every scene start, because HJEMGlobalVariables is static
        // and outlives scene loads.
        HJEMGlobalVariables.SCORE = 100;

        HJEMGlobalVariables.CREATE_NEW_ARRAYS();

        blocksToDrop.Clear();
        droppingBlocks.Clear();

        gameStarted = false;
        spawnNewBlock = false;

        timeSinceLastBeat = timeSinceLastBar = timeSinceLastPattern = 0.0f;

        // Seconds per beat are 60 / BPM, so 100 BPM gives 0.6 s, a 4-beat bar 2.4 s and a 3-bar
        // pattern 7.2 s.
        beatTime = 60.0f / BPM;
        barTime = beatTime * beatsPerBar;
        patternTime = barTime * barsPerPattern;

        // Both settings must exist in the profile, since their intensities are written without a
        // check below.
        HJEMPostProcessVolume.TryGetSettings(out aberration);
        HJEMPostProcessVolume.TryGetSettings(out bloom);

        // Level 2 means off, 1 medium and any other value high; bloom uses the same coding with
        // 1.0 as its lowest value.
        if(GlobalVariables.AberationLevel == 2) //off at start
        {
            aberration.intensity.value = 0.0f;
        }
        else if(GlobalVariables.AberationLevel == 1) //medium at start
        {
            aberration.intensity.value = 0.075f;
        }
        else //high at start
        {
            aberration.intensity.value = 0.15f;
        }

        if(GlobalVariables.BloomLevel == 2) //off at start
        {
            bloom.intensity.value = 1.0f;
        }
        else if(GlobalVariables.BloomLevel == 1) //medium at start
        {
            bloom.intensity.value = 3.0f;
        }
        else //high at start
        {
            bloom.intensity.value = 5.0f;
        }


        // GameObject.Find returns null when no active object has the name, so scenes without these
        // prompts skip the step.
        GameObject prompt;
        prompt = GameObject.Find("SwitchX");
        if(prompt != null)
        {
            prompt.SetActive(false);
        }
        prompt = GameObject.Find("StickIndicator");
        if(prompt != null)
        {
            prompt.SetActive(false);
        }

        // The level marker fades begin one bar after the scene starts.
        StartCoroutine(triggerBarFade(barTime));
    }

    /// <summary>
    /// Waits the given time, then fades markers over one beat by level index: index 0 fades L3, L2
    /// and L1, 1 fades L3 and L2, 2 fades only L3, 3 fades none, 4 fades L1, and 5 or more fades L1
    /// and L2. Each named object must exist when its branch runs.
    /// </summary>
    IEnumerator triggerBarFade(float time)
    {
        for(float timer = 0.0f; timer < time; timer+= Time.deltaTime)
        {
            yield return null;
        }
        int levelIndex = GetLevelIndex();

        if(levelIndex < 3)
        {
          GameObject.Find("L3").GetComponent<FadeBar>().fadeBar(beatTime);

        }

        if(levelIndex < 2)
        {
          GameObject.Find("L2").GetComponent<FadeBar>().fadeBar(beatTime);

        }

        if(levelIndex < 1)
        {
          GameObject.Find("L1").GetComponent<FadeBar>().fadeBar(beatTime);

        }
        if(levelIndex > 3)
        {
          GameObject.Find("L1").GetComponent<FadeBar>().fadeBar(beatTime);

        }

        if(levelIndex > 4)
        {
          GameObject.Find("L2").GetComponent<FadeBar>().fadeBar(beatTime);

        }
    }

    int GetLevelIndex()
    {
        // Build index 1 maps to level 0.
        return SceneManager.GetActiveScene().buildIndex-1;
    }

    void Update()
    {
        // The wobble decays by 0.2 per second, so the 0.2 from BlocksDestroyed dies out in one
        // second; the sine runs at 20 radians per second with peak distortAmount * 0.2, at most
        // 0.04.
        if (distortAmount > 0)
        {
            distortAmount -= Time.deltaTime / 5f;
            GlobalVariables.FastForwardAmount = (Mathf.Sin(Time.timeSinceLevelLoad * 20.0f) * distortAmount) * 0.2f;
        }
        else if (distortAmount <= 0)
        {
            // Clamps to zero, which also makes the written FastForwardAmount zero.
            distortAmount = 0;
            GlobalVariables.FastForwardAmount = (Mathf.Sin(Time.timeSinceLevelLoad * 20.0f) * distortAmount) * 0.2f;
        }

        if (gameStarted == true)
        {
            UpdateCursor();

            // Game over does not return early, so the rest of this frame still runs; CloseMask
            // gets the current build index, while LevelComplete passes the next one.
            if (HJEMGlobalVariables.SCORE <= 0)
            {
                //GAMEOVER STUFF
                gameStarted = false;

                Instantiate(crashObject);

                GameObject.Find("LoadMaskController").GetComponent<LoadMaskController>().CloseMask(SceneManager.GetActiveScene().buildIndex);
            }

            checkTiming();

            if (isTutorial == false) //KEEPING IN STANDARD REP GAME JUST INCASE!
            {
                // The request is raised once the previous set has left the falling set.
                if (spawnNewBlock == false)
                {
                    if (HJEMGlobalVariables.ANY_BLOCKS_DROPPING() == false)
                    {
                        spawnNewBlock = true;
                    }
                }

                // On a bar, blocks queued on an earlier bar begin dropping first, and blocks
                // created here stay queued until the following bar, giving one bar before they
                // move.
                if (barThisFrame)
                {
                    if (blocksToDrop.Count > 0)
                    {
                        foreach (BlockController block in blocksToDrop)
                        {
                            droppingBlocks.Add(block);
                            block.startDrop(this);
                        }
                        blocksToDrop.Clear();
                    }

                    if (spawnNewBlock == true)
                    {
                        if (blocksToDrop.Count <= 0)
                        {
                            CreateNewBlocks();
                        }
                        spawnNewBlock = false;
                    }
                }

                // Input is read only on frames without a beat, so a drop and a sideways shift
                // never happen in the same frame.
                if (beatThisFrame)
                {
                    dropAllBlocksOneRing();
                }
                else
                {
                    checkMovement();
                }
            }
            else //CONTROLLING TUTORIAL
            {
                // In the tutorial, input is read every frame and blocksToDrop is never flushed
                // here; queued target blocks still follow moves through the unchecked loops in
                // moveBlocksLeft and moveBlocksRight.
                checkMovement();

                if(beatThisFrame)
                {
                    //DROP BLOCKS INVIS
                    dropAllBlocksOneRing();
                }

                // A new target appears on the bar after BlockHitTarget raises spawnNewBlock.
                if(barThisFrame)
                {
                    if (spawnNewBlock == true)
                    {
                        spawnNewBlock = false;
                        createNewTutorialBlock();
                    }
                }


            }

            // The move cooldown only advances while the game is running.
            timeSinceLastMove += Time.deltaTime;
        }
    }


	/// <summary>
	/// Maps the mouse to a rounded tile, recognises the three button tiles, eases the cursor toward
	/// the button or the raw mouse point, then handles clicks.
	/// </summary>
	void UpdateCursor()
	{
		curTileValue = 0;
        mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		GlobalVariables.Location tile = GetCurrentTileFromMouse(mousePosition.x,mousePosition.y);
		// Tile row 10 is world y near -10 after the negation in GetCurrentTileFromMouse; column 0
		// gives value 1, -2 gives 2 and 2 gives 3.
		if(tile.y == 10)
		{
			if(tile.x == 0)
			{
				curTileValue = 1;
			}
			else if(tile.x == -2)
			{
				curTileValue = 2;
			}
			else if(tile.x == 2)
			{
				curTileValue = 3;
			}
		}
			
		if(curTileValue > 0)
		{
            interactiveCursor.AnimateToSelectPosition();
			// -tile.y undoes the negation, so the cursor eases onto the tile centre at a fixed
			// depth of -6.
			interactiveCursor.transform.position = Easing.CorrectedLerp(interactiveCursor.transform.position, new Vector3(tile.x,-tile.y,-6), GlobalVariables.CursorLockSpeed, Time.deltaTime);
		}
		else
		{
            interactiveCursor.AnimateFromSelectPosition();
			interactiveCursor.transform.position = Easing.CorrectedLerp(interactiveCursor.transform.position, new Vector3(mousePosition.x,mousePosition.y,-6), GlobalVariables.CursorLerpSpeed, Time.deltaTime);
		}

		CheckClick();

	}

	 /// <summary>
	 /// Holding any of the three click buttons on button 2 shifts blocks right, and on button 3
	 /// shifts them left, with the same cooldown as keyboard moves; button 1 has no effect here.
	 /// </summary>
	 void CheckClick()
	{
		if (curTileValue > 0)
		{

			if(Input.GetButton("ClickM") || Input.GetButton("ClickK") || Input.GetButton("ClickC"))
			 {
				 if(timeSinceLastMove > timeBetweenMoves)
				 {
					 if(curTileValue == 2)
					 {
						 moveBlocksRight();
						 timeSinceLastMove = 0;
					 }
					 else if(curTileValue == 3)
					 {
						 moveBlocksLeft();
						 timeSinceLastMove = 0;
					 }
				 }
			 }
		}
	}

	/// <summary>
	/// Rounds to the nearest integer and negates y, so world (1.6, -9.7) becomes tile (2, 10),
	/// which is button 3.
	/// </summary>
	GlobalVariables.Location GetCurrentTileFromMouse( float x, float y)
	{
		int xTile = Mathf.RoundToInt(x);
		int yTile = Mathf.RoundToInt(y);

	    return new GlobalVariables.Location(xTile, -yTile);
	}

    /// <summary>
    /// A negative axis shifts blocks right and a positive axis shifts them left, the same mapping
    /// as the two click buttons; HorizontalK counts only while its button is held.
    /// </summary>
    void checkMovement()
    {
        if (timeSinceLastMove > timeBetweenMoves)
        {
            if ((Input.GetAxis("Horizontal") < 0) || (Input.GetButton("HorizontalK") && Input.GetAxis("HorizontalK") < 0))
            {
                moveBlocksRight();
                timeSinceLastMove = 0;
            }
            else if ((Input.GetAxis("Horizontal") > 0) || (Input.GetButton("HorizontalK") && Input.GetAxis("HorizontalK") > 0))
            {
                moveBlocksLeft();
                timeSinceLastMove = 0;
            }
        }
    }

    bool levelCompleteTriggered;
    /// <summary>
    /// Runs once per scene through levelCompleteTriggered. Levels 0 to 2 go straight to the next
    /// build index, and later levels first play the white flash.
    /// </summary>
    public void LevelComplete()
    {
        if(levelCompleteTriggered == false)
        {
          levelCompleteTriggered = true;
          int levelIndex = GetLevelIndex();

          if(levelIndex < 3)
          {
            Instantiate(crashObject);
            GameObject.Find("LoadMaskController").GetComponent<LoadMaskController>().CloseMask(SceneManager.GetActiveScene().buildIndex + 1);
            // Also stops this object's other coroutines, such as a pending bar fade or the
            // tutorial row spawner.
            StopAllCoroutines();
          }
          else
          {
            StartCoroutine(flashAndLoadNextLevel());
          }
        }
    }

    IEnumerator flashAndLoadNextLevel()
    {
        gameStarted = false;

        // The volume is raised to full for the completion sound and restored before the coroutine
        // ends.
        float origVol = audioSource.volume;

        distortAmount = 0;
        GlobalVariables.FastForwardAmount = 0;

        audioSource.volume = 1.0f;
        audioSource.PlayOneShot(soundEffects[1]);

        //WAIT TO LET HJEM COMPLETE SOUND PLAY
        yield return new WaitForSecondsRealtime(0.5f);

        yield return null;

        float timer = 0.0f;
        Color32 original = Camera.main.backgroundColor;

        Camera.main.backgroundColor = Color.white;

        // The blend factor is timer / 2 and the loop stops at timer 1, so the colour reaches only
        // halfway back from white (factor 0.5) before the snap below.
        while (timer < 1)
        {
            yield return null;
            timer += Time.deltaTime;
            Camera.main.backgroundColor = Color.Lerp(Color.white, original, timer / 2);
        }

        Camera.main.backgroundColor = original;

        Instantiate(crashObject);

        GameObject.Find("LoadMaskController").GetComponent<LoadMaskController>().CloseMask(SceneManager.GetActiveScene().buildIndex + 1);

        audioSource.volume = origVol;
        StopAllCoroutines();
    }

    /// <summary>
    /// Plays soundEffects[0] and restarts the wobble at 0.2.
    /// </summary>
    public void BlocksDestroyed(int value)
    {
        audioSource.PlayOneShot(soundEffects[0]);
        distortAmount = 0.2f;

    }

    /// <summary>
    /// The dropping blocks move only as a group: if any one cannot move left, none of them do, and
    /// an empty list leaves canMoveLeft true. Queued blocks move without the check.
    /// </summary>
    void moveBlocksLeft()
    {
        bool canMoveLeft = true;

        foreach(BlockController block in droppingBlocks)
        {
            canMoveLeft &= block.canMoveLeft();
        }

        if(canMoveLeft)
        {
            foreach(BlockController block in droppingBlocks)
            {
                block.moveLeft();
            }
        }

        foreach(BlockController block in blocksToDrop)
        {
            block.moveLeft();
        }
    }

    /// <summary>
    /// Mirrors moveBlocksLeft for the right direction, using the same all-or-none check.
    /// </summary>
    void moveBlocksRight()
    {
        bool canMoveRight = true;

        foreach (BlockController block in droppingBlocks)
        {
            canMoveRight &= block.canMoveRight();
        }

        if (canMoveRight)
        {
            foreach (BlockController block in droppingBlocks)
            {
                block.moveRight();
            }

        }

        foreach (BlockController block in blocksToDrop)
        {
            block.moveRight();
        }

    }

    /// <summary>
    /// Subtracting the period keeps the overshoot: with 0.6 s beats, a frame at 0.62 s leaves 0.02
    /// s, so the next beat fires 0.58 s later and beats don't drift. At most one of each flag fires
    /// per frame.
    /// </summary>
    void checkTiming()
    {
        beatThisFrame = false;
        barThisFrame = false;
        patternThisFrame = false;
        timeSinceLastBeat += Time.deltaTime;
        timeSinceLastBar += Time.deltaTime;
        timeSinceLastPattern += Time.deltaTime;

        if (timeSinceLastBeat >= beatTime)
        {
            timeSinceLastBeat -= beatTime;
            beatThisFrame = true;
        }
        if (timeSinceLastBar >= barTime)
        {
            timeSinceLastBar -= barTime;
            barThisFrame = true;
        }
        if (timeSinceLastPattern >= patternTime)
        {
            timeSinceLastPattern -= patternTime;
            patternThisFrame = true;
        }
    }

    void dropAllBlocksOneRing()
    {
        foreach (BlockController block in droppingBlocks)
        {
            block.dropBlockOneRing();
        }

    }

    /// <summary>
    /// Starts play: the tutorial runs the scripted CreateBlocks sequence, and the normal game
    /// starts the beat track and asks for the first spawn on the next bar.
    /// </summary>
    public void StartBlocks()
    {
        if(isTutorial)
        {
            StartCoroutine(CreateBlocks());
        }
        else
        {
            StartNormalGame();
        }

    }

    void StartNormalGame()
    {
        GameObject.Find("BasicBeat").GetComponent<AudioSource>().Play();
        gameStarted = true;
        spawnNewBlock = true;
    }

    /// <summary>
    /// Fills blocksToDrop for the next bar. The first call puts colours 1, 2 and 3 on sides s, s+2
    /// and s+4. Later calls make three such blocks when randval is above 0.8 (20%), one block below
    /// 0.1 (10%), and otherwise two on adjacent sides, each with a random colour from 1 to 3.
    /// </summary>
    void CreateNewBlocks()
    {
        float randval = Random.Range(0.0f,1.0f);

        currentSegment = targetSegment;

        int startSide, secondSide, thirdSide;

        if (firstDrop == true)
        {
            startSide = Random.Range(0, HJEMGlobalVariables.NUM_SIDES);
            secondSide = startSide + 2;
            // thirdSide is built from the unwrapped secondSide, and one subtraction wraps each;
            // with 12 sides and s = 10 the sides are 10, 0 and 2.
            thirdSide = secondSide + 2;
            if (secondSide >= HJEMGlobalVariables.NUM_SIDES)
            {
                secondSide -= HJEMGlobalVariables.NUM_SIDES;
            }
            if (thirdSide >= HJEMGlobalVariables.NUM_SIDES)
            {
                thirdSide -= HJEMGlobalVariables.NUM_SIDES;
            }

            CreateSingleBlock(startSide, 1, false);
            CreateSingleBlock(secondSide, 2, false);
            CreateSingleBlock(thirdSide, 3, false);

            firstDrop = false;
        }
        else
        {
            if (randval > 0.8f) //3 BLOCKS
            {
                startSide = Random.Range(0, HJEMGlobalVariables.NUM_SIDES);
                secondSide = startSide + 2;
                thirdSide = secondSide + 2;
                if (secondSide >= HJEMGlobalVariables.NUM_SIDES)
                {
                    secondSide -= HJEMGlobalVariables.NUM_SIDES;
                }
                if (thirdSide >= HJEMGlobalVariables.NUM_SIDES)
                {
                    thirdSide -= HJEMGlobalVariables.NUM_SIDES;
                }

                CreateSingleBlock(startSide,Random.Range(1,4),false);
                CreateSingleBlock(secondSide, Random.Range(1, 4), false);
                CreateSingleBlock(thirdSide, Random.Range(1, 4), false);
            }
            else if (randval < 0.1) //1 BLOCK
            {
                int singleSide = Random.Range(0, HJEMGlobalVariables.NUM_SIDES);

                CreateSingleBlock(singleSide, Random.Range(1, 4), false);
            }
            else //2 BLOCKS
            {
                int pairFirstSide = Random.Range(0, HJEMGlobalVariables.NUM_SIDES);
                int pairSecondSide = pairFirstSide + 1;
                if (pairSecondSide >= HJEMGlobalVariables.NUM_SIDES)
                {
                    pairSecondSide -= HJEMGlobalVariables.NUM_SIDES;
                }

                CreateSingleBlock(pairFirstSide, Random.Range(1, 4), false);
                CreateSingleBlock(pairSecondSide, Random.Range(1, 4), false);
            }
        }


    }
    /// <summary>
    /// Starts the game and beat track, waits 1.5 s, then spawns five rows of colour-0, locked,
    /// immediately falling blocks on the outer ring, one row every 1.5 s. These go straight into
    /// droppingBlocks so beats lower them. After another 1.5 s it queues the first target: colour 1
    /// on side 3 with target side 0.
    /// </summary>
    IEnumerator CreateBlocks()
    {
        float delay = 1.5f;
        float rowDelay = 1.5f;
        float timer = 0;
        gameStarted = true;
        GameObject.Find("BasicBeat").GetComponent<AudioSource>().Play();

        while (timer < delay)
        {
            timer += Time.deltaTime;
            yield return null;
        }

        for (int row = 0; row < 5; row++)
        {
            for (int i = 0; i < HJEMGlobalVariables.NUM_SIDES; i++)
            {
                if(i == 0 && row > HJEMGlobalVariables.NUM_RINGS - 7)
                {
                    continue; //DON'T SPAWN TOP HOLE
                }

                BlockController newBlock = Instantiate(Block).GetComponent<BlockController>();
                newBlock.createIndividualBlock(i, HJEMGlobalVariables.NUM_RINGS - 1, 0, true, true, -99);
                droppingBlocks.Add(newBlock);
            }

            timer = 0;
            while (timer < rowDelay)
            {
                timer += Time.deltaTime;
                yield return null;
            }
        }

        timer = 0;
        while (timer < delay)
        {
            timer += Time.deltaTime;
            yield return null;
        }



        CreateSingleBlock(3, 1, false, false, 0);

    }

    /// <summary>
    /// A landed target joins droppingBlocks; the third one (targetBlock 3) ends the level after a
    /// delay, and earlier ones request the next target.
    /// </summary>
    public void BlockHitTarget(BlockController toDrop)
    {
        droppingBlocks.Add(toDrop);

        if (targetBlock == 3)
        {
            StartCoroutine(DelayLevelLoad());
        }
        else
        {
            spawnNewBlock = true;
        }

    }

    /// <summary>
    /// Moves the target colour from 1 to 2 to 3 and passes the new colour to ArrowController.
    /// </summary>
    void createNewTutorialBlock()
    {
        targetBlock += 1;
        CreateSingleBlock(3, targetBlock, false, false, 0);
        GameObject.Find("ArrowObject").GetComponent<ArrowController>().pieceColour = targetBlock;
    }


    /// <summary>
    /// Every spawned block starts on the outermost ring, NUM_RINGS - 1, and waits in blocksToDrop;
    /// normal blocks use the default targetSide of -99.
    /// </summary>
    void CreateSingleBlock(int position, int colour, bool fallImmediately, bool isMovementLocked = false, int targetSide = -99)
    {
        BlockController newBlock = Instantiate(Block).GetComponent<BlockController>();
        newBlock.createIndividualBlock(position, HJEMGlobalVariables.NUM_RINGS - 1, colour, fallImmediately, isMovementLocked, targetSide);
        blocksToDrop.Add(newBlock);
    }

    /// <summary>
    /// Gives the last landing 2.25 s before LevelComplete.
    /// </summary>
    IEnumerator DelayLevelLoad()
    {
        float timer = 0.0f;

        while (timer < 2.25f)
        {
            timer += Time.deltaTime;
            yield return null;
        }

        LevelComplete();
    }

    private void OnApplicationQuit()
    {

    }

    private void OnDrawGizmos()
    {
    }
}
