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
		// The 1800 frames bound the enemy's turn; callers check the state or the turn afterwards.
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
		// The click switches the state at once, before any frame runs.
		Assert.Equal(ETurnState.ENM_ACTION_UNDERWAY, CTurnManager.GetCurrState());
		Assert.Equal(ESpecialStates.OVERWATCH, CCharacterManager.GetCharForIdx(0).GetStateManagerComponent().GetCurrentSpecialState());   // AP left
		// The button is gone while the enemy has the turn.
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

	// Operator4 walks out beyond his sight of Terrorist1 (26 m) and keeps an AP for overwatch; the others step back, so
	// that the guards come on after their shots: Terrorist1 walks into Operator4's sight and he fires in the enemy's turn.
	// The player's turn waits for the shot's end (where it takes its AP), so every operator starts it with full AP
	[Fact]
	public void ThePlayersTurnWaitsForAnOverwatchShotAndStartsWithFullAP()
	{
		TestGame.Level();
		Walk(4, new Vector3(10.05f, 0.0f, -8.32f));   // 2 AP
		UICamera.Click(GameObject.Find(c_EndTurn));
		WaitForPlayersTurn();

		Walk(4, new Vector3(12.5f, 0.0f, -12.0f));    // 1 AP
		for (int i = 1; i <= 3; ++i)
		{
			// Operators 1 to 3 step back to x 0, 1.5 and 3.0 along z -2.5.
			Walk(i, new Vector3(1.5f * (i - 1), 0.0f, -2.5f));
		}
		CCharacter watcher = GameObject.Find("_Characters/Operator4").GetComponent<CCharacter>();
		// This is taken before the turn ends, so the one overwatch shot shows as one round less.
		int ammo = watcher.GetWeaponManagerComponent().GetAmmoCount();
		UICamera.Click(GameObject.Find(c_EndTurn));
		WaitForPlayersTurn();
		Assert.Equal(3, CTurnManager.GetCurrentTurn());
		Assert.Equal(ammo - 1, watcher.GetWeaponManagerComponent().GetAmmoCount());   // his shot has ended
		Assert.Same(watcher, GameObject.Find("_Characters/Terrorist1").GetComponent<CCharacter>().GetAIComponent().GetLastAttacker());

		Engine.RunSeconds(3.0f);
		foreach (CCharacter op in CCharacterManager.GetOperatorsList())
		{
			// The incapacitated and the dead are not held to full AP.
			if (op.GetCharState() != ECharStates.INCAPACITATED && op.GetCharState() != ECharStates.DEAD)
			{
				Assert.Equal(op.GetCharDataComponent().GetMaxAP(), op.GetCharDataComponent().GetCurrAP());
			}
		}
		Assert.Empty(Engine.Exceptions);
	}

	// a key (Alpha1..4) selects the operator, two taps on a spot of the ground walk him there
	internal static void Walk(int number, Vector3 spot)
	{
		// Only Alpha1 to Alpha4 are used, so number runs from 1 to 4.
		Program.Command("key Alpha" + number);
		Engine.RunSeconds(1.0f);
		string tap = ActionTests.TapAt(spot);
		Program.Command(tap);
		Engine.RunSeconds(0.5f);
		Program.Command(tap);
		// Five seconds let the walk end before the next step.
		Engine.RunSeconds(5.0f);
	}

	// out of turn mode (no enemy about) there is no turn to end; the mission's "StartTurnMode" brings the turns back
	[Fact]
	public void TurnsEndOnlyInTurnMode()
	{
		TestGame.Level();
		// This ends turn mode as a mission event does.
		CControlEvents.ProcessControlEvents("EndTurnMode", 0, false);
		UICamera.Click(GameObject.Find(c_EndTurn));
		Engine.RunSeconds(1.0f);
		Assert.False(CTurnManager.IsTurnModeActive());
		Assert.Equal(ETurnState.WAITING_FOR_PLR_ACTION, CTurnManager.GetCurrState());
		// The click did nothing, so it is still turn 1.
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
		// Space switches the state at once, as the button's click does.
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
		// RESTART reloads the level, and this waits up to 600 frames for it with the datapad up.
		for (int i = 0; i < 600 && !(Application.loadedLevelName == TestGame.c_Level && CGUIDatapad.IsDatapadActive()); ++i)
		{
			Engine.Frame();
		}
		// The datapad that is up is the level's briefing, and the turns start over at 1.
		Assert.True(CGUIDatapad.GetIsActivatedAtLvlStart());
		Assert.Equal(1, CTurnManager.GetCurrentTurn());
		Assert.Empty(Engine.Exceptions);
	}
}
