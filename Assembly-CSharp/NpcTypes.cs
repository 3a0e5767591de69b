/// <summary>
/// Available NPC types that can be instantiated
/// </summary>
public enum NpcTypes {

    // The NPC that will offer you a deal to save your life.
    Default,

    // The NPCs that will offer you to buy and sell weapons
    Weapons,

    // The NPCs that will offer you to buy and sell health and immunities
    Medic,

    // The NPCs that will offer you to buy and sell rare items
    Trade,

    // The NPCs that will give you quests
    Quest
}
