/// <summary>
/// GUI element kinds; None is zero, an unset field's default.
/// </summary>
public enum EGUIElement
{
    None,
    Button,
    FallthroughButton
}
