using UnityEngine;

/// <summary>
/// Plain class, not a MonoBehaviour, so items can't be added as components.
/// </summary>
public abstract class InventoryItemBase
{
    // Subclasses must know what type they are.
    public abstract InventoryItemType ItemType { get; }

    // Every item must produce a description.
    public abstract string GetDescription();
}
