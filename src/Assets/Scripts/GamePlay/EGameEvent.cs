public enum EGameEvent
{
	NONE,
	OBJECTIVE_ACTIVATE,
	OBJECTIVE_COMPLETED,
	SHOW_DIALOG,
	WAKE_UP_CHAR,
	ACTIVATE_XP_GAIN_SPOT,
	CONTROL_EVENT,        // the parameter names a CControlEvents event (the level's own ones: EndZoneReached, StartTurnMode...)
	/// <summary>
	/// This is an alias of NONE (both are 0), so a switch cannot list both as cases.
	/// </summary>
	EVENT_NULL            = NONE
}
