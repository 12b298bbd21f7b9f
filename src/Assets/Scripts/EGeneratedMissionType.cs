/// <summary>
/// Generated mission kinds; RANDOM is zero, CTransLevelData's fallback value.
/// </summary>
public enum EGeneratedMissionType
{
    RANDOM,
    ESCAPE_AND_EVASION,
    HOLD_POSITION,
    SEARCH_AND_DESTROY,
    MOVE_THROUGH
}
