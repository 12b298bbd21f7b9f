/*
 * Drives one AI-controlled character. It tracks what the character has seen, heard and been hit
 * by, judges which offered AI tasks suit it, and turns the assigned task into a TCharAction that
 * the character's action manager runs. Start waits for the CCharacter component, builds the senses
 * object and behaviour settings, sets the starting awareness, and then starts a loop that
 * refreshes visibility every 0.3 seconds. Notifications about shots, knife hits, explosions and
 * spotted enemies write fields such as m_LastAttacker, m_LastHeardShooter and m_ExplosionHeard,
 * which the suitability checks, priority computations and ProcessTask read later. A task is taken
 * by AssignAIAssignment, carried out by the ProcessTask coroutine and dropped by ClearTask, while
 * ResetStartTurnStates re-arms the per-turn grenade check.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

/// <summary>
/// Reads its sibling components through the CCharacter found by GetComponent, so it must sit on the
/// same GameObject as a CCharacter.
/// </summary>
public class CCharAI : MonoBehaviour
{
    #region Constants

    //delay in seconds between quering sense module for updating visibility of other characters
    private const float c_EnemyCheckDelay = 0.3f;
    //probability of log hearing coverted with silenced shot
    private const float c_SilencedShotHearProb = 0.5f;

    #endregion

    #region Private Properties

    //import only
    public EAIBehaviourType m_AIBehaviourType;
    /// <summary>
    /// SetScriptedBehaviour sets this to SCRIPT when a script is given, and SCRIPT makes
    /// IsTaskSuitable reject every task; ATTACK_WAVE and DEFEND change how move tasks are judged
    /// and priced.
    /// </summary>
    public EAIBehaviourSpecialType m_AIBehaviourSpecialType;
    /// <summary>
    /// ProcessTask's MOVE_TO_ENEMY case moves toward this object instead of the task's target
    /// character whenever the special type is not NONE.
    /// </summary>
    public CSpecialBehaviourTarget m_SpecialBehaviourDestination;
    /// <summary>
    /// Read only for SCRIPTED tasks, whose whole action comes from GetAction; it is initialised
    /// with the owner character in Start and in SetScriptedBehaviour.
    /// </summary>
    public AAIScriptedBehaviour m_ScriptedBehaviour;
    //owner character
    private CCharacter m_CCharacter;
    //movement module
    private CCharMovement m_CCharMovement;
    //sense module
    private CCharSenses m_CharSenses;
    //current assigned task
    private CAITask m_Task;
    //AI types behaviour
    private CAIBehaviourBase m_AIBehaviour;
    //char zero based turn index, where last enemy was spotted, -1 not in turn mode
    private int m_EnemySpottedLastTurn = -1;
    //last char which was fired on by me
    private CCharacter m_LastTarget;
    //zero based turn index
    private int m_LastTurnFired;
    //how many times was char fired at previous turn
    private int m_UnderFireCounter;
    //last character which was fired at me
    private CCharacter m_LastAttacker;
    /// <summary>
    /// Turn index that m_UnderFireCounter belongs to; when a shot lands in a different turn,
    /// SetLastAttacker restarts the counter from zero.
    /// </summary>
    private int m_LastTurnUnderFire;
    //last char which attacked me with knife
    private CCharacter m_LastKnifeAttacker;
    /// <summary>
    /// Turn index of the last knife hit; ComputeAttackPriorityModifier grants its knife bonus only
    /// while this equals the current turn.
    /// </summary>
    private int m_AttackedByKnifeInTurn;
    //heard shooting
    private CCharacter m_LastHeardShooter;
    //heard explosion
    private bool m_ExplosionHeard;
    //last explosion source position
    private Vector3 m_LastExplosionPosition;
    //first grenade try every turn
    private bool m_FirstGrenadeTry;
    //component for invoking the pathfinding
    private CCharPatrolling m_CharPatrolling;
    //countdown to the next action, when char cannot move at certain turns
    private int m_PatrolWaitTurnCount;
    //zero based index -> char was interrupted by enemy last turn
    private int m_InterruptedLastTurn = -1;
    //is char aware of enemy
    private bool m_IsAwareOfEnemy;

    #endregion


    /// <summary>
    /// Runs as a coroutine because the CCharacter component may still be initialising; every other
    /// method here uses the fields filled below, so they depend on Start having finished.
    /// </summary>
    private IEnumerator Start()
    {
        m_CCharacter = gameObject.GetComponent<CCharacter>();
        //wait for char component to fully init, than init here
        do
        {
            // Polls once per physics step; if IsFullyInited never returns true, this loop keeps
            // waiting and no AI state is set up.
            yield return new WaitForFixedUpdate();
        } while (m_CCharacter.IsFullyInited() == false);


        // Waits one more physics step after the character reports ready, before the sibling
        // components are read.
        yield return new WaitForFixedUpdate();

        m_CCharMovement = m_CCharacter.GetMovementComponent();

        // Each character gets its own senses object, and it must exist before CheckForEnemiesLoop
        // starts because the loop calls into it.
        m_CharSenses = new CCharSenses(m_CCharacter);

        // Returns the tuning set (distances, probabilities, spreads) for the configured behaviour
        // type; every later call on m_AIBehaviour reads from it.
        m_AIBehaviour = CAIBehaviourBase.GetInstance(m_AIBehaviourType);

        m_CharPatrolling = m_CCharacter.GetPatrollingComponent();

        // Terrorists start unaware only when the level began in free mode and start aware
        // otherwise; every other character type starts unaware. SetAwareOfEnemy(true) here also
        // runs its team-detection side effects for a terrorist.
        if (m_CCharacter.GetCharDataComponent().GetCharType() == ECharType.TERRORIST)
        {
            if (CLevelInit.LevelStartedInFreeMode())
            {
                SetAwareOfEnemy(false);
            }
            else
            {
                SetAwareOfEnemy(true);
            }
        }
        else
        {
            SetAwareOfEnemy(false);
        }

        // The second test uses UnityEngine.Object's bool conversion, which is also false for a
        // destroyed object, so a destroyed script is not initialised.
        if ((m_ScriptedBehaviour != null) && (m_ScriptedBehaviour))
        {
            m_ScriptedBehaviour.InitScript(m_CCharacter);
        }

        // Started last so the loop never runs before the senses object exists.
        StartCoroutine(CheckForEnemiesLoop());
    }

    //////////////////////PUBLIC METHODS//////////////////////

    public CCharSenses GetSenses()
    {
        return m_CharSenses;
    }

    //inits awarness of enemy, must call in first update, returns if aware state has changed
    public bool UpdateAwareness()
    {
        // For the object named Terrorist3, in a scene whose name contains Scene_0_0, awareness
        // stays frozen while the tutorial is active; all three conditions must hold.
        if (Application.loadedLevelName.Contains("Scene_0_0") && gameObject.name == "Terrorist3" && CTutorial.IsActive())
            return false;

        // A sleeping character never gains awareness through this method.
        if (m_CCharacter.GetCurrState() == ECharStates.SLEEPING)
        {
            return false;
        }

        // Returning false once aware keeps the result meaning "changed on this call"; this method
        // never clears awareness.
        if (m_IsAwareOfEnemy == true)
        {
            return false;
        }
        bool awareBecauseOfAlertness = false;
        //check if any companon is aware of enemy
        CCharacterVisDictionaryLocal companions = m_CharSenses.GetCompanions();
        // Squared so it can be compared with sqrMagnitude without a square root. A spread of 10
        // gives a threshold of 100, so a companion 9 units away (81) counts and one 11 units away
        // (121) does not.
        var aggroSpread = m_AIBehaviour.GetVisibilityAggroSpread() * m_AIBehaviour.GetVisibilityAggroSpread();
        // Only companions inside the spread that are themselves aware make this char aware, and
        // the first such companion ends the search.
        foreach (KeyValuePair<CCharacter, TCharacterVisLocal> entry in companions)
        {
            if ((transform.position - entry.Key.transform.position).sqrMagnitude > aggroSpread)
            {
                continue;
            }
            if (entry.Key.IsAwareOfEnemy() == false)
            {
                continue;
            }
            awareBecauseOfAlertness = true;
            break;
        }

        // Any one of these is enough: the attack-wave role, having been shot at, having heard a
        // shot, an aware companion nearby, or a heard explosion. Both the AI flag and the senses
        // module are switched to aware.
        if (m_AIBehaviourSpecialType == EAIBehaviourSpecialType.ATTACK_WAVE ||
            m_LastAttacker != null || m_LastHeardShooter != null ||
            awareBecauseOfAlertness || m_ExplosionHeard)
        {
            SetAwareOfEnemy(true);
            m_CharSenses.UpdateAwareOf(true);
            return true;
        }
        return false;
    }

    //checks if char is aware of enemy
    public bool IsAwareOfEnemy()
    {
        return m_IsAwareOfEnemy;
    }

    /// <summary>
    /// Sets the awareness flag. The side effects run only on a false-to-true change or when
    /// force_aware_state is set: the idle state is told when postponing, and a terrorist that is
    /// not the active character's stealth target marks the team as detected.
    /// </summary>
    public void SetAwareOfEnemy(bool is_aware, bool postpone_state_change = false, bool force_aware_state = false)
    {
        bool prev_state = m_IsAwareOfEnemy;
        m_IsAwareOfEnemy = is_aware;
        //update speed based on awarness state
        m_CCharacter.GetMovementComponent().UpdateAgentSpeed();

        if ((is_aware == true && prev_state == false) || force_aware_state)
        {
            // With postpone_state_change, the idle component handles the transition, and only if
            // the char is currently IDLE; otherwise nothing extra happens here.
            if (postpone_state_change && m_CCharacter.GetCharState() == ECharStates.IDLE)
            {
                m_CCharacter.GetIdleStateComponent().CharBecameAwareOfEnemy();
            }
            // A terrorist that is the active character's stealth target does not raise team
            // detection through this path.
            if (m_CCharacter.GetCharType() == ECharType.TERRORIST &&
                CCharacterManager.GetActCharStealthTargetChar() != m_CCharacter)
            {
                CDetectedTrigger.OperatorsDetected();
                CCharacterManager.SetTeamDetected(true);
            }
        }
    }

    //check if task is suitable for this char
    public bool IsTaskSuitable(CAITask task)
    {
        //only scripted behaviour is allowed, skip natural behaviour
        if (m_AIBehaviourSpecialType == EAIBehaviourSpecialType.SCRIPT)
        {
            // A script-driven character gets no natural tasks at all.
            return false;
        }
        // Each task type has its own check; any type not listed, SCRIPTED included, is rejected.
        switch (task.GetTaskType())
        {
            case EAITaskType.RELOAD:
                return IsReloadTaskSuitable(task);
            case EAITaskType.HEAL:
                return IsHealTaskSuitable(task);
            case EAITaskType.THROW_GRENADE:
                return IsThrowGrenadeTaskSuitable(task);
            case EAITaskType.ATTACK_ENEMY:
                return IsAttackEnemyTaskSuitable(task);
            case EAITaskType.MOVE_TO_EXPLOSION_SOURCE:
                return IsMoveToExplosionSourceTaskSuitable(task);
            case EAITaskType.MOVE_TO_SHOOTING_SOURCE:
                return IsMoveToShootingSourceTaskSuitable(task);
            case EAITaskType.GET_INTO_COVER:
                return IsGetIntoCoverTaskSuitable(task);
            case EAITaskType.MOVE_TO_ENEMY:
                return IsMoveToEnemyTaskSuitable(task);
            case EAITaskType.OVERWATCH:
                return IsOverwatchTaskSuitable(task);
            default:
                return false;
        }
    }

    /// <summary>
    /// Accepts only an explosion task addressed to this char, with the NONE special type, after an
    /// explosion was heard, and when the path to it is longer than 2. That 2-unit cutoff matches
    /// the 2 units GetDestinationForMove stops short when moving without a weapon.
    /// </summary>
    private bool IsMoveToExplosionSourceTaskSuitable(CAITask task)
    {
        //task can only be given to char that is assigned this task
        if (task.GetCharacterTarget() != m_CCharacter)
        {
            return false;
        }
        if (m_AIBehaviourSpecialType != EAIBehaviourSpecialType.NONE)
        {
            return false;
        }
        //not aware of enemy
        if (m_ExplosionHeard == false)
        {
            return false;
        }

        // Uses path distance, not straight-line distance, so walls lengthen the route.
        float dist = CTools.GetPathDistance(transform.position, m_LastExplosionPosition);
        //when close already, no need to move
        if (dist <= 2)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Same rules as the explosion check, but measured to the heard shooter's current position
    /// instead of a stored point; a path of 2 or less counts as already there.
    /// </summary>
    private bool IsMoveToShootingSourceTaskSuitable(CAITask task)
    {
        //task can only be given to char that is assigned this task
        if (task.GetCharacterTarget() != m_CCharacter)
        {
            return false;
        }
        if (m_AIBehaviourSpecialType != EAIBehaviourSpecialType.NONE)
        {
            return false;
        }
        //not aware of enemy
        if (m_LastHeardShooter == null)
        {
            return false;
        }

        float dist = CTools.GetPathDistance(transform.position, m_LastHeardShooter.transform.position);
        //when close already, no need to move
        if (dist <= 2)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Overwatch needs no condition beyond being addressed to this character.
    /// </summary>
    private bool IsOverwatchTaskSuitable(CAITask task)
    {
        //task can only be given to char that is assigned this task
        if (task.GetCharacterTarget() != m_CCharacter)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Reload is offered only when the weapon reports exactly zero ammo, not merely low ammo.
    /// </summary>
    private bool IsReloadTaskSuitable(CAITask task)
    {
        //char doesn't have this task
        if (task.GetCharacterTarget() != m_CCharacter)
        {
            return false;
        }
        if (m_CCharacter.GetWeaponManagerComponent().GetAmmoCount() != 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Requires awareness, an HP-to-max ratio of at most 0.25, and at least one Medkit in the
    /// inventory. This check does not look at the task's target character.
    /// </summary>
    private bool IsHealTaskSuitable(CAITask task)
    {
        //not aware of enemy
        if (m_IsAwareOfEnemy == false)
        {
            return false;
        }

        //HP>25%
        if (m_CCharacter.GetCharDataComponent().GetHP() / m_CCharacter.GetCharDataComponent().GetMaxHP() > 0.25f)
        {
            return false;
        }

        //no medkit
        bool has_medkit = m_CCharacter.GetInventoryComponent().GetItemCount("Medkit") > 0;
        if (has_medkit == false)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Rejects a char that is unaware or in the DEFEND role. ATTACK_WAVE accepts at once, before
    /// any target or path test. Otherwise the target must be the nearest seen enemy, reachable on
    /// the navmesh and inside the behaviour's distance band.
    /// </summary>
    private bool IsMoveToEnemyTaskSuitable(CAITask task)
    {
        CCharacter enemy = task.GetCharacterTarget();
        if (m_IsAwareOfEnemy == false)
        {
            return false;
        }

        if (m_AIBehaviourSpecialType == EAIBehaviourSpecialType.DEFEND)
        {
            return false;
        }

        //if character is tasked to attack wave, it's unconditional, will move
        if (m_AIBehaviourSpecialType == EAIBehaviourSpecialType.ATTACK_WAVE)
        {
            return true;
        }

        if (enemy == null)
        {
            return false;
        }

        //only nearest enemy
        if (m_CharSenses.GetNearestEnemy() != enemy)
        {
            return false;
        }

        // The path runs from the enemy to this char across all navmesh areas (-1), and its length
        // is what the band test below uses.
        NavMeshPath path = new NavMeshPath();
        //cannot move to enemy, no path
        if (NavMesh.CalculatePath(enemy.transform.position,
            transform.position, -1, path) == false)
        {
            return false;
        }

        // Two corners means only a start and an end, a straight route; such paths are held to
        // their own minimum distance.
        bool is_direct_path = (path.corners.Length == 2);
       
        float path_length = CTools.GetPathDistance(path);

        //enemy too far
        if (path_length > m_AIBehaviour.GetMaxEnemyDistance())
        {
            return false;
        }
       
        if (!is_direct_path)
        {
            if (path_length < m_AIBehaviour.GetMinEnemyDistance())
            {
                return false;
            }
        }
        else
        {
            if (path_length < m_AIBehaviour.GetMinEnemyDistanceDirectPath())
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Requires the task to be addressed to this char, awareness, and at least one seen enemy. The
    /// enemy is the last target, or the last attacker when there is none. ResolveCoverOrWait must
    /// favour a cover change, and a cover must be found, first with the HP-based disposition and
    /// then with DONT_CARE.
    /// </summary>
    private bool IsGetIntoCoverTaskSuitable(CAITask task)
    {
        if (task.GetCharacterTarget() != m_CCharacter)
        {
            return false;
        }
        if (!m_IsAwareOfEnemy)
        {
            return false;
        }

        if (m_CharSenses.GetEnemySeenCount() == 0)
        {
            return false;
        }
        
        CCharacter enemy = m_LastTarget;
        if (enemy == null)
        {
            enemy = m_LastAttacker;
        }

        if (ResolveCoverOrWait(enemy) == false)
        {
            return false;
        }
        ECoverSearchDisposition coverDisposition = ECoverSearchDisposition.AGRESSIVE;
        // Below 40% of max HP the search is DEFENSIVE; otherwise it is AGRESSIVE.
        if (m_CCharacter.GetCharDataComponent().GetHP() / m_CCharacter.GetCharDataComponent().GetMaxHP() < 0.4f)
        {
            coverDisposition = ECoverSearchDisposition.DEFENSIVE;
        }
        //get hold of suitable cover
        Vector3 shootingPoint;
        // Only whether a cover exists matters here. The shooting point is discarded, and
        // ProcessTask repeats the same search when the task runs.
        CCoverEnvelope destCoverEnv = m_CharSenses.GetCoverForShooting(enemy, coverDisposition, out shootingPoint);
        if (destCoverEnv == null)
        {
            coverDisposition = ECoverSearchDisposition.DONT_CARE;
            destCoverEnv = m_CharSenses.GetCoverForShooting(enemy, coverDisposition, out shootingPoint);

            if (destCoverEnv == null)
            {
                return false;
            }
        }
       

        return true;
    }

    /// <summary>
    /// The checks run in this order: turn number, per-turn flag, grenade in inventory, no shot yet
    /// this turn, visible target, distance band, then trajectory.
    /// </summary>
    private bool IsThrowGrenadeTaskSuitable(CAITask task)
    {
        //first 3 turns cannot throw grenade
        if (CTurnManager.GetCurrentTurn() < 3)
        {
            return false;
        }

        // Once one grenade evaluation has passed every check below in a turn, all later ones fail
        // until ResetStartTurnStates clears the flag.
        if (m_FirstGrenadeTry == true)
        {
            return false;
        }

        //no grenade
        bool has_ammo = m_CCharacter.GetInventoryComponent().GetItemCount("FragGrenade") > 0;
        if (has_ammo == false)
        {
            return false;
        }

        //turn already used for attack
        if (m_LastTurnFired == CTurnManager.GetCurrentTurn())
        {
            return false;
        }

        CCharacter target_char = task.GetCharacterTarget();
        //do not see character
        if (m_CharSenses.CanSeeEnemy(target_char) == false)
        {
            return false;
        }
       
        //check distance from target char
        float dist = (target_char.transform.position - transform.position).magnitude;
        //if outside of bounds, return false
        if (dist < GetMinGrenadeDistance() || dist > CGrenade.GetBasicMaxThrowDistance(m_CCharacter))
        {
            return false;
        }

        
        //compute trajectory obstacles
        CGrenadeTrajectory.GetInstance().Compute(transform.position, target_char.transform.position);
        bool right_path = CGrenadeTrajectory.GetInstance().IsPathClean();

        if (right_path == false)
        {
            return false;
        }
        // Set before the random roll, so a rejected roll still uses up this turn's grenade chance.
        m_FirstGrenadeTry = true;
        // Rejects when Random.value falls below the task's priority modifier. With a modifier of
        // 0.3, about 30% of evaluations end here and about 70% accept.
        int rand = Random.value < task.GetPriorityModifier() ? 0 : 1;
        //chance that AI considers other tasks with same priority
        if (rand == 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Needs awareness, no shot yet this turn, a visible target, a basic-shot hit chance at or
    /// above the behaviour's minimum, and a squared distance within the senses' squared spot range.
    /// Head visibility is tested last.
    /// </summary>
    private bool IsAttackEnemyTaskSuitable(CAITask task)
    {
        if (m_IsAwareOfEnemy == false)
        {
            return false;
        }
       
        //turn already used for attack
        if (m_LastTurnFired == CTurnManager.GetCurrentTurn())
        {
            return false;
        }

        CCharacter target_char = task.GetCharacterTarget();
        //do not see character
        if (m_CharSenses.CanSeeEnemy(target_char) == false)
        {
            return false;
        }

        //too low chance to hit basic shot, cancel
        if (CCombatMath.GetAbilityProb(EAbilities.BASIC_SHOT, m_CCharacter, target_char) < m_AIBehaviour.GetTargetShootMinimalProbability())
        {
            return false;
        }

        //enemy too far
        float distSqr = (target_char.transform.position - transform.position).sqrMagnitude;
        if (distSqr > m_CharSenses.GetMaxSpotDistSqr())
        {
            return false;
        }

        // Once the cheaper tests pass, head visibility alone decides the answer.
        return m_CharSenses.CheckOpponentHeadVisibility(target_char);
    }

    //assigns ai assignment from possible array
    public void AssignAIAssignment(CAIPossibleAssignment possAssignment)
    {
        // Keeps the first assignment; while a task is held, later offers are ignored until
        // ClearTask.
        if (m_Task != null)
        {
            return;
        }

        m_Task = possAssignment.GetTask();
        // The task is also told which character took it.
        possAssignment.GetTask().Assign(m_CCharacter);
    }

    //clears current task
    public void ClearTask()
    {
        m_Task = null;
    }

    //tells char to process task
    public IEnumerator ProcessTask()
    {
        // Does nothing without a task. When it finishes, the task stays set until ClearTask is
        // called.
        if (m_Task == null)
        {
            yield break;
        }

        TCharAction action = new TCharAction();
        action.Valid = true;
        // The camera pans first only when the char is shown and the task is not overwatch.
        if (m_CCharacter.GetCurrenCharVisMode() != ECharVisualMode.INVISIBLE &&
            m_CCharacter.GetCurrenCharVisMode() != ECharVisualMode.NONE &&
            m_Task.GetTaskType() != EAITaskType.OVERWATCH)
        {
            action.FocusCameraFirst = true;
        }
        switch (m_Task.GetTaskType())
        {
            case EAITaskType.SCRIPTED:
                {
                    // The scripted action replaces the one built above, so Valid and
                    // FocusCameraFirst come only from the script.
                    action = m_ScriptedBehaviour.GetAction();
                    break;
                }
            case EAITaskType.HEAL:
                {
                    action.Action = ECharActions.HEAL;
                    action.APCost = 1;
                    action.TargetCharacter = m_Task.GetCharacterTarget();
                }
                break;
            case EAITaskType.RELOAD:
                {
                    action.Action = ECharActions.RELOAD;
                    action.APCost = 1;
                }
                break;
            case EAITaskType.THROW_GRENADE:
                {
                    action.Action = ECharActions.THROW_GRENADE;
                    action.APCost = 1;
                    action.TargetCharacter = m_Task.GetCharacterTarget();
                    //setup destination for ring revealers
                    action.Destination = m_Task.GetCharacterTarget().transform.position;
                }
                break;
            case EAITaskType.ATTACK_ENEMY:
                {
                    action.Action = ECharActions.SHOOT;
                    action.APCost = 1;
                    action.TargetCharacter = m_Task.GetCharacterTarget();
                }
                break;
            case EAITaskType.GET_INTO_COVER:
                {
                    // Repeats the selection made in IsGetIntoCoverTaskSuitable. If things changed
                    // since then and no cover is found, the char waits for 1 AP instead of moving.
                    CCoverEnvelope destCoverEnv = null;

                    CCharacter enemy = m_LastTarget;
                    if (enemy == null)
                    {
                        enemy = m_LastAttacker;
                    }
                    ECoverSearchDisposition coverDisposition = ECoverSearchDisposition.AGRESSIVE;
                    if (m_CCharacter.GetCharDataComponent().GetHP() / m_CCharacter.GetCharDataComponent().GetMaxHP() < 0.4f)
                    {
                        coverDisposition = ECoverSearchDisposition.DEFENSIVE;
                    }
                    if (ResolveCoverOrWait(enemy))
                    {
                        destCoverEnv = m_CharSenses.GetCoverForShooting(enemy, coverDisposition, out action.Destination);
                        if (destCoverEnv == null)
                        {
                            coverDisposition = ECoverSearchDisposition.DONT_CARE;
                            destCoverEnv = m_CharSenses.GetCoverForShooting(enemy, coverDisposition, out action.Destination);
                        }
                    }

                    if (destCoverEnv != null)
                    {
                        action.Action = ECharActions.MOVE;
                        action.DestCoverEnv = destCoverEnv;
                        action.APCost = 1;
                    }
                    else
                    {
                        action.Action = ECharActions.WAIT;
                        action.APCost = 1;
                    }
                }
                break;
            case EAITaskType.MOVE_TO_EXPLOSION_SOURCE:
                {
                    action.Action = ECharActions.MOVE;
                    action.APCost = 1;
                    // Stops 2 units short of the explosion; if no waypoint can be found the action
                    // becomes WAIT and keeps its AP cost of 1.
                    if (GetDestinationForMove(m_LastExplosionPosition, false, out action.Destination) == false)
                    {
                        action.Action = ECharActions.WAIT;
                    }
                }
                break;
            case EAITaskType.MOVE_TO_SHOOTING_SOURCE:
                {
                    action.Action = ECharActions.MOVE;
                    action.APCost = 1;
                    if (GetDestinationForMove(m_LastHeardShooter.transform.position, false, out action.Destination) == false)
                    {
                        action.Action = ECharActions.WAIT;
                    }
                    else
                    {
                        // A char already in cover whose waypoint lies within 5 path units of the
                        // shooter holds its position rather than leaving cover.
                        CCoverEnvelope currEnvelope = m_CCharMovement.GetCurrCoverEnv();
                        float pathDistRemaining = CTools.GetPathDistance(m_LastHeardShooter.transform.position, action.Destination);
                        //either close to target or 5 m before it's end
                        if (currEnvelope != null && pathDistRemaining < 5)
                        {
                            action.Action = ECharActions.WAIT;
                        }
                    }
                }
                break;
            case EAITaskType.MOVE_TO_ENEMY:
                {
                    action.Action = ECharActions.MOVE;
                    action.APCost = 1;
                    Vector3 targetPos;
                    // A char with the NONE special type heads for the target character; special
                    // roles head for the configured destination object.
                    if (m_AIBehaviourSpecialType == EAIBehaviourSpecialType.NONE)
                    {
                        targetPos = m_Task.GetCharacterTarget().transform.position;
                    }
                    else
                    {
                        targetPos = m_SpecialBehaviourDestination.transform.position;
                    }
                    // Outside attack waves the move stops at weapon range from the target; an
                    // attack wave stops 2 units short instead.
                    bool ifVisServe = (m_AIBehaviourSpecialType != EAIBehaviourSpecialType.ATTACK_WAVE);
                    if (GetDestinationForMove(targetPos, ifVisServe, out action.Destination) == false)
                    {
                        action.Action = ECharActions.WAIT;
                    }

                    else
                    {
                        CCoverEnvelope currEnvelope = m_CCharMovement.GetCurrCoverEnv();
                        float pathDistRemaining = CTools.GetPathDistance(targetPos, action.Destination);
                        //either close to target or 5 m before it's end
                        if (currEnvelope != null && pathDistRemaining < 5)
                        {
                            action.Action = ECharActions.WAIT;
                        }
                    }
                }
                break;
            case EAITaskType.OVERWATCH:
                {
                    action.Action = ECharActions.OVERWATCH;
                }
                break;
        }
        // Every action except overwatch and wait marks the ring as an active enemy.
        if (action.Action != ECharActions.OVERWATCH && action.Action != ECharActions.WAIT)
        {
            m_CCharacter.GetCharRing().ForceRingType(CCharRing.ECharRingType.ENEMY_ACTIVE);
        }

        m_CCharacter.GetActionManagerComponent().InitAction(action);
        // Polled once per frame; the coroutine continues only after the action manager stops
        // reporting a running action.
        while (m_CCharacter.GetActionManagerComponent().ActionRuns())
        {
            yield return 0;
        }

        //clear data used by task types on low priority, 100%
        if (m_Task.GetPriority() > 3)
        {
            m_LastHeardShooter = null;
        }
        if (m_Task.GetPriority() > 4)
        {
            m_ExplosionHeard = false;
        }

        //action run completed, refresh char ring
        m_CCharacter.GetCharRing().Refresh(true, false);
    }

    //tells char to process patrol
    public IEnumerator ProcessPatrol()
    {
        // A character without patrol walk spots never patrols.
        if (!m_CharPatrolling.IsAnyWalkSpot())
        {
            yield break;
        }
        if (m_PatrolWaitTurnCount > 0)
        {
            // Each skipped call only decrements the counter and starts no action.
            m_PatrolWaitTurnCount--;
            yield break;
        }

        TCharAction action = new TCharAction();
        action.Action = ECharActions.MOVE;
        // Patrol moves cost 2 AP and end with the char turned to the spot's rotation.
        action.APCost = 2;
        action.Destination = m_CharPatrolling.GetPatrolDestination();
        action.TurnAfterMove = true;
        action.DestinationRotation = m_CharPatrolling.GetSpotRotation();

        m_CCharacter.GetActionManagerComponent().InitAction(action);
        while (m_CCharacter.GetActionManagerComponent().ActionRuns())
        {
            yield return 0;
        }

        //wait only one turn by default, but sometimes 2 turns
        m_PatrolWaitTurnCount = 1;
        if (Random.Range(0.0f, 1.0f) < 0.25f)
        {
            m_PatrolWaitTurnCount++;
        }
    }

    //processes move for enemy task move or attack wave
    private bool GetDestinationForMove(Vector3 finalTargetPos, bool withWeapon, out Vector3 waypointPos)
    {
        // Left at zero on every false return, so callers must check the result before using it.
        waypointPos = Vector3.zero;
        //compute distance so char stays within target range
        float moveDist = CTools.GetPathDistance(transform.position, finalTargetPos);

        // Without a weapon the stop-short distance is 2; with a weapon it is the weapon's maximum
        // shooting distance.
        if (withWeapon == false)
        {
            moveDist = moveDist - 2.0f;
        }
        else
        {
            //get max shooting distance in the projective space
            moveDist = moveDist - m_CCharacter.GetWeaponManagerComponent().GetMaxDistanceForShooting();
        }

        // The char is already within the stop-short distance, so no move is needed.
        if (moveDist < 0.0f)
        {
            return false;
        }
        //get destination position according to min/max distance
        if (CTools.GetPointOnPathAtDistance(transform.position, finalTargetPos,
            moveDist, out waypointPos) == false)
        {
            return false;
        }

        //resize to max allowed distance 
        moveDist = Mathf.Min(moveDist, m_CCharacter.GetCharDataComponent().GetNearMaxWalkDist());

        //get destination position according to max distance - to prevent character leaving its walkable area
        if (CTools.GetPointOnPathAtDistance(transform.position, waypointPos,
            moveDist, out waypointPos) == false)
        {
            return false;
        }

        //check if not going too close to any other targets
        List<CCharacter> opChars = CCharacterManager.GetAliveTerroristsList();
        opChars.AddRange(CCharacterManager.GetOperatorsList());
        bool correct = true;
        // Each overlap pulls the waypoint back 1 unit and rescans every character from the start.
        // From a 10-unit waypoint, one blocked spot gives 9 and a second gives 8; below 0 the move
        // is abandoned.
        while (correct == true)
        {
            // Height is ignored, so only x and z are tested against the 1-unit radius.
            Vector2 waypointPos2 = new Vector2(waypointPos.x, waypointPos.z);
            correct = false;
            foreach (CCharacter opChar in opChars)
            {
                Vector2 charPos = new Vector2(opChar.transform.position.x, opChar.transform.position.z);
                if (CMathHelper.IsPointInCircle(waypointPos2, charPos, 1) == true)
                {
                    correct = true;
                    moveDist -= 1.0f;

                    // The new point is taken along the path toward the current waypoint, measured
                    // again from the char.
                    if (moveDist < 0 || CTools.GetPointOnPathAtDistance(transform.position, waypointPos, moveDist, out waypointPos) == false)
                    {
                        return false;
                    }

                    break;
                }
            }
        }
        return true;
    }

    private IEnumerator CheckForEnemiesLoop()
    {
        // Runs for the component's lifetime. Visibility is refreshed only while detection is
        // active in turn mode, or while visible enemies can enable turn mode.
        while (true)
        {
            yield return new WaitForSeconds(c_EnemyCheckDelay);
            //AI computing can now run only in timered mode and in turn preprocessing
            bool check_char_vis = (CCharSenses.EnemyDetectionActive() && CTurnManager.IsTurnModeActive()) ||
                CTurnManager.VisibleEnemiesEnableTurnMode();

            if (check_char_vis == true)
            {
                m_CharSenses.UpdateAwareOf(false);
            }
        }
    }

    /// <summary>
    /// With globalSpot the team-level reaction runs: turn mode starts, or during a player action a
    /// speech, interrupt and camera focus fire. Without it, this char's overwatch may react.
    /// </summary>
    public void EventNewEnemySpotted(bool globalSpot, CCharacter enemy)
    {
        ECharType enemy_char_type = enemy.GetCharType();
        ETurnState state = CTurnManager.GetCurrState();
        bool sameOverwatchActive = (m_CCharacter.GetStateManagerComponent().
                                      GetCurrentSpecialState() == ESpecialStates.OVERWATCH);

        if (m_CCharacter.GetCurrState() == ECharStates.DEAD ||
            m_CCharacter.GetCurrState() == ECharStates.SLEEPING ||
            m_CCharacter.GetCurrState() == ECharStates.INCAPACITATED)
        {
            // Dead, sleeping and incapacitated chars ignore spots.
            return;
        }

        //this method should not be called at all if no turn mode is active (double check, if player doesn't do it on its own)
        if (globalSpot == true)
        {
            //spot >> enable turn mode
            if (CTurnManager.IsTurnModeActive() == false)
            {
                if (CTurnManager.VisibleEnemiesEnableTurnMode())
                {
                    // Turn mode starts, and the active character is stopped because it may still
                    // be moving from the timed phase.
                    CTurnManager.EnableTurnMode(true, false);
                    //because of timered delay, active character might continue moving
                    CCharacterManager.GetActiveCharMoveComp().StopChar();
                }

            }
            //if turn mode is active, check for speech
            else if (state == ETurnState.PLR_ACTION_UNDERWAY && enemy_char_type == ECharType.TERRORIST 
                && enemy.GetCurrState() != ECharStates.SLEEPING && enemy.GetCurrState() != ECharStates.DEAD)
            {
                // Speech, interrupt and camera focus happen at most once per turn for this char.
                if (m_EnemySpottedLastTurn != CTurnManager.GetCurrentTurn())
                {
                    m_EnemySpottedLastTurn = CTurnManager.GetCurrentTurn();
                    CSpeech.PlaySpeech("ingame_talk_enemy_spotted_" + CCharacterManager.GetNameForGO(CCharacterManager.GetActiveCharGO(), true), null, 0.65f);
                    CTurnManager.EnableInterruptMode(true);
                    CCameraManager.AddCharToFocusOn(enemy);
                }
                
            }
        }
        else
        {
            //new enemy spot outside of turn mode
            if (state == ETurnState.PLR_ACTION_UNDERWAY && enemy_char_type == ECharType.OPERATOR &&
                sameOverwatchActive == true && enemy.GetCurrState() != ECharStates.SLEEPING &&
                enemy.GetAIComponent().GetLastInterruptedTurn() != CTurnManager.GetCurrentTurn())
            {
                //enemy skill not active
                if (CCharSkills.HasAvoidedInterrupt(enemy) == false && !CGameEvents.IsExtEventActive())
                {
                    // The turn is stamped on the spotted operator, so it triggers at most one
                    // overwatch interrupt per turn across every watcher.
                    enemy.GetAIComponent().SetLastInterruptedTurn(CTurnManager.GetCurrentTurn());
                    ProcessOverwatch(enemy);
                }
                else
                {
                    // A skill that avoids the interrupt, or an active external event, cancels it
                    // and shows a warning fly-out instead.
                    CGUIFlyOutText.CreateFlyOutText(enemy, CText.GetText("INTERRUPT_AVOIDED"), CGUIFlyOutText.EFlyOutTextType.WARNING, 1.0f);
                }
            }
            else if (state == ETurnState.ENM_ACTION_UNDERWAY && enemy_char_type == ECharType.TERRORIST &&
                sameOverwatchActive == true && enemy.GetAIComponent().IsAwareOfEnemy() == true)
            {
                // During the enemy's action, an aware terrorist seen by an overwatching char
                // triggers overwatch, with no per-turn limit.
                ProcessOverwatch(enemy);
            }
        }
    }

    //sets last turn, where char was interrupted
    public void SetLastInterruptedTurn(int turn)
    {
        // Read by other watchers in EventNewEnemySpotted; -1 means the char has not been
        // interrupted.
        m_InterruptedLastTurn = turn;
    }

    //gets last interrupted turn
    public int GetLastInterruptedTurn()
    {
        return m_InterruptedLastTurn;
    }

    //enemy or operator - process overwatch
    private void ProcessOverwatch(CCharacter spottedEnemy)
    {
        //compute AI actions
        TCharAction action = new TCharAction();
        // Builds and starts an immediate interrupt action. By default it shoots the spotted char;
        // a terrorist instead moves to any cover with the behaviour's first-overwatch cover
        // probability.
        action.Valid = true;
        action.FocusCameraFirst = true;
        action.Action = ECharActions.SHOOT;

        if (m_CCharacter.GetCharType() == ECharType.TERRORIST &&
            Random.Range(0.0f, 1.0f) < m_AIBehaviour.GetCoverProbabilityOnFirstOverwatch())
        {
            action.Action = ECharActions.MOVE;
        }

        // Interrupt mode is switched on before the action starts.
        CTurnManager.EnableInterruptMode(true);
        switch (action.Action)
        {
            case ECharActions.SHOOT:
                action.APCost = 1;
                action.TargetCharacter = spottedEnemy;
                break;
            case ECharActions.MOVE:
                {
                    CCoverEnvelope destCoverEnv = null;
                    destCoverEnv = m_CharSenses.GetCoverForShooting(spottedEnemy, ECoverSearchDisposition.DONT_CARE, out action.Destination);
                    if (destCoverEnv != null)
                    {
                        action.Action = ECharActions.MOVE;
                        action.DestCoverEnv = destCoverEnv;
                        action.APCost = 1;
                    }
                    else
                    {
                        // With no cover found it falls back to shooting and reveals the target's
                        // selection.
                        action.Action = ECharActions.SHOOT;
                        action.APCost = 1;
                        action.TargetCharacter = spottedEnemy;
                        spottedEnemy.GetSelectionRevealer().isActive = true;
                    }
                }
                break;
        }
        m_CCharacter.GetActionManagerComponent().InitAction(action);
    }

    //computes attack priority
    public float ComputeAttackPriorityModifier(CCharacter target)
    {
        //no priority from location
        float locationPriority = 0;

        //compute from turn AI
        float sqrDist = (target.transform.position - transform.position).sqrMagnitude;

        // Squared so it can be compared with sqrDist.
        float criticalDist = Mathf.Pow(m_AIBehaviour.GetTargetSelectionCriticalDistance(), 2.0f);

        float charHPratio = target.GetCharDataComponent().GetHP() / target.GetCharDataComponent().GetMaxHP();

        // Inside the critical distance the priority is fixed at 0.99, skipping every bonus below.
        if (sqrDist < criticalDist)
        {
            return 0.99f;
        }

        if (m_AIBehaviour.GetTargetSelectionShotAtMe() && m_LastAttacker == target)
        {
            locationPriority += 0.1f;
        }
        if (m_AIBehaviour.GetTargetSelectionIShotAt() && m_LastTarget == target)
        {
            locationPriority += 0.1f;
        }
        if (m_AIBehaviour.GetTargetSelectionLowHP() && charHPratio < 0.33f)
        {
            locationPriority += 0.2f;
        }
        if (m_AIBehaviour.GetTargetSelectionStabbedAtMe() && m_LastKnifeAttacker == target &&
            m_AttackedByKnifeInTurn == CTurnManager.GetCurrentTurn())
        {
            locationPriority += 0.25f;
        }
        locationPriority += CCombatMath.GetAbilityProb(EAbilities.BASIC_SHOT, m_CCharacter, target);
        return locationPriority / 2;
    }

    //computes threw grenade priority
    public float ComputeThrowGrenadePriorityModifier(CCharacter target)
    {
        //compute from turn AI
        float priority = 0.1f;
        // Counts the target's companions in two bands, 0 to 3 and 3 to 5, from the target.
        int nearEnemyCount = m_CharSenses.GetEnemyCompanionsCountInDistance(target, 0, 3);
        int farEnemyCount = m_CharSenses.GetEnemyCompanionsCountInDistance(target, 3, 5);
        float charHPratio = m_CCharacter.GetCharDataComponent().GetHP() / m_CCharacter.GetCharDataComponent().GetMaxHP();

        // The near weight reuses c_EnemyCheckDelay (0.3), so changing the check delay also changes
        // it. The total is 0.1 + 0.3 per near, 0.15 per far, and 0.4 if own HP is below a quarter;
        // two near and one far give 0.85, clamped to 0.1–0.99.
        priority += c_EnemyCheckDelay * nearEnemyCount + 0.15f * farEnemyCount + (charHPratio < 0.25 ? 0.4f : 0.0f);

        return Mathf.Clamp(priority, 0.1f, 0.99f);
    }

    //computes move priority
    public float ComputeMovePriorityModifier(CCharacter target)
    {
        //compute from turn AI
        if (m_AIBehaviourSpecialType == EAIBehaviourSpecialType.ATTACK_WAVE)
        {
            //in attack wave, move is unconditional
            return 0.0f;
        }

        float maxCompensationDistance = 50;
        // Farther targets get a larger value: distance over 50, with no clamp, so 25 gives 0.5 and
        // 100 gives 2. Attack-wave chars always get 0.
        return Vector3.Distance(target.transform.position, transform.position) / maxCompensationDistance;
    }

    //called after char is shot at unsuccessfuly, sets last attacker and counts number of shots in turn
    public void SetLastAttacker(CCharacter lastAttacker)
    {
        m_LastAttacker = lastAttacker;
        // Also raises team detection for a terrorist that is not the active character's stealth
        // target.
        if (CCharacterManager.GetActCharStealthTargetChar() != m_CCharacter &&
            m_CCharacter.GetCharType() == ECharType.TERRORIST)
        {
            CDetectedTrigger.OperatorsDetected();
            CCharacterManager.SetTeamDetected(true);
        }

        // Counts shots within one turn: two hits in turn 4 give 2, and a third hit in turn 5
        // restarts the count at 1.
        if (m_LastTurnUnderFire != CTurnManager.GetCurrentTurn())
        {
            m_UnderFireCounter = 0;
            m_LastTurnUnderFire = CTurnManager.GetCurrentTurn();
        }
        m_UnderFireCounter++;
    }

    public CCharacter GetLastAttacker()
    {
        return m_LastAttacker;
    }

    //called after char shot at another char, sets last target and last turn fired
    public void SetLastTarget(CCharacter lastTarget)
    {
        m_LastTarget = lastTarget;
        //set this only for non-interrupts, not to beat timed actions
        if (!CTurnManager.IsTurnInterrupted())
        {
            m_LastTurnFired = CTurnManager.GetCurrentTurn();
        }
    }

    public CCharacter GetLastTarget()
    {
        return m_LastTarget;
    }

    public void SetAttackedByKnifeInTurn(CCharacter attacker)
    {
        
        // A knife hit also counts as a normal attack (last attacker, under-fire counter,
        // detection); the knifer and the turn are then stored for the priority bonus.
        SetLastAttacker(attacker);
        m_LastKnifeAttacker = attacker;
        m_AttackedByKnifeInTurn = CTurnManager.GetCurrentTurn();
    }


    //notifies this AI instance that char shot, and processes aggro if enabled
    public void NotifyAboutShooting(CCharacter sourceChar, CCharacter targetChar, bool silencer)
    {
        // A shot is ignored only when the shooter is beyond the behaviour's range and the shot's
        // target is more than 6 away. Own-team shots use the shooter's last target as the source.
        // Only the nearest source is kept.
        Vector3 enemyShootingPos = sourceChar.transform.position;
        float dist = Vector3.Distance(transform.position, enemyShootingPos);
        float targetDist = Vector3.Distance(transform.position, targetChar.transform.position);
        //distance check
        if (dist > m_AIBehaviour.GetMaxShootingAwareDistance() && targetDist > 6)
        {
            return;
        }

        //if its own team shooting
        if (m_CCharacter.GetCharType() == sourceChar.GetCharType())
        {
            //for companions of the shooting character, use shooting target instead of shooting character (because of timered delays shooter might be already facing the target)
            sourceChar = sourceChar.GetAIComponent().GetLastTarget();
            // The distance is recomputed from the new source so the nearest-source comparison
            // below uses it.
            enemyShootingPos = sourceChar.transform.position;
            dist = Vector3.Distance(transform.position, enemyShootingPos);
        }
        // MaxValue makes the first heard shot always win the comparison.
        float shotHeardDistance = float.MaxValue;
        //check if no stronger sound source already
        if (m_LastHeardShooter)
        {
            shotHeardDistance = Vector3.Distance(transform.position, m_LastHeardShooter.transform.position);
        }

        float hearingProb = 1.0f;
        // A silenced shot is heard with probability 0.5, and only by the char it targeted; other
        // chars get 0.
        if (silencer == true)
        {
            //small chance to hear your teamate, but no chance to hear unengaged player
            if (m_CCharacter == targetChar)
            {
                hearingProb = c_SilencedShotHearProb;
            }
            else
            {
                hearingProb = 0.0f;
            }
        }
        //now decide if sound has been gathered by the enemy
        int rand = Random.value <= hearingProb ? 1 : 0;
        if (rand == 0)
        {
            return;
        }
        // A shooter farther than the one remembered does not replace it.
        if (dist < shotHeardDistance)
        {
            m_LastHeardShooter = sourceChar;
        }
    }

    //notifies this AI instance that explosion appeared, and processes aggro if enabled
    public void NotifyAboutExplosion(Vector3 sourcePos)
    {
        // Within the behaviour's range this keeps the nearest explosion since the flag was last
        // cleared. For example, a first blast at 12 is stored, a later one at 20 is ignored, and
        // one at 8 replaces it.
        float dist = Vector3.Distance(transform.position, sourcePos);
        //distance check
        if (dist > m_AIBehaviour.GetMaxExplosionAwareDistance())
        {
            return;
        }

        float explosionHeardDistance = float.MaxValue;
        //check if no stronger sound source already
        if (m_ExplosionHeard)
        {
            explosionHeardDistance = Vector3.Distance(transform.position, m_LastExplosionPosition);
        }

        if (dist < explosionHeardDistance)
        {
            m_LastExplosionPosition = sourcePos;
        }
        // Set even when the stored position was not replaced.
        m_ExplosionHeard = true;
    }

    #region Private methods

    //resolve spot where shooting from is more suitable, or wait if none
    private bool ResolveCoverOrWait(CCharacter enemy)
    {
        if (enemy == null)
        {
            // With no enemy there is nothing to compare, so no cover change.
            return false;
        }
        float compareProbability = CCombatMath.GetAbilityProb(EAbilities.BASIC_SHOT, enemy, m_CCharacter);
        float selfProbabilty = CCombatMath.GetAbilityProb(EAbilities.BASIC_SHOT, m_CCharacter, enemy);
        // True when the enemy's hit chance on this char exceeds this char's chance on it by more
        // than the minimal shot probability; 0.7 against 0.4 with a threshold of 0.2 passes.
        if ((compareProbability - selfProbabilty) > m_AIBehaviour.GetTargetShootMinimalProbability())
        {
            return true;
        }
        // Otherwise true once the shots counted in the last under-fire turn reach the behaviour's
        // cover-change count.
        if (m_UnderFireCounter >= m_AIBehaviour.GetMaxShootsOnMeForCoverChange())
        {
            return true;
        }
        return false;
    }

    //reset init states that are initialized each turn, used for embedded TurnStateMachine
    public void ResetStartTurnStates()
    {
        // Must be called at turn start, or grenade checks stay blocked after the first one that
        // passes.
        m_FirstGrenadeTry = false;
    }

    //gets minimal grenade throw distance, shorter when under cover
    private float GetMinGrenadeDistance()
    {
        // The minimum is 7 in the open and 4 when the char has a current cover.
        float minimalDistance = 7.0f;
        if (m_CCharMovement.GetCurrCoverEnv() != null)
        {
            minimalDistance = 4.0f;
        }
        return minimalDistance;
    }

    #endregion

    // used for setting scripted AI through AI editor
    public void SetScriptedBehaviour(AAIScriptedBehaviour behav)
    {
        // A null script reverts to NONE; any script switches to SCRIPT and is initialised with the
        // owner.
        if (behav == null)
        {
            m_AIBehaviourSpecialType = EAIBehaviourSpecialType.NONE;
        }
        else
        {
            m_AIBehaviourSpecialType = EAIBehaviourSpecialType.SCRIPT;
        }

        m_ScriptedBehaviour = behav;
        if ((m_ScriptedBehaviour != null) && (m_ScriptedBehaviour))
        {
            m_ScriptedBehaviour.InitScript(m_CCharacter);
        }
    }

    #region ENG editor stuff

    /// <summary>
    /// Returns the same flag as IsAwareOfEnemy.
    /// </summary>
    public bool Get_IsAwareOfEnemy()
    {
        return m_IsAwareOfEnemy;
    }

    public void Set_IsAwareOfEnemy(bool isAware)
    {
        // Writes the flag only; unlike SetAwareOfEnemy, it runs no speed refresh and no team
        // detection.
        m_IsAwareOfEnemy = isAware;
    }

    public CCharacter Get_LastTarget()
    {
        return m_LastTarget;
    }

    public void Set_LastTarget(CCharacter chr)
    {
        // Writing directly skips SetLastTarget's turn bookkeeping.
        m_LastTarget = chr;
    }

    public int Get_m_LastTurnFired()
    {
        return m_LastTurnFired;
    }

    public void Set_m_LastTurnFired(int turn)
    {
        m_LastTurnFired = turn;
    }

    public int Get_UnderFireCounter()
    {
        return m_UnderFireCounter;
    }

    public void Set_UnderFireCounter(int counter)
    {
        m_UnderFireCounter = counter;
    }

    public CCharacter Get_LastAttacker()
    {
        return m_LastAttacker;
    }

    public void Set_LastAttacker(CCharacter chr)
    {
        // Writing directly skips SetLastAttacker's counter and detection logic.
        m_LastAttacker = chr;
    }

    public int Get_LastTurnUnderFire()
    {
        return m_LastTurnUnderFire;
    }

    public void Set_LastTurnUnderFire(int turn)
    {
        m_LastTurnUnderFire = turn;
    }

    public CCharacter Get_LastKnifeAttacker()
    {
        return m_LastKnifeAttacker;
    }

    public void Set_LastKnifeAttacker(CCharacter chr)
    {
        m_LastKnifeAttacker = chr;
    }

    public int Get_AttackedByKnifeInTurn()
    {
        return m_AttackedByKnifeInTurn;
    }

    public void Set_AttackedByKnifeInTurn(int turn)
    {
        m_AttackedByKnifeInTurn = turn;
    }

    public CCharacter Get_LastHeardShooter()
    {
        return m_LastHeardShooter;
    }

    public void Set_LastHeardShooter(CCharacter chr)
    {
        m_LastHeardShooter = chr;
    }

    public bool Get_ExplosionHeard()
    {
        return m_ExplosionHeard;
    }

    public void Set_ExplosionHeard(bool heard)
    {
        m_ExplosionHeard = heard;
    }

    public Vector3 Get_LastExplosionPosition()
    {
        return m_LastExplosionPosition;
    }

    public void Set_LastExplosionPosition(Vector3 pos)
    {
        m_LastExplosionPosition = pos;
    }

    public int Get_PatrolWaitTurnCount()
    {
        return m_PatrolWaitTurnCount;
    }

    public void Set_PatrolWaitTurnCount(int count)
    {
        m_PatrolWaitTurnCount = count;
    }

    public void Set_AIBehaviourSpecialType(EAIBehaviourSpecialType type)
    {
        m_AIBehaviourSpecialType = type;
    }

    public void Set_SpecialBehaviourDestination(CSpecialBehaviourTarget dest)
    {
        m_SpecialBehaviourDestination = dest;
    }

    public void Set_AIBehaviorType(EAIBehaviourType type)
    {
        m_AIBehaviourType = type;
    }

    public void Set_AIBehaviorType(string type)
    {
        // Any string other than NORMAL, including null or lowercase, selects SMART.
        if (type == "NORMAL")
        {
            m_AIBehaviourType = EAIBehaviourType.NORMAL;
        }
        else
        {
            m_AIBehaviourType = EAIBehaviourType.SMART;
        }
    }

    public void Set_AIBehaviourSpecialType(string type)
    {
        // Only DEFEND and ATTACK_WAVE are recognised; SCRIPT cannot be set this way, and anything
        // else gives NONE.
        if (type == "DEFEND")
        {
            m_AIBehaviourSpecialType = EAIBehaviourSpecialType.DEFEND;
        }
        else if (type == "ATTACK_WAVE")
        {
            m_AIBehaviourSpecialType = EAIBehaviourSpecialType.ATTACK_WAVE;
        }
        else
        {
            m_AIBehaviourSpecialType = EAIBehaviourSpecialType.NONE;
        }
    }

    public void Set_SpecialBehaviourDestination(string name)
    {
        // Null, empty or the text "null" clears the destination. Otherwise the first scene object
        // with that name is taken; with no match the previous value stays.
        if (name == null || name == "" || name == "null")
        {
            m_SpecialBehaviourDestination = null;
            return;
        }

        // Searches every active CSpecialBehaviourTarget in the loaded scenes.
        CSpecialBehaviourTarget[] specBehaviours = FindObjectsOfType(typeof(CSpecialBehaviourTarget)) as CSpecialBehaviourTarget[];

        foreach (var specBehaviour in specBehaviours)
        {
            if (specBehaviour.name == name)
            {
                m_SpecialBehaviourDestination = specBehaviour;
                return;
            }
        }
    }

    public void Set_SpecialScript(string name)
    {
        // Uses the same lookup for scripts, but unlike SetScriptedBehaviour it neither changes the
        // special type nor calls InitScript.
        if (name == null || name == "" || name == "null")
        {
            m_ScriptedBehaviour = null;
            return;
        }

        var scriptedBehaviours = FindObjectsOfType(typeof(AAIScriptedBehaviour)) as AAIScriptedBehaviour[];

        foreach (var script in scriptedBehaviours)
        {
            if (script.name == name)
            {
                m_ScriptedBehaviour = script;
                return;
            }
        }
    }
    #endregion

}
