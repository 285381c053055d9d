/// <summary>
/// Ordered strength levels from none (0) up to strong (3).
/// </summary>
public enum Strength
{
    none,
    weak,
    moderate,
    strong
}
