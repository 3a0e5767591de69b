/*
 * Multiplayer window. Every frame it shows the default panel only in the PRO version, and an
 * upgrade prompt otherwise.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MultiplayerWindow : MonoBehaviour {

	public GameObject panel_default;
	public GameObject panel_prorequired;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		panel_default.SetActive(PlayerProfileScript.PRO_VERSION);
		panel_prorequired.SetActive(!PlayerProfileScript.PRO_VERSION);
	}

	public void ShowDialog()
	{
		GuiScript.current.audio_click.Play();
		gameObject.SetActive(true);
	}
		
	public void Click_Close()
	{
		GuiScript.current.audio_click.Play();
		GuiScript.current.closeWindows();
	}

	public void Click_GetPRO()
	{
		GuiScript.current.closeWindows();
		PlayerProfile.current.Save();
		// Sets a static flag before the scene load, for MenuScript in the menu scene to read.
		MenuScript.shodProDialogOnStart = true;
		SceneManager.LoadScene("MenuScene");
	}
}
