// Boot Camp's basic tutorial (Scene_0_0, BASIC_TUTORIAL) from the main menu: CTutorialFlow's hint after the opening
// dialog, then the stages that the squad's own actions move on (CCharMovement: cover; CCharActionManager: kills;
// CCharacter: heal), to its end, which opens Operation No Deal and Boot Camp's mission 2.
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class TutorialTests
{
	const string c_Hint = "_GUIHUD/GUICamera/Anchor/TutorialHints/Panel/";

	static void Kill(string terrorist)
	{
		GameObject.Find("_Characters/" + terrorist).GetComponent<CCharacter>().Hit(300, CCharacterManager.GetOperatorForIdx(0).gameObject, Vector3.forward, false, EHitDamageType.SHOT);
		Engine.RunSeconds(3.0f);
	}

	[Fact]
	public void TheTutorialPlayedToItsEndOpensOperationNoDeal()
	{
		string dataPath = TestGame.MainMenu();
		foreach (string button in new string[] { "PanelMainMenu/ButtonPlay", "PanelCampaingSelect/ButtonBootCamp", "PanelMissionPanel/ButtonMission1" })
		{
			Program.Command("click " + TestGame.c_Menu + button);
			Engine.RunSeconds(1.0f);
		}
		TestGame.WaitForControls(true, "Scene_0_0");
		Assert.Equal(1, CTutorial.GetCurrTutorialStage());
		Assert.Contains("  " + c_Hint + "TapToContinue: TAP TO CONTINUE", Program.Show());
		Program.Command("click " + c_Hint + "ButtonHint");
		Assert.Contains("  " + c_Hint + "TapToContinue: TAP TO HIDE", Program.Show());
		Engine.RunSeconds(1.0f);
		Program.Command("click " + c_Hint + "ButtonHint");
		Engine.RunSeconds(2.0f);
		Assert.Equal(2, CTutorial.GetCurrTutorialStage());
		Program.Command("click " + c_Hint + "ButtonHint");   // no hint up: nothing moves on
		Assert.Equal(2, CTutorial.GetCurrTutorialStage());

		// cover by the crate (Ian's magazine is full, so the reload step is skipped): the others wake up
		Vector3 spot = CCameraManager.GetStrategyCamera().GetCameraComponent().WorldToScreenPoint(new Vector3(4.0f, 0.0f, 2.3f));
		string tap = string.Format(System.Globalization.CultureInfo.InvariantCulture, "tap {0:0} {1:0}", spot.x, spot.y);
		Program.Command(tap);
		Engine.RunSeconds(0.5f);
		Program.Command(tap);
		Engine.RunSeconds(4.0f);
		Assert.Equal(4, CTutorial.GetCurrTutorialStage());
		TestGame.WaitForControls(false, "Scene_0_0");
		Assert.Equal(ECharStates.IDLE, CCharacterManager.GetOperatorForIdx(1).GetCurrState());

		// the target downrange, then the two woken enemies; Marco was hit meanwhile: the end waits for his heal
		Kill("Terrorist3");
		Assert.Equal(5, CTutorial.GetCurrTutorialStage());
		CCharacter marco = CCharacterManager.GetOperatorForIdx(1);
		marco.GetCharDataComponent().SetHP(50);
		Engine.RunSeconds(1.0f);
		Assert.True(GameObject.Find("_Gameplay/Obj_HealMarco").GetComponent<CMissionObjective>().m_Active);
		Kill("Terrorist1");
		Kill("Terrorist2");
		Assert.Equal(EMissionDoneResult.NOT_DONE, CLevelInit.GetMissionDoneState());
		marco.HealOperator(25);
		Engine.RunSeconds(2.0f);
		Assert.Equal(6, CTutorial.GetCurrTutorialStage());
		Assert.Contains(Program.Show(), line => line.Contains("MISSION ACCOMPLISHED") && line.EndsWith("Operation No Deal unlocked!"));

		Program.Command("click _GUIHUD/GUICamera/Anchor/Panel HUD/Anchor Middle/MissionEndTextPanel/ButtonMainMenu");
		TestGame.MainMenu(dataPath);
		Assert.True(CLevelUnlocking.GetCampaignUnlockState(CLevelUnlocking.CAMPAIGN_CLIFF));
		Assert.True(CLevelUnlocking.GetLevelUnlockState(CLevelUnlocking.CAMPAIGN_CLIFF, 4));
		Assert.True(CLevelUnlocking.GetLevelUnlockState(0, 2));
		Assert.Empty(Engine.Exceptions);
	}
}
