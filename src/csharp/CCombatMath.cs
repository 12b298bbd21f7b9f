/*
 * Static combat rules for shots and knife attacks: hit probability, the hit roll and damage.
 * GetAbilityProb sums a distance falloff with cover, weapon, skill, smoke, shaken and upgrade
 * modifiers, clamps the result and stores it in s_LastCalculatedActionProb. DoestHit rolls against
 * that probability and keeps a static count of operator misses between calls. GetHitDamage works
 * independently: it rolls base damage, scales it by a per-weapon table column chosen from
 * distance, rolls a critical, then applies difficulty factors. All members shown are static,
 * although the class derives from MonoBehaviour.
 */
using UnityEngine;
using System;

public class CCombatMath : MonoBehaviour
{
    /// <summary>
    /// Added to shot hit probability when a silencer is attached, so it costs 5 percentage points.
    /// </summary>
    private const float c_AimSilencerCorrection = -0.05f;
    /// <summary>
    /// Hit bonus per point of weapon skill. Every weapon type uses 0.002 here, so skill 50 adds
    /// 0.10 to the probability.
    /// </summary>
    private const float c_AimingSkillPistolStep = 0.002f;
    private const float c_AimingSkillShotgunStep = 0.002f;
    private const float c_AimingSkillRifleStep = 0.002f;
    private const float c_AimingSkillLMGStep = 0.002f;
    private const float c_AimingSkillSniperStep = 0.002f;
    
    /// <summary>
    /// Inclusive bounds for the shot damage roll; the int overload of Random.Range excludes its
    /// max, hence the +1 where these are used.
    /// </summary>
    private const int c_BaseShootDamageMin = 30; 
    private const int c_BaseShootDamageMax = 70;
    private const float c_DamageSilencerMulti = 0.75f;
    
    /// <summary>
    /// Base critical chance per weapon. The skill step of 0.0025 per point is added to it, so skill
    /// 40 gives 0.05 + 0.10 = 0.15.
    /// </summary>
    private const float c_CriticalHitPistol = 0.05f; 
    private const float c_CriticalHitShotgun = 0.05f;
    private const float c_CriticalHitRifle = 0.05f; 
    private const float c_CriticalHitLMG = 0.05f; 
    private const float c_CriticalHitSniper = 0.05f;
    private const float c_CriticalSkillPistolStep = 0.0025f;
    private const float c_CriticalSkillShotgunStep = 0.0025f;
    private const float c_CriticalSkillRifleStep = 0.0025f;
    private const float c_CriticalSkillLMGStep = 0.0025f;
    private const float c_CriticalSkillSniperStep = 0.0025f;
    /// <summary>
    /// With a silencer the critical chance is 0.05 + 0.0025 * skill - 0.5, which is zero or below
    /// for any skill up to 180.
    /// </summary>
    private const float c_CriticalSilencerCorrection = -0.5f;
    
    /// <summary>
    /// Knife hit chance before skill; an attack from behind starts at 1.0. GetAbilityProb then
    /// clamps knife results into 0.8..1.0.
    /// </summary>
    private const float c_KnifeAttackBaseHitChance = 0.6f;
    private const float c_KnifeAttackStealthHitChance = 1.0f;
    private const float c_KnifeAttackSkillHitStep = 0.001f;
    /// <summary>
    /// Inclusive knife damage rolls: 100..130 from behind on an aware target, 50..120 otherwise.
    /// </summary>
    private const int c_BaseKnifeDamageBackMin = 100;
    private const int c_BaseKnifeDamageBackMax = 130;
    private const int c_BaseKnifeDamageMin = 50;
    private const int c_BaseKnifeDamageMax = 120;
    private const float c_CriticalHitKnife = 0.05f;
    private const float c_CriticalSkillKnifeStep = 0.0025f;
    
    /// <summary>
    /// Both are subtracted in GetAbilityProb: smoke costs 0.5 and a shaken attacker 0.15. The
    /// shaken value is also returned as the aiming bonus for SMART enemies.
    /// </summary>
    private const float c_AttackingThroughSmokeAdjust = 0.5f;
    private const float c_AttackerShakenAdjust = 0.15f;
    
