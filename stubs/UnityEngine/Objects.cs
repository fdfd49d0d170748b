// Stand-in for the Unity engine's object model: Object, GameObject, Component, MonoBehaviour and
// Transform, with the look-ups, hierarchy and lifetime rules the game's scripts rely on.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool destroyed;
		[NonSerialized] string objectName;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		// A destroyed object compares equal to null and is false, as in Unity.
		public static bool operator ==(Object a, Object b) {
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return o != null; }

		/// <summary>
		/// Compares references only, so a destroyed object's Equals(null) is false here, whereas
		/// Unity's Equals treats a destroyed object as null the way == does.
		/// </summary>
		public override bool Equals(object other) { return ReferenceEquals(this, other); }

		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

		public static Object Instantiate(Object original) { return Engine.Clone(original); }

		public static void Destroy(Object obj) { Engine.Destroy(obj, false); }

		public static void DestroyObject(Object obj) { Engine.Destroy(obj, false); }

		public static void DestroyImmediate(Object obj) { Engine.Destroy(obj, true); }

		public static void DontDestroyOnLoad(Object obj) {
			GameObject go = obj as GameObject ?? ((Component)obj).gameObject;
			go.kept = true;
		}
	}

	public enum PrimitiveType { Cube }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;
		internal bool prefab;
		internal bool kept;

		/// <summary>
		/// A plain field, so any string is accepted; Unity throws when the tag is not defined in
		/// the project.
		/// </summary>
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) {
			this.name = name;
			Engine.objects.Add(this);
			AddComponent(typeof(Transform));
		}

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy {
			get {
				for (Transform t = transform; t != null; t = t.parentTransform) {
					if (!t.gameObject.active)
						return false;
				}
				return true;
			}
		}

		// Neither destroyed, nor a prefab, nor turned off.
		internal bool live { get { return !destroyed && !prefab && activeInHierarchy; } }

		/// <summary>
		/// Only flips the flag: no OnEnable or OnDisable message is sent, unlike Unity.
		/// </summary>
		public void SetActive(bool value) { active = value; }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		/// <summary>
		/// Adds a component by its class name, looked up in the loaded assemblies.
		/// </summary>
		public Component AddComponent(string className) {
			foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) {
				Type type = assembly.GetType(className);
				if (type != null && typeof(Component).IsAssignableFrom(type))
					return AddComponent(type);
			}
			throw new ArgumentException("No component class named " + className);
		}

		internal Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type, true);
			c.owner = this;
			components.Add(c);
			Engine.Added(c);
			return c;
		}

		public T GetComponent<T>() where T : Component {
			foreach (Component c in components) {
				if (c is T)
					return (T)c;
			}
			return null;
		}

		public T[] GetComponents<T>() where T : Component {
			List<T> found = new List<T>();
			foreach (Component c in components) {
				if (c is T)
					found.Add((T)c);
			}
			return found.ToArray();
		}

		/// <summary>
		/// This object and its children, active objects only, depth first.
		/// </summary>
		public T[] GetComponentsInChildren<T>() where T : Component {
			List<T> found = new List<T>();
			if (activeInHierarchy)
				Collect(transform, found);
			return found.ToArray();
		}

		static void Collect<T>(Transform t, List<T> found) where T : Component {
			if (!t.gameObject.active)
				return;
			foreach (Component c in t.gameObject.components) {
				if (c is T)
					found.Add((T)c);
			}
			foreach (Transform child in t.children)
				Collect(child, found);
		}

		public T GetComponentInChildren<T>() where T : Component {
			T[] found = GetComponentsInChildren<T>();
			return found.Length > 0 ? found[0] : null;
		}

		internal void SendMessage(string method, object argument) {
			foreach (Component c in components.ToArray()) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && !b.destroyed)
					Engine.Call(b, method, argument);
			}
		}

		/// <summary>
		/// An active object of the running scene with this name.
		/// </summary>
		public static GameObject Find(string name) {
			// The name is compared whole, so a name with '/' is not read as a hierarchy path the
			// way Unity's Find reads it.
			foreach (GameObject go in Engine.objects) {
				if (go.live && go.name == name)
					return go;
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag) {
			foreach (GameObject go in Engine.objects) {
				if (go.live && go.tag == tag)
					return go;
			}
			return null;
		}

		/// <summary>
		/// A unit cube: mesh, renderer and a 3D collider.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type) {
			GameObject go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			// Unity gives its cube a BoxCollider; this stub adds a MeshCollider instead.
			go.AddComponent<MeshCollider>();
			return go;
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject owner;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }

		public Renderer renderer { get { return owner.renderer; } }
		public Collider2D collider2D { get { return owner.collider2D; } }
		public Rigidbody2D rigidbody2D { get { return owner.rigidbody2D; } }

		public T GetComponent<T>() where T : Component { return owner.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : Component { return owner.GetComponents<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return owner.GetComponentsInChildren<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return owner.GetComponentInChildren<T>(); }
	}

	/// <summary>
	/// Has no enabled flag, so every script counts as enabled, whereas Unity's Behaviour can be
	/// switched off on its own.
	/// </summary>
	public class Behaviour : Component { }

	/// <summary>
	/// The engine calls Start once before the first FixedUpdate or Update, then FixedUpdate every
	/// fixed step and Update every frame while the object is active; see Engine.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool started;
	}

	public class Transform : Component
	{
		[NonSerialized] internal Transform parentTransform;
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		/// <summary>
		/// Setting the parent keeps the world position and rotation.
		/// </summary>
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 p = position;
				Quaternion r = rotation;
				if (parentTransform != null)
					parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null)
					value.children.Add(this);
				position = p;
				rotation = r;
			}
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) { return children[index]; }

		public Transform FindChild(string childName) {
			foreach (Transform child in children) {
				if (child.name == childName)
					return child;
			}
			return null;
		}

		public Vector3 position {
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		/// <summary>
		/// Setting up turns the object about z so that its y axis points that way.
		/// </summary>
		public Vector3 up {
			get { return rotation * Vector3.up; }
			set {
				if (value.x == 0 && value.y == 0)
					return;
				rotation = Quaternion.Euler(0, 0, Mathf.Atan2(-value.x, value.y) * Mathf.Rad2Deg);
			}
		}

		public Vector3 TransformPoint(Vector3 point) {
			Vector3 p = localPosition + localRotation * Vector3.Scale(localScale, point);
			return parentTransform == null ? p : parentTransform.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 point) {
			Vector3 p = parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
			p = Quaternion.Inverse(localRotation) * (p - localPosition);
			return new Vector3(Unscale(p.x, localScale.x), Unscale(p.y, localScale.y), Unscale(p.z, localScale.z));
		}

		static float Unscale(float value, float scale) { return scale == 0 ? 0 : value / scale; }

		public void Translate(float x, float y, float z) { position += rotation * new Vector3(x, y, z); }

		public void Rotate(Vector3 eulerAngles) { localRotation = localRotation * Quaternion.Euler(eulerAngles); }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}
}
