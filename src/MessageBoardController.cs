/*
 * Drives the in-game message board for pause, game over, win and start screen: setType fills in
 * its text, gems, score block and buttons for one board kind, show slides it in, and hide slides
 * it out and deactivates it. Movement and the score count-up run in FixedUpdate as three tweens,
 * picked by the showStepActive, hideStepActive and scoreStepActive flags and all timed by the
 * shared tweenTime. When show is called with counting on, the finished slide-in starts a stepped
 * count from zero to the level's current_score, lighting a gem as each threshold is passed and
 * finally flagging a new highscore. Start caches the child objects by name, so setType, show and
 * the score methods need Start to have run first.
 */
using UnityEngine;

public class MessageBoardController : MonoBehaviour {

	public enum BoardType {
			Pause,
			GameOver,
			Win,
			StartScreen
	}

	public BoardType type;

	/// <summary>
	/// positionToShow is the centred on-screen spot at the board's own depth; positionToHide is
	/// wherever the board sat when Start ran.
	/// </summary>
	Vector3 positionToShow;
	Vector3 positionToHide;

	private TextMesh Line1;
	private TextMesh Line2;

	private TextMesh SILine1;
	private TextMesh SILine2;
	private TextMesh SILine3;

	private GameObject scores;
	private TextMesh score;

	private GameObject highscore1;
	private GameObject highscore2;

	private TextMesh HSLine1;
	private TextMesh HSLine2;

	private GameObject star1;
	private GameObject star2;
	private GameObject star3;
	private GameObject emptyStar1;
	private GameObject emptyStar2;
	private GameObject emptyStar3;


	private GameObject settings;

	public int currentScore = 0;
	public int starCount = 0;

	/// <summary>
	/// Three button slots 2.4 units apart; two-button boards use the midpoints between neighbouring
	/// slots, at x = -1.2 and 1.2.
	/// </summary>
	Vector3 btnPosition1;
	Vector3 btnPosition2;
	Vector3 btnPosition3;

	public SmallButtonController resumeBtn;
	public SmallButtonController replayBtn;
	public SmallButtonController nextBtn;
	public SmallButtonController menuBtn;

	public ObjectsManager manager;

	public ParticleSystem ps1 = null;
	public ParticleSystem gem_ps1 = null;
	public ParticleSystem gem_ps2 = null;
	public ParticleSystem gem_ps3 = null;

	/// <summary>
	/// Set by show; when true the slide-in is followed by the score count-up.
	/// </summary>
	bool countTotals = false;

	/// <summary>
	/// Highscore line positions: normal for the win board, 0.75 units lower for the start screen.
	/// </summary>
	Vector3 HSNormal1;
	Vector3 HSNormal2;
	Vector3 HSLower1;
	Vector3 HSLower2;

	bool showStepActive = false;
	bool hideStepActive = false;
	bool scoreStepActive = false;

	/// <summary>
	/// Seconds elapsed in whichever tween is active; each tween start resets it to zero.
	/// </summary>
	public float tweenTime;

