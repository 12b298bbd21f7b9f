using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs the terrorists' turn as a coroutine. The static members go through s_Instance, so an
/// instance must have run Awake before ProcessTurn is called.
/// </summary>
public class CComputerBrain : MonoBehaviour
{
	//static member - lety akakoliv trida ziskat pristup k ruznym metodam
	//prirazeni k instanci v Awake()
	private static CComputerBrain s_Instance;
	//tasky ktere by mel nekdo udelat
	private List<CAITask> m_TasksList = new List<CAITask>();
	//kdo chodi a kdo ted streli
	private List<CCharacter> m_DoersList; 
	//mozna prirazeni
	private List<CAIPossibleAssignment> m_PossibleAssignmentsList = new List<CAIPossibleAssignment>();
	//posledni procesovana postava
	private CCharacter m_LastProcessedCharacter;
	
	private void Awake()
	{
		CComputerBrain.s_Instance = this;
	}
	
	//process turnu pouzivaji i teroristi
	public static IEnumerator ProcessTurn()
	{
		// Cleared so that GetLastProcessedCharacter returns null until the first action of this
		// turn.
		CComputerBrain.s_Instance.m_LastProcessedCharacter = null;
		
		//dostane z character manageru list teroristu
		CComputerBrain.s_Instance.GetDoersList();
		//counter procesovanych ap
		int processedDoersAPCount = 0;
		//docasny list teroristu
		List<CCharacter> terroristList = CCharacterManager.GetAliveTerroristsList();
		//pocet ap = pocet teronu * 2
		int totalDoersAPCount = (terroristList.Count * 2);
		
		//vsem terorum vynuluj ap, ktere vyuzili v turnu hrace
		foreach (CCharacter terror in terroristList)
		{
			terror.GetAIComponent().ResetStartTurnStates();
		}
		
		// The loop ends once no terrorist is both aware of an enemy and left with AP.
		while (CComputerBrain.s_Instance.GetDoersCount() > 0) 
		{
			// Think rebuilds the tasks from the current doers before every pick, so targets and AP
			// stay current.
			CComputerBrain.s_Instance.Think();
			//procesne task, nejlepsiho terouse z important listu
			yield return CComputerBrain.s_Instance.StartCoroutine(CComputerBrain.s_Instance.ProcessMostImportantTask(null));
			
			// The wait happens only when the player can see the actor, so visible actions can be
			// followed.
			if (CCharacterManager.IsCharacterVisibleGlobally(CComputerBrain.s_Instance.m_LastProcessedCharacter))
			{
				yield return new WaitForSeconds(1.0f);
			}

			//procesovany turn
			processedDoersAPCount++;
			CGUITurnProgressBar.SetProgressBarValue(processedDoersAPCount / (float)totalDoersAPCount);
			
			//hra skoncila, kdyz je doveden, presun se o uroven vyse a vratime se k processTurnu v cturnmanageru
			if (CLevelInit.GetMissionDoneState() != EMissionDoneResult.NOT_DONE)
			{
				// Returns early without setting the bar to 100 %.
				yield break;
			}
			
			//snazi se udelat tasky, pro postavu, kterou urcim v predchozim Process most important task
			CCharacter lastChar = CComputerBrain.s_Instance.m_LastProcessedCharacter;
			// The second action is limited to the same character, so one terrorist finishes both
			// actions before another starts.
			if (lastChar.GetCharDataComponent().GetCurrAP() > 0 && lastChar.GetCharState() != ECharStates.DEAD)
			{
				CComputerBrain.s_Instance.Think();
				yield return CComputerBrain.s_Instance.StartCoroutine(CComputerBrain.s_Instance.ProcessMostImportantTask(
					CComputerBrain.s_Instance.m_LastProcessedCharacter));
				
				if (CCharacterManager.IsCharacterVisibleGlobally(CComputerBrain.s_Instance.m_LastProcessedCharacter))
				{
					yield return new WaitForSeconds(1.0f);
				}
			}
			
			// Filters again after both actions, so spent or still-unaware terrorists drop out.
			CComputerBrain.s_Instance.GetDoersList();
			
			//procesovany dalsi turn
			processedDoersAPCount++;
			CGUITurnProgressBar.SetProgressBarValue(processedDoersAPCount / (float)totalDoersAPCount);
			
			if (CLevelInit.GetMissionDoneState() != EMissionDoneResult.NOT_DONE)
			{
				yield break;
			}
		}
		
		// Terrorists that still have AP here were unaware and now patrol. Each patrol counts as
		// two progress steps.
		foreach (CCharacter chr in CCharacterManager.GetAliveTerroristsList())
		{
			if (chr.GetCharDataComponent().GetCurrAP() > 0)
			{
				yield return CComputerBrain.s_Instance.StartCoroutine(chr.GetAIComponent().ProcessPatrol());
				processedDoersAPCount += 2;
				CGUITurnProgressBar.SetProgressBarValue(processedDoersAPCount / (float)totalDoersAPCount);
			}
		}
		
		//nastavuje progressbar na 100%
		CGUITurnProgressBar.SetProgressBarValue(1.0f);
	}
	
