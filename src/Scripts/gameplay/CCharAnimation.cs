/*
 * Drives a character's legacy Animation component and a few procedural bone tweaks. While the
 * character moves, a coroutine blends the walk, run and destination-idle clips from the
 * NavMeshAgent speed. Static helpers and instance methods turn cover envelopes, cover directions
 * and grenade targets into clip names through CCharAnimDefs. Shooting plays a base clip, with
 * additive left/right and up/down aim clips held on separate layers. Awake disables the component
 * and defers setup by one fixed-update step; only then are the sibling components cached and, in
 * playable levels, the shooting table and step-sound animation events built.
 */
using UnityEngine;
using System.Collections;

public class CCharAnimation : MonoBehaviour 
{
    /// <summary>
    /// Shared by every instance: InitAnimations sets these after the first operator or terrorist
    /// adds its step-sound events, so later instances of that tag skip the event setup until
    /// ResetStaticVars clears them.
    /// </summary>
    private static bool s_AnimEventsOperatorInited = false;
    private static bool s_AnimEventsTerroristInited = false;

    /// <summary>
    /// One shooting-table entry: the base shoot clip, FireTime, and four aim clips, each left null
    /// when SetupShootingAnimations receives an empty name for it (the normal stand and duck
    /// entries).
    /// </summary>
    private struct TShootingAnimations
    {
        /// <summary>
        /// FireTime is read by GetShootingFireTime and by FadeoutAimingAnimations, which waits
        /// FireTime + 0.5 s before fading the aim clips out.
        /// </summary>
        public float            FireTime;
        public AnimationState   ShootAnim;
        public AnimationState   Left;
        public AnimationState   Right;
        public AnimationState   Up;
        public AnimationState   Down;
    }

    /// <summary>
    /// Left and right share one layer, and up and down share another, so one horizontal and one
    /// vertical additive offset can stack on the shoot clip; because PlayAimingAnimation uses
    /// StopSameLayer, the two clips of a pair replace each other.
    /// </summary>
    private const int c_AimingLeftRightAnimLayer        = 10;
    private const int c_AimingUpDownAnimLayer           = 20;
    private const float c_AroundCornerStandPropability  = 0.4f;

    private Transform               m_BodyShakeTransform = null;
    /// <summary>
    /// Indexed by (int)EShootAnimType; InitOperatorShootingAnimations and
    /// InitTerroristShootingAnimations fill eight entries, and any index outside 0..7 throws.
    /// </summary>
    private TShootingAnimations[]   m_ShootingAnimations = new TShootingAnimations[8];
    private bool animate_Walk;
    private NavMeshAgent m_NavMeshAgent;
    private CCharacter m_CCharacter;
    private CCharMovement m_CCharMovement;
    /// <summary>
    /// True while UpdateMoveAnimationBlend is looping; ForceMovementBlendMixQuit calls
    /// StopAllCoroutines only when this is set.
    /// </summary>
    private bool m_MovementAnimBlendingRuns             = false;
    /// <summary>
    /// Set each frame by the blend loop: under 0.5 units from the destination when running, under
    /// 0.25 when walking.
    /// </summary>
    private bool m_IsNearDest                           = false;
    /// <summary>
    /// Written by both SetCheckForEnemyPeekAnim overloads and played by PlayCheckForEnemyPeek; it
    /// stays null until one of them runs.
    /// </summary>
    private string m_CheckForEnemyPeekAnimation         = null;
    private bool m_ForcedPeekAnimActive                 = false;
    /// <summary>
    /// Spine bone found in Awake; EnableSpineShootingCorrection records its local x angle in
    /// m_SpineCorrInitAngle as the value to return to.
    /// </summary>
    private Transform m_SpineCorrTrans                  = null;
    private bool m_SpineCorrActive                      = false;
    private float m_SpineCorrInitAngle                  = 0f;
    /// <summary>
    /// Polled only by UpdateMoveAnimationBlend, which freezes the walk and run clip speeds while it
    /// is true.
    /// </summary>
    private bool    m_AnimationPaused                   = false;
    /// <summary>
    /// When false, the next PlayStepSound event is swallowed and the flag turns true, so exactly
    /// one step sound is skipped.
    /// </summary>
    private bool    m_PlayFirstStepSound                = false;
    /// <summary>
    /// Stored by SetReturnFromIncapAnim and handed back by GetReturnFromIncapAnim; no other method
    /// reads it.
    /// </summary>
    private string  m_ReturnFromIncapAnimation          = null;

    static string[] m_EnvelopeIdleAnims = 
    { 
        "duckAware", "idleAware", 
        "duckAware", "idleAware", 
        "duckAware", "duckAware", 
    };

    /// <summary>
    /// The setup coroutine is started before the component is disabled; a disabled behaviour still
    /// runs its coroutines, so StoreComponentPtrs finishes anyway.
    /// </summary>
    private void Awake()
    {
        StartCoroutine(StoreComponentPtrs());
        m_SpineCorrTrans = transform.FindChild("Hips/Spine");
        enabled = false;
    }

    /// <summary>
    /// Clears both static flags so that the next InitAnimations call per tag adds the step-sound
    /// events again.
    /// </summary>
    public static void ResetStaticVars()
    {
        s_AnimEventsOperatorInited = false;
        s_AnimEventsTerroristInited = false;
    }

	/// <summary>
	/// Waits one fixed-update step before looking up components. Until it resumes, m_NavMeshAgent,
	/// m_CCharacter and m_CCharMovement are null, so movement, peek or grenade calls made earlier
	/// would hit null references.
	/// </summary>
	IEnumerator StoreComponentPtrs()
	{
		yield return new WaitForFixedUpdate();

	    m_NavMeshAgent = GetComponent<NavMeshAgent>();
        if (m_NavMeshAgent == null)
        {
            Debug.LogError("Character " + gameObject.name + " has no NavMeshAgent component");
        }

        m_CCharacter = gameObject.GetComponent<CCharacter>();
        m_CCharMovement = gameObject.GetComponent<CCharMovement>();
        // The upper spine bone that ReturnFromJerk offsets for shot and hit jerks.
        m_BodyShakeTransform = transform.Find("Hips/Spine/Spine1");

        // Outside playable levels the shooting table keeps default entries with null states, and
        // no step events are added.
        if (CLevelInit.IsPlayableLvl())
            InitAnimations();
	}

