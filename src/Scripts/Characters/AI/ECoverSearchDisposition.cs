/// <summary>
/// Cover search stance; DONT_CARE, value 0, is the default member.
/// </summary>
public enum ECoverSearchDisposition
{
    DONT_CARE,
    AGRESSIVE,
    DEFENSIVE
}
