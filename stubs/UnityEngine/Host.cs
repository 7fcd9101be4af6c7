// Stand-in for the Unity engine's player loop, scene manager, time and input: the host (the example or a
// test) registers scene builders, loads scenes, runs frames of a fixed simulated step, feeds input and quits.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineHost
	{
		public const float FrameStep = 0.02f;
		static readonly List<(string name, Action build)> registered = new List<(string, Action)>();
		static readonly List<(int index, LoadSceneMode mode, AsyncOperation op)> loadQueue = new List<(int, LoadSceneMode, AsyncOperation)>();
		internal static readonly List<Object> toDestroy = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<(MonoBehaviour target, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
		internal static Scene building, dontDestroyScene = new Scene { name = "DontDestroyOnLoad", buildIndex = -1 };
		internal static Scene activeScene;

		/// <summary>Scenes now loaded, the one that holds the objects kept by DontDestroyOnLoad first.</summary>
		public static readonly List<Scene> loadedScenes = new List<Scene> { dontDestroyScene };

		/// <summary>Registers a scene's builder; the build index is the order of registration.</summary>
		public static void RegisterScene(string name, Action build) { registered.Add((name, build)); }

		/// <summary>An object in no scene, as a prefab asset is.</summary>
		public static GameObject Prefab(string name)
		{
			GameObject go = new GameObject(name);
			go.ownScene?.roots.Remove(go);
			go.ownScene = null;
			return go;
		}

		internal static int IndexOf(string name) { return registered.FindIndex(s => s.name == name); }

		internal static AsyncOperation QueueLoad(int index, LoadSceneMode mode)
		{
			if (index < 0 || index >= registered.Count) { Debug.LogError("Scene " + index + " couldn't be loaded: it is not registered"); return new AsyncOperation(); }
			AsyncOperation op = new AsyncOperation();
			loadQueue.Add((index, mode, op));
			return op;
		}

		static void Load(int index, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single) foreach (Scene s in loadedScenes.ToArray()) if (s != dontDestroyScene) Unload(s);
			Scene scene = new Scene { name = registered[index].name, buildIndex = index };
			building = scene;
			try { registered[index].build(); }
			finally { building = null; }
			loadedScenes.Add(scene);
			if (mode == LoadSceneMode.Single || activeScene == null) activeScene = scene;
			foreach (GameObject go in scene.roots.ToArray()) go.AwakeAll();
		}

		internal static void Unload(Scene scene)
		{
			loadedScenes.Remove(scene);
			if (activeScene == scene) activeScene = loadedScenes.LastOrDefault(s => s != dontDestroyScene);
			foreach (GameObject go in scene.roots.ToArray()) go.DestroyNow();
		}

		static IEnumerable<MonoBehaviour> Behaviours()
		{
			return loadedScenes.ToArray().SelectMany(s => s.roots.ToArray()).SelectMany(r => r.Tree())
				.Where(go => go.activeInHierarchy && !go.pendingDestroy).SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
		}

		/// <summary>Runs one frame: pending loads, Awake and Start, Update, Invoke, coroutines, OnGUI, then destroys.</summary>
		public static void Frame()
		{
			Time.frameCount++;
			Time.realtimeSinceStartup += FrameStep;
			Time.deltaTime = FrameStep * Time.timeScale;
			Time.time += Time.deltaTime;
			var loads = loadQueue.ToArray();
			loadQueue.Clear();
			foreach (var l in loads) { Load(l.index, l.mode); l.op.isDone = true; }
			foreach (MonoBehaviour b in Behaviours()) if (!b.started && !b.destroyed) { b.CallAwake(); b.started = true; b.Call("Start"); }
			foreach (MonoBehaviour b in Behaviours()) if (b.started && !b.destroyed) b.Call("Update");
			foreach (var inv in invokes.ToArray())
				if (inv.time <= Time.time) { invokes.Remove(inv); if (inv.target) inv.target.Call(inv.method); }
			foreach (Coroutine co in coroutines.ToArray()) if (!co.done) co.Resume();
			coroutines.RemoveAll(co => co.done);
			foreach (MonoBehaviour b in Behaviours()) if (b.started && !b.destroyed) b.Call("OnGUI");
			DestroyPending();
			Input.EndFrame();
		}

		static void DestroyPending()
		{
			foreach (Object o in toDestroy.ToArray())
				if (o is GameObject go) go.DestroyNow();
				else if (o is Component c && !o.destroyed) { c.destroyed = true; c.gameObject.components.Remove(c); (c as MonoBehaviour)?.CallOnDestroy(); }
			toDestroy.Clear();
		}

		/// <summary>Runs frames for that many seconds of simulated time.</summary>
		public static void Run(float seconds)
		{
			for (int i = 0; i < Math.Ceiling(seconds / FrameStep - 0.001); i++) Frame();
		}

		/// <summary>Sends OnCollisionEnter2D to the scripts of an object, as the physics would when it touches another.</summary>
		public static void Collide(GameObject target, GameObject other)
		{
			foreach (MonoBehaviour b in target.components.OfType<MonoBehaviour>().ToArray()) b.Call("OnCollisionEnter2D", new Collision2D { gameObject = other });
		}

		/// <summary>Quits: every object is destroyed, then time, input, preferences and the queues start anew.</summary>
		public static void Quit()
		{
			foreach (Scene s in loadedScenes.ToArray()) Unload(s);
			DestroyPending();
			loadedScenes.Add(dontDestroyScene);
			loadQueue.Clear(); coroutines.Clear(); invokes.Clear();
			PlayerPrefs.prefs.Clear();
			GUI.lastLabel = null;
			Time.time = Time.realtimeSinceStartup = 0; Time.frameCount = 0; Time.timeScale = 1;
		}
	}

	public static class Time
	{
		public static float time, deltaTime, realtimeSinceStartup, timeScale = 1;
		public static int frameCount;
	}

	public static class Input
	{
		static readonly HashSet<string> keysUp = new HashSet<string>();
		static bool mouseDown, mouseHeld, mouseUp;

		/// <summary>Host input: a key released, or a tap (the button down, then up a frame later).</summary>
		public static void HostKeyUp(string key) { keysUp.Add(key); }
		public static void HostTap() { mouseDown = mouseHeld = true; }

		public static bool GetKeyUp(string key) { return keysUp.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }

		internal static void EndFrame()
		{
			keysUp.Clear();
			mouseUp = mouseHeld && !mouseDown;
			if (mouseUp) mouseHeld = false;
			mouseDown = false;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public class Scene
	{
		public string name;
		public int buildIndex;
		public readonly List<GameObject> roots = new List<GameObject>();
	}

	// Loads take effect at the start of the next frame, as in the engine.
	public static class SceneManager
	{
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { EngineHost.QueueLoad(EngineHost.IndexOf(sceneName), mode); }
		public static void LoadScene(int sceneBuildIndex) { EngineHost.QueueLoad(sceneBuildIndex, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return EngineHost.QueueLoad(EngineHost.IndexOf(sceneName), LoadSceneMode.Single); }
		public static Scene GetActiveScene() { return EngineHost.activeScene; }

		// Unloads at once; a scene that is not loaded is left alone.
		public static bool UnloadScene(string sceneName)
		{
			Scene scene = EngineHost.loadedScenes.Find(s => s.name == sceneName);
			if (scene != null) EngineHost.Unload(scene);
			return scene != null;
		}
	}
}
