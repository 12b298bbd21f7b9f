public enum ECharType
{
	NOT_DEFINED,
	OPERATOR,
	TERRORIST,
	CIVILIAN,
	// other names some scripts give the player's operators
	HERO         = OPERATOR,
	TEAM         = OPERATOR,
	BLACKHAND    = OPERATOR,
	CT_TERRORIST = OPERATOR
}
