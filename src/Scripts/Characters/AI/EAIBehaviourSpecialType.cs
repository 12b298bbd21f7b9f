/// <summary>
/// Special AI behaviour kind; NONE, the first member, is the default 0.
/// </summary>
public enum EAIBehaviourSpecialType
{
    NONE,
    SCRIPT,
    DEFEND,
    ATTACK_WAVE
}
