// Marks the character an enemy is shooting at with the under-fire ring while the shot runs.
public class CSelectionRings
{
    private static CCharacter s_Selected = null;

    //-------------------------------------------------------------------
    // chr null: back to the normal ring
    public static void ToggleActiveSelection(CCharacter chr)
    {
        if (s_Selected != null && s_Selected != chr)
        {
            s_Selected.GetCharRing().Refresh(true);
        }

        s_Selected = chr;

        if (chr != null)
        {
            chr.GetCharRing().ForceRingType(chr.GetCharType() == ECharType.OPERATOR ? CCharRing.ECharRingType.OPERATOR_UNDER_FIRE : CCharRing.ECharRingType.ENEMY_ACTIVE);
        }
    }
}
