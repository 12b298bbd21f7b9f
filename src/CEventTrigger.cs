/*
 * Runs game events and flips named conditions when a set of CConditions reaches a required state.
 * A coroutine polls CheckTriggerState on a jittered interval, unless the trigger is handed to
 * CTurnManager to run at the operator's turn end. A nearby shot can be made an extra requirement.
 * InitTrigger does the firing, and a use-once trigger fires only once.
 */
using UnityEngine;
using System.Collections;

public class CEventTrigger : MonoBehaviour 
{
	public bool m_UseOnce = true;
	private bool m_NowTrue = false;
	private bool m_HasBeenTriggered;
	
	public bool	m_InitedOnShotHeard;
	public float m_HearDistance = 10.0f;
	public string[] m_ConditionsToBeFalse;
	public string[] m_ConditionsToBeTrue;
	public EGameEvent[] m_RunEventsOnInit;
	public string[] m_RunEventsOnInitPar;
	public bool m_RunAtPlayersTurnEnd;
	
	private bool m_CondWereMetOnLastCheck;
    public string m_CutsceneName;
	
	public string[] m_ConditionsToSetFalse;
	public string[] m_ConditionsToSetTrue;
	
	//if This is true then does not need to wait certain amount of time before equations are rechecked.
	public bool m_QuickStateRefresh;
	private float m_CheckTime = 1.0f;
	private bool m_CenterInEditorWindow = false;
	private bool m_HeardShooting;
	
	//--------------------------------------------------------------
	private void Awake()
	{
		InitConditions();
	}
	//--------------------------------------------------------------
	private void Start()
	{
		// Turn-end triggers register and return, so no polling loop starts.
		if(m_RunAtPlayersTurnEnd)
		{
			CTurnManager.SetEventTrigToRunAtOpTurnEnd(this);
			return;
		}
		else if(m_InitedOnShotHeard || m_ConditionsToBeFalse.Length > 0 || m_ConditionsToBeTrue.Length > 0)
		{
			StartCoroutine(MainCheckLoop());
		}
		// This runs after StartCoroutine, whose first pass has already checked and queued a wait
		// using the 1.0 default.
		if(m_QuickStateRefresh)
		{
			m_CheckTime = 0.1f;
		}
		else
		{
			m_CheckTime = 0.2f;
		}
	}
	//--------------------------------------------------------------
	private IEnumerator MainCheckLoop()
	{
		while(!m_HasBeenTriggered || !m_UseOnce)
		{		
			CheckTriggerState();
			// Jitter is up to 10% of the interval, e.g. 0.2 waits between 0.2 and 0.22 seconds.
			yield return new WaitForSeconds( m_CheckTime + Random.Range(	0.0f,
														   m_CheckTime * 0.1f 
														  ) );		
		}
	}
	//--------------------------------------------------------------
    public bool CheckTriggerState(bool forceTriggerRun = false)
	{
		bool l_ConditionNotTrue = false;
		bool l_Triggered = false;
		
		// check to be false
		foreach(string l_Cond in m_ConditionsToBeFalse)
		{
			if(CConditions.IsTrue(l_Cond))
			{
				l_ConditionNotTrue = true;
				break;
			}
		}
		
		if(!l_ConditionNotTrue)
		{
			foreach(string l_Cond in m_ConditionsToBeTrue)
			{
				if(!CConditions.IsTrue(l_Cond))
				{
					l_ConditionNotTrue = true;
					break;
				}
			}
		}
		
		// Fires only when conditions go from unmet to met, or when forced;
		// m_CondWereMetOnLastCheck stays true while they stay met, which blocks repeats. If a
		// heard shot is required but none came, the heard flag is still cleared and the met flag
		// stays false, so a later check can fire.
		if(!l_ConditionNotTrue && (forceTriggerRun || !m_CondWereMetOnLastCheck))
		{	
			if((m_InitedOnShotHeard && m_HeardShooting) 
			|| !m_InitedOnShotHeard) 
			{
				InitTrigger();
				l_Triggered = true;
				m_CondWereMetOnLastCheck = true;
			}
			m_HeardShooting = false;
		}
		// A trigger with exactly this object name that did not fire this call has its met flag
		// reset, so it can fire again while its conditions stay met.
		if(name == "[event trig] Detected at turn end" 
				&& !l_Triggered)
		{
			l_ConditionNotTrue = true;
		}
		if(l_ConditionNotTrue)
		{
			m_CondWereMetOnLastCheck = false;
		}
		// True whenever InitTrigger was called, even if its use-once guard then did nothing.
		return l_Triggered;
	}
	//--------------------------------------------------------------
	public void InitTrigger()
	{
		if(m_HasBeenTriggered && m_UseOnce)
		{return;}
		
		m_HasBeenTriggered = true;
		
		if (!string.IsNullOrEmpty(m_CutsceneName))
        {
            CControlEvents.ProcessControlEvents("StartCutscene", -1, false, Vector3.zero, -1, m_CutsceneName);
        }
		// False is applied before true, so a name in both lists ends true; events run after both.
		SetConditionsFalse();
		SetConditionsTrue();
		RunEvents();
	}
	//--------------------------------------------------------------	
	public void InitHearEvent()
	{
		m_HeardShooting = true;
	}
	//--------------------------------------------------------------
		
