using UnityEngine;

public class shareBonusEnable : MonoBehaviour {

	public static shareBonusEnable ins;
	public GameObject obj;
	// Use this for initialization
	public shareBonusEnable(){
		// Last constructed instance wins; enable needs ins and obj assigned.
		ins = this;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public static void enable(){
		
		
		// Shown only while the shared key is absent; any stored value, even 0, keeps it hidden.
		if (!PlayerPrefs.HasKey ("shared")) {
			
			ins.obj.SetActive (true);
		}
		
	}
	
	public static shareBonusEnable Instance(){
		if (ins == null) {
			ins = (shareBonusEnable)FindObjectOfType(typeof(shareBonusEnable));
		}
		return ins;
	}
}
