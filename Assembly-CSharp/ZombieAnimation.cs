/// <summary>
/// The animations of a zombie; the Animator states are the lower-case names.
/// </summary>
public enum ZombieAnimation {
    Idle, Run, Walk, Attack, Death, Damage
}
