/*
 * Moves the player between the open city and its interior levels; a gate, which is a kind of loot
 * box, calls changeLevel with its levelID when looted. changeLevel clears zombies, swaps which
 * level object is active, reloads the target level and places the player and camera. On a return
 * to the city, the player is put at the map position of the level just left, taken from
 * worldPositionByLevelID. worldLevel in the profile is updated before anything else.
 */
using UnityEngine;

public class LevelGateScript : LootBoxScript {

    public int levelID;

	// Use this for initialization
	void Start () {
        // Adds a gate marker as a child, 0.25 units above the gate.
        Instantiate(Prefabs.current.gateMarker, transform).transform.localPosition = new Vector3(0, 0.25f, 0);
	}
	
	/// <summary>
	/// Looting a gate changes the level instead of handing out items.
	/// </summary>
	public override void loot() {
        activate();
    }

    public void activate() {
        changeLevel(levelID);
    }

    public static void changeLevel(int id) {
        Debug.Log("Change Level: " + id);

        // The old ID is kept so the player can be put back in the city next to the level they
        // left.
        int oldLevelID = PlayerProfile.current.worldLevel;
        PlayerProfile.current.worldLevel = id;

        // Zombies belong to the level being left, so they are destroyed and the registry is
        // cleared.
        foreach(var zombie in GameScript.currentLevelZombies.Values) {
            Destroy(zombie.gameObject);
        }
        GameScript.currentLevelZombies.Clear();

        // An ID of 0 or less means the city. Its chunks are unloaded whenever the old level was
        // the city, including city-to-city changes.
        if (oldLevelID <= 0)
            GameScript.current.level_city.GetComponent<ChunkedCityScript>().UnloadAllChunks();

        if (id <= 0) {
            GameScript.current.level_safehouse.SetActive(false);
            GameScript.current.level_subway.SetActive(false);
            GameScript.current.level_appartment.SetActive(false);
            GameScript.current.level_churchfinal.SetActive(false);
            GameScript.current.level_city.SetActive(true);

            // Places the player at the spot worldPositionByLevelID gives for the old level, with
            // the camera offset by (1, 7, 6).
            PlayerScript.current.transform.position = worldPositionByLevelID(oldLevelID);
            PlayerScript.current.resetTarget();
            
            CameraScript.current.setPosition(PlayerScript.current.transform.position + new Vector3(1, 7, 6));

            bool targetChurch = false;
            // The gate for level 666 is shown only while an active quest with id 0 has targetLevel
            // 666.
            foreach(Quest quest in PlayerProfile.current.activeQuests) {
                if(quest.id == 0 && quest.targetLevel == 666) {
                    targetChurch = true;
                }
            }
            GameScript.current.level_city.GetComponent<ChunkedCityScript>().levelGate_ChurchFinal.SetActive(targetChurch);
        }
        else if(id == 666) {
            GameScript.current.level_safehouse.SetActive(false);
            GameScript.current.level_appartment.SetActive(false);
            GameScript.current.level_subway.SetActive(false);
            GameScript.current.level_city.SetActive(false);
            GameScript.current.level_churchfinal.SetActive(true);

            PlayerScript.current.transform.position = new Vector3(0, 0, 0);
            PlayerScript.current.transform.rotation = Quaternion.identity;
            PlayerScript.current.resetTarget();
            
            CameraScript.current.setPosition(new Vector3(1f, 7f, 6f));
        }
        else {
            // Other IDs index the city's sub-level table, and the entry's type chooses which level
            // object is activated and reloaded.
            var subLevels = GameScript.current.level_city.GetComponent<ChunkedCityScript>().getSubLevels();
            var sub = subLevels[id];

            GameScript.current.level_city.SetActive(false);
            if (sub.type == LevelTypes.SafeHouse) {
                GameScript.current.level_subway.SetActive(false);
                GameScript.current.level_appartment.SetActive(false);
                GameScript.current.level_churchfinal.SetActive(false);
                GameScript.current.level_safehouse.SetActive(true);
                GameScript.current.level_safehouse.GetComponent<SafeHouseScript>().ReloadLevel();

                foreach(NpcScript npc in GameScript.current.level_safehouse.GetComponentsInChildren<NpcScript>(true)) {
                    npc.ReloadInventory();
                }
                

                // Entering a safe house records its ID in the profile and saves the profile.
                PlayerProfile.current.safeHouse = id;
                PlayerScript.current.transform.position = new Vector3(0, 0, -6);
                PlayerScript.current.transform.rotation = Quaternion.identity;
                PlayerScript.current.resetTarget();
                
                CameraScript.current.setPosition(new Vector3(1f, 7f, 6f));

                PlayerProfile.current.Save();
            }
            else if(sub.type == LevelTypes.Subway) {
                GameScript.current.level_safehouse.SetActive(false);
                GameScript.current.level_appartment.SetActive(false);
                GameScript.current.level_churchfinal.SetActive(false);
                GameScript.current.level_subway.SetActive(true);
                GameScript.current.level_subway.GetComponent<SubwayLevelScript>().ReloadLevel();
                foreach (NpcScript npc in GameScript.current.level_subway.GetComponentsInChildren<NpcScript>(true)) {
                    npc.ReloadInventory();
                }

                PlayerScript.current.transform.position = new Vector3(0, 0, 0);
                PlayerScript.current.transform.rotation = Quaternion.identity;
                PlayerScript.current.resetTarget();
                
                CameraScript.current.setPosition(new Vector3(1f, 7f, 6f));
            }
            else if (sub.type == LevelTypes.Appartment) {
                GameScript.current.level_safehouse.SetActive(false);
                GameScript.current.level_subway.SetActive(false);
                GameScript.current.level_churchfinal.SetActive(false);
                GameScript.current.level_appartment.SetActive(true);
                GameScript.current.level_appartment.GetComponent<FlatLevelScript>().ReloadLevel();
                foreach (NpcScript npc in GameScript.current.level_appartment.GetComponentsInChildren<NpcScript>(true)) {
                    npc.ReloadInventory();
                }

                PlayerScript.current.transform.position = new Vector3(0, 0, 0);
                PlayerScript.current.transform.rotation = Quaternion.identity;
                PlayerScript.current.resetTarget();
                
                CameraScript.current.setPosition(new Vector3(1f, 7f, 6f));
            }
        }
    }

