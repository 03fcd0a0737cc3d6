using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void TheFifthCrashAsksForARatingBeforeTheDeadScreen ()
	{
		// A stored count of 4 plus this run's crash makes 5, the crash the popup should appear at.
		Game.Start (() => PlayerPrefs.SetInt ("totalCrush", 4));
		Game.PlayToDeadScreen ();
		Assert.True (Game.Obj ("rate_popup").activeSelf);
		Assert.False (Game.Obj ("dead_panel").activeSelf);
		// Rating opens the store page and stores rated as 1; the four-second wait lets the dead
		// screen follow the closed popup.
		string output = Game.Do ("click UIController goRating", "wait 4");
		Assert.Contains ("[open url] market://details?id=com.example.carloop", output);
		Assert.Equal (1, PlayerPrefs.GetInt ("rated"));
		Assert.False (Game.Obj ("rate_popup").activeSelf);
		Assert.True (Game.Obj ("dead_panel").activeSelf);
	}

	[Theory]
	[InlineData (3, false)]
	[InlineData (19, true)]
	public void TheRatePopupComesAtEveryTwentiethCrashUnlessRated (int crashesBefore, bool popup)
	{
		// With 3 stored, this crash is the 4th and brings no popup; with 19 it is the 20th and
		// does.
		Game.Start (() => PlayerPrefs.SetInt ("totalCrush", crashesBefore));
		Game.PlayToDeadScreen ();
		Assert.Equal (popup, Game.Obj ("rate_popup").activeSelf);
		Game.Do ("click UIController closeRatePopup", "click UIController openMainMenu", "wait 1");
		// Once marked as rated, the 40th crash, itself a twentieth, must bring no popup.
		settings.setRated (1);
		PlayerPrefs.SetInt ("totalCrush", 39);
		Game.PlayToDeadScreen ();
		Assert.False (Game.Obj ("rate_popup").activeSelf);
	}

	[Fact]
	public void ShareSendsTheScoreInTheSystemLanguage ()
	{
		Game.Start ();
		Game.PlayToDeadScreen ();
		// Prefs start empty, so the run's score is also the high score and the share text names it
		// twice.
		string score = gameController.getScore ().ToString ();
		string output = Game.Do ("click ShareCamera Share");
		Assert.Contains ("[android] startActivity \"Share your score with friends! :)\": ACTION_SEND type=image/jpeg text=I did " + score + " on Loop Drive. My high score is " + score + "!", output);
		Assert.Contains (" stream=file://" + Application.persistentDataPath + "/ss.jpg", output);
		Assert.True (System.IO.File.Exists (Application.persistentDataPath + "/ss.jpg"));
		// Under a Turkish UI culture the share title and text switch to Turkish; the finally block
		// restores the invariant culture so later tests, which run one at a time, do not inherit
		// it.
		CultureInfo.CurrentUICulture = new CultureInfo ("tr-TR");
		try {
			Assert.Contains ("\"Skorunu paylaş!\": ACTION_SEND type=image/jpeg text=Loop Drive'da " + score, Game.Do ("click ShareCamera Share"));
		} finally {
			CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
		}
	}

	/// <summary>
	/// Escape is pressed and released because GetButtonUp("Cancel") reports the release of Escape;
	/// the half second lets the closing panel finish.
	/// </summary>
	static void Back () { Game.Do ("key Escape", "keyup Escape", "wait 0.5"); }

	[Fact]
	public void TheBackKeyClosesSettingsThenShopThenPausesAndLeavesTheDeadScreen ()
	{
		Game.Start ();
		Game.Do ("click UIController openShop", "wait 0.5", "click UIController openSettings", "wait 0.5");
		Back ();
		Assert.False (Game.Obj ("settings_panel").activeSelf);
		Assert.True (Game.Obj ("shop_panel").activeSelf);
		Back ();
		Assert.False (Game.Obj ("shop_panel").activeSelf);
		Game.Do ("click UIController restartGame", "wait 0.6");
		// Escape during a run pauses it with the menu music and the paused panel; a second Escape
		// resumes with the run's music.
		string output = Game.Do ("key Escape", "keyup Escape");
		Assert.Contains ("[audio] play menu_music", output);
		Assert.False (gameController.gamePlaying);
		Assert.True (Game.Obj ("paused").activeSelf);
		Assert.Equal (0f, settings.sm);
		Assert.Contains ("[audio] play music_1", Game.Do ("key Escape", "keyup Escape"));
		Assert.True (gameController.gamePlaying);
		Assert.False (Game.Obj ("paused").activeSelf);
		Game.DriveUntilCrash ();
		Game.Do ("wait 4");
		Back ();
		Assert.True (Game.Obj ("main_menu").activeSelf);
		Assert.False (Game.Obj ("dead_panel").activeSelf);
	}

	[Fact]
	public void GoingToTheBackgroundPausesARun ()
	{
		Game.Start ();
		// The pause command stands for the app going to the background; after resume, play
		// continues once resumeGame is clicked.
		Game.Do ("click UIController restartGame", "wait 0.6", "pause");
		Assert.False (gameController.gamePlaying);
		Assert.True (Game.Obj ("paused").activeSelf);
		Game.Do ("resume", "click UIController resumeGame");
		Assert.True (gameController.gamePlaying);
	}

	[Fact]
	public void TheBackKeyOnTheMenuQuitsTheGame ()
	{
		// Runs the built host as its own process, so a quit ends that process and not the test
		// run; it shares this test's data folder.
		var start = new System.Diagnostics.ProcessStartInfo ("dotnet", "Example.dll") {
			RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = System.AppContext.BaseDirectory
		};
		start.Environment["GAME_DATA_PATH"] = Application.persistentDataPath;
		using (var game = System.Diagnostics.Process.Start (start)) {
			// Unlike Game.Start this does not skip the splash, so six seconds pass before Escape;
			// the final labels command must not print the menu's high score label.
			game.StandardInput.WriteLine ("wait 6\nkey Escape\nkeyup Escape\nlabels");
			string output = game.StandardOutput.ReadToEnd ();
			Assert.True (game.WaitForExit (30000));
			Assert.Contains ("[analytics] screen Menu", output);
			Assert.DoesNotContain ("high_score_menu", output);
			Assert.NotEqual (0, game.ExitCode);
		}
	}

	[Fact]
	public void TheMainMenuSlidesInOverTheDeadScreen ()
	{
		Game.Start ();
		Game.PlayToDeadScreen ();
		Game.Do ("click UIController openMainMenu", "wait 0.3");
		Assert.True (Game.Obj ("main_menu").activeSelf);
		Assert.Equal (Vector3.zero, Game.Obj ("main_menu").transform.localPosition);
		Assert.False (Game.Obj ("dead_panel").activeSelf || Game.Obj ("paused").activeSelf);
	}

	[Fact]
	public void TheSettingsPanelStoresItsSwitches ()
	{
		Game.Start ();
		Game.Do ("click UIController openSettings", "wait 0.3");
		Assert.True (Game.Obj ("settings_panel").activeSelf);
		string output = Game.Do ("click UIController triggerMenuVibration", "click UIController triggerMenuVolume", "click UIController triggerMenuShadows", "wait 0.2");
		Assert.Contains ("[vibrate]", output);
		// Each click flips one switch from its start, giving vibration 1, volume 0 and shadows 1;
		// a switch sits at x 30 when on and -30 when off.
		Assert.Equal (new[] { 1, 0, 1 }, new[] { PlayerPrefs.GetInt ("vibration"), PlayerPrefs.GetInt ("volume"), PlayerPrefs.GetInt ("shadows") });
		Assert.Equal (new[] { 30f, -30f, 30f }, new[] { Game.Obj ("vibration_switch"), Game.Obj ("volume_switch"), Game.Obj ("shadows_switch") }
			.Select (o => o.transform.localPosition.x));
		Assert.False (Game.Get<AudioSource> ("menu_music").isPlaying);
		// Shadows on means quality level 1, and turning them off again gives 0.
		Assert.Equal (1, QualitySettings.GetQualityLevel ());
		Assert.Contains ("[audio] play menu_music", Game.Do ("click UIController triggerMenuVolume"));
		Game.Do ("click UIController triggerMenuShadows", "click UIController closeSettings", "wait 0.3");
		Assert.Equal (0, QualitySettings.GetQualityLevel ());
		Assert.False (Game.Obj ("settings_panel").activeSelf);
	}

	[Fact]
	public void TheMenuTogglesSwitchVolumeAndVibrationOnAndOff ()
	{
		Game.Start ();
		var ui = Game.Get<UIController> ("UIController");
		Game.Do ("click UIController triggerVibration");
		Assert.Equal (1, PlayerPrefs.GetInt ("vibration"));
		Assert.True (ui.vibrationOn[0].enabled && !ui.vibrationOff[1].enabled);
		Game.Do ("click UIController triggerVibration", "click UIController triggerVolume");
		Assert.Equal (new[] { 0, 0 }, new[] { settings.vibration, settings.volume });
		Assert.True (!ui.volumeOn[1].enabled && ui.volumeOff[0].enabled);
		Assert.Contains ("[audio] play music_1", Game.Do ("click UIController triggerVolume"));
		Assert.Equal (1, PlayerPrefs.GetInt ("volume"));
	}

	[Fact]
	public void TheLanguageDropDownStoresTheChoice ()
	{
		Game.Start ();
		Assert.Equal ("EN", Game.Text ("selected_language"));
		Game.Do ("wait 0.2", "click DropDownController openDropDown", "wait 0.2");
		Assert.True (Game.Obj ("language_box").activeSelf);
		Game.Do ("click DropDownController selectItem TR", "wait 0.2");
		Assert.Equal ("TR", Game.Text ("selected_language"));
		Assert.Equal ("Turkish", Localization.language);
		Assert.Equal ("Turkish", PlayerPrefs.GetString ("lang"));
		Assert.False (Game.Obj ("language_box").activeSelf);
	}

	[Fact]
	public void TheFirstStartFollowsTheSystemLanguage ()
	{
		// With a Turkish UI culture, systemLanguage takes the code tr, so a first start with no
		// stored lang picks and stores Turkish.
		CultureInfo.CurrentUICulture = new CultureInfo ("tr-TR");
		try {
			Game.Start ();
		} finally {
			CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
		}
		Assert.Equal ("TR", Game.Text ("selected_language"));
		Assert.Equal ("Turkish", PlayerPrefs.GetString ("lang"));
	}
}
