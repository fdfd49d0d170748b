/*
 * Drives whole play flows through the host's taps, swipes and keys: which commands the tutorial
 * accepts, the Next and Replay buttons on the Win, Game Over and Pause boards, and when an
 * interstitial is shown around a scene load. Win fakes a finished cut, Press taps a button's
 * position, and Reported collects the engine's messages so their order can be checked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class FlowTests : World
{
	static MessageBoardController Board { get { return Manager.messageBoard; } }

	// The board of that type has come down and stands at the origin.
	static bool BoardUp(MessageBoardController.BoardType type) {
		// The y test is exact, so it holds only once the board has finished sliding down.
		return Board.gameObject.activeSelf && Board.type == type && Board.transform.position.y == 0;
	}

	// Fills the level's share, as a cut would, and waits for the Win board.
	static void Win() {
		// A percentage equal to reachPercent is expected to count as a win.
		Manager.levelInfo.current_percentage = Manager.levelInfo.reachPercent;
		Manager.checkWin();
		Assert.True(TickUntil(() => BoardUp(MessageBoardController.BoardType.Win), 600));
	}

	static void Press(SmallButtonController button) {
		Vector3 p = button.transform.position;
		Host.Tap(p.x, p.y);
		// Two frames give the button time to act before the caller checks.
		Host.Tick(2);
	}

	// Runs the action and returns what the engine reported meanwhile.
	static List<string> Reported(Action action) {
		Action<string> old = Engine.report;
		List<string> lines = new List<string>();
		Engine.report = lines.Add;
		try {
			action();
		} finally {
			Engine.report = old;
		}
		return lines;
	}

	[Fact]
	public void TutorialDropsCommandsItsPieceDoesNotAllowAndMovesOnAtTheTeachingBonus() {
		Start("Game", 0, true);
		Host.Tick(10);
		// A swipe to the right is not allowed at this step and is dropped, so x stays 0.
		Host.Swipe(2, 0, 3, 0);
		Host.Tick(20);
		Assert.Equal(0f, Player.transform.position.x);

		// The leftward swipe is accepted; the prompt then changes, and lives stand at 6 by that
		// point.
		Host.Swipe(2, 0, -1, 0);
		Assert.True(TickUntil(() => Get<TextMesh>("Line1").text == "SWIPE TO GO RIGHT", 300));
		Assert.Equal(6, Player.lives);

		Host.Swipe(0, 2, 0, -1);
		Host.Tick(10);
		// This swipe is expected to leave the player on the top border, y 3.5, and after it a
		// rightward swipe is accepted.
		Assert.Equal(3.5f, Player.transform.position.y);
		float x = Player.transform.position.x;
		Host.Swipe(-1, 0, 2, 0);
		Host.Tick(20);
		Assert.True(Player.transform.position.x > x);
	}

	[Fact]
	public void NextFromAWonLevelFiveShowsTheInterstitialBeforeTheNextLevel() {
		Start("Game", 5);
		Win();
		List<string> lines = Reported(() => Press(Board.nextBtn));

		// The interstitial must be shown before the next scene loads, not after it.
		int shown = lines.IndexOf("[ad] interstitial shown");
		Assert.True(shown >= 0);
		Assert.True(lines.IndexOf("scene Game loaded") > shown);
		Assert.Equal(6, Manager.levelInfo.number);
		// The next level opens paused behind its start screen.
		Assert.True(TickUntil(() => BoardUp(MessageBoardController.BoardType.StartScreen), 100));
		Assert.Equal(ObjectsManager.State.Paused, Manager.state);
	}

	[Fact]
	public void RestartFromGameOverReloadsTheSameLevelWithItsInterstitial() {
		Start("Game", 5);
		ObjectsManager before = Manager;
		InterstitialController ad = before.interstitial;
		// With one life left, losing it ends the game.
		Player.lives = 1;
		Player.decreaseLives(1);
		Assert.True(TickUntil(() => BoardUp(MessageBoardController.BoardType.GameOver), 100));

		List<string> lines = Reported(() => Press(Board.replayBtn));
		Assert.Contains("scene Game loaded", lines);
		// The replay loads no new interstitial, and the new manager keeps the old one.
		Assert.DoesNotContain("[ad] interstitial loaded", lines);
		Assert.NotSame(before, Manager);
		Assert.Equal(5, Manager.levelInfo.number);
		Assert.Equal(ObjectsManager.State.Playing, Manager.state);
		Assert.Equal(5, Player.lives);
		Assert.Same(ad, Manager.interstitial);
	}

	[Fact]
	public void NextLoadsTheLevelWithoutAnAdWhenRestartsLeftItNone() {
		Start("Game", 5);
		Win();
		Press(Board.replayBtn);
		Host.Key(KeyCode.Escape);
		Assert.True(TickUntil(() => BoardUp(MessageBoardController.BoardType.Pause), 100));
		Press(Board.replayBtn);
		Win();
		Press(Board.nextBtn);
		// After the two replays and this Next, the manager has no interstitial, so the following
		// Next loads level 7 with no ad.
		Assert.Null(Manager.interstitial);
		Assert.True(TickUntil(() => BoardUp(MessageBoardController.BoardType.StartScreen), 100));
		Press(Board.resumeBtn);
		Win();

		List<string> lines = Reported(() => Press(Board.nextBtn));
		Assert.DoesNotContain("[ad] interstitial shown", lines);
		Assert.Contains("scene Game loaded", lines);
		Assert.Equal(7, Manager.levelInfo.number);
	}
}
