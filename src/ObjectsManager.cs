/*
 * Runs one level scene. Start loads a LevelMap, rebuilds fields, holes, acids, walls, enemies and
 * bonuses from it, and seeds the shared ClipperController: filler polygons go in as subjects, hole
 * polygons as clips, and the playable area is summed into fullSquare. During play, other scripts
 * report fill progress through setFilledPercentage, which turns percentage gains into score and
 * calls checkWin. A win records results, counts remaining lives down into bonus points, and
 * explodes enemies at staggered random times before showing the Win board. FixedUpdate drives
 * these countdowns and the timed speed multipliers. Explosions, bubbles and popups reuse inactive
 * child objects, and bonuses come from an ObjectsPool.
 */
using System;
using System.Collections.Generic;
using ClipperLib;

using UnityEngine;


public class ObjectsManager : MonoBehaviour 
{
	
	/// <summary>
	/// Game phases. The speed-multiplier countdowns in FixedUpdate tick in every state except
	/// Paused, and restoreFromMap does nothing while the state is Playing.
	/// </summary>
	public enum State
	{
		Paused,
		Playing,
		Won,
		Lost
	}
	
	/// <summary>
	/// Start switches this to Paused before calling restoreFromMap, so the map restore is not
	/// skipped.
	/// </summary>
	public State state = State.Playing;
	
	[SerializeField]
	public LevelInfo levelInfo = new LevelInfo();
	
	/// <summary>
	/// Playable area computed in Start: the sum of filler squares, minus hole squares, minus hole
	/// path squares.
	/// </summary>
	public float fullSquare;
	
	public float filledSquare;
	
	/// <summary>
	/// The applied coefficients are kept so that, when a timer expires, speed can be divided by the
	/// same value it was multiplied by.
	/// </summary>
	private float enemiesCoeff = 1f;
	private float playerCoeff = 1f;
	
	public PathOfNodes cutPath;
	
	public GameObject enemies;
	public GameObject bonuses;
	public GameObject fillers;
	public GameObject holes;
	public GameObject acids;
	public GameObject walls;

	
	public GameObject fillerPaths;
	public GameObject holePaths;
	public GameObject acidPaths;

	/// <summary>
	/// One random detonation delay per entry of enemyList, at matching indexes. Start sizes it
	/// after the enemies are restored.
	/// </summary>
	private float[] blowTimes;
	private float blowDuration;
	private float blowTime;
	private bool enemyBlow;
	
	public GameObject explosions;
	/// <summary>
	/// Built in Start from the children of explosions. explode uses the first inactive entry; the
	/// bubbles and popups lists work the same way.
	/// </summary>
	private List<ExplosionController> explosionList;
	
	public GameObject bubbles;
	private List<BubbleController> bubblesList;
	
	public GameObject popups;
	private List<PopupMsgController> popupsList;
	
	/// <summary>
	/// Points per remaining life when the level is won. For example, 3 lives give 150.
	/// </summary>
	private int lifeBonusVal = 50;
	
	private ClipperController clipperController;
	
	public FieldTimer timer;
	
	public PlayerController player;
	
	public MessageBoardController messageBoard;
	
	/// <summary>
	/// Every EnemyController under enemies, taken in Start. It is used for launch, pause and
	/// resume. enemyList holds only the controllers created by restoreEnemy, and drives speed
	/// multipliers and blowing.
	/// </summary>
	private EnemyController[] balls;
	
	private CameraShaker shaker;
	
	public SimpleTouchableButton pauseButton;
	
	public TouchGesturesReceiver commandsReceiver;
	
	//Enemy contollers Prefabs
	public Transform SimpleEnemyPrefab;
	public Transform SimpleSquareEnemyPrefab;
	
	public Transform BomberEnemyPrefab;
	public Transform RoundBomberEnemyPrefab;
	
	public Transform SnakeEnemyPrefab;
	
	public Transform HoleBodyPrefab;
	public Transform HolePathPrefab;
	
	public Transform FieldBodyPrefab;
	public Transform FieldPathPrefab;
	
	public Transform WallPrefab;
	
	public Transform AcidBodyPrefab;
	public Transform AcidPathPrefab;
	
	public Material initialHoleMaterial;
	
	public InformationController infoControllerPrefab;
	
	public InformationController infoController;
	
	/// <summary>
	/// Tag put on the colliders of restored hole and field paths, and on hole bodies.
	/// </summary>
	static string initTag = "I";
	
	/// <summary>
	/// Seconds left on each active speed multiplier. They count down in FixedUpdate.
	/// </summary>
	float playerMultiplierTime = 0;
	float enemiesMultiplierTime = 0;
	
	bool playerTimer = false;
	bool enemiesTimer = false;
	
	List<EnemyController> enemyList = new List<EnemyController>();
	
	public ObjectsPool bonusPool;
	public BonusBringer bringer;
	
	/// <summary>
	/// Two phases after a win share lifeBonusTime. While lifeBonus is on, lives are converted into
	/// points; after that, additionalPause waits and then shows the Win board.
	/// </summary>
	bool lifeBonus = false;
	bool additionalPause = false;
	float lifeBonusTime = 0.0f;
	
	/// <summary>
	/// Set in Start: true from level 5 upward.
	/// </summary>
	public bool doShowAds = false;
	public InterstitialController interstitial;

