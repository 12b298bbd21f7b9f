/*
 * Runs a character's idle behaviour as coroutines. InitIdleState picks a base idle animation from
 * cover, stance and enemy awareness, turns the character to face out of cover, and gathers extra
 * idle animations. IdleStateLoop then plays those extras at random intervals, going back to the
 * base animation after each one, and pauses while an external game event is active. The loop ends
 * when the character is found moving, or when InitIdleState or DisableIdleState stops all
 * coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// State for when character is standing idle.
/// Plays idle animations at periodic intervals which are interupted by moves.
/// </summary>
public class CCharIdleState : MonoBehaviour
{
	public enum EIdleCharActions
	{
		PEEK,
		PLAY_EXT_IDLE
	}
	
	/// <summary>
	/// The looping animation played between extras; other states read it through
	/// GetBasicAnimationName.
	/// </summary>
	private string m_BasicAnimationName;
	
	/// <summary>
	/// Extra idle animations. When m_PeekAnimAvailable is true, index 0 holds the cover peek
	/// animation.
	/// </summary>
	private List<string> m_ExtAnims					= new List<string>();
	
	private bool m_PeekAnimAvailable				= false;
	
	/// <summary>
	/// Counts picks in a row that were not the peek. Each one raises the peek chance by 0.2.
	/// </summary>
	private int m_PeekAnimNotPlayedTimes			= 0;
	
	private CCharacter m_CCharacter					= null;
	
	private CCharMovement m_CCharMovement			= null;
	private CCoverEnvelope m_CurrCoverEnv			= null;	
	private ECoverDirection m_CurrCoverDirection	= ECoverDirection.ECD_LEFT;

	/// <summary>
	/// When true, cover is ignored, and the base animation depends only on stance and awareness.
	/// </summary>
	private bool m_IgnoreCCoverEnvFacing			= false;
	
	private bool m_FirstExtIdlePlayed				= false;
	
	private bool m_PlayingNotAwareIdleAnims			= false;
	
	private void Awake()
	{
		m_CCharacter 	= gameObject.GetComponent<CCharacter>();
		m_CCharMovement = gameObject.GetComponent<CCharMovement>();
	}
	
	/// <summary>
	/// Init state
	/// </summary>
	public void InitIdleState()
	{
		// Stopping first ensures that only one init coroutine and one loop run at a time.
		StopAllCoroutines();
		StartCoroutine(InitIdleStateCor());
	}
	
	public void DisableIdleState()
	{
		StopAllCoroutines();
	}
	
	public IEnumerator InitIdleStateCor()
	{
		// A character that is moving does not start idling, and the loop is never started.
		if(m_CCharMovement.IsMoving())
			yield break;
		
		m_FirstExtIdlePlayed = false;
		m_PeekAnimNotPlayedTimes = 0;
		
		m_CurrCoverEnv 			= m_CCharMovement.GetCurrCoverEnv();
		m_PlayingNotAwareIdleAnims = false;
		if( (m_CurrCoverEnv != null) && (! m_IgnoreCCoverEnvFacing) )	
		{
			if(m_CurrCoverEnv.m_CoverType == ECoverEnvelopeType.CET_LEFTCORNER_STAND)
			{
				m_BasicAnimationName = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_AT_LEFT_CORNER, m_CCharacter);
				m_CCharMovement.SetIsStanding(true);
			}
			else if(m_CurrCoverEnv.m_CoverType == ECoverEnvelopeType.CET_RIGHTCORNER_STAND)
			{
				m_BasicAnimationName = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_AT_RIGHT_CORNER, m_CCharacter);
				m_CCharMovement.SetIsStanding(true);
			}
			else
			{
				m_BasicAnimationName = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_CROUCH, m_CCharacter);
				m_CCharMovement.SetIsStanding(false);				
			}
			
			// Need to rotate characher to face away from cover, to extact position
			float desired_rot = (float)System.Math.Round(CCoverEnvelope.GetRotationByCoverEnvelope(m_CurrCoverEnv, transform.eulerAngles.y,
			                                                                                       out m_CurrCoverDirection));
			
			// The rotation is rounded to whole degrees. The same call sets m_CurrCoverDirection,
			// which StoreExtAnims uses to choose the peek animation.
			m_CCharMovement.TurnChar(desired_rot, 0.3f, 0.0f);
		}
		else
		{
			// A hero who is aware of an enemy is switched to crouching before the stance check
			// below.
			if(m_CCharacter.GetCharType() == ECharType.HERO)
				if(m_CCharacter.GetAIComponent().IsAwareOfEnemy())
					m_CCharMovement.SetIsStanding(false);
					
			if(m_CCharMovement.IsStanding())
			{
				if(m_CCharacter.GetAIComponent().IsAwareOfEnemy())
				{
					m_BasicAnimationName = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_STAND_AWARE, m_CCharacter);	
				}
				else
				{
					m_PlayingNotAwareIdleAnims = true;
					if(m_CCharacter.GetCharType() == ECharType.HERO)
						m_BasicAnimationName = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_STAND, m_CCharacter);
					else
						m_BasicAnimationName = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_STAND_OP, m_CCharacter);						
				}
			}
			else
			{
				m_BasicAnimationName = CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_CROUCH, m_CCharacter);
			}
		}
		
		StoreExtAnims(m_CurrCoverEnv);
		
		animation.CrossFade(m_BasicAnimationName, 0.35f, PlayMode.StopAll);
		
		StartCoroutine(IdleStateLoop());
		
		yield break;
	}
	
	private IEnumerator IdleStateLoop()
	{
		float time_to_next_anim	= 0.0f;
		string next_anim		= string.Empty;

		while(true)
		{
			// Any shot in the last 25 seconds blocks extras. The check repeats every 2 seconds,
			// and the loop ends if the character has moved.
			if( ! CanPlayIdleAnim() )
			{
				yield return new WaitForSeconds(2.0f);
				if(m_CCharMovement.IsMoving())
					yield break;

				continue;
			}

			next_anim = GetNextIdleAnim(out time_to_next_anim);
			
			if(next_anim != string.Empty)
			{
				if(m_CCharMovement.IsMoving())
					yield break;

				if( (m_FirstExtIdlePlayed == false)
				   && (m_CurrCoverEnv) )
				{
					// In cover the first anim usually is peeking
					// which usually is detectable by the player.
					// So play earlier!
					yield return new WaitForSeconds(0.5f);

				}
				else
					yield return new WaitForSeconds(time_to_next_anim);
				
				while(CGameEvents.IsExtEventActive())
				{
					yield return 0;
				}
				
				// Movement is checked after every wait, and a move ends the loop without touching
				// the animation.
				if(m_CCharMovement.IsMoving())
					yield break;
				
				animation.CrossFade(next_anim, 0.35f, PlayMode.StopAll);

				m_FirstExtIdlePlayed = true;
				
				// Clips shorter than 0.5 seconds are still held for 1 second before going back to
				// the base animation.
				if(animation[next_anim].length < 0.5f)
				{
					yield return new WaitForSeconds(1.0f);
				}
				else
					yield return new WaitForSeconds(animation[next_anim].length);
				
				while(CGameEvents.IsExtEventActive())
				{
					yield return 0;
				}
				
				if(m_CCharMovement.IsMoving())
					yield break;
				
				// Return to basic
				animation.CrossFade(m_BasicAnimationName, 0.35f, PlayMode.StopAll);
			}
			else
			{
				yield return new WaitForSeconds(1.0f);
			}
			
			while(CGameEvents.IsExtEventActive())
			{
				yield return 0;
			}
			
		}
	}
	
	private string GetNextIdleAnim(out float wait_time)
	{
		// Drawn on every call, even when no animation is returned.
		wait_time = Random.Range(2.0f, 4.0f);
		
		int ext_anim_idx = 0;
		
		// Don't play idle anims if char has headcam
		if(CHeadCam.GetHeadCamActiveChar() == m_CCharacter)
			return string.Empty;
		
		if(m_ExtAnims.Count == 0)
			return string.Empty;
		
		// Peek anim always at first position
		if(m_PeekAnimAvailable)
		{
			// The peek is forced for the first extra. After that its chance is 0.3 plus 0.2 per
			// miss: 0.3, 0.5, 0.7, 0.9, and certain from four misses on.
			if( (m_FirstExtIdlePlayed == false)
			   ||(Random.value < 0.3f + 0.2f * m_PeekAnimNotPlayedTimes) )      // increase prop of peek anim each anim
			{
				m_PeekAnimNotPlayedTimes = 0;
				return m_ExtAnims[0];
			}
			else
				ext_anim_idx = Random.Range(1, m_ExtAnims.Count);

		}
		else
			ext_anim_idx = Random.Range(0, m_ExtAnims.Count);
		

		m_PeekAnimNotPlayedTimes++;
		
		// Returns m_ExtAnims[ext_anim_idx] when that index exists. The integer Random.Range above
		// excludes its upper bound, so a non-peek pick skips index 0. With only the peek stored,
		// no index matches and the name is empty.
		for(int anim_idx=0; anim_idx<m_ExtAnims.Count; anim_idx++)
		{
			if(anim_idx == ext_anim_idx)
				return m_ExtAnims[anim_idx];
		}
		
		return string.Empty;
	}
	
	public void SetIgnoreCurrCoverEnvFacing(bool ignore)
	{
		m_IgnoreCCoverEnvFacing = ignore;
	}
	
	/// <summary>
	/// Adds the peek animation for the current cover and direction, then up to three idle variants,
	/// 0 to 2, for the current stance, type and awareness. Empty names are skipped, so the list
	/// holds 0 to 4 entries. The cover is read from m_CurrCoverEnv.
	/// </summary>
	public void StoreExtAnims(CCoverEnvelope env)
	{
		bool char_is_aware 	= m_CCharacter.GetAIComponent().IsAwareOfEnemy();
		
		m_ExtAnims.Clear();
		string ext_anim		= string.Empty;
		
		ext_anim = CCharAnimation.GetCoverEnvelopeAnim(m_CurrCoverEnv, m_CurrCoverDirection, m_CCharacter);
		
		if(! string.IsNullOrEmpty(ext_anim))
		{
			m_ExtAnims.Add(ext_anim);
			m_PeekAnimAvailable = true;
		}
		else
			m_PeekAnimAvailable = false;

		ext_anim = CCharAnimation.GetIdleExtAnim(	m_CCharMovement.IsStanding(), 
														0, 
														m_CurrCoverEnv, 
														m_CCharacter.GetCharType(),
														char_is_aware, m_CCharacter);

		if(! string.IsNullOrEmpty(ext_anim))
			m_ExtAnims.Add(ext_anim);
		
		ext_anim = CCharAnimation.GetIdleExtAnim(	m_CCharMovement.IsStanding(), 
														1, 
														m_CurrCoverEnv, 
														m_CCharacter.GetCharType(),
														char_is_aware, m_CCharacter);
		
		if(! string.IsNullOrEmpty(ext_anim))
			m_ExtAnims.Add(ext_anim);
		
		ext_anim = CCharAnimation.GetIdleExtAnim(	m_CCharMovement.IsStanding(), 
														2, 
														m_CurrCoverEnv, 
														m_CCharacter.GetCharType(),
														char_is_aware, m_CCharacter);
		
		if(! string.IsNullOrEmpty(ext_anim))
			m_ExtAnims.Add(ext_anim);
	}
	
	// Used in other states to return to idle
	public string GetBasicAnimationName()
	{
		return m_BasicAnimationName;
	}
	
	/// <summary>
	/// Restarting chooses the base animation again, so it matches the new awareness.
	/// </summary>
	public void CharBecameAwareOfEnemy()
	{
		InitIdleState();
	}
	
	public bool IsPlayingNotAwareIdleAnims()
	{
		return m_PlayingNotAwareIdleAnims;
	}
	
	/// <summary>
	/// A last shot time of 0 counts as no shot yet. A shot by anyone in the last 25 seconds blocks
	/// extras.
	/// </summary>
	private bool CanPlayIdleAnim()
	{
		// Not when he recently shot!
		float last_shot_time = CShooting.GetAnyLastShotTime();
		
		if(last_shot_time != 0.0f)
			if( (Time.time - last_shot_time) < 25.0f)
				return false;
		
		return true;
	}
}