	//vrati posledni procesovanou postavu
	public static CCharacter GetLastProcessedCharacter()
	{
		return (CComputerBrain.s_Instance.m_LastProcessedCharacter);
	}
	
	private void GetDoersList()
	{
		// Awareness is spread first, so newly alerted terrorists join the doers.
		UpdateAwareness();
		//list s od manager teroru
		this.m_DoersList = CCharacterManager.GetAliveTerroristsList();
		
		//odstran ty, kteri nevidi hrac, tedy nevi o nepratelich
		//http://stackoverflow.com/questions/12214495/list-removeat-cannot-read-field-in-for-loop
		//http://stackoverflow.com/questions/7630159/how-to-avoid-removing-items-from-list-while-enumerating-using-foreach-loop
		//kontrola, jestli maji ap na dalsi collback
		for (int i = this.m_DoersList.Count - 1; i >= 0; i-- ) 
		{
			if (!this.m_DoersList[i].GetAIComponent().IsAwareOfEnemy() || this.m_DoersList[i].GetCharDataComponent().GetCurrAP() == 0)
			{
				this.m_DoersList.RemoveAt(i);
			}
		}
	}
	
	//vsechny ap
	private int GetTotalAPsAvailable()
	{
		int ret = 0;
		
		for (int i = 0; i < this.m_DoersList.Count; i++)
		{
			ret += this.m_DoersList[i].GetCharDataComponent().GetCurrAP();
		}
		return (ret);
	}
	
	private int GetDoersCount()
	{
		return (this.m_DoersList.Count);
	}
	
	private void Think()
	{
		CCharacter character;
		// Both lists and every doer's task are cleared, so nothing from the previous pick
		// survives.
		this.m_TasksList.Clear();
		this.m_PossibleAssignmentsList.Clear();
		
		for (int i = 0; i < this.m_DoersList.Count; i++)
		{
			character = this.m_DoersList[i];
			//stare prirazeni AI tasku smaz
			character.GetAIComponent().ClearTask();
		}
		
		GatherTasks();
		//a az se kompiluji do Assignment listu
		GenerateAssignments();
	}
	
