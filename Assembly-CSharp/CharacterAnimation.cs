/// <summary>
/// Names eight character animation states; Idle is value zero, so an unset field defaults to Idle.
/// </summary>
public enum CharacterAnimation{
    Idle, Run, Walk, Attack_Melee, Attack_Gun, Death, Wave, Damage
}
