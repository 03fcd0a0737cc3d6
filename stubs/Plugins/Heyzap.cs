// Stand-in for the Heyzap ads plug-in: each call prints a line. An interstitial tells its
// listener "show", and "hide" when it closes at the end of the next frame.
using System;
using UnityEngine;

public static class HeyzapAds
{
	public const int FLAG_NO_OPTIONS = 0;
	public static void start (string publisherId, int options) { Console.WriteLine ("[ads] started"); }
}

public static class HZInterstitialAd
{
	public delegate void AdDisplayListener (string adState, string adTag);
	static AdDisplayListener listener;
	static int framesLeft;

	public static void setDisplayListener (AdDisplayListener displayListener) { listener = displayListener; }

	public static void show ()
	{
		Console.WriteLine ("[ads] interstitial shown");
		listener?.Invoke ("show", "");
		framesLeft = 2;
		Engine.frameEnded += Close;
	}

	static void Close ()
	{
		if (--framesLeft > 0) return;
		Engine.frameEnded -= Close;
		Console.WriteLine ("[ads] interstitial closed");
		listener?.Invoke ("hide", "");
	}
}

public static class HZBannerAd
{
	public const string POSITION_BOTTOM = "bottom";
	public static void hide () { Console.WriteLine ("[ads] banner hidden"); }
	public static void destroy () { Console.WriteLine ("[ads] banner destroyed"); }
}

public static class HZBannerAdAndroid
{
	public static void show (string position) { Console.WriteLine ("[ads] banner shown at " + position); }
}
