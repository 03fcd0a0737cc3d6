/*
 * Shows the assigned bonus object unless player preferences already hold the ratedBonus key,
 * reaching it through a static instance.
 */
using UnityEngine;

public class ratingBonusEnable : MonoBehaviour {

	public static ratingBonusEnable ins;
	public GameObject obj;
	// Use this for initialization
	public ratingBonusEnable(){
		ins = this;
	}

	// Update is called once per frame
	void Update () {
	
	}

	public static void enable(){
		
			
			if (!PlayerPrefs.HasKey ("ratedBonus")) {
				
				ins.obj.SetActive (true);
			}
		
	}

	public static ratingBonusEnable Instance(){
		// Searches the scene only when no instance has been set yet.
		if (ins == null) {
			ins = (ratingBonusEnable)FindObjectOfType(typeof(ratingBonusEnable));
		}
		return ins;
	}
}