	// Use this for initialization
	void Start () 
	{	
		playerTimer = false;
		enemiesTimer = false;
		enemyList = new List<EnemyController>();
		
		// Pressing the pause button runs pauseAll.
		pauseButton.action = pauseAll;
		
		// Must be Paused before restoreFromMap below, which returns early while the state is
		// Playing.
		state = State.Paused;
		
		shaker = this.gameObject.GetComponent<CameraShaker>();
		
		explosionList = new List<ExplosionController>();
		for(int i=0; i<explosions.transform.childCount; i++)
		{
			GameObject go = explosions.transform.GetChild(i).gameObject;
			explosionList.Add(go.GetComponent<ExplosionController>());
		}
		
		bubblesList = new List<BubbleController>();
		for(int i=0; i<bubbles.transform.childCount; i++)
		{
			GameObject go = bubbles.transform.GetChild(i).gameObject;
			bubblesList.Add(go.GetComponent<BubbleController>());
		}
		
		popupsList = new List<PopupMsgController>();
		for(int i=0; i<popups.transform.childCount; i++)
		{
			GameObject go = popups.transform.GetChild(i).gameObject;
			popupsList.Add(go.GetComponent<PopupMsgController>());
		}
		
		// Shared Clipper wrapper that receives the initial polygons below.
		clipperController = ClipperController.theOne;
		
		DataHolder dataHolder = DataHolder.getInstance();
		
		LevelMap map = new LevelMap();
		// Map name is the prefix plus the level number zero-padded to three digits. For example,
		// level 7 gives the prefix followed by "007".
		map.Load(dataHolder.levelPrefix + dataHolder.levelToLoad.ToString("000"), this);
		
		restoreFromMap(map);
		
		if(levelInfo.number >= 5)
		{
			doShowAds = true;
		}
		else
		{
			doShowAds = false;
		}
		
		// Snapshot of every enemy controller after the restore. Each one is launched right away.
		balls = enemies.transform.GetComponentsInChildren<EnemyController>();
		
		foreach(EnemyController ballController in balls)
		{
			ballController.launch();
		}
		
		fullSquare = 0;
		
		List<IntPoint> path;
		
		// Each filler mesh adds its square to fullSquare. Its vertices, converted with
		// getForClipper in mesh order, are added as a subject polygon.
		FieldController[] fillerControllers = fillers.GetComponentsInChildren<FieldController>();
		foreach(FieldController fieldController in fillerControllers)
		{
			fullSquare += fieldController.Square;
			
			path = new List<IntPoint>();
			Mesh mesh = fieldController.gameObject.GetComponent<MeshFilter>().mesh;
			
			foreach(Vector3 vertex in mesh.vertices)
			{
				path.Add(new IntPoint(ClipperController.getForClipper(vertex.x), ClipperController.getForClipper(vertex.y)));
			}
			
			clipperController.AddPath(path, PolyType.ptSubject);
		}
		
		// Hole meshes subtract their square and go in as clip polygons.
		FieldController[] holeControllers = holes.GetComponentsInChildren<FieldController>();
		foreach(FieldController holeController in holeControllers)
		{
			fullSquare -= holeController.Square;
			
			path = new List<IntPoint>();
			Mesh mesh = holeController.gameObject.GetComponent<MeshFilter>().mesh;
			
			foreach(Vector3 vertex in mesh.vertices)
			{
				path.Add(new IntPoint(ClipperController.getForClipper(vertex.x), ClipperController.getForClipper(vertex.y)));
			}
			
			clipperController.AddPath(path, PolyType.ptClip);
		}

		// Each hole path subtracts its square and runs two exclude passes, with arguments 0 and
		// then 1 out of 2. Between the passes, the first result becomes the new initial shape.
		PathOfNodes[] holeControllerPaths = holePaths.GetComponentsInChildren<PathOfNodes>();
		foreach(PathOfNodes holePath in holeControllerPaths)
		{
			fullSquare -= holePath.getSquare();
			
			clipperController.addExcludeCirclePath(holePath, 0, 2);
			
			clipperController.execute(true);
			clipperController.setInitialFromResult();
			clipperController.addExcludeCirclePath(holePath, 1, 2);
			
			clipperController.execute(true);
		}
		
		filledSquare = 0;
		
		levelInfo.current_score = 0;
		levelInfo.current_percentage = 0;
		
		DataHolder datahandler = DataHolder.getInstance();
		levelInfo.highscore = datahandler.getHighscore(datahandler.levelToLoad);
		
		// Lives and the countdown timer come from the level info restored above.
		player.lives = levelInfo.initialLives;
		
		timer.initialTime = levelInfo.lifeTime;
		timer.startTimer(timer.initialTime);
		
		
		initInterstitials();
		
		// With the start screen pending, everything is stopped and the state stays Paused until
		// resumeAll. The flag is cleared so the screen appears only once. Otherwise ads are
		// preloaded and play begins.
		if(datahandler.showStartInfo)
		{
			stopAll();
			showBoard(MessageBoardController.BoardType.StartScreen);
			datahandler.showStartInfo = false;
		}
		else
		{
			loadInterstitials();
			
			state = State.Playing;
		}
		
		
		
		// Level 0 creates the InformationController and uses different bringer.init values. Other
		// levels also set FarestPoint to false.
		if(levelInfo.number == 0)
		{
			setupInfoController();
			infoController.switchNextScenarioPart();
			
			bringer.init(3000, 1000);
		}
		else
		{			
			bringer.init(45, 15);
			bringer.FarestPoint = false;
		}
		
		// Sized to the enemies restored so far, which blowEnemies relies on for its indexes.
		blowTimes = new float[enemyList.Count];
		
		updateBlocksPosition();
		
		// Clip 1 is started only when it is not already playing, so it is not restarted on a
		// reload.
		if(datahandler.audioPlayer.nowPlaying != 1)
		{
			datahandler.PlayClip(1);
		}
		
	}
	
