/*
 * Each test starts a scene through World and checks results on screen and in saved data, mostly on
 * level 1, where the player starts at (0, -4.5) on the bottom border and the one enemy is near (3,
 * 0). Input comes through Host keys, swipes and taps, time passes in fixed ticks, and checks read
 * TextMesh texts, positions, velocities and DataHolder's values.
 */
using UnityEngine;
using Xunit;

// Starting the scenes, and playing a level: moving, cutting and filling, winning, losing lives,
// pausing, the HUD.
public class PlayTests : World
{
	/// <summary>
	/// Looked up by name on each use, so it follows the current scene.
	/// </summary>
	static GameObject Enemy { get { return GameObject.Find("Enemy 0"); } }

	[Fact]
	public void TheGameSceneStartsWithTheLevelFromItsFile() {
		Start("Game", 1);
		// Five lives and 0 % filled on the HUD; the clock starts at 01:59.
		Assert.Equal("| 5   % 00.0", Get<TextMesh>("HUD").text);
		Assert.Equal("_ 01:59", Get<TextMesh>("Clock").text);
		Assert.Equal(new Vector3(0, -4.5f, -0.1f), Player.transform.position);
		Assert.True((Enemy.transform.position - new Vector3(3, 0, -0.1f)).magnitude < 0.1f);
		Assert.Equal(109.81f, Manager.fullSquare, 2);
	}

	[Fact]
	public void TheMenuSceneShowsTheTotals() {
		Start("Menu");
		Data.updateWinLoss(2, 1);
		Data.updateHighscore(4, 120);
		Data.updateStars(4, 2);
		Data.save();
		Start("Menu");
		Assert.Equal("120", Get<TextMesh>("TotalScore").text);
		Assert.Equal("2", Get<TextMesh>("TotalGems").text);
		Assert.Equal("66.7 %", Get<TextMesh>("WinLossPercent").text);
	}

	[Fact]
	public void ACutFillsTheSideWithoutTheEnemy() {
		Start("Game", 1);
		// The cut runs up x 0 from the bottom border to the top, splitting the field in two.
		Host.Key(KeyCode.UpArrow);
		Assert.True(TickUntil(() => Manager.filledSquare > 0, 500));
		PolygonCollider2D filled = GameObject.Find("FilledAreas").GetComponentInChildren<PolygonCollider2D>();
		// The enemy is at positive x, so the filled half is the left one; its mirror point across
		// x 0 must be inside.
		Assert.False(filled.OverlapPoint(Enemy.transform.position));
		Assert.True(filled.OverlapPoint(new Vector2(-Enemy.transform.position.x, Enemy.transform.position.y)));
		Assert.Equal(50.4f, Manager.levelInfo.current_percentage, 1);
		// The score is the percentage times 10: 50.4 % gives 504.
		Assert.Equal(504, Manager.levelInfo.current_score);
		Assert.Equal(new Vector3(0, 3.5f, -0.1f), Player.transform.position);
	}

	[Fact]
	public void AWinSavesHighscoreGemsAndTheNextLevel() {
		Start("Game", 0);
		Host.Key(KeyCode.DownArrow);
		Assert.True(TickUntil(() => Manager.state == ObjectsManager.State.Won, 500));
		// 504 for 50.4 % filled, and 50 for each of the 5 lives left.
		Assert.Equal(754, Data.getHighscore(0));
		// Two gems, which opens level 1 and counts one win.
		Assert.Equal(2, Data.getStars(0));
		Assert.False(Data.getLock(1));
		Assert.Equal(1, Data.getTotalWins());
		Assert.True(TickUntil(() => Get<TextMesh>("ScoreValue").text == "754", 500));
		Assert.Equal("COMPLETE", Get<TextMesh>("Line 2").text);
		// Exactly two gem borders are shown, matching the two stars.
		Assert.True(Named("Gem2brd").activeSelf && !Named("Gem3brd").activeSelf);
	}

