/*
 * Each component fires its game event when the static scan's turn number and progress moment match
 * its settings, with the character named under _Characters as instigator.
 */
using UnityEngine;

// no serialization handling needed since the events are done during the game only
public class CTurnBasedEvent : MonoBehaviour
{
	public ETurnProgressTime	m_InitMoment;
	public EGameEvent			m_EventType;
	public string				m_EventStringPar;
	public string				m_CharacterName;
	public int					m_InitAtTurnNumber	= -1;

	bool						m_Done;

	void		RunEvent()
	{
		m_Done	= true;

		CGameEvents.ProcessGameEvents (m_EventType, m_EventStringPar, GameObject.Find ("_Characters/" + m_CharacterName));
	}


	public static void	ActivateTurnBasedInit(int currTurn, ETurnProgressTime turnProggress)
	{
		CTurnBasedEvent[]	events	= FindObjectsOfType (typeof (CTurnBasedEvent)) as CTurnBasedEvent[];

		foreach (CTurnBasedEvent evt in events)
		{
			// m_Done stays true after RunEvent, so a repeated scan for the same turn and moment
			// skips this component.
			if (evt.m_InitAtTurnNumber == currTurn && evt.m_InitMoment == turnProggress && evt.m_Done == false)
				evt.RunEvent ();
		}
	}
}
