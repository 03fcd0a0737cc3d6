// The host's command loop: each line read is one thing the player does or asks to see.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Host
{
	public static void Start (int width, int height)
	{
		Screen.width = width;
		Screen.height = height;
		Scenes.Register ();
		Engine.LoadScene ("splash");
	}

	/// <summary>
	/// Parses with the invariant culture, so "0.5" reads the same under any locale; text that is
	/// not a number throws FormatException.
	/// </summary>
	static float Number (string s) { return float.Parse (s, CultureInfo.InvariantCulture); }

	// Runs one command. Input commands (key, keyup, touch, untouch, click, pause, resume) take one frame.
	public static void Execute (string line)
	{
		// Words may be split by any run of spaces; a blank line gives no words and does nothing.
		string[] w = line.Split (new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return;
		switch (w[0]) {
		// Returns instead of breaking, as labels and unknown words also do, so only the input
		// commands reach the Engine.Frame call at the end.
		case "wait": Engine.Run (Number (w[1])); return;
		// The word must be a KeyCode name such as Space, with the case as in the enum.
		case "key": Input.SetKey (Enum.Parse<KeyCode> (w[1]), true); break;
		case "keyup": Input.SetKey (Enum.Parse<KeyCode> (w[1]), false); break;
		case "touch": Input.SetTouch (Number (w[1]), Number (w[2])); break;
		case "untouch": Input.ReleaseTouch (); break;
		case "click": Click (w[1], w[2], w.Length > 3 ? w[3] : null); break;
		case "pause": Engine.SendToAll ("OnApplicationPause", true); break;
		case "resume": Engine.SendToAll ("OnApplicationPause", false); break;
		case "labels":
			foreach (var o in Engine.Objects.Where (o => o.activeInHierarchy)) {
				foreach (var label in o.GetComponents<UILabel> ()) Console.WriteLine (o.name + ": " + label.text);
				foreach (var image in o.GetComponents<UITexture> ().Where (t => t.mainTexture != null))
					Console.WriteLine (o.name + ": image " + image.mainTexture.width + "x" + image.mainTexture.height);
			}
			return;
		default: Console.WriteLine ("unknown command: " + w[0]); return;
		}
		Engine.Frame ();
	}

	// What an NGUI button does: calls the method on the scripts of the named active object.
	static void Click (string objectName, string method, string labelObject)
	{
		GameObject target = GameObject.Find (objectName);
		if (target == null) {
			Console.WriteLine ("no active object named " + objectName);
			return;
		}
		// With a third word, the one argument is that object's UILabel, or null when no active
		// object has that name or the object has no label.
		object[] args = labelObject == null ? new object[0] : new object[] { GameObject.Find (labelObject)?.GetComponent<UILabel> () };
		foreach (var script in target.GetComponents<MonoBehaviour> ()) {
			MethodInfo m = script.GetType ().GetMethod (method, BindingFlags.Public | BindingFlags.Instance);
			// Only the first script with a public instance method of that name and argument count
			// is called.
			if (m == null || m.GetParameters ().Length != args.Length) continue;
			try {
				m.Invoke (script, args);
			} catch (TargetInvocationException e) {
				// An exception thrown inside the method is printed and the command loop goes on.
				Console.WriteLine ("[exception] " + e.InnerException);
			}
			return;
		}
		Console.WriteLine ("no method " + method + " on " + objectName);
	}
}
