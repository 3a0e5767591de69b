/// <summary>
/// Contains all generic, inventory-related items.
/// </summary>
public enum GenericItems{
    /// <summary>
    /// Values count up from Normal_Medikit 0 to Rifle_Ammo 32. Inserting an item shifts every later
    /// number.
    /// </summary>
    Normal_Medikit, Good_Medikit, Bandage, Blood_Preservation, Syringe, // Medical items
    Medicine, Pills, Goggles, Compass, Flashlight, Letter, Pocket_Lighter, Key, Map, Cell_Phone, Radio, Battery, Large_Battery, // Made up
    Picklock, Cable, Screwdriver, Pocket_Knife, Sticky_Tape, Toolbox, // Tools
    Canned_Food, Thermos_Bottle, Water_Bottle, Tinned_Fish, Lemonade, Liquor, // Food and drinks
    Pistol_Ammo, Shotgun_Shells, Rifle_Ammo
}
