/*
 * Shows a rate-the-app dialog after a delay through a static instance. A question panel leads to a
 * store-rating panel on Yes or to a mail panel on No.
 */
using UnityEngine;
using System.Collections;

public class RateAppDialog : MonoBehaviour {

	public GameObject dialogWindow;
	public GameObject panelQuestion;
	public GameObject panelRate;
	public GameObject panelMail;

	public string url_android;
	public string url_ios;

	private static RateAppDialog curr;
	public static RateAppDialog current {get{return curr;}}

	void Awake () {
		curr = this;
	}

	void Start () {
		curr = this;
	}

	public static void ShowDialog(float delaySeconds){
		if(curr!=null){
			curr.showTimed(delaySeconds);
		}
	}

	public static void ShowDialogOnce(float delaySeconds){
		if(curr!=null){
			// The flag is saved before the delay starts, so the dialog is not offered again even
			// if it never appears.
			if(PlayerPrefs.GetInt("RATEAPPDIALOG_SHOWN",0)==0){
				PlayerPrefs.SetInt("RATEAPPDIALOG_SHOWN",1);
				PlayerPrefs.Save();
				curr.showTimed(delaySeconds);
			}
		}
	}
	
	public void showTimed(float seconds){
		StartCoroutine(showDialogTimedCoroutine(seconds));
	}

	public IEnumerator showDialogTimedCoroutine(float time){
		yield return new WaitForSeconds(time);
		showDialog();
	}

	public void showDialog(){
		// Moving the dialog to the last sibling position draws it above the other children of its
		// parent in the UI.
		transform.SetSiblingIndex(transform.parent.childCount-1);
		panelRate.SetActive(false);
		panelMail.SetActive(false);
		panelQuestion.SetActive(true);
		dialogWindow.SetActive(true);
	}

	public void Click_Question_Yes(){
		panelQuestion.SetActive(false);
		panelRate.SetActive(true);
	}
	public void Click_Question_No(){
		panelQuestion.SetActive(false);
		panelMail.SetActive(true);
	}

	public void Click_Rate(){
		// Every platform other than Android opens the iOS URL.
		if (Application.platform == RuntimePlatform.Android){
			Application.OpenURL(url_android);
		}else{
			Application.OpenURL(url_ios);
		}
	}
	public void Click_Mail(){
		Application.OpenURL("mailto:support@gamestudio.example");
	}

	public void Click_Cancel(){
		dialogWindow.SetActive(false);
	}
}
