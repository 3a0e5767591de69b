/// <summary>
/// The gender of a player or NPC character.
/// </summary>
public enum CharacterGender {
    /// <summary>
    /// Male is 0, so a new profile is male; quests and the story store the value as an int.
    /// </summary>
    Male, Female
}
