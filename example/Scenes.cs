/*
 * Builds the objects of each scene the scripts load, as builder callbacks that the engine stub
 * runs when a scene is loaded; the order of registration gives the build indices, so MainMenuHome
 * is 0. Add attaches a script and asks Make for a value for each public instance field. Make picks
 * by field type and name, mostly creating a child object named after the field, and returns null
 * for fields left to their own initializers. The fields are set during the build, before Awake
 * runs.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scenes that the scripts load, built from the real components of src/. Public fields are filled as
/// the engine's inspector would: an object for each field, named after the field.
/// </summary>
public static class Scenes
{
	static bool registered;

	public static void Register()
	{
		// RegisterScene appends, so without this flag a second call would add every scene again.
		if (registered) return;
		registered = true;
		EngineHost.RegisterScene("MainMenuHome", () =>
		{
			GameObject managers = new GameObject("Managers");
			Add<DataPreferance>(managers);
			Add<ScoreServerManager>(managers);
			Add<SoundManagerGame>(managers);
			Add<AdsScriptUnity>(managers);
			Add<ElmevoOneSignal>(managers);
		});
		EngineHost.RegisterScene("FacebookTransition", () => Add<ElmevoFacebookTrans>(new GameObject("FacebookTrans")));
		EngineHost.RegisterScene("FaceBookLedBoard", () => Add<ElmevoFacebookLedBoard>(new GameObject("FacebookLedBoard")));
		EngineHost.RegisterScene("ElmevoLoadingScene", () => Add<ElmevoLoadingManager>(new GameObject("LoadingManager")));
		EngineHost.RegisterScene("ElmevoToastScene", () => Add<ElmevoToastManager>(new GameObject("ToastManager")));
		EngineHost.RegisterScene("ElmevoDialogScene", () => Add<ElmevoDialogManager>(new GameObject("DialogManager")));
		EngineHost.RegisterScene("ElmevoInterimScene", () => Add<ElmevoInterimManager>(new GameObject("InterimManager")));
		EngineHost.RegisterScene("Game", () =>
		{
			GameObject player = new GameObject("player") { tag = "Player" };
			player.AddComponent<Rigidbody2D>();
			player.AddComponent<SpriteRenderer>();
			Add<PlayerManager>(player);
			Add<ScoreAndCoinManager>(new GameObject("ScoreAndCoinManager"));
			Add<EnergyBar>(new GameObject("EnergyBar"));
			// The panel that Make created is hidden, so the pause menu starts closed until
			// OpenPauseMenuPanel shows it.
			Add<PauseMenuManager>(new GameObject("PauseMenuManager")).pauseMenuPanel.SetActive(false);
		});
	}

	static T Add<T>(GameObject host) where T : MonoBehaviour, new()
	{
		T script = host.AddComponent<T>();
		foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			object value = Make(field.FieldType, field.Name, host);
			if (value != null) field.SetValue(script, value);
		}
		return script;
	}

	static object Make(Type type, string name, GameObject host)
	{
		if (type == typeof(Sprite)) return new Sprite { name = name };
		if (type == typeof(AudioClip)) return new AudioClip { name = name };
		// Five children named after the field plus 1 to 5; for example, a field x gives x1 to x5,
		// each with a Button and an Image.
		if (type == typeof(Button[])) return Enumerable.Range(1, 5).Select(i => Child(host, name + i, typeof(Button), typeof(Image)).GetComponent<Button>()).ToArray();
		if (name == "player") return host;
		// A prefab is in no scene, so Find and show miss it and its scripts get no frames until it
		// is instantiated.
		if (name.StartsWith("expoEffect")) return EngineHost.Prefab(name);
		if (name == "PanelScoreEntry")
		{
			GameObject entry = EngineHost.Prefab(name);
			Child(entry, "FriendName", typeof(Text));
			Child(entry, "FriendScore", typeof(Text));
			Child(entry, "FriendImage", typeof(Image));
			return entry;
		}
		if (name == "textPromo") return Child(host, name, typeof(Text));
		if (type == typeof(GameObject) || type == typeof(Transform)) return Member(Child(host, name), type);
		// These two buttons also get a CanvasGroup; any other Button field falls through to the
		// general rule below and gets only a Button.
		if (type == typeof(Button) && (name == "btnFBLogin2" || name == "btnInviteFriends")) return Child(host, name, typeof(Button), typeof(CanvasGroup)).GetComponent<Button>();
		if (type == typeof(CanvasGroup)) return Child(host, name, typeof(CanvasGroup), typeof(Image)).GetComponent<CanvasGroup>();
		// Any other component type gets a child that carries it; non-component fields such as
		// strings or numbers end at null.
		if (typeof(Component).IsAssignableFrom(type)) return Member(Child(host, name, type), type);
		return null;
	}

	static object Member(GameObject go, Type type)
	{
		return type == typeof(GameObject) ? go : go.GetComponent(type);
	}

	static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		// AddComponent<T> takes its type as a generic argument, so a Type known only at run time
		// needs MakeGenericMethod.
		foreach (Type t in components) typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(t).Invoke(go, null);
		return go;
	}
}