    /// <summary>
    /// Enabling records the spine's current x angle as the return target and starts the tilt
    /// coroutine. Disabling only clears the flag, and the running coroutine then eases the bone
    /// back.
    /// </summary>
    public void EnableSpineShootingCorrection(bool enable)
    {
        if (enable)
        {
            m_SpineCorrInitAngle = m_SpineCorrTrans.localEulerAngles.x;
            m_SpineCorrActive = true;
            StartCoroutine(EnableSpineShootingCorr());
        }
        else
        {
            m_SpineCorrActive = false;
        }
    }

    /// <summary>
    /// Phase one runs while the flag is set: i grows by 2 per second, and Lerp clamps it at 1, so
    /// the spine reaches -3 degrees after 0.5 s and is held there each frame. At 60 fps, i rises
    /// about 0.033 per frame and reaches 1 in about 15 frames. Phase two runs after the flag clears
    /// and eases back to the recorded angle over 1 s.
    /// </summary>
    private IEnumerator EnableSpineShootingCorr()
    {
        float finalXCorr = -3.0f;
        float i = 0.0f;
        while (m_SpineCorrActive)
        {
            Vector3 rot = m_SpineCorrTrans.localEulerAngles;
            i += Time.deltaTime * 2.0f;
            rot.x = Mathf.Lerp(m_SpineCorrInitAngle, finalXCorr, i);
            m_SpineCorrTrans.localEulerAngles = rot;
            yield return 0;
        }
        // The return always lerps from finalXCorr, whatever angle phase one had reached.
        i = 0.0f;
        while (i <= 1.0f)
        {
            Vector3 rot = m_SpineCorrTrans.localEulerAngles;
            i += Time.deltaTime * 1.0f;
            rot.x = Mathf.Lerp(finalXCorr, m_SpineCorrInitAngle, i);
            m_SpineCorrTrans.localEulerAngles = rot;
            yield return 0;
        }
    }

    /// <summary>
    /// Stops a running blend before starting a new one. Only one blend loop then runs, because
    /// ForceMovementBlendMixQuit ends every coroutine on this behaviour when a blend was active.
    /// </summary>
    public void InitMovementBlendMix(bool useSlowRun = false)
    {
        ForceMovementBlendMixQuit();
        StartCoroutine(UpdateMoveAnimationBlend(useSlowRun));
    }

    /// <summary>
    /// Unity's StopCoroutine(string) only stops coroutines started with the string overload, so
    /// both jerk methods start ReturnFromJerk by name to cancel the previous jerk. A shot jerk is a
    /// -2 degree x offset.
    /// </summary>
    public void ShowShootJerk()
    {
        StopCoroutine("ReturnFromJerk");
        StartCoroutine("ReturnFromJerk", new Vector3(-2.0f, 0f, 0f));
    }

    /// <summary>
    /// Takes the hit direction's horizontal perpendicular (z, 0, -x), which is the direction turned
    /// 90 degrees about Y, scales it to 25, and converts it to local space for use as an euler
    /// offset. For example, a hit along world (1,0,0) gives a world offset of (0,0,-25) before the
    /// conversion.
    /// </summary>
    public void ShowHitJerk(Vector3 hitDirection)
    {
        StopCoroutine("ReturnFromJerk");

        Vector3 hDir = hitDirection.normalized;
        Vector3 horizontalDir = new Vector3(hDir.z, 0f, -hDir.x) * 25.0f;
        Vector3 localHorizontalDir = transform.InverseTransformDirection(horizontalDir);

        StartCoroutine("ReturnFromJerk", localHorizontalDir);
    }

    /// <summary>
    /// Moves the offset linearly toward zero at 50 degrees per second, adding it to the angles
    /// captured at the start. A 25-degree hit jerk therefore fades in 0.5 s, and the 2-degree shot
    /// jerk in 0.04 s.
    /// </summary>
    private IEnumerator ReturnFromJerk(Vector3 jerkDelta)
    {
        Vector3 initRot = m_BodyShakeTransform.localEulerAngles;
        while (jerkDelta != Vector3.zero)
        {
            jerkDelta = Vector3.MoveTowards(jerkDelta, Vector3.zero, Time.deltaTime * 50.0f);
            m_BodyShakeTransform.localEulerAngles = initRot + jerkDelta;
            yield return 0;
        }
    }

    /// <summary>
    /// StopAllCoroutines ends every coroutine on this behaviour, not only the blend loop: jerks,
    /// spine correction and the aiming coroutines stop too.
    /// </summary>
    public void ForceMovementBlendMixQuit()
    {
        if (m_MovementAnimBlendingRuns)
        {
            m_MovementAnimBlendingRuns = false;
            StopAllCoroutines();
        }
    }

	/// <summary>
	/// Only the standing corner types get corner idle clips; both duck corners, middle stand and
	/// every other type fall back to the crouch idle. cover_env is dereferenced without a check,
	/// and chr, which may be null, is passed straight to CCharAnimDefs.
	/// </summary>
	public static string GetAnimNameForCoverEnv(CCoverEnvelope cover_env, CCharacter chr = null)
	{
		string result = string.Empty;
		switch (cover_env.m_CoverType)
		{
			case ECoverEnvelopeType.CET_LEFTCORNER_DUCK:
                case ECoverEnvelopeType.CET_RIGHTCORNER_DUCK: 
                result = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_CROUCH, chr); 
                break;

			case ECoverEnvelopeType.CET_LEFTCORNER_STAND:  
                result = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_AT_LEFT_CORNER, chr); 
                break;

