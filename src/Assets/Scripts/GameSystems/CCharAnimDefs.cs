/*
 * Maps ECharAnimations values to animation clip name strings through two static lookup tables: a
 * general table, and a handgun table whose entries take precedence for characters carrying a
 * handgun. GetAnimName fills both tables on its first call through FillInDict, guarded by a static
 * flag, then reads them. The handgun table is checked first and only when the character passes the
 * check; any miss or empty result there falls back to the general table. Both tables are static
 * and shared by every caller, and no instance state exists.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Although this derives from MonoBehaviour, every member is static, so lookups do not need an
/// instance in a scene.
/// </summary>
public class CCharAnimDefs : MonoBehaviour
{
    /// <summary>
    /// Goes true only at the end of FillInDict and is never reset, so GetAnimName fills the tables
    /// once for the lifetime of the static state.
    /// </summary>
    private static bool s_AnimDictFilled = false;

    /// <summary>
    /// Dictionary.Add throws ArgumentException on a key that is already present, so this may run
    /// only once; a second direct call after the tables are filled throws on its first Add. Keys
    /// must be unique within each table, but values may repeat, as with IDLE_STAND and
    /// IDLE_STAND_OP below. The order of the Add calls does not affect lookups.
    /// </summary>
    public static void FillInDict()
    {
        m_Anims.Add(ECharAnimations.IDLE_AT_LEFT_CORNER, "F_idle_around_corner_left");
        m_Anims.Add(ECharAnimations.IDLE_AT_LEFT_CORNER_EXT1, "F_idle_around_corner_left_extended_v1");
        m_Anims.Add(ECharAnimations.IDLE_AT_LEFT_CORNER_EXT2, "F_idle_around_corner_left_extended_v1");
        // An empty name is stored as a real value rather than left out. GetAnimName returns it as
        // "" for IDLE_AT_LEFT_CORNER_EXT3, not null, so callers must treat an empty string as "no
        // clip" as well.
        m_Anims.Add(ECharAnimations.IDLE_AT_LEFT_CORNER_EXT3, "");

        m_Anims.Add(ECharAnimations.IDLE_AT_RIGHT_CORNER, "F_idle_around_corner_right");
        m_Anims.Add(ECharAnimations.IDLE_AT_RIGHT_CORNER_EXT1, "F_idle_around_corner_right_extended_v1");
        m_Anims.Add(ECharAnimations.IDLE_AT_RIGHT_CORNER_EXT2, "F_idle_around_corner_right_extended_v2");
        m_Anims.Add(ECharAnimations.IDLE_AT_RIGHT_CORNER_EXT3, "");

        m_Anims.Add(ECharAnimations.IDLE_CROUCH, "F_duck_idle");
        m_Anims.Add(ECharAnimations.IDLE_CROUCH_EXT1, "F_duck_idle_exended_v1");
        m_Anims.Add(ECharAnimations.IDLE_CROUCH_EXT2, "F_duck_idle_exended_v2");
        m_Anims.Add(ECharAnimations.IDLE_CROUCH_EXT3, "F_duck_idle_exended_v3");

        m_Anims.Add(ECharAnimations.REACH_IN_FRONT, "F_use_item");

        // The plain and the _OP idle keys map to identical clip names in this table, so which key
        // a caller picks makes no difference for characters without a handgun.
        m_Anims.Add(ECharAnimations.IDLE_STAND, "F_stand_idle_OP");
        m_Anims.Add(ECharAnimations.IDLE_STAND_EXT1, "F_stand_idle_extended_v1_OP");
        m_Anims.Add(ECharAnimations.IDLE_STAND_EXT2, "F_stand_idle_extended_v2_OP");
        m_Anims.Add(ECharAnimations.IDLE_STAND_EXT3, "F_stand_idle_extended_v3_OP");
        m_Anims.Add(ECharAnimations.IDLE_STAND_OP, "F_stand_idle_OP");
        m_Anims.Add(ECharAnimations.IDLE_STAND_EXT1_OP, "F_stand_idle_extended_v1_OP");
        m_Anims.Add(ECharAnimations.IDLE_STAND_EXT2_OP, "F_stand_idle_extended_v2_OP");
        m_Anims.Add(ECharAnimations.IDLE_STAND_EXT3_OP, "F_stand_idle_extended_v3_OP");

        m_Anims.Add(ECharAnimations.IDLE_STAND_AWARE, "F_stand_idle_aware");
        m_Anims.Add(ECharAnimations.IDLE_STAND_AWARE_EXT1, "F_stand_idle_aware_extended_v1");
        m_Anims.Add(ECharAnimations.IDLE_STAND_AWARE_EXT2, "F_stand_idle_aware_extended_v2");
        m_Anims.Add(ECharAnimations.IDLE_STAND_AWARE_EXT3, "");

        m_Anims.Add(ECharAnimations.PEEK_AROUND_CORNER_LEFT, "F_PeekAroundCorner_left");
        m_Anims.Add(ECharAnimations.PEEK_AROUND_CORNER_RIGHT, "F_PeekAroundCorner_right");

        m_Anims.Add(ECharAnimations.PEEK_OVER_OBSTACLE_LEFT, "F_PeekOverObstacle_left");
        m_Anims.Add(ECharAnimations.PEEK_OVER_OBSTACLE_RIGHT, "F_PeekOverObstacle_right");

        m_Anims.Add(ECharAnimations.SHOOT_AROUND_CORNER_LEFT, "F_ShootAroundCorner_left");
        m_Anims.Add(ECharAnimations.SHOOT_AROUND_CORNER_RIGHT, "F_ShootAroundCorner_right");
        m_Anims.Add(ECharAnimations.SHOOT_AROUND_CORNER_LEFT_DUCK, "F_ShootAroundCorner_left_duck");
        m_Anims.Add(ECharAnimations.SHOOT_AROUND_CORNER_RIGHT_DUCK, "F_ShootAroundCorner_right_duck");
        m_Anims.Add(ECharAnimations.SHOOT_CROUCH, "crouchShoot");
        m_Anims.Add(ECharAnimations.SHOOT_OVER_OBSTACLE_LEFT, "F_ShootOverObstacle_left");
        m_Anims.Add(ECharAnimations.SHOOT_OVER_OBSTACLE_RIGHT, "F_ShootOverObstacle_right");
        m_Anims.Add(ECharAnimations.SHOOT_STAND, "standShoot");

        m_Anims.Add(ECharAnimations.GRENADE_THROW_STAND, "F_throw_grenade");
        m_Anims.Add(ECharAnimations.GRENADE_THROW_CROUCH_SHORT, "F_throw_grenade_duck_v2");
        m_Anims.Add(ECharAnimations.GRENADE_THROW_CROUCH_LONG, "F_throw_grenade_duck_v1");
        m_Anims.Add(ECharAnimations.GRENADE_THROW_OVER_OBSTACLE_LEFT, "F_throw_grenade_over_obstacle_left");
        m_Anims.Add(ECharAnimations.GRENADE_THROW_OVER_OBSTACLE_RIGHT, "F_throw_grenade_over_obstacle_right");
        m_Anims.Add(ECharAnimations.GRENADE_THROW_AROUND_CORNER_LEFT_SHORT, "F_throw_grenade_around_corner_left_v2");
        m_Anims.Add(ECharAnimations.GRENADE_THROW_AROUND_CORNER_LEFT_LONG, "F_throw_grenade_around_corner_left_v1");
        m_Anims.Add(ECharAnimations.GRENADE_THROW_AROUND_CORNER_RIGHT_SHORT, "F_throw_grenade_around_corner_right_v2");
        m_Anims.Add(ECharAnimations.GRENADE_THROW_AROUND_CORNER_RIGHT_LONG, "F_throw_grenade_around_corner_right_v1");

        m_Anims.Add(ECharAnimations.KNIFE_ATTACK_FRONT, "F_stealth_attack_v2");
        m_Anims.Add(ECharAnimations.KNIFE_ATTACK_BACK, "F_stealth_attack_v1");

        m_Anims.Add(ECharAnimations.RELOAD_PISTOL_STAND, "F_Handgun_reload");
        m_Anims.Add(ECharAnimations.RELOAD_PISTOL_CROUCH, "F_Handgun_duck_reload");

        m_Anims.Add(ECharAnimations.RELOAD_ARIFLE_STAND, "F_reload_stand_aware");
        m_Anims.Add(ECharAnimations.RELOAD_ARIFLE_CROUCH, "F_reload_duck");
        m_Anims.Add(ECharAnimations.RELOAD_ARIFLE_STAND_CORNER_RIGHT, "F_reload_right_corner");
        m_Anims.Add(ECharAnimations.RELOAD_ARIFLE_STAND_CORNER_LEFT, "F_reload_left_corner");

        m_Anims.Add(ECharAnimations.RELOAD_LMG_STAND, "F_LightMachineGun_reload");
        m_Anims.Add(ECharAnimations.RELOAD_LMG_CROUCH, "F_LightMachineGun_reload_duck");
        m_Anims.Add(ECharAnimations.RELOAD_LMG_STAND_CORNER_RIGHT, "F_LightMachineGun_reload_right_corner");
        m_Anims.Add(ECharAnimations.RELOAD_LMG_STAND_CORNER_LEFT, "F_LightMachineGun_reload_left_corner");

        m_Anims.Add(ECharAnimations.RELOAD_SHOTGUN_STAND, "F_Shotgun_reload_stand");
        m_Anims.Add(ECharAnimations.RELOAD_SHOTGUN_CROUCH, "F_Shotgun_reload_duck");
        m_Anims.Add(ECharAnimations.RELOAD_SHOTGUN_STAND_CORNER_RIGHT, "F_Shotgun_reload_right_corner");
        m_Anims.Add(ECharAnimations.RELOAD_SHOTGUN_STAND_CORNER_LEFT, "F_Shotgun_reload_left_corner");

        m_Anims.Add(ECharAnimations.RELOAD_SNIPER_STAND, "F_SniperRifle_reload");
        m_Anims.Add(ECharAnimations.RELOAD_SNIPER_CROUCH, "F_SniperRifle_reload_duck");
        m_Anims.Add(ECharAnimations.RELOAD_SNIPER_STAND_CORNER_RIGHT, "F_SniperRifle_reload_right_corner");
        m_Anims.Add(ECharAnimations.RELOAD_SNIPER_STAND_CORNER_LEFT, "F_SniperRifle_reload_left_corner");

        m_Anims.Add(ECharAnimations.GRENADE_COVER_STAND, "F_hide_from_grenade");
        m_Anims.Add(ECharAnimations.GRENADE_COVER_CROUCH, "F_hide_from_grenade_duck");

        m_Anims.Add(ECharAnimations.WALK, "walk");
        // Inserted among the general entries but belongs to the handgun table; with a handgun,
        // WALK resolves to this entry instead of "walk".
        m_Anims_Handgun.Add(ECharAnimations.WALK, "F_Handgun_walk");

        m_Anims.Add(ECharAnimations.LAY_MINE, "F_use_mine_duck");
        m_Anims.Add(ECharAnimations.LOOT, "F_examine");

        m_Anims.Add(ECharAnimations.RUN_SLOW, "F_run_slow");
        m_Anims.Add(ECharAnimations.RUN_FAST, "F_run_fast");
        m_Anims.Add(ECharAnimations.RUN, "F_run");
        m_Anims.Add(ECharAnimations.RUN_IMPAIRED, "F_walk_injured");
        // RUN_AWARE reuses the RUN_SLOW clip here, while the handgun table maps it to the same
        // clip as RUN.
        m_Anims.Add(ECharAnimations.RUN_AWARE, "F_run_slow");

        m_Anims.Add(ECharAnimations.HEAL, "F_heal");
        m_Anims.Add(ECharAnimations.HEAL_CROUCH, "F_heal_duck");
        m_Anims.Add(ECharAnimations.MORPHIN, "F_morfin");
        m_Anims.Add(ECharAnimations.MORPHIN_CROUCH, "F_morfin_duck");
        m_Anims.Add(ECharAnimations.HEAL_SELF, "F_selfheal");

        m_Anims.Add(ECharAnimations.INJURY_STAND_ENTER, "F_stand_to_injury");
        m_Anims.Add(ECharAnimations.INJURY_STAND_LOOP, "F_stand_to_injury_loop");
        m_Anims.Add(ECharAnimations.INJURY_STAND_RETURN, "F_stand_to_injury_back");
        m_Anims.Add(ECharAnimations.INJURY_CROUCH_LEFT_ENTER, "F_duck_to_injury_left");
        m_Anims.Add(ECharAnimations.INJURY_CROUCH_LEFT_LOOP, "F_duck_to_injury_left_loop");
        m_Anims.Add(ECharAnimations.INJURY_CROUCH_LEFT_RETURN, "F_duck_to_injury_left_back");
        m_Anims.Add(ECharAnimations.INJURY_CROUCH_RIGHT_ENTER, "F_duck_to_injury_right");
        m_Anims.Add(ECharAnimations.INJURY_CROUCH_RIGHT_LOOP, "F_duck_to_injury_right_loop");
        m_Anims.Add(ECharAnimations.INJURY_CROUCH_RIGHT_RETURN, "F_duck_to_injury_right_back");

        //Handgun anims
        m_Anims_Handgun.Add(ECharAnimations.SHOOT_CROUCH, "F_Handgun_duck_shoot");
        // Only keys listed in this table are overridden; every other key falls back to the general
        // entry. For example, IDLE_STAND_EXT3 has no handgun entry, so a handgun character gets
        // "F_stand_idle_extended_v3_OP".
        m_Anims_Handgun.Add(ECharAnimations.SHOOT_STAND, "F_Handgun_stand_shoot");
        m_Anims_Handgun.Add(ECharAnimations.RUN, "F_Handgun_run");
        m_Anims_Handgun.Add(ECharAnimations.RUN_AWARE, "F_Handgun_run");
        m_Anims_Handgun.Add(ECharAnimations.IDLE_STAND, "F_Handgun_stand_idle");
        m_Anims_Handgun.Add(ECharAnimations.IDLE_STAND_EXT1, "F_Handgun_stand_idle_extended_v1");
        m_Anims_Handgun.Add(ECharAnimations.IDLE_STAND_EXT2, "F_Handgun_stand_idle_extended_v2");
        m_Anims_Handgun.Add(ECharAnimations.IDLE_STAND_AWARE, "F_Handgun_stand_idle_aware");
        m_Anims_Handgun.Add(ECharAnimations.IDLE_STAND_AWARE_EXT1, "F_Handgun_stand_idle_aware_extended_v1");
        m_Anims_Handgun.Add(ECharAnimations.IDLE_STAND_AWARE_EXT2, "F_Handgun_stand_idle_aware_extended_v2");
        m_Anims_Handgun.Add(ECharAnimations.IDLE_STAND_OP, "F_Handgun_stand_idle");
        m_Anims_Handgun.Add(ECharAnimations.IDLE_STAND_EXT1_OP, "F_Handgun_stand_idle_extended_v1");
        m_Anims_Handgun.Add(ECharAnimations.IDLE_STAND_EXT2_OP, "F_Handgun_stand_idle_extended_v2");
        // IDLE_STAND_EXT3_OP reuses the extended_v2 clip for handguns, while IDLE_STAND_EXT3 has
        // no handgun entry at all, so those two keys resolve to different clips for the same
        // character.
        m_Anims_Handgun.Add(ECharAnimations.IDLE_STAND_EXT3_OP, "F_Handgun_stand_idle_extended_v2");
        m_Anims_Handgun.Add(ECharAnimations.IDLE_AT_LEFT_CORNER, "F_Handgun_idle_around_corner_left");
        m_Anims_Handgun.Add(ECharAnimations.IDLE_AT_LEFT_CORNER_EXT1, "F_Handgun_idle_around_corner_left_extended");
        m_Anims_Handgun.Add(ECharAnimations.PEEK_AROUND_CORNER_LEFT, "F_Handgun_peek_around_corner_left");
        m_Anims_Handgun.Add(ECharAnimations.SHOOT_AROUND_CORNER_LEFT, "F_Handgun_shoot_around_corner_left");
        m_Anims_Handgun.Add(ECharAnimations.IDLE_AT_RIGHT_CORNER, "F_Handgun_idle_around_corner_right");
        m_Anims_Handgun.Add(ECharAnimations.IDLE_AT_RIGHT_CORNER_EXT1, "F_Handgun_idle_around_corner_right_extended");
        m_Anims_Handgun.Add(ECharAnimations.PEEK_AROUND_CORNER_RIGHT, "F_Handgun_peek_around_corner_right");
        m_Anims_Handgun.Add(ECharAnimations.SHOOT_AROUND_CORNER_RIGHT, "F_Handgun_shoot_around_corner_right");
        m_Anims_Handgun.Add(ECharAnimations.IDLE_CROUCH, "F_Handgun_duck_idle");
        m_Anims_Handgun.Add(ECharAnimations.IDLE_CROUCH_EXT1, "F_Handgun_duck_idle_extended_v1");
        m_Anims_Handgun.Add(ECharAnimations.IDLE_CROUCH_EXT2, "F_Handgun_duck_idle_extended_v2");
        m_Anims_Handgun.Add(ECharAnimations.IDLE_CROUCH_EXT3, "F_Handgun_duck_idle_extended_v3");
        m_Anims_Handgun.Add(ECharAnimations.PEEK_OVER_OBSTACLE_LEFT, "F_Handgun_peek_over_obstacle_left");
        m_Anims_Handgun.Add(ECharAnimations.PEEK_OVER_OBSTACLE_RIGHT, "F_Handgun_peek_over_obstacle_right");
        m_Anims_Handgun.Add(ECharAnimations.SHOOT_OVER_OBSTACLE_LEFT, "F_Handgun_shoot_over_obstacle_left");
        m_Anims_Handgun.Add(ECharAnimations.SHOOT_OVER_OBSTACLE_RIGHT, "F_Handgun_shoot_over_obstacle_right");
        m_Anims_Handgun.Add(ECharAnimations.RELOAD_PISTOL_STAND, "F_Handgun_reload");
        m_Anims_Handgun.Add(ECharAnimations.RELOAD_PISTOL_CROUCH, "F_Handgun_duck_reload");

        // Set only after every Add has completed; if an Add threw, the flag would stay false and
        // the next GetAnimName would run FillInDict again over the partly filled tables.
        s_AnimDictFilled = true;
    }

    /// <summary>
    /// The static initializers for these tables run when the type initializes, before any static
    /// method executes, so FillInDict can reference them even though they are declared below it.
    /// </summary>
    private static Dictionary<ECharAnimations, string> m_Anims = new Dictionary<ECharAnimations, string>();
    private static Dictionary<ECharAnimations, string> m_Anims_Handgun = new Dictionary<ECharAnimations, string>();

    /// <summary>
    /// Resolves a name in up to two lookups. With a handgun character, the handgun table is tried
    /// first; without one, or on a miss there, the general table decides. A key missing from the
    /// general table makes TryGetValue set the out value to null, so the result can be null, ""
    /// (for entries stored empty), or a clip name. With a handgun, IDLE_STAND gives
    /// "F_Handgun_stand_idle"; without one it gives "F_stand_idle_OP".
    /// </summary>
    public static string GetAnimName(ECharAnimations anim, CCharacter chr = null)
    {
        // Lazy fill on first use means no setup call is needed before the first lookup.
        if (!s_AnimDictFilled)
        {
            FillInDict();
        }

        // This initial value is always overwritten by TryGetValue, which assigns the out value
        // even on a miss.
        string return_val = string.Empty;

        // chr goes through its bool conversion before HasHandgun is called; when that conversion
        // is false, as the null default is meant to give, the handgun table is skipped entirely.
        if ( (bool)chr && chr.HasHandgun())
        {
            m_Anims_Handgun.TryGetValue(anim, out return_val);
            // IsNullOrEmpty covers both a missing key (null from TryGetValue) and an entry stored
            // as "", so either case falls through to the general table instead of returning
            // nothing.
            if (!string.IsNullOrEmpty(return_val)) { return return_val; }
        }

        // The general result is returned as it is, with no further fallback, so a null or empty
        // value here reaches the caller unchanged.
        m_Anims.TryGetValue(anim, out return_val);
        return return_val;
    }

}
