/*
 * Seeds the starting skill table for the four playable characters through CCharSkills, keyed by an
 * upper-case character string. The class holds no instance state, so SetInitCharacterSkills can be
 * called statically whenever the skill table needs its starting values.
 */
using uScript;
using System.Xml.Serialization;
using System.Xml.XPath;
using UnityEngine;

public class CGameplayInitValues: MonoBehaviour
{
    /// <summary>
    /// Fixed starting credit amount, shared by every caller; being static readonly, it is set once
    /// when the class is first used.
    /// </summary>
    public static readonly int s_InitalCredits = 150;

    /// <summary>
    /// For each character the skills are first reset, then all nine skills are written one by one,
    /// zeros included, so the final table does not depend on what ResetSkills leaves behind. Only
    /// the keys written here get values; a character key not listed here gets nothing from this
    /// method.
    /// </summary>
    public static void SetInitCharacterSkills()
    {
        // Define skills for each of the playable characters
        string ian = "IAN";
        // The key string is passed to every call below, so it must match the key that lookups
        // elsewhere use for this character.
        CCharSkills.ResetSkills( ian );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.CLOSE_COMBAT, ian, 5 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.EXPLOSIVES, ian, 0 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.GRENADE, ian, 0 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.MEDICAL, ian, 0 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.MOVEMENT, ian, 0 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.RIFLES, ian, 5 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.SNIPER_RIFLES, ian, 0 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.LMACHINE_GUNS, ian, 0 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.SHOTGUNS, ian, 0 );

        string marco = "MARCO";
        CCharSkills.ResetSkills( marco );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.CLOSE_COMBAT, marco, 0 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.EXPLOSIVES, marco, 0 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.GRENADE, marco, 0 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.MEDICAL, marco, 0 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.MOVEMENT, marco, 0 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.RIFLES, marco, 10 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.SNIPER_RIFLES, marco, 0 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.LMACHINE_GUNS, marco, 0 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.SHOTGUNS, marco, 0 );

        string derek = "DEREK";
        CCharSkills.ResetSkills( derek );
        CCharSkills.ResetSkills( derek );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.CLOSE_COMBAT, derek, 0 );
        // This key is the only one here given explosives, grenade and light machine gun points, at
        // 10, 5 and 5.
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.EXPLOSIVES, derek, 10 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.GRENADE, derek, 5 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.MEDICAL, derek, 0 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.MOVEMENT, derek, 0 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.RIFLES, derek, 0 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.SNIPER_RIFLES, derek, 0 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.LMACHINE_GUNS, derek, 5 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.SHOTGUNS, derek, 0 );

        string stan = "STAN";
        CCharSkills.ResetSkills( stan );
        CCharSkills.ResetSkills( stan );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.CLOSE_COMBAT, stan, 0 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.EXPLOSIVES, stan, 0 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.GRENADE, stan, 0 );
        // Medical is set above zero only for this key, at 10.
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.MEDICAL, stan, 10 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.MOVEMENT, stan, 0 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.RIFLES, stan, 0 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.SNIPER_RIFLES, stan, 0 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.LMACHINE_GUNS, stan, 0 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.SHOTGUNS, stan, 0 );
    }

}