    /// <summary>
    /// Gates the Debug.Log breakdowns in GetAbilityProb and DoestHit.
    /// </summary>
    private static bool s_showMathInConsole = false;
    /// <summary>
    /// Consecutive operator shot rolls at above 0.5 probability since the last operator hit.
    /// DoestHit raises and resets it, and it persists across calls and characters.
    /// </summary>
    private static float s_TimesOperatorsMissedInRow = 0.0f;
    
    /// <summary>
    /// At or inside this distance a shot starts at probability 1.0. The operator value applies when
    /// the target is an operator.
    /// </summary>
    private static readonly float c_AlwaysHitDistOperator = 4.0f;
    private static readonly float c_AlwaysHitDistEnemy = 2.0f;
    
    /// <summary>
    /// Great-cover penalties. A standing target gets the larger "Good" value, a crouched or prone
    /// target the smaller one, and operators are harder to hit in both postures.
    /// </summary>
    private static readonly float c_RecourseCoverGoodOperator = -0.60f;
    private static readonly float c_RecourseCoverGoodTerrorist = -0.30f;
    private static readonly float c_RecourseCoverOperator = -0.40f;
    private static readonly float c_RecourseCoverTerrorist = -0.20f;
    private static readonly float c_RecourseExtraCover = -0.30f;
    /// <summary>
    /// Distance at which the linear falloff reaches zero before modifiers. Pistol, shotgun and
    /// sniper have their own values; all other weapons use the default.
    /// </summary>
    private static readonly float c_MaxHitDistDefault = 30.0f;
    private static readonly float c_MaxHitDistSniper = 40.0f;
    private static readonly float c_MaxHitDistShotgun = 25.0f;
    private static readonly float c_MaxHitDistPistol = 15.0f;
    /// <summary>
    /// Five column borders expressed for a spot distance of 20. GetAimingTableColumnByDistance
    /// scales them by the attacker's real spot distance divided by 20.
    /// </summary>
    private static readonly float[] c_DistanceBorders = new float[] {3.0f, 7.0f, 11.0f, 16.0f, 20.0f};
    private static readonly float[] c_BasicShotProbabilities = new float[] {0.85f, 0.75f, 0.50f, 0.45f, 0.20f};
    private static readonly float[] c_AimedShotProbabilities = new float[] {0.95f, 0.90f, 0.75f, 0.65f, 0.50f};
    private static readonly float[] c_CoverRecoursesOperatorBasic = new float[] {-0.55f, -0.55f, -0.55f, -0.55f, -0.55f};
    private static readonly float[] c_CoverRecoursesEnemyBasic = new float[] {-0.40f, -0.40f, -0.40f, -0.40f, -0.40f};
    private static readonly float[] c_CoverRecoursesOperatorBest = new float[] {-0.45f, -0.70f, -0.70f, -0.70f, -0.70f}; 
    private static readonly float[] c_CoverRecoursesEnemyBest = new float[] {-0.30f, -0.50f, -0.50f, -0.50f, -0.50f};
    private static readonly float[] c_DefenceRecourses = new float[] {-0.20f, -0.20f, -0.20f, -0.20f, -0.20f};
    private static readonly float[] c_PistolAimCorrections = new float[] {0.20f, 0.10f, -0.30f, -0.60f, -0.70f};
    private static readonly float[] c_ShotgunAimCorrections = new float[] {0.40f, 0.20f, -0.20f, -0.30f, -0.60f}; 
    private static readonly float[] c_SniperAimCorrectionsQuick = new float[] {-0.25f, -0.15f, -0.05f, -0.10f, -0.05f};
    private static readonly float[] c_SniperAimCorrectionsAimed = new float[] {-0.15f, 0.00f, 0.15f, 0.25f, 0.30f};
    private static readonly float[] c_DamagePistolMulti = new float[] {1.0f, 1.0f, 1.0f, 1.0f, 1.0f};
    /// <summary>
    /// Shotgun damage by distance column, from x4 in the closest column down to x0.33 in the
    /// farthest.
    /// </summary>
    private static readonly float[] c_DamageShotgunMulti = new float[] {4.0f, 3.0f, 2.0f, 0.5f, 0.33f};
    private static readonly float[] c_DamageRifleMulti = new float[] {2.0f, 1.5f, 1.0f, 1.0f, 1.0f};
    private static readonly float[] c_DamageLMGMulti = new float[] {2.0f, 2.0f, 1.0f, 0.5f, 0.5f};
    /// <summary>
    /// Sniper damage grows with distance: x1 in the near columns up to x2 in the far ones.
    /// </summary>
    private static readonly float[] c_DamageSniperMulti = new float[] {1.0f, 1.0f, 1.5f, 2.0f, 2.0f};
    
