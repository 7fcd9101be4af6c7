// Stand-in for the Unity engine's value types, components and services that src/ calls. What a player would
// see or hear that no Text holds (a sound, a URL opened, a vibration, an animation, what OnGUI draws) is printed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;

namespace UnityEngine
{
	/// <summary>
	/// Structs and components are plain field holders, while the static classes keep their state
	/// (preferences, reachability, the last GUI label, screen size) for the whole process, so a
	/// host that starts several runs in one process has to reset that state itself.
	/// </summary>
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero { get { return new Vector2(0, 0); } }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y); }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	}

	public struct Quaternion { }

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public static class ColorUtility
	{
		// Reads #RGB, #RGBA, #RRGGBB and #RRGGBBAA.
		public static bool TryParseHtmlString(string htmlString, out Color color)
		{
			color = new Color();
			// Only the # forms are read, so a colour name such as red gives false in this stub,
			// unlike Unity, which also accepts a set of colour names.
			if (htmlString == null || !htmlString.StartsWith("#")) return false;
			string hex = htmlString.Substring(1);
			if (hex.Length == 3 || hex.Length == 4) hex = string.Concat(Array.ConvertAll(hex.ToCharArray(), c => new string(c, 2)));
			if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, null, out uint v)) return false;
			if (hex.Length == 6) v = v << 8 | 0xFF;
			color = new Color((v >> 24) / 255f, (v >> 16 & 0xFF) / 255f, (v >> 8 & 0xFF) / 255f, (v & 0xFF) / 255f);
			return true;
		}
	}

	public static class Mathf
	{
		public static float PingPong(float t, float length)
		{
			float r = t - (float)Math.Floor(t / (length * 2)) * length * 2;
			return length - Math.Abs(r - length);
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
	}

	// Preferences are kept in memory for the run.
	public static class PlayerPrefs
	{
		internal static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
		public static int GetInt(string key, int defaultValue = 0) { return prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static void SetInt(string key, int value) { prefs[key] = value; }
		public static string GetString(string key, string defaultValue = "") { return prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void SetString(string key, string value) { prefs[key] = value; }
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum RuntimePlatform { LinuxPlayer = 13, Android = 11, IPhonePlayer = 8 }

	public static class Application
	{
		/// <summary>Set by the host; a new run is online.</summary>
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;

		/// <summary>The folder named by the setting PERSISTENT_DATA_PATH, else one in the temp folder.</summary>
		public static string persistentDataPath
		{
			get { return Directory.CreateDirectory(Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ?? Path.Combine(Path.GetTempPath(), "unity-persistent")).FullName; }
		}

		public static void OpenURL(string url) { Console.WriteLine("[open url] " + url); }
	}

	public static class Screen
	{
		public static int width = 1080, height = 1920;
	}

	public class Camera
	{
		public static Camera main = new Camera();
		// The world is laid out in screen pixels, the origin at the bottom left.
		public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
	}

	public static class Handheld
	{
		public static void Vibrate() { Console.WriteLine("[vibrate]"); }
	}

	public class Sprite : Object
	{
		/// <summary>
		/// The rect and pivot are ignored and the sprite only takes the texture's name, whereas
		/// Unity builds the sprite from that part of the texture around that pivot.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { name = texture.name }; }
	}

	public class Texture2D : Object
	{
		public int width, height;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class AudioClip : Object { }

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
	}

	public class SpriteRenderer : Component
	{
		public Sprite sprite;
	}

	public class Collision2D
	{
		public GameObject gameObject;
	}

	public class CanvasGroup : Component
	{
		public float alpha = 1f;
	}

	public class AudioSource : Component
	{
		public AudioClip clip;
		public bool loop, playOnAwake, isPlaying;
		public float volume = 1f;
		public void Play() { isPlaying = true; Console.WriteLine("[sound] play " + clip); }
		public void Stop() { if (isPlaying) Console.WriteLine("[sound] stop " + clip); isPlaying = false; }
	}

	public class Animator : Component
	{
		public void Play(string stateName) { Console.WriteLine("[animation] " + name + " plays " + stateName); }
	}

	public class GUIStyle
	{
		public int fontSize;
	}

	public class GUISkin
	{
		public GUIStyle label = new GUIStyle(), button = new GUIStyle();
	}

	// Draws nothing: a label is printed when its text changes.
	public static class GUI
	{
		public static GUISkin skin = new GUISkin();
		internal static string lastLabel;
		public static void Label(Rect position, string text) { if (text != lastLabel) Console.WriteLine("[gui] " + text); lastLabel = text; }
		/// <summary>
		/// Always returns false, so code that runs on a click of an OnGUI button never runs here,
		/// unlike Unity, where Button returns true on the frame the button is clicked.
		/// </summary>
		public static bool Button(Rect position, string text) { Label(position, text); return false; }
	}

	// A real HTTP GET (through the proxy that http_proxy names, if any); the response is there when the
	// routine that yields it resumes.
	public class WWW
	{
		public string text = string.Empty, error;

		/// <summary>
		/// The constructor blocks until the reply arrives or ten seconds pass, unlike Unity's WWW,
		/// which returns at once and fills in text and error later.
		/// </summary>
		public WWW(string url)
		{
			string proxy = Environment.GetEnvironmentVariable("http_proxy");
			var handler = new HttpClientHandler { UseProxy = !string.IsNullOrEmpty(proxy), Proxy = string.IsNullOrEmpty(proxy) ? null : new WebProxy(proxy) };
			using (var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) })
			{
				try
				{
					HttpResponseMessage response = client.GetAsync(url).Result;
					text = response.Content.ReadAsStringAsync().Result;
					if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
				catch (Exception e) { error = e.GetBaseException().Message; }
			}
		}
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void RemoveAllListeners() { listeners.Clear(); }
		public void Invoke() { foreach (UnityAction call in listeners.ToArray()) call(); }
	}
}

namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text = string.Empty;
		public Color color = new Color(0, 0, 0);
	}

	public class Image : Component
	{
		public Sprite sprite;
		public Color color = new Color(1, 1, 1);
		public float fillAmount = 1f;
	}

	public class Button : Component
	{
		public class ButtonClickedEvent : Events.UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}
}
