/*
 * Enumerations for polygon clipping and offsetting: the boolean clip operation, fill rules,
 * subject or clip role, join and end styles, and internal edge side and direction.
 */
namespace ClipperLib
{
	public enum ClipType
	{
		ctIntersection,
		ctUnion,
		ctDifference,
		ctXor
	}

	internal enum Direction
	{
		dRightToLeft,
		dLeftToRight
	}

	internal enum EdgeSide
	{
		esLeft,
		esRight
	}

	public enum EndType
	{
		etClosedPolygon,
		etClosedLine,
		etOpenButt,
		etOpenSquare,
		etOpenRound
	}

	public enum EndType_
	{
		etClosed,
		etButt,
		etSquare,
		etRound
	}

	public enum JoinType
	{
		jtSquare,
		jtRound,
		jtMiter
	}

	public enum PolyFillType
	{
		pftEvenOdd,
		pftNonZero,
		pftPositive,
		pftNegative
	}

	public enum PolyType
	{
		ptSubject,
		ptClip
	}
}