    /// <summary>
    /// Result of the most recent GetAbilityProb call for any ability, including the 0 returned for
    /// unhandled abilities.
    /// </summary>
    public static float s_LastCalculatedActionProb = 0.0f;
    
    /* Class functions */
	public static int GetHitDamage(EAbilities ability, CCharacter attacker, CCharacter target, out bool isCrit)
	{
        // Abilities not handled in the switch keep damage 0, and the later multiplications leave
        // it 0.
        int damage = 0;
        float criticalHit = 0.0f;
        isCrit = false;
        
        //weapons
        float dist = Vector3.Distance(attacker.transform.position, target.transform.position);
        
        switch(ability)
        {
            case EAbilities.BASIC_SHOT:
            case EAbilities.AIMED_SHOT:
                // The column comes from distance relative to the attacker's maximum spot distance,
                // the square root of the stored squared value. Example: a spot distance of 40
                // scales the borders to 6, 14, 22, 32 and 40, so a target at 15 falls in column 2.
                int columnIndex = GetAimingTableColumnByDistance(dist, Mathf.Sqrt(attacker.GetSensesComponent().GetMaxSpotDistSqr()));
                EWeaponType weaponType = attacker.GetWeaponManagerComponent().GetWeaponType();
                bool hasSilencer = attacker.GetWeaponManagerComponent().HasSilencerAttached();
                int skill = GetShootingSkill(attacker, weaponType);
                criticalHit = GetBaseCriticalHit(weaponType);
                criticalHit += GetCriticalBonusBySkill(skill, weaponType);
                // The int overload of Random.Range excludes its max, so this rolls 30..70
                // inclusive.
                damage = UnityEngine.Random.Range(c_BaseShootDamageMin, c_BaseShootDamageMax + 1);
                
                if(ability == EAbilities.AIMED_SHOT)
                {
                    // Each scaling step truncates to int, and they run in this order: aimed,
                    // distance column, silencer. Example: a roll of 50 aimed gives 65; sniper
                    // column 3 (x2) gives 130; a silencer (x0.75) gives 97.
                    damage = (int)(damage * 1.3f);
                }
                
                damage = (int)(damage * GetDamageMulti(columnIndex, weaponType));
                
                if(hasSilencer)
                {
                    criticalHit += c_CriticalSilencerCorrection;
                    damage = (int)(damage * c_DamageSilencerMulti);
                }
                break;
                
            case EAbilities.KNIFE_ATTACK:
                Vector3 targetDirection = (target.transform.position - attacker.transform.position).normalized;
                Vector3 targetForward = target.transform.forward;
                // A dot product above 0.5 means the attacker-to-target direction is within 60
                // degrees of the target's facing, that is, the attacker stands behind it.
                bool attackedFromBack = Vector3.Dot(targetDirection, targetForward) > 0.5f;
                
                if(attackedFromBack)
                {
                    // An unaware target struck from behind takes its current HP plus one, so the
                    // damage always exceeds its remaining HP.
                    if(!target.IsAwareOfEnemy())
                        damage = (int)target.GetCharDataComponent().GetHP() + 1;
                    else
                        damage = UnityEngine.Random.Range(c_BaseKnifeDamageBackMin, c_BaseKnifeDamageBackMax + 1);
                }
                else
                {
                    damage = UnityEngine.Random.Range(c_BaseKnifeDamageMin, c_BaseKnifeDamageMax + 1);
                }
                
                criticalHit = c_CriticalHitKnife;
                // Knife critical chance is 0.05 plus 0.0025 per close-combat skill point.
                criticalHit += GetCloseCombatCritProbModifier(attacker.GetSkillComponent().GetCharSkill(CCharSkills.ECharSkills.CLOSE_COMBAT));
                break;
        }
        
        // Critical doubling happens after all weapon scaling. The float Random.Range includes both
        // ends, so a chance of 0 can still pass on a draw of exactly 0.
        if(UnityEngine.Random.Range(0.0f, 1.0f) <= criticalHit)
        {
            damage *= 2;
            isCrit = true;
        }
        
        // Difficulty factors apply target-side first, then attacker-side, each truncating to int.
        // An operator hitting an operator gets both.
        if(target.GetCharType() == ECharType.OPERATOR)
        {
            damage = (int)(damage * CDifficultySettings.GetOperatorHitMultiplyFactor());
        }
        
        if(attacker.GetCharType() == ECharType.OPERATOR)
        {
            damage = (int)(damage * CDifficultySettings.GetOperatorAttackDmgMultiplyFactor());
        }
        
        return damage;
	}
    
