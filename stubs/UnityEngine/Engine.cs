// Stand-in for the Unity engine's player loop, the part a host program drives: scenes, prefabs,
// Instantiate, deferred Destroy, the frame (Start, FixedUpdate, physics, Update, end of frame) and
// the messages sent to scripts. Not part of Unity's API: the host (example/) calls it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>
		/// Receives what happens, one line each: logs, scene loads, sounds, particles, errors, quit.
		/// </summary>
		public static Action<string> report;

		/// <summary>
		/// Builds the named scene; called by LoadScene and at the end of a frame after LoadLevel.
		/// </summary>
		public static Action<string> sceneBuilder;

		/// <summary>
		/// Exceptions thrown by scripts' messages; the frame goes on, as in Unity.
		/// </summary>
		public static readonly List<string> errors = new List<string>();

		public static bool quit;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Collider2D> colliders = new List<Collider2D>();
		internal static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
		static readonly List<MonoBehaviour> unstarted = new List<MonoBehaviour>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		internal static string levelToLoad;

		public static void Report(string line) {
			if (report != null)
				report(line);
		}

		/// <summary>
		/// The objects of the running scene, prefabs and destroyed ones left out.
		/// </summary>
		public static List<GameObject> SceneObjects() {
			return objects.FindAll(go => !go.destroyed && !go.prefab);
		}

		/// <summary>
		/// Keeps the object and its children out of the running scene; Instantiate brings copies in.
		/// </summary>
		public static void MakePrefab(GameObject root) {
			root.prefab = true;
			foreach (Transform child in root.transform.children)
				MakePrefab(child.gameObject);
		}

		/// <summary>
		/// Destroys everything not kept by DontDestroyOnLoad and builds the named scene.
		/// </summary>
		public static void LoadScene(string name) {
			levelToLoad = null;
			foreach (GameObject go in objects.ToArray()) {
				if (!go.destroyed && go.transform.parent == null && !go.kept)
					DestroyNow(go);
			}
			Purge();
			Physics2D.contacts.Clear();
			Application.loadedLevelName = name;
			Report("scene " + name + " loaded");
			sceneBuilder(name);
		}

		/// <summary>
		/// Empties the world, for a fresh start in the same process.
		/// </summary>
		public static void Reset() {
			foreach (GameObject go in objects.ToArray()) {
				if (!go.destroyed && go.transform.parent == null)
					DestroyNow(go);
			}
			Purge();
			Physics2D.contacts.Clear();
			destroyQueue.Clear();
			errors.Clear();
			levelToLoad = null;
			quit = false;
			Time.time = 0;
			Time.frameCount = 0;
			Input.Clear();
		}

		/// <summary>
		/// One frame of Time.deltaTime: starts, fixed step, physics, Update, end of frame.
		/// </summary>
		public static void Tick() {
			Time.frameCount++;
			Time.time += Time.deltaTime;
			RunStarts();
			Broadcast("FixedUpdate");
			Physics2D.Step(Time.fixedDeltaTime);
			RunStarts();
			Broadcast("Update");
			RunStarts();
			foreach (Object obj in destroyQueue.ToArray())
				DestroyNow(obj);
			destroyQueue.Clear();
			Purge();
			Input.EndFrame();
			if (levelToLoad != null)
				LoadScene(levelToLoad);
		}

		static void RunStarts() {
			bool any = true;
			while (any) {
				any = false;
				for (int i = 0; i < unstarted.Count; i++) {
					MonoBehaviour b = unstarted[i];
					if (!b.destroyed && !b.gameObject.live)
						continue;
					unstarted.RemoveAt(i--);
					if (b.destroyed)
						continue;
					b.started = true;
					Call(b, "Start", null);
					any = true;
				}
			}
		}

		static void Broadcast(string method) {
			foreach (MonoBehaviour b in behaviours.ToArray()) {
				if (b.started && !b.destroyed && b.gameObject.live)
					Call(b, method, null);
			}
		}

		/// <summary>
		/// Calls a script's message by name, with or without its one argument; an exception is
		/// reported and the frame goes on.
		/// </summary>
		internal static void Call(MonoBehaviour b, string method, object argument) {
			MethodInfo m = Find(b.GetType(), method);
			if (m == null)
				return;
			try {
				m.Invoke(b, m.GetParameters().Length == 0 ? null : new object[] { argument });
			} catch (TargetInvocationException e) {
				string line = e.InnerException.GetType().Name + ": " + e.InnerException.Message + " in " + b.GetType().Name + "." + method + "\n" + e.InnerException.StackTrace;
				errors.Add(line);
				Report("EXCEPTION " + line);
			}
		}

		static MethodInfo Find(Type type, string method) {
			Dictionary<string, MethodInfo> byName;
			if (!methods.TryGetValue(type, out byName))
				methods[type] = byName = new Dictionary<string, MethodInfo>();
			MethodInfo m;
			if (!byName.TryGetValue(method, out m)) {
				for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType) {
					foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (candidate.Name == method && candidate.GetParameters().Length <= 1) {
							m = candidate;
							break;
						}
					}
				}
				byName[method] = m;
			}
			return m;
		}

		internal static void Added(Component c) {
			if (c is MonoBehaviour) {
				behaviours.Add((MonoBehaviour)c);
				unstarted.Add((MonoBehaviour)c);
			} else if (c is Collider2D) {
				colliders.Add((Collider2D)c);
			} else if (c is Rigidbody2D) {
				bodies.Add((Rigidbody2D)c);
			}
		}

		internal static void Destroy(Object obj, bool immediate) {
			if (obj == null)
				return;
			if (immediate)
				DestroyNow(obj);
			else
				destroyQueue.Add(obj);
		}

		static void DestroyNow(Object obj) {
			if (obj.destroyed)
				return;
			GameObject go = obj as GameObject;
			if (go == null) {
				Component c = obj as Component;
				if (c != null)
					c.gameObject.components.Remove(c);
				obj.destroyed = true;
				return;
			}
			foreach (Transform child in go.transform.children.ToArray())
				DestroyNow(child.gameObject);
			go.destroyed = true;
			foreach (Component c in go.components)
				c.destroyed = true;
			if (go.transform.parentTransform != null)
				go.transform.parentTransform.children.Remove(go.transform);
		}

		static void Purge() {
			objects.RemoveAll(o => o.destroyed);
			behaviours.RemoveAll(o => o.destroyed);
			colliders.RemoveAll(o => o.destroyed);
			bodies.RemoveAll(o => o.destroyed);
		}

		/// <summary>
		/// Instantiate: copies the whole hierarchy. Public and [SerializeField] fields of scripts,
		/// and every field of engine components, are copied; references to objects inside the
		/// copied hierarchy point at their copies; the rest keep their initial values.
		/// </summary>
		internal static Object Clone(Object original) {
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(source, null, map);
			copy.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map) {
				if (pair.Key is Component)
					CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
			}
			copy.transform.localPosition = source.transform.position;
			copy.transform.localRotation = source.transform.rotation;
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map) {
			GameObject go = new GameObject(source.name);
			go.tag = source.tag;
			go.layer = source.layer;
			go.active = source.active;
			map[source] = go;
			map[source.transform] = go.transform;
			if (parent != null) {
				go.transform.parentTransform = parent;
				parent.children.Add(go.transform);
			}
			foreach (Component c in source.components) {
				if (!(c is Transform))
					map[c] = go.AddComponent(c.GetType());
			}
			foreach (Transform child in source.transform.children)
				CloneTree(child.gameObject, go.transform, map);
			return go;
		}

		static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map) {
			for (Type t = type; t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType) {
				bool engineType = t.Assembly == typeof(Engine).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
						continue;
					if (!engineType && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
						continue;
					object value;
					if (CopyValue(f.GetValue(from), f.FieldType, map, out value))
						f.SetValue(to, value);
				}
			}
		}

		/// <summary>
		/// What Unity's serializer would carry over: values, strings, engine objects, arrays and
		/// lists of them, and [Serializable] classes (copied deeply); not delegates or other classes.
		/// Meshes and materials are copied so that each copy has its own.
		/// </summary>
		static bool CopyValue(object value, Type type, Dictionary<Object, Object> map, out object copy) {
			copy = value;
			if (type.IsValueType || type == typeof(string))
				return true;
			if (typeof(Object).IsAssignableFrom(type)) {
				Object mapped;
				if (value != null && map.TryGetValue((Object)value, out mapped))
					copy = mapped;
				else if (value is Mesh)
					copy = ((Mesh)value).Copy();
				else if (value is Material)
					copy = new Material((Material)value);
				return true;
			}
			if (value == null)
				return !typeof(Delegate).IsAssignableFrom(type);
			if (type.IsArray) {
				Array source = (Array)value;
				Array result = Array.CreateInstance(type.GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++) {
					object element;
					if (!CopyValue(source.GetValue(i), type.GetElementType(), map, out element))
						return false;
					result.SetValue(element, i);
				}
				copy = result;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value) {
					object element;
					if (!CopyValue(item, type.GetGenericArguments()[0], map, out element))
						return false;
					list.Add(element);
				}
				copy = list;
				return true;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false)) {
				copy = Activator.CreateInstance(type, true);
				CopyFields(value, copy, type, map);
				return true;
			}
			return false;
		}
	}
}
