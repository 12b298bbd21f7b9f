/*
 * Plays one ranged attack as a coroutine. Hit, damage, critical and a predicted kill are settled
 * before any animation. The shooter then picks a cover-peek or normal shooting animation, waits
 * pacing delays, shows an action camera or focuses the strategy camera, and starts the shooting
 * animation in parallel. At fire time one ammo is spent and a burst is fired, with damage only on
 * the first bullet. Afterwards both characters leave the camera collision ignore list and spine
 * correction is turned off, so these add and remove calls must stay paired.
 */
using UnityEngine;
using System.Collections;

public class CCharActionShoot : MonoBehaviour
{
    public IEnumerator PeformAction(CCharacter m_CCharacter, CCoverEnvelope envelope, TCharAction action, CCharacter selected_enemy)
    {
        CMusic.SwitchToActionStyle();

        m_CCharacter.GetAIComponent().SetLastTarget(selected_enemy);
        selected_enemy.GetAIComponent().SetLastAttacker(m_CCharacter);

        CCameraManager.GetStrategyCamera().AddCharToColisionIgnoreList(m_CCharacter);
        CCameraManager.GetStrategyCamera().AddCharToColisionIgnoreList(selected_enemy);
        
        // in this case is terrorist acttion used...		
		if (action.Ability == EAbilities.NULL && m_CCharacter.GetCharType() == ECharType.TERRORIST) 
		{
			action.Ability = EAbilities.BASIC_SHOT;			
		}														
			
		// Together with the terrorist case above, this turns any action that still has no ability
		// into BASIC_SHOT before the roll.
		if (action.Ability == EAbilities.NULL)
			action.Ability = EAbilities.BASIC_SHOT;

        bool does_hit = CCombatMath.DoestHit(action.Ability, m_CCharacter, selected_enemy);
        // we store the calculated probability because it can change when dualwielding...
        float calculated_hit_prob = CCombatMath.s_LastCalculatedActionProb;
       
        int dmg_caused = 0;
        bool is_crit = false;

        if (does_hit)
        {
            // On a miss, damage stays 0 and is_crit stays false.
            dmg_caused = CCombatMath.GetHitDamage(action.Ability, m_CCharacter, action.TargetCharacter, out is_crit);
        }

        // Predicts a kill for the camera choice: HP 5 and damage 6 gives -1, which counts as a
        // kill; on a miss this is true only if HP is already 0 or below.
        bool does_kill = (action.TargetCharacter.GetCharDataComponent().GetHP() - dmg_caused <= 0);

        // lets get the animator bitch
        CCharAnimation m_CCharAnimComp = m_CCharacter.GetAnimationComponent();

        EShootAnimType shootAnimType = EShootAnimType.UNKNOWN;
		
        bool use_cover_shoot_anim = false;

        m_CCharacter.GetStateManagerComponent().InitState(ECharStates.SHOOTING);


        Quaternion aimingRotation = Quaternion.identity;
        Vector3 targetPos, dirToTarget;
        float dist;
        // Gives the aim point, the direction to it and the distance; the miss branch below reuses
        // these to rebuild the origin on the shooter's side.
        m_CCharacter.GetAIComponent().GetSenses().GetShootingPositionAndDirectionForTarget(selected_enemy, out targetPos, out dirToTarget, out dist);
        
        // try if we need another anim here?
        if (envelope)
        {
            // When a peek is needed, the envelope supplies the animation type and aiming rotation;
            // otherwise aimingRotation stays identity and a normal shoot animation is picked
            // below.
            use_cover_shoot_anim = envelope.NeedPeekForShooting(m_CCharacter, dirToTarget, out shootAnimType, out aimingRotation);
            if (!use_cover_shoot_anim)
            {
                m_CCharacter.GetActionManagerComponent().SetHasTurnedAwayFromEnvDefRot(true);
            }
        }

        // Terrorists pause 0.5 s here unless the turn is interrupted, then 1.0 s more below;
        // player characters wait 0.3 s only when out of cover.
        if (!CTurnManager.IsTurnInterrupted() && m_CCharacter.GetCharType() == ECharType.TERRORIST)
        {
            yield return new WaitForSeconds(0.5f);
        }

        if (!use_cover_shoot_anim)
        {
            m_CCharacter.GetMovementComponent().FaceTarget(targetPos, envelope != null);
            shootAnimType = m_CCharAnimComp.GetNormalShootAnim();
            m_CCharacter.GetIdleStateComponent().SetIgnoreCurrCoverEnvFacing(true);
        }

        if (m_CCharacter.GetCharType() == ECharType.TERRORIST)
        {
            yield return new WaitForSeconds(1.0f);
        }
        else if (envelope == null)
        {
            yield return new WaitForSeconds(0.3f);
        }

        bool showActionCamera = !CTurnManager.IsActionCameraLockedByInterrupt() && CCameraManager.ShouldShowActionCam(m_CCharacter, targetPos, EActionCameraType.SHOOT, m_CCharacter.GetCharType(), shootAnimType.ToString(), does_kill);

        if (showActionCamera)
        {
            StartCoroutine(CCameraManager.InterpolateToActionCamera(m_CCharacter, EActionCameraType.SHOOT, targetPos, shootAnimType.ToString()));
        }

        // The strategy camera takes over whenever no action camera is shown or its interpolation
        // broke off.
        if (!showActionCamera || CCameraManager.WasActionCameraInterpolationBroke())
        {
            CCameraManager.GetStrategyCamera().FocusOnShootAction(m_CCharacter.transform.position, selected_enemy.transform.position);
        }

        if (!m_CCharacter.HasHandgun())
        {
            m_CCharacter.GetAnimationComponent().EnableSpineShootingCorrection(true);
        }

        yield return new WaitForSeconds(0.25f);
        
        float shootAnimSpeed = use_cover_shoot_anim ? 1.3f : 1.0f;
        Coroutine animCoroutine = StartCoroutine(m_CCharAnimComp.PlayShootingAnimation(shootAnimType, aimingRotation, shootAnimSpeed));

        // Waits until 0.7 s before the animation's fire time; a fire time of 1.2 s gives a 0.5 s
        // wait.
        yield return new WaitForSeconds(m_CCharAnimComp.GetShootingFireTime(shootAnimType) - 0.7f);


        // With no ammo the animation still plays to its end, but nothing is spent or fired.
        if (m_CCharacter.GetWeaponManagerComponent().GetAmmoCount() == 0)
        {
            CGUIFlyOutText.CreateFlyOutText(gameObject.GetComponent<CCharacter>(), CText.GetText("ACTION_OUT_OF_AMMO"), CGUIFlyOutText.EFlyOutTextType.WARNING, 2.5f);
        }
        else
        {
            // One ammo is spent per action, however many bullets the burst contains.
            m_CCharacter.GetWeaponManagerComponent().AdjustAmmoCount(-1);
            int shots_to_fire = m_CCharacter.GetWeaponManagerComponent().GetShotsFiredCount();

            bool uses_silencer = m_CCharacter.GetWeaponManagerComponent().HasSilencerAttached();

            //if terrorist, enable enemy selection
            if (m_CCharacter.GetCharType() == ECharType.TERRORIST) CSelectionRings.ToggleActiveSelection(action.TargetCharacter);

            CCharacterManager.NotifyCharactersAboutShooting(ECharType.TERRORIST, m_CCharacter, selected_enemy, uses_silencer);

            // The flash lasts 0.1 s per bullet, matching the 0.1 s wait before each shot in the
            // loop; three shots give 0.3 s.
            m_CCharacter.GetWeaponManagerComponent().ShowFireFlash(0.1f * shots_to_fire);

            int dmg = dmg_caused;

            // shoot a bit away from target, if we miss
            if (!does_hit)
            {
                // Steps back along the direction to recover the origin, turns the direction away
                // from the target, and places the missed aim point at the same distance.
                Vector3 origin = targetPos - dirToTarget * dist;
                dirToTarget = m_CCharacter.GetAIComponent().GetSenses().GetShootingMissedDirection(dirToTarget);
                targetPos = origin + dirToTarget * dist;
            }

            for (int i = 0; i < shots_to_fire; ++i)
            {
                yield return new WaitForSeconds(0.1f);

                // only do dmg on first hit
                if (i > 0) dmg = 0;

                CShooting.ShootBulletAI(m_CCharacter, selected_enemy, targetPos, does_hit, dmg, i, is_crit);
            }
        }

        // Cleanup waits until the shooting animation has finished.
        yield return animCoroutine;

        CCameraManager.GetStrategyCamera().RemoveCharFromCollisionIgnoreList(m_CCharacter);
        CCameraManager.GetStrategyCamera().RemoveCharFromCollisionIgnoreList(selected_enemy);

        if (!m_CCharacter.HasHandgun())
        {
            m_CCharacter.GetAnimationComponent().EnableSpineShootingCorrection(false);
        }

        // Clears the selection ring that was enabled for terrorist shots above.
        if (m_CCharacter.GetCharType() == ECharType.TERRORIST) CSelectionRings.ToggleActiveSelection(null);
    }

    /// <summary>
    /// Probability of the last shot recorded as a miss, or -1 when none is recorded.
    /// </summary>
    private float m_LastMissedShotProb = -1.0f;
    /// <summary>
    /// Grants an extra roll only when both this chance and the recorded miss chance are high. A
    /// first call at 0.8 finds -1, returns false and stores 0.8; a second call at 0.8 rolls against
    /// 0.8, and a hit resets the record to -1.
    /// </summary>
    private bool HitsOnBonusChance(float calculatedProb)
    {
        bool hits = false;

        if (calculatedProb >= 0.75f && m_LastMissedShotProb > 0.75f)
        {
            hits = Random.value < calculatedProb;
        }
        
        if(!hits) m_LastMissedShotProb = calculatedProb;
        else m_LastMissedShotProb = -1.0f;

        return hits;
    }
}
