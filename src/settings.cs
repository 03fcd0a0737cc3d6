/*
 * Holds game settings as static fields that any script can read, loads saved values from player
 * preferences on Awake, and writes them back through setters. Awake also caps the frame rate and
 * initializes Tapstream with a new config. A field keeps its initial value when its key was never
 * saved, so defaults such as a volume of 1 and an interstitial frequency of 10 survive a first
 * launch. Each setter updates the static field and the stored key together, so the next Awake
 * reads back the same value.
 */
using UnityEngine;

public class settings : MonoBehaviour {

	/// <summary>
	/// Scale factor that playerSpin multiplies into its per-step angle change; Awake does not load
	/// it.
	/// </summary>
	public static float sm;
	public static int vibration;
	public static int shadows;
	public static int coinMultiplier = 1;
	public static int adsRemoved;
	public static int rated;
	public static int volume = 1;
	public static int admob_enabled;
	public static string admob_ios_banner_id = "";
	public static string admob_android_banner_id = "";
	public static string interstital_ios_id = "";
	public static string interstital_android_id = "";
	public static int interstital_frequency = 10;
	/// <summary>
	/// Neither read from nor written to player preferences, unlike the other ad settings.
	/// </summary>
	public static int interstital_limit = 5;


	void Awake(){
		// Caps rendering at 60 frames per second before any saved settings are read.
		Application.targetFrameRate = 60;

		// Each key is checked first, so a missing entry leaves the field's default in place
		// instead of the getter's fallback value.
		if (PlayerPrefs.HasKey ("vibration")) {
			vibration = PlayerPrefs.GetInt("vibration");
		}

		if (PlayerPrefs.HasKey ("volume")) {
			volume = PlayerPrefs.GetInt("volume");
		}


		if (PlayerPrefs.HasKey ("shadows")) {
			shadows = PlayerPrefs.GetInt("shadows");
		}

		if (PlayerPrefs.HasKey ("adsRemoved")) {
			adsRemoved = PlayerPrefs.GetInt("adsRemoved");
		}

		if (PlayerPrefs.HasKey ("rated")) {
			rated = PlayerPrefs.GetInt("rated");
		}
		if (PlayerPrefs.HasKey ("admob_enabled")) {
			admob_enabled = PlayerPrefs.GetInt("admob_enabled");
		}
		if (PlayerPrefs.HasKey ("admob_ios_banner_id")) {
			admob_ios_banner_id = PlayerPrefs.GetString("admob_ios_banner_id");
		}
		if (PlayerPrefs.HasKey ("admob_android_banner_id")) {
			admob_android_banner_id = PlayerPrefs.GetString("admob_android_banner_id");
		}
		if (PlayerPrefs.HasKey ("interstital_ios_id")) {
			interstital_ios_id = PlayerPrefs.GetString("interstital_ios_id");
		}
		if (PlayerPrefs.HasKey ("interstital_android_id")) {
			interstital_android_id = PlayerPrefs.GetString("interstital_android_id");
		}
		if (PlayerPrefs.HasKey ("interstital_frequency")) {
			interstital_frequency = PlayerPrefs.GetInt("interstital_frequency");
		}

		Tapstream.Config config = new Tapstream.Config ();
		Tapstream.Create ("example-account", "TAPSTREAM_SDK_SECRET", config);

	}

	public static void setVibration(int val){
		vibration = val;
		PlayerPrefs.SetInt ("vibration", val);
	}
	public static void setAdsRemoved(int val){
		adsRemoved = val;
		PlayerPrefs.SetInt ("adsRemoved", val);
	}

	public static void setVolume(int val){
		volume = val;
		PlayerPrefs.SetInt ("volume", val);
	}

	
	public static void setShadows(int val){
		shadows = val;
		PlayerPrefs.SetInt ("shadows", val);
	}
	public static void setAdmobEnabled(int val){
		admob_enabled = val;
		PlayerPrefs.SetInt ("admob_enabled", val);
	}	
	public static void setAdmobIosBannerId(string val){
		admob_ios_banner_id = val;
		PlayerPrefs.SetString ("admob_ios_banner_id", val);
	}
	public static void setAdmobAndroidBannerId(string val){
		admob_android_banner_id = val;
		PlayerPrefs.SetString ("admob_android_banner_id", val);
	}	
	public static void setAdmobIosInterstitalId(string val){
		interstital_ios_id = val;
		PlayerPrefs.SetString ("interstital_ios_id", val);
	}
	public static void setAdmobAndroidInterstitalId(string val){
		interstital_android_id = val;
		PlayerPrefs.SetString ("interstital_android_id", val);
	}	
	public static void setInterstitalFreq(int val){
		interstital_frequency = val;
		PlayerPrefs.SetInt ("interstital_frequency", val);
	}

	public static void setRated(int val){
		rated = val;
		PlayerPrefs.SetInt ("rated", val);
	}
}
