using UnityEngine;
using System.Collections;

public class ShareScreenshot : MonoBehaviour {

	private RenderTexture rt;
	public int resWidth;
	public int resHeight;
	public Texture2D ss;
	public UITexture target;
	public UI2DSprite bg;
	string path;
	public bool showed = false;
	public Vector3 startingPos;
	TweenRotation t;
	public GameObject shareBtn;
	public bool wentSharing = false;

	gameController gc;
	void Start () {
		startingPos = target.transform.parent.localPosition;
		camera.enabled = false;
		gc = GameObject.Find ("GameController").GetComponent<gameController> ();
	}
		
	// Update is called once per frame
	void Update () {
	}
	
	private string fileName(int width, int height) {
		return string.Format("screen_{0}x{1}_{2}.png",width, height,System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
	}

	public IEnumerator TakeScreenShot()
	{
		yield return new WaitForEndOfFrame();
		camera.enabled = true;
		RenderTexture.active = camera.targetTexture;
		
		camera.Render();
		
		ss = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, false);
		ss.ReadPixels(new Rect(0f, 0f, resWidth, resHeight), 0, 0);
		ss.Apply();
		camera.enabled = false;
		RenderTexture.active = null;
		
		target.mainTexture = ss;

		byte[] bytes = ss.EncodeToJPG();
		
		path = Application.persistentDataPath + "/ss.jpg";
		System.IO.File.WriteAllBytes(path, bytes);
	}

	public void saveSs(){
		Transform ssPlace = GameObject.Find ("ScreenShotPlace").transform;
		transform.position = ssPlace.position;
		transform.rotation = ssPlace.rotation;
		StartCoroutine (TakeScreenShot ());
		StartCoroutine (showBtn ());

		target.transform.parent.localPosition = startingPos;
		target.transform.localPosition = Vector3.zero;
		t = TweenRotation.Begin (target.transform.parent.gameObject, 0.2f, Quaternion.Euler (0f, 0f, 5f));
		t.style = UITweener.Style.PingPong;                    
		t.method = UITweener.Method.EaseOut;
	}
	#if UNITY_ANDROID
	public void Share (){
			gc.analytics.LogEvent("Status","ScreenShot", "Pressed" , 1 );

        if (!PlayerPrefs.HasKey("shared") && WebSettings.bonusEnabled)
        {
            wentSharing = true;
        }

		// screenshot intent        
		AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
		AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
		intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
		
		AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
		AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + path);
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
		intentObject.Call<AndroidJavaObject>("setType", "image/jpeg");

        string text = "I did " + gameController.getScore() + " on Loop Drive. My high score is " + gameController.getHighScore() + "! https://play.google.com/store/apps/details?id=com.example.drivinggame";
        string caption = "Share your score with friends! :)";

        if (Application.systemLanguage.ToString() == "Turkish")
        {
             text = "Loop Drive'da " + gameController.getScore() + " yaptım. Rekorum da " + gameController.getHighScore() + "! Bakalım beni geçebilecek misin? https://play.google.com/store/apps/details?id=com.example.drivinggame #loopdrive";
             caption = "Skorunu paylaş!";
        }

		// text
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"),text);

		
		AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

		AndroidJavaObject jChooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, caption);
		currentActivity.Call ("startActivity", jChooser);
	}

#endif
    IEnumerator showBtn(){
		yield return new WaitForSeconds(0.25f);
		shareBtn.SetActive (true);
		shareBtn.transform.localRotation = Quaternion.Euler (0f, 0f, 0f);
		t = TweenRotation.Begin (shareBtn, 0.25f, Quaternion.Euler (0f, 0f, 5f));
		t.style = UITweener.Style.PingPong;                    
		t.method = UITweener.Method.EaseOut;
	}

	IEnumerator disableBg(){
		yield return new WaitForSeconds(0.25f);
		bg.gameObject.SetActive(false);
		t = TweenRotation.Begin (target.gameObject, 0.5f, Quaternion.Euler (0f, 0f, 5f));
		t.style = UITweener.Style.PingPong;                    
		t.method = UITweener.Method.EaseOut;
	}

	public void reset(){
		DestroyImmediate (ss);
	}
}
