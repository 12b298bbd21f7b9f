/// <summary>
/// Spot selection modes; the only member is GRENADE.
/// </summary>
public enum ESelectSpotMode
{
    GRENADE
}
