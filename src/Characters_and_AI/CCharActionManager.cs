/*
 * Runs one character action at a time as a coroutine: InitAction starts PerformAction, which
 * clears the selection and UI, sets the turn state, focuses the camera, then branches on the
 * action kind. The branches play animations with timed waits, hand shooting, grenades, knife
 * attacks and reloads to sibling components and wait on them, and update items, health, stats and
 * mission state. Afterwards the method removes any used item, chains a single follow-up action
 * through the active character's manager, or restores idle state, deducts AP, may auto-end the
 * turn, and restores the walk range and enemy selection. Other code reads m_ActionRuns through
 * ActionRuns and sets the end delay and the turned-away flag through setters while an action is
 * under way.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Every component reference is fetched from this same GameObject in Awake, and PerformAction calls
/// them without null checks, so those components must sit beside this one.
/// </summary>
public class CCharActionManager : MonoBehaviour
{
    private ECharActions m_CurrentAction = ECharActions.IDLE;

    /// <summary>
    /// Set true just before camera focusing and the action switch, and cleared right after the
    /// switch, so a true value means a previous PerformAction has not yet finished its action
    /// branch.
    /// </summary>
    private bool m_WaitingForActionStart = false;

    private CCharacter m_CCharacter = null;
    private CCharMovement m_CCharMoveComp = null; 
    private CCharAnimation m_CCharAnimComp = null;
    private CCharStateManager m_CCharStateManager = null;
    private CCharActionThrowGrenade m_CCharActionThrowGrenade = null;
    private CCharActionShoot m_CCharActionShoot = null;
    private CCharActionReload m_CCharActionReload = null;
    private CCharActionKnifeAttack m_CCharActionKnifeAttack = null;
    private CCharData m_CCharDataComp = null;
    
    private ECharType m_CharType = ECharType.NOT_DEFINED;

    /// <summary>
    /// Set true at the start of PerformAction and cleared only on the path that reaches the
    /// end-of-action refresh; the follow-up, external-event, mission-failed and unknown-action
    /// exits return before that line.
    /// </summary>
    private bool m_ActionRuns = false;
    /// <summary>
    /// Written only through SetHasTurnedAwayFromEnvDefRot; when true at the end of an action, the
    /// idle component is told to stop ignoring the cover envelope facing. Nothing in this class
    /// resets it.
    /// </summary>
    private bool m_HasTurnedFromEnvDefRotation = false;

    /// <summary>
    /// Reset to 0 at the start of every PerformAction and waited on before the camera interpolates
    /// back, so SetCurrActionEndDelay only counts when it is called while an action is running.
    /// </summary>
    private float m_CurrentActionEndDelay = 0;

    /// <summary>
    /// Caches the sibling components once; components added to the GameObject later are not picked
    /// up.
    /// </summary>
    void Awake()
    {
        m_CCharacter = gameObject.GetComponent<CCharacter>();
        m_CCharMoveComp = gameObject.GetComponent<CCharMovement>();
        m_CCharAnimComp = gameObject.GetComponent<CCharAnimation>();
        m_CCharDataComp = gameObject.GetComponent<CCharData>();
        m_CCharActionThrowGrenade = gameObject.GetComponent<CCharActionThrowGrenade>();
        m_CCharActionShoot = gameObject.GetComponent<CCharActionShoot>();
        m_CCharActionKnifeAttack = gameObject.GetComponent<CCharActionKnifeAttack>();
        m_CCharActionReload = gameObject.GetComponent<CCharActionReload>();
        m_CCharStateManager = gameObject.GetComponent<CCharStateManager>();
    }

    /// <summary>
    /// Always starts a new PerformAction coroutine on this component; a running action is stopped
    /// only in the case handled below, otherwise both coroutines run side by side.
    /// </summary>
    public void InitAction(TCharAction action)
    {
		// The reset happens only outside turn mode and only while an earlier action is still
		// before the end of its switch; the flag is cleared here because the stopped coroutine
		// will never reach the line that clears it.
		if (m_WaitingForActionStart && !CTurnManager.IsTurnModeActive())
		{
            // This happens at switch operator during end mission movie while some character's action has just been initialized
            // but the character hasn't yet stepped into the action, which would invalidate the action command

            m_WaitingForActionStart = false;
            // StopAllCoroutines on this MonoBehaviour also kills coroutines it started, such as
            // the action camera switch, while the three calls below stop the shoot, reload and
            // grenade components' own coroutines.
            StopAllCoroutines();
            m_CCharActionShoot.StopAllCoroutines();
            m_CCharActionReload.StopAllCoroutines();
            m_CCharActionThrowGrenade.StopAllCoroutines();
		}

        StartCoroutine(PerformAction(action));
    }   
    
    /// <summary>
    /// Drives the whole life of one action; its timing depends on yields, so the final AP and turn
    /// updates happen seconds after the call, and several branches end the coroutine early with
    /// yield break.
    /// </summary>
    IEnumerator PerformAction(TCharAction new_action)
    {
        m_ActionRuns = true;

        // Caps the AP cost at 2: a cost of 3 becomes 2, while 1 or 0 are left as they are. The
        // action camera check and the follow-up action both use this capped value.
        if (new_action.APCost > 2)
        {
            new_action.APCost = 2;
        }

        // For a chained action, a zero destination is taken as unset and replaced by the
        // character's current position, so the later camera check near the destination looks at
        // the character.
        if (new_action.FollowingAction != ECharActions.NOTDEF && new_action.Destination == Vector3.zero)
        {
            new_action.Destination = gameObject.transform.position;
        }

        if (CCharacterManager.GetActiveCharGO() == gameObject)
        {
            Debug.ClearDeveloperConsole();
        }

        // Cached in a field so later steps, including those after yields, use the type read at the
        // start of this action.
        m_CharType = m_CCharacter.GetCharType();

        if (m_CharType == ECharType.TERRORIST)
        {
            CCharacterManager.EnableEnemySelRing(true, m_CCharacter);
        }

        if (m_CharType == ECharType.OPERATOR && CTurnManager.IsTurnInterrupted())
        {
            CCharWalkRange.Hide(m_CCharacter);
        }

        if (m_CharType == ECharType.OPERATOR)
        {
            CGUIEndTurn.ShowEndTurnButton(false);
        }

        m_CurrentActionEndDelay = 0;

        // Captured before any yield, so AP deduction depends on whether turn mode was active when
        // the action began, not when it ends.
        bool started_in_turn_mode = CTurnManager.IsTurnModeActive();
        // Only the grenade branch clears this, which keeps the turn from auto-ending after a
        // throw.
        bool can_autoend_turn_when_done = true;
        float anim_len = 0;
        float speedMultip = 1;
        // Taken before the camera focus and the interrupt delay, so the loops that wait until
        // anim_len - 0.5 count that time too; with a 6 s animation and 1 s spent on the camera,
        // the loop ends 4.5 s after the animation actually starts.
        float animStartTime = Time.time;
        CCharacter enemySelectedPreAction = null;

        CCoverEnvelope currCoverEnv = m_CCharMoveComp.GetCurrCoverEnv();

        CCharacter selected_enemy = new_action.TargetCharacter;
        TCharAction action = new_action;

        m_WaitingForActionStart = true;
        CCameraStrategy cam = CCameraManager.GetStrategyCamera();

        if (CGUIActCharPanel.IsPanelVisible())
        {
            CGUIActCharPanel.ToggleActiveCharPanel(false);
        }

        // The selected enemy is remembered and cleared for the action, then selected again at the
        // end if the operator is still active, has AP and the enemy is alive.
        if (CCharacterManager.GetSelectedEnemy())
        {
            enemySelectedPreAction = CCharacterManager.GetSelectedEnemy();

            CCharacterManager.SetSelectedEnemy(null, true);
        }

		CGUICoverInfo.HideCoverInfo();

        m_CCharStateManager.SetCurrentSpecialState(ESpecialStates.NONE);

		// Operators reacting while an enemy action is under way leave the turn state as it is;
		// otherwise the player's turn is marked as having an action running.
		if (m_CCharacter.GetCharType() == ECharType.OPERATOR && CTurnManager.GetCurrState() != ETurnState.ENM_ACTION_UNDERWAY)
		{
			CTurnManager.InitTurnState(ETurnState.PLR_ACTION_UNDERWAY);
		}

        if (action.FocusCameraFirst && m_CCharacter.GetCurrenCharVisMode() != ECharVisualMode.INVISIBLE && action.Action != ECharActions.WAIT)
        {
            Vector3 charPos = transform.position;
            bool doFocus = false;

            // During an interrupt the camera moves only when the character is off screen;
            // otherwise it also moves when the destination is not near the screen centre.
            if (CTurnManager.IsTurnInterrupted())
            {
                doFocus = !cam.IsPointInViewport(charPos);
            }
            else
            {
                doFocus = !cam.IsPointInViewport(charPos) || !cam.IsPointNearScreenCenter(action.Destination);
            }

            if (doFocus)
            {
                cam.Move(charPos, false);
            }

            // wait for camera to reach the destination
            while ((cam.IsMoving()))
            {
                yield return 0;
            }

            if (doFocus)
            { 
                // The pivot link makes the camera follow the character; the MOVE branch unlinks it
                // once the move and turn finish.
                cam.LinkPivotTo(gameObject);
            }
        }

        // Idle behaviour stays off for the whole action and is re-enabled near the end unless the
        // character ended up dead or incapacitated.
        m_CCharacter.GetIdleStateComponent().DisableIdleState();

        // Each interrupting action except death shows the interrupt text and pauses 1.5 s before
        // its branch runs.
        if (CTurnManager.IsTurnInterrupted() && action.Action != ECharActions.DEAD)
        {
            CGUIFlyOutText.CreateFlyOutText(m_CCharacter, CText.GetText("ACTION_INTERRUPT"), CGUIFlyOutText.EFlyOutTextType.INFO_TEXT, 1);
            yield return new WaitForSeconds(1.5f); 
        }

        switch (action.Action)
        {
            case ECharActions.WAIT:
            {
                break;
            }

            case ECharActions.MOVE:
            {
                // The run camera is used only for a full-cost (2 AP) move by the last operator
                // with AP left, when the camera setting allows it, no interrupt has locked it, and
                // the platform or graphics mode permits it.
                bool doActionCam = m_CCharacter.GetCharType() == ECharType.OPERATOR &&
                                   CCharacterManager.IsLastOperatorWithActionPoints(m_CCharacter) &&
                                   action.APCost == 2 &&
                                   CCameraManager.GetActionCamProb() != EActionCamProb.NEVER &&
                                   !CTurnManager.IsActionCameraLockedByInterrupt() &&
                                  (CTools.PlayedOnComputer() || CLevelInit.IsEnhGFXModeEnabled());

                if (doActionCam)
                {
                    // Started without waiting, so the camera switch runs alongside the move; it
                    // belongs to this component and is stopped by StopAllCoroutines here.
                    StartCoroutine(CCameraManager.SwitchToActionCameraWithWait(m_CCharacter, EActionCameraType.RUN, Vector3.zero, string.Empty, 0.3f));
                }

                m_CCharacter.ResetForcedVisMode();

                // The old cover is released before the new one is taken, so a move within the same
                // envelope does not leave the character counted twice.
                if (m_CCharMoveComp.GetCurrCoverEnv())
                {
                    m_CCharMoveComp.GetCurrCoverEnv().UnoccupyByCharacter(m_CCharacter);
                }

                // This is needed here to update the env before the move animations are inited
                // So that the moves can gather info about the env when they init the move
                if (action.DestCoverEnv)
                {
                    action.DestCoverEnv.OccupyByCharacter(m_CCharacter, action.DestCoverEnvPos);
                }

                m_CCharacter.GetIdleStateComponent().SetIgnoreCurrCoverEnvFacing(false);

                // The moving state is set before MoveTo so the state manager is already in the
                // move state when movement begins.
                m_CCharStateManager.InitState(ECharStates.MOVING_TO_DEST);

                m_CCharMoveComp.MoveTo(action.Destination, action.DestCoverEnv, action.DestinationDist);

                // wait until the move command has fully completed
                while (m_CCharMoveComp.IsMoving())
                {
                    // Polling in fixed-update steps matches the physics timing that movement uses,
                    // so the loop ends in the first physics step after the move stops.
                    yield return new WaitForFixedUpdate();
                }

                if (action.TurnAfterMove)
                {
                    // Turn to the requested rotation over 0.2 s; the loop below waits until the
                    // turn has finished before the camera is released.
                    m_CCharMoveComp.TurnChar(action.DestinationRotation, 0.2f, 0);

                    while (m_CCharMoveComp.IsCharTurning())
                    {
                        yield return new WaitForFixedUpdate();
                    }
                }

                if (m_CCharMoveComp.CurrentMoveWasInterrupted())
                {
                    // An interrupted move did not reach its cover, so the envelope is cleared
                    // here; this selects the longer 0.7 s camera hold below instead of 0.3 s.
                    action.DestCoverEnv = null;
                }

                cam.LinkPivotTo(null);

                if (doActionCam)
                {
                    CMoveSmoother smoother = CCameraManager.GetLastActionCameraSmoother();

                    if (smoother != null)
                    {
                        // Rotation updates on the action camera smoother stop before the hold, so
                        // the camera keeps its current angle until it switches back.
                        smoother.SetUpdateRotation(false);
                    }

                    float waitTime = 0.7f;

                    if (action.DestCoverEnv != null)
                    {
                        waitTime = 0.3f;
                    }

                    yield return new WaitForSeconds(waitTime);
                    CCameraManager.SwitchBackFromActionCamera();
                }

                break;
            }

            // Both mine kinds share one timeline: crossfade, hide the weapon after 0.5 s, drop the
            // mine 1.45 s later, wait until 0.5 s before the animation's end measured from
            // animStartTime, show the weapon and wait 0.5 s more.
            case ECharActions.LAY_MINE:
            case ECharActions.LAY_REMOTE_MINE:
            {
                string layMineAnim = CCharAnimDefs.GetAnimName(ECharAnimations.LAY_MINE);
                anim_len = m_CCharAnimComp.gameObject.animation[layMineAnim].length;
                gameObject.animation.CrossFade(layMineAnim, 0.3f);
                yield return new WaitForSeconds(0.5f);
                m_CCharacter.GetWeaponManagerComponent().ShowWeapon(false);
                yield return new WaitForSeconds(1.45f);

                // The EXPLOSIVES skill widens the mine's damage radius through this extra
                // distance.
                float dmgRadiusExt = CCharSkills.GetExplosivesSkillDistanceAdd(m_CCharacter.GetSkillComponent().GetCharSkill(CCharSkills.ECharSkills.EXPLOSIVES));
                
                if (action.Action == ECharActions.LAY_MINE)
                {
	                CMine.DropMine(m_CCharacter, false, dmgRadiusExt);
                    // Only the proximity mine names an item here; the item is destroyed after the
                    // switch, once the animation has finished.
                    action.ItemToRemoveFromInv = "ProximityMine";
                    GA.API.Design.NewEvent("Character:Actions:MineLaid:" + m_CharType);
	            }
	            else
                {
                    GA.API.Design.NewEvent("Character:Actions:RemoteMineLaid:" + m_CharType);
                    CMine.DropMine(m_CCharacter, true, dmgRadiusExt);
	            }
	
                 while ((Time.time - animStartTime) < anim_len - 0.5f)
                 {
	                 yield return null;
                 }
	            
                m_CCharacter.GetWeaponManagerComponent().ShowWeapon(true);
                yield return new WaitForSeconds(0.5f);

                break;
            }

            case ECharActions.LOOT_OBJECT:
            {
                // Looting waits 2 s into the animation before emptying the box, then anim_len - 2
                // s so the text and stats arrive mid-animation; with a 5 s clip the box is looted
                // at 2 s and the branch ends at 6 s.
                string lootAnim = CCharAnimDefs.GetAnimName(ECharAnimations.LOOT);
                anim_len = m_CCharAnimComp.gameObject.animation[lootAnim].length;
                gameObject.animation.CrossFade(lootAnim, 0.3f);

                yield return new WaitForSeconds(2f);

                // LootBox returns the credit amount, which is shown in the fly-out text and added
                // to the credits-found stat.
                int credits = action.TargetObject.GetComponent<CLootBox>().LootBox();

                CGUIFlyOutText.CreateFlyOutText(m_CCharacter, (CText.GetText("CREDITS_LOOTED") + credits), CGUIFlyOutText.EFlyOutTextType.LOOT_TEXT, 3);
                CStats.AdjValue(EStats.CREDITS_FOUND, credits);

                yield return new WaitForSeconds(anim_len - 2f);
				GA.API.Design.NewEvent("Character:Actions:Looted:" + m_CharType, gameObject.transform.position);
                CAchievements.AchievementEventActivated(CAchievements.EAchievement.LOOTER);

                yield return new WaitForSeconds(1);
                break;
            }

            case ECharActions.REACH_FOR_ITEM:
            {
                string reachAnim = CCharAnimDefs.GetAnimName(ECharAnimations.REACH_IN_FRONT);

                // The character turns toward the object before the reach animation so the hand
                // lines up with it.
                m_CCharMoveComp.FaceTarget(action.TargetObject.transform.position, false);

                anim_len = m_CCharAnimComp.gameObject.animation[reachAnim].length;
                gameObject.animation.CrossFade(reachAnim, 0.3f);

                yield return new WaitForSeconds(1f);

                m_CCharacter.GetWeaponManagerComponent().ShowWeapon(false);

                yield return new WaitForSeconds(1f);


                // Mission 2_2 alarm hack
                if (m_CharType == ECharType.TERRORIST)
                {
                    // Only a terrorist reaching for an alarm whose disabled condition is not yet
                    // true sets off the siren; in authored missions the mission then fails 2 s
                    // later and the end text is shown.
                    if (action.TargetObject.name == "alarm1" || action.TargetObject.name == "alarm2")
                    {
                        if ((action.TargetObject.name == "alarm1" && !CConditions.IsTrue("Cond_2_2_DisabledAlarmIdx1")) || 
                            (action.TargetObject.name == "alarm2" && !CConditions.IsTrue("Cond_2_2_DisabledAlarmIdx2")))
                        {
                            CSingleShotAudio.PlaySirenSound();

                            if (!CLevelInit.IsGeneratedMission())
                            {
                                yield return new WaitForSeconds(2f);
                                CMissionState.MissionDone(EMissionDoneResult.OBJECTIVE_FAILED);
                                CGUIHUD.ShowEndMissionText(true);
                            }
                        }
                    }
                }

                // The earlier waits total 2 s, so with a 7 s clip this waits 2 s and the weapon
                // reappears about 4 s in; the extra 2 s siren wait, when it happens, also counts.
                yield return new WaitForSeconds(anim_len - 5f);
                m_CCharacter.GetWeaponManagerComponent().ShowWeapon(true);

                break;
            }

            case ECharActions.HEAL:
            {
                // Self-heal uses its own clip; an incapacitated target gets the standing heal; any
                // other target gets the crouch heal, whose weapon-hidden time is 4 s instead of
                // 5.5 s.
                string healAnim = string.Empty;
                float showWeaponDelay = 5.5f;

                if (action.TargetCharacter == m_CCharacter)
                {
                    healAnim = CCharAnimDefs.GetAnimName(ECharAnimations.HEAL_SELF);
                }
                else if (action.TargetCharacter.GetCharState() == ECharStates.INCAPACITATED)
                {
                    healAnim = CCharAnimDefs.GetAnimName(ECharAnimations.HEAL);
                }
                else
                {
                    healAnim = CCharAnimDefs.GetAnimName(ECharAnimations.HEAL_CROUCH);
                    showWeaponDelay = 4;
                }

                if (action.TargetCharacter != m_CCharacter)
                {
                    m_CCharMoveComp.FaceTarget(action.TargetCharacter.GetChestPos(), false);
                }

                anim_len = m_CCharAnimComp.gameObject.animation[healAnim].length;

                gameObject.animation.CrossFade(healAnim, 0.3f);
                action.ItemToRemoveFromInv = "Medkit";

				GA.API.Design.NewEvent("Character:Actions:Healed:" + m_CharType, gameObject.transform.position);

                // Healing another character hides the weapon after 2 s, shows it after the chosen
                // delay, then waits until 0.5 s before the clip ends measured from animStartTime;
                // a self-heal just waits the full clip length.
                if (action.TargetCharacter != m_CCharacter)
                {
                    yield return new WaitForSeconds(2f);
                    m_CCharacter.GetWeaponManagerComponent().ShowWeapon(false);
                    yield return new WaitForSeconds(showWeaponDelay);
                    m_CCharacter.GetWeaponManagerComponent().ShowWeapon(true);


                    while ((Time.time - animStartTime) < anim_len - 0.5f)
                    {
                        yield return null;
                    }
                }
                else
                {
                    yield return new WaitForSeconds(anim_len);
                }

                // Health is applied only after the animation; the MEDICAL skill sets the amount,
                // truncated to an int, and the second argument is false here but true for
                // morphine.
                action.TargetCharacter.HealOperator((int)CCharSkills.GetHealAmount(m_CCharacter.GetSkillComponent().GetCharSkill(CCharSkills.ECharSkills.MEDICAL)), false);
                // This chance is read after the switch, where a roll below it makes the action
                // cost no AP.
                action.ZeroAPCostProb = CCharSkills.GetAPFreeActionChance(m_CCharacter.GetSkillComponent().GetCharSkill(CCharSkills.ECharSkills.MEDICAL), CCharSkills.ECharSkills.MEDICAL);

                if (m_CCharacter.GetCharType() == ECharType.OPERATOR)
                {
                    CAchievements.AchievementEventActivated(CAchievements.EAchievement.MEDIC);
                    CAchievements.AchievementEventActivated(CAchievements.EAchievement.MASTER_MEDIC);
                }

                if (m_CCharacter != action.TargetCharacter)
                {
                    yield return new WaitForSeconds(1f);
                }

                break;
            }

            case ECharActions.USE_MORPHINE:
            {
                string morphineAnim;

                // The morphine clip depends on stance; the timeline then matches the heal on
                // another character: 2 s, weapon hidden 5 s, then wait until 0.5 s before the clip
                // ends.
                if (m_CCharacter.GetMovementComponent().IsStanding())
                {
                    morphineAnim = CCharAnimDefs.GetAnimName(ECharAnimations.MORPHIN);
                }
                else
                {
                    morphineAnim = CCharAnimDefs.GetAnimName(ECharAnimations.MORPHIN_CROUCH);
                }

                anim_len = m_CCharAnimComp.gameObject.animation[morphineAnim].length;

                m_CCharMoveComp.FaceTarget(action.TargetCharacter.GetChestPos(), false);
                gameObject.animation.CrossFade(morphineAnim, 0.3f);

                action.ZeroAPCostProb = CCharSkills.GetAPFreeActionChance(m_CCharacter.GetSkillComponent().GetCharSkill(CCharSkills.ECharSkills.MEDICAL), CCharSkills.ECharSkills.MEDICAL);
            
                action.ItemToRemoveFromInv = "Morphine";

				GA.API.Design.NewEvent("Character:Actions:MorphineUsed:" + m_CharType, gameObject.transform.position);
                
                yield return new WaitForSeconds(2f);

                m_CCharacter.GetWeaponManagerComponent().ShowWeapon(false);

                yield return new WaitForSeconds(5f);

                m_CCharacter.GetWeaponManagerComponent().ShowWeapon(true);

                while ((Time.time - animStartTime) < anim_len - 0.5f)
                {
                    yield return null;
                }

                action.TargetCharacter.HealOperator((int)CCharSkills.GetHealAmount(m_CCharacter.GetSkillComponent().GetCharSkill(CCharSkills.ECharSkills.MEDICAL)), true);

                yield return new WaitForSeconds(1f);
                break;
            }

            case ECharActions.SHOOT:
            {    
                // TargetCharacter must be set for SHOOT, since the target is used here without a
                // null check.
                if (selected_enemy.GetCharType() == ECharType.OPERATOR)
                {
                    selected_enemy.GetCharRing().ForceRingType(CCharRing.ECharRingType.OPERATOR_UNDER_FIRE);
                }

                // Outside an interrupt, enemy detection is paused for the duration of the shot and
                // turned back on after the shoot coroutine ends.
                if (!CTurnManager.IsTurnInterrupted())
                {
                    CCharSenses.SetEnemyDetectionActive(false);
                }

                // During an interrupt the shooter's ring is forced to the active style for its
                // side so the reacting character stands out.
                if (CTurnManager.IsTurnInterrupted())
                {
                    if (m_CCharacter.GetCharType() == ECharType.OPERATOR)
                    {
                        m_CCharacter.GetCharRing().ForceRingType(CCharRing.ECharRingType.OPERATOR_ACTIVE);
                    }
                    else
                    {
                        m_CCharacter.GetCharRing().ForceRingType(CCharRing.ECharRingType.ENEMY_ACTIVE);
                    }
                }

				GA.API.Design.NewEvent("Character:Actions:Shoot:" + m_CharType, gameObject.transform.position);

                Coroutine shootCor = StartCoroutine(m_CCharActionShoot.PeformAction(m_CCharacter, m_CCharMoveComp.GetCurrCoverEnv(), action, selected_enemy));
                // Yielding the Coroutine object suspends this branch until the shoot component's
                // coroutine has completed.
                yield return shootCor;

                if (CTurnManager.IsTurnInterrupted())
                {
                    // After an interrupt shot, a terrorist target's selection revealer is turned
                    // off and the shooter's forced ring is refreshed back.
                    if (selected_enemy.GetCharType() == ECharType.TERRORIST)
                    {
                        selected_enemy.GetSelectionRevealer().isActive = false;
                    }

                    m_CCharacter.GetCharRing().Refresh();
                }

                if (!CTurnManager.IsTurnInterrupted())
                {
                    CCharSenses.SetEnemyDetectionActive(true);
                }

                if (selected_enemy.GetCharType() == ECharType.OPERATOR)
                {
                    selected_enemy.GetCharRing().Refresh(true);
                }

                break;
            }

            case ECharActions.THROW_GRENADE:
            {
                Coroutine throwGrenadeCor = StartCoroutine(m_CCharActionThrowGrenade.PeformAction(m_CCharacter, m_CCharMoveComp.GetCurrCoverEnv(), action));
                yield return throwGrenadeCor;

				if (m_CCharacter.GetCharType() == ECharType.OPERATOR)
				{
					CAchievements.AchievementEventActivated(CAchievements.EAchievement.GRENADE_LOVER);
				}

				GA.API.Design.NewEvent("Character:Actions:GrenadeThrown:" + m_CharType, gameObject.transform.position);

                // The grenade branch is the only one that blocks the auto end of the turn after
                // the action.
                can_autoend_turn_when_done = false;

                break;
            }

            case ECharActions.ATTACH_SILENCER:
            {
                // Silencer toggling has no animation or wait in its branch; only the text is shown
                // before the common end-of-action steps.
                m_CCharacter.GetWeaponManagerComponent().AttachSilencer(true);
                CGUIFlyOutText.CreateFlyOutText(m_CCharacter, CText.GetText("ACTION_SILENCER_ON"), CGUIFlyOutText.EFlyOutTextType.INFO_TEXT, 1f);
                break;
            }

            case ECharActions.DETACH_SILENCER:
            {
                m_CCharacter.GetWeaponManagerComponent().AttachSilencer(false);
                CGUIFlyOutText.CreateFlyOutText(m_CCharacter, CText.GetText("ACTION_SILENCER_OFF"), CGUIFlyOutText.EFlyOutTextType.INFO_TEXT, 1f);
                break;
            }

            case ECharActions.KNIFE_ATTACK:
            {
			    // The stealth target is set only for operators during the attack, but cleared
			    // afterwards for every character type.
			    if (m_CharType == ECharType.OPERATOR)
			    {
				    CCharacterManager.SetActCharStealthTargetChar(action.TargetCharacter);
			    }

                Coroutine knifeAttackCor = StartCoroutine(m_CCharActionKnifeAttack.PeformAction(m_CCharacter, action.TargetCharacter, action.FixedProbability));
                yield return knifeAttackCor;

                CCharacterManager.SetActCharStealthTargetChar(null);

				GA.API.Design.NewEvent("Character:Actions:KnifeAttack:" + m_CharType, gameObject.transform.position);

                // An operator whose knife target is still alive afterwards reveals the whole team.
                if (m_CharType == ECharType.OPERATOR && action.TargetCharacter.GetCharState() != ECharStates.DEAD)
                {
                    CDetectedTrigger.OperatorsDetected();
                    CCharacterManager.SetTeamDetected(true);
                }

                break;
            }

            case ECharActions.RELOAD:
            {
                // The reload sound coroutine is started on the weapon manager, so it belongs to
                // that component and stopping this manager's coroutines does not end it.
                m_CCharacter.GetWeaponManagerComponent().StartCoroutine(m_CCharacter.GetWeaponManagerComponent().InitReloadAudio());

                Coroutine reloadCor = StartCoroutine(m_CCharActionReload.PeformAction(m_CCharacter, m_CCharMoveComp.GetCurrCoverEnv()));
                yield return reloadCor;

                // Mission 0 reload objective
                if (CTutorial.IsActive() && CTutorial.GetCurrTutorialStage() == 3)
                {
                    // Only at tutorial stage 3: the step advances, the reload objective completes,
                    // the next dialog and objective are raised, and the named characters are
                    // woken.
                    CTutorial.NextTutorialStep();

                    CGameEvents.ProcessGameEvents(EGameEvent.OBJECTIVE_COMPLETED, "Obj_Reload");
                    CGameEvents.ProcessGameEvents(EGameEvent.SHOW_DIALOG, "Dlg_Tut4");
                    CGameEvents.ProcessGameEvents(EGameEvent.OBJECTIVE_ACTIVATE, "Obj_TerminateEnemies");

                    CGameEvents.ProcessGameEvents(EGameEvent.WAKE_UP_CHAR, string.Empty, GameObject.Find("_Characters/Operator2"));
                    CGameEvents.ProcessGameEvents(EGameEvent.WAKE_UP_CHAR, string.Empty, GameObject.Find("_Characters/Terrorist1"));
                    CGameEvents.ProcessGameEvents(EGameEvent.WAKE_UP_CHAR, string.Empty, GameObject.Find("_Characters/Terrorist2"));

                    CGUIHUD.RefreshOperatorButtons(false);
                }

                break;
            }

            case ECharActions.COVERING_FROM_GRENADE:
            {
                string coverAnim = string.Empty;

                // The cover clip depends on stance and the branch waits its full length.
                if (m_CCharMoveComp.IsStanding())
                {
                    coverAnim = CCharAnimDefs.GetAnimName(ECharAnimations.GRENADE_COVER_STAND);
                }
                else
                {
                    coverAnim = CCharAnimDefs.GetAnimName(ECharAnimations.GRENADE_COVER_CROUCH);
                }

                anim_len = m_CCharAnimComp.gameObject.animation[coverAnim].length;
                gameObject.animation.CrossFade(coverAnim, 0.3f);

                yield return new WaitForSeconds(anim_len);

                break;
            }

            case ECharActions.INCAPACITATED:
            {
                string incapAnim = string.Empty;
                string incapAnimLoop = string.Empty;
                string incapAnimReturn = string.Empty;

                // When the character's forced init state is already INCAPACITATED, the death
                // countdown and warning text below are skipped.
                bool isSettingAtGameLoad = m_CCharacter.GetForcedInitState() == ECharStates.INCAPACITATED;

                // Movement stops and the state changes before any animation so the character
                // cannot keep walking while falling.
                m_CCharMoveComp.StopChar(true);

                m_CCharStateManager.InitState(ECharStates.INCAPACITATED);

                if (m_CharType == ECharType.OPERATOR)
                {
                    CGUIHUD.RefreshNextCharButtVisibility();

                    if (CCharacterManager.GetActiveCharGO() == gameObject)
                    {
                        CCharWalkRange.Hide(m_CCharacter);
                    }

					GA.API.Design.NewEvent("Character:Incapacitated:" + m_CharType, gameObject.transform.position);
                }

                if (m_CCharMoveComp.IsStanding())
                {
                    incapAnim = CCharAnimDefs.GetAnimName(ECharAnimations.INJURY_STAND_ENTER);
         		    incapAnimLoop = CCharAnimDefs.GetAnimName(ECharAnimations.INJURY_STAND_LOOP);
                    incapAnimReturn = CCharAnimDefs.GetAnimName(ECharAnimations.INJURY_STAND_RETURN);
                }
                else
                {
                    // A crouching character falls right or left with even odds, except in a left
                    // or right corner-duck envelope, where the side is fixed so the fall stays on
                    // that corner's side.
                    bool fallRight = UnityEngine.Random.value >= 0.5f;

                    if (currCoverEnv)
                    {
                        ECoverEnvelopeType envType = currCoverEnv.GetEnvelopeType();

                        if (envType == ECoverEnvelopeType.CET_LEFTCORNER_DUCK)
                        {
                            fallRight = false;
                        }
                        else if (envType == ECoverEnvelopeType.CET_RIGHTCORNER_DUCK)
                        {
                            fallRight = true;
                        }
                    }
        
                    if (fallRight)
                    {
                        incapAnim = CCharAnimDefs.GetAnimName(ECharAnimations.INJURY_CROUCH_RIGHT_ENTER);
                        incapAnimLoop = CCharAnimDefs.GetAnimName(ECharAnimations.INJURY_CROUCH_RIGHT_LOOP);
                        incapAnimReturn = CCharAnimDefs.GetAnimName(ECharAnimations.INJURY_CROUCH_RIGHT_RETURN);
                    }
                    else
                    {
                        incapAnim = CCharAnimDefs.GetAnimName(ECharAnimations.INJURY_CROUCH_LEFT_ENTER);
                        incapAnimLoop = CCharAnimDefs.GetAnimName(ECharAnimations.INJURY_CROUCH_LEFT_LOOP);
                        incapAnimReturn = CCharAnimDefs.GetAnimName(ECharAnimations.INJURY_CROUCH_LEFT_RETURN);
                    }
                }

                // Stored so the later RETURN_FROM_INCAPACITATED action plays the matching get-up
                // clip.
                m_CCharAnimComp.SetReturnFromIncapAnim(incapAnimReturn);

                anim_len = m_CCharAnimComp.gameObject.animation[incapAnim].length;
                // At speed 0.8 a clip lasts anim_len / 0.8; the wait below is 0.3 s shorter to
                // overlap the loop crossfade, so a 2 s clip gives 2.5 - 0.3 = 2.2 s.
                speedMultip = 0.8f; 
                m_CCharAnimComp.gameObject.animation[incapAnim].speed = speedMultip;

                gameObject.animation.CrossFade(incapAnim, 0.3f);

                // During the player's turn, the turn goes back to waiting for input and, if this
                // was the active operator, selection moves to the next one.
                if ((CTurnManager.GetCurrState() == ETurnState.WAITING_FOR_PLR_ACTION || CTurnManager.GetCurrState() == ETurnState.PLR_ACTION_UNDERWAY))
                {
                    CTurnManager.InitTurnState(ETurnState.WAITING_FOR_PLR_ACTION);

                    if (CCharacterManager.GetActiveCharGO() == gameObject)
                    {
                        CCharacterManager.SelectNextOperator();
                    }
                }

                if (!isSettingAtGameLoad)
                {
                    // The difficulty setting gives the turns left before death; the same number is
                    // stored on the character and shown in the warning.
                    int turnsTillDeath = CDifficultySettings.GetTurnsTillDeath();
                    m_CCharDataComp.SetTurnsBeforeDies(turnsTillDeath);

                    CGUIFlyOutText.CreateFlyOutText(m_CCharacter, (CText.GetText("TURNS_BEFORE_DEATH") + " " + turnsTillDeath), CGUIFlyOutText.EFlyOutTextType.WARNING, 3f);
                }

                CGUIHUD.RefreshOperatorButtons();

                yield return new WaitForSeconds((anim_len / speedMultip) - 0.3f);

                speedMultip = 0.8f;
                m_CCharAnimComp.gameObject.animation[incapAnimLoop].speed = speedMultip;
                gameObject.animation.CrossFade(incapAnimLoop, 0.3f);
               
                gameObject.GetComponent<CCharRing>().Refresh();

                // When no operator can still act and the mission is not yet decided, it fails and
                // the coroutine ends here, skipping every end-of-action step.
                if (CCharacterManager.GetActiveOperatorsCount() == 0 && CLevelInit.GetMissionDoneState() == EMissionDoneResult.NOT_DONE)
                {
                    CMissionState.MissionDone(EMissionDoneResult.FAIL_ALL_OPERATORS_INCAPACITATED);
                    CGUIHUD.ShowEndMissionText(true);
                    yield break;
                }

                break;
            }

            case ECharActions.RETURN_FROM_INCAPACITATED:
            {
                m_CCharStateManager.InitState(ECharStates.IDLE);

                if (m_CharType == ECharType.OPERATOR)
                {
                    CGUIHUD.RefreshNextCharButtVisibility();
                    CStats.AdjValue(EStats.OPERATORS_TIMES_INCAPACITATED, 1);
                }

                // A revived character has no AP left this turn, and -1 clears the death countdown.
                m_CCharDataComp.SetAP(0);

                string returnAnim = m_CCharAnimComp.GetReturnFromIncapAnim();
                m_CCharDataComp.SetTurnsBeforeDies(-1);

                anim_len = m_CCharAnimComp.gameObject.animation[returnAnim].length;

                // At double speed the clip takes half its length; the wait adds 0.2 s, so a 3 s
                // clip gives 1.7 s.
                speedMultip = 2;
                m_CCharAnimComp.gameObject.animation[returnAnim].speed = speedMultip;
                gameObject.animation.CrossFade(returnAnim, 0.3f);

                yield return new WaitForSeconds(anim_len / speedMultip + 0.2f);

                // The speech key is built from the character's name as given by the character
                // manager.
                CSpeech.PlaySpeech("ingame_talk_revived_" + CCharacterManager.GetNameForGO(gameObject));

                break;
            }

            case ECharActions.DEAD:
            {
                bool toggleMissionEndMenu = false;

                m_CCharMoveComp.StopChar(true);

                m_CCharStateManager.InitState(ECharStates.DEAD);

				if (m_CharType == ECharType.OPERATOR)
				{
						// Only the first operator to die fails the mission: the camera centres on
						// the active character and input is disabled until the end text appears 4
						// s later.
						if (!CCharacterManager.GetFirstDeadOperator())
						{
							CCharacterManager.SetFirstDeadOperator(m_CCharacter);
							CCameraManager.GetStrategyCamera().CenterTo(CCharacterManager.GetActiveCharGO().transform.position, true); 

							CMissionState.MissionDone(EMissionDoneResult.FAIL_OPERATOR_KILLED);

							CInput.EnableNGUIButtons(false);
							CInput.EnableSceneTouchControls(false);

							toggleMissionEndMenu = true;
						}

					CGUIHUD.RefreshNextCharButtVisibility();

					// With no operators alive a tutorial hint is shown; otherwise the man-down
					// line plays only if some operator is not incapacitated.
					if (CCharacterManager.GetLivingCharsCount(ECharType.OPERATOR) == 0)
					{
                        CGUITutorialHints.ShowTutorialHint("TEAM_KILLED", 1, true);
                    }
					else
					{
						CCharacter chr = CCharacterManager.GetNonIncapacitatedOperatorChar();
						  
						if (chr)
						{
							CSpeech.PlaySpeech("ingame_talk_man_down_" + CCharacterManager.GetNameForGO(gameObject));
						}
					}
				}
				else
				{
					// Dead terrorists are removed from global visibility and added to the kill
					// stat.
					CCharacterManager.RemoveTerroristFromGlobVis(m_CCharacter);
					CStats.AdjValue(EStats.OPERATORS_ENEMIES_KILLED_TOTAL, 1);
				}

                m_CCharacter.DestroyBlobShadow(); 

				GA.API.Design.NewEvent("Character:Died:" + m_CharType, gameObject.transform.position);

                if (m_CCharacter.GetCurrenCharVisMode() != ECharVisualMode.NORMAL)
                {
                    m_CCharacter.SetCharacterVisualMode(ECharVisualMode.NORMAL);
                }

                // The weapon is released and the idle and shoot coroutines are stopped before the
                // ragdoll, so no running routine keeps driving the body.
                m_CCharacter.GetWeaponManagerComponent().ReleaseWeapon();

                // StopAllCoroutines for the character: break the idle update speed up coroutine and
                // and the shoot action that might be running
                m_CCharacter.GetIdleStateComponent().StopAllCoroutines();
                m_CCharacter.GetCharActionShootComponent().StopAllCoroutines();

                m_CCharMoveComp.StopChar(true);

                m_CCharacter.TurnToRagdoll();

                // The envelope is read again here, since the one captured at the start may be out
                // of date after the stop.
                CCoverEnvelope cover_env = m_CCharacter.GetMovementComponent().GetCurrCoverEnv();

                if (cover_env != null)
                {
                    cover_env.UnoccupyByCharacter(m_CCharacter);
                }

                CKillTrigger.CheckCharKillAll(m_CCharacter);

                // The collider is turned off after the kill triggers are checked.
                gameObject.collider.enabled = false; 

                if (toggleMissionEndMenu)
                {
                    yield return new WaitForSeconds(4f);
                    
                    CInput.EnableNGUIButtons(true);
                    CInput.EnableSceneTouchControls(true);

                    CGUIHUD.ShowEndMissionText(true);
                }

                m_CCharacter.GetCharRing().Remove();

                // Mission 0 kill objective
                if (CTutorial.IsActive() && Application.loadedLevelName.Contains("Scene_0_0") && gameObject.name == "Terrorist3")
                {
                    CTutorial.NextTutorialStep();
                }

                // When a terrorist dies while the active character has exactly 1 AP, the camera
                // recentres on the active character after 1 s.
                if (m_CharType == ECharType.TERRORIST && CCharacterManager.GetActiveCharAP() == 1)
                {
                    yield return new WaitForSeconds(1f);
                    CCameraManager.GetStrategyCamera().CenterTo(CCharacterManager.GetActiveCharGO().transform.position, true);
                }

                break;
            }

            case ECharActions.IDLE:	// Used for just updating the idle facing without actually performing any action
            {
                break;
            }

			case ECharActions.OVERWATCH:
			{
				// Adjusting by minus the current AP drains it to zero before the overwatch special
				// state is set.
				m_CCharDataComp.AdjustCurrAP(-m_CCharDataComp.GetCurrAP(), false);

				m_CCharStateManager.SetCurrentSpecialState(ESpecialStates.OVERWATCH);

				break;
			}

            default:
            {
                // Any action not listed ends the coroutine at once, skipping every end-of-action
                // step and leaving both progress flags set.
                yield break;
            }
        }

        m_WaitingForActionStart = false;

        // Used to remove the item from operator's inv when the action won't run the full weapon reload cycle (mags won't be removed in weapon managers)
        if (!string.IsNullOrEmpty(action.ItemToRemoveFromInv))
        {
            // The item is removed by name after the action has fully played, so an interrupted
            // coroutine never destroys it.
            m_CCharacter.GetInventoryComponent().DestroyItem(action.ItemToRemoveFromInv);
        }

        // Shows the end-turn button again after it was hidden for operators at the start.
        CGUIEndTurn.ShowEndTurnButton(true);
    

        // If the action was a part of a sequence, inform the char action manager which init the sequential actions
        if (action.FollowingAction != ECharActions.NOTDEF)
        {
            // The follow-up keeps the capped AP cost and both targets but no destination and no
            // further chain, so at most one extra action follows; it runs on the active
            // character's manager, and this coroutine exits so its AP and idle handling are left
            // to the follow-up.
            TCharAction following_action = new TCharAction();

            following_action.Action = action.FollowingAction;
            following_action.FollowingAction = ECharActions.NOTDEF;

            following_action.APCost = action.APCost;

            following_action.TargetCharacter = action.TargetCharacter;
            following_action.TargetObject = action.TargetObject;

            CCharacterManager.GetActiveCharActionManagerComp().InitAction(following_action);
            yield break;
        }
        else
        {
            // While an external game event is active the coroutine stops here, leaving idle, AP
            // and turn updates undone.
            if (CGameEvents.IsExtEventActive())
            {
                yield break;
            }

            if (m_HasTurnedFromEnvDefRotation)
            {
                m_CCharacter.GetIdleStateComponent().SetIgnoreCurrCoverEnvFacing(false);
            }

            // Dead and incapacitated characters keep their state; every other character returns to
            // idle with its idle behaviour re-enabled.
            if (m_CCharStateManager.GetCharState() != ECharStates.DEAD && m_CCharStateManager.GetCharState() != ECharStates.INCAPACITATED)
            {
                m_CCharStateManager.InitState(ECharStates.IDLE);
                m_CCharacter.GetIdleStateComponent().InitIdleState();
            }

            if (m_CCharacter.GetCharType() == ECharType.OPERATOR && CTurnManager.GetCurrState() != ETurnState.ENM_ACTION_UNDERWAY)
            {
                CTurnManager.InitTurnState(ETurnState.WAITING_FOR_PLR_ACTION);
            }

            if (action.ZeroAPCostProb > 0.0f)
            {
	            // With a chance of 0.25, about one action in four costs no AP and shows the
	            // free-action text.
	            if (UnityEngine.Random.value < action.ZeroAPCostProb)
	            {
                    action.APCost = 0;
                    CGUIFlyOutText.CreateFlyOutText(m_CCharacter, CText.GetText("AP_FREE_ACTION"), CGUIFlyOutText.EFlyOutTextType.WARNING, 3.0f);
	            }
            }

            // An operator interrupting during the player's own turn pays no AP for the interrupt.
            bool operatorInterruptsInHisTurn = CTurnManager.IsTurnInterrupted() && m_CCharacter.GetCharType() == ECharType.OPERATOR && CTurnManager.GetCurrState() == ETurnState.PLR_ACTION_UNDERWAY;

            // Deduct the APs only when the action was started in turn mode
            if (started_in_turn_mode && action.APCost != 0 && !operatorInterruptsInHisTurn)
            {
                // The cost is passed as a negative adjustment, so 2 AP from 3 leaves 1.
                m_CCharDataComp.AdjustCurrAP(-action.APCost, true);
            }

            m_CCharacter.RefreshCharConditions();

            if (m_CurrentActionEndDelay > 0)
            {
                // Holds the end of the action for the delay other code set during it.
                yield return new WaitForSeconds(m_CurrentActionEndDelay);
            }

            Coroutine interpCamRetCor = StartCoroutine(CCameraManager.InterpolateBackFromActionCamera());
            // Waits for the camera to finish returning from any action camera before the turn can
            // auto-end.
            yield return interpCamRetCor;

            CCharacterManager.SetActCharStealthTargetChar(null);

            // The turn auto-ends only for an operator left with 0 AP after a non-grenade action, 1
            // s after the camera returns.
            if (can_autoend_turn_when_done && m_CCharacter.GetCharType() == ECharType.OPERATOR && m_CCharDataComp.GetCurrAP() == 0)
            {
                yield return new WaitForSeconds(1f);
                CTurnManager.CheckForTurnAutoEnd();
            }

            if (m_CharType == ECharType.TERRORIST)
            {
                // Turns off the enemy ring that was turned on for terrorists at the start.
                CCharacterManager.EnableEnemySelRing(false);
            }

            // Waits for any turn still running so the character is at rest before the final
            // refresh.
            while (m_CCharMoveComp.IsCharTurning())
            {
                yield return 0;
            }
        }

        // Reached only by the path that neither chained a follow-up nor met an active external
        // event.
        CCharToCharInteraction.RefreshInteractIconsOnCharsNearActChar();

        m_ActionRuns = false;

        bool wasInterrupted = false;

       if (CTurnManager.IsTurnInterrupted())
       {
            wasInterrupted = true;

           // The do-while waits at least 0.1 s and then in 0.1 s steps until the strategy camera
           // stops before interrupt mode is turned off.
           do
           {
               yield return new WaitForSeconds(0.1f);
           }
           while (CCameraManager.GetStrategyCamera().IsMoving());

           CTurnManager.EnableInterruptMode(false);
       }

       if (m_CCharacter.GetCharType() == ECharType.TERRORIST)
       {
           // Terrorist actions end with a 0.5 s pause, and a terrorist death then runs the
           // enemy-removed check.
           yield return new WaitForSeconds(0.5f);

           if (action.Action == ECharActions.DEAD)
           {
				CEnemyRemovedEvent.Evaluate();
           }
       }
    
		// The walk range is shown again only for a living, non-incapacitated operator outside an
		// interrupt and outside cutscenes.
		if (m_CharType == ECharType.OPERATOR && !wasInterrupted && m_CCharacter.GetCharState() != ECharStates.DEAD &&
            m_CCharacter.GetCharState() != ECharStates.INCAPACITATED && !CCutscenesManager.IsCutsceneModeActive())
        {
            CCharWalkRange.Show(m_CCharacter);
        }

        // Moved the dialog calls here so that the dialog starts when the stopped char isn't the active char in the next turn
        string dialog = CGUICharIngameTalk.GetDialogWaitingToBePlayed();

        // A dialog queued during the action plays only now, once the character has stopped.
        if (!string.IsNullOrEmpty(dialog))
        {
            CGUICharIngameTalk.PlayDialog(dialog, CGUICharIngameTalk.GetDialogToBePlayedInstigGO());
        }

        // Select back the previously selected enemy if the char still has AP
        if (m_CharType == ECharType.OPERATOR && enemySelectedPreAction && CCharacterManager.GetActiveCharGO() == gameObject && CCharacterManager.GetActiveCharAP() > 0 && enemySelectedPreAction.GetCharState() != ECharStates.DEAD)
        {
            CCharacterManager.SetSelectedEnemy(enemySelectedPreAction); 
        }

        if (selected_enemy)
        {
            // The target's selection revealer is always switched off at the very end, whatever the
            // action did.
            selected_enemy.GetSelectionRevealer().isActive = false;
        }

        CGUIEnemyButton.RefreshVisibleEnemiesInfo();
    }



    public ECharActions GetCurrentAction()
    {
        return m_CurrentAction;
    }

    /// <summary>
    /// True from the start of PerformAction until the end-of-action refresh; see the early exits
    /// noted on the field.
    /// </summary>
    public bool ActionRuns()
    {
        return m_ActionRuns;
    }

    public void SetHasTurnedAwayFromEnvDefRot(bool hasTurned)
    {
        m_HasTurnedFromEnvDefRotation = hasTurned;
    }

    public bool GetHasTurnedAwayFromEnvDefRot()
    {
        return m_HasTurnedFromEnvDefRotation;
    }

    /// <summary>
    /// PerformAction resets this value when it starts, so call it after the action has begun.
    /// </summary>
    public void SetCurrActionEndDelay(float delay)
    {
        m_CurrentActionEndDelay = delay;
    }

    /// <summary>
    /// Builds an action from the given values, leaving every other field at its default, and starts
    /// it through InitAction.
    /// </summary>
    public void CreateAndInitAction(ECharActions action, ECharActions followUpAction, int APcost, CCharacter targetChar, Vector3 destination, float destinationDist)
    {
        TCharAction act = new TCharAction();
        act.Action = action;
        act.FollowingAction = followUpAction;
        act.APCost = APcost;
        act.TargetCharacter = targetChar;
        act.Destination = destination;
        act.DestinationDist = destinationDist;
        InitAction(act);
    }
}
