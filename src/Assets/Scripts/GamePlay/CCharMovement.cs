using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/** CCharacter movement manager component.
	Manages character movements and rotations. The final destination position and
	rotation of the movement are pre-calculated according to the current mobility 
	state (Running, Walking, Crouched, ...), each frame the character is moved
	towards the nearest waypoint on this pre-calculated path.
*/
public class CCharMovement : MonoBehaviour
{
	private const float CAM_DYN_TARG_STOP_DIST = 2.0f;
	private const float MIN_DIST_TO_MOVE = 0.75f;

	public bool m_IsImpaired;

	public bool IsCharImpaired()
	{
		return m_IsImpaired;
	}
	
	public void SetIsCharImpaired( bool isImpaired )
	{
		m_IsImpaired = isImpaired;
	}
	
	private UnityEngine.NavMeshAgent m_NavMeshAgent = null;

	private float m_AimMovingFactor = 0;				// Factor simulating the character accuracy degradation while walking
	
	private Transform m_HeadTransform = null;	// Head transform to make shots appear to come from the center of the head
	private Vector3 m_HeadPos = Vector3.zero;

	private CCharacter m_CCharacter = null;		// Cached reference to this character
	private Transform m_Transform = null;		// Cached transform component
	
	private bool m_IsMoving = false;			// True when character is moving to a new position
	private float m_CurrCharRotAngle = 0.0f;	// Character Y angle of rotation

	private ECharMoveType m_MoveType = ECharMoveType.MOVE_RUN;	// Current movement type
	
	private Vector3 m_InitPosition;
	private Quaternion m_InitRotation;
	
	private bool m_CharIsTurning = false;		// True when character is rotating naturally to target angle

	private bool m_StopCharNow = false;

	private float m_TurnDestAngle = 0.0f;
	private float m_TurnTime = 0.0f;

	private bool m_CurrentMoveInterrupted = false;

	private Transform m_HipsTransform = null;
	
	private bool m_ShortDistanceMovement = false;

	private float m_LastTimeMoved = 0;

	private bool m_StartAndEndNotInsideTriggerZone = false;

	private float m_PrevDistance = 0;

	private const float m_StealthKillStopDist = .7f;

	private Vector3 m_CurrentDestination = new Vector3();

	private string m_IdleAnimAtDestPos = null;

	private GameObject m_RoofCharStandsOn = null;
	private GameObject m_RoofCharStandsUnder = null;

	bool m_IsStanding = true;

	private float m_AgentSpeedFactor = 1.0f;

	CCoverEnvelope m_PositionedAtCoverEnv = null;

	private float m_MovementEndTime = -1.0f; 

	void Awake()
	{
		// In non-playable levels every cached reference stays null.
		if ( !CLevelInit.IsPlayableLvl() )
			return;

		m_NavMeshAgent = GetComponent<UnityEngine.NavMeshAgent>();
		if(m_NavMeshAgent == null)
		{
			Debug.LogError("Character "+gameObject.name+" has no NavMeshAgent component");
		}
		
		// NavMeshAgent object pointers
		StartCoroutine(StoreComponentPtrs());
		
		m_Transform = gameObject.transform;
		
		m_CurrCharRotAngle = transform.localEulerAngles.y;

		m_HipsTransform = transform.Find( "Hips" );

		m_InitPosition = gameObject.transform.position;
		m_InitRotation = gameObject.transform.rotation;

		m_HeadTransform = transform.Find("Hips/Spine/Spine1/Spine2/Neck/Head");			// Ptr to head object (origin of the character shots)
		m_CCharacter = gameObject.GetComponent<CCharacter>();

		StoretStandingOnRoof();
	}

	IEnumerator StoreComponentPtrs()
	{   
		// The agent is first touched one fixed step after Awake. Rotation and radius are changed
		// one step after baseOffset.
		yield return new WaitForFixedUpdate();
		
				   
		if( CLevelInit.IsGeneratedMission() )
		{
			// is generated missions disable being impaired and give movement AP
			m_IsImpaired = false;
		}
		
		// In order to move the nav mesh is initialized 
		m_NavMeshAgent.baseOffset = -.11f;
	   
		yield return new WaitForFixedUpdate();
		
		// Free character rotation angle (it is locked while the character is still
		// during its patrol or initial IA state)
		UnlockCharForRotation(true);
		
		// Change the nav mesh radius to adapt to the character size.
		m_NavMeshAgent.radius = 0.25f;
	}