	// Use this for initialization
	void Start () {

		btnPosition1 = new Vector3(-2.4f, -3.2f, -0.25f);
		btnPosition2 = new Vector3(0.0f, -3.2f, -0.25f);
		btnPosition3 = new Vector3(2.4f, -3.2f, -0.25f);
	
		positionToShow = new Vector3(0, 0, this.transform.position.z);
		positionToHide = this.transform.position;
		Line1 = this.transform.FindChild("Line 1").GetComponent<TextMesh> ();
		Line2 = this.transform.FindChild("Line 2").GetComponent<TextMesh> ();

		SILine1 = this.transform.FindChild("StartInfo").FindChild ("SI Line 1").GetComponent<TextMesh> ();
		SILine2 = this.transform.FindChild("StartInfo").FindChild ("SI Line 2").GetComponent<TextMesh> ();
		SILine3 = this.transform.FindChild("StartInfo").FindChild ("SI Line 3").GetComponent<TextMesh> ();

		Transform tscores = this.transform.FindChild("Scores");

		scores = tscores.gameObject;

		highscore1 = tscores.FindChild ("Highscore 1").gameObject;
		highscore2 = tscores.FindChild ("Highscore 2").gameObject;

		HSLine1 = highscore1.GetComponent<TextMesh> ();
		HSLine2 = highscore2.GetComponent<TextMesh> ();


		score = tscores.FindChild ("ScoreValue").gameObject.GetComponent<TextMesh> ();
		star1 = this.transform.FindChild ("Gems").FindChild ("Gem1brd").gameObject;
		star2 = this.transform.FindChild ("Gems").FindChild ("Gem2brd").gameObject;
		star3 = this.transform.FindChild ("Gems").FindChild ("Gem3brd").gameObject;

		emptyStar1 = this.transform.FindChild ("Gems").FindChild ("EmptyGem1").gameObject;
		emptyStar2 = this.transform.FindChild ("Gems").FindChild ("EmptyGem2").gameObject;
		emptyStar3 = this.transform.FindChild ("Gems").FindChild ("EmptyGem3").gameObject;

		settings = this.transform.FindChild ("SettingsButtons").gameObject;

		scorestep_time = new float[4];
		score_from = new float[4];
		score_to = new float[4];

		// Captured once so setType can move between the normal and lowered highscore spots without
		// drifting.
		HSNormal1 = HSLine1.transform.position;
		HSNormal2 = HSLine2.transform.position;
		HSLower1 = HSNormal1 + 0.75f * Vector3.down;
		HSLower2 = HSNormal2 + 0.75f * Vector3.down;
	}
	
	// Update is called once per frame
	void Update () {
		updateScoreText ();
	}

	/// <summary>
	/// The flags are checked in priority order, so at most one tween advances per step, and each
	/// start method sets exactly one of them.
	/// </summary>
	void FixedUpdate() {
		if (showStepActive) {
			showTweenStep();
		}
		else if (hideStepActive) {
			hideTweenStep();
		}
		else if (scoreStepActive) {
			scoreTweenStep();
		}
	}

	/// <summary>
	/// Runs every frame and writes currentScore into the score text only when the string differs,
	/// so the count-up shows without reassigning identical text.
	/// </summary>
	void updateScoreText() {

		string buf = string.Empty + currentScore;
		if (!score.text.Equals(buf))
			score.text = buf;
	}

	/// <summary>
	/// Gems light cumulatively: starCount 2 shows gems 1 and 2 and hides gem 3; on the win board
	/// each empty gem shows only where its filled gem is hidden.
	/// </summary>
	public void setStars(int inStarCount) {
		starCount = inStarCount;
		star3.SetActive (starCount >= 3);
		star2.SetActive (starCount >= 2);
		star1.SetActive (starCount >= 1);

		if (type == BoardType.Win) {
			emptyStar1.SetActive(!star1.activeSelf);
			emptyStar2.SetActive(!star2.activeSelf);
			emptyStar3.SetActive(!star3.activeSelf);
		}
	}

