// Stand-in for the Unity engine's 2D physics: bodies moved by velocity, box and polygon colliders,
// trigger and collision messages, bounces off solid colliders, and the point, line, ray and area
// queries the game's scripts make (no gravity, no rotation by physics).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		[NonSerialized] internal bool moving;
		[NonSerialized] internal Vector2 moveTarget;

		/// <summary>
		/// Moves the body to the position in the next physics step.
		/// </summary>
		public void MovePosition(Vector2 position) {
			moving = true;
			moveTarget = position;
		}
	}

	public class Collider2D : Component
	{
		public bool isTrigger;

		public bool OverlapPoint(Vector2 point) { return Physics2D.Inside(WorldPoints(), point); }

		internal virtual Vector2[] WorldPoints() { return new Vector2[0]; }

		internal Rigidbody2D attachedRigidbody {
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					Rigidbody2D body = t.gameObject.rigidbody2D;
					if (body != null)
						return body;
				}
				return null;
			}
		}
	}

	/// <summary>
	/// A box of size around center, in the object's space: turned and scaled with its transform.
	/// </summary>
	public class BoxCollider2D : Collider2D
	{
		public Vector2 center;
		public Vector2 size = Vector2.one;

		internal override Vector2[] WorldPoints() {
			Vector2 h = size * 0.5f;
			return new Vector2[] {
				transform.TransformPoint(center + new Vector2(-h.x, -h.y)),
				transform.TransformPoint(center + new Vector2(h.x, -h.y)),
				transform.TransformPoint(center + new Vector2(h.x, h.y)),
				transform.TransformPoint(center + new Vector2(-h.x, h.y))
			};
		}
	}

	/// <summary>
	/// A polygon, which may be concave, in the object's space.
	/// </summary>
	public class PolygonCollider2D : Collider2D
	{
		public Vector2[] points = new Vector2[0];

		internal override Vector2[] WorldPoints() {
			Vector2[] world = new Vector2[points.Length];
			for (int i = 0; i < points.Length; i++)
				world[i] = transform.TransformPoint(points[i]);
			return world;
		}
	}

	/// <summary>
	/// The 3D collider of a primitive; takes no part in 2D physics.
	/// </summary>
	public class MeshCollider : Component { }

	public class Collision2D
	{
		public GameObject gameObject;
	}

	public struct RaycastHit2D
	{
		public Vector2 point;
	}

	public static class Physics2D
	{
		static readonly bool[,] ignored = new bool[32, 32];
		internal static readonly Dictionary<KeyValuePair<Collider2D, Collider2D>, bool> contacts = new Dictionary<KeyValuePair<Collider2D, Collider2D>, bool>();
		const float Epsilon = 1e-5f;

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore) {
			ignored[layer1, layer2] = ignore;
			ignored[layer2, layer1] = ignore;
		}

		public static int OverlapPointNonAlloc(Vector2 point, Collider2D[] results, int layerMask) {
			int count = 0;
			foreach (Collider2D c in Usable(layerMask)) {
				if (count < results.Length && Inside(c.WorldPoints(), point))
					results[count++] = c;
			}
			return count;
		}

		public static int OverlapAreaNonAlloc(Vector2 pointA, Vector2 pointB, Collider2D[] results, int layerMask) {
			Vector2[] area = {
				new Vector2(Math.Min(pointA.x, pointB.x), Math.Min(pointA.y, pointB.y)),
				new Vector2(Math.Max(pointA.x, pointB.x), Math.Min(pointA.y, pointB.y)),
				new Vector2(Math.Max(pointA.x, pointB.x), Math.Max(pointA.y, pointB.y)),
				new Vector2(Math.Min(pointA.x, pointB.x), Math.Max(pointA.y, pointB.y))
			};
			int count = 0;
			foreach (Collider2D c in Usable(layerMask)) {
				Vector2 normal;
				float depth;
				if (count < results.Length && Overlap(area, c.WorldPoints(), out normal, out depth))
					results[count++] = c;
			}
			return count;
		}

		public static int LinecastNonAlloc(Vector2 start, Vector2 end, RaycastHit2D[] results, int layerMask) {
			List<float> hits = new List<float>();
			foreach (Collider2D c in Usable(layerMask)) {
				float t;
				if (Cast(c.WorldPoints(), start, end, out t))
					hits.Add(t);
			}
			// Nearest hit first.
			hits.Sort();
			int count = Math.Min(hits.Count, results.Length);
			for (int i = 0; i < count; i++)
				results[i].point = start + (end - start) * hits[i];
			return count;
		}

		public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask) {
			return LinecastNonAlloc(origin, origin + direction.normalized * Math.Min(distance, 1e4f), results, layerMask);
		}

		static IEnumerable<Collider2D> Usable(int layerMask) {
			foreach (Collider2D c in Engine.colliders.ToArray()) {
				if (!c.destroyed && c.gameObject.live && (layerMask & (1 << c.gameObject.layer)) != 0)
					yield return c;
			}
		}

		/// <summary>
		/// One physics step: bodies move, then every body's colliders are tested against the other
		/// colliders; new overlaps send Enter messages (trigger, or collision with a bounce when both
		/// are solid) and ended ones Exit messages, to the scripts of both objects.
		/// </summary>
		internal static void Step(float dt) {
			List<Rigidbody2D> bodies = Engine.bodies.FindAll(b => !b.destroyed && b.gameObject.live);
			foreach (Rigidbody2D body in bodies) {
				Vector3 p = body.transform.position;
				if (body.moving) {
					p.x = body.moveTarget.x;
					p.y = body.moveTarget.y;
					body.moving = false;
				} else {
					p.x += body.velocity.x * dt;
					p.y += body.velocity.y * dt;
				}
				body.transform.position = p;
			}
			List<Collider2D> all = Engine.colliders.FindAll(c => !c.destroyed && c.gameObject.live);
			Dictionary<Collider2D, Rigidbody2D> owners = new Dictionary<Collider2D, Rigidbody2D>();
			foreach (Collider2D c in all)
				owners[c] = c.attachedRigidbody;
			Dictionary<KeyValuePair<Collider2D, Collider2D>, bool> now = new Dictionary<KeyValuePair<Collider2D, Collider2D>, bool>();
			List<KeyValuePair<Collider2D, Collider2D>> entered = new List<KeyValuePair<Collider2D, Collider2D>>();
			for (int i = 0; i < bodies.Count; i++) {
				Rigidbody2D body = bodies[i];
				foreach (Collider2D a in all) {
					if (owners[a] != body)
						continue;
					foreach (Collider2D b in all) {
						Rigidbody2D other = owners[b];
						if (other == body || (other != null && bodies.IndexOf(other) < i) || ignored[a.gameObject.layer, b.gameObject.layer])
							continue;
						Vector2 normal;
						float depth;
						if (!Overlap(a.WorldPoints(), b.WorldPoints(), out normal, out depth))
							continue;
						KeyValuePair<Collider2D, Collider2D> key = new KeyValuePair<Collider2D, Collider2D>(a, b);
						bool trigger = a.isTrigger || b.isTrigger;
						if (!trigger)
							Bounce(body, other, normal, depth);
						now[key] = trigger;
						if (!contacts.ContainsKey(key))
							entered.Add(key);
					}
				}
			}
			List<KeyValuePair<Collider2D, Collider2D>> exited = new List<KeyValuePair<Collider2D, Collider2D>>();
			foreach (KeyValuePair<Collider2D, Collider2D> key in contacts.Keys) {
				if (!now.ContainsKey(key) && !key.Key.destroyed && !key.Value.destroyed && key.Key.gameObject.live && key.Value.gameObject.live)
					exited.Add(key);
			}
			Dictionary<KeyValuePair<Collider2D, Collider2D>, bool> before = new Dictionary<KeyValuePair<Collider2D, Collider2D>, bool>(contacts);
			contacts.Clear();
			foreach (KeyValuePair<KeyValuePair<Collider2D, Collider2D>, bool> pair in now)
				contacts[pair.Key] = pair.Value;
			foreach (KeyValuePair<Collider2D, Collider2D> key in entered)
				Notify(key, now[key] ? "OnTriggerEnter2D" : "OnCollisionEnter2D", owners);
			foreach (KeyValuePair<Collider2D, Collider2D> key in exited)
				Notify(key, before[key] ? "OnTriggerExit2D" : "OnCollisionExit2D", owners);
		}

		// Pushes the body out along the normal and reflects its velocity off that edge.
		static void Bounce(Rigidbody2D body, Rigidbody2D other, Vector2 normal, float depth) {
			if (normal == Vector2.zero)
				return;
			body.transform.position += (Vector3)(normal * (depth + 1e-4f));
			float into = body.velocity.x * normal.x + body.velocity.y * normal.y;
			if (into < 0)
				body.velocity = body.velocity - normal * (2 * into);
			if (other != null) {
				float otherInto = -(other.velocity.x * normal.x + other.velocity.y * normal.y);
				if (otherInto < 0)
					other.velocity = other.velocity + normal * (2 * otherInto);
			}
		}

		static void Notify(KeyValuePair<Collider2D, Collider2D> key, string message, Dictionary<Collider2D, Rigidbody2D> owners) {
			Send(key.Key, owners[key.Key], key.Value, message);
			Send(key.Value, owners[key.Value], key.Key, message);
		}

		// To the collider's object and, if another, its body's object; each hears of the other side.
		static void Send(Collider2D self, Rigidbody2D body, Collider2D other, string message) {
			object argument = other;
			if (message.StartsWith("OnCollision"))
				argument = new Collision2D { gameObject = other.gameObject };
			self.gameObject.SendMessage(message, argument);
			if (body != null && body.gameObject != self.gameObject)
				body.gameObject.SendMessage(message, argument);
		}

		/// <summary>
		/// Points on the edge count as inside.
		/// </summary>
		internal static bool Inside(Vector2[] poly, Vector2 p) {
			bool inside = false;
			for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++) {
				Vector2 a = poly[j], b = poly[i];
				if (SegmentDistance(p, a, b) < Epsilon)
					return true;
				if ((a.y > p.y) != (b.y > p.y) && p.x < a.x + (p.y - a.y) * (b.x - a.x) / (b.y - a.y))
					inside = !inside;
			}
			return inside;
		}

		static float SegmentDistance(Vector2 p, Vector2 a, Vector2 b) {
			Vector2 ab = b - a;
			float len = ab.sqrMagnitude;
			float t = len == 0 ? 0 : Math.Max(0, Math.Min(1, ((p.x - a.x) * ab.x + (p.y - a.y) * ab.y) / len));
			return (a + ab * t - p).magnitude;
		}

		/// <summary>
		/// Whether two shapes overlap by more than touching. For two convex shapes the normal and
		/// depth tell how far to move the first out of the second; otherwise the normal is zero.
		/// </summary>
		internal static bool Overlap(Vector2[] a, Vector2[] b, out Vector2 normal, out float depth) {
			normal = Vector2.zero;
			depth = 0;
			if (a.Length < 3 || b.Length < 3 || !BoundsOverlap(a, b))
				return false;
			if (Convex(a) && Convex(b))
				return Separate(a, b, out normal, out depth);
			for (int i = 0; i < a.Length; i++) {
				for (int j = 0; j < b.Length; j++) {
					if (Cross(a[i], a[(i + 1) % a.Length], b[j], b[(j + 1) % b.Length]))
						return true;
				}
			}
			return StrictlyInside(b, a[0]) || StrictlyInside(a, b[0]) || StrictlyInside(b, Centre(a)) || StrictlyInside(a, Centre(b));
		}

		static bool StrictlyInside(Vector2[] poly, Vector2 p) {
			for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++) {
				if (SegmentDistance(p, poly[j], poly[i]) < Epsilon)
					return false;
			}
			return Inside(poly, p);
		}

		static Vector2 Centre(Vector2[] poly) {
			Vector2 sum = Vector2.zero;
			foreach (Vector2 p in poly)
				sum += p;
			return sum / poly.Length;
		}

		static bool BoundsOverlap(Vector2[] a, Vector2[] b) {
			Vector4 ba = Bounds(a), bb = Bounds(b);
			return ba.x < bb.z && bb.x < ba.z && ba.y < bb.w && bb.y < ba.w;
		}

		// Min x, min y, max x, max y.
		static Vector4 Bounds(Vector2[] poly) {
			Vector4 r = new Vector4(float.MaxValue, float.MaxValue, float.MinValue, float.MinValue);
			foreach (Vector2 p in poly)
				r.Set(Math.Min(r.x, p.x), Math.Min(r.y, p.y), Math.Max(r.z, p.x), Math.Max(r.w, p.y));
			return r;
		}

		static bool Convex(Vector2[] poly) {
			int sign = 0;
			for (int i = 0; i < poly.Length; i++) {
				Vector2 a = poly[i], b = poly[(i + 1) % poly.Length], c = poly[(i + 2) % poly.Length];
				float cross = (b.x - a.x) * (c.y - b.y) - (b.y - a.y) * (c.x - b.x);
				if (Math.Abs(cross) < 1e-9f)
					continue;
				if (sign == 0)
					sign = Math.Sign(cross);
				else if (sign != Math.Sign(cross))
					return false;
			}
			return true;
		}

		// Separating axis test over both shapes' edge normals; the normal points from b toward a.
		static bool Separate(Vector2[] a, Vector2[] b, out Vector2 normal, out float depth) {
			normal = Vector2.zero;
			depth = float.MaxValue;
			for (int s = 0; s < 2; s++) {
				Vector2[] poly = s == 0 ? a : b;
				for (int i = 0; i < poly.Length; i++) {
					Vector2 edge = poly[(i + 1) % poly.Length] - poly[i];
					Vector2 axis = new Vector2(-edge.y, edge.x).normalized;
					if (axis == Vector2.zero)
						continue;
					float aMin, aMax, bMin, bMax;
					Project(a, axis, out aMin, out aMax);
					Project(b, axis, out bMin, out bMax);
					float overlap = Math.Min(aMax, bMax) - Math.Max(aMin, bMin);
					if (overlap <= Epsilon)
						return false;
					if (overlap < depth) {
						depth = overlap;
						normal = (aMin + aMax) >= (bMin + bMax) ? axis : -axis;
					}
				}
			}
			return true;
		}

		static void Project(Vector2[] poly, Vector2 axis, out float min, out float max) {
			min = float.MaxValue;
			max = float.MinValue;
			foreach (Vector2 p in poly) {
				float d = p.x * axis.x + p.y * axis.y;
				min = Math.Min(min, d);
				max = Math.Max(max, d);
			}
		}

		// Proper crossing of two segments, touching left out.
		static bool Cross(Vector2 p1, Vector2 p2, Vector2 q1, Vector2 q2) {
			float d1 = Side(q1, q2, p1), d2 = Side(q1, q2, p2), d3 = Side(p1, p2, q1), d4 = Side(p1, p2, q2);
			return ((d1 > Epsilon && d2 < -Epsilon) || (d1 < -Epsilon && d2 > Epsilon))
				&& ((d3 > Epsilon && d4 < -Epsilon) || (d3 < -Epsilon && d4 > Epsilon));
		}

		static float Side(Vector2 a, Vector2 b, Vector2 p) { return (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x); }

		/// <summary>
		/// Where along start..end (0 to 1) the segment first meets the shape; 0 when it starts inside.
		/// </summary>
		static bool Cast(Vector2[] poly, Vector2 start, Vector2 end, out float t) {
			t = float.MaxValue;
			if (poly.Length == 0)
				return false;
			if (Inside(poly, start)) {
				t = 0;
				return true;
			}
			Vector2 r = end - start;
			for (int i = 0; i < poly.Length; i++) {
				Vector2 a = poly[i], s = poly[(i + 1) % poly.Length] - a;
				float denom = r.x * s.y - r.y * s.x;
				if (Math.Abs(denom) < 1e-12f)
					continue;
				float u = ((a.x - start.x) * s.y - (a.y - start.y) * s.x) / denom;
				float v = ((a.x - start.x) * r.y - (a.y - start.y) * r.x) / denom;
				if (u >= 0 && u <= 1 && v >= -Epsilon && v <= 1 + Epsilon && u < t)
					t = u;
			}
			return t <= 1;
		}
	}
}
