/*
 * Keeps the safe-house lighting fixed and rebuilds the quest NPCs for the current world level on
 * each reload, counting entries to show an ad on some visits.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class SafeHouseScript : MonoBehaviour
{
	public Light worldLight;

	static int enteredSafeHouseCount = 0;

	GameObject npcContainer;

	// Update is called once per frame
	void Update()
	{
		// Reapplied every frame, so these colours override any other lighting change while this
		// component runs.
		worldLight.color = new Color(250f / 255f, 250f / 255f, 210f / 255f);
		RenderSettings.ambientLight = new Color(98f / 255f, 100f / 255f, 105f / 255f);

	}

	public void ReloadLevel()
	{
		// Destroying the old container first stops repeated reloads from stacking duplicate NPCs.
		if (npcContainer != null)
		{
			Destroy(npcContainer);

		}

		npcContainer = new GameObject();
		npcContainer.transform.parent = transform;
		npcContainer.transform.position = Vector3.zero;

		foreach (Quest q in PlayerProfile.current.activeQuests)
		{
			// Only quests at their first step that target this level spawn an NPC, placed at a
			// random spot and turned 180 degrees.
			if (q.targetLevel == PlayerProfile.current.worldLevel && q.questStep == 0)
			{
				if (q.type == QuestType.FindPerson || q.type == QuestType.BringItem) {
					GameObject npcGameObject = Instantiate(Prefabs.current.npc, npcContainer.transform);
					npcGameObject.transform.localPosition = new Vector3(Random.Range(-1.5f, 1.5f), 0f, Random.Range(-3f, 3f));
					npcGameObject.transform.rotation = Quaternion.Euler(0, 180, 0);

					NpcScript npc = npcGameObject.GetComponent<NpcScript>();
					npc.SetID(q.id);
					npc.npcType = NpcTypes.Quest;
					Debug.Log("QUEST NPC: " + q.id);
				}
			}



			Debug.Log("CURRENTLEVEL: " + PlayerProfile.current.worldLevel);
			Debug.Log("QUESTLEVEL: " + q.targetLevel);
		}

		// The static count spans all instances, so an ad is tried only on the second and sixth
		// entries, and only outside the pro version.
		enteredSafeHouseCount++;
		if (enteredSafeHouseCount == 2 || enteredSafeHouseCount == 6)
		{
			if (!PlayerProfileScript.PRO_VERSION)
			{
				if (Advertisement.IsReady())
				{
					Advertisement.Show();
				}
			}
		}
	}
}