	// An enemy running into the cut line takes a life and the cut; with the last life the game is over.
	[Fact]
	public void AnEnemyOnTheCutLineTakesALifeAndTheLastEndsTheGame() {
		Start("Game", 1);
		// First with 5 lives, then with 1: each time the enemy is put just left of the cut line at
		// x 0 and sent right across it.
		foreach (int lives in new[] { 5, 1 }) {
			Player.lives = lives;
			Host.Key(KeyCode.UpArrow);
			Host.Tick(60);
			Enemy.transform.position = new Vector3(-0.5f, -4, -0.1f);
			Enemy.rigidbody2D.velocity = new Vector2(3, 0);
			Host.Tick(20);
			Assert.Equal(lives - 1, Player.lives);
			// Losing a life also ends the cut in progress.
			Assert.False(Player.GetComponent<CutController>().Cutting);
			Host.Tick(100);
		}
		// The last life lost ends the game and records one loss.
		Assert.Equal(ObjectsManager.State.Lost, Manager.state);
		Assert.Equal("OVER", Get<TextMesh>("Line 2").text);
		Assert.Equal(1, Data.getTotalLosses());
	}

	[Fact]
	public void TheBackKeyPausesAndResumes() {
		Start("Game", 1);
		Host.Key(KeyCode.LeftArrow);
		Host.Key(KeyCode.Escape);
		// Taken just after pausing; nothing may move for the next 100 ticks.
		Vector3 player = Player.transform.position, enemy = Enemy.transform.position;
		string clock = Get<TextMesh>("Clock").text;
		Host.Tick(100);
		Assert.Equal(ObjectsManager.State.Paused, Manager.state);
		Assert.Equal("PAUSED", Get<TextMesh>("Line 2").text);
		Assert.Equal(player, Player.transform.position);
		Assert.Equal(enemy, Enemy.transform.position);
		Assert.Equal(clock, Get<TextMesh>("Clock").text);
		Host.Key(KeyCode.Escape);
		Host.Tick(10);
		Assert.Equal(ObjectsManager.State.Playing, Manager.state);
		// After resuming, the player carries on to the left.
		Assert.True(Player.transform.position.x < player.x);
		Assert.NotEqual(enemy, Enemy.transform.position);
	}

	[Fact]
	public void StoppingOrTurningBackIsRefusedWhileCutting() {
		Start("Game", 1);
		Host.Key(KeyCode.UpArrow);
		Host.Tick(30);
		// Mid-cut, reversing and stopping are ignored, so the player keeps moving up.
		Host.Key(KeyCode.DownArrow);
		Host.Key(KeyCode.Space);
		Host.Tick(2);
		Assert.Equal(new Vector2(0, 1), Player.rigidbody2D.velocity);
		// A sideways turn is still accepted.
		Host.Key(KeyCode.RightArrow);
		Host.Tick(2);
		Assert.Equal(new Vector2(1, 0), Player.rigidbody2D.velocity);
	}

	[Fact]
	public void SwipesTurnAndATapStops() {
		Start("Game", 1, true);
		Host.Swipe(0, 0, 2, 0);
		Host.Tick(20);
		Assert.Equal(new Vector2(1, 0), Player.rigidbody2D.velocity);
		Host.Tap(0, 0);
		Host.Tick(2);
		Assert.Equal(Vector2.zero, Player.rigidbody2D.velocity);
		// The player stops on a multiple of 0.1 along x.
		Assert.Equal(0, Mathf.Round(Player.transform.position.x * 10) - Player.transform.position.x * 10, 3);
	}

	[Fact]
	public void TheTimerRunningOutTakesALifeAndTheClockAlertsBefore() {
		Start("Game", 1);
		// Starting the timer at 9.5 s puts it in its alert range: lightning shows and the clock's
		// green channel drops.
		Manager.timer.startTimer(9.5f);
		Host.Tick(2);
		Assert.True(Player.lightningController.gameObject.activeSelf);
		Assert.True(Get<TextMesh>("Clock").color.g < 0.8f);
		// The last alert's lightning turns 0, 180, then 270 degrees, whatever the earlier ones left.
		GameObject lightning = Player.lightningController.gameObject;
		Assert.True(TickUntil(() => lightning.activeSelf && Manager.timer.getAlertLevel() == 9, 450));
		Host.Tick(16);
		Assert.Equal(180, lightning.transform.rotation.eulerAngles.z, 1);
		Host.Tick(15);
		Assert.Equal(270, lightning.transform.rotation.eulerAngles.z, 1);
		// When time runs out, one life is lost and the clock goes back to 01:59.
		Assert.True(TickUntil(() => Player.lives == 4, 100));
		Assert.Equal("_ 01:59", Get<TextMesh>("Clock").text);
	}
}
