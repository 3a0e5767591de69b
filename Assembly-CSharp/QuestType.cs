/// <summary>
/// Types of quests.
/// </summary>
public enum QuestType {
    /// <summary>
    /// Values run from FindItem 0 to FindPerson 3. New types added at the end keep these numbers.
    /// </summary>
    FindItem, BringItem, KillZombie, FindPerson
}
