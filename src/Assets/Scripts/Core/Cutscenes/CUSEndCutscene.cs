/*
 * Timeline event that ends the running cutscene through CCutscenesManager when fired.
 */
using UnityEngine;

[USequencerEvent("Cutscene End")]
public class CUSEndCutscene : USEventBase 
{
	public override void FireEvent()
	{
		CCutscenesManager.EndCutscene();
	}
	
	public override void ProcessEvent(float deltaTime)
	{
		
	}
}
