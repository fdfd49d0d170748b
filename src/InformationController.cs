/*
 * Plays timed tutorial scenarios that drive an on-screen hand and message and restrict which
 * player commands are accepted. setupInfoObjects must run first: it finds and positions the child
 * HandController and MessageController, hides the info background and builds the four scenarios.
 * An external caller starts each part through switchNextScenarioPart, and a player-position check
 * can also advance it. While the manager is in the Playing state, FixedUpdate advances a clock,
 * and tryDoScenarioStep runs every point whose time has come, handing each to doPoint by its
 * action name.
 */
using UnityEngine;
using System.Collections.Generic;

public class InformationController : MonoBehaviour {
	public ObjectsManager man;
	/// <summary>
	/// Found under this object by setupInfoObjects; stays null until that runs.
	/// </summary>
	private HandController hand;
	private MessageController message;
	private Transform infoBackground;
	private bool playScenario;
	private InfoScenario scenario;
	/// <summary>
	/// Index of the next scenario point to check, so points that already ran are not repeated on
	/// later ticks.
	/// </summary>
	private int lastIndex;
	/// <summary>
	/// Seconds since the current scenario started, counted in fixed-timestep increments.
	/// </summary>
	private float infoCounter;
	private List<InfoScenario> scenarios;
	/// <summary>
	/// Starts at -1 so the first switchNextScenarioPart moves it to 0 and plays scenario 0.
	/// </summary>
	private int scenarioLinePosition;
	private List<float> scenarioLine;
	private bool listenPlayer;
	/// <summary>
	/// Set per axis by a SetListenPlayer point; doPoint never sets them back to false.
	/// </summary>
	private bool listenX, listenY;
	/// <summary>
	/// x holds the lower bound and y the upper bound; both are exclusive.
	/// </summary>
	private Vector2 XFromTo = Vector2.zero;
	private Vector2 YFromTo = Vector2.zero;

	void FixedUpdate() {
		// Nothing runs outside the Playing state, so both the scenario clock and the position
		// check pause.
		if (man.state != ObjectsManager.State.Playing)
			return;
		// Both axes are checked in the same tick, so when both are listened to, meeting both
		// bounds at once advances two parts.
		if (listenPlayer) {
			if (listenX)
				checkCondition(man.player.transform.position.x, XFromTo);
			if (listenY)
				checkCondition(man.player.transform.position.y, YFromTo);
		}
		// The position check above runs even when no scenario is playing.
		if (!playScenario)
			return;
		infoCounter += Time.fixedDeltaTime;
		tryDoScenarioStep(infoCounter);
		// If the last point ran this tick, stop has already set the counter back to 0, so this
		// check only ends scenarios that still have points after totalTime.
		if (infoCounter >= scenario.totalTime)
			stop();
	}

	private void checkCondition(float value, Vector2 ValueFromTo) {
		// Strict comparison: with YFromTo (-1000, -3), a y of exactly -3 does not count, and -3.01
		// does.
		if (value > ValueFromTo.x && value < ValueFromTo.y) {
			switchNextScenarioPart();
			// Cleared after the switch, so the condition triggers once per SetListenPlayer point.
			listenPlayer = false;
		}
	}

	public void play(int index) {
		// Index must be within the four built scenarios or the List indexer throws.
		scenario = scenarios[index];
		playScenario = true;
		lastIndex = 0;
		infoCounter = 0;
	}

	public void stop() {
		playScenario = false;
		lastIndex = 0;
		infoCounter = 0;
	}

	private void tryDoScenarioStep(float time) {
		int i;
		// Runs points in list order, not by sorted time. The loop stops at the first point that is
		// still in the future, so a later point with an earlier time waits. In piece 1, the
		// EnableOnlyCommands point at 0 comes after HideMessage at 0.2, so it only runs once the
		// counter reaches 0.2.
		for (i = lastIndex; i <= scenario.points.Count; i++) {
			// Reaching the end of the list ends the scenario in the same tick that its last point
			// runs. Piece 0 therefore stops at 97.5 s, not at its totalTime of 99.
			if (i == scenario.points.Count) {
				stop();
				return;
			}
			ScenarioPoint point = scenario.points[i];
			if (point.atTime <= time)
				doPoint(point);
			else
				break;
		}
		// Only reached through the break, so the point that was still in the future is checked
		// again next tick.
		lastIndex = i;
	}

