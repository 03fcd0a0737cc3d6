/*
 * Drives whole runs through the Game helper and checks the play loop: restored settings, starting
 * a run, gas and brake from keys and touches, blinking lights, laps and coins, enemy rounds, the
 * near-miss horn, crashing and the dead screen's coin flights. Some steps call game methods
 * directly, such as increaseRound or finishGame, to reach a state without driving there. Coins and
 * the high score are read through ObscuredPrefs, and plain PlayerPrefs must hold no hs key.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class PlayTests
{
	[Fact]
	public void StoredSettingsAreRestoredAndInstallTrackingStarts ()
	{
		// The prefs callback runs after Start has cleared the stored values and before the host
		// starts, so these act as a previous session's settings.
		string output = Game.Start (() => {
			PlayerPrefs.SetInt ("vibration", 1);
			PlayerPrefs.SetInt ("volume", 0);
			PlayerPrefs.SetInt ("shadows", 1);
			PlayerPrefs.SetInt ("rated", 1);
			PlayerPrefs.SetString ("admob_android_banner_id", "stored-banner");
		});
		Assert.Equal (new[] { 1, 0, 1, 1 }, new[] { settings.vibration, settings.volume, settings.shadows, settings.rated });
		Assert.Equal ("stored-banner", settings.admob_android_banner_id);
		// Shadows set to 1 give quality level 1; volume 0 keeps the menu music silent.
		Assert.Equal (1, QualitySettings.GetQualityLevel ());
		Assert.Contains ("[tapstream] tracking installs", output);
		Assert.DoesNotContain ("[audio] play menu_music", output);
	}

	[Fact]
	public void RestartGameStartsARunOfTheRedCarByDay ()
	{
		Game.Start ();
		string output = Game.Do ("click UIController restartGame");
		Assert.Equal ("0", Game.Text ("score"));
		Game.Do ("wait 0.6");
		Assert.True (gameController.gamePlaying);
		Assert.Contains ("[audio] play music_1", output);
		Assert.True (Game.Obj ("mekan_0").activeSelf);
		Assert.False (Game.Obj ("mekan_1").activeSelf || Game.Obj ("main_menu").activeSelf || Game.Obj ("isik").activeSelf);
		Assert.Equal (1, settings.coinMultiplier);
	}

	[Fact]
	public void GasAndBrakeFromKeysAndTouches ()
	{
		Game.Start ();
		var gc = Game.Get<gameController> ("GameController");
		Game.Do ("click UIController restartGame", "wait 0.5", "key UpArrow");
		// Holding gas sets the aim rotation to 240, braking to 300.
		Assert.Equal (240f, (float)Game.Field (gc, "aimRotation"));
		Game.Do ("wait 2");
		// Two seconds are enough to reach each target speed, compared to one decimal place.
		Assert.Equal (gc.maxSpeed, gameController.getSpeed (), 1);
		Assert.True (gc.duman.enableEmission);
		string output = Game.Do ("keyup UpArrow", "key DownArrow");
		Assert.Equal (300f, (float)Game.Field (gc, "aimRotation"));
		Assert.Contains ("[audio] play brake", output);
		Assert.True (gc.brakeLamp.renderer.enabled && gc.fren1.gameObject.activeSelf);
		Game.Do ("wait 2");
		Assert.Equal (gc.brakeSpeed, gameController.getSpeed (), 1);
		Game.Do ("keyup DownArrow", "wait 2");
		Assert.Equal (gc.minSpeed, gameController.getSpeed (), 1);
		Assert.False (gc.brakeLamp.renderer.enabled);
		// With a 1280-wide screen, a touch at x 1000 gives gas like UpArrow and one at x 100
		// brakes like DownArrow.
		Game.Do ("touch 1000 300", "wait 2");
		Assert.Equal (gc.maxSpeed, gameController.getSpeed (), 1);
		Game.Do ("untouch", "touch 100 300", "wait 2");
		Assert.Equal (gc.brakeSpeed, gameController.getSpeed (), 1);
	}

	[Fact]
	public void PoliceCarLightsBlinkOnGas ()
	{
		Game.Start ();
		// Selects car 8, the one whose police_light_red renderer is checked below.
		gameController.assignPlayer (8);
		Game.Do ("click UIController restartGame", "wait 0.5");
		var light = Game.Get<Renderer> ("police_light_red");
		Assert.False (light.enabled);
		// The light is on 0.1 s after gas, off by 0.4 s and on again by 0.65 s.
		Game.Do ("touch 1000 300", "wait 0.1");
		Assert.True (light.enabled);
		Game.Do ("wait 0.3");
		Assert.False (light.enabled);
		Game.Do ("wait 0.25");
		Assert.True (light.enabled);
	}

	[Fact]
	public void PassingTheLineCountsLapsAndCoins ()
	{
		Game.Start ();
		string output = Game.Do ("click UIController restartGame", "key UpArrow");
		while (Game.Text ("score") == "0") output += Game.Do ("wait 0.02");
		Assert.Contains ("[audio] play lap", output);
		Assert.True (Game.Get<Renderer> ("green_light").enabled);
		Assert.Equal ("1", Game.Text ("score_effect"));
		Assert.Equal ("1", Game.Text ("run_coins"));
		Game.Do ("wait 0.5");
		Assert.False (Game.Get<Renderer> ("green_light").enabled);
		while (Game.Text ("score") == "1") Game.Do ("wait 0.1");
		Assert.Equal ("2", Game.Text ("run_coins"));
	}

	[Fact]
	public void RoundsSpawnEnemiesStepCombosAndMusic ()
	{
		Game.Start ();
		var gc = Game.Get<gameController> ("GameController");
		string output = Game.Do ("click UIController restartGame", "wait 0.5");
		// Calls increaseRound directly for each round up to the third entry of
		// realEnemySpawnRounds, which by then should have put three enemies on the track.
		for (int round = 1; round <= gc.realEnemySpawnRounds[2]; round++)
			output += Game.Capture (gameController.increaseRound);
		Assert.Equal (3, gc.enemyCount);
		Assert.Equal (3, System.Array.FindAll (gc.enemyCarObjects, e => e.transform.Find ("car2").gameObject.activeSelf).Length);
		Assert.Contains ("[audio] play music_2", output);
		Assert.Equal (3, gc.coinCombo);
		Assert.True (gc.currCoins > 0 && gc.currCoins == int.Parse (Game.Text ("run_coins")));
	}

	[Fact]
	public void FastCarsHonkAtEnemiesEnteringTheSensor ()
	{
		Game.Start ();
		Game.Do ("click UIController restartGame");
		string output = Game.DriveUntilCrash ();
		int horn = output.IndexOf ("[audio] play near_miss_horn");
		// The horn index must be 0 or more and no later than the crash, so the horn sounds and
		// comes first.
		Assert.InRange (horn, 0, output.IndexOf ("[audio] play crash"));
	}

	[Fact]
	public void CrashSavesTheHighScoreAndShowsTheDeadScreen ()
	{
		Game.Start (() => PlayerPrefs.SetInt ("vibration", 1));
		string output = Game.PlayToDeadScreen ();
		int score = gameController.getScore ();
		Assert.Contains ("[vibrate]", output);
		Assert.Contains ("[play games] score " + score + " submitted to LEADERBOARD_ID", output);
		Assert.Contains ("[analytics] screen Dead", output);
		Assert.Equal (score, ObscuredPrefs.GetInt ("hs"));
		Assert.False (PlayerPrefs.HasKey ("hs"));
		Assert.Equal (1, PlayerPrefs.GetInt ("totalCrush"));
		Assert.True (Game.Obj ("dead_panel").activeSelf && Game.Obj ("share_button").activeSelf);
		Assert.Equal (score.ToString (), Game.Text ("dead_score"));
		Assert.Equal (ObscuredPrefs.GetInt ("totalCoins").ToString (), Game.Text ("total_coins_dead"));
		Assert.Empty (GameObject.FindGameObjectsWithTag ("flyingCoin"));
	}

	[Fact]
	public void SavedCoinsAreKeptWhenARunsCoinsAreAdded ()
	{
		Game.Start (() => ObscuredPrefs.SetInt ("totalCoins", 100));
		Game.PlayToDeadScreen ();
		var gc = Game.Get<gameController> ("GameController");
		Assert.Equal (100 + gc.currCoins, ObscuredPrefs.GetInt ("totalCoins"));
	}

	[Theory]
	[InlineData (0, 1)]
	[InlineData (10, 5)]
	[InlineData (45, 12)]
	public void TheDeadScreenFliesTheRunsCoinsInSteps (int coins, int flights)
	{
		Game.Start (() => ObscuredPrefs.SetInt ("totalCoins", 7));
		var ui = Game.Get<UIController> ("UIController");
		Game.Do ("click UIController restartGame", "wait 0.5");
		var gc = Game.Get<gameController> ("GameController");
		// Coins are injected and finishGame called directly; 250 steps of 0.02 s give five seconds
		// to collect every flying coin seen, and the stored total must end at the 7 saved plus the
		// run's coins.
		gc.currCoins = coins;
		UIController.finishGame (coins);
		var seen = new System.Collections.Generic.HashSet<GameObject> ();
		for (int i = 0; i < 250; i++) {
			Game.Do ("wait 0.02");
			seen.UnionWith (GameObject.FindGameObjectsWithTag ("flyingCoin"));
		}
		Assert.Equal (flights, seen.Count);
		Assert.Equal (7 + coins, ObscuredPrefs.GetInt ("totalCoins"));
		// Input is taken again once the flights are done.
		Assert.True (ui.receivingInput);
	}

	[Fact]
	public void TheHornButtonPlaysTheHorn ()
	{
		Game.Start ();
		Assert.Contains ("[audio] play baba_horn", Game.Do ("click UIController playBabaHorn"));
	}
}
