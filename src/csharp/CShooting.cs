/*
 * Plays out an AI shot whose hit result and damage were decided beforehand. ShootBulletAI plays
 * the shot sound and works out how far the visible bullet travels. For the first bullet of a round
 * only, it records fire and hit stats and operator weapon achievements, then passes everything to
 * Shoot. Shoot sets the target's terminal hit info, plays the shooter's recoil and applies damage
 * or a missed label. It also spawns a trail, using distance divided by bullet speed as the delay
 * for effects and damage. s_LastShotFiredTime holds the time of the latest shot by anyone;
 * ResetStaticVars clears it.
 */
using UnityEngine;

public class CShooting : MonoBehaviour
{
    /* Static variables */
    private static bool s_DbgNeverHit = false;
    private static float s_LastShotFiredTime;
    
    public static void ResetStaticVars()
    {
        s_LastShotFiredTime = 0.0f;
    }
    
    public static void ShootBulletAI(CCharacter shooter, CCharacter target, Vector3 shootPos, bool doesHit, int dmgCaused, int idxInRound, bool isCrit)
    {
        CSingleShotAudio.Play(shooter);
        Vector3 origin = shooter.GetWeaponManagerComponent().GetWeaponNozzlePos();
        Vector3 shootTargetPosition = shootPos;
        Vector3 shootVector = (shootTargetPosition - origin).normalized;
        float dist = Vector3.Distance(origin, shootTargetPosition);
        bool hitsLevel = false;

        // if the bullet does not hit the target, still cast the real distance 
        if(!doesHit)
        {
            RaycastHit tmp;
            // On a miss, the ray is cast ten times the aim distance along the shot so the trail
            // can end at real geometry.
            if(CTools.Raycast(origin, shootVector, out tmp, dist*10, 2, null, string.Empty))
            {
                dist = Vector3.Distance(origin, tmp.point);
                // An impact within 3 units of the target ends the trail at that point and marks it
                // as hitting the level. Otherwise the distance is stretched tenfold so the trail
                // flies past.
                if(target && Vector3.Distance(tmp.point, target.transform.position) < 3.0f)
                {
                    hitsLevel = true;
                }
                else
                {
                    hitsLevel = false;
                    dist = dist * 10;
                }
            }
            else
            {
                dist = dist*10;
            }
        }

        // Only the first bullet of a round counts, so a multi-bullet round adds one fire stat and
        // at most one hit stat.
        if(idxInRound == 0)
        {
            if(dmgCaused > 0)
            {
                if(target.GetCharType() == ECharType.TERRORIST)
                {
                    CStats.AdjValue(EStats.TERRORISTS_TIMES_HIT, 1, 0.0f, string.Empty, false, true);
                }
                else if(target.GetCharType() == ECharType.OPERATOR)
                {
                    CStats.AdjValue(EStats.OPERATORS_TIMES_HIT, 1, 0.0f, string.Empty, false, true);
                }
            }
            if(shooter.GetCharType() == ECharType.TERRORIST)
            {
                CStats.AdjValue(EStats.TERRORISTS_TIMES_FIRED, 1, 0.0f, string.Empty, false, true);
            }
            else if(shooter.GetCharType() == ECharType.OPERATOR)
            {
                CStats.AdjValue(EStats.OPERATORS_TIMES_FIRED, 1, 0.0f, string.Empty, false, true);
                if(shooter.GetWeaponManagerComponent().GetWeaponType() == EWeaponType.SHOTGUN)
                {
                    CAchievements.AchievementEventActivated(CAchievements.EAchievement.SHOTGUN_LOVER);
                }
                else if(shooter.GetWeaponManagerComponent().GetWeaponType() == EWeaponType.SNIPER_RIFLE)
                {
                    CAchievements.AchievementEventActivated(CAchievements.EAchievement.SNIPER_LOVER);
                }
            }
        }

        Shoot(origin, shootVector, dist, shooter, target, dmgCaused, doesHit, isCrit, hitsLevel);
    }

    private static void Shoot(Vector3 origin, Vector3 direction, float distance, CCharacter shooter, CCharacter target_char, int dmgCaused, bool doesHit, bool isCrit, bool hitsLevel = false)
    {
        // A zero chest position means there is nothing to hit. The method returns before updating
        // the last-shot time or applying anything, though ShootBulletAI has already recorded
        // stats.
        Vector3 target = target_char.GetBodyTargetPosition(ECharBodyTargetTypes.CHEST);

        // its not a target (most prolly the target died)
        if(target == Vector3.zero)
        {
            return;
        }

        s_LastShotFiredTime = Time.time;

        // Hit strength fades linearly to zero at 15 units from the nozzle before it drives the
        // terminal hit push.
        float adjHitStrength = CCombatMath.AdjustVisHitStrengthForDistance(shooter.GetWeaponManagerComponent().GetWeaponHitStrength(), origin, target);

        // The push direction gets a slight upward tilt of 0.25.
        target_char.SetTerminalHitInfo(target_char.GetChestRigidBody(), direction.normalized + new Vector3(0.0f, 0.25f, 0.0f), adjHitStrength);
        
        shooter.GetAnimationComponent().ShowShootJerk();
        
        float bulletSpeed = shooter.GetWeaponManagerComponent().GetBulletSpeed();
        // Delays the hit effect and damage so they arrive with the bullet. Example: 30 units at
        // speed 60 gives 0.5 s.
        float flyTime = distance / bulletSpeed;

        if(!doesHit)
        {
            // A hit that deals 0 damage shows neither the missed label nor a hit effect.
            CGUIFlyOutText.CreateFlyOutText(target_char, CText.GetText("ACTION_MISSED"), CGUIFlyOutText.EFlyOutTextType.WARNING, 1.0f);
        }
        else if(dmgCaused > 0)
        {
            CEffectBulletHit.CreateBulletHitEffect(target_char.GetBodyTargetPosition(ECharBodyTargetTypes.CHEST), direction, CEffectBulletHit.EHitType.BODY_HIT, flyTime);
            target_char.Hit(dmgCaused, shooter.gameObject, flyTime, direction, isCrit, EHitDamageType.SHOT);
        }
        if(shooter.GetWeaponManagerComponent().ShowsBulletTrail())
        {
            // The trail starts 0.15 units ahead of the nozzle along the shot direction.
            CShootTrailMoving.CreateShootTrail(origin + direction.normalized*0.15f, direction, distance, bulletSpeed, hitsLevel);
        }
    }

    /* Accessor functions */
    public static bool GetDbgNeverHit()
    {
        return s_DbgNeverHit;
    }
    
    public static void SetDbgNeverHit(bool state)
    {
        // Only debug builds can change the flag; elsewhere calls are ignored.
        if(Debug.isDebugBuild)
        {
            s_DbgNeverHit = state;
        }
    }
    
    public static float GetAnyLastShotTime()
    {
        return s_LastShotFiredTime;
    }
}
