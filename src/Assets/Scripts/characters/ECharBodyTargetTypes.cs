/// <summary>
/// Body targets; CHEST is zero, the default.
/// </summary>
public enum ECharBodyTargetTypes
{
	CHEST,
	HEAD
}
