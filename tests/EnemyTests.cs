using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class EnemyTests : World
{
	// Border pieces, their triggers and filled areas: what the player has claimed.
	const int Claimed = 1 << 12 | 1 << 13 | 1 << 16;

	static bool Hits(float x, float y, int layers) {
		return Physics2D.OverlapPointNonAlloc(new Vector2(x, y), new Collider2D[1], layers) > 0;
	}

	static void CutDownTheMiddle() {
		Host.Key(KeyCode.DownArrow);
		Assert.True(TickUntil(() => Manager.levelInfo.current_percentage > 0, 500));
	}

	static bool Shown(string popup) {
		Transform popups = GameObject.Find("Popups").transform;
		for (int i = 0; i < popups.childCount; i++) {
			if (popups.GetChild(i).gameObject.activeSelf && popups.GetChild(i).GetComponent<TextMesh>().text == popup)
				return true;
		}
		return false;
	}

	[Fact]
	public void ABomberLandingOnACutBorderCutsItsSquareOutOfTheClaimedArea() {
		Start("Game", 4);
		CutDownTheMiddle();
		float filled = Manager.filledSquare, percentage = Manager.levelInfo.current_percentage;
		Assert.True(Hits(0, -4, 1 << 12) && Hits(-0.1f, -4, 1 << 16));

		// From the right onto the cut line (x 0) beside the player at (0, -4.5): it lands at
		// (0.2, -4.2), so its square spans x -0.3..0.7, y -4.7..-3.7, its inner one 0.1 less.
		GameObject bomber = GameObject.Find("Enemy 0");
		bomber.transform.position = new Vector3(0.6f, -4.2f, -0.1f);
		bomber.rigidbody2D.velocity = new Vector2(-1, 0);
		Assert.True(TickUntil(() => Manager.filledSquare < filled, 50));

		// The inner square's share of the line and of the filled half, 0.25 x 0.65, is gone.
		Assert.Equal(filled - 0.1625f, Manager.filledSquare, 2);
		Assert.True(Manager.levelInfo.current_percentage < percentage);
		Assert.Equal(4, Player.lives);
		Assert.NotNull(GameObject.Find("Explosion 0"));
		Assert.False(Hits(0, -4, Claimed) || Hits(-0.1f, -4, Claimed));
		// New strips close the square where claimed area lies (left, top), not on the free side.
		Assert.True(Hits(-0.25f, -4, 1 << 12) && Hits(-0.25f, -4, 1 << 13));
		Assert.True(Hits(-0.1f, -3.75f, 1 << 12));
		Assert.False(Hits(0.65f, -4, Claimed));
		Assert.True(Hits(0, -3.5f, 1 << 12) && Hits(-0.35f, -4, 1 << 16));
		Assert.True(TickUntil(() => GameObject.Find("Explosion 0") == null, 25));
	}

	[Fact]
	public void AnAcidPoolEnclosedByACutIsKilledForItsPoints() {
		Start("Game", 6);
		GameObject bubble = GameObject.Find("Bubbles").transform.GetChild(0).gameObject;
		Assert.True(TickUntil(() => bubble.activeSelf, 100));
		Assert.Equal(new Vector3(-3, -2.5f, 0), bubble.transform.position);
		Assert.True(TickUntil(() => !bubble.activeSelf, 60));

		GameObject acid = GameObject.Find("AcidBody 0");
		CutDownTheMiddle();
		Assert.False(acid.activeSelf);
		Assert.Null(GameObject.Find("AcidPath 0"));
		Assert.Equal(Mathf.RoundToInt(Manager.levelInfo.current_percentage * 10) + 5, Manager.levelInfo.current_score);
		Assert.True(Shown("+5"));
	}

	[Fact]
	public void EachBonusGivesItsEffectAndTheTimedOnesWearOff() {
		Start("Game", 5);
		Rigidbody2D ball = GameObject.Find("Enemy 0").rigidbody2D;
		float ballSpeed = ball.velocity.magnitude;
		BonusController.BonusType[] types = { BonusController.BonusType.PlusLife, BonusController.BonusType.PlusTime, BonusController.BonusType.Speed, BonusController.BonusType.EnemySlow };
		List<GameObject> bonuses = new List<GameObject>();
		foreach (BonusController.BonusType type in types)
			bonuses.Add(Manager.PlaceBonus(new Vector2(-1.5f * bonuses.Count - 1, -4.5f), type).gameObject);
		int free = Manager.bonusPool.avaialble;

		Host.Key(KeyCode.LeftArrow);
		Assert.True(TickUntil(() => !bonuses[0].activeSelf, 60));
		Assert.Equal(6, Player.lives);
		Assert.True(Shown("+|"));
		int clock = Seconds(Manager.timer.getThisTimeStr());
		Assert.True(TickUntil(() => !bonuses[1].activeSelf, 80));
		// 1.5 s later the clock stands 15 s higher.
		Assert.InRange(Seconds(Manager.timer.getThisTimeStr()) - clock, 13, 14);
		Assert.True(TickUntil(() => !bonuses[2].activeSelf, 80));
		Assert.Equal(2, Player.pathSpeed);
		Assert.True(TickUntil(() => !bonuses[3].activeSelf, 40));
		Assert.Equal(0.4f * ballSpeed, ball.velocity.magnitude, 3);
		Assert.True(Shown("+slow"));
		Assert.Equal(free + 4, Manager.bonusPool.avaialble);

		// Speed for 8 s from its pick-up, the enemies' slowness for 9 s from its own.
		Assert.True(TickUntil(() => Player.pathSpeed == 1, 8 * 50));
		Assert.Equal(0.4f * ballSpeed, ball.velocity.magnitude, 3);
		Assert.True(TickUntil(() => ball.velocity.magnitude > 0.5f * ballSpeed, 2 * 50));
		Assert.Equal(ballSpeed, ball.velocity.magnitude, 3);
	}

	static int Seconds(string clock) {
		return int.Parse(clock.Substring(0, 2)) * 60 + int.Parse(clock.Substring(3));
	}

	[Fact]
	public void ASnakesPartsFollowItsHeadAndStopWithIt() {
		Start("Game", 2);
		// Length 6: the head and five parts, each behind the one ahead.
		List<Transform> snake = new List<Transform> { GameObject.Find("Enemy 0").transform };
		List<List<Vector3>> trails = new List<List<Vector3>> { new List<Vector3>() };
		for (int rest = 5; rest > 0; rest--) {
			SnakePartController part = Get<SnakePartController>("Enemy 0 " + rest);
			Assert.Same(snake[snake.Count - 1], part.prevPart);
			Assert.Equal(rest == 1, part.nextPart == null);
			snake.Add(part.transform);
			trails.Add(new List<Vector3>());
		}

		// By frame 400 the head has bounced off the bottom: the chain bends round the bounce.
		for (int frame = 0; frame < 400; frame++) {
			Host.Tick(1);
			for (int i = 0; i < snake.Count; i++)
				trails[i].Add(snake[i].position);
		}
		Assert.True(snake[0].rigidbody2D.velocity.y > 0);
		for (int i = 1; i < snake.Count; i++) {
			int delay = snake[i].GetComponent<SnakePartController>().frameDelta;
			Assert.Equal(i == 1 ? 26 : 16, delay);
			Assert.True((trails[i - 1][399 - delay] - trails[i][399]).magnitude < 1e-4f);
			Assert.True(Vector3.Dot((trails[i][399] - trails[i][398]).normalized, snake[i].up) > 0.999f);
		}

		Host.Key(KeyCode.Escape);
		Vector3 tail = snake[5].position;
		Host.Tick(50);
		Assert.Equal(tail, snake[5].position);
		Host.Key(KeyCode.Escape);
		Host.Tick(5);
		Assert.NotEqual(tail, snake[5].position);
	}

	[Fact]
	public void WinningBlowsUpEveryEnemyWithinASecond() {
		Start("Game", 12);
		// The cut leaves the snake on one side and the square on the other: 0.7 % is a win here.
		Manager.levelInfo.reachPercent = 0.5f;
		CutDownTheMiddle();
		Assert.Equal(ObjectsManager.State.Won, Manager.state);
		Assert.True(TickUntil(() => GameObject.Find("Enemy 0") == null && GameObject.Find("Enemy 1") == null, 51));
		Assert.Null(GameObject.Find("Enemy 0 1"));
	}
}
