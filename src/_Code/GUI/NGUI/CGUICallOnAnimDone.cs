/*
 * Both public methods do the same thing: they fire the control event named by m_EventName through
 * CControlEvents.ProcessControlEvents, with index -1, state false and no character.
 */
using UnityEngine;

//----------------------------------------------------------	
public class CGUICallOnAnimDone : MonoBehaviour 
{
	//----------------------------------------------------------
	public string m_EventName;
	
	//----------------------------------------------------------	
	public void EventGUIIngameMenuHidden()
	{
		CControlEvents.ProcessControlEvents(m_EventName, -1, false, Vector3.zero, -1, string.Empty);
	}
	
	//----------------------------------------------------------	
	public void EventOnAnimDone()
	{
		CControlEvents.ProcessControlEvents(m_EventName, -1, false, Vector3.zero, -1, string.Empty);
	}
}
