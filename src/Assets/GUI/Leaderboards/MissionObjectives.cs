/*
 * Holds one mission objective's activity flag and its state, which is pending, completed or
 * failed. The static helpers find objectives in the scene and change them through
 * SetObjectiveState or SetObjectiveActive, which show the HUD "updated" label and apply side
 * effects. ForceState and RestoreObjFromString write the fields directly without those effects.
 * GetFormatedObjectivesList turns the active objectives into colour-tagged text, and the credit
 * helpers count completed secondary objectives for rewards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CMissionObjective : MonoBehaviour
{
	public bool m_Active;
	public string m_ObjectiveNameTextId;
	public string m_ObjectiveDescTextId;
	public string m_ObjectiveInternalName;
	public EMissionObjectiveType m_ObjectiveType;
	public string m_InitActiveOnCond = string.Empty;
	public CMissionObjective[] m_ActiveOnObjectivesCompleted;
	
	public int m_XP;
	
	public CTransLevelData.ELevelMode m_InitActiveOnMode;
	
	private static float s_ObjUpdatedTextShownTime;
	
	public enum EMissionObjectiveState
	{
		PENDING,
		COMPLETED,
		FAILED,
		NOTDEF
	}
	
	private EMissionObjectiveState m_ObjectiveState;
	
	public enum EMissionObjectiveType
	{
		PRIMARY,
		SECONDARY,
		NOTDEF
	}
	
	IEnumerator 
		Start()
	{
		yield return new WaitForSeconds(0.5f);
		if (m_Active)
		{
			if (!string.IsNullOrEmpty(m_InitActiveOnCond))
			{
				m_Active = CConditions.IsTrue(m_InitActiveOnCond);
			}
		}
		
		if (m_Active)
		{
			// BASIC_TUTORIAL works here as "no mode restriction"; any other mode keeps the
			// objective active only when it equals the current level mode.
			if (m_InitActiveOnMode != CTransLevelData.ELevelMode.BASIC_TUTORIAL)
			{
				m_Active = (m_InitActiveOnMode == CTransLevelData.GetLevelMode());
			}
		}

		//If i am inactive but give me the possibility to be activated after some objectives are complete
		if (!m_Active && m_ActiveOnObjectivesCompleted.Length>0)
		{
			StartCoroutine(CheckForInitLoop());
		}
	}

	IEnumerator
		CheckForInitLoop()
	{
		while(true)
		{
			yield return new WaitForSeconds(1.0f);
			// Polling stops for good if the objective was activated elsewhere or has left PENDING.
			if (m_Active || m_ObjectiveState != EMissionObjectiveState.PENDING)
			{
				yield break;
			}
			bool activate = true;
			foreach(CMissionObjective o in m_ActiveOnObjectivesCompleted)
			{
				if (!o)
				{
					Debug.LogError("Invalid objective in m_ActiveOnObjectivesCompleted in " + gameObject.name);
					// A null entry logs the error and ends polling permanently, so this objective
					// can no longer activate itself.
					yield break;
				}
				if (o.GetObjectiveState() != EMissionObjectiveState.COMPLETED)
				{
					activate = false;
				}
			}
			
			if (activate)
			{
				m_Active = true;
				yield break;
			}
		}
	}
	
	public string 
		GetObjectiveName()
	{
		if (string.IsNullOrEmpty(m_ObjectiveNameTextId))
		{
			return "NONE";
		}
		return CText.GetText(m_ObjectiveNameTextId);
	}
	
	public string
		GetObjectiveNameTextId()
	{
		return m_ObjectiveNameTextId;
	}
	
	public string
		GetObjectiveDesc()
	{
		if (string.IsNullOrEmpty(m_ObjectiveDescTextId))
		{
			return string.Empty;
		}
		return CText.GetText(m_ObjectiveDescTextId);
	}
	
	public EMissionObjectiveType
		GetObjectiveType()
	{
		return m_ObjectiveType;
	}
	
	public EMissionObjectiveState
		GetObjectiveState()
	{
		return m_ObjectiveState;
	}
		

	public static void
		SetObjectiveActive(string objectiveName, bool setActive)
	{
		CMissionObjective[] objectives = FindObjectsOfType(typeof(CMissionObjective)) as CMissionObjective[];
		foreach(CMissionObjective o in objectives)
		{
			if (o.m_ObjectiveInternalName == objectiveName)
			{
				SetObjectiveActive(o, setActive);
				// Only the first objective with a matching internal name is changed; if none
				// matches, nothing happens and no label is shown.
				return;
			}
		}
	}	

	public static void
		SetObjectiveActive(CMissionObjective objective, bool setActive)
	{
		objective.m_Active = setActive;
		ShowObjectivesUpdated();
	}

	public static void 
		SetObjectiveState(CMissionObjective objective, EMissionObjectiveState state)
	{
		// The early return keeps a repeated call from showing the label again or paying secondary
		// credits twice.
		if (objective.m_ObjectiveState == state)
		{
			return;
		}
		objective.m_ObjectiveState = state;
		ShowObjectivesUpdated();
		
		if (state == EMissionObjectiveState.FAILED)
		{
			CTriggerZone[] triggers = FindObjectsOfType(typeof(CTriggerZone)) as CTriggerZone[];
			foreach(CTriggerZone t in triggers)
			{
				if (t.m_TiedToObjective.Length > 0)
				{
					// Only the first tied objective of each zone is compared.
					if (t.m_TiedToObjective[0] == objective)
					{
						t.ForceSetZoneActive(false);
					}
				}
			}
		}

		if (objective.GetObjectiveType() == EMissionObjectiveType.SECONDARY && state == EMissionObjectiveState.COMPLETED)
		{
			CCredits.Add(CCredits.GetCreditsValForComplOptObj());
		}
		
	}

	public static void
		ShowObjectivesUpdated()
	{
		CGUIHUD.DisplayObjectiveLabel(CText.GetText("OBJ_UPDATED"));
	}

	public static void 
		SetObjectiveState(string internalName, EMissionObjectiveState state)
	{
		CMissionObjective[] objectives = FindObjectsOfType(typeof(CMissionObjective)) as CMissionObjective[];
		foreach(CMissionObjective o in objectives)
		{
			if (o.m_ObjectiveInternalName == internalName)
			{
				// Unlike SetObjectiveActive by name, every objective that shares the internal name
				// is updated.
				SetObjectiveState(o, state);
			}
		}		
	}
	
	public static string 
		GetFormatedObjectivesList(EMissionObjectiveType objType, EMissionObjectiveState state)
	{
		List<CMissionObjective> pendingObj = new List<CMissionObjective>();
		List<CMissionObjective> completedObj = new List<CMissionObjective>();
		
		CMissionObjective[] objectives = (FindObjectsOfType(typeof(CMissionObjective)) as CMissionObjective[]);
		foreach(CMissionObjective obj in objectives)
		{
			// NOTDEF means no filter for type or state; inactive objectives are always left out.
			if (objType == EMissionObjectiveType.NOTDEF || objType == obj.GetObjectiveType())
			{
				if (state == EMissionObjectiveState.NOTDEF || state == obj.GetObjectiveState())
				{
					if (obj.IsActive())
					{
						if (obj.m_ObjectiveState == EMissionObjectiveState.PENDING)
						{
							pendingObj.Add(obj);
						}
						else
						{
							// Both completed and failed objectives end up here; the loop below
							// marks the failed ones with " [x]".
							completedObj.Add(obj);
						}
					}
				}
			}
		}

		string result = string.Empty;
		foreach(CMissionObjective ao in pendingObj)
		{
			// The bracketed values are NGUI colour tags closed by "[-]". One pending objective
			// with a description and one failed objective give: name tag, description line, blank
			// line, then the failed name with " [x]".
			result += "[0C3618]" + ao.GetObjectiveName() + "[-]";
			if (!string.IsNullOrEmpty(ao.GetObjectiveDesc()))
			{
				result +=  "\n[333333]" + ao.GetObjectiveDesc() + "[-]";
			}
			result += "\n\n";
		}

		foreach(CMissionObjective co in completedObj)
		{
			if (co.GetObjectiveState() == EMissionObjectiveState.COMPLETED)
			{
				result += "[919191]" + co.GetObjectiveName() + "[-]";			
			}
			else
			{
				result += "[919191]" + co.GetObjectiveName() + " [x][-]";			
			}
			result += "\n\n"; 
		}

		if (string.IsNullOrEmpty(result))
		{
			result = "[919191]" + CText.GetText("OBJ_NONE") + "[-]";
		}
		
		return result;
	}
	
	public bool
		IsActive()
	{
		return m_Active;
	}

	public void
		SetIsActive(bool state)
	{
		m_Active = state;
	}
	
	public void
		ForceState(EMissionObjectiveState state)
	{
		m_ObjectiveState = state;
	}

	public int
		GetXP()
	{
		return m_XP;
	}
	
	public static void
		RestoreObjFromString(string objName, string objState, string isActive)
	{
		GameObject go = GameObject.Find("_Gameplay/" + objName);
		CMissionObjective obj = go.GetComponent<CMissionObjective>();
		switch (objState)
		{
		// "ACTIVE" and "PENDING" both restore as PENDING; an unknown string leaves the state as it
		// was.
		case "ACTIVE":
		case "PENDING":
			obj.ForceState(EMissionObjectiveState.PENDING);
			break;
		case "COMPLETED":
			obj.ForceState(EMissionObjectiveState.COMPLETED);
			break;
		case "FAILED":
			obj.ForceState(EMissionObjectiveState.FAILED);
			break;
		case "NOTDEF":
			obj.ForceState(EMissionObjectiveState.NOTDEF);
			break;
		default:
			break;
		}
		// Only the exact lowercase string "true" activates the objective.
		obj.SetIsActive(isActive == "true");
	}
	
	public static void DeactivateAllMissionObjectives()
	{
		CMissionObjective[] objTriggers = FindObjectsOfType(typeof(CMissionObjective)) as CMissionObjective[];
		foreach (CMissionObjective t in objTriggers)
		{
			// The field is written directly, so no "updated" label is shown.
			t.m_Active = false;
		}
	}
	
	public static int 
		GetCompletedOptObjCount()
	{
		int objCount = 0;
		CMissionObjective[] objTriggers = FindObjectsOfType(typeof(CMissionObjective)) as CMissionObjective[];
		foreach(CMissionObjective t in objTriggers)
		{
			if (t.m_ObjectiveType == EMissionObjectiveType.SECONDARY && 
			    t.m_ObjectiveState == CMissionObjective.EMissionObjectiveState.COMPLETED)
			{
				objCount++;
			}
		}
		return objCount;
	}
	
	public static void
		AddCreditsForMainObjCompl()
	{
		CStats.AdjValue(EStats.CREDITS_FOUND, CCredits.GetCreditsValForComplMainObj(), 0, string.Empty, false, true);
		// The credit statistic and the credit balance both get the same main-objective value.
		CCredits.Add(CCredits.GetCreditsValForComplMainObj());
	}

	public static void 
		AddCreditsForOptObjCompl()
	{
		int objCount = GetCompletedOptObjCount();
		if (objCount > 0)
		{
			// Only the statistic is adjusted here, by the per-objective value times the count: 3
			// completed secondaries add 3 × that value. SetObjectiveState adds the credits
			// themselves when each secondary completes.
			CStats.AdjValue(EStats.CREDITS_FOUND, CCredits.GetCreditsValForComplOptObj() * objCount, 0, string.Empty, false, true);
		}
	}
	
}
