// member names are stored as text and read back with Enum.Parse (CCharData.SetWeaponGroup)
public enum EWeaponGroup
{
	NONE,
	TERRORIST_REGULAR,
	TERRORIST_LONG_RANGE,
	NOT_DEF              = NONE
}
