// Stand-in for the Unity engine's services: time, input, screen, stored preferences, application,
// logging, the device (vibration, URLs) and the engine attributes. Device actions print a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float timeScale { get; set; } = 1f;
	}

	public enum KeyCode { None, Escape, UpArrow, DownArrow }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position, deltaPosition;
		public float deltaTime;
		public TouchPhase phase;
	}

	// The host says which keys are held and where one finger touches; the edges (key down, key up,
	// touch began and ended) hold for the one frame they happen in.
	public static class Input
	{
		static HashSet<KeyCode> held = new HashSet<KeyCode> (), wasHeld = new HashSet<KeyCode> ();
		static HashSet<KeyCode> down = new HashSet<KeyCode> (), up = new HashSet<KeyCode> ();
		static Vector2? finger;
		static Touch? touch;

		public static void SetKey (KeyCode key, bool isHeld) { if (isHeld) held.Add (key); else held.Remove (key); }
		public static void SetTouch (float x, float y) { finger = new Vector2 (x, y); }
		public static void ReleaseTouch () { finger = null; }

		internal static void Clear ()
		{
			held.Clear (); wasHeld.Clear (); down.Clear (); up.Clear ();
			finger = null; touch = null;
		}

		internal static void NextFrame ()
		{
			down = new HashSet<KeyCode> (held.Except (wasHeld));
			up = new HashSet<KeyCode> (wasHeld.Except (held));
			wasHeld = new HashSet<KeyCode> (held);
			if (touch?.phase == TouchPhase.Ended) touch = null;
			Touch t = touch ?? new Touch { phase = TouchPhase.Began, position = finger ?? Vector2.zero };
			t.deltaTime = Engine.FrameTime;
			t.deltaPosition = Vector2.zero;
			if (finger.HasValue && touch.HasValue) {
				t.deltaPosition = finger.Value - t.position;
				t.position = finger.Value;
				t.phase = t.deltaPosition.x == 0 && t.deltaPosition.y == 0 ? TouchPhase.Stationary : TouchPhase.Moved;
			} else if (!finger.HasValue) {
				t.phase = TouchPhase.Ended;
			}
			touch = finger.HasValue || touch.HasValue ? t : (Touch?)null;
		}

		public static int touchCount { get { return touch.HasValue ? 1 : 0; } }
		/// <summary>
		/// The index is ignored and at most one touch exists here; Unity returns the touch at that
		/// index.
		/// </summary>
		public static Touch GetTouch (int index) { return touch.Value; }
		public static bool GetKey (KeyCode key) { return held.Contains (key); }
		public static bool GetKeyDown (KeyCode key) { return down.Contains (key); }
		public static bool GetKeyUp (KeyCode key) { return up.Contains (key); }

		// "Cancel" is the Escape key, the phone's back key.
		public static bool GetButtonUp (string buttonName) { return buttonName == "Cancel" && up.Contains (KeyCode.Escape); }
	}

	public static class Screen
	{
		/// <summary>
		/// Width and height are settable here and start at 1280 by 720; in Unity they are read-only
		/// and give the real screen size.
		/// </summary>
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine (Application.persistentDataPath, "playerprefs.json"); } }

		static Dictionary<string, string> Values
		{
			get {
				if (values == null || loadedFrom != FilePath) {
					loadedFrom = FilePath;
					values = File.Exists (FilePath)
						? JsonSerializer.Deserialize<Dictionary<string, string>> (File.ReadAllText (FilePath))
						: new Dictionary<string, string> ();
				}
				return values;
			}
		}

		/// <summary>
		/// Every set writes the whole file at once; Unity keeps changes in memory until Save or a
		/// normal quit.
		/// </summary>
		static void Set (string key, string value) { Values[key] = value; Save (); }

		static string Get (string key, char type)
		{
			return Values.TryGetValue (key, out string v) && v[0] == type ? v.Substring (2) : null;
		}

		public static void Save () { File.WriteAllText (FilePath, JsonSerializer.Serialize (Values)); }
		public static bool HasKey (string key) { return Values.ContainsKey (key); }
		public static void DeleteAll () { Values.Clear (); Save (); }
		public static void SetInt (string key, int value) { Set (key, "i:" + value.ToString (CultureInfo.InvariantCulture)); }
		public static void SetFloat (string key, float value) { Set (key, "f:" + value.ToString ("R", CultureInfo.InvariantCulture)); }
		public static void SetString (string key, string value) { Set (key, "s:" + value); }
		public static int GetInt (string key, int defaultValue = 0) { string v = Get (key, 'i'); return v == null ? defaultValue : int.Parse (v, CultureInfo.InvariantCulture); }
		public static float GetFloat (string key, float defaultValue = 0f) { string v = Get (key, 'f'); return v == null ? defaultValue : float.Parse (v, CultureInfo.InvariantCulture); }
		public static string GetString (string key, string defaultValue = "") { return Get (key, 's') ?? defaultValue; }
	}

	public enum RuntimePlatform { OSXEditor, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }

	public enum SystemLanguage
	{
		Arabic, Chinese, Czech, Danish, Dutch, English, Finnish, French, German, Greek, Hungarian, Italian,
		Japanese, Korean, Norwegian, Polish, Portuguese, Romanian, Russian, Spanish, Swedish, Turkish, Ukrainian, Unknown
	}

	public static class Application
	{
		static readonly string[] languageCodes = {
			"ar", "zh", "cs", "da", "nl", "en", "fi", "fr", "de", "el", "hu", "it",
			"ja", "ko", "no", "pl", "pt", "ro", "ru", "es", "sv", "tr", "uk"
		};

		/// <summary>
		/// Always Android here, whatever the machine; Unity gives the platform actually running.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static int targetFrameRate { get; set; }

		// The language of the process's culture, else of its locale (LC_ALL, LANG).
		public static SystemLanguage systemLanguage
		{
			get {
				string name = CultureInfo.CurrentUICulture.Name;
				if (name == "") name = Environment.GetEnvironmentVariable ("LC_ALL") ?? Environment.GetEnvironmentVariable ("LANG") ?? "";
				int i = Array.IndexOf (languageCodes, name.Length >= 2 ? name.Substring (0, 2).ToLowerInvariant () : "");
				return i < 0 ? SystemLanguage.Unknown : (SystemLanguage)i;
			}
		}

		// GAME_DATA_PATH names the folder; else one under the user's local application data.
		public static string persistentDataPath
		{
			get {
				string path = Environment.GetEnvironmentVariable ("GAME_DATA_PATH");
				if (string.IsNullOrEmpty (path))
					path = Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData), "drivinggame");
				Directory.CreateDirectory (path);
				return path;
			}
		}

		public static void LoadLevel (string name) { Engine.LoadLevelAtEndOfFrame (name); }
		/// <summary>
		/// Only prints the address; Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL (string url) { Console.WriteLine ("[open url] " + url); }
	}

	public static class QualitySettings
	{
		static int level;
		public static int GetQualityLevel () { return level; }
		public static void SetQualityLevel (int index) { level = index; }
	}

	public static class Handheld
	{
		/// <summary>
		/// Prints a line instead of vibrating the device as Unity does.
		/// </summary>
		public static void Vibrate () { Console.WriteLine ("[vibrate]"); }
	}

	public static class Debug
	{
		public static void Log (object message) { Console.WriteLine (message); }
		public static void LogError (object message) { Console.WriteLine ("[error] " + message); }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	[AttributeUsage (AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu (string menuName) { }
	}

	[AttributeUsage (AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public RequireComponent (Type type) { }
	}

	[AttributeUsage (AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }
}

namespace UnityEngine.Serialization
{
	[AttributeUsage (AttributeTargets.Field)]
	public sealed class FormerlySerializedAsAttribute : Attribute
	{
		public FormerlySerializedAsAttribute (string oldName) { }
	}
}
