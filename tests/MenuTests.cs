/*
 * Drives the Menu scene by tapping and swiping at object positions: the reset dialog and the
 * totals it clears, the music toggle kept across starts, the egg that unlocks every level after 50
 * taps, the one-step block swiper, the DATA and BG_Audio objects that persist across scenes, and
 * starting an open level. Several tests first write the World prefs file, one key per line with a
 * tab before semicolon-separated values, so the menu reads known progress.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests : World
{
	/// <summary>
	/// Same order as the expected arrays in the reset test.
	/// </summary>
	static readonly string[] totals = { "TotalScore", "TotalGems", "TotalGemsBronze", "TotalGemsSilver", "TotalGemsGolden", "TotalWins", "TotalLosses", "WinLossPercent" };

	// Presses and releases the pointer over the named object.
	static void Tap(string objectName) {
		Vector3 p = GameObject.Find(objectName).transform.position;
		Host.Tap(p.x, p.y);
	}

	static string[] Totals() { return Array.ConvertAll(totals, name => Get<TextMesh>(name).text); }

	[Fact]
	public void ResetClearsTheTotalsOnOKAndKeepsThemOnCancel() {
		// Scores 100 and 250 give 350; stars 3, 1 and 2 give 6 gems, with 3 levels at one or more,
		// 2 at two or more and 1 at three; 3 wins and 1 loss give 75 %. Locks open levels 0 and 1.
		File.WriteAllText(prefs, "highscores\t0;100;250\nstars\t0;3;1;2\nlocks\t0;0\ntotalWins\t3\ntotalLosses\t1\n");
		Start("Menu");
		// Formatted with the current culture so the decimal separator matches the menu text.
		string[] saved = { "350", "6", "3", "2", "1", "3", "1", 75f.ToString("0.0") + " %" };
		Assert.Equal(saved, Totals());

		Tap("ResetButton");
		// While the warning is up, the reset button is blocked and settings is locked.
		Host.Tick(60);
		Assert.True(Get<DropButtonController>("ResetButton").blocked && Get<SimpleTouchableButton>("SettingsButton").locked);
		Tap("Cancel");
		Host.Tick(30);
		Assert.Null(GameObject.Find("Warning"));
		Assert.Equal(saved, Totals());
		Assert.False(Data.getLock(1));

		Tap("ResetButton");
		Host.Tick(60);
		// OK zeroes every total, shows "-" for the percentage with no games played, and locks
		// level 1 again.
		Tap("OK");
		Host.Tick(30);
		Assert.Null(GameObject.Find("Warning"));
		Assert.False(Get<DropButtonController>("ResetButton").blocked || Get<SimpleTouchableButton>("SettingsButton").locked);
		Assert.Equal(new[] { "0", "0", "0", "0", "0", "0", "0", "-" }, Totals());
		Assert.True(Data.getLock(1));
	}

	[Fact]
	public void TheMusicToggleIsKeptForTheNextStart() {
		Start("Menu");
		Tap("SettingsButton");
		Host.Tick(20);
		Tap("MusicToggle");
		Assert.False(Data.playMusic);
		// Turning music off stops the source at once, and it must log no engine errors.
		Assert.False(Data.audioPlayer.musicSource.isPlaying);
		Assert.Empty(Engine.errors);

		// Nothing is saved between the starts, so the toggle itself is expected to store the
		// setting.
		Start("Menu");
		Assert.False(Data.playMusic);
		Assert.False(Data.audioPlayer.musicSource.isPlaying);
		Assert.True(Get<OnOffButtonController>("MusicToggle").Off.activeSelf);
		Tap("SettingsButton");
		Host.Tick(20);
		Tap("MusicToggle");
		Assert.True(Data.playMusic && Data.audioPlayer.musicSource.isPlaying);
	}

	[Fact]
	public void FiftyTapsOnTheEggUnlockEveryLevel() {
		Start("Menu");
		// 49 taps change nothing; the 50th opens every level from 0 to maxLevelNumber.
		for (int i = 0; i < 49; i++)
			Tap("Egg");
		Assert.True(Data.getLock(1));
		Tap("Egg");
		for (int level = 0; level <= Data.maxLevelNumber; level++)
			Assert.False(Data.getLock(level));
	}

	[Fact]
	public void ASwipeMovesOneBlockAndNeverPastTheLast() {
		// Starting on block 2, one swipe reaches block 3, and a second swipe must leave it there.
		File.WriteAllText(prefs, "currentBlock\t2\n");
		Start("Menu");
		BlockSwiper swiper = Get<BlockSwiper>("BlockSwiper");
		// step is the spacing between neighbouring blocks, used to place the CurrentBlock marker.
		float first = GameObject.Find("Block0").transform.position.x, step = GameObject.Find("Block1").transform.position.x - first;
		Assert.Equal(2, swiper.currentBlock);
		for (int swipe = 0; swipe < 2; swipe++) {
			Host.Swipe(3, 2, -3, 2);
			Host.Tick(25);
			Assert.Equal(3, swiper.currentBlock);
			Assert.Equal(-54, swiper.blocks.transform.position.x, 0.01);
			Assert.Equal(first + 3 * step, GameObject.Find("CurrentBlock").transform.position.x, 0.01);
		}
	}

	[Fact]
	public void AVisitToTheGameAndBackKeepsOneDataAndOneMusicPlayer() {
		Start("Menu");
		// The same two objects, and no copies, must be in the scene after the round trip.
		GameObject[] kept = { GameObject.Find("DATA"), GameObject.Find("BG_Audio") };
		Tap("Play");
		Host.Tick(5);
		Assert.Equal("Game", Application.loadedLevelName);
		Host.Key(KeyCode.Escape);
		Host.Tick(50);
		Tap("Menu");
		Host.Tick(5);
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.Equal(kept, Engine.SceneObjects().FindAll(go => go.name == "DATA" || go.name == "BG_Audio"));
		Assert.True(Data.audioPlayer.musicSource.isPlaying);
	}

	[Fact]
	public void AnOpenLevelStartsFromItsBlockButNotAtTheEndOfASwipe() {
		// Levels 0 to 2 are open, level 3 is locked, and the swiper starts on block 1.
		File.WriteAllText(prefs, "highscores\t0\nstars\t0\nlocks\t0;0;0;1\ntotalWins\t0\ntotalLosses\t0\ncurrentBlock\t1\n");
		Start("Menu");
		// The row follows the finger, so this swipe back to the first block ends over the open level 2.
		Host.Swipe(-8, -3.3f, 0, -3.3f);
		// The swipe ends with level 2 at x 0, but the menu stays open.
		Assert.Equal(0, Named("Level 2").transform.position.x, 0.01);
		Host.Tick(30);
		Host.Swipe(3, 2, -3, 2);
		Host.Tick(30);
		// A locked level does not start; its Lock child stays shown.
		Tap("Level 3");
		Host.Tick(2);
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.True(Named("Level 3").transform.FindChild("Lock").gameObject.activeSelf);

		for (int i = 0; i < 50; i++)
			Tap("Egg");
		// Unlocked by the egg, level 3 loads paused behind its start screen.
		Tap("Level 3");
		Host.Tick(2);
		Assert.Equal("Game", Application.loadedLevelName);
		Assert.Equal(3, Manager.levelInfo.number);
		Assert.Equal(MessageBoardController.BoardType.StartScreen, Manager.messageBoard.type);
		Assert.Equal(ObjectsManager.State.Paused, Manager.state);
	}
}
