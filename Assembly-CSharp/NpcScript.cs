/*
 * Drives a talkable NPC that is also a loot box. On Start it rebuilds its id, name, stock and look
 * from npcType. When looted it opens the trade window, a quest dialog or a plain dialog. Weapons,
 * Trade and Medic NPCs fill the 24-slot inventory with random stock. Quest NPCs and the default
 * kind take their look from the matching active quest or from a seed built from worldLevel and
 * npcIndex, so the same world level yields the same people. Quests are linked to NPCs by comparing
 * Quest.id with this NPC's id.
 */
using UnityEngine;
using System.Collections.Generic;

public class NpcScript : LootBoxScript {
    public Transform marker;
    
    public NpcTypes npcType;
    public string name;
    public int npcIndex;
    /// <summary>
    /// Stays -1 until ReloadInventory works it out or, for Quest NPCs, SetID assigns it. Every
    /// quest lookup in this class compares against this value.
    /// </summary>
    private int id = -1;
    
    public CharacterModelScript model;

    /// <summary>
    /// Same size as the player's inventory; slots past the generated stock stay null.
    /// </summary>
    public InventoryItemBase[] inventory = new InventoryItemBase[24];
	
	public static string[] names_male = new string[] { "Oliver", "Jack", "Harry", "Alfie", "Charlie", "Thomas", "William", "Joshua", "George", "James", "Daniel", "Jacob", "Ethan", "Samuel", "Joseph", "Dylan", "Mohammed", "Noah", "Oscar", "Lucas", "Alexander", "Benjamin", "Max", "Archie", "Riley", "Jayden", "Lewis", "Logan", "Jake", "Ryan", "Tyler", "Liam", "Henry", "Finley", "Leo", "Isaac", "Luke", "Adam", "Matthew", "Harrison", "Edward", "Connor", "Freddie", "Mason", "Harvey", "Nathan", "Jamie", "Theo", "Zachary", "Alex", "Michael", "Toby", "Aaron", "Kai", "Harley", "Sebastian", "Owen", "Leon", "Cameron", "Charles", "Ollie", "David", "Aiden", "Finlay", "Louis", "Luca", "Reuben", "Kian", "Ben", "Kyle", "Louie", "Evan", "Ashton", "Gabriel", "Bailey", "Hayden", "Joel", "Arthur", "Bobby", "Reece", "Elliot", "Jude", "Caleb", "Stanley", "Kieran", "Robert", "Aidan", "Brandon", "Sam", "John", "Frederick", "Jenson", "Taylor", "Dexter", "Kayden", "Bradley" };
	public static string[] names_female = new string[] { "Olivia", "Sophie", "Emily", "Lily", "Amelia", "Jessica", "Ruby", "Chloe", "Grace", "Evie", "Ava", "Isabella", "Mia", "Maisie", "Daisy", "Poppy", "Isabelle", "Ella", "Freya", "Charlotte", "Lucy", "Isla", "Megan", "Holly", "Scarlett", "Imogen", "Sophia", "Phoebe", "Ellie", "Summer", "Hannah", "Millie", "Lola", "Abigail", "Erin", "Lacey", "Eva", "Amy", "Lilly", "Katie", "Jasmine", "Molly", "Alice", "Layla", "Brooke", "Lexi", "Sienna", "Emma", "Elizabeth", "Leah", "Gracie", "Amber", "Matilda", "Florence", "Amelie", "Georgia", "Maya", "Isabel", "Rosie", "Bethany", "Eleanor", "Sofia", "Paige", "Anna", "Faith", "Caitlin", "Madison", "Lexie", "Hollie", "Lauren", "Emilia", "Keira", "Skye", "Esme", "Isobel", "Zara", "Julia", "Niamh", "Tia", "Aimee", "Maddison", "Rebecca", "Sarah", "Zoe", "Martha", "Harriet", "Evelyn", "Tilly", "Annabelle", "Rose", "Maria", "Nicole", "Eliza", "Heidi", "Liala", "Aisha", "Alexandra", "Libby", "Maryam", "Maisy" };
	
	public int GetID()
	{
		return id;
	}
	public void SetID(int newID)
	{
		id = newID;
	}

    void Start()
    {
		ReloadInventory();
    }