	/// <summary>
	/// Takes over an interstitial preloaded in DataHolder and clears DataHolder's reference and
	/// ready flag, so the same instance is not taken again. Otherwise it creates and initialises a
	/// fresh one.
	/// </summary>
	public void initInterstitials()
	{
		if(!doShowAds) return;
		
		DataHolder dataHolder = DataHolder.getInstance();
		
		// After a restart no interstitial is set up, so interstitial stays null and
		// showInterstitials loads the next level without an ad.
		if(dataHolder.restartCount > 0) return;
		
		if(dataHolder.interstitialReady)
		{
			interstitial = dataHolder.interstitial;
			dataHolder.interstitialReady = false;
			dataHolder.interstitial = null;
		}
		else
		{
			interstitial = new InterstitialController();
			interstitial.init();
		}
		
	}
	
	/// <summary>
	/// Requests a load only when one is not already loaded. It is a no-op when no interstitial was
	/// set up.
	/// </summary>
	public void loadInterstitials()
	{
		if(interstitial != null)
		{
			if(!interstitial.isLoaded())
			interstitial.loadInterstitial();
		}
		
	}
	
	/// <summary>
	/// Returns false whenever no ad path exists, so the caller can load the level itself. Otherwise
	/// it returns the result of showInterstitial.
	/// </summary>
	public bool showInterstitials(string levelToLoad)
	{
		if(!doShowAds || interstitial == null) return false;
		
		return interstitial.showInterstitial(levelToLoad);
	}
	
	/// <summary>
	/// Loads the level directly whenever no interstitial handled the transition.
	/// </summary>
	public void loadLevelWithAds(string levelName)
	{
		if(!showInterstitials(levelName)) Application.LoadLevel(levelName);
	}
	
	/// <summary>
	/// Maps the level number to a block of 15 levels. Level 0 gives block 0, levels up to 15 give
	/// 1, 16 to 30 give 2, and so on up to 75, which gives 5. Above 75, the initial 0 stays. For
	/// example, level 31 gives block 3. The block is saved only when it changed.
	/// </summary>
	private void updateBlocksPosition()
	{
		
		int currBlock = 0;
		
		if(levelInfo.number == 0)
		{
			currBlock = 0;
		}
		else if(levelInfo.number <= 15)
		{
			currBlock = 1;
		}
		else if(levelInfo.number <= 30)
		{
			currBlock = 2;
		}
		else if(levelInfo.number <= 45)
		{
			currBlock = 3;
		}
		else if(levelInfo.number <= 60)
		{
			currBlock = 4;
		}
		else if(levelInfo.number <= 75)
		{
			currBlock = 5;
		}
		
		DataHolder datahandler = DataHolder.getInstance();
		
		if(datahandler.currentBlock != currBlock)
		{
			datahandler.saveCurrentBlock(currBlock);
		}
		
	}
	
	public void switchNextScenarioPart()
	{
		infoController.switchNextScenarioPart();
	}
	
	private void setupInfoController()
	{
		infoController = (InformationController) Instantiate(infoControllerPrefab);
		infoController.transform.parent = this.transform;
		infoController.setupInfoObjects();
		infoController.man = this;
	}
	
	/// <summary>
	/// The first call multiplies the player's speed by coeff and starts the timer. Calls made while
	/// it is active only reset the remaining time and ignore the new coeff. For example, coeff 0.5
	/// for 5 seconds halves the speed, and FixedUpdate multiplies it by 2 when the time runs out.
	/// </summary>
	public void PlayerSpeedMultiplier(float coeff, float time)
	{
		if(!playerTimer)
		{
			playerCoeff = coeff;
			player.MulSpeedMagnitude(playerCoeff);
			playerMultiplierTime = time;
			playerTimer = true;
		}
		else
		{
			playerMultiplierTime = time;
		}
	}
	
	/// <summary>
	/// Same scheme as the player multiplier, applied to each controller in enemyList. Enemies
	/// outside that list are not affected.
	/// </summary>
	public void EnemySpeedMultiplier(float coeff, float time)
	{
		if(!enemiesTimer)
		{
			enemiesCoeff = coeff;
			enemiesMultiplierTime = time;
			enemiesTimer = true;
			
			foreach(EnemyController enemy in enemyList)
			{
				enemy.MulSpeedMagnitude(enemiesCoeff);
			}
		}
		else
		{
			enemiesMultiplierTime = time;
		}
	}
	