    public static float GetAbilityProb(EAbilities ability, CCharacter attacker, CCharacter target)
    {
        // Collects a text breakdown of the modifiers, which is logged only when
        // s_showMathInConsole is set.
        string str = string.Empty;
        float probability = 0.0f;
        
        float dist = Vector3.Distance(attacker.transform.position, target.transform.position);
        // Great cover is judged by the attacker's senses, while extra cover is a special state the
        // target is in.
        bool hasGreatCover = attacker.GetSensesComponent().HasTargetGreatCover(target);
        bool isCoweringBehindExtraCover = target.GetStateManagerComponent().GetCurrentSpecialState() == ESpecialStates.EXTRA_COVER;
        bool smokeInBetween = CTools.IsSmokeBetweenChars(attacker, target);
        bool isShaken = attacker.GetStateManagerComponent().IsShaken();
        bool hasSilencer = attacker.GetWeaponManagerComponent().HasSilencerAttached();
        // Any posture other than standing counts as crouched or prone for the cover penalty.
        bool isCrouchedOrProne = (target.GetMovementComponent().IsStanding()==false);
        // Selects the always-hit distance below. The cover branches test the target type directly.
        bool isOperator = (target.GetCharType() == ECharType.OPERATOR);
        bool isEnemy = (target.GetCharType() == ECharType.OPERATOR);
        
        switch(ability)
        {
            case EAbilities.BASIC_SHOT:
            case EAbilities.AIMED_SHOT:
                EWeaponType weaponType = attacker.GetWeaponManagerComponent().GetWeaponType();
                int skill = GetShootingSkill(attacker, weaponType);
                bool isPistol = weaponType == EWeaponType.PISTOL;
                bool isShotgun = weaponType == EWeaponType.SHOTGUN;
                bool isSniperRifle = weaponType == EWeaponType.SNIPER_RIFLE;
                
                float maxDist = c_MaxHitDistDefault;
                
                if(isPistol)
                {
                    maxDist = c_MaxHitDistPistol;
                }
                else if(isShotgun)
                {
                    maxDist = c_MaxHitDistShotgun;
                }
                else if(isSniperRifle)
                {
                    maxDist = c_MaxHitDistSniper;
                }
                
                // Example: an enemy target (2.0) shot with a rifle (30.0) at distance 16 gives 1 -
                // 14/28 = 0.5.
                float alwaysHitDist = isOperator ? c_AlwaysHitDistOperator : c_AlwaysHitDistEnemy;
                
                if (dist <= alwaysHitDist)
                {
                    probability = 1.0f;
                }
                else
                {
                    // This goes negative beyond maxDist. The later clamp lifts the final value to
                    // at least 0.05.
                    probability = 1.0f - (dist - alwaysHitDist) / (maxDist - alwaysHitDist);
                }
                
                if(ability == EAbilities.AIMED_SHOT)
                {
                    // A flat bonus added before cover, so an aimed shot can exceed 1.0 at this
                    // point; the clamp caps it later.
                    probability += 0.25f;
                }
                
                if(hasGreatCover)
                {
                    float coverRecourse = 0.0f;
                    
                    if((target.GetCharType() == ECharType.OPERATOR))
                    {
                        if(isCrouchedOrProne)
                        {
                            coverRecourse = c_RecourseCoverOperator;
                        }
                        else
                        {
                            coverRecourse = c_RecourseCoverGoodOperator;
                        }
                    }
                    else
                    {
                        if(isCrouchedOrProne)
                        {
                            coverRecourse = c_RecourseCoverTerrorist;
                        }
                        else
                        {
                            coverRecourse = c_RecourseCoverGoodTerrorist;
                        }
                    }
                    probability += coverRecourse;
                    str += ", cover recourse (" + (coverRecourse * 100.0f).ToString() + ")";
                }
                
                if(isCoweringBehindExtraCover)
                {
                    probability += c_RecourseExtraCover;
                    
                    if(target.GetCharType() == ECharType.OPERATOR)
                    {
                        // The multiplier scales the whole running sum, not just the penalty.
                        // Example: 0.5 - 0.3 = 0.2, times 1.5 gives 0.3.
                        probability *= 1.5f;
                    }
                    str += ", defence recourse (" + (c_RecourseExtraCover * 100.0f).ToString() + ")";
                }
                
                if(isSniperRifle)
                {
                    float sniperRifleAORecourse;
                    
                    if(ability == EAbilities.BASIC_SHOT)
                    {
                        // Sniper rifles lose 0.15 on basic shots and gain 0.20 on aimed shots.
                        sniperRifleAORecourse = -0.15f;
                    }
                    else
                    {
                        sniperRifleAORecourse = 0.20f;
                    }
                    probability += sniperRifleAORecourse;
                    str += ", sniper correction (" + (sniperRifleAORecourse * 100.0f).ToString() + ")";
                }
                
                // apply probability based on attacker experience or aggresivness
                if(attacker.GetCharType() == ECharType.OPERATOR)
                {
                    // Operators gain by weapon skill; any other attacker gains by its AI behaviour
                    // type.
                    probability += GetAimingBonusBySkill(skill, weaponType);
                    str += ", skill bonus (" + (GetAimingBonusBySkill(skill, weaponType) * 100.0f).ToString() + ")";
                }
                else
                {
                    probability += GetAimingBonusByEnemyType(attacker.GetAIComponent().m_AIBehaviourType);
                    str += ", skill bonus (" + (GetAimingBonusByEnemyType(attacker.GetAIComponent().m_AIBehaviourType) * 100.0f).ToString() + ")";
                }
                
                if(hasSilencer)
                {
                    probability += c_AimSilencerCorrection;
                    str += ", silencer correction (" + (c_AimSilencerCorrection * 100.0f).ToString() + ")";
                }
                
                if(smokeInBetween)
                {
                    probability -= c_AttackingThroughSmokeAdjust;
                    str += ", smoke recourse (" + (c_AttackingThroughSmokeAdjust * 100.0f).ToString() + ")";
                }
                
                if(isShaken)
                {
                    probability -= c_AttackerShakenAdjust;
                    str += ", shaken recourse (" + (c_AttackerShakenAdjust * 100.0f).ToString() + ")";
                }
                
                // Bonus from weapon upgrades, read through GetComponent on the attacker.
                probability += attacker.GetComponent<CCharWeaponManager>().GetWeaponBonusHitProbValue();
                str += ", weapon upgrades (" + (attacker.GetComponent<CCharWeaponManager>().GetWeaponBonusHitProbValue() * 100.0f).ToString() + ")";
                // we don't take target AC value in consideration, so we just clamp the result
                probability = Mathf.Clamp(probability, 0.05f, 1.0f);
                
                // additional clamps for balance purpouses
                if(ability == EAbilities.AIMED_SHOT)
                {
                    // Aimed shots get a 0.10 floor instead of the 0.05 floor that applies to all
                    // shots.
                    probability = Mathf.Clamp(probability, 0.10f, 1.0f);
                }
                
                if(s_showMathInConsole)
                {
                    Debug.Log(str);
                    Debug.Log("Final clamped probability: " + (probability * 100.0f).ToString());
                }
                break;
                
            case EAbilities.KNIFE_ATTACK:
                Vector3 targetDirection = (target.transform.position - attacker.transform.position).normalized;
                Vector3 targetForward = target.transform.forward;
                bool attackedFromBack = Vector3.Dot(targetDirection, targetForward) > 0.5f;
                
                // Because of the clamp below, a frontal knife attack with zero skill ends at 0.8,
                // not 0.6. From behind it is always 1.0.
                probability = attackedFromBack ? c_KnifeAttackStealthHitChance : c_KnifeAttackBaseHitChance;
                
                probability += GetCloseCombatHitProbModifier(attacker.GetSkillComponent().GetCharSkill(CCharSkills.ECharSkills.CLOSE_COMBAT));
                probability = Mathf.Clamp(probability, 0.8f, 1.0f);
                break;
        }
        // Unhandled abilities store and return 0.
        s_LastCalculatedActionProb = probability;
        return probability;
    }
    
