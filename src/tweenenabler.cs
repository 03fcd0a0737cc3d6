using UnityEngine;

public class tweenenabler : MonoBehaviour 
{

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}


	/// <summary>
	/// Re-enabling the object restarts every UITweener on this same object, not on its children.
	/// </summary>
	void OnEnable()
	{
		UITweener[] tweeners = GetComponents<UITweener>();

		foreach (UITweener t in tweeners)
		{
			t.enabled = true;
		}
	}
}
