/*
 * One buy slot in the trade window. Start takes its index from the GameObject name. Update shows
 * the icon of the trader NPC's item in that slot. A click opens buy details for an occupied slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class TradeWindowBuyItemScript : MonoBehaviour {

    public TradeWindowScript tradeWindow;
    private int inventoryIndex;
    public Image icon;

    // Use this for initialization
    void Start()
    {
        GetComponent<Button>().onClick.AddListener(onClick);
        // Expects a name like "Item (3)". "(3)" has its parentheses trimmed to give 3, and any
        // other name format throws.
        inventoryIndex = int.Parse(name.Split(' ')[1].Trim(new char[2] { '(', ')' }));
    }

    // Update is called once per frame
    void Update()
    {
        // Without a trade window the slot counts as empty and its icon is hidden.
        var item = tradeWindow != null?tradeWindow.npc.inventory[inventoryIndex]:null;
        if (item == null)
            icon.enabled = false;
        else
        {
            icon.enabled = true;
            if (item.ItemType == InventoryItemType.Weapon)
                icon.sprite = GuiScript.current.itemIcons_Weapons[(int)((Weapon)item).type];
            else
                icon.sprite = GuiScript.current.itemIcons_Generic[(int)((GenericItem)item).item];
        }
    }

    private void onClick()
    {
        GuiScript.current.audio_click.Play();
        var item = tradeWindow != null ? tradeWindow.npc.inventory[inventoryIndex] : null;
        // true selects the NPC inventory, so the details show the buy price and the Buy button.
        if (item != null)
            tradeWindow.ShowDetails(inventoryIndex,true);
    }
}