	/// <summary>
	/// Life bonus: after the initial 1.5 s wait, each step removes one life, adds 50 to the score
	/// directly (bypassing addScore, so checkWin is not re-entered) and shows a popup. Steps repeat
	/// every 0.3 s while lives remain. Once lives reach 0, a 0.6 s wait follows. For example, 3
	/// lives give three steps and +150.
	/// </summary>
	void FixedUpdate()
	{
		if(lifeBonus)
		{
			lifeBonusTime -= Time.fixedDeltaTime;
			if(lifeBonusTime <= 0)
			{
				player.lives--;
				
				
				levelInfo.current_score += lifeBonusVal;
				popup("+"+lifeBonusVal, player.transform.position.x, player.transform.position.y+0.5f);
				
				DataHolder.getInstance().PlaySFXSound(0);
				
				
				// Lives are decremented before this check; with 0 lives at the win no pass runs.
				if(player.lives > 0)
				{
					lifeBonusTime = 0.3f;
				}
				else
				{
					lifeBonus = false;
					lifeBonusTime = 0.6f;
				}
			}
		}
		else if(additionalPause)
		{
			lifeBonusTime -= Time.fixedDeltaTime;
			if(lifeBonusTime <= 0)
			{
				additionalPause = false;
				showBoard(MessageBoardController.BoardType.Win);
			}
		}
		
		// blowTime advances each step. Every enemy whose random delay has passed is blown once;
		// its delay is then set past any blowTime reachable within the duration, so it does not
		// fire again.
		if(enemyBlow)
		{
			blowTime += Time.fixedDeltaTime;
			for(int i=0; i<blowTimes.Length; i++)
			{
				if(blowTimes[i] <= blowTime)
				{
					
					EnemyController controller = enemyList[i];
					controller.blow();
					blowTimes[i] = 100;
				}
			}
			
			if(blowTime >= blowDuration)
			{
				enemyBlow = false;
			}
		}
		
		// These countdowns run in Playing, Won and Lost, but stop while Paused.
		if(state != State.Paused)
		{
			if(playerTimer)
			{
				playerMultiplierTime -= Time.fixedDeltaTime;
				if(playerMultiplierTime <= 0)
				{
					//Rever multiplication
					player.MulSpeedMagnitude(1/playerCoeff);
					playerTimer = false;
				}
			}
			
			if(enemiesTimer)
			{
				enemiesMultiplierTime -= Time.fixedDeltaTime;
				if(enemiesMultiplierTime <= 0)
				{
					//Rever multiplication
					foreach(EnemyController enemy in enemyList)
					{
						enemy.MulSpeedMagnitude(1/enemiesCoeff);
					}
					enemiesTimer = false;
				}
			}
		}
		
	}
	
	public void shakeAll()
	{
		shaker.startShake(0.6f);
	}
	
	public int getLifeBonus(int lives)
	{
		
		return lifeBonusVal * lives;
	}
	
	/// <summary>
	/// The win is reached when the fill percentage meets reachPercent. Stars are rated on score
	/// plus life bonus, highscore and stars are saved, the next level is unlocked, and the
	/// life-bonus and explosion sequences start.
	/// </summary>
	public void checkWin()
	{
		if(levelInfo.current_percentage >= levelInfo.reachPercent)
		{
			state = State.Won;
			stopAll();
			
			int lifeBon = getLifeBonus(player.lives);
			
			DataHolder dataHolder = DataHolder.getInstance();
			
			int gem = 0;
			
			// Highest threshold met wins. For example, a score of 800 with 2 lives gives 900: that
			// earns 3 gems if score_gem3 ≤ 900, and 0 if even score_gem1 is above it.
			if(levelInfo.current_score + lifeBon >= levelInfo.score_gem3)
			{
				gem = 3;
			}
			else if(levelInfo.current_score + lifeBon >= levelInfo.score_gem2)
			{
				gem = 2;
			}
			else if(levelInfo.current_score + lifeBon >= levelInfo.score_gem1)
			{
				gem = 1;
			}
			dataHolder.updateHighscore(dataHolder.levelToLoad, levelInfo.current_score + lifeBon);
			dataHolder.updateStars(dataHolder.levelToLoad, gem);
			
			dataHolder.updateLock(dataHolder.levelToLoad + 1, false);
			
			updateWinLoss(1, 0);
			
			showLifeBonus();
			
			blowEnemies(1f);
		}
	}
	
	/// <summary>
	/// Records the result and saves DataHolder immediately.
	/// </summary>
	public void updateWinLoss(int win, int loss)
	{
		DataHolder dataHolder = DataHolder.getInstance();
		dataHolder.updateWinLoss(win, loss);
		dataHolder.save();
	}
	
	/// <summary>
	/// Each enemy gets a uniform random delay between 0 and duration. FixedUpdate blows each enemy
	/// when its delay passes.
	/// </summary>
	private void blowEnemies(float duration)
	{
		blowDuration = duration;
		blowTime = 0;
		
		for(int i=0; i<enemyList.Count; i++)
		{
			blowTimes[i] = UnityEngine.Random.value*duration;
		}
		
		enemyBlow = true;
	}
	
	/// <summary>
	/// Starts the 1.5 s wait. Life conversion runs only when lives remain; additionalPause is
	/// always set so the Win board follows.
	/// </summary>
	public void showLifeBonus()
	{
		lifeBonusTime = 1.5f;
		lifeBonus = player.lives > 0;
		additionalPause = true;
	}
	
	/// <summary>
	/// User pause: it sets the state, stops the actors, shows the Pause board and locks the pause
	/// button until resumeAll.
	/// </summary>
	public void pauseAll()
	{
		state = State.Paused;
		stopAll();
		showBoard(MessageBoardController.BoardType.Pause);
		
		pauseButton.locked = true;
	}
	
	/// <summary>
	/// Halts the player, timer, bonus bringer and every enemy in balls, without changing state.
	/// checkWin and the start screen rely on this.
	/// </summary>
	public void stopAll()
	{
		player.pause();
		timer.pause();
		bringer.paused = true;
		
		foreach(EnemyController controller in balls)
		{
			controller.pause();
		}
	}
	
	/// <summary>
	/// Reverses pauseAll: it sets Playing, resumes everything stopped by stopAll, hides the board
	/// and unlocks the pause button.
	/// </summary>
	public void resumeAll()
	{
		state = State.Playing;
		player.resume();
		timer.resume();
		bringer.paused = false;
		
		foreach(EnemyController controller in balls)
		{
			controller.resume();
		}
		
		messageBoard.hide();
		
		pauseButton.locked = false;
	}
	
