// Engine stand-in (not Unity): rendering-side components kept as plain state, the camera, time,
// input, the application, the screen (a 480 x 800 phone), PlayerPrefs in a file, logging,
// Resources and WWW (a real HTTP(S) POST through the http_proxy / https_proxy settings).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	public class Material : Object
	{
		public Color color = Color.white;
		public Vector2 mainTextureOffset;
		public Material(string argName) { objectName = argName; }
		public Material(Material argSource) { objectName = argSource.name; color = argSource.color; mainTextureOffset = argSource.mainTextureOffset; }
		/// <summary>
		/// The property name is ignored and any name moves mainTextureOffset, whereas Unity sets
		/// the offset of the texture that name refers to.
		/// </summary>
		public void SetTextureOffset(string argProperty, Vector2 argOffset) { mainTextureOffset = argOffset; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		[SerializeField] private bool ownMaterial;
		// The first use gives this renderer a copy of its material of its own, as in Unity.
		public Material material {
			get {
				if (!ownMaterial && sharedMaterial != null) { sharedMaterial = new Material(sharedMaterial); ownMaterial = true; }
				return sharedMaterial;
			}
			set { sharedMaterial = value; ownMaterial = false; }
		}
	}
	public sealed class MeshRenderer : Renderer { }

	public sealed class TextMesh : Component
	{
		public string text = "";
	}

	public sealed class LineRenderer : Renderer
	{
		public Color startColor = Color.white, endColor = Color.white;
		public List<Vector3> points = new List<Vector3>();
		public void SetColors(Color argStart, Color argEnd) { startColor = argStart; endColor = argEnd; }
		public void SetVertexCount(int argCount) {
			while (points.Count < argCount) points.Add(Vector3.zero);
			if (points.Count > argCount) points.RemoveRange(argCount, points.Count - argCount);
		}
		public void SetPosition(int argIndex, Vector3 argPosition) { points[argIndex] = argPosition; }
	}

	// Plays for its duration in game time.
	public sealed class ParticleSystem : Component
	{
		public float duration = 1f;
		[SerializeField] private float endTime = -1f;
		/// <summary>
		/// Looping and particle lifetimes are not modelled: isPlaying turns false once duration has
		/// passed, while in Unity a looping system keeps playing until it is stopped.
		/// </summary>
		public void Play() { endTime = Time.time + duration; }
		public bool isPlaying { get { return Time.time < endTime; } }
	}

	public sealed class AudioClip : Object
	{
		public float length;
		public AudioClip(string argName, float argLength) { objectName = argName; length = argLength; }
	}
	public sealed class AudioSource : Component
	{
		public AudioClip clip;
		public int timesPlayed;
		/// <summary>
		/// Only counts the call: no sound plays and the clip is never read, unlike Unity's
		/// AudioSource.
		/// </summary>
		public void Play() { timesPlayed++; }
	}

	/// <summary>
	/// An orthographic camera: orthographicSize is half the view's height in world units.
	/// </summary>
	public sealed class Camera : Component
	{
		public float orthographicSize = 5f;
		public Rect rect = new Rect(0, 0, 1, 1);
		public static Camera main {
			get {
				foreach (GameObject go in Runtime.objects) {
					if (go.tag == "MainCamera" && go.activeInHierarchy && go.camera != null) return go.camera;
				}
				return null;
			}
		}
		float PixelWidth { get { return Screen.width * rect.width; } }
		float PixelHeight { get { return Screen.height * rect.height; } }
		public Vector3 ScreenToViewportPoint(Vector3 argPos) {
			return new Vector3((argPos.x - rect.x * Screen.width) / PixelWidth, (argPos.y - rect.y * Screen.height) / PixelHeight, argPos.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 argPos) {
			float halfH = orthographicSize, halfW = orthographicSize * PixelWidth / PixelHeight;
			Vector3 local = new Vector3((argPos.x * 2 - 1) * halfW, (argPos.y * 2 - 1) * halfH, argPos.z);
			return transform.rotation * local + transform.position;
		}
		public Vector3 ScreenToWorldPoint(Vector3 argPos) { return ViewportToWorldPoint(ScreenToViewportPoint(argPos)); }
		public Vector3 WorldToScreenPoint(Vector3 argPos) {
			Vector3 local = Quaternion.Inverse(transform.rotation) * (argPos - transform.position);
			float halfH = orthographicSize, halfW = orthographicSize * PixelWidth / PixelHeight;
			return new Vector3(rect.x * Screen.width + (local.x / halfW + 1) / 2 * PixelWidth, rect.y * Screen.height + (local.y / halfH + 1) / 2 * PixelHeight, local.z);
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float timeScale = 1f;
		public static float realtimeSinceStartup { get; internal set; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode { None = 0, Escape = 27 }
	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		internal static Touch[] touches = new Touch[0];
		internal static List<KeyCode> keysUp = new List<KeyCode>();
		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int argIndex) { return touches[argIndex]; }
		public static bool GetKeyUp(KeyCode argKey) { return keysUp.Contains(argKey); }
		public static Vector3 mousePosition { get { return touches.Length > 0 ? (Vector3)touches[0].position : Vector3.zero; } }
	}

	public enum RuntimePlatform { Android = 11 }
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
	public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

	public static class Application
	{
		/// <summary>
		/// Both are fixed values here, whereas Unity reports the device's actual platform and
		/// network state.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static string loadedLevelName { get; internal set; }
		// Set by Quit: the host ends its run.
		public static bool hasQuit { get; internal set; }
		public static void LoadLevel(string argName) { Runtime.LoadLevel(argName); }
		// The phone would open the link; here it is printed.
		public static void OpenURL(string argUrl) { Console.WriteLine("[OpenURL] " + argUrl); }
		public static void Quit() { hasQuit = true; Console.WriteLine("[Application.Quit]"); }
	}

	public struct Resolution { public int width, height; }
	public static class Screen
	{
		public static int width { get { return 480; } }
		public static int height { get { return 800; } }
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
	}

	public static class SystemInfo
	{
		/// <summary>
		/// Fixed strings, not the device's own details as in Unity.
		/// </summary>
		public static string deviceName { get { return "Stand-in Phone"; } }
		public static string deviceModel { get { return "Stand-in Model 480x800"; } }
		public static string operatingSystem { get { return "Android OS 4.2.2 (stand-in)"; } }
		public static DeviceType deviceType { get { return DeviceType.Handheld; } }
	}

	public static class Debug
	{
		public static void Log(object argMessage) { Console.WriteLine(argMessage); }
		public static void LogError(object argMessage) { Console.WriteLine("[Error] " + argMessage); }
	}

	/// <summary>
	/// Loads a placeholder shipped under Resources/ (a file named after the asset, any extension):
	/// materials only, named after their file. Null when absent.
	/// </summary>
	public static class Resources
	{
		public static Object Load(string argPath, Type argType) {
			string dir = Path.Combine(Folder(), Path.GetDirectoryName(argPath) ?? "");
			if (argType != typeof(Material) || !Directory.Exists(dir)) return null;
			string file = Directory.GetFiles(dir, Path.GetFileName(argPath) + ".*").FirstOrDefault();
			// The file's content is never read, so each call gives a new white material with no
			// offset, where Unity loads the saved material asset.
			return file == null ? null : new Material(Path.GetFileName(argPath));
		}
		// The Resources folder next to the working directory or above it.
		static string Folder() {
			for (DirectoryInfo d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent) {
				if (Directory.Exists(Path.Combine(d.FullName, "Resources"))) return Path.Combine(d.FullName, "Resources");
			}
			return "Resources";
		}
	}

	/// <summary>
	/// Key/value settings kept in a file: PlayerPrefs.txt in the working directory, or the path in
	/// the environment variable UNITY_PLAYERPREFS. Read at first use, written by Save.
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs;

		static string FilePath {
			get { return Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") ?? "PlayerPrefs.txt"; }
		}
		static Dictionary<string, object> Prefs {
			get {
				if (prefs == null) {
					prefs = new Dictionary<string, object>();
					if (File.Exists(FilePath)) {
						foreach (string line in File.ReadAllLines(FilePath)) {
							string[] p = line.Split('\t');
							if (p.Length != 3) continue;
							string key = Uri.UnescapeDataString(p[1]), value = Uri.UnescapeDataString(p[2]);
							prefs[key] = p[0] == "int" ? int.Parse(value, CultureInfo.InvariantCulture)
								: p[0] == "float" ? (object)float.Parse(value, CultureInfo.InvariantCulture) : value;
						}
					}
				}
				return prefs;
			}
		}
		static T Get<T>(string argKey, T argDefault) {
			object v;
			return Prefs.TryGetValue(argKey, out v) && v is T ? (T)v : argDefault;
		}
		public static void SetInt(string argKey, int argValue) { Prefs[argKey] = argValue; }
		public static void SetFloat(string argKey, float argValue) { Prefs[argKey] = argValue; }
		public static void SetString(string argKey, string argValue) { Prefs[argKey] = argValue; }
		public static int GetInt(string argKey, int argDefault = 0) { return Get(argKey, argDefault); }
		public static float GetFloat(string argKey, float argDefault = 0f) { return Get(argKey, argDefault); }
		public static string GetString(string argKey, string argDefault = "") { return Get(argKey, argDefault); }
		public static bool HasKey(string argKey) { return Prefs.ContainsKey(argKey); }
		public static void DeleteKey(string argKey) { Prefs.Remove(argKey); }
		public static void DeleteAll() { Prefs.Clear(); }
		public static void Save() {
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in Prefs) {
				string type = kv.Value is int ? "int" : kv.Value is float ? "float" : "string";
				string value = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				sb.Append(type).Append('\t').Append(Uri.EscapeDataString(kv.Key)).Append('\t').Append(Uri.EscapeDataString(value)).Append('\n');
			}
			File.WriteAllText(FilePath, sb.ToString());
		}
		// Forgets what was read, so the file is read again at next use (a new run of the game).
		internal static void Reload() { prefs = null; }
	}

	public sealed class WWWForm
	{
		internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string argName, string argValue) { fields.Add(new KeyValuePair<string, string>(argName, argValue)); }
		public void AddField(string argName, int argValue) { AddField(argName, argValue.ToString(CultureInfo.InvariantCulture)); }
	}

	/// <summary>
	/// A form POST, sent through the system proxy settings (http_proxy, https_proxy) and done before the next frame.
	/// </summary>
	public sealed class WWW
	{
		static HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		public string text { get; private set; }
		public string error { get; private set; }
		public bool isDone { get; private set; }

		public WWW(string argUrl, WWWForm argForm) {
			text = "";
			try {
				// The constructor blocks until the response arrives or the 10-second timeout runs
				// out, so isDone is already true when it returns; Unity's WWW finishes over later
				// frames.
				HttpResponseMessage response = client.PostAsync(argUrl, new FormUrlEncodedContent(argForm.fields)).Result;
				text = response.Content.ReadAsStringAsync().Result;
				if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			} catch (Exception e) {
				error = (e.InnerException ?? e).Message;
			}
			isDone = true;
		}
	}
}
