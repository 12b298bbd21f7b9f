/*
 * Once no terrorist is left awake, fires each active CEnemyRemovedEvent in the scene whose listed
 * objectives are all completed. Firing runs its game events, deactivates its objects and switches
 * the event off, so each fires at most once.
 */
using UnityEngine;
using System.Collections.Generic;

public class CEnemyRemovedEvent : MonoBehaviour 
{
	public CMissionObjective[] m_RunIfObjectivesDone;
	public EGameEvent[] m_RunEventsOnInit;
	public GameObject[] m_GOsToDeactivate;


	public string[] m_RunEventsOnInitPar;
	
	public bool m_IsActive;
	
	public static void Evaluate()
	{
		// if any unremoved enemies exist, ignore all enemy disable events
		List<CCharacter> l_TerroristsList = CCharacterManager.GetTerroristsList();
		foreach(CCharacter l_Char in l_TerroristsList)
		{
			// Only DEAD and SLEEPING count as removed; an empty terrorist list passes straight
			// through.
			if(l_Char.GetCharState() != ECharStates.DEAD && l_Char.GetCharState() != ECharStates.SLEEPING)
			{
				return;
			}
		}
		
		CEnemyRemovedEvent[] l_Events = FindObjectsOfType(typeof(CEnemyRemovedEvent)) as CEnemyRemovedEvent[]; 
		
		foreach(CEnemyRemovedEvent l_Event in l_Events)
		{
			// active events
			if(l_Event.m_IsActive)
			{
				bool l_AllObjectivesDone = true;
				
				foreach(CMissionObjective l_Obj in l_Event.m_RunIfObjectivesDone)
				{
					if(l_Obj.GetObjectiveState() != CMissionObjective.EMissionObjectiveState.COMPLETED)
					{
						l_AllObjectivesDone = false;
					}
				}

				if(l_AllObjectivesDone)
				{
					// An empty objective array counts as done. An event index past the parameter
					// array gets an empty string, and NONE entries are passed on as well.
					for(int i = 0; i < l_Event.m_RunEventsOnInit.Length; ++i)
					{
						CGameEvents.ProcessGameEvents(l_Event.m_RunEventsOnInit[i]
													, i < l_Event.m_RunEventsOnInitPar.Length ? l_Event.m_RunEventsOnInitPar[i] : ""
													, null);
													
					}
					foreach(GameObject l_GO in l_Event.m_GOsToDeactivate)
					{
						l_GO.SetActive(false);
					}
					l_Event.m_IsActive = false;
				}
			}
		}		
	}
}
