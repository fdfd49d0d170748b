// The host's part, standing in for the Unity player: starts the first scene, runs the frame loop
// and feeds typed input to the game's scripts, printing what happens and what the screen shows.
//
//   dotnet run --project example [-- --scene Game --level N --gestures --prefs FILE --seed N]
//
// Commands, one a line: tick N, key NAME, tap X Y, swipe X1 Y1 X2 Y2, state, quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// Options are read in order, and an option that takes a value consumes the next argument by
	/// advancing i, so "--level 3" sets level to 3 and skips the "3". An unknown option prints a
	/// message and returns before any scene is built.
	/// </summary>
	public static void Main(string[] args) {
		string scene = "Menu", prefs = "prefs.txt";
		int level = 0;
		int? seed = null;
		bool gestures = false;
		for (int i = 0; i < args.Length; i++) {
			switch (args[i]) {
			case "--scene": scene = args[++i]; break;
			case "--level": level = int.Parse(args[++i]); break;
			case "--prefs": prefs = args[++i]; break;
			case "--seed": seed = int.Parse(args[++i]); break;
			case "--gestures": gestures = true; break;
			default: Console.Error.WriteLine("unknown option " + args[i]); return;
			}
		}
		// Set before Host.Start, so anything reported while the first scene loads is printed as
		// well.
		Engine.report = Console.WriteLine;
		Host.Start(scene, level, gestures, prefs, seed);
		string line;
		// Engine.quit is tested before each read, so a quit raised during a tick ends the loop
		// without waiting for another line. End of input also ends it.
		while (!Engine.quit && (line = Console.ReadLine()) != null) {
			// Empty entries are dropped, so "tap  1   2" still gives three words and a blank line
			// is skipped.
			string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				continue;
			try {
				switch (words[0]) {
				case "tick": Host.Tick(int.Parse(words[1])); break;
				// Enum.Parse without ignoreCase matches the KeyCode name exactly as typed; an
				// unknown name throws ArgumentException, which the catch below turns into "bad
				// command".
				case "key": Host.Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1])); break;
				case "tap": Host.Tap(Number(words[1]), Number(words[2])); break;
				case "swipe": Host.Swipe(Number(words[1]), Number(words[2]), Number(words[3]), Number(words[4])); break;
				case "state": Console.Write(Host.State()); break;
				case "quit": return;
				default: Console.WriteLine("commands: tick N, key NAME, tap X Y, swipe X1 Y1 X2 Y2, state, quit"); break;
				}
			} catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException) {
				Console.WriteLine("bad command: " + line);
			}
		}
	}

	/// <summary>
	/// Invariant culture makes "1.5" parse the same way whatever the machine's locale is.
	/// </summary>
	static float Number(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }
}

/// <summary>
/// What the Unity player does around the scripts: the first scene, frames, input and the screen.
/// </summary>
public static class Host
{
	/// <summary>
	/// The order matters. The engine is reset and prefs are opened before any scene exists.
	/// Scenes.Build reads level and gestures, and objects are built against the layer matrix, so
	/// all three are set before LoadScene. The seed is applied only when one was given.
	/// </summary>
	public static void Start(string scene, int level, bool gestures, string prefs, int? seed) {
		Engine.Reset();
		PlayerPrefs.Open(prefs);
		if (seed.HasValue)
			UnityEngine.Random.seed = seed.Value;
		Scenes.level = level;
		Scenes.gestures = gestures;
		Scenes.SetLayerMatrix();
		Engine.sceneBuilder = Scenes.Build;
		Engine.LoadScene(scene);
	}

	/// <summary>
	/// Stops early once the game sets quit: "tick 10" with a quit raised on frame 3 runs only 3
	/// frames.
	/// </summary>
	public static void Tick(int frames) {
		for (int i = 0; i < frames && !Engine.quit; i++)
			Engine.Tick();
	}