	/// <summary>
	/// The board is activated before it is typed and shown. Only the Win type passes true to show.
	/// </summary>
	public void showBoard(MessageBoardController.BoardType type)
	{
		messageBoard.gameObject.SetActive(true);
		
		messageBoard.setType(type);
		
		messageBoard.show(type == MessageBoardController.BoardType.Win);
	}
	
	/// <summary>
	/// Score gain is ten points per percentage point gained, rounded. For example, going from 20 to
	/// 27.34 gives 7.34 × 10 = 73.4, which rounds to 73. A drop in percentage gives a negative
	/// gain.
	/// </summary>
	public int setFilledPercentage(float filledPercentage)
	{
		float percDiff = filledPercentage - levelInfo.current_percentage;
		levelInfo.current_percentage = filledPercentage;
		
		
		int scoreAdd = Mathf.RoundToInt(percDiff*10);
		
		addScore(scoreAdd);
		
		return scoreAdd;
	}
	
	/// <summary>
	/// Every score change goes through a win check.
	/// </summary>
	public void addScore(int pnts)
	{	
		levelInfo.current_score += pnts;
		
		checkWin();
	}
	
	public void bonusScores(string bonusType, float value)
	{
		if(bonusType.Equals("split"))
		{
			
		}
	}
	
	
	public void setCommandsFilter(string command1, string command2)
	{
		commandsReceiver.setFilter(command1, command2);
	}
	
	public void dismissCommandsFilter()
	{
		commandsReceiver.dismissFilter();
	}
	
	
	/// <summary>
	/// Removes all level objects with DestroyImmediate, which takes effect at once and also works
	/// outside play mode.
	/// </summary>
	public void forceClearEditor()
	{
		balls = enemies.transform.GetComponentsInChildren<EnemyController>();
		
		foreach(EnemyController ballController in balls)
		{
			DestroyImmediate(ballController.gameObject);
		}
		
		FieldController[] holeControllers = holes.GetComponentsInChildren<FieldController>();
		foreach(FieldController holeController in holeControllers)
		{
			DestroyImmediate(holeController.gameObject);
		}
		
		PathOfNodes[] holeControllerPaths = holePaths.GetComponentsInChildren<PathOfNodes>();
		foreach(PathOfNodes hPath in holeControllerPaths)
		{
			DestroyImmediate(hPath.gameObject);
		}
		
		FieldController[] fillerControllers = fillers.GetComponentsInChildren<FieldController>();
		foreach(FieldController fieldController in fillerControllers)
		{
			DestroyImmediate(fieldController.gameObject);
		}
		
		PathOfNodes[] fillerControllerPaths = fillerPaths.GetComponentsInChildren<PathOfNodes>();
		foreach(PathOfNodes fPath in fillerControllerPaths)
		{
			DestroyImmediate(fPath.gameObject);
		}
		
		int childCount = walls.transform.childCount;
		
		// Children are destroyed from the last index down, so the remaining indexes stay valid
		// while the list shrinks.
		for(int i=childCount-1; i>=0; i--)
		{
			DestroyImmediate(walls.transform.GetChild(i).gameObject);
		}
		
		AcidController[] acidControllers = acids.GetComponentsInChildren<AcidController>();
		foreach(AcidController acidController in acidControllers)
		{
			DestroyImmediate(acidController.gameObject);
		}
		
		PathOfNodes[] acidControllerPaths = acidPaths.GetComponentsInChildren<PathOfNodes>();
		foreach(PathOfNodes aPath in acidControllerPaths)
		{
			DestroyImmediate(aPath.gameObject);
		}
	}
	
	/// <summary>
	/// Rebuilds the level from the map. It resets progress, copies the info, clears the old
	/// objects, then restores acids, fields, holes, enemies and bonuses, and places the player at z
	/// -0.1, the same depth as enemies.
	/// </summary>
	public void forceRestoreFromMap(LevelMap map)
	{
		levelInfo.current_score = 0;
		levelInfo.current_percentage = 0;
		
		levelInfo.CopyFrom(map.info);
		
		clearEnemies();
		clearHoles();
		clearFields();
		clearWalls();
		
		clearAcids();
		restoreAcids(map.acids);
		
		restoreFields(map.fieldPaths);
		restoreHoles(map.holePaths);
		
		restoreEnemies(map.enemies);
		
		restoreBonuses(map.bonuses);
		
		Vector3 playerPosition = player.transform.position;
		playerPosition.Set(map.playerPosition.x, map.playerPosition.y, -0.1f);
		player.transform.position =  playerPosition;
	}
	
	public void restoreFromMap(LevelMap map)
	{
		if(state == State.Playing)
			return;
		
		forceRestoreFromMap(map);
	}
	
	/// <summary>
	/// DestroyObject defers removal to the end of the frame, unlike the immediate removal in
	/// forceClearEditor.
	/// </summary>
	public void clearHoles()
	{
		FieldController[] holeControllers = holes.GetComponentsInChildren<FieldController>();
		foreach(FieldController holeController in holeControllers)
		{
			GameObject.DestroyObject(holeController.gameObject);
		}
		
		PathOfNodes[] holeControllerPaths = holePaths.GetComponentsInChildren<PathOfNodes>();
		foreach(PathOfNodes hPath in holeControllerPaths)
		{
			GameObject.DestroyObject(hPath.gameObject);
		}
	}
	
