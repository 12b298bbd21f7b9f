// bit flags, the same bits as CCharInteractionIcons.EInteractIcons (MEDKIT, MORFIN, KNIFE, LOOT)
public enum ECharInteraction
{
	HEAL   = 1,
	REVIVE = 2,
	KILL   = 4,
	BAG    = 8
}
