/*
 * Language picker that maps the saved or system language name to an "EN" or "TR" code at start and
 * applies it through selectItem. selectItem sets the localization language, saves it and closes
 * the box. Opening shows a backdrop and scales the box up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DropDownController : MonoBehaviour {
	public string selectedItem = "EN";
	public UILabel selectedLbl;
	TweenScale ts;
	public float animationDuration = 0.1f;
	public GameObject dropDownBox;
	public GameObject closeBg;

	string defaultLang;

	void Start () {
		// The "lang" key stores a full language name; any name other than English or Turkish falls
		// back to EN.
		defaultLang = PlayerPrefs.GetString ("lang", Application.systemLanguage.ToString ());

		switch (defaultLang) {
		case "English":
			selectedItem = "EN";
			break;
		case "Turkish":
			selectedItem = "TR";
			break;
		default:
			selectedItem = "EN";
			break;
		}

		selectedLbl.text = selectedItem;
		// selectItem ends with closeDropDown, so the box is tweened shut at start even if it was
		// never opened.
		selectItem (selectedLbl);
	}

	void Update () {
	}

	public void openDropDown ()
	{
		closeBg.SetActive (true);
		dropDownBox.SetActive (true);
		ts = TweenScale.Begin (dropDownBox, animationDuration, Vector3.one);
		ts.method = UITweener.Method.EaseOut;
	}

	public void closeDropDown ()
	{
		// Scale (1,0,1) collapses the box vertically.
		ts = TweenScale.Begin (dropDownBox, animationDuration, Vector3.right+Vector3.forward);
		StartCoroutine (disableDropDown ());
	}

	IEnumerator disableDropDown ()
	{
		// The box is deactivated only after the tween time, so the shrink stays visible.
		closeBg.SetActive (false);
		yield return new WaitForSeconds (animationDuration);
		dropDownBox.SetActive (false);
	}

	public void selectItem (UILabel lbl)
	{
		selectedItem = selectedLbl.text = lbl.text;

		// Other label texts change the shown text but leave language and saved value untouched.
		switch (lbl.text) {
		case "EN":
			Localization.language = "English";
			PlayerPrefs.SetString ("lang", "English");
			break;
		case "TR":
			Localization.language = "Turkish";
			PlayerPrefs.SetString ("lang", "Turkish");
			break;
		}
		closeDropDown ();
	}

	void refreshLabels ()
	{

	}
}