	public void clearFields()
	{
		FieldController[] fillerControllers = fillers.GetComponentsInChildren<FieldController>();
		foreach(FieldController fieldController in fillerControllers)
		{
			GameObject.DestroyObject(fieldController.gameObject);
		}
		
		PathOfNodes[] fillerControllerPaths = fillerPaths.GetComponentsInChildren<PathOfNodes>();
		foreach(PathOfNodes fPath in fillerControllerPaths)
		{
			GameObject.DestroyObject(fPath.gameObject);
		}
	}
	
	public void clearWalls()
	{
		int childCount = walls.transform.childCount;
		
		for(int i=childCount-1; i>=0; i--)
		{
			GameObject.DestroyObject(walls.transform.GetChild(i).gameObject);
		}
	}
	
	public void clearAcids()
	{
		AcidController[] acidControllers = acids.GetComponentsInChildren<AcidController>();
		foreach(AcidController acidController in acidControllers)
		{
			GameObject.DestroyObject(acidController.gameObject);
		}
		
		PathOfNodes[] acidControllerPaths = acidPaths.GetComponentsInChildren<PathOfNodes>();
		foreach(PathOfNodes aPath in acidControllerPaths)
		{
			GameObject.DestroyObject(aPath.gameObject);
		}
	}
	
	public void clearEnemies()
	{
		balls = enemies.transform.GetComponentsInChildren<EnemyController>();
		
		foreach(EnemyController ballController in balls)
		{
			GameObject.DestroyObject(ballController.gameObject);
		}
	}
	
	public void restoreHoles(List<List<Vector2>> paths)
	{
		for(int i=0; i<paths.Count; i++)
		{
			restoreHole(paths[i], i);
		}
	}
	
	public void restoreFields(List<List<Vector2>> paths)
	{
		for(int i=0; i<paths.Count; i++)
		{
			restoreField(paths[i], i);
		}
	}
	
	public void restoreAcids(List<AcidInfo> acidInfos)
	{
		for(int i=0; i<acidInfos.Count; i++)
		{
			restoreAcid(acidInfos[i], i);
		}
	}
	
	public void restoreEnemies(List<EnemyInfo> enemies)
	{
		for(int i=0; i<enemies.Count; i++)
		{
			restoreEnemy(enemies[i], i);
		}
	}
	
	public void restoreBonuses(List<BonusInfo> bonuses)
	{
		for(int i=0; i<bonuses.Count; i++)
		{
			restoreBonus(bonuses[i], i);
		}
	}
	
	/// <summary>
	/// Builds a hole from a closed list of points. It instantiates a body and a path, walks the
	/// path's node ring from begin and places one node per point, tags each finished segment
	/// collider with initTag, closes the ring back to begin, and builds the body mesh from the
	/// path.
	/// </summary>
	public void restoreHole(List<Vector2> holePathPoints, int index)
	{
		Transform body = (Transform) Instantiate(HoleBodyPrefab);
		Transform path = (Transform) Instantiate(HolePathPrefab);
		
		body.parent = holes.transform;
		path.parent = holePaths.transform;
		
		FieldController fController = body.GetComponent<FieldController>();
		PathOfNodes pathOfNodes = path.GetComponent<PathOfNodes>();
		
		fController.initialPath = pathOfNodes;
		
		body.gameObject.name = "HoleBody "+index;
		path.gameObject.name = "HolePath "+index;
		
		PathNode node = pathOfNodes.begin;
		
		for(int j=0; j<holePathPoints.Count; j++)
		{
			Vector2 pos = holePathPoints[j];
			
			Vector3 nodePos = node.transform.position;
			nodePos.Set(pos.x, pos.y, 0);
			node.transform.position = nodePos;
			
			if(j > 0)
			{
				node.previousNode.ReOrientPathColliders();
				node.previousNode.pathCollider.tag = initTag;
			}
			
			if(j == holePathPoints.Count-1)
			{
				node.setNextNode(pathOfNodes.begin);
				pathOfNodes.begin.previousNode = node;
			}
			else
			{
				// Reuses an existing next node when the prefab has one. A new node is added only
				// when there is none, or when the next one would wrap back to begin before the
				// points run out.
				if(node.nextNode == null || node.nextNode == pathOfNodes.begin)
				{
					node.AddNext(true, 13);
				}
				
				node = node.nextNode;
			}	
		}
		
		// Orients the closing segment from the last node back to begin, which the loop has not yet
		// processed.
		pathOfNodes.begin.previousNode.ReOrientPathColliders();
		pathOfNodes.begin.previousNode.pathCollider.tag = initTag;
		
		pathOfNodes.length = holePathPoints.Count;
		
		FieldController f = body.GetComponent<FieldController>();
		
		f.init();
		f.tag = initTag;
		
		f.updateFromPath();
		
		MeshRenderer mr  = body.GetComponent<MeshRenderer>();
		// Replaces the prefab's material with initialHoleMaterial.
		mr.material = initialHoleMaterial;
	}
	
