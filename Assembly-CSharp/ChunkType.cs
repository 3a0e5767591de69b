/// <summary>
/// Contains all types of chunks that can be instantiated.
/// </summary>
public enum ChunkType {
    /// <summary>
    /// Default has value 0, so an unassigned ChunkType field holds it.
    /// </summary>
    Default, Water, Church
}
