using uScript;
using System.Xml.Serialization;
using System.Xml.XPath;
using UnityEngine;

public class CGameplayInitValues: MonoBehaviour
{
    public static readonly int s_InitalCredits = 150;

    public static void SetInitCharacterSkills()
    {
        // Define skills for each of the playable characters
        string marian = "IAN";
        CCharSkills.ResetSkills( marian );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.CLOSE_COMBAT, marian, 5 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.EXPLOSIVES, marian, 0 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.GRENADE, marian, 0 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.MEDICAL, marian, 0 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.MOVEMENT, marian, 0 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.RIFLES, marian, 5 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.SNIPER_RIFLES, marian, 0 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.LMACHINE_GUNS, marian, 0 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.SHOTGUNS, marian, 0 );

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
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.EXPLOSIVES, derek, 10 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.GRENADE, derek, 5 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.MEDICAL, derek, 0 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.MOVEMENT, derek, 0 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.RIFLES, derek, 0 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.SNIPER_RIFLES, derek, 0 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.LMACHINE_GUNS, derek, 5 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.SHOTGUNS, derek, 0 );

        string claudia = "STAN";
        CCharSkills.ResetSkills( claudia );
        CCharSkills.ResetSkills( claudia );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.CLOSE_COMBAT, claudia, 0 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.EXPLOSIVES, claudia, 0 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.GRENADE, claudia, 0 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.MEDICAL, claudia, 10 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.MOVEMENT, claudia, 0 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.RIFLES, claudia, 0 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.SNIPER_RIFLES, claudia, 0 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.LMACHINE_GUNS, claudia, 0 );
        CCharSkills.StoreSkill( CCharSkills.ECharSkills.SHOTGUNS, claudia, 0 );
    }

}