	//Gathering tasku
	private void GatherTasks()
	{
		
		CCharacterVisDictionaryGlobal characters = (CCharacterManager.GetComputersGlobalVisibility());
		CCharacter character;
		
		CCharacter lastAttacker;
		
		foreach (CCharacter doer in this.m_DoersList)
		{
			// These self tasks target the doer itself.
			this.m_TasksList.Add(new CAITask(EAITaskType.HEAL, doer));
			this.m_TasksList.Add(new CAITask(EAITaskType.RELOAD, doer));
			this.m_TasksList.Add(new CAITask(EAITaskType.GET_INTO_COVER, doer));
			this.m_TasksList.Add(new CAITask(EAITaskType.MOVE_TO_SHOOTING_SOURCE, doer));
			this.m_TasksList.Add(new CAITask(EAITaskType.MOVE_TO_EXPLOSION_SOURCE, doer));
			this.m_TasksList.Add(new CAITask(EAITaskType.OVERWATCH, doer));
			
			if (doer.GetAIComponent().m_AIBehaviourSpecialType == EAIBehaviourSpecialType.ATTACK_WAVE)
			{
				// Adds a move task with a null target.
				this.m_TasksList.Add(new CAITask(EAITaskType.MOVE_TO_ENEMY, null));
			}
			
			lastAttacker = doer.GetAIComponent().GetLastAttacker();
			
			if (lastAttacker == null)
			{
				continue;
			}
			
			if (lastAttacker.GetCharState() == ECharStates.INCAPACITATED)
			{
				continue;
			}
			
			//last attacker neni v globalni viditelnosti, tasky se pridaji zvlast
			if (!characters.ContainsKey(lastAttacker))
			{
				// Attackers that are in the global visibility map are handled by the loop below.
				// Adding them here too would duplicate their tasks.
				this.m_TasksList.Add(new CAITask(EAITaskType.ATTACK_ENEMY, lastAttacker));
				this.m_TasksList.Add(new CAITask(EAITaskType.THROW_GRENADE, lastAttacker));
				this.m_TasksList.Add(new CAITask(EAITaskType.MOVE_TO_ENEMY, lastAttacker));
			}
		}
		
		
		foreach (KeyValuePair<CCharacter, TCharacterVisGlobal> pair in characters)
		{
			character = pair.Key;
			
			if (character.GetCharState() == ECharStates.DEAD)
			{
				continue;
			}
			if (character.GetCharState() == ECharStates.INCAPACITATED)
			{
				continue;
			}
			
			// Only enemies seen in the current turn become targets.
			if (pair.Value.LastTurnSeen != CTurnManager.GetCurrentTurn())
			{
				continue;
			}
			
			this.m_TasksList.Add(new CAITask(EAITaskType.ATTACK_ENEMY, character));
			this.m_TasksList.Add(new CAITask(EAITaskType.THROW_GRENADE, character));
			this.m_TasksList.Add(new CAITask(EAITaskType.MOVE_TO_ENEMY, character));
		}
	}
	
	private void GenerateAssignments()
	{
		foreach (CCharacter doer in this.m_DoersList)
		{
			// Scripted doers get a single SCRIPTED assignment and ignore the gathered tasks.
			if (doer.GetAIComponent().m_AIBehaviourSpecialType == EAIBehaviourSpecialType.SCRIPT)
			{
				//prirazeni scriptu charum
				this.m_PossibleAssignmentsList.Add(new CAIPossibleAssignment(new CAITask(EAITaskType.SCRIPTED, null), doer));
			}
			else
			{
				// Every doer is checked against every task, including tasks gathered for other
				// doers; IsTaskSuitable decides.
				foreach (CAITask task in this.m_TasksList)
				{
					if (doer.GetAIComponent().IsTaskSuitable(task))
					{
						this.m_PossibleAssignmentsList.Add(new CAIPossibleAssignment(task, doer));
					}
				}
			}
		}
	}
	
	//procesne taks z nejcennejsich tasku
	private IEnumerator ProcessMostImportantTask(CCharacter charImportant)
	{
		// Any score beats MinValue, and the strict > keeps the first of equal scores.
		float maxScore = float.MinValue;
		int maxIndex = -1;
		
		for (int i = 0; i < this.m_PossibleAssignmentsList.Count; i++)
		{
			// When charImportant is set, only that character's assignments compete.
			if ((charImportant != null) && (this.m_PossibleAssignmentsList[i].GetPossibleTaskDoer() != charImportant))
			{
				continue;
			}
			
			float actScore = this.m_PossibleAssignmentsList[i].ComputeScore();
			if (actScore > maxScore)
			{
				maxIndex = i;
				maxScore = actScore;
			}
		}
		
		this.m_LastProcessedCharacter = m_PossibleAssignmentsList[maxIndex].Assign();
		
		yield return StartCoroutine(this.m_LastProcessedCharacter.GetAIComponent().ProcessTask());
	}
	
	private void UpdateAwareness()
	{
		bool wave = true;
		List<CCharacter> terrosList = CCharacterManager.GetAliveTerroristsList();
		
		// Passes repeat until one leaves nobody newly aware. A terrorist whose awareness depends
		// on another's therefore still becomes aware, whatever the list order.
		while(wave)
		{
			wave = false;
			for (int i = 0; i < terrosList.Count; i++)
			{
				CCharacter terror = terrosList[i];
				if (terror.GetAIComponent().IsAwareOfEnemy())
				{
					continue;
				}
				
				if (terror.GetAIComponent().UpdateAwareness())
				{
					wave = true;
				}
			}
		}
	}
	
}
