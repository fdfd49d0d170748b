using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// One engine, one world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example's scenes afresh for a test, as a new run of the program would.
/// </summary>
public abstract class World : IDisposable
{
	protected string prefs = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid() + ".prefs");

	protected void Start(string scene, int level = 0, bool gestures = false) {
		// A new process would begin without the static DataHolder of the last run.
		typeof(DataHolder).GetField("oneInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		Host.Start(scene, level, gestures, prefs, 7);
		Host.Tick(1);
	}

	/// <summary>
	/// A scene object by name, shown or hidden.
	/// </summary>
	protected static GameObject Named(string objectName) {
		return Engine.SceneObjects().Find(go => go.name == objectName);
	}

	protected static T Get<T>(string objectName) where T : Component {
		return Named(objectName).GetComponent<T>();
	}

	protected static ObjectsManager Manager { get { return Get<ObjectsManager>("ScriptContainer"); } }
	protected static PlayerController Player { get { return Get<PlayerController>("Player"); } }
	protected static DataHolder Data { get { return DataHolder.getInstance(); } }

	/// <summary>
	/// Ticks until the condition holds, at most the given frames; true if it held.
	/// </summary>
	protected static bool TickUntil(Func<bool> condition, int frames) {
		for (int i = 0; i < frames; i++) {
			if (condition())
				return true;
			Host.Tick(1);
		}
		return condition();
	}

	public void Dispose() {
		string errors = string.Join("\n", Engine.errors);
		Engine.Reset();
		File.Delete(prefs);
		Assert.True(errors.Length == 0, errors);
	}
}
