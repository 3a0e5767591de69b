/// <summary>
/// A list of all weapons in the game
/// </summary>
public enum Weapons{
    /// <summary>
    /// Batton is 0 and Assault_Rifle is 23. Inserting a weapon shifts every later number.
    /// </summary>
    Batton, Wrench, Flipknife, Hammer, Police_Batton, Revolver, Crowbar, Baseball_Bat, Handgun, Club, Knife, Maul,
    MP, Cleaver, Hatchet, Pitchfork, Two_Barrel, Pick, Pipe_Wrench, Shotgun, Machete, Fire_Axe, Katana, Assault_Rifle
}
