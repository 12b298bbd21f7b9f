/*
 * Sets up level state at scene start: CLvlInitCondsReset writes the listed condition flags in
 * Awake, and CLevelInitGameEvent fires one game event 0.2 s later if its optional condition holds
 * and the level mode matches.
 */
using UnityEngine;
using System.Collections;

public class CLevelInitGameEvent : MonoBehaviour
{
	public string m_RunIfTrueCondition;
	public CTransLevelData.ELevelMode m_RunInLeveMode;
	public EGameEvent m_Event;
	public string m_EventParameter;
	
	IEnumerator
		Start()
	{
		yield return new WaitForSeconds(0.2f);
		if (!string.IsNullOrEmpty(m_RunIfTrueCondition))
		{
			if (!CConditions.IsTrue(m_RunIfTrueCondition))
			{
				yield break;
			}
		}

		if (CTransLevelData.GetLevelMode() != m_RunInLeveMode)
		{
			yield break;
		}

		CGameEvents.ProcessGameEvents(m_Event, m_EventParameter, null);
	}
}

public class CLvlInitCondsReset : MonoBehaviour
{
	public string[] m_ConditionsSetTrue;
	public string[] m_ConditionsSetFalse;
	
	void 
		Awake()
	{
		for (int i = 0; i<m_ConditionsSetTrue.Length; i++)
		{
			if (!string.IsNullOrEmpty(m_ConditionsSetTrue[i]))
			{
				CConditions.Set(m_ConditionsSetTrue[i], true);
			}
		}
		
		// This loop runs after the true loop, so a name listed in both arrays ends up false.
		for (int i = 0; i<m_ConditionsSetFalse.Length; i++)
		{
			if (!string.IsNullOrEmpty(m_ConditionsSetFalse[i]))
			{
				CConditions.Set(m_ConditionsSetFalse[i], false);
			}
		}
	}
}
