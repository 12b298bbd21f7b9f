// Boot Camp's basic tutorial (Scene_0_0, BASIC_TUTORIAL) from the main menu: CTutorialFlow's hint after the opening
// dialog, then the stages that the squad's own actions move on (CCharMovement: cover; CCharActionManager: kills;
// CCharacter: heal), to its end, which opens Operation No Deal and Boot Camp's mission 2.
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class TutorialTests
{
	const string c_Hint = "_GUIHUD/GUICamera/Anchor/TutorialHints/Panel/";
	const string c_Buttons = "_GUIHUD/GUICamera/Anchor/Panel HUD/Anchor BL/ActiveCharHUD/";

	// a shot of the range's shooter is heard within the shooter's clip (11 s)
	static bool ShotHeard()
	{
		// It returns true at the first frame the sound's object is found, and false when none came
		// within 360 frames.
		for (int i = 0; i < 360; ++i)
		{
			Engine.Frame();
			if (GameObject.Find("ShotSoundSource") != null)
			{
				return true;
			}
		}
		return false;
	}

	static void Kill(string terrorist)
	{
		// The hit is a shot from the first operator, so it counts as the squad's kill.
		GameObject.Find("_Characters/" + terrorist).GetComponent<CCharacter>().Hit(300, CCharacterManager.GetOperatorForIdx(0).gameObject, Vector3.forward, false, EHitDamageType.SHOT);
		Engine.RunSeconds(3.0f);
	}

	[Fact]
	public void TheTutorialPlayedToItsEndOpensOperationNoDeal()
	{
		string dataPath = TestGame.MainMenu();
		TestGame.ChooseMission("ButtonBootCamp", 1);
		TestGame.WaitForControls(true, "Scene_0_0");
		Assert.Equal(1, CTutorial.GetCurrTutorialStage());
		Assert.Contains("TAKE COVER", CMissionObjective.GetFormatedObjectivesList(CMissionObjective.EMissionObjectiveType.PRIMARY, CMissionObjective.EMissionObjectiveState.NOTDEF));
		// Marco has no HUD button until he wakes.
		Assert.Null(GameObject.Find(c_Buttons + "Char2 New"));
		Assert.True(ShotHeard());   // the range's shooter (CNPCBootCampShooter), in the first stages only
		// The hint's first click turns TAP TO CONTINUE into TAP TO HIDE, and the second hides it
		// and moves the stage on.
		Assert.Contains("  " + c_Hint + "TapToContinue: TAP TO CONTINUE", Program.Show());
		Program.Command("click " + c_Hint + "ButtonHint");
		Assert.Contains("  " + c_Hint + "TapToContinue: TAP TO HIDE", Program.Show());
		// A button takes no second click within half a second (CGUIButton).
		Engine.RunSeconds(1.0f);
		Program.Command("click " + c_Hint + "ButtonHint");
		Engine.RunSeconds(2.0f);
		Assert.Equal(2, CTutorial.GetCurrTutorialStage());
		Program.Command("click " + c_Hint + "ButtonHint");   // no hint up: nothing moves on
		Assert.Equal(2, CTutorial.GetCurrTutorialStage());

		// cover by the crate (Ian's magazine is full, so the reload step is skipped): the others wake up
		string tap = ActionTests.TapAt(new Vector3(4.0f, 0.0f, 2.3f));
		Program.Command(tap);
		Engine.RunSeconds(0.5f);
		Program.Command(tap);
		Engine.RunSeconds(4.0f);
		Assert.Equal(4, CTutorial.GetCurrTutorialStage());
		// This waits out any dialog the wake-up opened.
		TestGame.WaitForControls(false, "Scene_0_0");
		// The shooter is heard in the first stages only.
		Assert.False(ShotHeard());
		Assert.Equal(ECharStates.IDLE, CCharacterManager.GetOperatorForIdx(1).GetCurrState());
		Assert.Equal(ECharStates.IDLE, CCharacterManager.GetOperatorForIdx(0).GetCurrState());   // his move ended before they woke
		Assert.Equal(ECharStates.SLEEPING, CCharacterManager.GetOperatorForIdx(2).GetCurrState());
		Assert.Contains("  " + c_Buttons + "Char2 New/Name: MARCO", Program.Show());   // woken (CCharacter.WakeUpChar): his HUD button
		Assert.Null(GameObject.Find(c_Buttons + "Char3 New"));

		// the target downrange, then the two woken enemies; Marco was hit meanwhile: the end waits for his heal
		Kill("Terrorist3");
		Assert.Equal(5, CTutorial.GetCurrTutorialStage());
		CCharacter marco = CCharacterManager.GetOperatorForIdx(1);
		// 50 HP puts up Obj_HealMarco.
		marco.GetCharDataComponent().SetHP(50);
		Engine.RunSeconds(1.0f);
		Assert.True(GameObject.Find("_Gameplay/Obj_HealMarco").GetComponent<CMissionObjective>().IsActive());
		Kill("Terrorist1");
		Kill("Terrorist2");
		// Both kills are in, yet the level is not done: the heal is still owed.
		Assert.Equal(EMissionDoneResult.NOT_DONE, CLevelInit.GetMissionDoneState());
		marco.HealOperator(25);
		Engine.RunSeconds(2.0f);
		Assert.Equal(6, CTutorial.GetCurrTutorialStage());
		TestGame.WaitForControls(false, "Scene_0_0");   // Marco's thanks (Dlg_Tut6), then the end
		Assert.Contains(Program.Show(), line => line.Contains("MISSION ACCOMPLISHED") && line.Contains("Basic training complete.") && line.EndsWith("Operation No Deal unlocked!"));
		Assert.DoesNotContain(Program.Show(), line => line.Contains("Time played: 0s"));   // up to the end, the datapad never opened

		Program.Command("click _GUIHUD/GUICamera/Anchor/Panel HUD/Anchor Middle/MissionEndTextPanel/ButtonMainMenu");
		// The same folder keeps the progress the tutorial gave.
		TestGame.MainMenu(dataPath);
		Assert.True(CLevelUnlocking.GetCampaignUnlockState(CLevelUnlocking.CAMPAIGN_CLIFF));
		Assert.True(CLevelUnlocking.GetLevelUnlockState(CLevelUnlocking.CAMPAIGN_CLIFF, 4));
		// Boot Camp's mission 2 is campaign 0, level 2.
		Assert.True(CLevelUnlocking.GetLevelUnlockState(0, 2));
		Assert.Empty(Engine.Exceptions);
	}

	// Boot Camp, mission 2 (EXP_ZONES): CLevelInit spawns the XP training's enemies; an XP spot gives its XP, kept for
	// the team screen, which spends it; the way out ends the training won (XP gathered)
	[Fact]
	public void TheXPTrainingsSpotGivesXPThatTheTeamScreenShows()
	{
		string dataPath = TestGame.MainMenu();
		// It is unlocked straight away, with no tutorial played.
		CLevelUnlocking.SetLevelUnlockState(0, 2, true);
		TestGame.ChooseMission("ButtonBootCamp", 2);
		TestGame.BriefingContinue("Scene_0_0");
		// This leaves the equip screen with nothing equipped.
		Program.Command("click _GUIEquip/2D Camera/Panel/Panel2/ButtonExit");
		TestGame.WaitForControls(false, "Scene_0_0");
		Assert.False(CTutorial.IsActive());
		Assert.NotEqual(ECharStates.SLEEPING, GameObject.Find("_Characters/Terrorist4").GetComponent<CCharacter>().GetCurrState());
		Assert.DoesNotContain("TAKE COVER", CMissionObjective.GetFormatedObjectivesList(CMissionObjective.EMissionObjectiveType.PRIMARY, CMissionObjective.EMissionObjectiveState.NOTDEF));

		int xp = CExperiencePoints.GetCurrent();
		string tap = ActionTests.TapAt(new Vector3(3.0f, 0.0f, 3.5f));
		Program.Command(tap);
		Engine.RunSeconds(0.5f);
		Program.Command(tap);
		Engine.RunSeconds(5.0f);
		Assert.Equal(xp + 25, CExperiencePoints.GetCurrent());
		Assert.NotNull(GameObject.Find("_Gameplay/XP Spot1 Taken"));

		for (int i = 0; i < 4; ++i)
		{
			// The four operators are set down at the way out: x -1.0, -0.3, 0.4 and 1.1 along z
			// -12.
			CCharacterManager.GetOperatorForIdx(i).transform.position = new Vector3(-1.0f + 0.7f * i, 0.0f, -12.0f);
		}
		Engine.RunSeconds(3.0f);
		Assert.Contains(Program.Show(), line => line.Contains("STATUS: MISSION ACCOMPLISHED") && line.Contains("XP gained: 25"));
		Program.Command("click _GUIHUD/GUICamera/Anchor/Panel HUD/Anchor Middle/MissionEndTextPanel/ButtonMainMenu");
		// The same folder keeps the XP for the team screen.
		TestGame.MainMenu(dataPath);
		Program.Command("click " + TestGame.c_Menu + "PanelMainMenu/ButtonTeam");
		Engine.RunSeconds(1.0f);
		Program.Command("click " + TestGame.c_Menu + "PanelTeam/SkillsPanel/ButtonSkillExplosives");
		Engine.RunSeconds(1.0f);
		// The XP is read again on the team screen, and raising the skill spends from it.
		xp = CExperiencePoints.GetCurrent();
		Assert.Contains(Program.Show(), line => line.StartsWith("  " + TestGame.c_Menu + "PanelTeam/SkillDetailWindow/RaiseInfo: ") && line.EndsWith("(you have " + xp + " XP)"));
		Program.Command("click " + TestGame.c_Menu + "PanelTeam/SkillDetailWindow/ButtonRaise");
		Assert.True(CExperiencePoints.GetCurrent() < xp);
		Assert.Empty(Engine.Exceptions);
	}
}
