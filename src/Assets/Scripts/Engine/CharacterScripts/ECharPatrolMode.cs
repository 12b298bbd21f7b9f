/// <summary>
/// Two character patrol modes; PATROL_PATH is zero, the default.
/// </summary>
public enum ECharPatrolMode
{
    PATROL_PATH,
    PATROL_RANDOM_SPOTS
}
