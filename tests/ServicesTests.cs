/*
 * Covers sign-in, leaderboard, achievements, banner ads and interstitial ads, reading their
 * effects from the log lines the game prints and from PlayerPrefs. Each test seeds PlayerPrefs
 * through the Game.Start callback before the game reads them. Sign-in reports the current OS user,
 * so expected texts are built from Environment.UserName. The ad tests set admob_enabled and
 * interstital_frequency to switch ads on, and check that adsRemoved overrides both.
 */
using System;
using UnityEngine;
using Xunit;

public class ServicesTests
{
	[Fact]
	public void SignInShowsThePlayersNameAndSignOutTheButtons ()
	{
		Game.Start ();
		Assert.Contains ("[play games] signed in as " + Environment.UserName, Game.Do ("click GameController logIn"));
		Assert.False (Game.Obj ("login_menu").activeSelf || Game.Obj ("login_dead").activeSelf);
		Assert.True (Game.Obj ("user_menu").activeSelf);
		Assert.Equal (Environment.UserName, Game.Text ("username_dead"));
		Game.Do ("click GameController logOut");
		Assert.True (Game.Obj ("login_menu").activeSelf && !Game.Obj ("user_menu").activeSelf);
		Assert.False (PlayGameServices.isSignedIn ());
		// A stored LoggedIn flag makes the next start sign in by itself.
		Assert.Contains ("[play games] signed in", Game.Start (() => PlayerPrefs.SetInt ("LoggedIn", 1)));
	}

	[Fact]
	public void LeaderboardAndAchievementsShowWhenSignedInElseSignInStarts ()
	{
		Game.Start ();
		// Asking for achievements while signed out starts sign-in instead of showing them.
		Assert.Contains ("[play games] signed in", Game.Do ("click UIController showAchivements"));
		Game.PlayToDeadScreen ();
		string output = Game.Do ("click UIController showLeaderboard", "click UIController showAchivements");
		// The leaderboard line carries the player name and the score of the run that just ended.
		Assert.Contains ("[play games] leaderboard LEADERBOARD_ID: " + Environment.UserName + " " + gameController.getScore (), output);
		Assert.Contains ("[play games] achievements: ACHIEVEMENT_ID_FIRST_CRASH", output);
	}

	[Fact]
	public void BannerInPlayAndAnInterstitialThatStopsTimeAndSound ()
	{
		Game.Start (() => {
			PlayerPrefs.SetInt ("admob_enabled", 1);
			PlayerPrefs.SetInt ("interstital_frequency", 1);
		});
		string output = Game.Do ("click UIController restartGame", "wait 0.6");
		Assert.Contains ("[ads] banner shown at bottom", output);
		output = Game.DriveUntilCrash ();
		while (!output.Contains ("[ads] interstitial shown")) output += Game.Do ("wait 0.02");
		Assert.Contains ("[ads] banner hidden", output);
		// While the interstitial is open, time and audio are both paused; closing it restores
		// both.
		Assert.True (Time.timeScale == 0f && AudioListener.pause);
		Assert.Contains ("[ads] interstitial closed", Game.Do ("wait 0.02"));
		Assert.True (Time.timeScale == 1f && !AudioListener.pause);
	}

	[Fact]
	public void RemovedAdsWinOverTheAdSwitch ()
	{
		string output = Game.Start (() => {
			PlayerPrefs.SetInt ("admob_enabled", 1);
			PlayerPrefs.SetInt ("interstital_frequency", 1);
			PlayerPrefs.SetInt ("adsRemoved", 1);
		});
		Assert.Contains ("[ads] banner destroyed", output);
		output = Game.PlayToDeadScreen ();
		Assert.DoesNotContain ("[ads] banner shown", output);
		Assert.DoesNotContain ("[ads] interstitial", output);
	}

	[Fact]
	public void AnInterstitialComesEveryFrequencythDeath ()
	{
		Game.Start (() => {
			PlayerPrefs.SetInt ("admob_enabled", 1);
			PlayerPrefs.SetInt ("interstital_frequency", 2);
		});
		// With a frequency of 2, the first death shows no interstitial and the second one does.
		Assert.DoesNotContain ("[ads] interstitial shown", Game.PlayToDeadScreen ());
		Game.Do ("click UIController openMainMenu", "wait 1");
		Assert.Contains ("[ads] interstitial shown", Game.PlayToDeadScreen ());
	}
}
