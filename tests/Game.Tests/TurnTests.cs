// Turns (CTurnManager, put on _GeneralManager and switched on by CLevelInit, with CCharacterManager and CComputerBrain):
// the HUD's END TURN button hands the turn to the enemy (operators with AP left watch over it), whose turn hands it back.
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class TurnTests
{
	const string c_EndTurn = "_GUIHUD/GUICamera/Anchor/EndTurn/ButtonEndTurn";

	internal static void WaitForPlayersTurn()
	{
		for (int i = 0; i < 1800 && CTurnManager.GetCurrState() != ETurnState.WAITING_FOR_PLR_ACTION; ++i)
		{
			Engine.Frame();
		}
	}

	[Fact]
	public void EndTurnHandsTheTurnToTheEnemyAndBackToThePlayer()
	{
		TestGame.Level();
		Assert.True(CTurnManager.IsTurnModeActive());
		Assert.Equal(ETurnState.WAITING_FOR_PLR_ACTION, CTurnManager.GetCurrState());
		Assert.Equal(1, CTurnManager.GetCurrentTurn());

		UICamera.Click(GameObject.Find(c_EndTurn));
		Assert.Equal(ETurnState.ENM_ACTION_UNDERWAY, CTurnManager.GetCurrState());
		Assert.Equal(ESpecialStates.OVERWATCH, CCharacterManager.GetCharForIdx(0).GetStateManagerComponent().GetCurrentSpecialState());   // AP left
		Assert.Null(GameObject.Find(c_EndTurn));
		Assert.NotNull(GameObject.Find("_GUIHUD/GUICamera/Anchor/EnemyTurnIndicator"));

		WaitForPlayersTurn();
		Assert.Equal(ETurnState.WAITING_FOR_PLR_ACTION, CTurnManager.GetCurrState());
		Assert.Equal(2, CTurnManager.GetCurrentTurn());
		Assert.Equal(ECharStates.SLEEPING, GameObject.Find("_Characters/Terrorist4").GetComponent<CCharacter>().GetCurrState());   // no turn before his spawn
		Assert.NotNull(GameObject.Find(c_EndTurn));
		Assert.Null(GameObject.Find("_GUIHUD/GUICamera/Anchor/EnemyTurnIndicator"));
		Assert.Empty(Engine.Exceptions);
	}

	// out of turn mode (no enemy about) there is no turn to end; the mission's "StartTurnMode" brings the turns back
	[Fact]
	public void TurnsEndOnlyInTurnMode()
	{
		TestGame.Level();
		CControlEvents.ProcessControlEvents("EndTurnMode", 0, false);
		UICamera.Click(GameObject.Find(c_EndTurn));
		Engine.RunSeconds(1.0f);
		Assert.False(CTurnManager.IsTurnModeActive());
		Assert.Equal(ETurnState.WAITING_FOR_PLR_ACTION, CTurnManager.GetCurrState());
		Assert.Equal(1, CTurnManager.GetCurrentTurn());

		CControlEvents.ProcessControlEvents("StartTurnMode", 0, false);
		Assert.True(CTurnManager.IsTurnModeActive());
		UICamera.Click(GameObject.Find(c_EndTurn));
		WaitForPlayersTurn();
		Assert.Equal(2, CTurnManager.GetCurrentTurn());
	}

	// Space ends the turn as the button does (CInput); Escape opens the datapad, which stops the time: CONTINUE lets it
	// run, RESTART starts the level again from its briefing
	[Fact]
	public void SpaceEndsTheTurnEscapePausesAndRestartStartsOver()
	{
		TestGame.Level();
		Program.Command("key Space");
		Assert.Equal(ETurnState.ENM_ACTION_UNDERWAY, CTurnManager.GetCurrState());
		WaitForPlayersTurn();
		Engine.RunSeconds(3.0f);
		Assert.Equal(2, CTurnManager.GetCurrentTurn());

		Program.Command("key Escape");
		Engine.RunSeconds(1.0f);
		Assert.True(CGUIDatapad.IsDatapadActive());
		Assert.Equal(0.0f, Time.timeScale);
		Program.Command("click _GUIDatapad/Camera/AnchorCenterObj/ButtonExit");
		Engine.RunSeconds(1.0f);
		Assert.Equal(1.0f, Time.timeScale);

		Program.Command("key Escape");
		Engine.RunSeconds(1.0f);
		Program.Command("click _GUIDatapad/Camera/AnchorCenterObj/ButtonRestart");
		for (int i = 0; i < 600 && !(Application.loadedLevelName == TestGame.c_Level && CGUIDatapad.IsDatapadActive()); ++i)
		{
			Engine.Frame();
		}
		Assert.True(CGUIDatapad.GetIsActivatedAtLvlStart());
		Assert.Equal(1, CTurnManager.GetCurrentTurn());
		Assert.Empty(Engine.Exceptions);
	}
}
