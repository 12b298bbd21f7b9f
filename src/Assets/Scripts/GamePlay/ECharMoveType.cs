/// <summary>
/// Lists two ways a character moves: MOVE_WALK, the default value 0, and MOVE_RUN.
/// </summary>
public enum ECharMoveType
{
	MOVE_WALK,
	MOVE_RUN
}