	/// <summary>
	/// Resets what the boards share (empty gems, settings buttons, lit gems, start info lines)
	/// before the switch turns on the parts one board kind needs.
	/// </summary>
	public void setType(BoardType inType) {
		type = inType;

		emptyStar1.SetActive (false);
		emptyStar2.SetActive (false);
		emptyStar3.SetActive (false);

		settings.SetActive (false);

		setStars (0);

		SILine1.gameObject.SetActive (false);
		SILine2.gameObject.SetActive (false);
		SILine3.gameObject.SetActive (false);


		switch (type) {
		case BoardType.Pause:
				Line1.text = "LVL " + manager.levelInfo.number.ToString();
				Line2.text = "PAUSED";
				nextBtn.gameObject.SetActive(false);
				resumeBtn.gameObject.SetActive(true);
				replayBtn.gameObject.SetActive(true);
				menuBtn.gameObject.SetActive(true);

				resumeBtn.transform.localPosition = btnPosition1;
				replayBtn.transform.localPosition = btnPosition2;
				menuBtn.transform.localPosition = btnPosition3;

				scores.SetActive(false);

				settings.SetActive(true);
				break;
		case BoardType.GameOver:
				Line1.text = "GAME";
				Line2.text = "OVER";
				nextBtn.gameObject.SetActive(false);
				resumeBtn.gameObject.SetActive(false);
				replayBtn.gameObject.SetActive(true);
				menuBtn.gameObject.SetActive(true);


				// Game over shows two buttons, so they sit on the midpoints between the three
				// slots.
				replayBtn.transform.localPosition = (btnPosition1 + btnPosition2)*0.5f;
				menuBtn.transform.localPosition = (btnPosition2 + btnPosition3) * 0.5f;

				scores.SetActive(false);
				break;
		case BoardType.Win:
				Line1.text = "LVL " + manager.levelInfo.number.ToString();
				Line2.text = "COMPLETE";


				emptyStar1.SetActive (true);
				emptyStar2.SetActive (true);
				emptyStar3.SetActive (true);

				nextBtn.gameObject.SetActive(true);
				resumeBtn.gameObject.SetActive(false);
				replayBtn.gameObject.SetActive(true);
				menuBtn.gameObject.SetActive(true);

				menuBtn.transform.localPosition = btnPosition1;
				replayBtn.transform.localPosition = btnPosition2;
				nextBtn.transform.localPosition = btnPosition3;

				scores.SetActive(true);
				score.gameObject.SetActive(true);
				score.text = "0";
				// Reapplies the normal highscore colour and text, undoing the red text that
				// updateHighScore may have left from an earlier win.
				HSLine1.color = new Color(1.0f, 205f/255f, 19f/255f, 1.0f);
				HSLine2.color = new Color(1.0f, 205f/255f, 19f/255f, 1.0f);
				HSLine1.text = "HIGH";
				HSLine2.text = manager.levelInfo.highscore.ToString();

				HSLine1.transform.position = HSNormal1;
				HSLine2.transform.position = HSNormal2;
			break;
		case BoardType.StartScreen:
				Line1.text = "LEVEL";
				Line2.text = manager.levelInfo.number.ToString();
				nextBtn.gameObject.SetActive(false);
				resumeBtn.gameObject.SetActive(true);
				replayBtn.gameObject.SetActive(false);
				menuBtn.gameObject.SetActive(true);

				menuBtn.transform.localPosition = (btnPosition1 + btnPosition2)*0.5f;
				resumeBtn.transform.localPosition = (btnPosition2 + btnPosition3) * 0.5f;

				scores.SetActive(true);
				score.gameObject.SetActive(false);

				SILine1.gameObject.SetActive (true);
				SILine2.gameObject.SetActive (true);
				SILine3.gameObject.SetActive (true);

				SILine1.text = "|: " + manager.levelInfo.initialLives.ToString();
				SILine2.text =  "_: " + FieldTimer.getTimeStr(manager.levelInfo.lifeTime);
				// Formatted with two integer digits and one decimal, so 7.5 reads "07.5".
				SILine3.text = "%: " + manager.levelInfo.reachPercent.ToString("00.0");

				HSLine1.color = new Color(1.0f, 205f/255f, 19f/255f, 1.0f);
				HSLine2.color = new Color(1.0f, 205f/255f, 19f/255f, 1.0f);
				HSLine1.text = "HIGH";
				HSLine2.text = manager.levelInfo.highscore.ToString();

				// The start screen hides the score value and moves the highscore lines to their
				// lowered spot.
				HSLine1.transform.position = HSLower1;
				HSLine2.transform.position = HSLower2;
			break;
		}
	}

	/// <summary>
	/// Only records whether to count totals and starts the slide-in; showTweenStep starts the
	/// count-up when the slide finishes.
	/// </summary>
	public void show(bool inCountTotals) {
		countTotals = inCountTotals;
			startShowTween ();
	}

	public void hide() {
		startHideTween ();
	}

	public void disableBoard() {
		this.gameObject.SetActive (false);
	}

