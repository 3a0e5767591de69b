/*
 * Holds the static registry of zombies in the loaded level and the current singleton. It tells
 * which level root is active, with the city as the fallback. Each frame it shows HUD buttons from
 * PlayerProfileScript flags and the death panel once health reaches 0. On the first Update it
 * moves the player into a stored safehouse. Click_Respawn charges a tenth of the player's money
 * and returns them to the safehouse or the city. On non-mobile platforms, T saves a numbered
 * screenshot.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class GameScript : MonoBehaviour
{
    /// <summary>
    /// Keyed by zombie id; ChunkedCityScript removes entries when it unloads chunks.
    /// </summary>
    public static Dictionary<int, ZombieScript> currentLevelZombies = new Dictionary<int, ZombieScript>();

    public static GameScript current;

    public GameObject hud_button_map;
    public GameObject hud_button_heal;
    public GameObject hud_button_healStrong;
    public GameObject hud_button_water;
    public GameObject hud_button_lemonade;
    public GameObject hud_compass;

    public GameObject level_city;
    public GameObject level_safehouse;
    public GameObject level_subway;
    public GameObject level_appartment;
    public GameObject level_churchfinal;

    public GameObject panel_dead;


    bool started = false;
    LANMultiplayerScript mutliplayer;


    /// <summary>
    /// Checks level roots in this order and returns the first active one; the city comes back even
    /// when it is inactive.
    /// </summary>
    public GameObject getCurrentLevel() {
        if (level_safehouse.activeSelf) { 
            return level_safehouse;
        } else if (level_subway.activeSelf) {
            return level_subway;
        } else if (level_appartment.activeSelf) {
            return level_appartment;
        } else if (level_churchfinal.activeSelf) {
            return level_churchfinal;
        } else {
            return level_city;
        }
    }
    void Awake()
    {
        started = false;
        current = this;
    }
    void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        started = false;
        current = this;

        // Builds the city grid before the first Update, which may change level.
        level_city.GetComponent<ChunkedCityScript>().initChunks();

        mutliplayer = GetComponent<LANMultiplayerScript>();
    }


    void Update()
    {
        // The large medikit and lemonade buttons hide the normal ones.
        hud_button_heal.SetActive(PlayerProfileScript.hasMedikit && !PlayerProfileScript.hasLargeMedikit);
        hud_button_healStrong.SetActive(PlayerProfileScript.hasLargeMedikit);

        hud_button_water.SetActive(PlayerProfileScript.hasWater && !PlayerProfileScript.hasLemonade);
        hud_button_lemonade.SetActive(PlayerProfileScript.hasLemonade);

        hud_button_map.SetActive(PlayerProfileScript.hasMap);
        hud_compass.SetActive(PlayerProfileScript.hasCompass);

        panel_dead.SetActive(PlayerProfile.current.health <= 0);

        // Runs once, on the first frame; a safeHouse value above 0 means one is stored.
        if (!started) {
            started = true;
            if (PlayerProfile.current.safeHouse > 0) {
                LevelGateScript.changeLevel(PlayerProfile.current.safeHouse);
            }
        }

        mutliplayer.UpdateMpUI();


        if (!Application.isMobilePlatform && Input.GetKeyDown(KeyCode.T)) {
            string folder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures), "UnityEditor");

            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);

            // Takes the first free name from pic_01.png upward; past 99 the number gets three
            // digits.
            int i = 1;

            string filePath = Path.Combine(folder, "pic_" + (i.ToString("00")) + ".png");
            while (File.Exists(filePath)) {
                i++;
                filePath = Path.Combine(folder, "pic_" + (i.ToString("00")) + ".png");
            }

            ScreenCapture.CaptureScreenshot(filePath);

            Debug.Log("Screenshot saved: " + filePath);
        }
    }

    public void Click_Respawn() {
        GuiScript.current.audio_click.Play();

        // Integer division, so 1234 money costs 123.
        long respawnCost = PlayerProfile.current.money / 10;

        PlayerProfile.current.money -= respawnCost;

        GuiScript.current.ShowAlert("-" + respawnCost.ToString() + " $");

        PlayerProfile.current.health = PlayerProfile.current.maxHealth;
        if (PlayerProfile.current.safeHouse > 0) {
            LevelGateScript.changeLevel(PlayerProfile.current.safeHouse);
        } else {
            // In chunk (49, 49) of the city grid, in the middle of its width.
            PlayerProfile.current.cityPosition = new Vector3(49 * 60 + 30, 0, 49 * 60 + 10);
            // Level 0 is entered with the respawn position and worldLevel set just before the
            // change.
            PlayerProfile.current.worldLevel = -1;
            LevelGateScript.changeLevel(0);
        }
    }
}
