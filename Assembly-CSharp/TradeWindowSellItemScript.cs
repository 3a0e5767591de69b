/*
 * Every frame this button shows the icon for one player inventory slot, hiding it when the slot is
 * empty, and a click on a filled slot opens that slot's sell details in the trade window.
 */
using UnityEngine;
using UnityEngine.UI;

public class TradeWindowSellItemScript : MonoBehaviour {

	public TradeWindowScript tradeWindow;
	private int inventoryIndex;

	public Image icon;

	void Start () {		
		gameObject.GetComponent<Button>().onClick.AddListener(onClick);
		// The slot index comes from the object's name, so "Slot (3)" splits to "(3)" and trims to
		// 3.
		inventoryIndex = int.Parse(gameObject.name.Split(' ')[1].Trim('(', ')'));
		
	}
	
	void Update () {
		InventoryItemBase item = PlayerProfile.current.inventory[inventoryIndex];
		
		if (item == null) {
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
			tradeWindow.ShowDetails(inventoryIndex, false);
		}
	}
}
