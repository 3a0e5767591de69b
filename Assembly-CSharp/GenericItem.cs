/*
 * Wraps one GenericItems value as an inventory entry. It reports the Generic item type, which
 * inventory code checks before casting to this class. It gets its display name from Localizer and
 * its effect text from a fixed table.
 */
using UnityEngine;

[System.Serializable]
public class GenericItem : InventoryItemBase
{
    public GenericItems item;
    
    
    /// <summary>
    /// Worked out from item alone, so XML serialization skips it and no extra value is stored.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
    public bool IsAmmo
    {
        get
        {
            return (item == GenericItems.Pistol_Ammo || item == GenericItems.Shotgun_Shells || item == GenericItems.Rifle_Ammo);
        }
    }
    
    public override InventoryItemType ItemType
    {
        get
        {
            return InventoryItemType.Generic;
        }
    }

    public string GetName()
    {
        return Localizer.GetItemName(item);
    }
    public override string GetDescription()
    {
        if (item == GenericItems.Normal_Medikit) return "+50 Health";
        if (item == GenericItems.Good_Medikit) return "+125 Health";
        if (item == GenericItems.Bandage) return "+25 Health";
        if (item == GenericItems.Medicine) return "+15 Health";
        if (item == GenericItems.Canned_Food) return "+10 Health";
        if (item == GenericItems.Tinned_Fish) return "+10 Health";
		
        if (item == GenericItems.Pills) return "+75 Stamina";
        if (item == GenericItems.Syringe) return "+100 Stamina";
        if (item == GenericItems.Water_Bottle) return "+25 Stamina";
        if (item == GenericItems.Lemonade) return "+50 Stamina";

        // All three ammo kinds share one text. Any item matched neither above nor here falls
        // through to "(not usable)".
        if (item == GenericItems.Pistol_Ammo || item == GenericItems.Shotgun_Shells || item == GenericItems.Rifle_Ammo) return "+20 Shells";
        if (item == GenericItems.Map || item == GenericItems.Compass || item == GenericItems.Flashlight) return "Keep this item in your inventory.";

        return "(not usable)";
    }
}
