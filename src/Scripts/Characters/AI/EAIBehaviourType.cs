/// <summary>
/// AI behaviour kind: NORMAL, the default value 0, or SMART.
/// </summary>
public enum EAIBehaviourType
{
    NORMAL,
    SMART
}
