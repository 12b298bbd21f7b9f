// The saved game: CTurnManager saves the level (CSaveGame) when the player's turn starts; the main menu's CONTINUE
// finds the save (CLoadGame.SavedGameExists, GetSavedGameLvlInfo) and loads its level, whose CLevelInit restores it
// (CLoadGame.Load): turn, operators, trigger zones, conditions.
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class SaveGameTests
{
	// two trigger zones of the mission, away from the operator (CLoadGame switches every zone off, then on again from the save)
	static void TriggerZones()
	{
		GameObject gameplay = Scenes.Go(null, "_Gameplay");
		foreach (string name in new string[] { "ZoneGate", "ZoneRoof" })
		{
			GameObject go = Scenes.Add<BoxCollider>(gameplay, name).gameObject;
			go.transform.position = new Vector3(name == "ZoneGate" ? 20.0f : -20.0f, 0.0f, 0.0f);
			CTriggerZone zone = go.AddComponent<CTriggerZone>();
			zone.m_ActiveOnConditions = zone.m_ConditionsToSetFalse = zone.m_ConditionsToSetTrue = new string[0];
			zone.m_HideGOs = new GameObject[0];
			zone.m_TiedToObjective = new CMissionObjective[0];
		}
	}

	// what the turn's save holds comes back from it: the fresh level of the same mission starts at turn 1 with a full
	// operator at the origin, its zones on and no condition set (the game clears them when a level goes)
	[Fact]
	public void ContinueRestoresTheLevelAsThePlayersTurnSavedIt()
	{
		string dataPath = TestGame.Level(TriggerZones);
		CCharacter op = CCharacterManager.GetActiveChar();
		op.GetCharDataComponent().SetHP(40);
		op.GetWeaponManagerComponent().SetAmmoCount(3);
		op.transform.position = new Vector3(3.0f, 0.0f, 4.0f);
		GameObject.Find("_Gameplay/ZoneRoof").GetComponent<CTriggerZone>().SetActiveState(false);
		CConditions.Set("Cond_2_2_DisabledAlarmIdx1", true);
		CConditions.Set("InjuredCharNearActChar", false);
		UICamera.Click(GameObject.Find("_GUIHUD/GUICamera/Anchor/EndTurn/ButtonEndTurn"));
		Engine.RunSeconds(1.0f);
		Assert.Equal(2, CTurnManager.GetCurrentTurn());

		TestGame.MainMenu(dataPath);
		TestGame.RegisterLevel(TriggerZones);
		Program.Command("click UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonContinue");
		TestGame.WaitForControls();

		Assert.True(CLevelInit.WasGameRestored());
		Assert.Equal(2, CTurnManager.GetCurrentTurn());
		op = CCharacterManager.GetActiveChar();
		Assert.Equal("Operator1", op.name);
		Assert.Equal(40.0f, op.GetCharDataComponent().GetHP());
		Assert.Equal(3, op.GetWeaponManagerComponent().GetAmmoCount());
		Assert.Equal(new Vector3(3.0f, 0.0f, 4.0f), op.transform.position);
		Assert.True(GameObject.Find("_Gameplay/ZoneGate").GetComponent<CTriggerZone>().IsActive());
		Assert.False(GameObject.Find("_Gameplay/ZoneRoof").GetComponent<CTriggerZone>().IsActive());
		Assert.True(CConditions.IsTrue("Cond_2_2_DisabledAlarmIdx1"));
		Assert.False(CConditions.IsTrue("InjuredCharNearActChar"));
		Assert.Empty(Engine.Exceptions);
	}
}