	public void ReloadInventory()
	{
		// Quest NPCs keep the id given through SetID; every other type derives it here. For
		// example, worldLevel 3 and npcIndex 2 give 3 + 200000 = 200003.
		if (npcType != NpcTypes.Quest)
			id = PlayerProfile.current.worldLevel + npcIndex * 100000;

		for (int i = 0; i < inventory.Length; i++)
			inventory[i] = null;

		if (npcType == NpcTypes.Weapons)
		{
			name = "Weapons";

			// Integer Random.Range excludes its upper bound, so this gives 5 to 11 weapons. The
			// ammo-range items that follow add 3 to 11 more, using at most 22 of the 24 slots.
			int weaponCount = Random.Range (5, 12);
			for (int i = 0; i < weaponCount; i++)
				inventory[i] = Weapon.generate(PlayerProfile.current.playerLevel + 5);

			int limit = weaponCount + Random.Range (3, 12);
			for (int i = weaponCount; i < limit; i++)
			{
				var stockItem = new GenericItem();
				// Casts the integer codes 30, 31 or 32 to GenericItems.
				stockItem.item = (GenericItems)Random.Range(30, 33);

				inventory[i] = stockItem;
			}
		}
		else if (npcType == NpcTypes.Trade)
		{
			name = "Trader";
			// Gives 0 to 23 items, so a Trader can have no stock at all; item codes are 0 to 29.
			int limit = Random.Range(0, 24);
			for (int i = 0; i < limit; i++)
			{
				var stockItem = new GenericItem();
				stockItem.item = (GenericItems)Random.Range(0, 30);

				inventory[i] = stockItem;
			}
		}
		else if (npcType == NpcTypes.Medic)
		{
			name = "Medic";
			int limit = Random.Range(0, 24);
			for (int i = 0; i < limit; i++)
			{
				var stockItem = new GenericItem();
				// Medic stock uses only item codes 0 to 6.
				stockItem.item = (GenericItems)Random.Range(0, 7);

				inventory[i] = stockItem;
			}
		}
		else if (npcType == NpcTypes.Quest)
		{
			Quest quest = null;
			// The loop has no break, so if several active quests share this id the last one wins.
			foreach (var activeQuest in PlayerProfile.current.activeQuests)
			{
				if (activeQuest.id == id)
					quest = activeQuest;
			}

			// Use Quest Data
			if (model != null && quest != null)
			{
				model.gender = (CharacterGender)quest.questParameterInt;
				name = quest.questParameterString;
				if (quest.id == 0)
				{
					// Story
					Story.SetupCharacter(model, quest);
				}
				else
				{
					// Seeding with the quest id gives the same quest NPC the same body and head on
					// every reload.
					Random.InitState(id);

					if (model.gender == CharacterGender.Male)
					{
						model.bodyIndex = Random.Range(0, model.bodies_male.Length);
						model.headIndex = Random.Range(0, model.heads_male.Length);
					}
					else
					{
						model.bodyIndex = Random.Range(0, model.bodies_female.Length);
						model.headIndex = Random.Range(0, model.heads_female.Length);
					}
				}
			}
		}
		else 
		{
			name = "xxx";

			// Seeding per worldLevel and npcIndex pair makes gender, body, head, name and
			// visibility repeat for the same pair. The draws happen in a fixed order. When model
			// is null, the visibility roll becomes the first draw after seeding.
			Random.InitState(PlayerProfile.current.worldLevel + npcIndex);

			if (model != null)
			{				
				model.gender = Random.Range(0, 2) == 0 ? CharacterGender.Male : CharacterGender.Female;
				if (model.gender == CharacterGender.Male)
				{
					model.bodyIndex = Random.Range(0, model.bodies_male.Length);
					model.headIndex = Random.Range(0, model.heads_male.Length);
					name = names_male[Random.Range(0, names_male.Length)];
				}
				else
				{
					model.bodyIndex = Random.Range(0, model.bodies_female.Length);
					model.headIndex = Random.Range(0, model.heads_female.Length);
					name = names_female[Random.Range(0, names_female.Length)];
				}
			}
			
			// Range(0,5) yields 0 to 4, so 3 in 5 NPCs with index above 0 are shown; index 0 is
			// always active.
			if (npcIndex > 0)
				gameObject.SetActive (Random.Range(0,5) < 3);
			else
				gameObject.SetActive (true);
		}
	}
	
