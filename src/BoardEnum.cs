/// <summary>
/// Board kinds; none is 0, so it is the default value.
/// </summary>
public enum BoardEnum
{
    none,
    Map,
    Puzzle
}