	/// <summary>
	/// Builds a filler the same way as restoreHole, but leaves the body untagged and adds a wall
	/// for every node of the ring.
	/// </summary>
	public void restoreField(List<Vector2> fieldPathPoints, int index)
	{
		Transform body = (Transform) Instantiate(FieldBodyPrefab);
		Transform path = (Transform) Instantiate(FieldPathPrefab);
		
		body.parent = fillers.transform;
		path.parent = fillerPaths.transform;
		
		FieldController fController = body.GetComponent<FieldController>();
		PathOfNodes pathOfNodes = path.GetComponent<PathOfNodes>();
		
		fController.initialPath = pathOfNodes;
		
		body.gameObject.name = "FieldBody "+index;
		path.gameObject.name = "FieldPath "+index;
		
		PathNode node = pathOfNodes.begin;
		
		for(int j=0; j<fieldPathPoints.Count; j++)
		{
			Vector2 pos = fieldPathPoints[j];
			
			Vector3 nodePos = node.transform.position;
			nodePos.Set(pos.x, pos.y, 0);
			node.transform.position = nodePos;
			
			if(j > 0)
			{
				node.previousNode.ReOrientPathColliders();
				node.previousNode.pathCollider.tag = initTag;
			}
			
			if(j == fieldPathPoints.Count-1)
			{
				node.setNextNode(pathOfNodes.begin);
				pathOfNodes.begin.previousNode = node;
			}
			else
			{
				if(node.nextNode == null || node.nextNode == pathOfNodes.begin)
				{
					node.AddNext(true, 13);
				}
				
				node = node.nextNode;	
			}
			
			// Runs on every point; on the last point it orients the closing segment.
			pathOfNodes.begin.previousNode.ReOrientPathColliders();
			pathOfNodes.begin.previousNode.pathCollider.tag = initTag;
		}
		
		pathOfNodes.length = fieldPathPoints.Count;
		
		node = pathOfNodes.begin;
		
		// Walks the ring once, creating one wall per node. It stops on returning to begin or on a
		// missing link.
		do
		{
			node.createWall(WallPrefab, walls);
			
			node = node.nextNode;
		}while(node != null && node != pathOfNodes.begin);
		
		FieldController f = body.GetComponent<FieldController>();
		
		f.init();
		
		f.updateFromPath();
	}
	
	/// <summary>
	/// Acid size is stored as half-extents around initialPosition. Any other type leaves both at 0,
	/// which collapses all four corners onto one point.
	/// </summary>
	public void restoreAcid(AcidInfo acidInfo, int index)
	{
		float verticalLength = 0;
		float horizontalLength = 0;
		
		switch(acidInfo.type)
		{
			case AcidInfo.AcidType.ExtraSmall:
			verticalLength = 0.1f;
			horizontalLength = 0.1f;
				break;
			case AcidInfo.AcidType.Small:
			verticalLength = 0.3f;
			horizontalLength = 0.3f;
				break;
			case AcidInfo.AcidType.Vertical:
			verticalLength = 0.8f;
			horizontalLength = 0.3f;
				break;
			case AcidInfo.AcidType.Horizontal:
			verticalLength = 0.3f;
			horizontalLength = 0.8f;
				break;
			case AcidInfo.AcidType.Large:
			verticalLength = 0.8f;
			horizontalLength = 0.8f;
				break;
			default:
			break;
		}
		
		Transform body = (Transform) Instantiate(AcidBodyPrefab);
		Transform path = (Transform) Instantiate(AcidPathPrefab);
		
		body.parent = acids.transform;
		path.parent = acidPaths.transform;
		
		FieldController fController = body.GetComponent<FieldController>();
		
		PathOfNodes pathOfNodes = path.GetComponent<PathOfNodes>();
		
		fController.initialPath = pathOfNodes;
		
		body.gameObject.name = "AcidBody "+index;
		path.gameObject.name = "AcidPath "+index;
		
		Vector2 pos = Vector2.zero;
		PathNode node = pathOfNodes.begin;
		
		// Corners go clockwise from top left. For example, Vertical at (2,1) uses h 0.3 and v 0.8,
		// giving (1.7,1.8), (2.3,1.8), (2.3,0.2) and (1.7,0.2).
		for(int j=0; j<4; j++)
		{
			switch(j)
			{
			case 0:
				pos.x = acidInfo.initialPosition.x - horizontalLength;
				pos.y = acidInfo.initialPosition.y + verticalLength;
				break;
			case 1:
				pos.x = acidInfo.initialPosition.x + horizontalLength;
				pos.y = acidInfo.initialPosition.y + verticalLength;
				break;
			case 2:
				pos.x = acidInfo.initialPosition.x + horizontalLength;
				pos.y = acidInfo.initialPosition.y - verticalLength;
				break;
			case 3:
				pos.x = acidInfo.initialPosition.x - horizontalLength;
				pos.y = acidInfo.initialPosition.y - verticalLength;
				break;
			}
			
			Vector3 nodePos = node.transform.position;
			nodePos.Set(pos.x, pos.y, 0);
			node.transform.position = nodePos;
			
			if(j > 0)
			{
				node.previousNode.ReOrientPathColliders();
				node.previousNode.pathCollider.tag = "Acid";
				// Acid segments get the "Acid" tag and layer 19, and each segment's trigger
				// collider object is switched off.
				node.previousNode.pathCollider.gameObject.layer = 19;
				
				node.previousNode.pathColliderTrigger.gameObject.SetActive(false);
			}
			
			if(j == 3)
			{
				node.setNextNode(pathOfNodes.begin);
				pathOfNodes.begin.previousNode = node;
			}
			else
			{
				if(node.nextNode == null || node.nextNode == pathOfNodes.begin)
				{
					node.AddNext(true, 8);
				}
				
				node = node.nextNode;
			}
				
			pathOfNodes.begin.previousNode.ReOrientPathColliders();
			pathOfNodes.begin.previousNode.pathCollider.tag = "Acid";
			pathOfNodes.begin.previousNode.pathCollider.gameObject.layer = 19;
			
			pathOfNodes.begin.previousNode.pathColliderTrigger.gameObject.SetActive(false);
		}
		
		pathOfNodes.length = 4;
		
		FieldController f = body.GetComponent<FieldController>();
		f.init();
		f.tag = "Acid";
		f.updateFromPath();
		
		
		// The acid controller receives its centre and this manager before its type is assigned.
		AcidController aCont = body.GetComponent<AcidController>();
		aCont.initialPosition.Set(acidInfo.initialPosition.x, acidInfo.initialPosition.y);
		aCont.init(this);
		aCont.type = acidInfo.type;
		
	}
	
