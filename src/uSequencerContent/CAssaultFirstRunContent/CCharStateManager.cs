/*
 * Keeps a character's base state, special state and shaken countdown, and applies side effects
 * when the base state changes. Awake starts a coroutine that caches the CCharacter only after the
 * next fixed update, which is why InitState fetches it itself when it is missing. Entering
 * SLEEPING disables the collider, and the next InitState call enables it again. A special-state
 * change refreshes the state icons only when the state actually differs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CCharStateManager : MonoBehaviour
{
	public bool				m_DebugMe				= false;
	public bool				m_DebugExtensive		= false;
	
	public const  float		c_LoseHPSpeed			= 0.03f;
	private const float 	c_HealHPSpeed			= 0.05f;

	
	
	
	private		ECharStates			m_CurrentState					= ECharStates.NOT_DEF;
	private		ESpecialStates		m_CurrSpecialState				= ESpecialStates.NONE;
	/// <summary>
	/// A value of -1 means not shaken; InitShakenState sets it to 3 and DecreaseIsShakenCounter
	/// counts it down.
	/// </summary>
	private		int					m_IsShakenTurnCounter			= -1;
	private		GameObject			m_LastGivenShootTarget			= null;
	private		bool				m_DecisionStored				= false;
	private		bool				m_ProcessNewState				= false;
	private		CCharacter			m_CCharacter					= null;
	
	private		CCharacter			m_CharLooted					= null;
	private		GameObject			m_CharLootedZone				= null;
	private		GameObject			m_ActCharCurrSpotInteractionZone= null; // It identifies the trigger zone relevant for the path created
	private		GameObject			m_ActCharCurrSpotInterObject	= null;
	
	private		CCharacter			m_MyHealingTarget				= null;
	private		CTriggerZone		m_InsideHealingZone				= null;
	
	
	
	void Awake()
	{
		StartCoroutine(StoreComponentPtrs());
	}
	
	
	private IEnumerator StoreComponentPtrs()
	{
		// The lookup waits for the next fixed update, so m_CCharacter stays null until then.
		yield return new WaitForFixedUpdate();
		
		m_CCharacter = gameObject.GetComponent<CCharacter>();
		
		if(m_CCharacter == null)
		{
			Debug.LogError("Character " + gameObject.name + " has no CCharacter behavior");
		}
	}
	
	
	public void InitState(ECharStates new_state)
	{
		// Tested before the assignment below, so it checks the previous state: leaving SLEEPING
		// restores the collider that entering it disabled.
		if(m_CurrentState == ECharStates.SLEEPING)
		{
			gameObject.collider.enabled = true;
		}
		
		m_CurrentState = new_state;		
		
		switch(new_state)
		{
			case ECharStates.SLEEPING:
			{
				if(!m_CCharacter)
				{
					m_CCharacter = gameObject.GetComponent<CCharacter>();
				}
				
				CCharacter m_Char = m_CCharacter;
				
				// Sleeping terrorists are removed from global visibility; for any other type the
				// operator buttons are refreshed instead.
				if(m_Char.GetCharType() == ECharType.TERRORIST)
				{
					CCharacterManager.RemoveTerroristFromGlobVis(m_Char);
				}
				else
				{
					CGUIHUD.RefreshOperatorButtons();
				}
				
				gameObject.collider.enabled = false;
				
				break;
			}
		} // EON switch
	}	
	
	

	public void SetCurrentSpecialState(ESpecialStates state)
	{
		// Setting the same state returns early and skips the icon refresh.
		if(state == m_CurrSpecialState)
		{
			return;
		}
		
		switch(state)
		{
			case ESpecialStates.EXTRA_COVER:
				break;
			
			case ESpecialStates.OVERWATCH:
				break;
			
			case ESpecialStates.NONE:
				break;
		}
		
		m_CurrSpecialState = state;
		
		// Refresh GUI
		CGUISpecStateIcon.RefreshSpecStateIcons();
	}


	
	
	//// GETTERS & SETTERS ////
	public ECharStates GetCharState()
	{
		return(m_CurrentState);
	}
	
	
	public bool CharShouldPeek()
	{
		return(m_CCharacter.GetAnimationComponent().GetCheckForEnemyPeekAnim() != string.Empty);
	}
	
	public bool IsInCover()
	{
		return(m_CCharacter.GetMovementComponent().GetCurrCoverEnv() != null);
	}
	
	public ESpecialStates GetCurrentSpecialState()
	{
		return(m_CurrSpecialState);
	}
	
	
	// Is Shaken state methods
	public bool IsShaken()
	{
		return(m_IsShakenTurnCounter > -1);
	}
	
	public void InitShakenState()
	{
		m_IsShakenTurnCounter = 3;
	}
	
	public void DecreaseIsShakenCounter()
	{
		if(m_IsShakenTurnCounter > -1)
		{
			m_IsShakenTurnCounter --;
			
			// Reaching 0 shows the end text, but IsShaken stays true until one more call takes the
			// counter to -1, so starting from 3 it takes four calls to end the state.
			if(m_IsShakenTurnCounter == 0)
			{
				// Create flyout text!
				CGUIFlyOutText.CreateFlyOutText(m_CCharacter, CText.GetText("CHAR_DISORIENTED_END"), CGUIFlyOutText.EFlyOutTextType.INFO_TEXT, 1.0f);
			}
		}
	}
}
