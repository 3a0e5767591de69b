/*
 * One inventory slot button. Start takes its slot index from the GameObject name. Update redraws
 * the icon every frame from PlayerProfile.current.inventory. A click opens that slot's details in
 * the owning InventoryWindowScript.
 */
using UnityEngine;
using UnityEngine.UI;

public class InventoryWindowItemScript : MonoBehaviour {

    public InventoryWindowScript inventoryWindow;
    public int inventoryIndex;
    public Image icon;

	// Use this for initialization
    void Start()
    {
        
        GetComponent<Button>().onClick.AddListener(onClick);
        // Expects a name like "Item (3)". The second space-separated token "(3)" has its
        // parentheses trimmed to give 3. Any other name format throws here.
        inventoryIndex = int.Parse(name.Split(' ')[1].Trim(new char[2] {'(',')'}));
    }
	
	// Update is called once per frame
    void Update()
    {
        var item = PlayerProfile.current.inventory[inventoryIndex];
        if (item == null)
            icon.enabled = false;
        else
        {
            icon.enabled = true;
            // The weapon type or generic item enum value is used directly as an index into
            // GuiScript's icon arrays.
            if (item.ItemType == InventoryItemType.Weapon)
                icon.sprite = GuiScript.current.itemIcons_Weapons[(int)((Weapon)item).type];
            else
                icon.sprite = GuiScript.current.itemIcons_Generic[(int)((GenericItem)item).item];
        }
    }

    private void onClick()
    {
        var item = PlayerProfile.current.inventory[inventoryIndex];
        if (item != null)
            inventoryWindow.ShowDetails(inventoryIndex);
        // The click sound plays even for an empty slot.
        GuiScript.current.audio_click.Play();
    }
}
