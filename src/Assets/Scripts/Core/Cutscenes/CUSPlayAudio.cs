/*
 * Timeline event registered as "Play Audio"; its fire and process handlers do nothing.
 */
using UnityEngine;

[USequencerEvent("Play Audio")]
public class CUSPlayAudio : USEventBase 
{
	public float	m_AudioName;	
	
	public override void FireEvent()
	{
		
	}
	
	public override void ProcessEvent(float deltaTime)
	{
		
	}
}
