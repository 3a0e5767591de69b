/// <summary>
/// Default has value 0, so an unassigned LootBoxType field holds it.
/// </summary>
public enum LootBoxType {
    // This controls what kind of characteristics will be used in the generation of the box.
    Default, News, Postbox
}
