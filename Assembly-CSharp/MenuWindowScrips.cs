/*
 * The pause menu, with a settings sub-panel. Resume closes all windows. Exit saves the profile,
 * then loads "MenuScene". The settings buttons toggle the directional light's shadows and the
 * global audio volume. reloadLabels rewrites the button captions to match.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuWindowScrips : MonoBehaviour
{
	public GameObject panel_Menu;
	public GameObject panel_Settings;

	public Text btn_text_shadows;
	public Text btn_text_sound;

	public Light directionalLight;

	public void ShowWindow()
	{
		GuiScript.current.audio_click.Play();
		GuiScript.current.closeWindows();
		panel_Menu.SetActive(true);
		panel_Settings.SetActive(false);
		gameObject.SetActive(true);
	}

	public void Click_Resume()
	{
		GuiScript.current.audio_click.Play();
		GuiScript.current.closeWindows();
	}

	public void Click_Settings()
	{
		GuiScript.current.audio_click.Play();
		panel_Menu.SetActive(false);
		panel_Settings.SetActive(true);
		reloadLabels();
	}

	public void Click_Exit()
	{
		GuiScript.current.audio_click.Play();
		GuiScript.current.closeWindows();
		// The profile is saved before the scene load, which replaces the current scene.
		PlayerProfile.current.Save();
		SceneManager.LoadScene("MenuScene");
	}

	public void Click_Settings_Back()
	{
		GuiScript.current.audio_click.Play();
		panel_Settings.SetActive(false);
		panel_Menu.SetActive(true);
	}

	public void Click_Settings_Shadows()
	{
		GuiScript.current.audio_click.Play();
		// Switches only between Soft and None. Any other shadow mode counts as on and turns off.
		if (directionalLight.shadows == LightShadows.None)
			directionalLight.shadows = LightShadows.Soft;
		else
			directionalLight.shadows = LightShadows.None;
		reloadLabels();
	}

	public void Click_Settings_Sound()
	{
		GuiScript.current.audio_click.Play();
		// Any volume above zero counts as on and mutes. Turning sound back on always restores full
		// volume 1.
		if (AudioListener.volume > 0f)
			AudioListener.volume = 0f;
		else
			AudioListener.volume = 1f;

		reloadLabels();
	}

	private void reloadLabels()
	{
		btn_text_shadows.text = "SHADOWS: " + (directionalLight.shadows == UnityEngine.LightShadows.None ? "OFF" : "ON");
		btn_text_sound.text = "SOUND: " + (AudioListener.volume == 0 ? "OFF" : "ON");
	}

}
