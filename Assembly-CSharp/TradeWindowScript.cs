/*
 * The trading screen for one NPC, set by ShowDialog. ShowDetails and ShowDetailsUpgrade record a
 * slot in curentItemIndex. Click_Sell, Click_Buy and Click_Upgrade then act on that slot.
 * curentItemBuy selects the NPC's inventory (buy) or the player's (sell). Update refreshes money
 * and ammo labels and shows the upgrade tab only for a weapons trader.
 */
using UnityEngine;
using UnityEngine.UI;

public class TradeWindowScript : MonoBehaviour
{
    #region Trade

    public NpcScript npc;

    public GameObject tab_upgrade_content;
    public GameObject tab_upgrade_header;

    #endregion

    #region Stats

    public Text label_money;
    public Text label_ammo_pistol;
    public Text label_ammo_shotgun;
    public Text label_ammo_rifle;

    #endregion

    #region Details

    public GameObject window_details;
    public GameObject window_details_btnSell;
    public GameObject window_details_btnBuy;
    public GameObject window_details_btnUpgrade;
    public Text details_title;
    public Text details_text;

    private int curentItemIndex;
    /// <summary>
    /// True when curentItemIndex refers to the NPC inventory, false when it refers to the player's.
    /// ShowDetailsUpgrade leaves it unchanged.
    /// </summary>
    private bool curentItemBuy;

    #endregion

    // Use this for initialization
    void Start()
    {

    }
	
	// Update is called once per frame
    void Update()
    {
        label_money.text = PlayerProfile.current.money.ToString() + " $";
        label_ammo_pistol.text = PlayerProfile.current.ammo_pistol.ToString();
        label_ammo_shotgun.text = PlayerProfile.current.ammo_shotgun.ToString();
        label_ammo_rifle.text = PlayerProfile.current.ammo_rifle.ToString();

        // The upgrade tab exists only at weapon traders.
        tab_upgrade_content.SetActive(npc.npcType == NpcTypes.Weapons);
        tab_upgrade_header.SetActive(npc.npcType == NpcTypes.Weapons);

    }



    public void ShowDialog(NpcScript trader)
    {
        npc = trader;
        GuiScript.current.audio_click.Play();
        GuiScript.current.closeWindows();
        window_details.SetActive(false);
        gameObject.SetActive(true);
    }

    public void Click_Close()
    {
        GuiScript.current.audio_click.Play();
        GuiScript.current.closeWindows();
    }

    public void Click_CloseDetails()
    {
        GuiScript.current.audio_click.Play();
        window_details.SetActive(false);
    }

    public void ShowDetails(int itemIndex, bool buy)
    {
        curentItemIndex = itemIndex;
        curentItemBuy = buy;

        // buy picks the NPC's inventory, otherwise the player's. The same flag is passed to
        // GameMath so buy and sell prices can differ.
        var item = buy ? npc.inventory[curentItemIndex] : PlayerProfile.current.inventory[curentItemIndex];
        if (item == null)
        {
            window_details.SetActive(false);
            return;
        }
        if (item.ItemType == InventoryItemType.Weapon)
        {
            var wpn = (Weapon)item;
            details_title.text = wpn.GetName();
            details_text.text = wpn.GetDescription() + "\n\nPRICE: " + GameMath.GetWeaponPrice(wpn, curentItemBuy) + " $";
        }
        else
        {
            var gen = (GenericItem)item;
            details_title.text = gen.GetName();
            details_text.text = gen.GetDescription() + "\n\nPRICE: " + GameMath.GetItemPrice(gen.item, curentItemBuy) + " $";
        }
        // Only one action button is visible at a time: Buy for NPC items, Sell for the player's.
        window_details_btnUpgrade.SetActive(false);
        window_details_btnBuy.SetActive(curentItemBuy);
        window_details_btnSell.SetActive(!curentItemBuy);
        window_details.SetActive(true);
    }