	/// <summary>
	/// Splits the count-up into up to four linear steps that end at each gem threshold passed and
	/// then at current_score; maxScoreStep is the last step used. Example: thresholds 100, 200, 300
	/// and score 250 give steps 0→100 (0.5 s), 100→200 (0.5 s) and 200→250 (0.6 s), with
	/// maxScoreStep 2.
	/// </summary>
	void ShowOnComplete() {
		if (!countTotals)
			return;
		scorestep_time [0] = 0.0f;
		scorestep_time [1] = 0.0f;
		scorestep_time [2] = 0.0f;
		scorestep_time [3] = 0.0f;


		// Comparisons are strict, so a score equal to a threshold does not pass it: score 100 with
		// score_gem1 100 falls through to the single 1.2 s step and lights no gem.
		if (manager.levelInfo.current_score > manager.levelInfo.score_gem3) {
			maxScoreStep = 3;
			scorestep_time[3] = 0.4f;
			scorestep_time[2] = 0.5f;
			scorestep_time[1] = 0.5f;
			scorestep_time[0] = 0.5f;
			
			score_from[0] = 0;
			score_to[0] = manager.levelInfo.score_gem1;
			
			score_from[1] = manager.levelInfo.score_gem1;
			score_to[1] = manager.levelInfo.score_gem2;
			
			score_from[2] = manager.levelInfo.score_gem2;
			score_to[2] = manager.levelInfo.score_gem3;
			
			score_from[3] = manager.levelInfo.score_gem3;
			score_to[3] = manager.levelInfo.current_score;
		}
		else if (manager.levelInfo.current_score > manager.levelInfo.score_gem2) {
			maxScoreStep = 2;
			scorestep_time[2] = 0.6f;
			scorestep_time[1] = 0.5f;
			scorestep_time[0] = 0.5f;
			
			score_from[0] = 0;
			score_to[0] = manager.levelInfo.score_gem1;
			
			score_from[1] = manager.levelInfo.score_gem1;
			score_to[1] = manager.levelInfo.score_gem2;
			
			score_from[2] = manager.levelInfo.score_gem2;
			score_to[2] = manager.levelInfo.current_score;
		}
		else if (manager.levelInfo.current_score > manager.levelInfo.score_gem1) {
			maxScoreStep = 1;
			scorestep_time[1] = 0.6f;
			scorestep_time[0] = 0.5f;
			
			score_from[0] = 0;
			score_to[0] = manager.levelInfo.score_gem1;
			
			score_from[1] = manager.levelInfo.score_gem1;
			score_to[1] = manager.levelInfo.current_score;
		}
		else {
			maxScoreStep = 0;
			scorestep_time[0] = 1.2f;
			
			score_from[0] = 0;
			score_to[0] = manager.levelInfo.current_score;
		}
		startScoreTween ();
	}

	/// <summary>
	/// Per-step duration, start value and end value for the count-up, indexed 0 to 3 and filled by
	/// ShowOnComplete.
	/// </summary>
	float[] scorestep_time;
	float[] score_from;
	float[] score_to;

	/// <summary>
	/// scorestep_index 4 means every step is done and the count-up is in its closing pause.
	/// </summary>
	int scorestep_index = 0;
	int maxScoreStep;

	void startScoreTween() {
		showStepActive = false;
		hideStepActive = false;
		scoreStepActive = true;

		// Clears the shared timer and the displayed score so the count starts from 0.
		tweenTime = 0.0f;

		currentScore = 0;

		scorestep_index = 0;
	}

	/// <summary>
	/// Activates the board and puts it back at its hidden spot, so every slide-in starts from the
	/// same place.
	/// </summary>
	void startShowTween() {

		showStepActive = true;
		hideStepActive = false;
		scoreStepActive = false;
		this.gameObject.SetActive (true);
		Vector3 v = this.transform.position;
		v.Set(positionToHide.x, positionToHide.y, positionToHide.z);
		this.transform.position = v;
		tweenTime = 0.0f;
	}

	void startHideTween() {

		showStepActive = false;
		hideStepActive = true;
		scoreStepActive = false;
		// Starts the slide-out from the shown height even if an earlier slide-in was cut short.
		Vector3 v = this.transform.position;
		v.y = this.positionToShow.y;
		this.transform.position = v;
		tweenTime = 0.0f;
	}