    public static bool DoestHit(EAbilities ability, CCharacter attacker, CCharacter target)
    {
        // Random.value lies in 0..1 inclusive; the comparison below is strict.
        float randomValue = UnityEngine.Random.value;
        float hitProbability = GetAbilityProb(ability, attacker, target);
        if(s_showMathInConsole)
        {
            Debug.Log(" hit check, prob: " + (hitProbability * 100).ToString() + " throw " + (randomValue * 100).ToString() + " ability " + ability);
        }
        bool hits = randomValue < hitProbability;
        if((attacker.GetCharType() == ECharType.OPERATOR))
        {
            if(ability == EAbilities.AIMED_SHOT || ability == EAbilities.BASIC_SHOT)
            {
                // Pity rule for operator shots above 0.5. With the counter at 0 the roll uses the
                // plain probability and the counter becomes 1. After a miss, the next such roll
                // uses probability + 15, which every draw is below, so that shot hits and the
                // counter resets to 0.
                if(hitProbability > 0.5f)
                {
                    hits = (randomValue < hitProbability + 15.0f * s_TimesOperatorsMissedInRow);
                    ++s_TimesOperatorsMissedInRow;
                }
                if(hits)
                {
                    s_TimesOperatorsMissedInRow = 0.0f;
                }
            }
        }

	    return hits;
    }
    
