/// <summary>
/// Game statistic kind, with LEVEL as its only member, value 0.
/// </summary>
public enum EGameStatType
{
    LEVEL
}
