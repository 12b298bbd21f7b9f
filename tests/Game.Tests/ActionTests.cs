// The operators' actions in a level, from the player's taps (CInput -> CControls -> CLevelTapSolver -> CCharDestGhost ->
// CCharActionManager): selecting an operator, moving him.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class ActionTests
{
	// the screen point where `show` says a tap hits the character
	static string TapOn(string character)
	{
		string line = Program.Show().Find(shown => shown.StartsWith("  " + character + ": "));
		return "tap " + line.Substring(line.IndexOf("tap ") + 4);
	}

	// a tap on an operator selects him; a tap on the ground shows the way and its AP cost, a second tap there walks it
	[Fact]
	public void TapSelectsAnOperatorAndTwoTapsOnTheGroundMoveHim()
	{
		TestGame.Level();
		Program.Command(TapOn("Operator2"));
		Assert.Equal(1, CCharacterManager.GetActiveCharIdx());
		CCharacter marco = CCharacterManager.GetActiveChar();
		Vector3 start = marco.transform.position;

		Program.Command("tap 700 300");
		Assert.Contains(Program.Show(), line => line.StartsWith("  _GUIHUD/GUICamera/Anchor/PlacementGhostLabel: [2BFF00]1 AP"));
		Assert.Equal(start, marco.transform.position);
		Program.Command("tap 700 300");
		Engine.RunSeconds(3.0f);
		Assert.True(Vector3.Distance(start, marco.transform.position) > 3.0f);
		Assert.Equal(1, marco.GetCharDataComponent().GetCurrAP());
		Assert.Equal(ECharStates.IDLE, marco.GetCurrState());
		Assert.Empty(Engine.Exceptions);
	}
}
