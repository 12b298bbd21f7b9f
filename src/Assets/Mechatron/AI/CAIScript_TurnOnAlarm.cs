using UnityEngine;

public class CAIScript_TurnOnAlarm : AAIScriptedBehaviour 
{
	/// <summary>
	/// States only move forward: START, MOVING, ON_TARGET, FINISHED.
	/// </summary>
	private enum EState { START, MOVING, ON_TARGET, FINISHED };
	
	private const float c_DestinationTolerance = 0.2f;

	// set from outside
	public GameObject m_TargetDestination;

	public GameObject m_AlarmObject;
	
	// state machine for go to target
	private EState m_State;


	public override void InitScript(CCharacter scriptOwner)
	{
		m_State = EState.START;
		
		m_ScriptOwner = scriptOwner;

		// check if target has been reached
		float distance = CTools.GetPathDistance(scriptOwner.transform.position, m_TargetDestination.transform.position);
		// Negative distances mean no path and never count as reached.
		if((distance >= 0) && (distance < c_DestinationTolerance))
			m_State = EState.ON_TARGET;
	}


	public override TCharAction GetAction()
	{
		TCharAction result = new TCharAction();
		bool pathExists;

		// act appropriate to state
		switch(m_State)
		{
			case EState.START:
				// The state advances even when no path exists, so MOVING retries on the next call.
				m_State = EState.MOVING;

				result = MoveTo(m_TargetDestination.transform.position, out pathExists);
				if(! pathExists)
					result = Wait();

				break;

			case EState.MOVING:
				// check if target has been reached
				float distance = CTools.GetPathDistance(m_ScriptOwner.transform.position, m_TargetDestination.transform.position);
				if((distance >= 0) && (distance < c_DestinationTolerance))
				{
					m_State = EState.ON_TARGET;
					// Recurses once so that ON_TARGET acts in this same call; ON_TARGET itself
					// never recurses.
					result = GetAction();
					break;
				}

				result = MoveTo(m_TargetDestination.transform.position, out pathExists);
				if(! pathExists)
					result = Wait();

				break;

			case EState.ON_TARGET:
				// consider if character has moved at all this turn
				if(m_TurnOfLastMove == CTurnManager.GetCurrentTurn())
				{
					result = Wait();
				}
				else
				{
					// character did move - hit the switch
					m_State = EState.FINISHED;
					result.Action = ECharActions.REACH_FOR_ITEM;
					result.TargetObject = m_AlarmObject;

					// Clearing the script stops further calls, because FINISHED returns only an
					// empty action.
					m_ScriptOwner.GetAIComponent().SetScriptedBehaviour(null);
				}
					break;

			case EState.FINISHED:
				// should never be called
				break;
		}
	
		return result;
	}

}
