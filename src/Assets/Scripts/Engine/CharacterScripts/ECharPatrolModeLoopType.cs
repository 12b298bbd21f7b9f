/// <summary>
/// How a patrol repeats; LOOP is zero, the default.
/// </summary>
public enum ECharPatrolModeLoopType
{
    LOOP,
    THERE_AND_BACK
}
