/// <summary>
/// Cover sides front, left and right; ECD_LEFT is an alias equal to EMODLeft.
/// </summary>
public enum ECoverDirection
{
    EMODFront,
    EMODLeft,
    EMODRight,
    ECD_LEFT  = EMODLeft
}
