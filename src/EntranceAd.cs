/*
 * Shows an entrance ad whose texture and link come from WebSettings, through a static instance set
 * in Start. openAd needs an instance's Start to have run first.
 */
using UnityEngine;
using System.Collections;

public class EntranceAd : MonoBehaviour {
    public UITexture t;
    private static EntranceAd ins;
    void Start () {
        ins = this;
    }

	void Update () {
	
	}

    public static void openAd()
    {
        ins.t.gameObject.SetActive(true);
        TweenScale.Begin(ins.gameObject, .5f, Vector3.one);

        ins.t.mainTexture = WebSettings.entranceTexture;
    }

    public void openUrl()
    {
        Debug.Log(WebSettings.entranceAdUrl);
        Application.OpenURL(WebSettings.entranceAdUrl);
    }

    public void close()
    {
        // Only shrinks the object.
        TweenScale.Begin(ins.gameObject, .5f, Vector3.zero);
    }

    IEnumerator closeTexture()
    {
        yield return new WaitForSeconds(.5f);
        t.gameObject.SetActive(false);
    }
}
