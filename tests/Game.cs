using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

// Drives the game as the example host builds and runs it.
public static class Game
{
	// The statics of the game and the stand-ins as a new process has them.
	static readonly Dictionary<FieldInfo, object> firstStatics;

	static Game ()
	{
		Environment.SetEnvironmentVariable ("GAME_DATA_PATH", Path.Combine (Path.GetTempPath (), "game-tests-" + Environment.ProcessId));
		firstStatics = new[] { typeof (gameController).Assembly, typeof (Engine).Assembly }
			.SelectMany (a => a.GetTypes ()).Where (t => !t.IsGenericTypeDefinition)
			.SelectMany (t => t.GetFields (BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			.Where (f => !f.IsInitOnly && !f.IsLiteral).ToDictionary (f => f, f => f.GetValue (null));
	}

	// A new start with the given stored preferences: the splash is skipped and "game" is loaded.
	public static string Start (Action prefs = null, string level = "game")
	{
		foreach (var f in firstStatics) f.Key.SetValue (null, f.Value);
		Engine.Reset ();
		PlayerPrefs.DeleteAll ();
		prefs?.Invoke ();
		return Capture (() => {
			Host.Start (1280, 720);
			if (level == "game") Engine.LoadScene ("game");
			Engine.Frame ();
		});
	}

	// Runs host commands and returns what they printed.
	public static string Do (params string[] commands)
	{
		return Capture (() => { foreach (string c in commands) Host.Execute (c); });
	}

	static string Capture (Action action)
	{
		TextWriter before = Console.Out;
		var output = new StringWriter ();
		Console.SetOut (output);
		try {
			action ();
		} finally {
			Console.SetOut (before);
		}
		Assert.DoesNotContain ("[exception]", output.ToString ());
		return output.ToString ();
	}

	public static T Get<T> (string objectName) { return Engine.Objects.First (o => o.name == objectName).GetComponent<T> (); }
	public static GameObject Obj (string objectName) { return Engine.Objects.First (o => o.name == objectName); }
	public static string Text (string labelName) { return Get<UILabel> (labelName).text; }
}
