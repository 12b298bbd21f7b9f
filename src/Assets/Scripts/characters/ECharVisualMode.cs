/// <summary>
/// Character visual modes; NONE is zero, an unset field's default.
/// </summary>
public enum ECharVisualMode
{
	NONE,
	NORMAL,
	GHOST,
	INVISIBLE
}
