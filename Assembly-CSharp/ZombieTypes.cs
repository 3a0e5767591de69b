/// <summary>
/// The kinds of zombies, each with its own attack.
/// </summary>
public enum ZombieTypes {
    /// <summary>
    /// Values run from Default 0 to Soldier 5; GuiScript.zombieIcons is indexed by them.
    /// </summary>
    Default, Clown, Athlete, Chainsaw, Pharao, Soldier
}