    public static float AdjustVisHitStrengthForDistance(float baseHitStrength, Vector3 origin, Vector3 targetPos) //for floating dmgs
    {
        // Linear falloff to zero at 15 units, negative beyond, then scaled by 10. Example:
        // strength 2 at distance 7.5 gives (2 - 1) * 10 = 10.
        float maxdist = 15.0f;
        float dist = Vector3.Distance(origin, targetPos);   
        
        float adjustedStrength = baseHitStrength - baseHitStrength * (dist / maxdist);
        return adjustedStrength*10.0f;
    }
    
    private static int GetAimingTableColumnByDistance(float distance, float maxDistance)
    {
        // Returns the first column whose scaled border is at least the distance. A distance beyond
        // every border falls through to the last column, 4, so the result is always 0..4, as the
        // damage tables require.
        int i;
        for(i = 0; i < c_DistanceBorders.Length; i++)
        {
            if(distance <= c_DistanceBorders[i] * (maxDistance / 20.0f))
            {
                break;
            }
        }
        if(i == c_DistanceBorders.Length)
        {
            --i;
        }
        return i;
    }

    /// <summary>
    /// Weapon types not listed count as skill 0.
    /// </summary>
    private static int GetShootingSkill(CCharacter chr, EWeaponType weaponType)
    {
        CCharSkills characterSkills = chr.GetSkillComponent();
        
        switch(weaponType)
        {
            case EWeaponType.PISTOL:
                return characterSkills.GetCharSkill(CCharSkills.ECharSkills.PISTOLS);
            case EWeaponType.SHOTGUN:
                return characterSkills.GetCharSkill(CCharSkills.ECharSkills.SHOTGUNS);
            case EWeaponType.ASSAULT_RIFLE:
                return characterSkills.GetCharSkill(CCharSkills.ECharSkills.RIFLES);
            case EWeaponType.LIGHT_MACHINE_GUN:
                return characterSkills.GetCharSkill(CCharSkills.ECharSkills.LMACHINE_GUNS);
            case EWeaponType.SNIPER_RIFLE:
                return characterSkills.GetCharSkill(CCharSkills.ECharSkills.SNIPER_RIFLES);
            default:
                  return 0;
        }
    }

