/*
 * Checks the progress kept by DataHolder on a first run and after clear, and checks
 * ClipperController's polygon clipping on axis-aligned rectangles: a difference that splits a
 * square, a union of touching pieces, and a hole nested under its outline in the result tree.
 */
using System.Collections.Generic;
using ClipperLib;
using Xunit;

public class ProgressTests : World
{
	[Fact]
	public void FirstRunOpensOnlyLevelZeroAndKeepsOnlyBetterResults() {
		// xUnit builds a new World for each test, so the prefs path is fresh and this start finds
		// no saved progress.
		Start("Menu");
		Assert.False(Data.getLock(0));
		Assert.True(Data.getLock(1));
		Assert.True(Data.playMusic && Data.playSFX);

		// Only a better value is kept: 300 then 200 leaves 300, and 2 stars then 1 leaves 2.
		Data.updateHighscore(2, 300);
		Data.updateHighscore(2, 200);
		Data.updateStars(2, 2);
		Data.updateStars(2, 1);
		Assert.Equal(300, Data.getHighscore(2));
		Assert.Equal(2, Data.getStars(2));

		// clear resets scores and stars to 0 and locks the opened level 3 again, but level 0 stays
		// open.
		Data.updateLock(3, false);
		Data.clear();
		Assert.Equal(0, Data.getHighscore(2));
		Assert.Equal(0, Data.getStars(2));
		Assert.True(Data.getLock(3));
		Assert.False(Data.getLock(0));
	}
}

public class ClipperTests
{
	/// <summary>
	/// Corners go (x1,y1), (x2,y1), (x2,y2), (x1,y2), one turn round the rectangle.
	/// </summary>
	static List<IntPoint> Rect(int x1, int y1, int x2, int y2) {
		return new List<IntPoint> { new IntPoint(x1, y1), new IntPoint(x2, y1), new IntPoint(x2, y2), new IntPoint(x1, y2) };
	}

	[Fact]
	public void DifferenceSplitsASquareInTwo() {
		ClipperController clipper = new ClipperController();
		clipper.AddPath(Rect(0, 0, 10000, 10000), PolyType.ptSubject);
		// The strip runs from y -1000 to 11000, past both edges, so it cuts right through and
		// leaves 0..4000 and 6000..10000, each a four-corner rectangle.
		clipper.AddPath(Rect(4000, -1000, 6000, 11000), PolyType.ptClip);
		Assert.True(clipper.execute(true));
		PolyTree result = clipper.getResult();
		Assert.Equal(2, result.ChildCount);
		Assert.All(result.Childs, piece => Assert.Equal(4, piece.Contour.Count));
	}

	[Fact]
	public void UnionJoinsTouchingRectangles() {
		ClipperController clipper = new ClipperController();
		clipper.AddPath(Rect(0, 0, 5000, 1000), PolyType.ptSubject);
		// Both share the edge at x 5000; the one expected contour has four corners, so the shared
		// edge's points are dropped.
		clipper.AddPath(Rect(5000, 0, 9000, 1000), PolyType.ptSubject);
		Assert.True(clipper.execute(false));
		Assert.Single(clipper.getResult().Childs);
		Assert.Equal(4, clipper.getResult().Childs[0].Contour.Count);
	}

	[Fact]
	public void AHoleComesBackAsAChildOfItsOutline() {
		ClipperController clipper = new ClipperController();
		clipper.AddPath(Rect(0, 0, 10000, 10000), PolyType.ptSubject);
		// The clip lies wholly inside, so the difference is an outline with a hole, and the hole
		// is nested as its child.
		clipper.AddPath(Rect(3000, 3000, 7000, 7000), PolyType.ptClip);
		clipper.execute(true);
		PolyNode outline = clipper.getResult().Childs[0];
		Assert.False(outline.IsHole);
		Assert.Single(outline.Childs);
		Assert.True(outline.Childs[0].IsHole);
	}
}
