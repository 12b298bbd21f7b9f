/// <summary>
/// Ability kinds; INVALID has NULL's value 0, so the two compare equal.
/// </summary>
public enum EAbilities
{
    NULL,
    BASIC_SHOT,
    AIMED_SHOT,
    KNIFE_ATTACK,
    INVALID      = NULL
}
