using UnityEngine;

/// <summary>
/// The listed conditions of a weapon (both a property of weapon data and the game object)
/// </summary>
public enum WeaponConditions {
    /// <summary>
    /// Each condition's number is its position, from Unfeasible 0 to Brutal 9.
    /// </summary>
    Unfeasible, Bad, Scruffy, Used, Dirty, Good, Awesome, Excellent, Perfect, Brutal
}
