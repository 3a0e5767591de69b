/// <summary>
/// Two types of items: generic items (GenericItems.cs) and weapons (Weapons.cs)
/// </summary>
public enum InventoryItemType {
    /// <summary>
    /// Generic has value 0, so an item whose type is never set counts as generic.
    /// </summary>
    Generic, Weapon
}