	/// <summary>
	/// Instantiates the prefab for the enemy type, places it at z -0.1 under enemies, and names it
	/// by index. Snake enemies are also initialised from the full EnemyInfo.
	/// </summary>
	public void restoreEnemy(EnemyInfo enemyInfo, int index)
	{
		Transform enem = null;
		float generalZ = -0.1f;
		
		switch(enemyInfo.type)
		{
			case EnemyInfo.EnemyType.Simple:
			enem = (Transform) Instantiate(SimpleEnemyPrefab);
			break;
			case EnemyInfo.EnemyType.SimpleSquare:
			enem = (Transform) Instantiate(SimpleSquareEnemyPrefab);
			break;
			case EnemyInfo.EnemyType.Snake:
			
			enem = (Transform) Instantiate(SnakeEnemyPrefab);
			enem.parent = enemies.transform;
			enem.gameObject.name = "Enemy "+index.ToString();
			
			SnakeController snake = enem.gameObject.GetComponent<SnakeController>();
			snake.initialize(enemyInfo);
			break;
			case EnemyInfo.EnemyType.Bomber:
			enem = (Transform) Instantiate(BomberEnemyPrefab);
			break;
			case EnemyInfo.EnemyType.RoundBomber:
			enem = (Transform) Instantiate(RoundBomberEnemyPrefab);
			break;
			default:
			break;
		}
		
		enem.parent = enemies.transform;
		
		Vector3 enemyPos = enem.position;
		enemyPos.Set(enemyInfo.initialPosition.x, enemyInfo.initialPosition.y, generalZ);
		enem.position = enemyPos;
		enem.gameObject.name = "Enemy "+index.ToString();
		
		// Only objects with an EnemyController get a speed, init and an entry in enemyList. That
		// entry lets them receive speed multipliers and explode at a win.
		EnemyController controller = enem.gameObject.GetComponent<EnemyController>();
		
		if(controller != null)
		{
			controller.initialSpeed.Set(enemyInfo.initialSpeed.x, enemyInfo.initialSpeed.y);
			
			controller.init();
			
			enemyList.Add(controller);
		}
		
	}
	
	public void restoreBonus(BonusInfo bonusInfo, int index)
	{
		PlaceBonus(bonusInfo.position, bonusInfo.type);
	}
	
	/// <summary>
	/// Takes an object from the pool, activates it, and places it under bonuses at z -0.4. It then
	/// calls init, setType and setInitial in that order before returning it.
	/// </summary>
	public Transform PlaceBonus(Vector2 inPosition, BonusController.BonusType type)
	{
		Transform bonus = null;
		
		GameObject bonusObj = bonusPool.GetItem();
		
		bonusObj.SetActive(true);
		
		bonus = bonusObj.transform;
		
		bonus.parent = bonuses.transform;
		
		Vector3 bonusPos = bonusObj.transform.position;
		bonusPos.Set(inPosition.x, inPosition.y, -0.4f);
		bonusObj.transform.position = bonusPos;
		
		
		BonusController controller = bonus.gameObject.GetComponent<BonusController>();
		controller.init();
		controller.setType(type);
		
		controller.setInitial();
		
		return bonus;
	}
	
	/// <summary>
	/// Shows the message just above the bonus, returns the object to the pool and plays sound 0.
	/// </summary>
	public void TakeBonus(Transform bonus, string msg)
	{
		popup(msg, bonus.position.x, bonus.position.y+0.3f);
		bonusPool.ReturnItem(bonus.gameObject);
		DataHolder.getInstance().PlaySFXSound(0);
		
	}
	
	/// <summary>
	/// Uses the first inactive explosion. When all are active, no explosion is shown but the sound
	/// still plays.
	/// </summary>
	public void explode(float x, float y)
	{
		for(int i=0; i<explosionList.Count; i++)
		{
			ExplosionController controller = explosionList[i];
			if(!controller.gameObject.activeSelf)
			{
				controller.Explode(x, y);
				break;
			}
		}		
		
		DataHolder.getInstance().PlaySFXSound(5);
	}
	
	/// <summary>
	/// Returns the bubble it started, or null when every pooled bubble is active.
	/// </summary>
	public BubbleController bulb(float x, float y)
	{
		for(int i=0; i<bubblesList.Count; i++)
		{
			BubbleController controller = bubblesList[i];
			if(!controller.gameObject.activeSelf)
			{
				controller.Bulb(x,y);
				return controller;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Shows the message on the first inactive popup. It is dropped silently when all popups are in
	/// use.
	/// </summary>
	public void popup(string message, float x, float y)
	{
		for(int i=0; i<popupsList.Count; i++)
		{
			PopupMsgController controller = popupsList[i];
			if(!controller.gameObject.activeSelf)
			{
				controller.Show(message, x, y);
				break;
			}
		}
	}
	
}
