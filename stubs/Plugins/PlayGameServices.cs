// Stand-in for the Google Play games plug-in: sign-in of the local player (named by the machine's
// user name), achievements and leaderboard scores kept for the session and printed.
using System;
using System.Collections.Generic;

public static class GPGManager
{
	public static event Action<string> authenticationSucceededEvent;
	public static event Action<string> authenticationFailedEvent;

	internal static void Succeeded (string playerId) { authenticationSucceededEvent?.Invoke (playerId); }
}

public class GPGPlayerInfo
{
	public string playerId;
	public string name;
}

public static class PlayGameServices
{
	static GPGPlayerInfo player;
	static readonly List<string> achievements = new List<string> ();
	static readonly Dictionary<string, long> scores = new Dictionary<string, long> ();

	public static void authenticate ()
	{
		// Sign-in always succeeds here and raises authenticationSucceededEvent before authenticate
		// returns; the Play games plug-in answers later, through its manager's events.
		player = new GPGPlayerInfo { playerId = "local", name = Environment.UserName };
		Console.WriteLine ("[play games] signed in as " + player.name);
		GPGManager.Succeeded (player.playerId);
	}

	public static void signOut ()
	{
		player = null;
		Console.WriteLine ("[play games] signed out");
	}

	public static bool isSignedIn () { return player != null; }
	public static GPGPlayerInfo getLocalPlayerInfo () { return player; }

	public static void unlockAchievement (string achievementId, bool showsCompletionNotification)
	{
		if (!achievements.Contains (achievementId)) achievements.Add (achievementId);
		Console.WriteLine ("[play games] achievement unlocked " + achievementId);
	}

	public static void submitScore (string leaderboardId, long score)
	{
		if (!scores.TryGetValue (leaderboardId, out long best) || score > best) scores[leaderboardId] = score;
		Console.WriteLine ("[play games] score " + score + " submitted to " + leaderboardId);
	}

	public static void showLeaderboard (string leaderboardId)
	{
		scores.TryGetValue (leaderboardId, out long best);
		Console.WriteLine ("[play games] leaderboard " + leaderboardId + ": " + player.name + " " + best);
	}

	public static void showAchievements ()
	{
		Console.WriteLine ("[play games] achievements: " + string.Join (", ", achievements));
	}
}
