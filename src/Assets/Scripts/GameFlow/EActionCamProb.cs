/// <summary>
/// Three action camera probability levels; HIGH is zero, the default.
/// </summary>
public enum EActionCamProb
{
    HIGH,
    LOW,
    NEVER
}
