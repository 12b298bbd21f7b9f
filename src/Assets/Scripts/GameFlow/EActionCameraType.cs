/// <summary>
/// Two action camera kinds; RUN is zero, the default.
/// </summary>
public enum EActionCameraType
{
    RUN,
    SHOOT
}
