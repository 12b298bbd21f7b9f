/// <summary>
/// Inventory item categories, with NOTDEF beside the four named kinds.
/// </summary>
public enum EInvItemType
{
	NOTDEF,
	WEAPONS,
	ARMOR,
	EXPLOSIVES,
	MISC
}