    /// <summary>
    /// Weapon types not listed keep a step of 0, so they get no skill bonus.
    /// </summary>
    private static float GetAimingBonusBySkill(int skillValue, EWeaponType weaponType)
    {
        float bonusStep = 0.0f;
        
        switch(weaponType)
        {
            case EWeaponType.PISTOL:
                bonusStep = c_AimingSkillPistolStep;
                break;
            case EWeaponType.SHOTGUN:
                bonusStep = c_AimingSkillShotgunStep;
                break;
            case EWeaponType.ASSAULT_RIFLE:
                bonusStep = c_AimingSkillRifleStep;
                break;
            case EWeaponType.LIGHT_MACHINE_GUN:
                bonusStep = c_AimingSkillLMGStep;
                break;
            case EWeaponType.SNIPER_RIFLE:
                bonusStep = c_AimingSkillSniperStep;
                break;
        }
        
        return skillValue * bonusStep;
    }
    
    private static float GetCriticalBonusBySkill(int skillValue, EWeaponType weaponType)
    {
        float bonusStep = 0.0f;
        
        switch(weaponType)
        {
            case EWeaponType.PISTOL:
                bonusStep = c_CriticalSkillPistolStep;
                break;
            case EWeaponType.SHOTGUN:
                bonusStep = c_CriticalSkillShotgunStep;
                break;
            case EWeaponType.ASSAULT_RIFLE:
                bonusStep = c_CriticalSkillRifleStep;
                break;
            case EWeaponType.LIGHT_MACHINE_GUN:
                bonusStep = c_CriticalSkillLMGStep;
                break;
            case EWeaponType.SNIPER_RIFLE:
                bonusStep = c_CriticalSkillSniperStep;
                break;
        }
        
        return skillValue * bonusStep;
    }
    
    /// <summary>
    /// SMART enemies gain 0.15 hit probability; NORMAL and any other type gain nothing.
    /// </summary>
    private static float GetAimingBonusByEnemyType(EAIBehaviourType aiBehavType)
    {
        switch(aiBehavType)
        {
            case EAIBehaviourType.NORMAL:
                return 0.00f;
            case EAIBehaviourType.SMART:
                return c_AttackerShakenAdjust;
            default:
                return 0.0f;
        }
    }
    
    /// <summary>
    /// columnIndex must be 0..4. Unlisted weapon types get x1.
    /// </summary>
    private static float GetDamageMulti(int columnIndex, EWeaponType weaponType)
    {
        switch(weaponType)
        {
            case EWeaponType.PISTOL:
                return c_DamagePistolMulti[columnIndex];
            case EWeaponType.SHOTGUN:
                return c_DamageShotgunMulti[columnIndex];
            case EWeaponType.ASSAULT_RIFLE:
                return c_DamageRifleMulti[columnIndex];
            case EWeaponType.LIGHT_MACHINE_GUN:
                return c_DamageLMGMulti[columnIndex];
            case EWeaponType.SNIPER_RIFLE:
                return c_DamageSniperMulti[columnIndex];
            default:
                  return 1.0f;
        }
    }
    
    /// <summary>
    /// Unlisted weapon types have no base critical chance.
    /// </summary>
    private static float GetBaseCriticalHit(EWeaponType weaponType)
    {
        switch(weaponType)
        {
            case EWeaponType.PISTOL:
                return c_CriticalHitPistol;
            case EWeaponType.SHOTGUN:
                return c_CriticalHitShotgun;
            case EWeaponType.ASSAULT_RIFLE:
                return c_CriticalHitRifle;
            case EWeaponType.LIGHT_MACHINE_GUN:
                return c_CriticalHitLMG;
            case EWeaponType.SNIPER_RIFLE:
                return c_CriticalHitSniper;
            default:
                  return 0.0f;
        }
    }
    
    public static float GetWeaponHitProbModifier(int currentSkill, EWeaponType weaponType)
    {
        return GetAimingBonusBySkill(currentSkill, weaponType);
    }
    
    
    public static float GetWeaponCritProbModifier(int currentSkill, EWeaponType weaponType)
    {
        return GetCriticalBonusBySkill(currentSkill, weaponType);
    }
    
    /// <summary>
    /// 0.0025 per close-combat skill point, added to the knife hit chance before its 0.8..1.0
    /// clamp.
    /// </summary>
    public static float GetCloseCombatHitProbModifier(int currentSkill)
    {
        return 0.0025f * currentSkill;
    }
    
    public static float GetCloseCombatCritProbModifier(int currentSkill)
    {
        return c_CriticalSkillKnifeStep * currentSkill;
    }
}
