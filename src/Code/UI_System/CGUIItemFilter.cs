/*
 * Cycles an inventory category filter and shows the category's localized name. ChangeFilter steps
 * NOTDEF to EXPLOSIVES, then MISC, then WEAPONS, and back to NOTDEF. RefreshFilterLabel writes the
 * matching text into the given label, with NOTDEF shown as the "all" category.
 */
using UnityEngine;

public class CGUIItemFilter : MonoBehaviour
{
    public static EInvItemType ChangeFilter( EInvItemType currSetting )
    {
        // Any value not listed below keeps this default, so the cycle restarts at NOTDEF.
        EInvItemType nextSetting = EInvItemType.NOTDEF;
        switch ( currSetting )
        {
            case EInvItemType.NOTDEF:
                nextSetting = EInvItemType.EXPLOSIVES;
                break;

            // ARMOR is never returned as a next setting, so it can only come from the caller; it
            // then joins the cycle at EXPLOSIVES, as NOTDEF does.
            case EInvItemType.ARMOR:
                nextSetting = EInvItemType.EXPLOSIVES;
                break;

            case EInvItemType.EXPLOSIVES:
                nextSetting = EInvItemType.MISC;
                break;

            case EInvItemType.MISC:
                nextSetting = EInvItemType.WEAPONS;
                break;

            case EInvItemType.WEAPONS:
                nextSetting = EInvItemType.NOTDEF;
                break;

            default:
                break;
        }
        return nextSetting;
    }
    public static void RefreshFilterLabel( EInvItemType currSetting, UILabel label )
    {
        switch ( currSetting )
        {
            case EInvItemType.ARMOR:
                label.text = CText.GetText( "EQUIP_ITEM_CATEGORY_ARMOR" );
                break;

            case EInvItemType.EXPLOSIVES:
                label.text = CText.GetText( "EQUIP_ITEM_CATEGORY_EXPLOSIVES" );
                break;

            case EInvItemType.MISC:
                label.text = CText.GetText( "EQUIP_ITEM_CATEGORY_MISC" );
                break;

            case EInvItemType.WEAPONS:
                label.text = CText.GetText( "EQUIP_ITEM_CATEGORY_WEAPONS" );
                break;

            case EInvItemType.NOTDEF:
                label.text = CText.GetText( "EQUIP_ITEM_CATEGORY_ALL" );
                break;

            // For an unlisted value the label keeps whatever text it already had.
            default:
                break;
        }

    }
}