	/** frame update event function. */
	void Update ()
	{
		// Update aim affectation due to movement
		float target_factor;
		if (m_IsMoving)
		{
			float angle = m_AgentSpeedFactor;
			// m_AgentSpeedFactor lies between 0.5 and 1, so the target lies between 0.5 (straight
			// run) and 1.0 (full reversal).
			target_factor = 1.5f - angle;
		}
		else
		{
			target_factor = 0;
		}

		float speed;
		if (target_factor > m_AimMovingFactor)
			speed = 20;
		else
			speed = 5;

		// Exponential approach. The penalty rises four times faster (rate 20) than it recovers
		// (rate 5). Example: target 0.5, current 0, dt 0.02 gives +0.2 of the gap, so the new
		// value is 0.1.
		m_AimMovingFactor += (target_factor - m_AimMovingFactor) * Time.deltaTime * speed;
	}

	/** Manually sets the position and rotation of the current character. */
	public void SetPos(Vector3 pos, Quaternion rot)
	{
		m_NavMeshAgent.enabled = false;
		m_Transform.position = pos;	// Change position
		m_Transform.rotation = rot;
		m_NavMeshAgent.enabled = false;
	}

	/** Computes the full path and starts the character moving coroutine. */
	public void MoveTo(Vector3 dest_pos, CCoverEnvelope dest_envelope, float stop_dist = 0)
	{
		m_StopCharNow = false;

		// Reset idle anim at destination position
			if (dest_envelope != null)
				SetIdleAnimAtDestPos(CCharAnimation.GetAnimNameForCoverEnv(dest_envelope, m_CCharacter));
			else if (m_CCharacter.IsAwareOfEnemy() || (m_CCharacter.GetCharType() == ECharType.OPERATOR))
				SetIdleAnimAtDestPos(CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_CROUCH, m_CCharacter));
			else
				SetIdleAnimAtDestPos(CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_STAND, m_CCharacter));
		
		m_NavMeshAgent.updateRotation = true;
		
		// The start sound plays only for the active character.
		if (CCharacterManager.GetActiveCharGO() == gameObject)
			CGameSounds.PlayGameSound( EGameSounds.CHAR_MOVE_START, gameObject );
		
		SetCurrentMoveWasInterrupted(false);

		// True when either the start or the end point lies inside any trigger zone.
		m_StartAndEndNotInsideTriggerZone = CheckForTriggerZones(gameObject.transform.position, dest_pos);
		
		// Get the agent to able rotate on his own again and stand up if he's crouch walking
		SetIsStanding( true );

		m_CurrentDestination = dest_pos;

		// Moves shorter than 5 units use the slower speed tier in UpdateAgentSpeed and a different
		// blend mix.
		m_ShortDistanceMovement = Vector3.Distance(dest_pos, m_Transform.position) < 5.0f;

		m_CCharacter.GetAnimationComponent().InitMovementBlendMix( m_ShortDistanceMovement );

        // This cancels the previous MoveToDestLoop and any running TurnCharLoop. A cancelled turn
        // never clears m_CharIsTurning, so the next line resets it; otherwise every later TurnChar
        // would be ignored.
        StopAllCoroutines();

		m_CharIsTurning = false;

		StartCoroutine(MoveToDestLoop(dest_pos, dest_envelope, stop_dist));
    }

	public void PauseMovement (bool pause)
	{
		// Stop and Resume are skipped while the agent is disabled.
		if( !m_NavMeshAgent.enabled )
			return;

		if (pause == true)
			m_NavMeshAgent.Stop(true);
		else
			m_NavMeshAgent.Resume();
	}

	public void UpdateAgentSpeed()
	{
		if (m_IsImpaired)
		{
			m_NavMeshAgent.speed = 2 * m_AgentSpeedFactor;
			m_NavMeshAgent.acceleration = 3;
		}
		else if (m_ShortDistanceMovement)
		{
			m_NavMeshAgent.speed = 4 * m_AgentSpeedFactor;
			m_NavMeshAgent.acceleration = 6;
		}
		else
		{
			m_NavMeshAgent.speed = 6 * m_AgentSpeedFactor;
			m_NavMeshAgent.acceleration = 12;
		}

		// Set to max acceleration in ordree to avoid moonwalk effect
		m_NavMeshAgent.acceleration = 9999;	

		m_MoveType = ECharMoveType.MOVE_RUN;
	}

	public ECharMoveType GetMoveType()
	{	return m_MoveType;
	}

	public Vector3 GetRandomMovementPos( float min_dist, float max_dist )
	{
		return CTools.GetRandomReachablePos( m_NavMeshAgent, GetCharInitPos(), min_dist, max_dist );
	}

	public float GetDistanceToDestinationSqr()
    {
		// Do not take into account height differences
		return Vector3.SqrMagnitude( m_Transform.position - new Vector3(m_CurrentDestination.x, m_Transform.position.y, m_CurrentDestination.z));
    }

	public float GetDistanceToDestination()
	{
		// Do not take into account height differences
		return Vector3.Distance( m_Transform.position, new Vector3(m_CurrentDestination.x, m_Transform.position.y, m_CurrentDestination.z));
	}

	public void ToggleNavMeshAgent( bool state )
	{
		m_NavMeshAgent.enabled = state;
	}

	public string GetIdleAnimAtDestPos()
	{
		return m_IdleAnimAtDestPos;
	}
	
	public void SetIdleAnimAtDestPos(string anim_name)
	{
		m_IdleAnimAtDestPos = anim_name;
	}

    private IEnumerator MoveToDestLoop( Vector3 destination_pos, CCoverEnvelope dest_envelope, float stop_dist = 0 )
    {
		m_CCharacter.GetCharRing().EnableHeightAdjust( true );

		UpdateAgentSpeed();

		// enables agent for first time
		m_NavMeshAgent.enabled = true;

		m_NavMeshAgent.obstacleAvoidanceType = UnityEngine.ObstacleAvoidanceType.NoObstacleAvoidance;

		// Updates to true the spine link of active char
		if( CCharacterManager.GetActiveCharGO() == gameObject )
			CCharacterManager.GetActiveChar().GetCharRing().EnableSpineLink(true);

		// Fixes the too-close-to-doll bug
		if( stop_dist == 0 )
			stop_dist	= 0.05f;

		// A stealth-kill approach always stops at 0.7, whatever stop_dist was passed.
		if (m_CCharacter.GetCharState() == ECharStates.MOVING_TO_KILL)
			stop_dist = m_StealthKillStopDist;

		// The value stays -1 while a movement is in progress. It is set to Time.time when the move
		// ends.
		m_MovementEndTime = -1.0f;

		m_NavMeshAgent.updatePosition = true;
		m_NavMeshAgent.updateRotation = true;

		m_NavMeshAgent.SetDestination(destination_pos);

		// Cleared for the whole movement, so CheckGreatCover and the cover offsets return their
		// defaults while moving.
		m_PositionedAtCoverEnv = null;

		m_IsMoving = true;
		
		float next_roof_check_time = Time.time + 0.3f;

		do
		{
			// Roof checks only run above 2 units of height, and at most every 0.3 seconds.
			if( gameObject.transform.position.y > 2.0f && Time.time > next_roof_check_time)
			{
				StoretStandingOnRoof();
				next_roof_check_time = Time.time + 0.3f;
			}

			// Still making progress (or waiting for the path / the turn)
			if((m_PrevDistance != 0 && m_PrevDistance != m_NavMeshAgent.remainingDistance) || CTurnManager.IsTurnInterrupted() || m_NavMeshAgent.pathPending)
				m_LastTimeMoved = Time.time;

			// If the remaining distance has not changed for over 2 seconds, the move ends wherever
			// the character is. Any of the conditions above keeps the timer fresh, so a waiting
			// character is not cut off.
			if(Time.time - m_LastTimeMoved > 2.0f)
				break;

			// Re-enables the agent and ends the movement
			if (!m_NavMeshAgent.enabled)
			{
				m_NavMeshAgent.enabled = true;
				break;
			}

			m_PrevDistance = m_NavMeshAgent.remainingDistance;

			yield return null;
		}
		while(m_NavMeshAgent.remainingDistance > stop_dist || (m_NavMeshAgent.pathPending && !m_StopCharNow));

		m_PrevDistance = 0;

		m_MovementEndTime = Time.time;

		// An interrupted move gives up its claim on the target envelope, so the envelope is not
		// left occupied by a character that never reached it.
		if(m_CurrentMoveInterrupted && dest_envelope)
		{
			// Uoccupy envelope
			dest_envelope.UnoccupyByCharacter(m_CCharacter);
		}

		// Stop in this position
		m_NavMeshAgent.SetDestination(transform.position);

		m_AgentSpeedFactor = 1.0f;
		UpdateAgentSpeed();
	 
		// Update if we are standing in a roof
		StoretStandingOnRoof();
		
		UnlockCharForRotation(true);	
		// m_IsMoving is still true at this point, so this takes the moving branch. The angle delta
		// is 0, so the speed factor becomes 1 and only the stored angle changes.
		SetRotation(m_Transform.localEulerAngles.y);
		
		// Disables true the spine link of active char
		if( CCharacterManager.GetActiveCharGO() == gameObject )
			CCharacterManager.GetActiveChar().GetCharRing().EnableSpineLink(false);
		else
			m_NavMeshAgent.enabled = false;

		// update current cover env			
		if(dest_envelope != null && !m_CurrentMoveInterrupted)
		{
			m_PositionedAtCoverEnv = dest_envelope;

			// Tutorial: next tutorial stage
			if( CTutorial.IsActive() )
			{
				// Tutorial stage 2 advances on reaching cover. With full ammo, the reload stage is
				// skipped and both stages are advanced here.
				if( CTutorial.GetCurrTutorialStage() == 2  )
				{
					// Go to tutorial stage 3
					CTutorial.NextTutorialStep();
					
					if( !CCharacterManager.GetActiveChar().GetWeaponManagerComponent().HasMaxAmmo() )
					{
						// Set objectives
						CGameEvents.ProcessGameEvents( EGameEvent.OBJECTIVE_COMPLETED , "Obj_TakeCover", null );
						CGameEvents.ProcessGameEvents( EGameEvent.OBJECTIVE_ACTIVATE  , "Obj_Reload", null );
						
						// Show subtitles
						CGameEvents.ProcessGameEvents( EGameEvent.SHOW_DIALOG, "Dlg_Tut3", null );
					}
					else
					{
						// Go to tutorial stage 4
						CTutorial.NextTutorialStep();

						// Set objectives
						CGameEvents.ProcessGameEvents( EGameEvent.OBJECTIVE_COMPLETED , "Obj_TakeCover", null );
						CGameEvents.ProcessGameEvents( EGameEvent.OBJECTIVE_COMPLETED , "Obj_Reload", null );
						
						// Show subtitles
						CGameEvents.ProcessGameEvents( EGameEvent.SHOW_DIALOG, "Dlg_Tut4", null );
						CGameEvents.ProcessGameEvents( EGameEvent.OBJECTIVE_ACTIVATE  , "Obj_TerminateEnemies", null );

						// Activate enemies
						CGameEvents.ProcessGameEvents( EGameEvent.WAKE_UP_CHAR, string.Empty, GameObject.Find( "_Characters/Operator2" ) );
						CGameEvents.ProcessGameEvents( EGameEvent.WAKE_UP_CHAR, string.Empty, GameObject.Find( "_Characters/Terrorist1" ) );
						CGameEvents.ProcessGameEvents( EGameEvent.WAKE_UP_CHAR, string.Empty, GameObject.Find( "_Characters/Terrorist2" ) );
					}
				}
			}
		}
		else
		{
			m_PositionedAtCoverEnv = null;
		}

		m_IsMoving = false;

		m_CCharacter.GetCharRing().EnableHeightAdjust( false );
    }

	/** Returns true if the current char has a great cover for the given attack direction, false otherwise. */
	public bool CheckGreatCover(Vector3 from_dir)
	{
		if (m_PositionedAtCoverEnv)
		{
			return m_PositionedAtCoverEnv.IsGreatCover(from_dir);
		}
		return false;
	}

	/** Moderns mechanics based on peeking, not used any more. */
	private void UpdatePeekAnimation()
	{
	}

	/** Gets the character head transform. */
	public Vector3 GetHeadPos()
	{
		// Add a small vertical offset to the head position.
		return m_HeadTransform.position + new Vector3(0, 0.08f, 0);
	}

	/** Returns the peek offsetr espect the head transform, 0 when it isn't peeked to any direction. */
	public Vector3 GetHeadPeekOffset(bool watcher)
	{
		Vector3 ret = Vector3.zero;
		
		CCoverEnvelope env = GetCurrCoverEnv();
		if (env)
		{
			ret = env.GetHeadInPeekOffset(watcher);
		}
		
		return ret;
	}

	/** Returns the initial position where a thrown grenade has to start. */
	public Vector3 GetGrenadeStartPos()
	{
		// Added offset to put the grenade a little above the character.
		Vector3 pos = transform.position;
		// Without cover, the grenade starts one unit above the character's pivot.
		Vector3 offset = Vector3.up;

		CCoverEnvelope env = GetCurrCoverEnv();
		if (env)
		{
			offset = env.GetGrenadeOffsetPosition();
		}

		return pos + offset;
	}

	public Transform GetHeadTransform() { return m_HeadTransform; }

	/** Returns true if the character is in standing mode (to perform movement actions).*/
	public bool IsStanding() { return m_IsStanding; }
	public void SetIsStanding(bool state) 
	{
		m_IsStanding = state;
		
		m_CCharacter.AdjustCharCapsule();
	}

	/** Turns a character a given angles in a time, applying a delay period. */
	public void TurnChar(Vector3 dest_position, float time, float delay = 0.0f)
	{
		// Identical positions would give a zero-length look vector.
		if (dest_position != transform.position)
		{
			float dest_angle = Quaternion.LookRotation(dest_position - transform.position).eulerAngles.y;
			TurnChar(dest_angle, time, 0.0f);
		}
	}
	
	/** Turns a character a given angles in a time, applying a delay period. */
	public void TurnChar(float dest_angle, float time, float delay = 0.0f)
	{
		StartCoroutine(TurnCharLoop(dest_angle, time, 0));
	}

	/** Coroutine used to turn a character a given angles in a time, applying a delay period. */
	private IEnumerator TurnCharLoop(float dest_angle, float rot_time, float delay = 0.0f)
	{
		// Forbid this action if the character is already turning
		if (m_CharIsTurning)
		{
			yield break;
		}
		
		// Start delay before rotation
		if (delay > 0)
			yield return new WaitForSeconds(delay);

		m_CharIsTurning = true;
		
		// Perform the rotation in time
		Quaternion init_rot = transform.rotation;
		Quaternion target_rot = Quaternion.Euler(new Vector3(0, dest_angle, 0));
		
		// For example, rot_time 0.2 gives a rate of 5 per second. The last step can push i past 1,
		// which Slerp clamps. A rot_time of 0 gives an infinite rate and finishes in one frame.
		float rate = 1.0f / rot_time;
		float i = 0.0f;
		
		while(i < 1.0f)
		{
			i += Time.deltaTime * rate;
			
			transform.rotation = Quaternion.Slerp(init_rot, target_rot, i);
			
			yield return 0;
		}

		m_CharIsTurning = false;
	}
	
	/** Stops the character movement. Instant for the player, continuous for the enemies. */
	public void StopChar(bool instant = false)
	{
		m_CCharacter.GetPatrollingComponent().ResetCurrWalkSpot();
	
		// Only change the destination while the movement coroutine is going.
		if (m_IsMoving)
		{
			if (instant)
			{
				// Killing the coroutines skips the end of MoveToDestLoop (unoccupy, roof update,
				// height adjust, m_IsMoving reset). The lines below repeat only part of that work
				// by hand.
				StopAllCoroutines();
				
				m_NavMeshAgent.Stop();
				
				m_NavMeshAgent.speed = 0;
				m_NavMeshAgent.destination = transform.position;

				m_CCharacter.GetAnimationComponent().ForceMovementBlendMixQuit();

				// Modify end time to 0 to start the impact location things that does not support inmediate change.
				m_MovementEndTime = Time.time;

				// Added antother forced here when running over NPC scripted patrols
				m_IsMoving = false;
			}			
			else
			{
				// A gentle stop sends the agent to a point 0.5 units ahead, so the running loop
				// reaches it and ends through its normal exit path.
				Vector3 dest_pos = gameObject.transform.TransformPoint(Vector3.forward * 0.5f);
				m_NavMeshAgent.destination = dest_pos;
			}
		}

		// This is set even when nothing is moving. MoveToDestLoop reads it at its end to unoccupy
		// the target envelope and to skip taking cover there. MoveTo clears it again.
		SetCurrentMoveWasInterrupted(true);		
	}

	private void SetCurrentMoveWasInterrupted(bool interrupted)
	{
		m_CurrentMoveInterrupted = interrupted;
	}

	public bool CurrentMoveWasInterrupted()
	{
		return m_CurrentMoveInterrupted;
	}

	public void UnlockCharForRotation(bool unlock)
	{
		// Passing true stops the agent from steering the rotation, so SetRotation and TurnChar can
		// drive the rotation instead.
		m_NavMeshAgent.updateRotation = !unlock;

	}

	/** Stops size character rotation. */
	public void StopRotation()
	{
		if (m_CharIsTurning)
		    StopCoroutine("TurnCharLoop");
	}

	public void SetRotation(Vector3 target_pos)
	{
		// target_pos is used as a direction, not a world point. The zero vector has no heading and
		// is ignored.
		if (target_pos != Vector3.zero)
		{
			float angle = Quaternion.LookRotation(target_pos).eulerAngles.y;
			
			SetRotation(angle);
		}
	}

	/** Directly changes the character rotation angle. */
	public void SetRotation(float angle)
	{
		// Will rotate when moving
		if (m_IsMoving)
		{
			// Recalculate accuracy factor considering character move and turn.
			float angle_target = Mathf.Abs(Mathf.DeltaAngle(m_Transform.localEulerAngles.y, angle));
			
			// Slows the agent in proportion to how far it has to turn. 0° gives 1.0, 90° gives
			// 0.75, 180° gives 0.5. On a long run at 90° the speed becomes 6 * 0.75 = 4.5.
			m_AgentSpeedFactor = 1.0f - (angle_target / 180.0f) / 2.0f;

			UpdateAgentSpeed();
			
			// Stores character new angles for future movements
			m_CurrCharRotAngle = angle;
		}
		else
		{
			// Stores character new angles for future movements
			m_CurrCharRotAngle = angle;
		
			m_Transform.localEulerAngles = new Vector3(0, m_CurrCharRotAngle, 0);
			
			UpdatePeekAnimation();
		}
	}

	/** Rotates the character to look at the given 3d object. */
	public void FaceTarget(GameObject target)
	{
		FaceTarget(target.transform.position, false);
	}

	/** Rotates the character to look at the given 3d object after the given delay. */
	public IEnumerator FaceTargetDelayed(GameObject target, float delay)
	{
		yield return new WaitForSeconds(delay);
		FaceTarget(target);
	}

	/** Stores the roof the character stands on and returns true if there is one */
	public bool StoretStandingOnRoof()
	{
		// Firts drop a ray trough the place where we are going to stop
		// and check the colliders

		RaycastHit[] hits;

		// The ray starts 0.5 above the pivot and is 1.0 long, so it reaches 0.5 below the feet.
		// Only colliders whose name contains the lowercase "roof" count, and the first such hit
		// wins.
		hits = Physics.RaycastAll (transform.position + Vector3.up*0.5f, -transform.up, 1.0f);

		for(int i = 0; i < hits.Length; i++)
		{
			if( hits[i].collider.name.Contains("roof") )
			{
				m_RoofCharStandsOn = hits[i].collider.gameObject;
				return true;
			}
		}

		m_RoofCharStandsOn = null;
		return false;
	}

	public GameObject GetRoofCharStandsOn()
	{
		return m_RoofCharStandsOn;
	}

	public void SetRoofCharStandsUnder(GameObject roof)
	{
		m_RoofCharStandsUnder = roof;
	}

	public GameObject GetRoofCharStandsUnder()
	{
		return m_RoofCharStandsUnder;		
	}

	// Turns the character towards the given position, instantly when flip is set
	public void FaceTarget(Vector3 pos, bool flip = false)
	{
		// Keeps the agent from overwriting the turn on the following frames.
		m_NavMeshAgent.updateRotation = false;

		if (!flip)
		{
			TurnChar(pos, 0.2f, 0);
		}
		else if (pos != transform.position)
		{
			float dest_angle = Quaternion.LookRotation(pos - transform.position).eulerAngles.y;
			
			// turn char without rotation time
			transform.eulerAngles = new Vector3(0, dest_angle, 0);
		}		
	}


	public bool HasEnoughAPToMoveTo(Vector3 destination)
	{
		// Outside turn mode, movement has no AP cost.
		if (!CTurnManager.IsTurnModeActive())
			return true;
		
		// Infinite move distance cheat
		if (m_CCharacter.GetCharType() == ECharType.OPERATOR && CLevelInit.InfiniteMoveDistEnabled())
			return true;
		
		int currAP = m_CCharacter.GetCharDataComponent().GetCurrAP();
		int cost = GetWalkAPCost(destination);
		return currAP >= cost;
	}

	/** Returns the AP cost for walking to the given point. */
	public int GetWalkAPCost(Vector3 destination)
	{
		float dist = CTools.GetPathDistance(transform.position, destination);
		
		return GetWalkAPCost(dist);
	}

	public int GetWalkAPCost(float dist)
	{
		// -1 from GetPathDistance means no path was found. 999 marks the destination as
		// unreachable.
		if (dist == -1)
		{
			// No path
			return 999;
		}
		// Comparisons are strict, so a distance exactly at a limit falls into the next, more
		// expensive tier.
		if (dist < m_CCharacter.GetCharDataComponent().GetNearMaxWalkDist())
		{
			return 1;
		}
		if (dist < m_CCharacter.GetCharDataComponent().GetFarMaxWalkDist())
		{
			return 2;
		}
		return 3;
	}

	// Returns true if the start or the end position of a movement
	// is inside any trigger zone
	private bool CheckForTriggerZones(Vector3 startPos, Vector3 endPos)
	{
		// Get all trigger zones
		CTriggerZone[] triggerZones = FindObjectsOfType( typeof(CTriggerZone) )as CTriggerZone[];

		foreach( CTriggerZone triggerZone in triggerZones )
		{
			// If on of the points is inside the trigger zone
			if( triggerZone.renderer.bounds.Contains( startPos ) 
			 || triggerZone.renderer.bounds.Contains( endPos ) )
			{
				return true;
			}
		}

		return false;
	}

	#region getters_and_setters

	public bool IsStartOrEndInTriggerZone()
	{
		return m_StartAndEndNotInsideTriggerZone;
	}

	/** Gets the character rotation angle on Y axis. */
	public float GetRotation()
	{
		return transform.rotation.eulerAngles.y;
	}

	public Vector3 GetPosition()
	{
		return m_Transform.position;
	}

	/** Gets the character accuracy factor that depends on the character current movement. */
	public float GetAimAccuracy(){return m_AimMovingFactor;}

	/** Gets the current position of the character hips. */
	public Vector3 GetCharHipsPostion()
	{
		return m_HipsTransform.position;
	}

	/** Gets the minimum distance required for a character to move. */
	public static float GetMinMoveDist(){return MIN_DIST_TO_MOVE;}

	public bool IsMoving()
	{
		return m_IsMoving;
	}

	/** Return current cover envelope when the character is meetng the movement. */
	public CCoverEnvelope GetCurrCoverEnv()
	{
		return(m_PositionedAtCoverEnv);
	}

	/** Changes the current cover envelope where the character is supposed to go. */
	public void SetCurrCoverEnv(CCoverEnvelope env)
	{
		m_PositionedAtCoverEnv = env;
	}

	public bool IsCharTurning()
	{
		return m_CharIsTurning;
	}

	public Vector3 GetCharInitPos()
	{
		return m_InitPosition;
	}

	public Quaternion GetCharInitRot()
	{
		return m_InitRotation;
	}

	public void SetCharInitPos(Vector3 pos)
	{
		m_InitPosition = pos;
	}

	public float GetMovementEndTime()
	{
		return m_MovementEndTime;
	}

	public UnityEngine.NavMeshAgent GetNavmeshAgent()
	{
		return m_NavMeshAgent;
	}

	#endregion
}