    public static Vector3 worldPositionByLevelID(int levelID) {
        if(levelID <= 0) {
            // For the city, this returns the saved city position.
            return PlayerProfile.current.cityPosition;
        }
        else if(levelID == 666) {
            return new Vector3(3630, 0, 3651);
        }
        else {
            // Sub-levels are placed by their chunk coordinates cX and cZ and their facing cF.
            var subLevels = GameScript.current.level_city.GetComponent<ChunkedCityScript>().getSubLevels();
            var sub = subLevels[levelID];

            // Starts from a fixed local offset, plus a per-type offset for the entrance.
            var localPos = new Vector3(-20, 0, -20);

            if(sub.type == LevelTypes.Appartment) {
                localPos += new Vector3(5.1f, 0, 10);
            }
            else if(sub.type == LevelTypes.SafeHouse) {
                localPos += new Vector3(0, 0, 6);
            }
            else if (sub.type == LevelTypes.Subway) {
                localPos += new Vector3(2.4f, 0, 9);
            }

            // Rotates the offset by 90 degrees times cF about the vertical axis, then adds the
            // chunk centre, with chunks 60 units wide. For an Appartment with cX 2, cZ 3 and cF 0,
            // the local offset is (-14.9, 0, -10) and the world position is (135.1, 0, 200). With
            // cF 1 the offset turns to (-10, 0, 14.9), giving (140, 0, 224.9).
            localPos = Matrix4x4.Rotate(Quaternion.Euler(0, 90 * sub.cF, 0)).MultiplyPoint(localPos);
            return new Vector3(sub.cX * 60 + 30 + localPos.x, 0, sub.cZ * 60 + 30 + localPos.z);
        }
    }
}