    public void ShowDetailsUpgrade(int itemIndex)
    {
        curentItemIndex = itemIndex;
        var item = PlayerProfile.current.inventory[curentItemIndex];
        if (item == null || item.ItemType!=InventoryItemType.Weapon)
        {
            window_details.SetActive(false);
            return;
        }
        var wpn = (Weapon)item;
        details_title.text = wpn.GetName();
        details_text.text = wpn.GetUpgradeDescription() + "\n\nPRICE: " + GameMath.GetWeaponUpgradePrice(wpn) + " $";

        // Level 10 is the upgrade cap, so the button disappears there.
        window_details_btnUpgrade.SetActive(wpn.upgradeLevel < 10);
        window_details_btnBuy.SetActive(false);
        window_details_btnSell.SetActive(false);
        window_details.SetActive(true);
    }

    #region Sell/Buy

    public void Click_Sell()
    {
        var item = PlayerProfile.current.inventory[curentItemIndex];
        // The equip index is cleared when the equipped weapon is sold, so it does not point at an
        // empty slot.
        if (PlayerProfile.current.weaponIndex == curentItemIndex)
            PlayerProfile.current.weaponIndex = -1;
        PlayerProfile.current.inventory[curentItemIndex] = null;
        // Uses the sell price (false), taken from the item read before the slot was cleared.
        PlayerProfile.current.money += GameMath.GetPrice(item,false);
        window_details.SetActive(false);
        GuiScript.current.audio_click.Play();
    }

    public void Click_Buy()
    {

        int freeSlot = -1;
        for (int i = 0; i < PlayerProfile.current.inventory.Length; i++)
            if (PlayerProfile.current.inventory[i] == null)
            {
                freeSlot = i;
                break;
            }

        var item = npc.inventory[curentItemIndex];
        // With no free slot, only ammo can still be bought, because ammo goes into counters rather
        // than a slot.
        if (freeSlot < 0 && (item.ItemType!=InventoryItemType.Generic || !((GenericItem)item).IsAmmo))
            return;

        int price = GameMath.GetPrice(item,true);
        
        // Too little money makes the click a silent no-op.
        if (PlayerProfile.current.money < price)
            return;

        npc.inventory[curentItemIndex] = null;

        // Each ammo purchase adds 20 rounds, capped at 100 for pistol and shotgun and 250 for
        // rifle. For example, 90 pistol rounds become 100, and the full price is still paid.
        if (item.ItemType == InventoryItemType.Generic && ((GenericItem)item).item == GenericItems.Pistol_Ammo)
            PlayerProfile.current.ammo_pistol = Mathf.Clamp(PlayerProfile.current.ammo_pistol + 20, 0, 100);
        else if (item.ItemType == InventoryItemType.Generic && ((GenericItem)item).item == GenericItems.Shotgun_Shells)
            PlayerProfile.current.ammo_shotgun = Mathf.Clamp(PlayerProfile.current.ammo_shotgun + 20, 0, 100);
        else if (item.ItemType == InventoryItemType.Generic && ((GenericItem)item).item == GenericItems.Rifle_Ammo)
            PlayerProfile.current.ammo_rifle = Mathf.Clamp(PlayerProfile.current.ammo_rifle + 20, 0, 250);
        else
            PlayerProfile.current.inventory[freeSlot] = item;
        PlayerProfile.current.money -= price;
        window_details.SetActive(false);
        GuiScript.current.audio_click.Play();
    }

    #endregion

    #region Upgrades

    public void Click_Upgrade()
    {
        var item = PlayerProfile.current.inventory[curentItemIndex];
        if (item.ItemType != InventoryItemType.Weapon)
            return;
        var wpn = (Weapon)item;
        // The price is for the current level and is read before upgradeLevel is incremented.
        int price = GameMath.GetWeaponUpgradePrice(wpn);
        if (wpn.upgradeLevel >= 10 || price > PlayerProfile.current.money)
            return;
        wpn.upgradeLevel++;
        PlayerProfile.current.money -= price;
        GuiScript.current.audio_click.Play();

        details_title.text = wpn.GetName();
        // The text is rebuilt after the increment, so it shows the price of the next upgrade.
        details_text.text = wpn.GetUpgradeDescription() + "\n\nPRICE: " + GameMath.GetWeaponUpgradePrice(wpn);

        window_details_btnUpgrade.SetActive(wpn.upgradeLevel < 10);
    }

    #endregion


}