	private void doPoint(ScenarioPoint point) {
		// Dispatches on the exact action name; a name that matches no branch is ignored.
		if (point.actionName.Equals("ShowMessage")) {
			message.showMessage(point.vectorInfo, point.line1, point.line2);
		}
		else if (point.actionName.Equals("ShowHand")) {
			hand.appear(point.vectorInfo);
		}
		else if (point.actionName.Equals("Swipe")) {
			hand.swipe(point.vectorInfo);
		}
		else if (point.actionName.Equals("Tap")) {
			hand.tap();
		}
		else if (point.actionName.Equals("HideHand")) {
			hand.disappear();
		}
		else if (point.actionName.Equals("HideMessage")) {
			message.dismissMessage();
		}
		else if (point.actionName.Equals("DismissHand")) {
			hand.dismiss();
		}
		else if (point.actionName.Equals("EnableOnlyCommands")) {
			// line1 and line2 carry the two command names passed to the manager's filter, for
			// example LEFT with an empty second name.
			man.setCommandsFilter(point.line1, point.line2);
		}
		else if (point.actionName.Equals("EnableAllCommands")) {
			man.dismissCommandsFilter();
		}
		else if (point.actionName.Equals("SetListenPlayer")) {
			listenPlayer = true;
			// An empty line1 leaves the x axis and its bounds as they were.
			if (!point.line1.Equals (string.Empty)) {
				listenX = true;
				// ">" listens for positions above vectorInfo.x. Any other non-empty text listens
				// below it, with ±1000 standing in for the open end.
				if (point.line1.Equals(">"))
					XFromTo.Set(point.vectorInfo.x, 1000);
				else
					XFromTo.Set(-1000, point.vectorInfo.x);
			}
			if (!point.line2.Equals (string.Empty)) {
				listenY = true;
				if (point.line2.Equals(">"))
					YFromTo.Set(point.vectorInfo.y, 1000);
				else
					YFromTo.Set(-1000, point.vectorInfo.y);
			}
		}
		else if (point.actionName.Equals("DusmissListenPlayer")) {
			listenPlayer = false;
		}
	}

	public void setupInfoObjects () {
		// find hand
		hand = GetComponentInChildren <HandController> ();
		// Only x, y and z are overwritten, so the hand is placed at (0, 45, -0.9) before init.
		Vector3 handPos = hand.gameObject.transform.position;
		handPos.x = 0;
		handPos.y = 45;
		handPos.z = -0.9F;
		hand.gameObject.transform.position = handPos;
		hand.init();
		// find info background
		infoBackground = transform.FindChild("InfoBackgroundPrefab");
		// find message
		message = GetComponentInChildren<MessageController>();
		Vector3 messagePos = message.gameObject.transform.position;
		messagePos.x = 0;
		messagePos.y = 45;
		messagePos.z = -1;
		// The message sits at z -1, just in front of the hand at -0.9 along the z axis.
		message.gameObject.transform.position = messagePos;
		// config message
		message.background = infoBackground;
		// Read before the alpha is set to 0 below; doing this afterwards would store 0 as the
		// maximum opacity.
		message.bgMaxOpacity = infoBackground.renderer.material.color.a;
		message.init();
		// disable info background
		Color bgColor = infoBackground.renderer.material.color;
		bgColor.a = 0f;
		// The background starts fully transparent; the message receives it and its original alpha
		// as bgMaxOpacity.
		infoBackground.renderer.material.color = bgColor;
		// create scenario
		prepareScenarios();
		prepareScenarioLines ();
	}

	private void prepareScenarioLines() {
		scenarioLine = new List<float>(10);
		scenarioLinePosition = -1;
		// Holds 0 to 3, the same indices as the four scenarios.
		scenarioLine.Add(0);
		scenarioLine.Add(1);
		scenarioLine.Add(2);
		scenarioLine.Add(3);
	}

