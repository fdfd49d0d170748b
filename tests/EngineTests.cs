using UnityEngine;
using Xunit;

// The engine stand-in as the game's scripts use it: Instantiate and references, turned colliders,
// PlayerPrefs kept in a file.
public class EngineTests : World
{
	[Fact]
	public void TheFieldRingGrownWithAddNextKeepsItsLinksAndColliders() {
		Start("Game", 1);
		PathOfNodes ring = GameObject.Find("FieldPath 0").GetComponent<PathOfNodes>();
		PathNode node = ring.begin;
		// Four steps along nextNode come back to begin, so the ring has exactly four nodes.
		for (int i = 0; i < 4; i++) {
			Assert.Same(node, node.nextNode.previousNode);
			Assert.NotSame(node.pathCollider, node.nextNode.pathCollider);
			Assert.Same(node, node.pathColliderTrigger.GetComponent<PathColliderDescriptor>().parent);
			Assert.Same(node.pathColliderTrigger, node.pathCollider.GetComponent<TwinRef>().twinCollider);
			Assert.Same(ring, node.path);
			node = node.nextNode;
		}
		Assert.Same(ring.begin, node);
	}

	[Fact]
	public void TheBorderIsFoundOnTurnedSegmentsAndCornersButNotInside() {
		Start("Game", 1);
		// Points on the right and left sides, the bottom-right corner and the top edge.
		foreach (Vector2 onBorder in new[] { new Vector2(7, 0), new Vector2(-7, 2), new Vector2(7, -4.5f), new Vector2(2, 3.5f) }) {
			Player.nearestTargetPosition = onBorder;
			Assert.True(Player.IsOnPath(), onBorder.ToString());
		}
		// Only 0.2 inside the right edge, so it is not on the border.
		Player.nearestTargetPosition = new Vector2(6.8f, 0);
		Assert.False(Player.IsOnPath());
	}

	[Fact]
	public void ProgressSurvivesARestartFromTheSameFile() {
		Start("Menu");
		Data.updateHighscore(1, 500);
		Data.updateWinLoss(1, 0);
		// save writes the prefs file; after Reset, Start clears the static DataHolder, so these
		// values can only come from that file.
		Data.save();
		Engine.Reset();
		Start("Menu");
		Assert.Equal(500, Data.getHighscore(1));
		Assert.Equal(1, Data.getTotalWins());
	}
}
