/*
 * When fired, this timeline event makes the current cutscene seek its first audio track to
 * m_AudioTime if it has drifted more than 0.25 seconds.
 */
using UnityEngine;

[USequencerEvent("Sync Audio")]
public class CUSSyncAudio : USEventBase 
{
	public float	m_AudioTime = 0.0f;	
	
	public override void FireEvent()
	{
		CCutscenesManager.SyncAudio(m_AudioTime);
	}
	
	public override void ProcessEvent(float deltaTime)
	{
	}
}