	public void showTweenStep() {
		Vector3 v = this.transform.position;
		tweenTime += Time.fixedDeltaTime;
		// For 0.2 s the board moves linearly from the hidden height to 2 units above the shown
		// height, then for 0.6 s an elastic ease starts there with a change of -2 toward the shown
		// height.
		if (tweenTime < 0.2f) {
			v.y = TweenFunctions.linear(tweenTime, positionToHide.y, positionToShow.y + 2.0f - positionToHide.y, 0.2f);
			this.transform.position = v;
		}
		else if (tweenTime < 0.8f) {
			v.y = TweenFunctions.elastic(tweenTime - 0.2f, positionToShow.y+2.0f, -2.0f, 0.6f);
			this.transform.position = v;
		}
		else if (tweenTime >= 1.0f){
			v.y = this.positionToShow.y;
			this.transform.position = v;
			showStepActive = false;
			if (countTotals)
				ShowOnComplete();
		}
	}

	public void hideTweenStep() {
		Vector3 v = this.transform.position;
		tweenTime += Time.fixedDeltaTime;
		// Slides linearly back to the hidden height over 0.3 s, then snaps there and deactivates
		// the whole board.
		if (tweenTime < 0.3f) {
			v.y = TweenFunctions.linear(tweenTime, positionToShow.y, positionToHide.y - positionToShow.y, 0.3f);
			this.transform.position = v;
		}
		else {
			v.y = this.positionToHide.y;
			this.transform.position = v;
			hideStepActive = false;
			disableBoard();
		}
	}

	public void scoreTweenStep() {
		tweenTime += Time.fixedDeltaTime;

		// Once every step is done, the exact final score is shown and TotalsComplete runs after a
		// further 0.3 s.
		if (scorestep_index > 3) {
			currentScore = manager.levelInfo.current_score;
			if (tweenTime >= 0.3f) {
				TotalsComplete();
				scoreStepActive = false;
			}
			return;
		}

		// Interpolates within the current step from score_from toward score_to over
		// scorestep_time, using any time carried over from earlier steps.
		currentScore = Mathf.RoundToInt(TweenFunctions.linear(tweenTime, score_from[scorestep_index], score_to[scorestep_index]-score_from[scorestep_index], scorestep_time[scorestep_index]));

		// Leftover time carries into the next step instead of being dropped. Passing maxScoreStep
		// jumps to the done state 4; otherwise reaching step n lights gem n, so in the 250 example
		// gems 1 and 2 light as steps 0 and 1 finish.
		if (tweenTime >= scorestep_time [scorestep_index]) {
			tweenTime -= scorestep_time [scorestep_index];
			scorestep_index++;
			if (scorestep_index > maxScoreStep)
				scorestep_index = 4;

			if (scorestep_index <=3 ) {
				if (starCount < scorestep_index)
					addStar();
			}
		}
	}

	/// <summary>
	/// Lights the next gem with its particle burst and sound; with three gems already lit it
	/// changes nothing.
	/// </summary>
	void addStar() {
		if (starCount == 0) {
			gem_ps1.Play();
			DataHolder.getInstance().PlaySFXSound(6);
		}
		else if (starCount == 1) {
			gem_ps2.Play();
			DataHolder.getInstance().PlaySFXSound(6);
		}
		else if (starCount == 2) {
			gem_ps3.Play();
			DataHolder.getInstance().PlaySFXSound(6);
		}
		else
			return;
		setStars (starCount + 1);
	}
		
	/// <summary>
	/// Clears countTotals and announces a new highscore only when current_score is strictly above
	/// the stored highscore.
	/// </summary>
	void TotalsComplete() {
		countTotals = false;
		if (manager.levelInfo.current_score > manager.levelInfo.highscore) {
			updateHighScore();
		}
	}


	/// <summary>
	/// Bursts particles, turns the highscore lines red with new text, calls manager.shakeAll and
	/// plays a sound.
	/// </summary>
	void updateHighScore() {
		ps1.Play();
		HSLine1.color = Color.red;
		HSLine2.color = Color.red;

		HSLine1.text = "NEW HIGH";
		HSLine2.text = "SCORE";

		manager.shakeAll();

		DataHolder.getInstance().PlaySFXSound(7);

	}
}
