/// <summary>
/// A pair of whole numbers, such as a chunk's position on the city grid.
/// </summary>
public struct IntVec2 {
    public int x;
    public int y;
}
