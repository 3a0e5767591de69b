/*
 * Shows this upgrade button's icon only while its inventory slot holds a weapon, refreshed every
 * frame, and a click on any non-empty slot opens upgrade details for that index.
 */
using UnityEngine;
using UnityEngine.UI;

public class TradeWindowUpgradeItemScript : MonoBehaviour {

	public TradeWindowScript tradeWindow;
	private int inventoryIndex;

	public Image icon;

	void Start () {		
		gameObject.GetComponent<Button>().onClick.AddListener(onClick);
		// The name must carry the index as its second space-separated word, such as "Item (5)"
		// giving 5, or the split or the parse throws.
		inventoryIndex = int.Parse(gameObject.name.Split(' ')[1].Trim('(', ')'));
		
	}
	
	void Update () {
		InventoryItemBase item = PlayerProfile.current.inventory[inventoryIndex];
		if (item == null || item.ItemType != InventoryItemType.Weapon) {
			icon.enabled = false;
		} else {
			icon.enabled = true;
			if (item.ItemType == InventoryItemType.Weapon) {				
				icon.sprite = GuiScript.current.itemIcons_Weapons[(int)((Weapon)item).type];
			} else {
				icon.sprite = GuiScript.current.itemIcons_Generic[(int)((GenericItem)item).item];
			}
		}		
	}

	
	void onClick() {
		GuiScript.current.audio_click.Play();
		InventoryItemBase item = PlayerProfile.current.inventory[inventoryIndex];

		if (item != null) {
			tradeWindow.ShowDetailsUpgrade(inventoryIndex);			
		}
	}
}
