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
	// The statics of the game and the stand-ins as a new process has them; collections start empty.
	static readonly Dictionary<FieldInfo, object> firstStatics;
	static readonly List<object> collections;

	// The settings requests go to this port on this machine, where a test may start the server.
	public static readonly int ProxyPort;

	static Game ()
	{
		Environment.SetEnvironmentVariable ("GAME_DATA_PATH", Path.Combine (Path.GetTempPath (), "game-tests-" + Environment.ProcessId));
		var free = new System.Net.Sockets.TcpListener (System.Net.IPAddress.Loopback, 0);
		free.Start ();
		ProxyPort = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
		free.Stop ();
		Environment.SetEnvironmentVariable ("HTTP_PROXY", "http://127.0.0.1:" + ProxyPort);
		var statics = new[] { typeof (gameController).Assembly, typeof (Engine).Assembly }
			.SelectMany (a => a.GetTypes ()).Where (t => !t.IsGenericTypeDefinition)
			.SelectMany (t => t.GetFields (BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			.Where (f => !f.IsLiteral).ToList ();
		firstStatics = statics.Where (f => !f.IsInitOnly).ToDictionary (f => f, f => f.GetValue (null));
		collections = statics.Select (f => f.GetValue (null)).Where (v => v?.GetType ().Namespace == "System.Collections.Generic").ToList ();
	}

	// A new start with the given stored preferences: the splash is skipped and "game" is loaded.
	public static string Start (Action prefs = null, string level = "game", int width = 1280, int height = 720)
	{
		foreach (var f in firstStatics) f.Key.SetValue (null, f.Value);
		foreach (var c in collections) c.GetType ().GetMethod ("Clear", Type.EmptyTypes).Invoke (c, null);
		Engine.Reset ();
		PlayerPrefs.DeleteAll ();
		UnityEngine.Random.seed = 1;
		prefs?.Invoke ();
		return Capture (() => {
			Host.Start (width, height);
			if (level == "game") Engine.LoadScene ("game");
			Engine.Frame ();
		});
	}

	// Runs host commands and returns what they printed.
	public static string Do (params string[] commands)
	{
		return Capture (() => { foreach (string c in commands) Host.Execute (c); });
	}

	public static string Capture (Action action)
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

	// Drives with the gas held until the car crashes; returns what was printed.
	public static string DriveUntilCrash ()
	{
		string output = Do ("key UpArrow");
		for (int i = 0; i < 600 && !gameController.dead; i++) output += Do ("wait 0.1");
		Assert.True (gameController.dead, "no crash in 60 s of driving");
		return output + Do ("keyup UpArrow");
	}

	// A run from the menu to the dead screen, with the coins counted in.
	public static string PlayToDeadScreen ()
	{
		string output = Do ("click UIController restartGame", "wait 0.6") + DriveUntilCrash ();
		return output + Do ("wait 4");
	}

	public static object Field (object o, string name)
	{
		return o.GetType ().GetField (name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue (o);
	}

	public static T Get<T> (string objectName) { return Obj (objectName).GetComponent<T> (); }
	public static GameObject Obj (string objectName) { return Engine.Objects.First (o => o.name == objectName); }
	public static string Text (string labelName) { return Get<UILabel> (labelName).text; }
}
