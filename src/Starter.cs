using UnityEngine;
using System.Collections;

public class Starter : MonoBehaviour {

	// Use this for initialization
	IEnumerator Start () {
		audio.Play ();
		yield return new WaitForSeconds (0.25f);
		TweenAlpha.Begin (gameObject, 1.5f, 1f).method = UITweener.Method.EaseOut;
		yield return new WaitForSeconds (2.5f);
		TweenAlpha.Begin (gameObject, 1.5f, 0f).method = UITweener.Method.EaseOut;
		// Outlasts the 1.5s fade-out, so the level loads only after it finishes.
		yield return new WaitForSeconds (2f);
		Application.LoadLevel ("game");
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
