/// <summary>
/// Types of zombie spawners.
/// </summary>
public enum ZombieSpawnerTypes {
    // Basic mixes in special zombies by player level.
    Basic,

    // Soldier spawns only soldiers.
    Soldier,

    // Special spawns only special types.
    Special
}
