/// <summary>
/// Type of a game statistic's value, INT (0) through BOOL (3).
/// </summary>
public enum EGameStatValType
{
    INT,
    FLOAT,
    STRING,
    BOOL
}
