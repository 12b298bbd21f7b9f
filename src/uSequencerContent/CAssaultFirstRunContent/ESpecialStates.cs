/// <summary>
/// Three states; NONE is 0, so an unset value reads NONE.
/// </summary>
public enum ESpecialStates
{
	NONE,
	OVERWATCH,
	EXTRA_COVER
}
