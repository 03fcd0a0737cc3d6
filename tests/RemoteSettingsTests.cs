/*
 * Runs the game against a local settings server and checks three things: the settings it returns
 * are stored, they switch on the rating and sharing bonuses, and they drive the start-menu and
 * dead-screen ads. WithServer wraps each run between starting and stopping the server.
 * StartWithServer serves files from the test output folder and waits a tenth of a second after
 * start so the settings request can finish. The last test covers the fallback path, where there is
 * no server or the reply is not JSON: stored settings must survive, and the bonuses and start ad
 * stay off.
 */
using System;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class RemoteSettingsTests
{
	/// <summary>
	/// Starts a server on the game's proxy port that serves the given folder, runs the scenario and
	/// returns its output. The finally block stops the server even if the scenario throws, so the
	/// port is free for the next test.
	/// </summary>
	static string WithServer (string folder, Func<string> play)
	{
		var server = new SettingsServer (Game.ProxyPort, folder);
		server.Start ();
		try {
			return play ();
		} finally {
			server.Stop ();
		}
	}

	static string StartWithServer ()
	{
		return WithServer (AppContext.BaseDirectory, () => Game.Start () + Game.Do ("wait 0.1"));
	}

	[Fact]
	public void TheSettingsFromTheServerAreStoredAndEnableTheBonuses ()
	{
		string output = StartWithServer ();
		// The platform is posted as a form field with the settings request made at start.
		Assert.Contains ("POST http://settings.example/loopdrive/settings.php platform=Android", output);
		Assert.Equal ("android-banner-from-server", settings.admob_android_banner_id);
		Assert.Equal ("ios-interstitial-from-server", PlayerPrefs.GetString ("interstital_ios_id"));
		// Both ints are compared as one array so a failure shows the pair: ads switched on and an
		// interstitial every third death.
		Assert.Equal (new[] { 1, 3 }, new[] { PlayerPrefs.GetInt ("admob_enabled"), PlayerPrefs.GetInt ("interstital_frequency") });
		Assert.True (WebSettings.bonusEnabled);
		Assert.True (Game.Obj ("rate_bonus_button").activeSelf && Game.Obj ("share_bonus_button").activeSelf);
		// Once the server values have enabled ads, restarting a run brings up the banner.
		Assert.Contains ("[ads] banner shown", Game.Do ("click UIController restartGame", "wait 0.6"));
	}

	[Fact]
	public void TheStartAdShowsOnTheMenuAndOpensItsUrl ()
	{
		StartWithServer ();
		Game.Do ("wait 0.6");
		var image = Game.Get<UITexture> ("entrance_ad_image");
		Assert.True (image.gameObject.activeInHierarchy);
		// The 4 by 2 size tells the start ad image apart from the 2 by 4 end ad image checked in
		// the next test.
		Assert.Equal (new[] { 4, 2 }, new[] { image.mainTexture.width, image.mainTexture.height });
		Assert.Equal (Vector3.one, Game.Obj ("EntranceAd").transform.localScale);
		Assert.Contains ("[open url] http://settings.example/loopdrive/start_ad_target", Game.Do ("click EntranceAd openUrl"));
		Game.Do ("click EntranceAd close", "wait 0.6");
		// The panel is hidden by scaling it to zero rather than deactivating it, so scale is what
		// is checked after close.
		Assert.Equal (Vector3.zero, Game.Obj ("EntranceAd").transform.localScale);
	}

	[Fact]
	public void TheEndAdShowsOnTheDeadScreenAndOpensItsUrl ()
	{
		StartWithServer ();
		var ad = Game.Get<UITexture> ("dead_ad");
		Assert.False (ad.gameObject.activeInHierarchy);
		Game.PlayToDeadScreen ();
		Assert.True (ad.gameObject.activeInHierarchy);
		Assert.Equal (new[] { 2, 4 }, new[] { ad.mainTexture.width, ad.mainTexture.height });
		Assert.Contains ("[open url] http://settings.example/loopdrive/end_ad_target", Game.Do ("click UIController openDeadAd"));
	}

	[Fact]
	public void ReturningFromRatingOrSharingPaysItsBonusOnce ()
	{
		StartWithServer ();
		Game.PlayToDeadScreen ();
		int coins = ObscuredPrefs.GetInt ("totalCoins");
		Game.Do ("click ShareCamera Share", "pause", "resume");
		// Returning from sharing, seen as a pause then a resume, pays 100 coins and hides the
		// share bonus button.
		Assert.Equal (coins + 100, ObscuredPrefs.GetInt ("totalCoins"));
		Assert.False (Game.Obj ("share_bonus_button").activeSelf);
		Game.Do ("click UIController goRatingMenu", "pause", "resume", "click ShareCamera Share", "pause", "resume");
		// The rating return and the second share return together add 150, giving 250 over the
		// starting total.
		Assert.Equal (coins + 250, ObscuredPrefs.GetInt ("totalCoins"));
		Assert.Equal (new[] { 1, 1 }, new[] { PlayerPrefs.GetInt ("ratedBonus"), PlayerPrefs.GetInt ("rated") });
		Assert.False (Game.Obj ("rate_bonus_button").activeSelf);
		Game.Do ("click UIController goRatingMenu", "pause", "resume");
		// A second rating return adds nothing, so the total stays at the starting coins plus 250.
		Assert.Equal (coins + 250, ObscuredPrefs.GetInt ("totalCoins"));
	}

	[Fact]
	public void WithoutTheServerOrItsJsonTheStoredSettingsStay ()
	{
		// Seeds a stored banner id before start so the test can see that it is not overwritten.
		Action stored = () => PlayerPrefs.SetString ("admob_android_banner_id", "stored-banner");
		// No server is running yet, so the settings request fails and the error is logged.
		string output = Game.Start (stored) + Game.Do ("wait 0.1");
		Assert.Contains ("WebSettingsWWWError: ", output);
		string folder = Directory.CreateTempSubdirectory ().FullName;
		// A reply of HTML instead of JSON must be handled like a failed request.
		File.WriteAllText (Path.Combine (folder, "settings.json"), "<html>maintenance</html>");
		output = WithServer (folder, () => Game.Start (stored) + Game.Do ("wait 0.1"));
		Assert.Contains ("WebSettingsWWWError: ", output);
		Assert.Equal ("stored-banner", settings.admob_android_banner_id);
		Assert.False (WebSettings.bonusEnabled || Game.Get<UITexture> ("entrance_ad_image").gameObject.activeSelf);
		// A run still starts and reports the game screen to analytics even though no settings
		// arrived.
		Assert.Contains ("[analytics] screen Game", Game.Do ("click UIController restartGame"));
	}
}
