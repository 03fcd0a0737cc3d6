/*
 * Holds ad and promotion settings in static fields, first from PlayerPrefs defaults and then from
 * a JSON reply fetched at startup. Awake keeps the object alive across scenes, records it as the
 * shared instance and loads stored values before posting the platform name to the settings URL.
 * The reply coroutine overwrites the statics, forwards ad values to settings, starts image
 * downloads for the start and end promotions, and calls UIController hooks once values or images
 * are ready. _isUpdating stops a second request while one is in flight.
 */
using System;
using System.Collections;
using OldPrime31;
using UnityEngine;

public class WebSettings : MonoBehaviour
{
    public static int admob_enabled = 1;
    public static string admob_ios_banner_id = "";
    public static string admob_android_banner_id = "<admob-android-banner-id>";
    public static string interstital_ios_id = "";
    public static string interstital_android_id = "<admob-android-interstitial-id>";
    public static int interstital_frequency = 10;
    public static int interstital_limit = 10;
    public static int rating_bonus = 0;
    public static int entranceAdEnabled = 0;
    public static Texture entranceTexture;
    public static string entranceAdUrl = "";
    
    public static int deadAdEnabled = 0;
    public static Texture deadTexture;
    public static string deadAdUrl = "";
    
    /// <summary>
    /// True from the start of a request until its reply is handled; a second updateSettings call
    /// returns early in the meantime.
    /// </summary>
    private static bool _isUpdating;
    /// <summary>
    /// Set in Awake; updateSettings is static but needs it to start coroutines, so it must not run
    /// before Awake.
    /// </summary>
    private static WebSettings instance;

    /// <summary>
    /// Added to the last-update time; being negative, a request is skipped only while the stored
    /// time is at least 120 seconds ahead of now.
    /// </summary>
    private static int _maxInterval = -120;

    private static string WebSettingsUrl = "http://settings.example/loopdrive/settings.php";
    public static bool bonusEnabled;

    private void Awake()
    {
        DontDestroyOnLoad(this);

        instance = this;

        // Runs before the request so the statics hold stored values if the fetch fails or is slow.
        preloadSettings();

        updateSettings();
    }

    static void preloadSettings()
    {

        admob_enabled = PlayerPrefs.GetInt("admob_enabled", admob_enabled);
        admob_ios_banner_id = PlayerPrefs.GetString("admob_ios_banner_id", admob_ios_banner_id);
        admob_android_banner_id = PlayerPrefs.GetString("admob_android_banner_id", admob_android_banner_id);
        interstital_ios_id = PlayerPrefs.GetString("interstital_ios_id", interstital_ios_id);
        interstital_android_id = PlayerPrefs.GetString("interstital_android_id", interstital_android_id);
        interstital_frequency = PlayerPrefs.GetInt("interstital_frequency", interstital_frequency);
        interstital_limit = PlayerPrefs.GetInt("interstital_limit", interstital_limit);

    }

    static void updateSettings()
    {
        // Seconds since 1970-01-01 computed from local time, truncated to int.
        int now = (int)DateTime.Now.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
        int lastUpdate = PlayerPrefs.GetInt("lastSettingsUpdate", 0);

        if (_isUpdating) return;

        if (lastUpdate + _maxInterval >= now) return;

        _isUpdating = true;

        WWWForm form = new WWWForm();
        form.AddField("platform", Application.platform.ToString());

        WWW www = new WWW(WebSettingsUrl, form);

        instance.StartCoroutine(instance.WaitForSettingsRequest(www));

    }

    IEnumerator WaitForSettingsRequest(WWW www)
    {
        yield return www;

        // check for errors
        if (www.error == null)
        {
            try
            {
                object result = Json.jsonDecode(www.text);

                if (result is Hashtable)
                {
                    // JSON numbers arrive boxed as double, so each is unboxed and then truncated;
                    // a missing or mistyped key throws and lands in the catch, leaving fields
                    // assigned before it already changed.
                    admob_enabled           = (int)(double)((Hashtable)result)["admob_enabled"];
					admob_ios_banner_id     = (string)((Hashtable)result)["admob_ios_banner_id"];
                    admob_android_banner_id = (string)((Hashtable)result)["admob_android_banner_id"];

                    interstital_ios_id       = (string)((Hashtable)result)["interstital_ios_id"];
                    interstital_android_id   = (string)((Hashtable)result)["interstital_android_id"];
                    interstital_frequency    = (int)(double)((Hashtable)result)["interstital_frequency"];
                    interstital_limit        = (int)(double)((Hashtable)result)["interstital_limit"];

                    rating_bonus = (int)(double)((Hashtable)result)["rating_bonus"];
                    // Only the value 1 turns bonuses on; no branch here turns them off.
                    if (rating_bonus == 1)
                    {
                        ratingBonusEnable.enable();
                        shareBonusEnable.enable();
                        bonusEnabled = true;
                    }
                    
                    entranceAdEnabled        = (int)(double)((Hashtable)result)["startGameAdEnabled"];
                    entranceAdUrl            = (string)((Hashtable)result)["startGameAdTargetUrl"];
                    string entranceTextureTarget = (string)((Hashtable)result)["startGameAdImageUrl"];
                    
                    // The image is fetched only when the promotion is enabled; its texture is set
                    // and shown only if that download succeeds.
                    if (entranceAdEnabled == 1)
                    {
                           StartCoroutine(downloadEntranceImg(entranceTextureTarget));
                    }
                    
                    deadAdEnabled            = (int)(double)((Hashtable)result)["endGameAdEnabled"];
                    deadAdUrl                = (string)((Hashtable)result)["endGameAdTargetUrl"];
                    string deadTextureTarget = (string)((Hashtable)result)["endGameAdImageUrl"];

                    if (deadAdEnabled == 1)
                    {
                        StartCoroutine(downloadDeadImg(deadTextureTarget));
                    }

                    // Reached only when every field above parsed without throwing, so the ad ids
                    // are handed on together.
                    settings.setAdmobEnabled(admob_enabled);
                    settings.setAdmobIosBannerId(admob_ios_banner_id);
                    settings.setAdmobAndroidBannerId(admob_android_banner_id);
					settings.setAdmobIosInterstitalId(interstital_ios_id);
					settings.setAdmobAndroidInterstitalId(interstital_android_id);
                    settings.setInterstitalFreq(interstital_frequency);

                    UIController.startAdmob();
                }
            }
            catch (Exception e)
            {
                Debug.Log("WebSettingsWWWError: " + e);
                _isUpdating = false;

            }
        }
        else
        {
            Debug.Log("WebSettingsWWWError: " + www.error);
        }

        // Clears the guard on every path, including errors, so a later call can retry.
        _isUpdating = false;
    }

    private IEnumerator downloadEntranceImg(string trgt)
    {
        WWW www = new WWW(trgt);
        
        yield return www;

        // Failed downloads are ignored, leaving the previous texture in place and skipping the
        // show call.
        if (www.error == null)
        {
            entranceTexture = www.texture;
            UIController.showEntranceAd();
        }
    }
    
    private IEnumerator downloadDeadImg(string trgt)
    {

        WWW www = new WWW(trgt);

        yield return www;

        if (www.error == null)
        {
            deadTexture = www.texture;
            UIController.showDeadAd();
        }
        
    }
}
