// Replacement for the API of the Clipper 6 polygon library that the game calls. It hands the work
// on to the NuGet package Clipper2 2.0.0 (namespace Clipper2Lib).
using System.Collections.Generic;
using C2 = Clipper2Lib;

namespace ClipperLib {

	public struct IntPoint {
		public int X;
		public int Y;

		public IntPoint(int X, int Y) {
			this.X = X;
			this.Y = Y;
		}
	}

	public class PolyNode {
		internal int Index;

		public List<IntPoint> Contour { get; } = new List<IntPoint>();
		public List<PolyNode> Childs { get; } = new List<PolyNode>();
		public PolyNode Parent { get; internal set; }
		public int ChildCount { get { return Childs.Count; } }

		// Read from the current Parent chain, as the game moves nodes: the root is a hole, its
		// children are outers, their children holes, and so on.
		public bool IsHole { get { return Parent == null || !Parent.IsHole; } }

		// Added by the game to its copy of the library, to move nodes between parents.
		public void AddExtChild(PolyNode child) {
			Childs.Add(child);
			child.Parent = this;
		}

		public void RemoveExtChild(PolyNode child) {
			Childs.Remove(child);
		}

		public void ClearChilds() {
			Childs.Clear();
		}
	}

	public class PolyTree : PolyNode {
		public void Clear() {
			Childs.Clear();
		}

		// Sets each node's Index to its position in its parent's Childs.
		public void Renumber() {
			Renumber(this);
		}

		private static void Renumber(PolyNode node) {
			for (int i = 0; i < node.Childs.Count; i++) {
				node.Childs[i].Index = i;
				Renumber(node.Childs[i]);
			}
		}
	}

	public class Clipper {
		// Clipper 6 option bits. Clipper2 has no strictly-simple switch.
		private const int ioReverseSolution = 1;
		private const int ioPreserveCollinear = 4;

		// Added paths stay in it across Execute calls until Clear.
		private C2.Clipper64 clipper = new C2.Clipper64();

		public Clipper(int initOptions) {
			clipper.ReverseSolution = (initOptions & ioReverseSolution) != 0;
			clipper.PreserveCollinear = (initOptions & ioPreserveCollinear) != 0;
		}

		public void Clear() {
			clipper.Clear();
		}

		// Only closed paths are used by the game; open ones are refused.
		public bool AddPath(List<IntPoint> path, PolyType polyType, bool closed) {
			if (!closed || path.Count < 3)
				return false;
			if (polyType == PolyType.ptSubject)
				clipper.AddSubject(ToPath64(path));
			else
				clipper.AddClip(ToPath64(path));
			return true;
		}

		public bool AddPaths(List<List<IntPoint>> paths, PolyType polyType, bool closed) {
			bool added = false;
			foreach (List<IntPoint> path in paths) {
				if (AddPath(path, polyType, closed))
					added = true;
			}
			return added;
		}

		// Clipper2 takes one fill rule per Execute, so the subject's is used. Its outer contours
		// come back counter-clockwise and its holes clockwise, as in Clipper 6.
		public bool Execute(ClipType clipType, List<List<IntPoint>> solution, PolyFillType subjFillType, PolyFillType clipFillType) {
			solution.Clear();
			C2.Paths64 result = new C2.Paths64();
			if (!clipper.Execute(ToClipType(clipType), ToFillRule(subjFillType), result))
				return false;
			foreach (C2.Path64 path in result)
				solution.Add(ToPath(path));
			return true;
		}

		public bool Execute(ClipType clipType, PolyTree polytree, PolyFillType subjFillType, PolyFillType clipFillType) {
			polytree.Clear();
			C2.PolyTree64 result = new C2.PolyTree64();
			if (!clipper.Execute(ToClipType(clipType), ToFillRule(subjFillType), result))
				return false;
			AddNodes(polytree, result);
			return true;
		}

		private static void AddNodes(PolyNode node, C2.PolyPath64 from) {
			for (int i = 0; i < from.Count; i++) {
				C2.PolyPath64 child = from[i];
				PolyNode newNode = new PolyNode();
				newNode.Contour.AddRange(ToPath(child.Polygon));
				newNode.Index = i;
				node.AddExtChild(newNode);
				AddNodes(newNode, child);
			}
		}

		private static C2.Path64 ToPath64(List<IntPoint> path) {
			C2.Path64 result = new C2.Path64(path.Count);
			foreach (IntPoint pt in path)
				result.Add(new C2.Point64(pt.X, pt.Y));
			return result;
		}

		private static List<IntPoint> ToPath(C2.Path64 path) {
			List<IntPoint> result = new List<IntPoint>(path.Count);
			foreach (C2.Point64 pt in path)
				result.Add(new IntPoint((int)pt.X, (int)pt.Y));
			return result;
		}

		private static C2.ClipType ToClipType(ClipType clipType) {
			switch (clipType) {
				case ClipType.ctIntersection: return C2.ClipType.Intersection;
				case ClipType.ctUnion: return C2.ClipType.Union;
				case ClipType.ctDifference: return C2.ClipType.Difference;
				default: return C2.ClipType.Xor;
			}
		}

		private static C2.FillRule ToFillRule(PolyFillType fillType) {
			switch (fillType) {
				case PolyFillType.pftEvenOdd: return C2.FillRule.EvenOdd;
				case PolyFillType.pftNonZero: return C2.FillRule.NonZero;
				case PolyFillType.pftPositive: return C2.FillRule.Positive;
				default: return C2.FillRule.Negative;
			}
		}
	}
}
