// Stand-ins for the analytics and install-tracking plug-ins: they print what they are given.
using System;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
	public void StartSession () { Console.WriteLine ("[analytics] session started"); }
	public void LogScreen (string title) { Console.WriteLine ("[analytics] screen " + title); }

	/// <summary>
	/// Nothing is sent anywhere: the event is only printed, where the plug-in would send it to
	/// Google Analytics.
	/// </summary>
	public void LogEvent (string category, string action, string label, long value)
	{
		Console.WriteLine ("[analytics] event " + category + " / " + action + " / " + label + " / " + value);
	}
}

public static class Tapstream
{
	public class Config { }

	public static void Create (string accountName, string developerSecret, Config config)
	{
		Console.WriteLine ("[tapstream] tracking installs for " + accountName);
	}
}
