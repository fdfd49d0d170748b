// Stand-in for the Unity engine's rendering side. Nothing is drawn: meshes, materials, texts,
// sprites, particles and animations keep their values (and report what they play) so that a host
// can show them. The Camera converts between screen and world as an orthographic camera does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
		public Color[] colors = new Color[0];

		public void Clear() {
			vertices = new Vector3[0];
			uv = new Vector2[0];
			triangles = new int[0];
			colors = new Color[0];
		}

		internal Mesh Copy() { return (Mesh)MemberwiseClone(); }
	}

	/// <summary>
	/// Each filter has its own mesh.
	/// </summary>
	public class MeshFilter : Component
	{
		public Mesh mesh = new Mesh();
	}

	public class Material : Object
	{
		public Color color = Color.white;

		public Material() { }

		public Material(Material source) {
			color = source.color;
			name = source.name;
		}
	}

	/// <summary>
	/// Each renderer has its own copy of its material, unless one is assigned to it.
	/// </summary>
	public class Renderer : Component
	{
		public Material material = new Material();
	}

	public class MeshRenderer : Renderer { }

	public class Sprite : Object { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
	}

	public class TextMesh : Component
	{
		public string text = string.Empty;
		public Color color = Color.white;
	}

	public class ParticleSystem : Component
	{
		public void Emit(int count) { Engine.Report("particles " + name + " x" + count); }

		public void Play() { Engine.Report("particles " + name); }
	}

	/// <summary>
	/// Plays its clip while its object is shown: the clip's event (a script method on the same
	/// object, such as EndAnimation) is sent every eventTime seconds, counted from when the object
	/// was last shown.
	/// </summary>
	public class Animator : MonoBehaviour
	{
		public string eventName;
		public float eventTime = 0.5f;
		[NonSerialized] int lastFrame = -2;
		[NonSerialized] float clipTime;
		[NonSerialized] readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

		public void SetBool(string parameter, bool value) { bools[parameter] = value; }

		void Update() {
			if (lastFrame != Time.frameCount - 1)
				clipTime = 0;
			lastFrame = Time.frameCount;
			if (eventName == null)
				return;
			clipTime += Time.deltaTime;
			if (clipTime >= eventTime) {
				clipTime -= eventTime;
				gameObject.SendMessage(eventName, null);
			}
		}
	}

	/// <summary>
	/// An orthographic camera: orthographicSize is half the visible height in world units.
	/// </summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 5;

		public Vector3 ScreenToWorldPoint(Vector3 screen) {
			Vector3 c = transform.position;
			float halfWidth = orthographicSize * Screen.width / Screen.height;
			return new Vector3(c.x + (screen.x / Screen.width * 2 - 1) * halfWidth, c.y + (screen.y / Screen.height * 2 - 1) * orthographicSize, c.z + screen.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 world) {
			Vector3 c = transform.position;
			float halfWidth = orthographicSize * Screen.width / Screen.height;
			return new Vector3(((world.x - c.x) / halfWidth + 1) * 0.5f * Screen.width, ((world.y - c.y) / orthographicSize + 1) * 0.5f * Screen.height, world.z - c.z);
		}
	}

	/// <summary>
	/// Editor drawing; nothing is drawn here.
	/// </summary>
	public static class Gizmos
	{
		public static Color color;

		public static void DrawLine(Vector3 from, Vector3 to) { }

		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}
