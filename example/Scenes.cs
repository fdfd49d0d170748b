// The host's part, standing in for the Unity editor's scenes, prefabs and project settings: builds
// the scenes Menu and Game in code with every object, name, tag, layer, child, prefab, pool and
// inspector value the game's scripts look up. Art is blank.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds scenes only through Obj, so every position given here is a world position, whatever the
/// parent is.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Inspector values given on the command line: the DATA prefab's levelToLoad, and whether the
	/// player's commands come from swipes and taps instead of the keyboard.
	/// </summary>
	public static int level;
	public static bool gestures;

	/// <summary>
	/// The HUD clock's colour before any time alert.
	/// </summary>
	public static readonly Color clockColor = new Color(1, 0.81960785f, 0);

	/// <summary>
	/// Layer numbers are shared with Host.State, which tests layers 5 and 16 directly.
	/// </summary>
	const int UI = 5, AcidBody = 8, PlayerLayer = 9, Walls = 10, Field = 11, Border = 12, BorderTrigger = 13;
	const int Hazard = 15, Filled = 16, Perimeter = 17, BonusLayer = 18, AcidEdge = 19;

	/// <summary>
	/// The project's layer matrix: only these pairs meet (enemies are on the default layer 0).
	/// </summary>
	public static void SetLayerMatrix() {
		// Each row is one pair of layers that collide; layer 0 is where the enemies live.
		int[,] meet = {
			{ PlayerLayer, Walls }, { PlayerLayer, AcidBody }, { PlayerLayer, Hazard }, { PlayerLayer, BonusLayer },
			{ 0, Border }, { 0, AcidEdge }, { 0, Hazard }, { 0, Perimeter }
		};
		// Every pair is ignored first and the listed pairs are then turned back on, so doing these
		// in the other order would switch everything off. IgnoreLayerCollision covers both
		// directions, so each pair needs only one row.
		for (int a = 0; a < 32; a++) {
			for (int b = 0; b < 32; b++)
				Physics2D.IgnoreLayerCollision(a, b, true);
		}
		for (int i = 0; i < meet.GetLength(0); i++)
			Physics2D.IgnoreLayerCollision(meet[i, 0], meet[i, 1], false);
	}

	/// <summary>
	/// Any name other than "Menu" builds the Game scene.
	/// </summary>
	public static void Build(string scene) {
		if (scene == "Menu")
			BuildMenu();
		else
			BuildGame();
	}

	static void BuildMenu() {
		// Comes first, so the DATA and audio prefabs exist before any other menu object is made.
		DataHolderCreator();
		Camera camera = MainCamera();

		// Level blocks: block i is in view when the row stands at x = -18 i.
		BlockSwiper swiper = Obj("BlockSwiper", null, 0, 0).AddComponent<BlockSwiper>();
		swiper.blocks = Obj("Blocks", null, 0, 0);
		string[] titles = { "TUTORIAL", "LEVELS 1-15", "LEVELS 16-30", "LEVELS 31-45" };
		swiper.blockCount = titles.Length;
		Transform indicator = Obj("BlockIndicator", swiper.transform, 0, 1.5f).transform;
		Transform background = Obj("Background", indicator, 0, 1.5f).transform;
		for (int i = 0; i < titles.Length; i++) {
			Text("Block " + i, swiper.blocks.transform, 18 * i, 2.5f, titles[i]);
			Obj("Block" + i, background, -0.75f + 0.5f * i, 1.5f);
		}
		Obj("CurrentBlock", indicator, -0.75f, 1.5f);

		// A row of level buttons at the foot of each block: level 0 on the first, 15 on each other.
		for (int n = 0; n <= 45; n++) {
			// Block b = (n + 14) / 15 takes levels 1-15 to block 1 and 16-30 to block 2, and each
			// row runs from x = 18b - 7 to x = 18b + 7, centred under its title. For example, n =
			// 1 gives 18 + 0 - 7 = 11, n = 15 gives 18 + 14 - 7 = 25, and n = 16 gives 36 + 0 - 7
			// = 29.
			float x = n == 0 ? 0 : 18 * ((n + 14) / 15) + (n - 1) % 15 - 7;
			LevelButtonController button = Button("Level " + n, swiper.blocks.transform, x, -3.3f, 0.8f, 0.8f).AddComponent<LevelButtonController>();
			button.level = n;
			button.swiper = swiper;
			// The lock sign sits exactly on its button.
			button.lockSign = Obj("Lock", button.transform, x, -3.3f);
		}

		Button("Play", null, 0, 0, 3, 1).AddComponent<LongButtonController>().levelToLoad = "Game";

		TotalsController totals = Obj("Totals", null, 0, -2).AddComponent<TotalsController>();
		totals.totalScore = Text("TotalScore", totals.transform, -6, -2, string.Empty);
		totals.totalGems = Text("TotalGems", totals.transform, -3, -2, string.Empty);
		totals.totalGemsBronze = Text("TotalGemsBronze", totals.transform, -3, -2.6f, string.Empty);
		totals.totalGemsSilver = Text("TotalGemsSilver", totals.transform, -2, -2.6f, string.Empty);
		totals.totalGemsGolden = Text("TotalGemsGolden", totals.transform, -1, -2.6f, string.Empty);
		totals.totalWins = Text("TotalWins", totals.transform, 2, -2, string.Empty);
		totals.totalLosses = Text("TotalLosses", totals.transform, 4, -2, string.Empty);
		totals.winLossPercent = Text("WinLossPercent", totals.transform, 6, -2, string.Empty);

		// The reset button and its warning, which waits above the screen.
		DropButtonController drop = Button("ResetButton", null, -7.5f, -4.2f, 1, 1).AddComponent<DropButtonController>();
		WarningController warning = Obj("Warning", null, 0, 10).AddComponent<WarningController>();
		Text("WarningText", warning.transform, 0, 11, "RESET ALL PROGRESS?");
		// OK stands at x = -1.5 and Cancel at x = 1.5, both 1 unit below the warning's text, and
		// both get the totals.
		foreach (OKCancelButtonController.OKCancelType type in new[] { OKCancelButtonController.OKCancelType.OK, OKCancelButtonController.OKCancelType.Cancel }) {
			OKCancelButtonController button = Button(type.ToString(), warning.transform, type == OKCancelButtonController.OKCancelType.OK ? -1.5f : 1.5f, 9, 2, 1).AddComponent<OKCancelButtonController>();
			button.type = type;
			button.totals = totals;
		}
		// These links are set only after both objects exist, because the warning, the drop button
		// and the settings button each refer to the others.
		drop.warning = warning;

		// The settings button and its pane, hidden 4 units above the button.
		SimpleTouchableButton settings = Button("SettingsButton", null, 7.5f, 4.2f, 1, 1).AddComponent<SimpleTouchableButton>();
		settings.mainCamera = camera;
		warning.dropButton = drop;
		warning.settingsButton = settings;
		SettingsSmallPaneController pane = Obj("SettingsPane", null, 7.5f, 8.2f).AddComponent<SettingsSmallPaneController>();
		pane.parentButton = settings;
		Toggle("MusicToggle", pane.transform, 7, 8.2f, BG_MusicDelegates.Type.SwitchBGMusic);
		Toggle("EffectsToggle", pane.transform, 8, 8.2f, BG_MusicDelegates.Type.SwitchSounds);

		Button("Egg", null, -8.3f, 4.6f, 0.6f, 0.6f).AddComponent<Egg>();

		AmoebasController amoebas = Obj("Amoebas", null, 0, 0).AddComponent<AmoebasController>();
		// Two pools of ten amoebas each, built from two separate prefabs.
		amoebas.amoebasPool1 = Pool("AmoebasPool1", Amoeba("Amoeba1"), 10);
		amoebas.amoebasPool2 = Pool("AmoebasPool2", Amoeba("Amoeba2"), 10);

		// In the menu, the back button quits; in Game it pauses instead.
		Obj("BackButton", null, 0, 0).AddComponent<BackButtonListener>().command = BackButtonListener.OnPressCommand.Quit;
	}

	static void BuildGame() {
		DataHolderCreator();
		Camera camera = MainCamera();

		// The board comes before the manager, whose Start may show it.
		MessageBoardController board = Obj("MessageBoard", null, 0, 12).AddComponent<MessageBoardController>();
		GameObject container = Obj("ScriptContainer", null, 0, 0);
		ObjectsManager manager = container.AddComponent<ObjectsManager>();
		container.AddComponent<CameraShaker>()._Camera = camera;
		BackButtonListener back = container.AddComponent<BackButtonListener>();
		back.command = BackButtonListener.OnPressCommand.Pause;
		back.manager = manager;
		container.AddComponent<LevelSaverLoader>().manager = manager;
		// Runs after the manager exists, because BuildBoard gives the board the manager and
		// BoardButton then copies it from the board.
		BuildBoard(board, manager);

		manager.enemies = Obj("Enemies", null, 0, 0);
		manager.bonuses = Obj("Bonuses", null, 0, 0);
		manager.fillers = Obj("Fillers", null, 0, 0);
		manager.holes = Obj("Holes", null, 0, 0);
		manager.acids = Obj("Acids", null, 0, 0);
		manager.walls = Obj("Walls", null, 0, 0);
		manager.fillerPaths = Obj("FillerPaths", null, 0, 0);
		manager.holePaths = Obj("HolePaths", null, 0, 0);
		manager.acidPaths = Obj("AcidPaths", null, 0, 0);
		manager.explosions = Obj("Explosions", null, 0, 0);
		manager.bubbles = Obj("Bubbles", null, 0, 0);
		manager.popups = Obj("Popups", null, 0, 0);
		// Five of each effect are made in advance, all hidden: explosions, bubbles and popups.
		for (int i = 0; i < 5; i++) {
			Animated("Explosion " + i, manager.explosions.transform, 0.5f).AddComponent<ExplosionController>();
			Animated("Bubble " + i, manager.bubbles.transform, 1.2f).AddComponent<BubbleController>();
			TextMesh line = Text("Popup " + i, manager.popups.transform, 0, 0, string.Empty);
			PopupMsgController popup = line.gameObject.AddComponent<PopupMsgController>();
			popup.line = line;
			popup.timeToLive = 1;
			popup.upSpeed = 1;
			line.gameObject.SetActive(false);
		}

		manager.SimpleEnemyPrefab = Prefab(Enemy("Ball", 0.3f)).transform;
		manager.SimpleSquareEnemyPrefab = Prefab(Enemy("Square", 0.4f)).transform;
		// Enemy always gives a bomber a 0.3 collider; the size argument goes only to the
		// BomberController.
		manager.BomberEnemyPrefab = Prefab(Bomber("Bomber", BomberController.BombShape.Square, 0.5f)).transform;
		manager.RoundBomberEnemyPrefab = Prefab(Bomber("RoundBomber", BomberController.BombShape.Circle, 0.7f)).transform;
		// The snake head is an ordinary enemy that carries four part prefabs for its middle and
		// tail.
		GameObject snake = Enemy("Snake", 0.3f);
		SnakeController head = snake.AddComponent<SnakeController>();
		head.midPrefab1 = SnakePart("SnakeMid1");
		head.midPrefab2 = SnakePart("SnakeMid2");
		head.tail1Prefab = SnakePart("SnakeTail1");
		head.tail2Prefab = SnakePart("SnakeTail2");
		manager.SnakeEnemyPrefab = Prefab(snake).transform;
		// Field bodies sit on the Field layer. Hole bodies sit on Filled with hole set, and acid
		// on AcidBody with acid set. Field and hole paths trigger on BorderTrigger, while the acid
		// path triggers on AcidBody itself.
		manager.FieldBodyPrefab = Body("FieldBody", Field, "Filler").transform;
		manager.FieldPathPrefab = Path("FieldPath", BorderTrigger, true).transform;
		manager.HoleBodyPrefab = Body("HoleBody", Filled, "Filler").transform;
		manager.HoleBodyPrefab.GetComponent<FieldController>().hole = true;
		manager.HolePathPrefab = Path("HolePath", BorderTrigger, true).transform;
		GameObject acid = Body("AcidBody", AcidBody, "Acid");
		acid.GetComponent<FieldController>().acid = true;
		acid.AddComponent<AcidController>();
		manager.AcidBodyPrefab = acid.transform;
		manager.AcidPathPrefab = Path("AcidPath", AcidBody, true).transform;
		// The wall is a solid box on the Walls layer, which the player meets.
		GameObject wall = Obj("Wall", null, 0, 0, Walls);
		Box(wall, 1, 1, false);
		manager.WallPrefab = Prefab(wall).transform;
		manager.initialHoleMaterial = new Material();
		manager.infoControllerPrefab = InfoPrefab();

		GameObject bonus = Obj("Bonus", null, 0, 0, BonusLayer);
		bonus.AddComponent<SpriteRenderer>();
		Box(bonus, 0.4f, 0.4f, true);
		BonusController bonusController = bonus.AddComponent<BonusController>();
		bonusController.plusLife = Sprite("plus life");
		bonusController.plusTime = Sprite("plus time");
		bonusController.playerSpeed = Sprite("player speed");
		bonusController.enemySlow = Sprite("enemy slow");
		// Five bonuses are pooled. Their sprites come from the four named sprites held on the
		// controller.
		manager.bonusPool = Pool("BonusPool", Prefab(bonus), 5);

		// Pieces of border and filled areas for the bombers and the cuts.
		GameObject part = Obj("PathPart", null, 0, 0);
		// Each path part is a solid box on Border together with a trigger twin on BorderTrigger,
		// linked through TwinRef.
		GameObject solid = Obj("PP 1", part.transform, 0, 0, Border);
		Box(solid, 1, 1, false);
		GameObject twin = Obj("PP 1 tr", part.transform, 0, 0, BorderTrigger);
		solid.AddComponent<TwinRef>().twinCollider = Box(twin, 1, 1, true);
		Pool("PathPartsPool", Prefab(part), 10);
		Obj("OrphanPathParts", null, 0, 0);
		// The same hole pool is also handed to the CutController below.
		ObjectsPool holePool = Pool("HolePartsPool", Body("HolePart", Filled, "Filler"), 10);
		Obj("OrphanHoles", null, 0, 0);

		TouchGesturesReceiver receiver = Obj("TouchGesturesReceiver", null, 0, 0).AddComponent<TouchGesturesReceiver>();
		manager.commandsReceiver = receiver;

		GameObject playerObject = Obj("Player", null, 0, 0, PlayerLayer);
		playerObject.tag = "Player";
		playerObject.AddComponent<MeshRenderer>();
		playerObject.AddComponent<Rigidbody2D>();
		// A small solid box on the player's layer, which meets walls, acid, hazards and bonuses.
		Box(playerObject, 0.08f, 0.08f, false);
		PlayerController player = playerObject.AddComponent<PlayerController>();
		player.manager = manager;
		manager.player = player;
		CutController cut = playerObject.AddComponent<CutController>();
		cut.man = manager;
		cut.enemiesFolder = manager.enemies;
		cut.acidsFolder = manager.acids;
		cut.fillerFolder = manager.fillers;
		cut.holesFolder = Obj("FilledAreas", null, 0, 0);
		cut.cutPathsFolder = Obj("CutPaths", null, 0, 0).transform;
		// The cut path is open, with a begin and an end, and triggers on Hazard. The pool holds
		// two.
		cut.cutPathPool = Pool("CutPathsPool", Path("CutPath", Hazard, false), 2);
		cut.holePool = holePool;
		CommandsController commands = playerObject.AddComponent<CommandsController>();
		// The command line decides whether player commands come from gestures or from the
		// keyboard.
		commands.source = gestures ? CommandsController.CommandSourceType.Gestures : CommandsController.CommandSourceType.Keyboard;
		commands.commandsReceiver = receiver;
		// A 0.6 trigger on the Perimeter layer, which in the matrix meets only layer 0, where the
		// enemies are.
		Box(Obj("PerimeterCollider", playerObject.transform, 0, 0, Perimeter), 0.6f, 0.6f, true);
		Obj("PerimeterAnimation", playerObject.transform, 0, 0).AddComponent<Animator>();
		player.lightningController = Animated("Lightning", null, 0.3f).AddComponent<LightningController>();

		FieldTimer timer = Obj("FieldTimer", null, 0, 0).AddComponent<FieldTimer>();
		timer.player = player;
		manager.timer = timer;
		BonusBringer bringer = Obj("BonusBringer", null, 0, 0).AddComponent<BonusBringer>();
		bringer.man = manager;
		manager.bringer = bringer;

		TextMesh hud = Text("HUD", null, -6, 4.5f, string.Empty);
		// The clock starts at clockColor, which Host.State compares against when deciding whether
		// to report it.
		Text("Clock", hud.transform, 0, 4.5f, string.Empty).color = clockColor;
		BMGUIController gui = hud.gameObject.AddComponent<BMGUIController>();
		gui.manager = manager;
		gui.timer = timer;
		gui.playerController = player;
		Text("Score", null, 5, 4.5f, string.Empty).gameObject.AddComponent<BMGUIScore>().manager = manager;

		// One object is both a touchable button and a GUI side button pinned 0.5 from the top
		// right.
		GameObject pause = Button("PauseButton", null, 8, 4.3f, 0.8f, 0.8f);
		manager.pauseButton = pause.AddComponent<SimpleTouchableButton>();
		manager.pauseButton.mainCamera = camera;
		GUISideButtonController side = pause.AddComponent<GUISideButtonController>();
		side.mainCamera = camera;
		side.horizontalStickTo = GUISideButtonController.HorizontalStickTo.Right;
		side.verticalStickTo = GUISideButtonController.VerticalStickTo.Top;
		side.horizontalMargin = 0.5f;
		side.verticalMargin = 0.5f;

		TestPlaceObject place = Obj("TestPlaceObject", null, 0, 0).AddComponent<TestPlaceObject>();
		// An empty array rather than null.
		place.pathPoints = new Vector2[0];
	}

	// The board waits above the screen; shown, it stands at the origin.
	static void BuildBoard(MessageBoardController board, ObjectsManager manager) {
		Transform t = board.transform;
		board.manager = manager;
		manager.messageBoard = board;
		Text("Line 1", t, 0, 14.5f, string.Empty);
		Text("Line 2", t, 0, 13.7f, string.Empty);
		Transform startInfo = Obj("StartInfo", t, 0, 12.8f).transform;
		for (int i = 1; i <= 3; i++)
			Text("SI Line " + i, startInfo, -1.5f, 13.4f - 0.6f * i, string.Empty);
		Transform scores = Obj("Scores", t, 0, 12).transform;
		Text("Highscore 1", scores, 1.5f, 12.6f, string.Empty);
		Text("Highscore 2", scores, 1.5f, 12, string.Empty);
		Text("ScoreValue", scores, -1.5f, 12.2f, string.Empty);
		Transform gems = Obj("Gems", t, 0, 13).transform;
		for (int i = 1; i <= 3; i++) {
			Obj("Gem" + i + "brd", gems, i - 2, 11);
			Obj("EmptyGem" + i, gems, i - 2, 11);
		}
		Transform settings = Obj("SettingsButtons", t, 0, 10.2f).transform;
		Toggle("MusicToggle", settings, -0.6f, 10.2f, BG_MusicDelegates.Type.SwitchBGMusic);
		Toggle("EffectsToggle", settings, 0.6f, 10.2f, BG_MusicDelegates.Type.SwitchSounds);
		board.resumeBtn = BoardButton("Continue", board, SmallButtonController.ButtonType.Continue);
		board.replayBtn = BoardButton("Restart", board, SmallButtonController.ButtonType.Restart);
		board.nextBtn = BoardButton("Next", board, SmallButtonController.ButtonType.Next);
		board.menuBtn = BoardButton("Menu", board, SmallButtonController.ButtonType.Menu);
		board.menuBtn.levelToLoad = "Menu";
		board.ps1 = Obj("HighscoreParticles", t, 0, 12).AddComponent<ParticleSystem>();
		board.gem_ps1 = Obj("Gem1Particles", t, -1, 11).AddComponent<ParticleSystem>();
		board.gem_ps2 = Obj("Gem2Particles", t, 0, 11).AddComponent<ParticleSystem>();
		board.gem_ps3 = Obj("Gem3Particles", t, 1, 11).AddComponent<ParticleSystem>();
	}

	static SmallButtonController BoardButton(string name, MessageBoardController board, SmallButtonController.ButtonType type) {
		// All four board buttons are built at the same spot, at size 2 by 0.8.
		SmallButtonController button = Button(name, board.transform, 0, 12, 2, 0.8f).AddComponent<SmallButtonController>();
		button._type = type;
		button.manager = board.manager;
		button.parent = board;
		return button;
	}

	static void DataHolderCreator() {
		GameObject data = new GameObject("DATA");
		// The DATA object carries the level chosen on the command line.
		data.AddComponent<DataHolder>().levelToLoad = level;
		GameObject audio = new GameObject("BG_Audio");
		BG_AudioPlayer player = audio.AddComponent<BG_AudioPlayer>();
		player.musicSource = audio.AddComponent<AudioSource>();
		player.audioClips = new[] { new AudioClip("menu music", 120), new AudioClip("game music", 120) };
		// Eight effect clips of 0.5 each, matched by the eight AudioSources added under SFX.
		player.SFXes = new AudioClip[8];
		string[] effects = { "bonus", "enemy blow 1", "enemy blow 2", "cut 1", "cut 2", "explosion", "gem", "highscore" };
		for (int i = 0; i < effects.Length; i++)
			player.SFXes[i] = new AudioClip(effects[i], 0.5f);
		GameObject sfx = Obj("SFX", audio.transform, 0, 0);
		for (int i = 0; i < 8; i++)
			sfx.AddComponent<AudioSource>();
		DataHolderCreator creator = Obj("DataHolderCreator", null, 0, 0).AddComponent<DataHolderCreator>();
		// DATA and BG_Audio become prefabs that are handed to the creator object.
		creator.dataPrefab = Prefab(data);
		creator.audioPrefab = Prefab(audio);
	}

	static Camera MainCamera() {
		GameObject go = new GameObject("Main Camera");
		// Placed at z = -10, in front of the z = 0 plane where every object is built.
		go.transform.position = new Vector3(0, 0, -10);
		return go.AddComponent<Camera>();
	}

	/// <summary>
	/// A solid box of the given size, with a hidden blow emitter at the enemy's position.
	/// </summary>
	static GameObject Enemy(string name, float size) {
		GameObject go = Obj(name, null, 0, 0);
		go.AddComponent<SpriteRenderer>();
		go.AddComponent<Rigidbody2D>();
		Box(go, size, size, false);
		go.AddComponent<EnemyController>().enemyBlowEmitter = Particles("BlowEmitter", go.transform);
		return go;
	}

	static GameObject Bomber(string name, BomberController.BombShape shape, float size) {
		GameObject go = Enemy(name, 0.3f);
		go.AddComponent<FieldController>();
		BomberController bomber = go.AddComponent<BomberController>();
		bomber.bombShape = shape;
		bomber.size = size;
		return go;
	}

	/// <summary>
	/// Snake parts use trigger boxes of 0.25, so they are built unlike the head.
	/// </summary>
	static Transform SnakePart(string name) {
		GameObject go = Obj(name, null, 0, 0);
		go.AddComponent<SpriteRenderer>();
		go.AddComponent<Rigidbody2D>();
		Box(go, 0.25f, 0.25f, true);
		go.AddComponent<SnakePartController>().enemyBlowEmitter = Particles("BlowEmitter", go.transform);
		return Prefab(go).transform;
	}

	// A filled shape: mesh, renderer, trigger polygon and FieldController.
	static GameObject Body(string name, int layer, string tag) {
		GameObject go = Obj(name, null, 0, 0, layer);
		go.tag = tag;
		go.AddComponent<MeshFilter>();
		go.AddComponent<MeshRenderer>();
		go.AddComponent<PolygonCollider2D>().isTrigger = true;
		go.AddComponent<FieldController>();
		return Prefab(go);
	}

	/// <summary>
	/// A path of two nodes with the colliders of their segments (trigger on triggerLayer, solid on
	/// the border layer); a ring when closed, else a begin and an end, as the cut path is.
	/// </summary>
	static GameObject Path(string name, int triggerLayer, bool closed) {
		// The nodes stand at (0, 0) and (1, 0). When the path is closed, the second node links
		// back to the first and adds its own colliders, making a ring, and end stays null.
		GameObject go = Obj(name, null, 0, 0);
		PathOfNodes path = go.AddComponent<PathOfNodes>();
		PathNode first = Obj("CN0", go.transform, 0, 0).AddComponent<PathNode>();
		PathNode second = Obj("CN1", go.transform, 1, 0).AddComponent<PathNode>();
		first.path = second.path = path;
		second.index = 1;
		first.nextNode = second;
		second.previousNode = first;
		first.AddColliders(closed, triggerLayer);
		if (closed) {
			second.nextNode = first;
			second.AddColliders(true, triggerLayer);
			first.previousNode = second;
		}
		path.begin = first;
		path.end = closed ? null : second;
		return Prefab(go);
	}

	static InformationController InfoPrefab() {
		GameObject go = Obj("InfoController", null, 0, 0);
		InformationController info = go.AddComponent<InformationController>();
		// The hand, the message and the background stand at y = 45, far above the camera's view.
		GameObject handObject = Obj("Hand", go.transform, 0, 45);
		handObject.AddComponent<SpriteRenderer>();
		HandController hand = handObject.AddComponent<HandController>();
		hand.idleSprite = Sprite("hand");
		hand.pressedSprite = Sprite("hand pressed");
		GameObject message = Obj("Message", go.transform, 0, 45);
		message.AddComponent<MessageController>();
		Text("Line1", message.transform, 0, 45.3f, string.Empty);
		Text("Line2", message.transform, 0, 44.7f, string.Empty);
		Obj("InfoBackgroundPrefab", go.transform, 0, 45).AddComponent<MeshRenderer>().material.color = new Color(0, 0, 0, 0.3f);
		// The whole object becomes a prefab, but the caller receives its InformationController.
		Prefab(go);
		return info;
	}

	static GameObject Amoeba(string name) {
		GameObject go = Obj(name, null, 0, 0);
		go.AddComponent<SpriteRenderer>();
		AmoebaController amoeba = go.AddComponent<AmoebaController>();
		amoeba.rigidBody = go.AddComponent<Rigidbody2D>();
		amoeba.eye = Obj("Eye", go.transform, 0, 0.1f).transform;
		for (int tail = 1; tail <= 3; tail++) {
			for (int chunk = 1; chunk <= 3; chunk++) {
				Transform t = Obj("Tail" + tail + "Chunk" + chunk, go.transform, 0.3f * (tail - 2), -0.2f * chunk).transform;
				// Reflection fills the public fields tail1Chunk1 to tail3Chunk3. Tails stand at x
				// = -0.3, 0 and 0.3, and chunks at y = -0.2, -0.4 and -0.6. A field name that does
				// not match makes GetField return null, and SetValue then throws.
				typeof(AmoebaController).GetField("tail" + tail + "Chunk" + chunk).SetValue(amoeba, t);
			}
		}
		return Prefab(go);
	}

	static ObjectsPool Pool(string name, GameObject prefab, int count) {
		ObjectsPool pool = Obj(name, null, 0, 0).AddComponent<ObjectsPool>();
		pool.prefab = prefab;
		// Only the prefab and the count are set here; nothing is instantiated at this point.
		pool.initialCount = count;
		return pool;
	}

	static void Toggle(string name, Transform parent, float x, float y, BG_MusicDelegates.Type type) {
		GameObject go = Button(name, parent, x, y, 0.8f, 0.8f);
		BG_MusicDelegates delegates = go.AddComponent<BG_MusicDelegates>();
		OnOffButtonController toggle = go.AddComponent<OnOffButtonController>();
		delegates.type = type;
		delegates.controller = toggle;
		// Music switches map to BackgroundMusic and sound switches to SoundEffects. Each starts
		// on, with its "Off" child hidden.
		toggle.type = type == BG_MusicDelegates.Type.SwitchBGMusic ? OnOffButtonController.OnOffType.BackgroundMusic : OnOffButtonController.OnOffType.SoundEffects;
		toggle.On = true;
		toggle.Off = Obj("Off", go.transform, x, y);
		toggle.Off.SetActive(false);
	}

	// A touchable box on the UI layer, labelled with its name.
	static GameObject Button(string name, Transform parent, float x, float y, float width, float height) {
		GameObject go = Obj(name, parent, x, y, UI);
		go.AddComponent<MeshRenderer>();
		// The label is the name in upper case, which is what Host.State shows for buttons.
		go.AddComponent<TextMesh>().text = name.ToUpper();
		Box(go, width, height, true);
		return go;
	}

	// Hidden until shown; its animation's end event comes after clipLength seconds.
	static GameObject Animated(string name, Transform parent, float clipLength) {
		// Starts inactive; the animator sends "EndAnimation" after clipLength.
		GameObject go = Obj(name, parent, 0, 0);
		go.AddComponent<SpriteRenderer>();
		Animator animator = go.AddComponent<Animator>();
		animator.eventName = "EndAnimation";
		animator.eventTime = clipLength;
		go.SetActive(false);
		return go;
	}

	static ParticleSystem Particles(string name, Transform parent) {
		// Placed at the parent's world position and hidden until it is used.
		GameObject go = Obj(name, parent, parent.position.x, parent.position.y);
		go.SetActive(false);
		return go.AddComponent<ParticleSystem>();
	}

	static TextMesh Text(string name, Transform parent, float x, float y, string text) {
		GameObject go = Obj(name, parent, x, y);
		go.AddComponent<MeshRenderer>();
		TextMesh mesh = go.AddComponent<TextMesh>();
		mesh.text = text;
		return mesh;
	}

	static BoxCollider2D Box(GameObject go, float width, float height, bool trigger) {
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		box.size = new Vector2(width, height);
		box.isTrigger = trigger;
		return box;
	}

	static Sprite Sprite(string name) {
		Sprite sprite = new Sprite();
		sprite.name = name;
		return sprite;
	}

	static GameObject Prefab(GameObject go) {
		Engine.MakePrefab(go);
		return go;
	}

	// An object at world position (x, y) under parent.
	static GameObject Obj(string name, Transform parent, float x, float y, int layer = 0) {
		GameObject go = new GameObject(name);
		go.layer = layer;
		// The position is set before the parent, so x and y stay world coordinates.
		go.transform.position = new Vector3(x, y, 0);
		go.transform.parent = parent;
		return go;
	}
}
