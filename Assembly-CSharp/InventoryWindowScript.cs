/*
 * Drives the player inventory screen. Update copies level progress, money, ammo, the equipped
 * weapon icon and skill points into labels every frame. Click_Show opens the window and fills up
 * to five quest buttons. ShowDetails records a slot in curentItemIndex, and the Drop and Equip
 * handlers then act on that slot. Click_Quest works the same way with curentQuestIndex for the
 * dismiss handler.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.SocialPlatforms;

public class InventoryWindowScript : MonoBehaviour {

    #region Stats

    public Text label_level;
    public Image icon_weapon;
    public Text label_nextLevel;
    public Text label_money;
    public Text label_ammo_pistol;
    public Text label_ammo_shotgun;
    public Text label_ammo_rifle;

    #endregion

    #region Details

    public GameObject window_details;
    public Text details_title;
    public Text details_text;
    public GameObject details_button_use;

    /// <summary>
    /// Slot shown in the details panel. ShowDetails sets it, and Click_Details_Drop and
    /// Click_Details_Equip read it.
    /// </summary>
    private int curentItemIndex;

    #endregion

    #region SKills

    public Text skills_available;
    public Text skill_health;
    public Text skill_stamina;
    public Text skill_melee;
    public Text skill_guns;


    #endregion

    #region Quests

    public GameObject window_quest;
    public Text quest_title;
    public Text quest_text;
    public GameObject quest_dismissButton;
    public GameObject[] quest_buttons;

    /// <summary>
    /// Active quest shown in the quest panel. Click_Quest sets it, and Click_Quest_Dismiss removes
    /// the quest at this index.
    /// </summary>
    private int curentQuestIndex;

    #endregion

    // Use this for initialization
    void Start()
    {

    }
	
	// Update is called once per frame
    void Update()
    {
        label_level.text = PlayerProfile.current.playerLevel.ToString();
        double levelXP = GameMath.GetRequiredXP(PlayerProfile.current.playerLevel);
        double nextLevelXP = GameMath.GetRequiredXP(PlayerProfile.current.playerLevel + 1);
        double xp = PlayerProfile.current.xp;
        // Progress is measured within the current level. For example, levelXP 100, nextLevelXP 300
        // and xp 200 give 100*100/200 = "50.0%".
        label_nextLevel.text = Localizer.label_nextlevel + ": "+(100 * (xp - levelXP) / (nextLevelXP - levelXP)).ToString("0.0")+"%";
        label_money.text = PlayerProfile.current.money.ToString()+" $";
        label_ammo_pistol.text = PlayerProfile.current.ammo_pistol.ToString();
        label_ammo_shotgun.text = PlayerProfile.current.ammo_shotgun.ToString();
        label_ammo_rifle.text = PlayerProfile.current.ammo_rifle.ToString();

        // A weaponIndex of -1 means nothing is equipped. Otherwise the slot is cast to Weapon, so
        // that slot must hold a weapon.
        icon_weapon.enabled = PlayerProfile.current.weaponIndex >= 0;
        if (PlayerProfile.current.weaponIndex >= 0)
            icon_weapon.sprite = GuiScript.current.itemIcons_Weapons[(int)((Weapon)PlayerProfile.current.inventory[PlayerProfile.current.weaponIndex]).type];

        skills_available.text = Localizer.label_available + ": "+PlayerProfile.current.availableSkills;
        skill_health.text = PlayerProfile.current.skill_health.ToString();
        skill_stamina.text = PlayerProfile.current.skill_stamina.ToString();
        skill_melee.text = PlayerProfile.current.skill_melee.ToString();
        skill_guns.text = PlayerProfile.current.skill_guns.ToString();
    }

    public void Click_Close()
    {
        GuiScript.current.closeWindows();
        GuiScript.current.audio_click.Play();
    }


	#region Show
	
	public void Click_Show()
    {
        GuiScript.current.closeWindows();
        window_details.SetActive(false);
        window_quest.SetActive(false);
        gameObject.SetActive(true);
        GuiScript.current.audio_click.Play();

        // Exactly five quest buttons are filled, so quest_buttons needs at least five entries.
        // Active quests beyond the fifth are not listed.
        for (int i = 0; i < 5; i++)
        {
            if (i < PlayerProfile.current.activeQuests.Count)
            {
				// Quest id 0 marks the story quest, which gets a "STORY: " prefix. Every button
				// also shows the quest's destination address.
				if (PlayerProfile.current.activeQuests[i].id == 0)
					quest_buttons[i].GetComponentInChildren<Text>(true).text = "STORY: " + PlayerProfile.current.activeQuests[i].title + " [" + PlayerProfile.current.activeQuests[i].GetDestinationAddress() + "]";
				else
					quest_buttons[i].GetComponentInChildren<Text>(true).text = PlayerProfile.current.activeQuests[i].title + " [" + PlayerProfile.current.activeQuests[i].GetDestinationAddress() + "]";
                quest_buttons[i].SetActive(true);
            }
            else
                quest_buttons[i].SetActive(false);
        }
    }

	#endregion

	#region Details

    public void ShowDetails(int itemIndex)
    {
        curentItemIndex = itemIndex;
        var item = PlayerProfile.current.inventory[curentItemIndex];
        // An emptied slot hides the panel instead of showing stale text.
        if (item == null)
        {
            window_details.SetActive(false);
            return;
        }
        if (item.ItemType == InventoryItemType.Weapon)
        {
            var wpn = (Weapon)item;
            details_title.text = wpn.name;
            details_text.text = wpn.GetDescription();
            // Equip is hidden while the weapon's minLevel is above the player's level.
            details_button_use.SetActive(wpn.minLevel <= PlayerProfile.current.playerLevel);
            details_button_use.GetComponentInChildren<Text>(true).text = Localizer.btn_equip;
        }
        else
        {
            var gen = (GenericItem)item;
            details_title.text = gen.GetName();
            details_text.text = gen.GetDescription();
            // These are exactly the items Click_Details_Equip has effects for. Use stays hidden
            // for anything else, such as ammo, flashlight or compass.
            GenericItems[] usableItems = {GenericItems.Normal_Medikit, GenericItems.Good_Medikit, GenericItems.Bandage, GenericItems.Medicine,
                                      GenericItems.Canned_Food, GenericItems.Tinned_Fish, GenericItems.Pills, GenericItems.Syringe, GenericItems.Water_Bottle,GenericItems.Lemonade};
            details_button_use.SetActive(usableItems.Contains(gen.item));
            details_button_use.GetComponentInChildren<Text>(true).text = Localizer.btn_use;
        }
        window_details.SetActive(true);
    }

    public void Click_Details_Close()
    {
        window_details.SetActive(false);
        GuiScript.current.audio_click.Play();
    }

    public void Click_Details_Drop()
    {
        // The equip index is cleared when the equipped weapon is dropped. Otherwise Update would
        // cast the now-null slot and read .type, which throws.
        if (PlayerProfile.current.weaponIndex == curentItemIndex)
            PlayerProfile.current.weaponIndex = -1;
        PlayerProfile.current.inventory[curentItemIndex] = null;
        window_details.SetActive(false);
        GuiScript.current.audio_click.Play();
    }

    public void Click_Details_Equip()
    {
        var item = PlayerProfile.current.inventory[curentItemIndex];
        // The same button equips weapons and consumes generic items. Equipping also closes the
        // whole inventory.
        if (item.ItemType == InventoryItemType.Weapon)
        {
            PlayerProfile.current.weaponIndex = curentItemIndex;
            window_details.SetActive(false);
            Click_Close();
            GuiScript.current.audio_click.Play();
        }
        else
        {
            var gen = (GenericItem)item;
            // Restores are capped at the maximum. For example, health 90 of 100 with a
            // Good_Medikit gives Clamp(215, 0, 100) = 100, and the surplus is lost.
            if (gen.item == GenericItems.Normal_Medikit)
                PlayerProfile.current.health = Mathf.Clamp(PlayerProfile.current.health + 50, 0, PlayerProfile.current.maxHealth);
            else if (gen.item == GenericItems.Good_Medikit)
                PlayerProfile.current.health = Mathf.Clamp(PlayerProfile.current.health + 125, 0, PlayerProfile.current.maxHealth);
            else if (gen.item == GenericItems.Bandage)
                PlayerProfile.current.health = Mathf.Clamp(PlayerProfile.current.health + 25, 0, PlayerProfile.current.maxHealth);
            else if (gen.item == GenericItems.Medicine)
                PlayerProfile.current.health = Mathf.Clamp(PlayerProfile.current.health + 15, 0, PlayerProfile.current.maxHealth);
            else if (gen.item == GenericItems.Canned_Food)
                PlayerProfile.current.health = Mathf.Clamp(PlayerProfile.current.health + 10, 0, PlayerProfile.current.maxHealth);
            else if (gen.item == GenericItems.Tinned_Fish)
                PlayerProfile.current.health = Mathf.Clamp(PlayerProfile.current.health + 10, 0, PlayerProfile.current.maxHealth);
            else if (gen.item == GenericItems.Pills)
                PlayerProfile.current.stamina = Mathf.Clamp(PlayerProfile.current.stamina + 75, 0, PlayerProfile.current.maxStamina);
            else if (gen.item == GenericItems.Syringe)
                PlayerProfile.current.stamina = Mathf.Clamp(PlayerProfile.current.stamina + 100, 0, PlayerProfile.current.maxStamina);
            else if (gen.item == GenericItems.Water_Bottle)
                PlayerProfile.current.stamina = Mathf.Clamp(PlayerProfile.current.stamina + 25, 0, PlayerProfile.current.maxStamina);
            else if (gen.item == GenericItems.Lemonade)
                PlayerProfile.current.stamina = Mathf.Clamp(PlayerProfile.current.stamina + 50, 0, PlayerProfile.current.maxStamina);
            // Any generic item reaching this point is removed from the slot, even when no branch
            // above matched it.
            PlayerProfile.current.inventory[curentItemIndex] = null;
            window_details.SetActive(false);
            GuiScript.current.audio_click.Play();
        }
    }

	#endregion

    #region Upgrades

    /// <summary>
    /// Each upgrade spends one skill point. With zero points the click does nothing, and no sound
    /// plays.
    /// </summary>
    public void Click_SkillUpgrade_Health()
    {
        if (PlayerProfile.current.availableSkills > 0)
        {
            PlayerProfile.current.availableSkills--;
            PlayerProfile.current.skill_health++;
            GuiScript.current.audio_click.Play();
        }
    }

    public void Click_SkillUpgrade_Stamina()
    {
        if (PlayerProfile.current.availableSkills > 0)
        {
            PlayerProfile.current.availableSkills--;
            PlayerProfile.current.skill_stamina++;
            GuiScript.current.audio_click.Play();
        }
    }

    public void Click_SkillUpgrade_Melle()
    {
        if (PlayerProfile.current.availableSkills > 0)
        {
            PlayerProfile.current.availableSkills--;
            PlayerProfile.current.skill_melee++;
            GuiScript.current.audio_click.Play();
        }
    }

    public void Click_SkillUpgrade_Guns()
    {
        if (PlayerProfile.current.availableSkills > 0)
        {
            PlayerProfile.current.availableSkills--;
            PlayerProfile.current.skill_guns++;
            GuiScript.current.audio_click.Play();
        }
    }

    #endregion

    #region Quests

    public void Click_Quest_Dismiss()
    {
        window_quest.SetActive(false);
        GuiScript.current.audio_click.Play();
        // Removes the quest and shifts later quests down one place. The redraw below shows titles
        // only, without the STORY prefix or address that Click_Show adds.
        PlayerProfile.current.activeQuests.RemoveAt(curentQuestIndex);

        //Redraw
        for (int i = 0; i < 5; i++)
        {
            if (i < PlayerProfile.current.activeQuests.Count)
            {
                quest_buttons[i].GetComponentInChildren<Text>(true).text = PlayerProfile.current.activeQuests[i].title;
                quest_buttons[i].SetActive(true);
            }
            else
                quest_buttons[i].SetActive(false);
        }
    }

    public void Click_Quest_Close()
    {
        window_quest.SetActive(false);
        GuiScript.current.audio_click.Play();
    }

    public void Click_Quest(int questIndex)
    {
        curentQuestIndex = questIndex;
        var quest = PlayerProfile.current.activeQuests[curentQuestIndex];
        quest_title.text = quest.title;
        quest_text.text = quest.CreateInventoryDescription();
		// Story quests (id 0) cannot be dismissed, because their dismiss button is hidden.
		quest_dismissButton.SetActive(quest.id!=0);
        window_quest.SetActive(true);
        GuiScript.current.audio_click.Play();
    }

    #endregion


}
