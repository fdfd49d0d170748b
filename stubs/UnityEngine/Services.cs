// Stand-in for the Unity engine's host services: Input (fed by the host: keys, and one pointer that
// is both mouse button 0 and the one touch, as Unity on a phone), Screen, Time, Application,
// PlayerPrefs (kept in a file), Resources (text files under the program's Resources folder),
// AudioSource (plays nothing, reports the clip and is busy for its length) and Debug.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum KeyCode { Space, LeftArrow, RightArrow, UpArrow, DownArrow, Escape, I }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> heldBefore = new HashSet<KeyCode>();
		static bool pressed;
		static bool pressedBefore;
		static Vector3 pointer;
		static Vector3 pointerBefore;

		public static bool GetKeyDown(KeyCode key) { return held.Contains(key) && !heldBefore.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !held.Contains(key) && heldBefore.Contains(key); }

		public static bool GetMouseButton(int button) { return button == 0 && pressed; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !pressed && pressedBefore; }
		public static Vector3 mousePosition { get { return pointer; } }

		public static int touchCount { get { return pressed || pressedBefore ? 1 : 0; } }

		public static Touch GetTouch(int index) {
			Touch touch = new Touch();
			touch.position = pointer;
			if (!pressed)
				touch.phase = TouchPhase.Ended;
			else if (!pressedBefore)
				touch.phase = TouchPhase.Began;
			else
				touch.phase = pointer == pointerBefore ? TouchPhase.Stationary : TouchPhase.Moved;
			return touch;
		}

		/// <summary>
		/// Host: holds or releases a key for the coming frames.
		/// </summary>
		public static void SetKey(KeyCode key, bool down) {
			if (down)
				held.Add(key);
			else
				held.Remove(key);
		}

		/// <summary>
		/// Host: places the pointer (screen pixels) and presses or releases it.
		/// </summary>
		public static void SetPointer(Vector2 screenPosition, bool down) {
			pointer = screenPosition;
			pressed = down;
		}

		internal static void EndFrame() {
			heldBefore.Clear();
			heldBefore.UnionWith(held);
			pressedBefore = pressed;
			pointerBefore = pointer;
		}

		internal static void Clear() {
			held.Clear();
			pressed = false;
			EndFrame();
		}
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
		// 0 means unknown, as on a desktop.
		public static float dpi;
	}

	public static class Time
	{
		public static float deltaTime = 0.02f;
		public static float fixedDeltaTime = 0.02f;
		public static float time;
		public static int frameCount;
	}

	public enum RuntimePlatform { LinuxPlayer, Android }

	public static class Application
	{
		public static string loadedLevelName { get; internal set; }
		public static bool isPlaying { get { return true; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		/// <summary>
		/// Loads the scene at the end of the frame.
		/// </summary>
		public static void LoadLevel(string name) { Engine.levelToLoad = name; }

		public static void Quit() {
			Engine.quit = true;
			Engine.Report("quit");
		}
	}

	/// <summary>
	/// Kept in the file the host names with Open; Save writes it.
	/// </summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, string> values = new Dictionary<string, string>();
		static string file;

		public static void Open(string path) {
			file = path;
			values.Clear();
			if (!File.Exists(path))
				return;
			foreach (string line in File.ReadAllLines(path)) {
				int tab = line.IndexOf('\t');
				if (tab > 0)
					values[line.Substring(0, tab)] = line.Substring(tab + 1);
			}
		}

		public static bool HasKey(string key) { return values.ContainsKey(key); }

		public static int GetInt(string key) {
			string value;
			int result;
			return values.TryGetValue(key, out value) && int.TryParse(value, out result) ? result : 0;
		}

		public static string GetString(string key) {
			string value;
			return values.TryGetValue(key, out value) ? value : string.Empty;
		}

		public static void SetInt(string key, int value) { values[key] = value.ToString(); }

		public static void SetString(string key, string value) { values[key] = value; }

		public static void Save() {
			if (file == null)
				return;
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> pair in values)
				lines.Add(pair.Key + "\t" + pair.Value);
			File.WriteAllLines(file, lines);
		}
	}

	public class TextAsset : Object
	{
		public string text { get; private set; }

		public TextAsset(string text) { this.text = text; }
	}

	public static class Resources
	{
		/// <summary>
		/// A text file named path (any extension) under the program's Resources folder, or null.
		/// </summary>
		public static Object Load(string path) {
			string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
			if (!Directory.Exists(folder))
				return null;
			foreach (string found in Directory.GetFiles(folder, path + ".*"))
				return new TextAsset(File.ReadAllText(found));
			return null;
		}
	}

	public class AudioClip : Object
	{
		public float length;

		public AudioClip(string name, float length) {
			this.name = name;
			this.length = length;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		[NonSerialized] float endTime = -1;

		public bool isPlaying { get { return Time.time < endTime; } }

		public void Play() {
			endTime = Time.time + (clip != null ? clip.length : 0);
			Engine.Report("sound " + name + ": " + (clip != null ? clip.name : "none"));
		}

		public void Stop() { endTime = -1; }
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.Report(message == null ? "Null" : message.ToString()); }

		public static void LogError(object message) { Engine.Report("ERROR " + message); }
	}
}

// FieldController names these namespaces in its usings; nothing in them is called.
namespace UnityEngine.UI
{
	public class Text { }
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager { }
}
