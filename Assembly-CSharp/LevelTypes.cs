// These are the levels that the player can be in. When generating building templates, they are required to be tagged with one of the levels here and placed in the corresponding arrays.
public enum LevelTypes {
    /// <summary>
    /// Values run from City 0 to Appartment 3. Reordering changes each level's number.
    /// </summary>
    City, SafeHouse, Subway, Appartment
}