	/// <summary>
	/// Unseeded pick that follows the global generator's current state, including any seed set by
	/// ReloadInventory.
	/// </summary>
	public static string GetRandomName(CharacterGender gender)
	{
		if (gender == CharacterGender.Male)
			return names_male[Random.Range(0, names_male.Length)];
		else
			return names_female[Random.Range(0, names_female.Length)];
		
	}
	
	public override void loot()
	{
		PlayerScript.current.resetTarget();
		Debug.Log("TALK: " + npcType.ToString());

		// A Medic heals the player to full maxHealth before the trade window opens.
		if (npcType == NpcTypes.Medic)
		{
			PlayerProfile.current.health = PlayerProfile.current.maxHealth;
		}
		
		if (npcType == NpcTypes.Weapons || npcType == NpcTypes.Trade || npcType == NpcTypes.Medic)
		{
			GuiScript.current.windows[GuiScript.WINDOW_TRADE].GetComponent<TradeWindowScript>().ShowDialog(this);
		}
		else if (npcType == NpcTypes.Quest)
		{
			Quest quest = null;
			foreach (var activeQuest in PlayerProfile.current.activeQuests)
			{
				if (activeQuest.id == id)
					quest = activeQuest;
			}
			
			if (quest != null)
			{
				var wnd = GuiScript.current.windows[GuiScript.WINDOW_NPC].GetComponent<NpcDialogWindow>();

				// A story quest advances the story before the dialog shows. The quest's title
				// alert appears only once the dialog's callback runs.
				if (quest.id == 0)
				{
					// Story
					Story.current.NextQuest();
					wnd.ShowStoryDialog(name, quest.CreateDescription(), delegate {
						
						GuiScript.current.ShowAlert(quest.title);

					});
				}
				else if (quest.type == QuestType.BringItem)
				{
					// A dialog shows only while the quest is at step 0. Its callback sets step 1,
					// which the ordinary NPC with the same id checks before paying the reward.
					if (quest.questStep == 0)
					{
						wnd.ShowQuestDialog(name, Localizer.Quest_GenerateText_BringItem_Brought(), delegate {
							
							quest.questStep = 1;
							GuiScript.current.ShowAlert(Localizer.msg_questsolved);
						});
					}
				}
				else if (quest.type == QuestType.FindPerson)
				{
					if (quest.questStep == 0)
					{
						wnd.ShowQuestDialog(name, Localizer.Quest_GenerateText_FindPerson_Found(), delegate {
							
							quest.questStep = 1;
							GuiScript.current.ShowAlert(Localizer.msg_questsolved);
						});
					}
				}

				// Runs whenever a matching quest was found, whichever dialog was shown, and turns
				// off both colliders on this NPC.
				gameObject.GetComponent<SphereCollider>().enabled = false;
				gameObject.GetComponent<CapsuleCollider>().enabled = false;
			}
		}
		else
		{
			Debug.Log("Talking to: " + name);
			
			Quest quest = null;
			foreach (var activeQuest in PlayerProfile.current.activeQuests)
			{
				if (activeQuest.id == id)
					quest = activeQuest;
			}
			
			// An ordinary NPC whose id matches a quest at step 1 or higher offers the reward;
			// otherwise the plain dialog opens.
			if (quest != null && quest.questStep > 0)
			{
				var wnd = GuiScript.current.windows[GuiScript.WINDOW_NPC].GetComponent<NpcDialogWindow>();
				wnd.ShowQuestDialog(name, Localizer.Quest_GenerateText_Completed(), delegate {
					
					// Done
					PlayerProfile.current.solvedQuests.Add(quest.id);
					PlayerProfile.current.activeQuests.Remove(quest);

					PlayerProfile.current.money += quest.rewardMoney;
					PlayerProfile.current.AddInventoryItem(quest.rewardWeapon);
					
					GuiScript.current.ShowAlert(Localizer.msg_questcompleted);
				});
			}
			else
			{
				GuiScript.current.windows[GuiScript.WINDOW_NPC].GetComponent<NpcDialogWindow>().ShowDialog(this);
			}
		}
	}
	
	void Update()
	{
		// LookAt points the marker's forward axis at the camera. The 180-degree turn about its own
		// up axis then leaves forward pointing directly away from the camera.
		marker.LookAt(CameraScript.current.transform.position, Vector3.up);
		marker.RotateAround(marker.position, marker.up, 180);
	}
}