	/// <summary>
	/// Pressed for one frame, released the next.
	/// </summary>
	public static void Key(KeyCode key) {
		Input.SetKey(key, true);
		Tick(1);
		// The release gets its own frame, so scripts can see the key held on one frame and let go
		// on the next.
		Input.SetKey(key, false);
		Tick(1);
	}

	/// <summary>
	/// The world point goes through the Main Camera to screen coordinates, then is held for one
	/// frame and released on the next, as a touch would be.
	/// </summary>
	public static void Tap(float x, float y) {
		Vector2 screen = ToScreen(x, y);
		Input.SetPointer(screen, true);
		Tick(1);
		Input.SetPointer(screen, false);
		Tick(1);
	}

	/// <summary>
	/// Pressed at the first point, moved to the second over four frames, released there.
	/// </summary>
	public static void Swipe(float x1, float y1, float x2, float y2) {
		Vector2 from = ToScreen(x1, y1), to = ToScreen(x2, y2);
		Input.SetPointer(from, true);
		Tick(1);
		// i / 4f steps through 0.25, 0.5, 0.75 and 1, so a screen swipe from (0, 0) to (4, 0)
		// passes 1, 2, 3 and 4. The whole swipe takes six frames: press, four moves and release.
		for (int i = 1; i <= 4; i++) {
			Input.SetPointer(from + (to - from) * (i / 4f), true);
			Tick(1);
		}
		// The last move already reached the end point, so the release happens where the finger
		// stopped.
		Input.SetPointer(to, false);
		Tick(1);
	}

	static Vector2 ToScreen(float x, float y) {
		// The camera is looked up on each call, so this needs a loaded scene that has an object
		// named "Main Camera".
		return GameObject.Find("Main Camera").camera.WorldToScreenPoint(new Vector3(x, y, 0));
	}