			case ECoverEnvelopeType.CET_RIGHTCORNER_STAND: 
                result = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_AT_RIGHT_CORNER, chr);
                break;

            case ECoverEnvelopeType.CET_MIDDLE_STAND:     
                result = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_CROUCH, chr);
                break;

			default:                                       
                result = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_CROUCH, chr);
                break;
		}

		return result;
	}

    /// <summary>
    /// Plays whatever name a SetCheckForEnemyPeekAnim overload last stored, stopping all other
    /// clips after a 0.45 s crossfade.
    /// </summary>
    public void PlayCheckForEnemyPeek()
	{
        animation.CrossFade(m_CheckForEnemyPeekAnimation, 0.45f, PlayMode.StopAll);
	}

    public void PlayDeadAnim()
    {
        animation.CrossFade("dead", 0.45f, PlayMode.StopAll);
    }

    /// <summary>
    /// Takes effect at the blend loop's next pause check, after its per-frame yield.
    /// </summary>
    public void PauseAnimation(bool pause)
    {
        m_AnimationPaused = pause;
    }

    /// <summary>
    /// Each frame, scales the run and walk clips by agent speed over a reference speed: 5 for a
    /// normal run, 7 for a fast run, 2.1 for an impaired run, 0.9 for walking. For example, 2.5 m/s
    /// plays the normal run at 0.5x, and 0.45 m/s plays the walk at 0.5x. The loop then crossfades
    /// to run, walk or the destination idle.
    /// </summary>
    IEnumerator UpdateMoveAnimationBlend(bool useSlowRunSpeed = false)
    {
        float walkAnimationSpeed    = 0.9f;
        float runAnimationSpeed     = 5.0f;
        float dist_to_dest          = float.PositiveInfinity;
        float runSpeedTreshold      = 1.0f;
        bool stopSoundPlayed        = false;

        ECharMoveType move_type = ECharMoveType.MOVE_WALK;

        string runAnimName = string.Empty;
        string walkAnimName = string.Empty;

        // Starting a new blend clears any pause left over from an earlier movement.
        m_AnimationPaused = false;

        walkAnimName = CCharAnimDefs.GetAnimName(ECharAnimations.WALK, m_CCharacter);

        // Impairment is checked before awareness; an impaired character always uses the impaired
        // run at reference speed 2.1, whether or not it is aware.
        if (m_CCharMovement.m_IsImpaired)
        {
            runAnimName = CCharAnimDefs.GetAnimName(ECharAnimations.RUN_IMPAIRED, m_CCharacter);
            runAnimationSpeed = 2.1f;
        }
        else if (m_CCharacter.IsAwareOfEnemy())
        {
            if (useSlowRunSpeed)
            {
                runAnimName = CCharAnimDefs.GetAnimName(ECharAnimations.RUN_SLOW, m_CCharacter);
            }
            else
            {
                runAnimName = CCharAnimDefs.GetAnimName(ECharAnimations.RUN_FAST, m_CCharacter);
                runAnimationSpeed = 7.0f;
            }
        }
        else
        {
            runAnimName = CCharAnimDefs.GetAnimName(ECharAnimations.RUN, m_CCharacter);    
        }

        m_MovementAnimBlendingRuns 	= true;
        // When the move starts in run mode, the flag is set false so that the first step-sound
        // event is swallowed. In any other mode the first step sounds.
        m_PlayFirstStepSound = (m_CCharMovement.GetMoveType() == ECharMoveType.MOVE_RUN ? false : true);
		
        while (true)
        {
            float speed = m_NavMeshAgent.velocity.magnitude;
            move_type = m_CCharMovement.GetMoveType();
            dist_to_dest = m_CCharMovement.GetDistanceToDestination();

            if (move_type == ECharMoveType.MOVE_RUN)
                m_IsNearDest = (dist_to_dest < 0.5f);
            else
                m_IsNearDest = (dist_to_dest < 0.25f);

            animation[runAnimName].speed = speed / runAnimationSpeed;
            animation[walkAnimName].speed = speed / walkAnimationSpeed;

            if (!m_IsNearDest)
            {
                // The run clip needs both run mode and a speed of at least 1; a slow agent in run
                // mode, for example while accelerating, shows the walk clip.
                if (speed >= runSpeedTreshold && move_type == ECharMoveType.MOVE_RUN)
                {
                    animation.CrossFade(runAnimName, 0.25f, PlayMode.StopAll);
                }
                else
                {
                    animation.CrossFade(walkAnimName, 0.25f, PlayMode.StopAll);
                }
            }
            else
            {
                // The stop sound plays once per blend, and only for the active character's
                // GameObject.
                if (!stopSoundPlayed && CCharacterManager.GetActiveCharGO() == gameObject)
                {
                    stopSoundPlayed = true;
                    CGameSounds.PlayGameSound(EGameSounds.CHAR_MOVE_END, gameObject);
                }
                // The destination idle comes from CCharMovement and uses a longer 0.75 s fade.
                // Clearing the step flag here swallows the next step event.
                animation.CrossFade(m_CCharMovement.GetIdleAnimAtDestPos(), 0.75f, PlayMode.StopAll);
                m_PlayFirstStepSound = false;
            }
            
            yield return null;

            // Checked after the yield, using the distance read before it. The loop ends when
            // movement stops or that distance is at most 0.001, and only this exit clears
            // m_MovementAnimBlendingRuns, apart from ForceMovementBlendMixQuit.
            if (dist_to_dest <= 0.001f || !m_CCharMovement.IsMoving())
                break;

            // Saves the current walk and run speeds, sets both to zero, waits until the pause
            // clears, then restores them. The destination idle clip is not frozen.
            if (m_AnimationPaused)
            {
                float runAnimSpeed = animation[runAnimName].speed;
                float walkAnimSpeed = animation[walkAnimName].speed;
                animation[runAnimName].speed = 0.0f;
                animation[walkAnimName].speed = 0.0f;
                while (m_AnimationPaused)
                {
                    yield return null;
                }
                animation[runAnimName].speed = runAnimSpeed;
                animation[walkAnimName].speed = walkAnimSpeed;
            }
        }

        m_MovementAnimBlendingRuns 	= false;
    }

    public void SetCheckForEnemyPeekAnim(string anim_name)
    {
        m_CheckForEnemyPeekAnimation = anim_name;
    }

    public string GetCheckForEnemyPeekAnim()
    {
        return m_CheckForEnemyPeekAnimation;
    }

    /// <summary>
    /// Chooses the peek clip for the current cover and direction, stores it and returns it. With no
    /// cover it stores an empty string. Duck covers peek over the obstacle on the given side;
    /// standing corners peek around the corner on the given side; any other direction gives an
    /// empty string. Middle stand uses the crouch idle.
    /// </summary>
    public string SetCheckForEnemyPeekAnim(ECoverDirection direction)
    {
        bool forceAnimPose = false;

        CCoverEnvelope cover_env = m_CCharMovement.GetCurrCoverEnv();
        if (cover_env == null)
        {
            m_CheckForEnemyPeekAnimation = string.Empty;
            return m_CheckForEnemyPeekAnimation;
        }

        ECoverEnvelopeType envelopeType = cover_env.GetEnvelopeType();
        switch (envelopeType)
        {
            case ECoverEnvelopeType.CET_LEFTCORNER_DUCK:    // intentional fall through
            case ECoverEnvelopeType.CET_RIGHTCORNER_DUCK:
            case ECoverEnvelopeType.CET_MIDDLE_DUCK:       

                if (direction == ECoverDirection.EMODLeft)
                {
                    m_CheckForEnemyPeekAnimation = CCharAnimDefs.GetAnimName(ECharAnimations.PEEK_OVER_OBSTACLE_LEFT, m_CCharacter);
                    forceAnimPose = false;
                    break;
                }

                if (direction == ECoverDirection.EMODRight)
                {
                    m_CheckForEnemyPeekAnimation = CCharAnimDefs.GetAnimName(ECharAnimations.PEEK_OVER_OBSTACLE_RIGHT, m_CCharacter);
                    forceAnimPose = false;
                    break;
                }
                m_CheckForEnemyPeekAnimation = string.Empty;
                break;

            case ECoverEnvelopeType.CET_LEFTCORNER_STAND:
            case ECoverEnvelopeType.CET_RIGHTCORNER_STAND:

                if (direction == ECoverDirection.EMODLeft)
                {
                    m_CheckForEnemyPeekAnimation = CCharAnimDefs.GetAnimName(ECharAnimations.PEEK_AROUND_CORNER_LEFT, m_CCharacter);
                    forceAnimPose = false;
                    break;
                }

                if (direction == ECoverDirection.EMODRight)
                {
                    m_CheckForEnemyPeekAnimation = CCharAnimDefs.GetAnimName(ECharAnimations.PEEK_AROUND_CORNER_RIGHT, m_CCharacter);
                    forceAnimPose = false;
                    break;
                }

                m_CheckForEnemyPeekAnimation = string.Empty;
                break;

            case ECoverEnvelopeType.CET_MIDDLE_STAND:
                m_CheckForEnemyPeekAnimation = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_CROUCH, m_CCharacter);
                forceAnimPose = false;
                break;

            default:
                m_CheckForEnemyPeekAnimation = string.Empty;
                forceAnimPose = false;
                break;
        }

        if (forceAnimPose)
        {
            if (m_CheckForEnemyPeekAnimation != string.Empty && m_ForcedPeekAnimActive == false)
            {
                ForceCharacterAnimPose(m_CheckForEnemyPeekAnimation);
                m_ForcedPeekAnimActive = true;
            }
            else if (m_CheckForEnemyPeekAnimation == string.Empty && m_ForcedPeekAnimActive == true)
            {
                m_ForcedPeekAnimActive = false;
                if (envelopeType == ECoverEnvelopeType.CET_MIDDLE_DUCK)
                    animation.Play(CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_CROUCH, m_CCharacter));
                else
                    animation.Play(CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_STAND, m_CCharacter));
            }
        }

        // The returned string is also kept for PlayCheckForEnemyPeek and GetCheckForEnemyPeekAnim.
        return m_CheckForEnemyPeekAnimation;
    }

	/// <summary>
	/// Corner covers choose their peek side from the envelope type and ignore coverDirection. Only
	/// middle duck uses the direction, and Front or any other value gives the crouch idle there. An
	/// envelope that converts to false yields an empty string.
	/// </summary>
	public static string GetCoverEnvelopeAnim(CCoverEnvelope envelope, ECoverDirection coverDirection, CCharacter chr = null)
	{
		string result = string.Empty;
		if (!envelope)
            return result;

		switch (envelope.m_CoverType)
		{
			case ECoverEnvelopeType.CET_LEFTCORNER_STAND:  
                result = CCharAnimDefs.GetAnimName(ECharAnimations.PEEK_AROUND_CORNER_LEFT, chr);
                break;

			case ECoverEnvelopeType.CET_RIGHTCORNER_STAND:
                result = CCharAnimDefs.GetAnimName(ECharAnimations.PEEK_AROUND_CORNER_RIGHT, chr);
                break;

			case ECoverEnvelopeType.CET_LEFTCORNER_DUCK:
                result = CCharAnimDefs.GetAnimName(ECharAnimations.PEEK_OVER_OBSTACLE_LEFT, chr);
                break;

			case ECoverEnvelopeType.CET_RIGHTCORNER_DUCK:
                result = CCharAnimDefs.GetAnimName(ECharAnimations.PEEK_OVER_OBSTACLE_RIGHT, chr);
                break;

			case ECoverEnvelopeType.CET_MIDDLE_DUCK:
                if (coverDirection == ECoverDirection.EMODLeft)
                    result = CCharAnimDefs.GetAnimName(ECharAnimations.PEEK_OVER_OBSTACLE_LEFT, chr);
                else if(coverDirection == ECoverDirection.EMODRight)
                    result = CCharAnimDefs.GetAnimName(ECharAnimations.PEEK_OVER_OBSTACLE_RIGHT, chr);
                else
                   result = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_CROUCH, chr);
                break;

			case ECoverEnvelopeType.CET_MIDDLE_STAND:        
                result = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_CROUCH, chr);
                break;

			default:                                       
                result = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_CROUCH, chr); 
                break;
		}

		return result;
	}

    /// <summary>
    /// idx 0 selects EXT1, 1 selects EXT2, and any other value, including negatives, selects EXT3.
    /// Without an envelope the choice depends on posture, then awareness, then character type:
    /// terrorists use the plain set and everyone else the _OP set. With an envelope only the cover
    /// type and character type matter; is_standing and is_aware_of_enemy are ignored.
    /// </summary>
    public static string GetIdleExtAnim(bool is_standing, int idx, CCoverEnvelope envelope, ECharType charType, bool is_aware_of_enemy, CCharacter chr)
    {
        string result = string.Empty;

        if (!envelope)
        {
            if (!is_standing)
            {
                if (idx == 0)
                    result = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_CROUCH_EXT1, chr);
                else if (idx == 1)
                    result = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_CROUCH_EXT2, chr);
                else
                    result = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_CROUCH_EXT3, chr);
            }
            else
            {
                if (is_aware_of_enemy)
                {
                    if (idx == 0)
                        result = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_STAND_AWARE_EXT1, chr);
                    else if (idx == 1)
                        result = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_STAND_AWARE_EXT2, chr);
                    else
                        result = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_STAND_AWARE_EXT3, chr);
                }
                else
                {
                    if (charType == ECharType.CT_TERRORIST)
                    {
                        if (idx == 0)
                            result = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_STAND_EXT1, chr);
                        else if (idx == 1)
                            result = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_STAND_EXT2, chr);
                        else
                            result = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_STAND_EXT3, chr);
                    }
                    else
                    {
                        if (idx == 0)
                            result = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_STAND_EXT1_OP, chr);
                        else if (idx == 1)
                            result = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_STAND_EXT2_OP, chr);
                        else
                            result = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_STAND_EXT3_OP, chr);
                    }
                }
            }
        }
        else
        {
            switch (envelope.m_CoverType)
            {
                case ECoverEnvelopeType.CET_LEFTCORNER_DUCK: // intentional fall through
                case ECoverEnvelopeType.CET_RIGHTCORNER_DUCK:
                case ECoverEnvelopeType.CET_MIDDLE_DUCK: 

                    if (idx == 0)
                        result = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_CROUCH_EXT1, chr);
                    else if (idx == 1)
                        result = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_CROUCH_EXT2, chr);
                    else
                        result = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_CROUCH_EXT3, chr);
                    break;

                case ECoverEnvelopeType.CET_LEFTCORNER_STAND:

                    if (idx == 0)
                        result = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_AT_LEFT_CORNER_EXT1, chr);
                    else if (idx == 1)
                        result = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_AT_LEFT_CORNER_EXT2, chr);
                    else
                        result = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_AT_LEFT_CORNER_EXT3, chr);
                    break;

                case ECoverEnvelopeType.CET_RIGHTCORNER_STAND:

                    if (idx == 0)
                        result = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_AT_RIGHT_CORNER_EXT1, chr);
                    else if (idx == 1)
                        result = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_AT_RIGHT_CORNER_EXT2, chr);
                    else
                        result = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_AT_RIGHT_CORNER_EXT3, chr);
                    break;

                case ECoverEnvelopeType.CET_MIDDLE_STAND:

                    if (charType == ECharType.CT_TERRORIST)
                    {
                        if (idx == 0)
                            result = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_STAND_EXT1, chr);
                        else if (idx == 1)
                            result = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_STAND_EXT2, chr);
                        else
                            result = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_STAND_EXT3, chr);
                    }
                    else
                    {
                        if (idx == 0)
                            result = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_STAND_EXT1_OP, chr);
                        else if (idx == 1)
                            result = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_STAND_EXT2_OP, chr);
                        else
                            result = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_STAND_EXT3_OP, chr);
                    }
                    break;

                default:
                    // Unlisted cover types return IDLE_STAND_EXT1 for every idx and character
                    // type.
                    result = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_STAND_EXT1, chr);
                    break;
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the grenade clip name and fills the timing outputs. Defaults are a 1.3 s throw, left
    /// hand, speed 1 and weapon shown. A target closer than 4 units selects the short variant where
    /// one exists. When the cover needs no peek toward the target, envelope is set to null through
    /// ref and the uncovered standing or crouch throw is used.
    /// </summary>
    public string GetThrowGrenadeAnim(ref CCoverEnvelope envelope, Vector3 position, out float throw_time, out bool uses_right_hand, out float anim_speed_adjust, out bool hide_weapon, CCharacter chr)
    {
        throw_time = 1.3f;
        uses_right_hand = false;
        anim_speed_adjust = 1.0f;
        hide_weapon = false;
        string result = string.Empty;

        // is_well_a is true when the target is under 4 units from this character.
        bool is_well_a = (Vector3.Distance(position, gameObject.transform.position) < 4.0f);

        if (envelope)
        {
            Quaternion direction = Quaternion.identity;
            EShootAnimType animType;
            // NeedPeekForShooting receives the vector from this character to the target and
            // reports which peek animation type would be needed.
            var use_cover_throw_anim = envelope.NeedPeekForShooting(m_CCharacter, position - gameObject.transform.position, out animType, out direction);

            UnityEngine.Debug.Log("use_cover_throw_anim " + use_cover_throw_anim);

            if (use_cover_throw_anim)
            {
                // For animTypes without a case here, the result stays empty. The envelope is kept,
                // so the uncovered block below is skipped and an empty name is returned with the
                // default timing.
                switch (animType)
                {
                    case EShootAnimType.AroundCornerLeft:
                    case EShootAnimType.AroundCornerLeftDuck:
                        if (is_well_a)
                        {
                            anim_speed_adjust = 1.3f;
                            throw_time = 1.0f;

                            uses_right_hand = false;
                            result = CCharAnimDefs.GetAnimName(ECharAnimations.GRENADE_THROW_AROUND_CORNER_LEFT_SHORT, chr);
                        }
                        else
                        {
                            anim_speed_adjust = 1.3f;
                            throw_time = 1.6f;

                            uses_right_hand = false;
                            result = CCharAnimDefs.GetAnimName(ECharAnimations.GRENADE_THROW_AROUND_CORNER_LEFT_LONG, chr);
                        }
                        break;

                    case EShootAnimType.AroundCornerRight:
                    case EShootAnimType.AroundCornerRightDuck:
                        if (is_well_a)
                        {
                            anim_speed_adjust = 1.1f;
                            throw_time = 1.2f;

                            uses_right_hand = true;
                            hide_weapon = true;
                            result = CCharAnimDefs.GetAnimName(ECharAnimations.GRENADE_THROW_AROUND_CORNER_RIGHT_SHORT, chr);
                        }
                        else
                        {
                            anim_speed_adjust = 1.3f;
                            throw_time = 1.3f;

                            uses_right_hand = true;
                            hide_weapon = true;
                            result = CCharAnimDefs.GetAnimName(ECharAnimations.GRENADE_THROW_AROUND_CORNER_RIGHT_LONG, chr);
                        }
                        break;

                    // Over-obstacle-left uses the same clip for both distances and keeps the
                    // default timing and left hand.
                    case EShootAnimType.OverObstacleLeft:
                        if (is_well_a)
                        {
                            result = CCharAnimDefs.GetAnimName(ECharAnimations.GRENADE_THROW_OVER_OBSTACLE_LEFT, chr);
                        }
                        else
                        {
                            result = CCharAnimDefs.GetAnimName(ECharAnimations.GRENADE_THROW_OVER_OBSTACLE_LEFT, chr);
                        }
                        break;

                    case EShootAnimType.OverObstacleRight:
                        anim_speed_adjust = 1.3f;
                        throw_time = 1.5f;
                        uses_right_hand = true;

                        if (is_well_a)
                        {
                            result = CCharAnimDefs.GetAnimName(ECharAnimations.GRENADE_THROW_OVER_OBSTACLE_RIGHT, chr);
                        }
                        else
                        {
                            result = CCharAnimDefs.GetAnimName(ECharAnimations.GRENADE_THROW_OVER_OBSTACLE_RIGHT, chr);
                        }
                        break;
                }
            }
            else
            {
                // Writes through the ref, so the caller also sees that the throw is not made from
                // cover.
                envelope = null;
            }
        }

        if (!envelope)
        {
            // Standing without cover throws right-handed with the weapon hidden, at the default
            // 1.3 s and speed 1.
            if (m_CCharMovement.IsStanding())
            {
                uses_right_hand = true;
                hide_weapon = true;
                result = CCharAnimDefs.GetAnimName(ECharAnimations.GRENADE_THROW_STAND, chr);
            }
            else //DUCK
            {
                if (is_well_a)
                {
                    anim_speed_adjust = 1.3f;
                    throw_time = 1.3f;

                    uses_right_hand = false;
                    result = CCharAnimDefs.GetAnimName(ECharAnimations.GRENADE_THROW_CROUCH_SHORT, chr);
                }
                else
                {
                    anim_speed_adjust = 1.3f;
                    throw_time = 1.5f;

                    uses_right_hand = true;
                    hide_weapon = true;
                    result = CCharAnimDefs.GetAnimName(ECharAnimations.GRENADE_THROW_CROUCH_LONG, chr);
                }
            }
        }

        // Converts the clip-time release moment into real time at the adjusted speed. For example,
        // a long crouch throw gives 1.5 / 1.3 ≈ 1.15 s, and a short corner-left throw gives 1.0 /
        // 1.3 ≈ 0.77 s.
        throw_time = throw_time / anim_speed_adjust;

        return result;
    }

    public void SetReturnFromIncapAnim(string anim)
    {
        m_ReturnFromIncapAnimation = anim;
    }

    public string GetReturnFromIncapAnim()
    {
        return m_ReturnFromIncapAnimation;
    }

    /// <summary>
    /// Plays the clip, jumps to 1 s into it and sets its speed to 0, leaving the character frozen
    /// in that pose until another clip takes over.
    /// </summary>
    void ForceCharacterAnimPose(string anim)
    {
        animation.Play(anim);
        AnimationState animState = animation[anim];
        animState.time = 1.0f;
        animState.speed = 0.0f;
    }

    /// <summary>
    /// The table entry is a struct copy, but its AnimationState fields are references, so setting
    /// the speed changes the live clip. StopSameLayer leaves the aim layers alone. The wait is the
    /// clip length clamped to 0.75..1 s and divided by speed: a 1.4 s clip at speed 1 waits 1.0 s,
    /// and a 0.5 s clip at speed 2 waits 0.375 s.
    /// </summary>
    public IEnumerator PlayShootingAnimation(EShootAnimType type, Quaternion direction, float speed = 1.0f)
    {
        TShootingAnimations anims = m_ShootingAnimations[(int)type];

        anims.ShootAnim.speed = speed;
        float shootAnimLength = anims.ShootAnim.length;
        shootAnimLength = Mathf.Clamp(shootAnimLength, 0.75f, 1.0f);
        animation.CrossFade(anims.ShootAnim.name, 0.3f, PlayMode.StopSameLayer);

        if (type == EShootAnimType.NormalStand || type == EShootAnimType.NormalDuck)
        {
            yield return new WaitForSeconds(shootAnimLength / speed);
        }
        else
        {
            // Euler angles come back in 0..360; subtracting 360 above 180 gives a signed angle, so
            // 300 degrees becomes -60.
            float leftRightAngle = direction.eulerAngles.y;

            if (leftRightAngle > 180.0f)
                leftRightAngle -= 360.0f;

            float upDownAngle = direction.eulerAngles.x;
            if (upDownAngle > 180.0f)
                upDownAngle -= 360.0f;

            // A positive yaw selects the Right clip and a positive pitch selects Down; zero
            // selects Left or Up.
            AnimationState leftRightAnim = (leftRightAngle > 0.0f) ? anims.Right : anims.Left;
            AnimationState upDownAnim = (upDownAngle > 0.0f) ? anims.Down : anims.Up;

            // Full aim offset is reached at 45 degrees of yaw or 30 degrees of pitch. For example,
            // -60 degrees of yaw gives Left at 1.0, and 15 degrees of pitch gives Down at 0.5.
            float leftRightAnimFactor = Mathf.Abs(leftRightAngle) / 45.0f;
            if (leftRightAnimFactor > 1.0f)
                leftRightAnimFactor = 1.0f;

            float upDownAnimFactor = Mathf.Abs(upDownAngle) / 30.0f;
            if (upDownAnimFactor > 1.0f)
                upDownAnimFactor = 1.0f;

            StartCoroutine(PlayAimingAnimation(leftRightAnim, leftRightAnimFactor));
            StartCoroutine(PlayAimingAnimation(upDownAnim, upDownAnimFactor));
            // The fade starts at FireTime + 0.5 s, which is 2.25 s for every configured type, so
            // it can still be pending when this coroutine's own wait ends.
            StartCoroutine(FadeoutAimingAnimations(leftRightAnim, upDownAnim, anims.FireTime));

            yield return new WaitForSeconds(shootAnimLength / speed);
        }
    }

    /// <summary>
    /// Plays the aim clip from its start for length × factor seconds, then freezes it at that
    /// normalized time. The held additive pose is therefore that fraction of the full offset, and
    /// ClampForever keeps it after the clip's end.
    /// </summary>
    private IEnumerator PlayAimingAnimation(AnimationState anim, float factor)
    {
        anim.speed = 1.0f;
        anim.time = 0.0f;
        animation.Play(anim.name, PlayMode.StopSameLayer);
        yield return new WaitForSeconds(anim.length * factor);
        anim.speed = 0.0f;
        anim.normalizedTime = factor;
    }

    /// <summary>
    /// Blends both aim clips to weight 0 over 0.3 s once the shot has fired; the shoot clip itself
    /// is untouched.
    /// </summary>
    private IEnumerator FadeoutAimingAnimations(AnimationState anim1, AnimationState anim2, float fireTime)
    {
        yield return new WaitForSeconds(fireTime + 0.5f);
        animation.Blend(anim1.name, 0.0f, 0.3f);
        animation.Blend(anim2.name, 0.0f, 0.3f);
    }

    /// <summary>
    /// Returns 1.75 for every type set up by the init methods; an unconfigured entry returns 0.
    /// </summary>
    public float GetShootingFireTime(EShootAnimType type)
    {
        return m_ShootingAnimations[(int)type].FireTime;
    }

    public EShootAnimType GetNormalShootAnim()
    {
        if (m_CCharMovement.IsStanding())
            return EShootAnimType.NormalStand;

        return EShootAnimType.NormalDuck;
    }

    /// <summary>
    /// Front maps to the normal shot and the sides map to the side peeks, with standing deciding
    /// between around-corner and over-obstacle. Any other direction returns UNKNOWN.
    /// </summary>
    public EShootAnimType GetPeekShootAnim(ECoverDirection coverDir)
    {
        switch(coverDir)
        {
            case ECoverDirection.EMODFront:

                if (m_CCharMovement.IsStanding())
                    return EShootAnimType.NormalStand;
                return EShootAnimType.NormalDuck;

            case ECoverDirection.EMODLeft:

                if (m_CCharMovement.IsStanding())
                    return EShootAnimType.AroundCornerLeft;
                return EShootAnimType.OverObstacleLeft;

            case ECoverDirection.EMODRight:

                if (m_CCharMovement.IsStanding())
                    return EShootAnimType.AroundCornerRight;
                return EShootAnimType.OverObstacleRight;

            default:
                return EShootAnimType.UNKNOWN;
        }
    }

    /// <summary>
    /// Target of the PlayStepSound animation events. It does nothing while game sounds are
    /// disabled. Otherwise it swallows one event when m_PlayFirstStepSound is false, and plays a
    /// step sound on every later event.
    /// </summary>
    private void PlayStepSound(AnimationEvent animEvent)
    {
        if (!CGameSounds.AreSoundsEnabled())    
            return;

        if (m_PlayFirstStepSound == false)
        {
            m_PlayFirstStepSound = true;
            return;
        }
        CStepSound.Play(gameObject);
    }

    /// <summary>
    /// Chosen by GameObject tag: the shooting table is built for every instance, but the step
    /// events only for the first instance of each tag, through the static flags. Any other tag
    /// leaves the table empty.
    /// </summary>
    public void InitAnimations()
    {
        if (tag == "CharacterOperator")
        {
            InitOperatorShootingAnimations(m_CCharacter);
            if (!s_AnimEventsOperatorInited)
            {
                InitOperatorAnimEvents();
                s_AnimEventsOperatorInited = true;
            }
        }
        if (tag == "CharacterTerrorist")
        {
            InitTerroristShootingAnimations(m_CCharacter);
            if (!s_AnimEventsTerroristInited)
            {
                InitTerroristAnimEvents();
                s_AnimEventsTerroristInited = true;
            }
        }
    }

    /// <summary>
    /// Stores AnimationState references, not copies, and configures each named aim clip once. Each
    /// gets its layer, additive blending so it offsets the shoot pose, ClampForever so it holds its
    /// last frame, and weight 1. An empty name leaves that aim clip null.
    /// </summary>
    private void SetupShootingAnimations(EShootAnimType type, string shootAnimName, 
        string leftAnimName, string rightAnimName, string upAnimName, string downAnimName,
        float fireTime)
    {
        TShootingAnimations anims = new TShootingAnimations();
        anims.ShootAnim = animation[shootAnimName];
        anims.FireTime = fireTime;

        if (leftAnimName != string.Empty)
        {
            anims.Left = animation[leftAnimName];
            anims.Left.layer = c_AimingLeftRightAnimLayer;
            anims.Left.blendMode = AnimationBlendMode.Additive;
            anims.Left.wrapMode = WrapMode.ClampForever;
            anims.Left.weight = 1.0f;
        }
        if (rightAnimName != string.Empty)
        {
            anims.Right = animation[rightAnimName];
            anims.Right.layer = c_AimingLeftRightAnimLayer;
            anims.Right.blendMode = AnimationBlendMode.Additive;
            anims.Right.wrapMode = WrapMode.ClampForever;
            anims.Right.weight = 1.0f;
        }
        if (upAnimName != string.Empty)
        {
            anims.Up = animation[upAnimName];
            anims.Up.layer = c_AimingUpDownAnimLayer;
            anims.Up.blendMode = AnimationBlendMode.Additive;
            anims.Up.wrapMode = WrapMode.ClampForever;
            anims.Up.weight = 1.0f;
        }
        if (downAnimName != string.Empty)
        {
            anims.Down = animation[downAnimName];
            anims.Down.layer = c_AimingUpDownAnimLayer;
            anims.Down.blendMode = AnimationBlendMode.Additive;
            anims.Down.wrapMode = WrapMode.ClampForever;
            anims.Down.weight = 1.0f;
        }

        m_ShootingAnimations[(int)type] = anims;
    }

    /// <summary>
    /// Aim clip names are the shoot clip name plus _L, _R, _U or _D; for a shoot clip named X they
    /// would be X_L, X_R, X_U and X_D. Only the two normal types have no aim clips, and every entry
    /// gets FireTime 1.75.
    /// </summary>
    private void InitOperatorShootingAnimations(CCharacter chr)
    {
        string shootAnim = CCharAnimDefs.GetAnimName(ECharAnimations.SHOOT_STAND, chr);
        SetupShootingAnimations(EShootAnimType.NormalStand, 
            shootAnim, string.Empty, string.Empty, string.Empty, string.Empty, 1.75f);

        shootAnim = CCharAnimDefs.GetAnimName(ECharAnimations.SHOOT_CROUCH, chr);
        SetupShootingAnimations(EShootAnimType.NormalDuck,
            shootAnim, string.Empty, string.Empty, string.Empty, string.Empty, 1.75f);

        shootAnim = CCharAnimDefs.GetAnimName(ECharAnimations.SHOOT_OVER_OBSTACLE_LEFT, chr);
        SetupShootingAnimations(EShootAnimType.OverObstacleLeft, 
            shootAnim, shootAnim + "_L", shootAnim + "_R", shootAnim + "_U", shootAnim + "_D", 1.75f);

        shootAnim = CCharAnimDefs.GetAnimName(ECharAnimations.SHOOT_OVER_OBSTACLE_RIGHT, chr);
        SetupShootingAnimations(EShootAnimType.OverObstacleRight,
            shootAnim, shootAnim + "_L", shootAnim + "_R", shootAnim + "_U", shootAnim + "_D", 1.75f);

        shootAnim = CCharAnimDefs.GetAnimName(ECharAnimations.SHOOT_AROUND_CORNER_LEFT, chr);
        SetupShootingAnimations(EShootAnimType.AroundCornerLeft,
            shootAnim, shootAnim + "_L", shootAnim + "_R", shootAnim + "_U", shootAnim + "_D", 1.75f);

        shootAnim = CCharAnimDefs.GetAnimName(ECharAnimations.SHOOT_AROUND_CORNER_RIGHT, chr);
        SetupShootingAnimations(EShootAnimType.AroundCornerRight,
            shootAnim, shootAnim + "_L", shootAnim + "_R", shootAnim + "_U", shootAnim + "_D", 1.75f);

        shootAnim = CCharAnimDefs.GetAnimName(ECharAnimations.SHOOT_AROUND_CORNER_LEFT_DUCK, chr);
        SetupShootingAnimations(EShootAnimType.AroundCornerLeftDuck,
            shootAnim, shootAnim + "_L", shootAnim + "_R", shootAnim + "_U", shootAnim + "_D", 1.75f);

        shootAnim = CCharAnimDefs.GetAnimName(ECharAnimations.SHOOT_AROUND_CORNER_RIGHT_DUCK, chr);
        SetupShootingAnimations(EShootAnimType.AroundCornerRightDuck,
            shootAnim, shootAnim + "_L", shootAnim + "_R", shootAnim + "_U", shootAnim + "_D", 1.75f);
    }

    /// <summary>
    /// Builds the same eight entries, suffix rule and fire time as the operator version; any
    /// difference comes only from the names CCharAnimDefs returns for chr.
    /// </summary>
    private void InitTerroristShootingAnimations(CCharacter chr)
    {
        string shootAnim = CCharAnimDefs.GetAnimName(ECharAnimations.SHOOT_STAND, chr);
        SetupShootingAnimations(EShootAnimType.NormalStand,
            shootAnim, string.Empty, string.Empty, string.Empty, string.Empty, 1.75f);

        shootAnim = CCharAnimDefs.GetAnimName(ECharAnimations.SHOOT_CROUCH, chr);
        SetupShootingAnimations(EShootAnimType.NormalDuck,
            shootAnim, string.Empty, string.Empty, string.Empty, string.Empty, 1.75f);

        shootAnim = CCharAnimDefs.GetAnimName(ECharAnimations.SHOOT_OVER_OBSTACLE_LEFT, chr);
        SetupShootingAnimations(EShootAnimType.OverObstacleLeft,
            shootAnim, shootAnim + "_L", shootAnim + "_R", shootAnim + "_U", shootAnim + "_D", 1.75f);

        shootAnim = CCharAnimDefs.GetAnimName(ECharAnimations.SHOOT_OVER_OBSTACLE_RIGHT, chr);
        SetupShootingAnimations(EShootAnimType.OverObstacleRight,
            shootAnim, shootAnim + "_L", shootAnim + "_R", shootAnim + "_U", shootAnim + "_D", 1.75f);

        shootAnim = CCharAnimDefs.GetAnimName(ECharAnimations.SHOOT_AROUND_CORNER_LEFT, chr);
        SetupShootingAnimations(EShootAnimType.AroundCornerLeft,
            shootAnim, shootAnim + "_L", shootAnim + "_R", shootAnim + "_U", shootAnim + "_D", 1.75f);

        shootAnim = CCharAnimDefs.GetAnimName(ECharAnimations.SHOOT_AROUND_CORNER_RIGHT, chr);
        SetupShootingAnimations(EShootAnimType.AroundCornerRight,
            shootAnim, shootAnim + "_L", shootAnim + "_R", shootAnim + "_U", shootAnim + "_D", 1.75f);

        shootAnim = CCharAnimDefs.GetAnimName(ECharAnimations.SHOOT_AROUND_CORNER_LEFT_DUCK, chr);
        SetupShootingAnimations(EShootAnimType.AroundCornerLeftDuck,
            shootAnim, shootAnim + "_L", shootAnim + "_R", shootAnim + "_U", shootAnim + "_D", 1.75f);

        shootAnim = CCharAnimDefs.GetAnimName(ECharAnimations.SHOOT_AROUND_CORNER_RIGHT_DUCK, chr);
        SetupShootingAnimations(EShootAnimType.AroundCornerRightDuck,
            shootAnim, shootAnim + "_L", shootAnim + "_R", shootAnim + "_U", shootAnim + "_D", 1.75f);
    }

    /// <summary>
    /// Adds PlayStepSound events at fixed clip times in seconds: four on F_run_slow, four on
    /// F_run_fast and nine on F_walk_injured, reusing one event object and changing only its time
    /// between calls.
    /// </summary>
    private void InitOperatorAnimEvents()
    {
        AnimationEvent ae = new AnimationEvent();
        ae.functionName = "PlayStepSound";

        ae.time = 0.0f;
        animation["F_run_slow"].clip.AddEvent(ae);
        ae.time = 0.3f;
        animation["F_run_slow"].clip.AddEvent(ae);
        ae.time = 0.63f;
        animation["F_run_slow"].clip.AddEvent(ae);
        ae.time = 0.96f;
        animation["F_run_slow"].clip.AddEvent(ae);

        ae.time = 0.0f;
        animation["F_run_fast"].clip.AddEvent(ae);
        ae.time = 0.23f;
        animation["F_run_fast"].clip.AddEvent(ae);
        ae.time = 0.56f;
        animation["F_run_fast"].clip.AddEvent(ae);
        ae.time = 0.83f;
        animation["F_run_fast"].clip.AddEvent(ae);

        ae.time = 0.0f;
        animation["F_walk_injured"].clip.AddEvent(ae);
        ae.time = 0.36f;
        animation["F_walk_injured"].clip.AddEvent(ae);
        ae.time = 0.8f;
        animation["F_walk_injured"].clip.AddEvent(ae);
        ae.time = 1.36f;
        animation["F_walk_injured"].clip.AddEvent(ae);
        ae.time = 1.8f;
        animation["F_walk_injured"].clip.AddEvent(ae);
        ae.time = 2.36f;
        animation["F_walk_injured"].clip.AddEvent(ae);
        ae.time = 3.0f;
        animation["F_walk_injured"].clip.AddEvent(ae);
        ae.time = 3.5f;
        animation["F_walk_injured"].clip.AddEvent(ae);
        ae.time = 4.0f;
        animation["F_walk_injured"].clip.AddEvent(ae);
    }

    /// <summary>
    /// Uses the same run-slow and run-fast step times as the operator, but adds no F_walk_injured
    /// events.
    /// </summary>
    private void InitTerroristAnimEvents()
    {
        AnimationEvent ae = new AnimationEvent();
        ae.functionName = "PlayStepSound";

        ae.time = 0.0f;
        animation["F_run_slow"].clip.AddEvent(ae);
        ae.time = 0.3f;
        animation["F_run_slow"].clip.AddEvent(ae);
        ae.time = 0.63f;
        animation["F_run_slow"].clip.AddEvent(ae);
        ae.time = 0.96f;
        animation["F_run_slow"].clip.AddEvent(ae);

        ae.time = 0.0f;
        animation["F_run_fast"].clip.AddEvent(ae);
        ae.time = 0.23f;
        animation["F_run_fast"].clip.AddEvent(ae);
        ae.time = 0.56f;
        animation["F_run_fast"].clip.AddEvent(ae);
        ae.time = 0.83f;
        animation["F_run_fast"].clip.AddEvent(ae);
    }
}
