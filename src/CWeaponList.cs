/*
 * Static lookups from weapon list entries to resource paths and weapon types, plus a weighted
 * random pick of a weapon for an enemy group. No method keeps state, so each can be called in any
 * order.
 */
using UnityEngine;
public class CWeaponList
{
    public static string GetWeaponResPath(EWeaponList weapon)
    {
        // The result is this folder prefix plus a per-weapon name, e.g. WEAP_SVD gives
        // "Prefabs/Weapons/SVD".
        string str = "Prefabs/Weapons/";
        switch (weapon)
        {
            case EWeaponList.WEAP_COLT1911_PISTOL:
                str += "Colt1911a1";
                break;
            case EWeaponList.WEAP_M4A1_CARBINE:
                str += "M4A1_Carabine";
                break;
            case EWeaponList.WEAP_M1014_SHOTGUN:
                str += "M1014_Shotgun";
                break;
            case EWeaponList.WEAP_M110_SNIPER:
                str += "M110_Sniper";
                break;
            case EWeaponList.WEAP_M249_LIGHT_MACHGUN:
                str += "M249_L_MGun";
                break;
            case EWeaponList.WEAP_RPK:
                str += "RPK";
                break;
            case EWeaponList.WEAP_SVD:
                str += "SVD";
                break;
            case EWeaponList.WEAP_AK74:
                str += "AK74";
                break;
            case EWeaponList.WEAP_AKS74U:
                str += "AKS74u";
                break;
            case EWeaponList.WEAP_AK107:
                str += "AK107";
                break;
        }
        // A value with no case here returns only the folder prefix, with no weapon name appended.
        return str;
    }

    public static EWeaponType GetWeaponTypeForListEntry(EWeaponList weapon)
    {
        switch (weapon)
        {
            case EWeaponList.WEAP_COLT1911_PISTOL:
                return EWeaponType.PISTOL;
            case EWeaponList.WEAP_M4A1_CARBINE:
            case EWeaponList.WEAP_AK74:
            case EWeaponList.WEAP_AKS74U:
            case EWeaponList.WEAP_AK107:
                return EWeaponType.ASSAULT_RIFLE;
            case EWeaponList.WEAP_M1014_SHOTGUN:
                return EWeaponType.SHOTGUN;
            case EWeaponList.WEAP_M110_SNIPER:
            case EWeaponList.WEAP_SVD:
                return EWeaponType.SNIPER_RIFLE;
            case EWeaponList.WEAP_M249_LIGHT_MACHGUN:
            case EWeaponList.WEAP_RPK:
                return EWeaponType.LIGHT_MACHINE_GUN;
        }
        // Any entry not matched above, including values added to the enum later, maps to NONE.
        return EWeaponType.NONE;
    }

    public static EWeaponList GetRandWeaponFromWeaponGroup(EWeaponGroup grp)
    {
        // The long-range group always gets the SVD, with no randomness.
        if (grp == EWeaponGroup.TERRORIST_LONG_RANGE)
        {
            return EWeaponList.WEAP_SVD;
        }
        if (grp == EWeaponGroup.TERRORIST_REGULAR)
        {
            // The integer overload excludes the upper bound, so t is 0 to 9. RPK, AKS74U and AK107
            // each come up 1 time in 10, and AK74 7 times in 10 (case 1 plus the six default
            // values).
            int t = Random.Range(0, 10);
            switch (t)
            {
                case 0:
                    return EWeaponList.WEAP_RPK;
                case 1:
                    return EWeaponList.WEAP_AK74;
                case 2:
                    return EWeaponList.WEAP_AKS74U;
                case 3:
                    return EWeaponList.WEAP_AK107;
                default:
                    break;
            }
        }
        // Reached for the regular group when t is 4 to 9, and for every other group.
        return EWeaponList.WEAP_AK74;
    }
}
