/*
 * Drives the simulated engine from standard input, one event a line. Main calls Start, which
 * registers the scenes, queues build index 0 and runs one frame, so that scene loads and its
 * scripts get Awake and Start. Each later line goes to Run, and end of input leads to Quit. Run
 * acts on the event; after load, click, tap, key and hit it runs one frame so scripts react, wait
 * runs its own frames, and the other events run none. Find and Show walk the objects of the loaded
 * scenes depth first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Host events, one a line: load SCENE, click OBJECT, tap, key KEY, hit TAG, wait SECONDS, offline, online, show.
/// </summary>
public static class Commands
{
	public static void Start()
	{
		Scenes.Register();
		// Index 0 is the first scene that Scenes.Register adds, MainMenuHome; the load is only
		// queued, so the frame below is what builds it.
		SceneManager.LoadScene(0);
		EngineHost.Frame();
	}

	public static void Run(string line)
	{
		// Splitting into at most two parts keeps spaces inside the argument, so "hit Power Up"
		// hits with the tag "Power Up"; a blank line gives an empty verb.
		string[] words = line.Trim().Split(' ', 2);
		string arg = words.Length > 1 ? words[1].Trim() : "";
		switch (words[0])
		{
			case "load": SceneManager.LoadScene(arg); break;
			case "click":
				Button button = Find(arg)?.GetComponent<Button>();
				if (button == null) { Console.WriteLine("no button " + arg); return; }
				// As the event system does, an exception in a listener is logged and the frames go on.
				try { button.onClick.Invoke(); }
				catch (Exception e) { Debug.LogException(e); }
				break;
			case "tap": Input.HostTap(); break;
			case "key": Input.HostKeyUp(arg); break;
			case "hit":
				GameObject player = Find("player");
				if (player == null) { Console.WriteLine("no player to hit"); return; }
				// The other object is new, named and tagged with the argument, so a script that
				// checks its tag sees the given one; it is added to the active scene.
				EngineHost.Collide(player, new GameObject(arg) { tag = arg });
				break;
			// Run does its own frames: with a 0.02 step, "wait 1" runs ceil(50 - 0.001) = 50
			// frames. A value that is not a number throws FormatException out of Run.
			case "wait": EngineHost.Run(float.Parse(arg, CultureInfo.InvariantCulture)); return;
			case "offline": Application.internetReachability = NetworkReachability.NotReachable; return;
			case "online": Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; return;
			case "show": Show(); return;
			case "": return;
			default: Console.WriteLine("unknown event: " + line); return;
		}
		EngineHost.Frame();
	}

	/// <summary>An active object by name, in the scene loaded last first.</summary>
	public static GameObject Find(string name)
	{
		// Reversed, the search takes the scene loaded last first, and the DontDestroyOnLoad scene,
		// which is first in the list, last; within a scene a parent comes before its children.
		return EngineHost.loadedScenes.AsEnumerable().Reverse().SelectMany(s => s.roots.ToArray()).SelectMany(Tree)
			.FirstOrDefault(go => go.name == name && go.activeInHierarchy);
	}

	static IEnumerable<GameObject> Tree(GameObject go)
	{
		return new[] { go }.Concat(go.transform.Cast<Transform>().SelectMany(t => Tree(t.gameObject)));
	}

	static void Show()
	{
		foreach (Scene scene in EngineHost.loadedScenes.ToArray())
		{
			Console.WriteLine("== " + scene.name);
			foreach (GameObject root in scene.roots.ToArray()) Show(root, 1);
		}
	}

	static void Show(GameObject go, int depth)
	{
		// Returning before the loop below hides an inactive object's whole subtree, not just the
		// object.
		if (!go.activeSelf) return;
		string line = new string(' ', depth * 2) + go.name;
		if (go.GetComponent<Text>() is Text text) line += " \"" + text.text.Replace("\n", "\\n") + "\"";
		// fill is printed only below 1, e.g. a fillAmount of 0.5 prints fill=0.50.
		if (go.GetComponent<Image>() is Image image) line += (image.sprite ? " sprite=" + image.sprite : "") + (image.fillAmount < 1 ? " fill=" + image.fillAmount.ToString("F2", CultureInfo.InvariantCulture) : "");
		if (go.GetComponent<SpriteRenderer>() is SpriteRenderer renderer && renderer.sprite) line += " sprite=" + renderer.sprite;
		if (go.GetComponent<CanvasGroup>() is CanvasGroup group) line += " alpha=" + group.alpha.ToString("F2", CultureInfo.InvariantCulture);
		if (go.GetComponent<Rigidbody2D>() is Rigidbody2D body) line += " velocity=" + body.velocity;
		Console.WriteLine(line);
		foreach (Transform child in go.transform) Show(child.gameObject, depth + 1);
	}

	public static void Main()
	{
		Start();
		string line;
		while ((line = Console.ReadLine()) != null) Run(line);
		EngineHost.Quit();
	}
}