	/// <summary>
	/// Each call advances one part. Only four scenarios exist, so a fifth call passes 4 to play,
	/// and the List indexer throws.
	/// </summary>
	public void switchNextScenarioPart() {
		scenarioLinePosition++;
		// If a scenario is running it is stopped and the next one started. The unconditional play
		// after this resets the same clock and index again, so both paths end with the new
		// scenario at time 0.
		if (playScenario)
			playAfterDismiss(scenarioLinePosition);
		play(scenarioLinePosition);
	}

	private void playAfterDismiss(int scenarioLinePosition) {
		stop();
		play(scenarioLinePosition);
	}

	private void prepareScenarios() {
		// Each scenario's points are listed in the order tryDoScenarioStep runs them.
		scenarios = new List<InfoScenario>(10);
		// piece 0
		InfoScenario newScenario = new InfoScenario();
		newScenario.init();
		newScenario.totalTime = 99; // defines a period to keep scenario alive
		// disable control commands
		newScenario.addPoint(0, "EnableOnlyCommands", 0, 0, "LEFT", string.Empty);
		// info scenario
		newScenario.addPoint(0.5f, "ShowMessage", -3, 0, "SWIPE LEFT", "TO GO LEFT");
		// From here a show, swipe and hide cycle repeats every 5 s until 97.5 s, giving the player
		// time to act before another switch.
		newScenario.addPoint(1f, "ShowHand", 5, -1, string.Empty, string.Empty);
		newScenario.addPoint(1.5f, "Swipe", -2, 0, string.Empty, string.Empty);
		newScenario.addPoint(2.5f, "HideHand", 0, 0, string.Empty, string.Empty);
		newScenario.addPoint(6f, "ShowHand", 5, -1, string.Empty, string.Empty);
		newScenario.addPoint(6.5f, "Swipe", -2, 0, string.Empty, string.Empty);
		newScenario.addPoint(7.5f, "HideHand", 0, 0, string.Empty, string.Empty);
		newScenario.addPoint(11f, "ShowHand", 5, -1, string.Empty, string.Empty);
		newScenario.addPoint(11.5f, "Swipe", -2, 0, string.Empty, string.Empty);
		newScenario.addPoint(12.5f, "HideHand", 0, 0, string.Empty, string.Empty);
		newScenario.addPoint(16f, "ShowHand", 5, -1, string.Empty, string.Empty);
		newScenario.addPoint(16.5f, "Swipe", -2, 0, string.Empty, string.Empty);
		newScenario.addPoint(17.5f, "HideHand", 0, 0, string.Empty, string.Empty);
		newScenario.addPoint(21f, "ShowHand", 5, -1, string.Empty, string.Empty);
		newScenario.addPoint(21.5f, "Swipe", -2, 0, string.Empty, string.Empty);
		newScenario.addPoint(22.5f, "HideHand", 0, 0, string.Empty, string.Empty);
		newScenario.addPoint(26f, "ShowHand", 5, -1, string.Empty, string.Empty);
		newScenario.addPoint(26.5f, "Swipe", -2, 0, string.Empty, string.Empty);
		newScenario.addPoint(27.5f, "HideHand", 0, 0, string.Empty, string.Empty);
		newScenario.addPoint(31f, "ShowHand", 5, -1, string.Empty, string.Empty);
		newScenario.addPoint(31.5f, "Swipe", -2, 0, string.Empty, string.Empty);
		newScenario.addPoint(32.5f, "HideHand", 0, 0, string.Empty, string.Empty);
		newScenario.addPoint(36f, "ShowHand", 5, -1, string.Empty, string.Empty);
		newScenario.addPoint(36.5f, "Swipe", -2, 0, string.Empty, string.Empty);
		newScenario.addPoint(37.5f, "HideHand", 0, 0, string.Empty, string.Empty);
		newScenario.addPoint(41f, "ShowHand", 5, -1, string.Empty, string.Empty);
		newScenario.addPoint(41.5f, "Swipe", -2, 0, string.Empty, string.Empty);
		newScenario.addPoint(42.5f, "HideHand", 0, 0, string.Empty, string.Empty);
		newScenario.addPoint(46f, "ShowHand", 5, -1, string.Empty, string.Empty);
		newScenario.addPoint(46.5f, "Swipe", -2, 0, string.Empty, string.Empty);
		newScenario.addPoint(47.5f, "HideHand", 0, 0, string.Empty, string.Empty);
		newScenario.addPoint(51f, "ShowHand", 5, -1, string.Empty, string.Empty);
		newScenario.addPoint(51.5f, "Swipe", -2, 0, string.Empty, string.Empty);
		newScenario.addPoint(52.5f, "HideHand", 0, 0, string.Empty, string.Empty);
		newScenario.addPoint(56f, "ShowHand", 5, -1, string.Empty, string.Empty);
		newScenario.addPoint(56.5f, "Swipe", -2, 0, string.Empty, string.Empty);
		newScenario.addPoint(57.5f, "HideHand", 0, 0, string.Empty, string.Empty);
		newScenario.addPoint(61f, "ShowHand", 5, -1, string.Empty, string.Empty);
		newScenario.addPoint(61.5f, "Swipe", -2, 0, string.Empty, string.Empty);
		newScenario.addPoint(62.5f, "HideHand", 0, 0, string.Empty, string.Empty);
		newScenario.addPoint(66f, "ShowHand", 5, -1, string.Empty, string.Empty);
		newScenario.addPoint(66.5f, "Swipe", -2, 0, string.Empty, string.Empty);
		newScenario.addPoint(67.5f, "HideHand", 0, 0, string.Empty, string.Empty);
		newScenario.addPoint(71f, "ShowHand", 5, -1, string.Empty, string.Empty);
		newScenario.addPoint(71.5f, "Swipe", -2, 0, string.Empty, string.Empty);
		newScenario.addPoint(72.5f, "HideHand", 0, 0, string.Empty, string.Empty);
		newScenario.addPoint(76f, "ShowHand", 5, -1, string.Empty, string.Empty);
		newScenario.addPoint(76.5f, "Swipe", -2, 0, string.Empty, string.Empty);
		newScenario.addPoint(77.5f, "HideHand", 0, 0, string.Empty, string.Empty);
		newScenario.addPoint(81f, "ShowHand", 5, -1, string.Empty, string.Empty);
		newScenario.addPoint(81.5f, "Swipe", -2, 0, string.Empty, string.Empty);
		newScenario.addPoint(82.5f, "HideHand", 0, 0, string.Empty, string.Empty);
		newScenario.addPoint(86f, "ShowHand", 5, -1, string.Empty, string.Empty);
		newScenario.addPoint(86.5f, "Swipe", -2, 0, string.Empty, string.Empty);
		newScenario.addPoint(87.5f, "HideHand", 0, 0, string.Empty, string.Empty);
		newScenario.addPoint(91f, "ShowHand", 5, -1, string.Empty, string.Empty);
		newScenario.addPoint(91.5f, "Swipe", -2, 0, string.Empty, string.Empty);
		newScenario.addPoint(92.5f, "HideHand", 0, 0, string.Empty, string.Empty);
		newScenario.addPoint(96f, "ShowHand", 5, -1, string.Empty, string.Empty);
		newScenario.addPoint(96.5f, "Swipe", -2, 0, string.Empty, string.Empty);
		newScenario.addPoint(97.5f, "HideHand", 0, 0, string.Empty, string.Empty);
		scenarios.Add(newScenario);

		// piece 1
		newScenario = new InfoScenario();
		newScenario.init();
		newScenario.totalTime = 18.5f;
		// The first points of pieces 1 to 3 clear the hand and message left by the previous part.
		newScenario.addPoint(0, "DismissHand", 0, 0, string.Empty, string.Empty);
		newScenario.addPoint(0.2f, "HideMessage", 0, 0, string.Empty, string.Empty);
		// disable control commands
		newScenario.addPoint(0, "EnableOnlyCommands", 0, 0, "RIGHT", "STOP");
		// info scenario
		newScenario.addPoint(1f, "ShowMessage", -3, 0, "SWIPE TO GO RIGHT", "THEN TAP TO STOP");
		newScenario.addPoint(1.5f, "ShowHand", 3, -1, string.Empty, string.Empty);
		newScenario.addPoint(2f, "Swipe", 2, 0, string.Empty, string.Empty);
		newScenario.addPoint(3f, "Tap", 0, 0, string.Empty, string.Empty);
		newScenario.addPoint(3.5f, "HideHand", 0, 0, string.Empty, string.Empty);
		newScenario.addPoint(6.5f, "ShowHand", 3, -1, string.Empty, string.Empty);
		newScenario.addPoint(7f, "Swipe", 2, 0, string.Empty, string.Empty);
		newScenario.addPoint(8f, "Tap", 0, 0, string.Empty, string.Empty);
		newScenario.addPoint(8.5f, "HideHand", 0, 0, string.Empty, string.Empty);
		newScenario.addPoint(11.5f, "ShowHand", 3, -1, string.Empty, string.Empty);
		newScenario.addPoint(12f, "Swipe", 2, 0, string.Empty, string.Empty);
		newScenario.addPoint(13f, "Tap", 0, 0, string.Empty, string.Empty);
		newScenario.addPoint(13.5f, "HideHand", 0, 0, string.Empty, string.Empty);
		newScenario.addPoint(16.5f, "ShowHand", 3, -1, string.Empty, string.Empty);
		newScenario.addPoint(17f, "Swipe", 2, 0, string.Empty, string.Empty);
		newScenario.addPoint(18f, "Tap", 0, 0, string.Empty, string.Empty);
		newScenario.addPoint(18.5f, "HideHand", 0, 0, string.Empty, string.Empty);
		scenarios.Add(newScenario);

		// piece 2
		newScenario = new InfoScenario();
		newScenario.init();
		newScenario.totalTime = 13.5f;
		newScenario.addPoint(0, "DismissHand", 0, 0, string.Empty, string.Empty);
		newScenario.addPoint(0.2f, "HideMessage", 0, 0, string.Empty, string.Empty);
		// The only position-based advance: scenario 2 moves on when the player's y drops below -3.
		newScenario.addPoint(0, "SetListenPlayer", 0f, -3, string.Empty, "<");
		// disable control commands
		newScenario.addPoint(0, "EnableOnlyCommands", 0, 0, "DOWN", "STOP");
		// info scenario
		newScenario.addPoint(1f, "ShowMessage", -3, 0, "SWIPE DOWN", "TO START CUTTING");
		newScenario.addPoint(1.5f, "ShowHand", 3, 0, string.Empty, string.Empty);
		newScenario.addPoint(2f, "Swipe", 0, -1.5f, string.Empty, string.Empty);
		newScenario.addPoint(3f, "HideHand", 0, 0, string.Empty, string.Empty);
		newScenario.addPoint(6.5f, "ShowHand", 3, 0, string.Empty, string.Empty);
		newScenario.addPoint(7f, "Swipe", 0, -1.5f, string.Empty, string.Empty);
		newScenario.addPoint(8f, "HideHand", 0, 0, string.Empty, string.Empty);
		newScenario.addPoint(11.5f, "ShowHand", 3, 0, string.Empty, string.Empty);
		newScenario.addPoint(12f, "Swipe", 0, -1.5f, string.Empty, string.Empty);
		newScenario.addPoint(13f, "HideHand", 0, 0, string.Empty, string.Empty);
		scenarios.Add(newScenario);

		// piece 3 - FINISH
		newScenario = new InfoScenario();
		newScenario.init();
		newScenario.totalTime = 3f;
		newScenario.addPoint(0, "DismissHand", 0, 0, string.Empty, string.Empty);
		newScenario.addPoint(0.2f, "HideMessage", 0, 0, string.Empty, string.Empty);
		// enable all control commands
		newScenario.addPoint(0f, "EnableAllCommands", 0, 0, string.Empty, string.Empty);
		// final scenario
		newScenario.addPoint(1, "ShowMessage", 0, 0, "NOW YOU ARE", "GOOD TO GO!");
		// The last point here, at 2.5 s, ends the scenario before its totalTime of 3.
		newScenario.addPoint(2.5f, "HideMessage", 0, 0, string.Empty, string.Empty);
		scenarios.Add(newScenario);
	}

}