	/// <summary>
	/// What the screen shows (active objects within the Main Camera's view) and what is saved.
	/// </summary>
	public static string State() {
		StringBuilder s = new StringBuilder();
		s.AppendLine("scene " + Application.loadedLevelName + ", frame " + Time.frameCount);
		List<string> texts = new List<string>(), buttons = new List<string>(), enemies = new List<string>(), bonuses = new List<string>(), filled = new List<string>(), others = new List<string>();
		Camera camera = GameObject.Find("Main Camera").camera;
		int amoebas = 0;
		foreach (GameObject go in Engine.SceneObjects()) {
			Vector3 p = go.transform.position, screen = camera.WorldToScreenPoint(p);
			// Inactive objects and objects whose screen point lies outside the screen rectangle
			// are skipped; points exactly on an edge still count.
			if (!go.activeInHierarchy || screen.x < 0 || screen.x > Screen.width || screen.y < 0 || screen.y > Screen.height)
				continue;
			if (go.GetComponent<AmoebaController>() != null)
				amoebas++;
			// A renderer with alpha 0 is treated as invisible, which hides its text and the hand
			// even while they are active.
			bool faded = go.renderer != null && go.renderer.material.color.a == 0;
			TextMesh text = go.GetComponent<TextMesh>();
			// Layer 5 objects are left out here because they are listed under buttons.
			if (text != null && text.text != string.Empty && go.layer != 5 && !faded)
				texts.Add(go.name + " \"" + text.text + "\"");
			// Children of an object named "Gems" are the board's gem slots.
			if (go.transform.parent != null && go.transform.parent.name == "Gems")
				others.Add("gem " + go.name);
			HandController hand = go.GetComponent<HandController>();
			if (hand != null && !faded)
				others.Add("hand " + Point(p) + (hand.Pressed ? " pressed" : string.Empty));
			// Layer 5 with a collider is how Scenes makes buttons. A level button adds "locked"
			// while its lock sign is active.
			if (go.layer == 5 && go.collider2D != null)
				buttons.Add(go.name + " " + Point(p) + (go.GetComponent<LevelButtonController>() != null && go.GetComponent<LevelButtonController>().lockSign.activeSelf ? " locked" : string.Empty));
			if (go.GetComponent<BubbleController>() != null || go.GetComponent<ExplosionController>() != null || go.GetComponent<LightningController>() != null)
				others.Add(go.name + " " + Point(p));
			if (go.GetComponent<EnemyController>() != null || go.GetComponent<SnakePartController>() != null)
				enemies.Add(go.name + " " + Point(p));
			if (go.GetComponent<BonusController>() != null)
				bonuses.Add(go.tag + " " + Point(p));
			// Layer 16 objects (Filled in Scenes) that have a FieldController and are not tagged
			// "I" are listed with their Square to two decimals.
			if (go.layer == 16 && go.GetComponent<FieldController>() != null && go.tag != "I")
				filled.Add(go.name + " " + go.GetComponent<FieldController>().Square.ToString("0.00", CultureInfo.InvariantCulture));
		}
		s.AppendLine("texts: " + string.Join(", ", texts));
		s.AppendLine("buttons: " + string.Join(", ", buttons));
		foreach (string other in others)
			s.AppendLine(other);
		// MainCamera puts the camera at x = 0, y = 0, so any offset there is reported as shaking.
		if (camera.transform.position.x != 0 || camera.transform.position.y != 0)
			s.AppendLine("camera shaking " + Point(camera.transform.position));
		if (amoebas > 0)
			s.AppendLine("amoebas: " + amoebas);
		// Only the Game scene has an object tagged "Player", so this block and the ScriptContainer
		// lookup run there only.
		GameObject playerObject = GameObject.FindGameObjectWithTag("Player");
		if (playerObject != null) {
			PlayerController player = playerObject.GetComponent<PlayerController>();
			s.AppendLine("player " + Point(playerObject.transform.position) + ", lives " + player.lives + ", " + (playerObject.GetComponent<CutController>().Cutting ? "cutting" : "not cutting"));
			TextMesh clock = GameObject.Find("Clock").GetComponent<TextMesh>();
			// The clock is reported only once its colour differs from Scenes.clockColor or its
			// scale differs from one.
			if (!clock.color.Equals(Scenes.clockColor) || clock.transform.localScale != Vector3.one)
				s.AppendLine(string.Format(CultureInfo.InvariantCulture, "clock colour ({0:0.00}, {1:0.00}, {2:0.00}), scale {3:0.00}", clock.color.r, clock.color.g, clock.color.b, clock.transform.localScale.x));
			s.AppendLine("enemies: " + string.Join(", ", enemies));
			s.AppendLine("bonuses: " + string.Join(", ", bonuses));
			s.AppendLine("filled areas: " + string.Join(", ", filled));
			ObjectsManager manager = GameObject.Find("ScriptContainer").GetComponent<ObjectsManager>();
			s.AppendLine("state " + manager.state + ", filled " + manager.levelInfo.current_percentage.ToString("0.0", CultureInfo.InvariantCulture) + "% of " + manager.levelInfo.reachPercent + "%, score " + manager.levelInfo.current_score);
		}
		DataHolder data = DataHolder.getInstance();
		if (data != null) {
			int level = data.levelToLoad;
			// Besides the level about to load, the lock of the next level is shown, so an unlock
			// after a win is visible.
			s.AppendLine("saved: level " + level + " highscore " + data.getHighscore(level) + ", gems " + data.getStars(level)
				+ ", " + (data.getLock(level) ? "locked" : "open") + "; level " + (level + 1) + " " + (data.getLock(level + 1) ? "locked" : "open")
				+ "; wins " + data.getTotalWins() + ", losses " + data.getTotalLosses()
				+ "; music " + (data.playMusic ? "on" : "off") + ", effects " + (data.playSFX ? "on" : "off"));
		}
		return s.ToString();
	}

	static string Point(Vector3 p) {
		// Two decimals in invariant culture keep the output the same on every machine.
		return string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00})", p.x, p.y);
	}
}
