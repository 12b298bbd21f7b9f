// The saved game: CTurnManager saves the level (CSaveGame) when the player's turn starts; the main menu's CONTINUE
// finds the save (CLoadGame.SavedGameExists, GetSavedGameLvlInfo) and loads its level, whose CLevelInit restores it
// (CLoadGame.Load): turn, operators, trigger zones, conditions, the camera.
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class SaveGameTests
{
	const string c_ExitZone = "_Gameplay/[zone trig] Move to Exit Zone";

	// what the turn's save holds comes back from it: the fresh level of the same mission starts at turn 1 with a full
	// operator at his place, its zones on, no condition set (the game clears them when a level goes) and its camera
	// where the level starts it
	[Fact]
	public void ContinueRestoresTheLevelAsThePlayersTurnSavedIt()
	{
		string dataPath = TestGame.Level();
		CCharacter op = CCharacterManager.GetActiveChar();
		op.GetCharDataComponent().SetHP(80);
		op.GetWeaponManagerComponent().SetAmmoCount(3);
		op.transform.position = new Vector3(1.0f, 0.0f, -3.0f);
		GameObject.Find(c_ExitZone).GetComponent<CTriggerZone>().SetActiveState(false);
		CConditions.Set("Cond_2_2_DisabledAlarmIdx1", true);
		CConditions.Set("InjuredCharNearActChar", false);
		// The drag moves the camera 100 pixels away from where the level starts it. The tap on him
		// matches after CONTINUE only if the save brought the camera back.
		Program.Command("drag 640 200 540 200");
		Program.Command("click _GUIHUD/GUICamera/Anchor/EndTurn/ButtonEndTurn");
		// The save is made when turn 2 starts. The 900 frames bound the enemy's turn, and the
		// assert catches a turn that never came.
		for (int i = 0; i < 900 && CTurnManager.GetCurrentTurn() < 2; ++i)
		{
			Engine.Frame();
		}
		Assert.Equal(2, CTurnManager.GetCurrentTurn());
		Engine.RunSeconds(1.0f);
		// the enemy's turn may have hurt or moved him: the save holds him as the player's turn found him
		float hp = op.GetCharDataComponent().GetHP();
		Vector3 position = op.transform.position;
		int ammo = op.GetWeaponManagerComponent().GetAmmoCount();
		string seen = ActionTests.TapOn("Operator1");   // where the camera shows him
		// He is alive, and nothing raised him above the 80 set before the turn ended.
		Assert.InRange(hp, 1.0f, 80.0f);

		// The same folder is the game's next run on this computer, so the main menu finds the save
		// there.
		TestGame.MainMenu(dataPath);
		Program.Command("click " + TestGame.c_Menu + "PanelMainMenu/ButtonContinue");
		// A restored game has no opening dialog.
		TestGame.WaitForControls(false);

		Assert.True(CLevelInit.WasGameRestored());
		Assert.Equal(2, CTurnManager.GetCurrentTurn());
		op = CCharacterManager.GetActiveChar();
		Assert.Equal("Operator1", op.name);
		Assert.Equal(hp, op.GetCharDataComponent().GetHP());
		Assert.Equal(ammo, op.GetWeaponManagerComponent().GetAmmoCount());
		Assert.Equal(position, op.transform.position);
		Assert.Equal(seen, ActionTests.TapOn("Operator1"));
		Assert.False(GameObject.Find(c_ExitZone).GetComponent<CTriggerZone>().IsActive());
		Assert.True(CConditions.IsTrue("Cond_2_2_DisabledAlarmIdx1"));
		Assert.False(CConditions.IsTrue("InjuredCharNearActChar"));
		Assert.Empty(Engine.Exceptions);
	}
}
