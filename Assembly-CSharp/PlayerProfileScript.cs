/*
 * Keeps the player's persistent state in one lazily created PlayerProfile. It saves that state as
 * two XML files under Application.persistentDataPath: one holds stats, skills, ammo and city
 * position, the other inventory slots and quests. Load and Save choose the file pair from the
 * PlayerID stored in PlayerPrefs. The attribute names each Save method writes must match those its
 * Load method reads. A PlayerProfileScript component ensures the profile is loaded and, every
 * frame, recomputes level, max health and max stamina and refreshes static flags for carried key
 * items.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds no per-instance state; its static flags are shared with every reader and reflect the
/// inventory as of the last Update.
/// </summary>
public class PlayerProfileScript : MonoBehaviour
{
    public static bool hasCompass;
    public static bool hasFlashlight;
    public static bool hasLighter;
    public static bool hasMap;
    public static bool hasMedikit;
    public static bool hasLargeMedikit;
    public static bool hasWater;
    public static bool hasLemonade;
    
    public static bool PRO_VERSION = false;

    /// <summary>
    /// Loading in Awake makes current available to other components' Start methods. The call in
    /// Start does nothing once current is set.
    /// </summary>
    void Awake()
    {
        PlayerProfile.LoadIfRequired();
    }
    void Start() 
    {
        PlayerProfile.LoadIfRequired();
    }

    void Update()
    {
        // Level is always derived from xp here, so any direct write to playerLevel is replaced on
        // the next frame.
        PlayerProfile.current.playerLevel = GameMath.GetLevelByXP(PlayerProfile.current.xp);
        
        // The flags are cleared and rebuilt from scratch each frame, so consuming an item clears
        // its flag on the next frame. Several copies of one item still set only its one flag.
        hasCompass = false;
        hasFlashlight = false;
        hasLighter = false;
        hasMap = false;
        hasMedikit = false;
        hasLargeMedikit = false;
        hasWater = false;
        hasLemonade = false;
        foreach (var item in PlayerProfile.current.inventory)
        {
            if (item != null)
            {
                if (item.ItemType == InventoryItemType.Generic)
                {
                    // The cast relies on every item that reports the Generic type being a
                    // GenericItem.
                    GenericItem generic = (GenericItem)item;

                    if (generic.item == GenericItems.Compass)
                        hasCompass = true;
                    if (generic.item == GenericItems.Flashlight)
                        hasFlashlight = true;
                    if (generic.item == GenericItems.Pocket_Lighter)
                        hasLighter = true;
                    if (generic.item == GenericItems.Map)
                        hasMap = true;
                    if (generic.item == GenericItems.Normal_Medikit)
                        hasMedikit = true;
                    if (generic.item == GenericItems.Good_Medikit)
                        hasLargeMedikit = true;
                    if (generic.item == GenericItems.Water_Bottle)
                        hasWater = true;
                    if (generic.item == GenericItems.Lemonade)
                        hasLemonade = true;
                }
            }
        }

		// Each skill point adds 5, e.g. skill_health 4 gives 100 + 20 = 120. This overrides the
		// max values read from the profile file; current health is not clamped here.
		PlayerProfile.current.maxHealth = 100 + PlayerProfile.current.skill_health * 5;
		PlayerProfile.current.maxStamina = 100 + PlayerProfile.current.skill_stamina * 5;
    }
}


/// <summary>
/// Serializable data class; current holds the one instance that game code reads and writes.
/// </summary>
[System.Serializable]
public class PlayerProfile
{
    // Must be accessed through Load/LoadIfRequired
    public static PlayerProfile current = null;

    public string name = "Testplayer";
    public CharacterGender gender;
    public int headType;
    public int bodyType;

    public long money;
    public long xp;
    public int playerLevel;

    public int worldLevel;
    public int safeHouse = -1;

    public int skill_health;
    public int skill_stamina;
    public int skill_melee;
    public int skill_guns;
    
    public float health = 100;
    public float maxHealth = 100;
    public float stamina = 100;
    public float maxStamina = 100;
    
    /// <summary>
    /// Unspent skill points; AddXP adds one per level-up.
    /// </summary>
    public int availableSkills = 5;

    /// <summary>
    /// Ammo counts start at 100 for a new player and are stored in the profile file.
    /// </summary>
    public int ammo_pistol = 100;
    public int ammo_shotgun = 100;
    public int ammo_rifle = 100;
    
    // Player city position
    public Vector3 cityPosition;

    // Stored here
    public InventoryItemBase[] inventory = new InventoryItemBase[24];
    /// <summary>
    /// Starts at -1. A new profile sets it to 1, the slot of the starter weapon.
    /// </summary>
    public int weaponIndex = -1;

    /// <summary>
    /// Both quest lists live in the localdata file, with solved quests stored by id only.
    /// </summary>
    public List<int> solvedQuests = new List<int>();
    public List<Quest> activeQuests = new List<Quest>();

    /// <summary>
    /// A missing PlayerID in PlayerPrefs gives -1, which selects the "default" file pair. The two
    /// file loads are independent; either can be missing.
    /// </summary>
    public void Load()
    {
        int id = PlayerPrefs.GetInt("PlayerID", -1);
        LoadProfile(id);
        LoadInventoryAndQuests(id);
    }
    public void Save()
    {
        int id = PlayerPrefs.GetInt("PlayerID", -1);
        SaveProfile(id);
        SaveInventoryAndQuests(id);
    }

    /// <summary>
    /// If the file is missing nothing changes, so the field initializers act as the new-player
    /// values.
    /// </summary>
    public void LoadProfile(int profileID)
    {
        string filename = getFilename("profile", profileID);
        if (System.IO.File.Exists(filename))
        {
            System.Xml.XmlDocument document = new System.Xml.XmlDocument();
            // A null resolver stops XmlDocument from fetching external DTDs or entities the file
            // refers to.
            document.XmlResolver = null;
            document.Load(filename);

            // Every attribute read below must be present. GetAttribute returns an empty string for
            // a missing one, Parse then throws, and the profile is left partly filled.
            System.Xml.XmlElement root = document.GetElementsByTagName("profile")[0] as System.Xml.XmlElement;
            name = root.GetAttribute("name");
            gender = (CharacterGender)int.Parse(root.GetAttribute("gender"));
            headType = int.Parse(root.GetAttribute("headType"));
            bodyType = int.Parse(root.GetAttribute("bodyType"));

            // xp, money and the float fields parse with the invariant culture, matching how
            // SaveProfile writes them, so the device locale cannot change the decimal separator.
            xp = long.Parse(root.GetAttribute("xp"), System.Globalization.CultureInfo.InvariantCulture);
            money = long.Parse(root.GetAttribute("money"), System.Globalization.CultureInfo.InvariantCulture);
            playerLevel = int.Parse(root.GetAttribute("playerLevel"));
            
            worldLevel = int.Parse(root.GetAttribute("worldLevel"));
            safeHouse = int.Parse(root.GetAttribute("safeHouse"));

            maxHealth = float.Parse(root.GetAttribute("maxHealth"), System.Globalization.CultureInfo.InvariantCulture);
            // Current health and stamina are not stored, so a load always starts them full.
            health = maxHealth;
            maxStamina = float.Parse(root.GetAttribute("maxStamina"), System.Globalization.CultureInfo.InvariantCulture);
            stamina = maxStamina;

            availableSkills = int.Parse(root.GetAttribute("availableSkills"));
            
            skill_health = int.Parse(root.GetAttribute("skill_health"));
            skill_stamina = int.Parse(root.GetAttribute("skill_stamina"));
            skill_melee = int.Parse(root.GetAttribute("skill_melee"));
            skill_guns = int.Parse(root.GetAttribute("skill_guns"));
            
            ammo_pistol = int.Parse(root.GetAttribute("ammo_pistol"));
            ammo_shotgun = int.Parse(root.GetAttribute("ammo_shotgun"));
            ammo_rifle = int.Parse(root.GetAttribute("ammo_rifle"));
            
			cityPosition.x = float.Parse(root.GetAttribute("cityPosition_x"), System.Globalization.CultureInfo.InvariantCulture);
			cityPosition.y = float.Parse(root.GetAttribute("cityPosition_y"), System.Globalization.CultureInfo.InvariantCulture);
			cityPosition.z = float.Parse(root.GetAttribute("cityPosition_z"), System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Rebuilds the file from scratch and overwrites it, writing every attribute LoadProfile reads;
    /// current health and stamina are omitted.
    /// </summary>
    public void SaveProfile(int profileID)
    {
        string filename = getFilename("profile", profileID);
        System.Xml.XmlDocument document = new System.Xml.XmlDocument();
        System.Xml.XmlElement root = document.CreateElement("profile");
        document.AppendChild(root);

        root.SetAttribute("name", name);
        root.SetAttribute("gender", ((int)gender).ToString());
        root.SetAttribute("headType", headType.ToString());
        root.SetAttribute("bodyType", bodyType.ToString());

        root.SetAttribute("xp", xp.ToString(System.Globalization.CultureInfo.InvariantCulture));
        root.SetAttribute("money", money.ToString(System.Globalization.CultureInfo.InvariantCulture));
        root.SetAttribute("playerLevel", playerLevel.ToString());
        
        root.SetAttribute("worldLevel", worldLevel.ToString());
        root.SetAttribute("safeHouse", safeHouse.ToString());

        // These are saved, though PlayerProfileScript.Update recalculates both from the skills
        // every frame.
        root.SetAttribute("maxHealth", maxHealth.ToString(System.Globalization.CultureInfo.InvariantCulture));
        root.SetAttribute("maxStamina", maxStamina.ToString(System.Globalization.CultureInfo.InvariantCulture));

        root.SetAttribute("availableSkills", availableSkills.ToString(System.Globalization.CultureInfo.InvariantCulture));
        
        root.SetAttribute("skill_health", skill_health.ToString(System.Globalization.CultureInfo.InvariantCulture));
        root.SetAttribute("skill_stamina", skill_stamina.ToString(System.Globalization.CultureInfo.InvariantCulture));
        root.SetAttribute("skill_melee", skill_melee.ToString(System.Globalization.CultureInfo.InvariantCulture));
        root.SetAttribute("skill_guns", skill_guns.ToString(System.Globalization.CultureInfo.InvariantCulture));

        root.SetAttribute("ammo_pistol", ammo_pistol.ToString(System.Globalization.CultureInfo.InvariantCulture));
        root.SetAttribute("ammo_shotgun", ammo_shotgun.ToString(System.Globalization.CultureInfo.InvariantCulture));
        root.SetAttribute("ammo_rifle", ammo_rifle.ToString(System.Globalization.CultureInfo.InvariantCulture));
        
        root.SetAttribute("cityPosition_x", cityPosition.x.ToString(System.Globalization.CultureInfo.InvariantCulture));
        root.SetAttribute("cityPosition_y", cityPosition.y.ToString(System.Globalization.CultureInfo.InvariantCulture));
        root.SetAttribute("cityPosition_z", cityPosition.z.ToString(System.Globalization.CultureInfo.InvariantCulture));

        document.Save(filename);
    }

    /// <summary>
    /// Restores slots, equipped index and both quest lists from the localdata file, or sets up the
    /// starter kit when the file is absent.
    /// </summary>
    public void LoadInventoryAndQuests(int profileID)
    {
        string filename = getFilename("localdata", profileID);
        if (System.IO.File.Exists(filename))
        {
            System.Xml.XmlDocument document = new System.Xml.XmlDocument();
            document.XmlResolver = null;
            document.Load(filename);

			// Clearing first makes a reload replace rather than merge; this happens only when the
			// file exists.
			activeQuests.Clear();
			solvedQuests.Clear();
			for (int i = 0; i < inventory.Length; i++)
				inventory[i] = null;
			
			// GetElementsByTagName searches the whole document. Each index must be 0 to 23, or the
			// array access throws. Weapons are placed before generic items, so if both use one
			// index the generic item ends up in that slot.
			foreach (System.Xml.XmlElement element in document.GetElementsByTagName("weapon"))
            {
                int index = int.Parse(element.GetAttribute("index"));

				var weapon = new Weapon();
				weapon.chance_Critical = int.Parse(element.GetAttribute("chance_Critical"));
				weapon.chance_KnockOut = int.Parse(element.GetAttribute("chance_KnockOut"));
				weapon.maxDamage = int.Parse(element.GetAttribute("maxDamage"));
				weapon.minDamage = int.Parse(element.GetAttribute("minDamage"));
				weapon.minLevel = int.Parse(element.GetAttribute("minLevel"));
				weapon.name = element.GetAttribute("name");
				weapon.type = (Weapons)int.Parse(element.GetAttribute("type"));
				weapon.upgradeLevel = int.Parse(element.GetAttribute("upgradeLevel"));
				
				inventory[index] = weapon;
            }

			foreach (System.Xml.XmlElement element in document.GetElementsByTagName("generic"))
			{
				int index = int.Parse(element.GetAttribute("index"));
				var generic = new GenericItem();
				generic.item = (GenericItems)int.Parse(element.GetAttribute("item"));
				
				inventory[index] = generic;
			}

			foreach (System.Xml.XmlElement element in document.GetElementsByTagName("activequest"))
			{
				var quest = new Quest();
				quest.id = int.Parse(element.GetAttribute("id"));
				quest.type = (QuestType)int.Parse(element.GetAttribute("type"));
				quest.ownerLevel = int.Parse(element.GetAttribute("ownerLevel"));
				quest.questParameterInt = int.Parse(element.GetAttribute("questParameterInt"));
				quest.questParameterString = element.GetAttribute("questParameterString");
				quest.questStep = int.Parse(element.GetAttribute("questStep"));
				quest.storyStep = int.Parse(element.GetAttribute("storyStep"));
				quest.rewardMoney = int.Parse(element.GetAttribute("rewardMoney"));
				quest.targetLevel = int.Parse(element.GetAttribute("targetLevel"));
				quest.title = element.GetAttribute("title");
				quest.story = element.GetAttribute("story");
				
				// The reward weapon is stored flattened as rewardWeapon_ attributes on the quest
				// element and rebuilt here as a new Weapon.
				var weapon = new Weapon();
				weapon.chance_Critical = int.Parse(element.GetAttribute("rewardWeapon_chance_Critical"));
				weapon.chance_KnockOut = int.Parse(element.GetAttribute("rewardWeapon_chance_KnockOut"));
				weapon.maxDamage = int.Parse(element.GetAttribute("rewardWeapon_maxDamage"));
				weapon.minDamage = int.Parse(element.GetAttribute("rewardWeapon_minDamage"));
				weapon.minLevel = int.Parse(element.GetAttribute("rewardWeapon_minLevel"));
				weapon.name = element.GetAttribute("rewardWeapon_name");
				weapon.type = (Weapons)int.Parse(element.GetAttribute("rewardWeapon_type"));
				weapon.upgradeLevel = int.Parse(element.GetAttribute("rewardWeapon_upgradeLevel"));

				quest.rewardWeapon = weapon;
				
				activeQuests.Add(quest);
			}
			
			foreach (System.Xml.XmlElement element in document.GetElementsByTagName("solvedquest"))
			{
				int id = int.Parse(element.GetAttribute("id"));
				
				solvedQuests.Add(id);
			}
			
			// Reads the first inventory element; a file without one makes this throw.
			var inventoryNode = document.GetElementsByTagName("inventory")[0] as System.Xml.XmlElement;
			weaponIndex = int.Parse(inventoryNode.GetAttribute("weaponIndex"));
        }
        else
        {
            // Reached only without a file: the starter kit is a Map in slot 0 and a Bad-condition
            // Batton in slot 1, equipped. The other slots and quest lists are left as they are,
            // which on a fresh profile is empty.
            inventory[0] = new GenericItem() { item = GenericItems.Map };
            inventory[1] = Weapon.generate(Weapons.Batton, WeaponConditions.Bad, 1);
            weaponIndex = 1;
        }
    }

    /// <summary>
    /// Writes a profile root holding inventory, activequests and solvedquests elements, then
    /// overwrites the file.
    /// </summary>
    public void SaveInventoryAndQuests(int profileID)
    {
        string filename = getFilename("localdata", profileID);
        System.Xml.XmlDocument document = new System.Xml.XmlDocument();
        System.Xml.XmlElement root = document.CreateElement("profile");
        document.AppendChild(root);

        System.Xml.XmlElement inventoryNode = document.CreateElement("inventory");
        root.AppendChild(inventoryNode);
        inventoryNode.SetAttribute("weaponIndex", weaponIndex.ToString());
        
        System.Xml.XmlElement questsNode = document.CreateElement("activequests");
        root.AppendChild(questsNode);
        
        System.Xml.XmlElement solvedquestsNode = document.CreateElement("solvedquests");
        root.AppendChild(solvedquestsNode);

        // Each non-null slot becomes a weapon or generic element tagged with its slot index, so
        // loading restores it to the same slot. Any item not typed Weapon is cast to GenericItem,
        // so the inventory may hold only those two kinds.
        for (int i = 0; i < inventory.Length; i++)
        {
            if (inventory[i] != null)
            {
                if (inventory[i].ItemType == InventoryItemType.Weapon)
                {
                    System.Xml.XmlElement inventoryItemNode = document.CreateElement("weapon");
                    inventoryNode.AppendChild(inventoryItemNode);

                    var weapon = (Weapon)inventory[i];
                    inventoryItemNode.SetAttribute("index", i.ToString());
                    inventoryItemNode.SetAttribute("type", ((int)weapon.type).ToString());
                    inventoryItemNode.SetAttribute("name", weapon.name);
                    inventoryItemNode.SetAttribute("minLevel", weapon.minLevel.ToString());
                    inventoryItemNode.SetAttribute("minDamage", weapon.minDamage.ToString());
                    inventoryItemNode.SetAttribute("maxDamage", weapon.maxDamage.ToString());
                    inventoryItemNode.SetAttribute("upgradeLevel", weapon.upgradeLevel.ToString());
                    inventoryItemNode.SetAttribute("chance_Critical", weapon.chance_Critical.ToString());
                    inventoryItemNode.SetAttribute("chance_KnockOut", weapon.chance_KnockOut.ToString());
                }
                else
                {
                    System.Xml.XmlElement inventoryItemNode = document.CreateElement("generic");
                    inventoryNode.AppendChild(inventoryItemNode);

                    var generic = (GenericItem)inventory[i];
                    inventoryItemNode.SetAttribute("index", i.ToString());
                    inventoryItemNode.SetAttribute("item", ((int)generic.item).ToString());
                }
            }
        }
        
        // Every active quest needs a non-null title, story and rewardWeapon, since all three are
        // dereferenced here.
        foreach (var quest in activeQuests)
        {
            System.Xml.XmlElement questNode = document.CreateElement("activequest");
            questsNode.AppendChild(questNode);

            questNode.SetAttribute("id", quest.id.ToString());
            questNode.SetAttribute("type", ((int)quest.type).ToString());
            questNode.SetAttribute("title", quest.title.ToString());
            questNode.SetAttribute("story", quest.story.ToString());
            questNode.SetAttribute("questParameterInt", quest.questParameterInt.ToString());
            questNode.SetAttribute("questParameterString", quest.questParameterString);
            questNode.SetAttribute("ownerLevel", quest.ownerLevel.ToString());
            questNode.SetAttribute("targetLevel", quest.targetLevel.ToString());
            questNode.SetAttribute("questStep", quest.questStep.ToString());
            questNode.SetAttribute("storyStep", quest.storyStep.ToString());
            questNode.SetAttribute("rewardMoney", quest.rewardMoney.ToString());

            questNode.SetAttribute("rewardWeapon_type", ((int)quest.rewardWeapon.type).ToString());
            questNode.SetAttribute("rewardWeapon_name", quest.rewardWeapon.name);
            questNode.SetAttribute("rewardWeapon_minLevel", quest.rewardWeapon.minLevel.ToString());
            questNode.SetAttribute("rewardWeapon_minDamage", quest.rewardWeapon.minDamage.ToString());
            questNode.SetAttribute("rewardWeapon_maxDamage", quest.rewardWeapon.maxDamage.ToString());
            questNode.SetAttribute("rewardWeapon_upgradeLevel", quest.rewardWeapon.upgradeLevel.ToString());
            questNode.SetAttribute("rewardWeapon_chance_Critical", quest.rewardWeapon.chance_Critical.ToString());
            questNode.SetAttribute("rewardWeapon_chance_KnockOut", quest.rewardWeapon.chance_KnockOut.ToString());
        }
        
        // The loader finds solvedquest elements by tag name anywhere in the document.
        foreach (var questID in solvedQuests)
        {
            System.Xml.XmlElement solvedquestNode = document.CreateElement("solvedquest");
            questsNode.AppendChild(solvedquestNode);

            solvedquestNode.SetAttribute("id", questID.ToString());
        }
        
        document.Save(filename);
    }

    /// <summary>
    /// For example, ("profile", 7) gives profile_0007.xml and ("localdata", -1) gives
    /// localdata_default.xml. Any negative id maps to default; "0000" only pads, so 12345 stays
    /// five digits.
    /// </summary>
    string getFilename(string prefix, int profileID)
    {
        if (profileID < 0)
            return System.IO.Path.Combine(Application.persistentDataPath, prefix + "_" + "default" + ".xml");

        return System.IO.Path.Combine(Application.persistentDataPath, prefix + "_" + profileID.ToString("0000") + ".xml");
    }

    /// <summary>
    /// Creates and loads current only once. Later calls keep the existing instance, including any
    /// unsaved changes.
    /// </summary>
    public static void LoadIfRequired()
    {
        if (current == null)
        {
            current = new PlayerProfile();
            current.Load();
        }
    }

    /// <summary>
    /// Scans from slot 0 and clears only the first generic item of the given kind. It returns
    /// false, with the inventory unchanged, when none is carried.
    /// </summary>
    public bool ConsumeItem(GenericItems itemType)
    {
        for (int i = 0; i < inventory.Length; i++)
        {
            if (inventory[i] != null)
            {
                if (inventory[i].ItemType == InventoryItemType.Generic)
                {
                    var generic = (GenericItem)inventory[i];
                    if (generic.item == itemType)
                    {
                        inventory[i] = null;
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Gives one skill point per call however many levels the xp jumps, e.g. going from level 2 to
    /// 4 still adds 1. It returns true only when the level rises.
    /// </summary>
    public bool AddXP(int value)
    {
        int oldPlayerLevel = playerLevel;
        xp += value;
        playerLevel = GameMath.GetLevelByXP(xp);
        
        if (playerLevel > oldPlayerLevel)
        {
            availableSkills += 1;
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// Fills the lowest-numbered empty slot. It returns false and stores nothing when all 24 slots
    /// are taken.
    /// </summary>
    public bool AddInventoryItem(InventoryItemBase itm)
    {
        for (int i = 0; i < inventory.Length; i++)
        {
            if (inventory[i] == null)
            {
                inventory[i] = itm;
                return true;
            }
        }

        return false;
    }

    public bool HasQuestSolved(int questID)
    {
        return solvedQuests.Contains(questID);
    }

    /// <summary>
    /// Linear search of the active quests by id; HasQuestSolved checks the separate solved-id list
    /// instead.
    /// </summary>
    public bool HasQuestOpen(int questID)
    {
        foreach (var quest in activeQuests)
        {
            if (quest.id == questID)
                return true;
        }

        return false;
    }
}
