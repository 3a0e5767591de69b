using UnityEngine;

/// <summary>
/// Callers see only these four members. hit returns true when the player is knocked out.
/// </summary>
public interface IPlayer {

    /// <summary>
    /// Gives damage to player
    /// </summary>
    /// <returns>Returns true if player is knocked out</returns>
    bool hit(float damage, bool knockOut);

    /// <summary>
    /// Returns player position exactly
    /// Needed for calculating distance between gameObjects
    /// </summary>
    Vector3 getPosition();

    /// <summary>
    /// Enabled/not knocked out
    /// </summary>
    bool isEnabled();

    /// <summary>
    /// Get the unique player ID
    /// </summary>
    int getID();
}
