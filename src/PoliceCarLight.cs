/*
 * Flashes this object's renderer: play repeats policeLight every interval seconds after delay,
 * each call shows the renderer and a coroutine hides it half an interval later, and stop cancels
 * both timers.
 */
using UnityEngine;
using System.Collections;

public class PoliceCarLight : MonoBehaviour {

	public float delay;
	public float interval;
	public bool playOnStart = true;
	private bool playing = false;
	// Use this for initialization
	void Start () {
		if (playOnStart) {
			play();
		}
	}
	
	// Update is called once per frame
	void Update () {
				
	}

	void policeLight(){
		if(gameObject.activeInHierarchy)
			StartCoroutine(disableGlow());
		renderer.enabled = true;
	}

	IEnumerator disableGlow(){
		// With interval 1, the light stays on 0.5 seconds, then off 0.5 seconds.
		yield return new WaitForSeconds(interval / 2);
		renderer.enabled = false;
	}

	public void stop(){
		if (gameObject.activeInHierarchy && playing) {
			playing = false;
			renderer.enabled = false;
			CancelInvoke ();
			StopAllCoroutines ();
		}
	}

	public void play(){
		if (gameObject.activeInHierarchy && !playing) {
			playing = true;
			InvokeRepeating ("policeLight", delay, interval);
		}
	}
}