	private void InitConditions()
	{
		// Every named condition starts false in Awake, including those this trigger will set true.
		foreach(string l_Tmp in m_ConditionsToBeFalse)
		{
			CConditions.Set(l_Tmp, false);
		}
				
		foreach(string l_Tmp in m_ConditionsToBeTrue)
		{
			CConditions.Set(l_Tmp, false);
		}
		
		foreach(string l_Tmp in m_ConditionsToSetTrue)
		{
			CConditions.Set(l_Tmp, false);
		}

		foreach(string l_Tmp in m_ConditionsToSetFalse)
		{
			CConditions.Set(l_Tmp, false);
		}

	}
	//--------------------------------------------------------------
		
	private void OnDrawGizmosSelected()
	{
		if(m_InitedOnShotHeard)
		{
			Gizmos.color = new Color(1.0f, 0.3f, 1.0f, 0.3f); // light purple
			Gizmos.DrawSphere(transform.position, m_HearDistance);
		}
	}
	//--------------------------------------------------------------
	
	public static void InitShootingAwareEvenTriggers(Vector3 audio_trigger_pos)
	{
		CEventTrigger[] l_CampTriggers = FindObjectsOfType(typeof(CEventTrigger)) as CEventTrigger[]; 
		
		foreach(CEventTrigger l_CampTrigger in l_CampTriggers)
		{
			// Flags every trigger within its own hearing radius, whether or not it uses
			// m_InitedOnShotHeard.
			if(Vector3.Distance(audio_trigger_pos, l_CampTrigger.gameObject.transform.position) <= l_CampTrigger.m_HearDistance)
			{
				l_CampTrigger.InitHearEvent();
			}
		}
	}
	//--------------------------------------------------------------
	void SetConditionsFalse()
	{
		for(int i = 0; i < m_ConditionsToSetFalse.Length; ++i)
		{
			CConditions.Set(m_ConditionsToSetFalse[i], false);
		}
	}
	//--------------------------------------------------------------
	void SetConditionsTrue()
	{
		for(int i = 0; i < m_ConditionsToSetTrue.Length; ++i)
		{
			CConditions.Set(m_ConditionsToSetTrue[i], true);
		}
	}
	//--------------------------------------------------------------
	public void CenterInEditorWindow()
	{
		m_CenterInEditorWindow = true;
	}
	//--------------------------------------------------------------
	void RunEvents()
	{
		for(int i = 0; i < m_RunEventsOnInit.Length; ++i)
		{
			// NONE slots are skipped; a missing parameter becomes an empty string.
			if(m_RunEventsOnInit[i] != EGameEvent.NONE)
			{
				string l_Param = string.Empty;
				
				if(i < m_RunEventsOnInitPar.Length)
				{
					l_Param = m_RunEventsOnInitPar[i];
				}
				CGameEvents.ProcessGameEvents(m_RunEventsOnInit[i]
											, l_Param
											, null);
			}
		}
	}
	//--------------------------------------------------------------
	void OnDrawGizmos()
	{
		if(m_CenterInEditorWindow && Camera.current != null)
		{
			// The request is cleared before the raycast, so a miss leaves the trigger in place
			// until a new request.
			m_CenterInEditorWindow = false;
			// get the point under cam center.
			Ray l_Ray = Camera.current.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0.0f));
			RaycastHit l_Hit;
			if (Physics.Raycast (l_Ray,out l_Hit)) 
			{
				gameObject.transform.position = l_Hit.point;
			}			
		}
	}
	//--------------------------------------------------------------
}
