/// <summary>
/// Panel button kinds; BIN_DISCARD, value 0, is the only one.
/// </summary>
public enum EGUIPanelButtonType
{
    BIN_DISCARD
}
