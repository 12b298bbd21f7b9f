// The mission's scripting and its end in Scene_2_4: the kill trigger (CEnemyRemovedEvent) completes the first objective
// once no guard is up; the exit zone (CTriggerZone, all operators, no enemy up nearby) completes the second and fires
// the level's EndZoneReached (CGameEvents -> CControlEvents -> CMissionState): the end panel, rewards, the save cleared.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class MissionTests
{
	const string c_EndPanel = "_GUIHUD/GUICamera/Anchor/Panel HUD/Anchor Middle/MissionEndTextPanel/";

	static CMissionObjective Objective(string name)
	{
		return GameObject.Find("_Gameplay/" + name).GetComponent<CMissionObjective>();
	}

	// the squad steps into the exit zone (past the guards' yard)
	static void IntoTheExitZone()
	{
		for (int i = 0; i < 4; ++i)
		{
			// Operators 0 to 3 stand at x = -1.0, -0.3, 0.4 and 1.1 on z = 14, side by side inside
			// the zone.
			CCharacterManager.GetCharForIdx(i).transform.position = new Vector3(-1.0f + 0.7f * i, 0.0f, 14.0f);
		}
		Engine.RunSeconds(1.0f);
	}

	// Ian shoots the three guards down
	static void GuardsDown()
	{
		GameObject ian = CCharacterManager.GetCharForIdx(0).gameObject;
		for (int i = 1; i <= 3; ++i)
		{
			// The 300 damage is credited to Ian as a shot. The sitrep's "Enemies killed: 3" counts
			// these kills.
			GameObject.Find("_Characters/Terrorist" + i).GetComponent<CCharacter>().Hit(300, ian, Vector3.forward, false, EHitDamageType.SHOT);
		}
		Engine.RunSeconds(3.0f);
	}

	// in the exit zone while the guards are up the squad is told to take them out first; once they are down (shot by Ian)
	// the objectives are done and the mission is won: the sitrep, XP and credits gained and kept, the success music, no
	// saved game to continue
	[Fact]
	public void TheExitZoneWaitsForTheGuardsThenWinsTheMission()
	{
		string dataPath = TestGame.Level();
		IntoTheExitZone();
		Assert.Contains(Program.Show(), line => line.EndsWith(": Not clear yet. We take out the enemies first."));
		// With the guards still up, standing in the zone leaves the mission undone.
		Assert.Equal(EMissionDoneResult.NOT_DONE, CLevelInit.GetMissionDoneState());
		TestGame.WaitForControls(false);

		int credits = CCredits.GetCurrent();
		GuardsDown();
		Assert.Equal(CMissionObjective.EMissionObjectiveState.COMPLETED, Objective("Obj_NoDealEliminate").GetObjectiveState());
		Assert.Equal(CMissionObjective.EMissionObjectiveState.COMPLETED, Objective("Obj_NoDealExit").GetObjectiveState());
		Assert.Equal(EMissionDoneResult.WON_OPERATORS_REACHED_EXIT_ZONE, CLevelInit.GetMissionDoneState());
		string sitrep = Program.Show().Find(line => line.StartsWith("  " + c_EndPanel + "Label: "));
		Assert.Contains("STATUS: MISSION ACCOMPLISHED", sitrep);
		Assert.Contains("Enemies killed: 3", sitrep);
		// The win pays credits, and the reopened menu below must still show that total.
		Assert.True(CCredits.GetCurrent() > credits);
		Assert.True(GameObject.Find("_Jukebox/MissionSuccess").audio.isPlaying);
		credits = CCredits.GetCurrent();

		Program.Command("click " + c_EndPanel + "ButtonMainMenu");
		// Reopening on the same data path shows the reward kept and no CONTINUE button, since the
		// win cleared the save.
		TestGame.MainMenu(dataPath);
		Assert.Equal(credits, CCredits.GetCurrent());
		Assert.Null(GameObject.Find(TestGame.c_Menu + "PanelMainMenu/ButtonContinue"));
		Assert.Empty(Engine.Exceptions);
	}

	// the guards down, the squad walks into the exit zone over two turns: who stands in it stays counted (his capsule, a
	// trigger too, meets the zone's from either side as colliders come and go), and the last one's arrival wins
	[Fact]
	public void TheSquadWalkingIntoTheExitZoneAfterTheGuardsWinsTheMission()
	{
		TestGame.Level();
		GuardsDown();
		for (int turn = 0; turn < 2; ++turn)
		{
			TurnTests.WaitForPlayersTurn();
			for (int i = 0; i < 4; ++i)
			{
				// Operator i + 1 goes to x = -1.2 or 0.8 by parity and z = 6.0 + 7.2 × turn + 1.6
				// × (i / 2). Turn 0 gives rows at z 6.0 and 7.6, turn 1 gives rows at 13.2 and
				// 14.8.
				TurnTests.Walk(i + 1, new Vector3(-1.2f + 2.0f * (i % 2), 0.0f, 6.0f + 7.2f * turn + 1.6f * (i / 2)));
			}
		}
		// Only the last arrival may win, so operators from the first turn still in the zone must
		// have stayed counted.
		Assert.Equal(EMissionDoneResult.WON_OPERATORS_REACHED_EXIT_ZONE, CLevelInit.GetMissionDoneState());
		Assert.Contains(Program.Show(), line => line.StartsWith("  " + c_EndPanel + "Label: ") && line.Contains("MISSION ACCOMPLISHED"));
		Assert.Empty(Engine.Exceptions);
	}

	// all operators down: the mission is lost, to the failure music
	[Fact]
	public void AllOperatorsDownLoseTheMission()
	{
		TestGame.Level();
		for (int i = 0; i < 4; ++i)
		{
			// These hits have no attacker. They down each operator so the loss comes from
			// incapacitation.
			CCharacterManager.GetCharForIdx(i).Hit(300, null, Vector3.forward);
		}
		Engine.RunSeconds(3.0f);
		Assert.Equal(EMissionDoneResult.FAIL_ALL_OPERATORS_INCAPACITATED, CLevelInit.GetMissionDoneState());
		Assert.Contains(Program.Show(), line => line.StartsWith("  " + c_EndPanel + "Label: ") && line.Contains("MISSION FAILED"));
		Assert.True(GameObject.Find("_Jukebox/MissionFailed").audio.isPlaying);
		Assert.Empty(Engine.Exceptions);
	}

	// the jukebox plays an ambient track from the level's start; the first shot switches it to an action track, and the
	// music volume option (the datapad's OPTIONS, AUDIO, MUSIC -) turns the playing track down
	[Fact]
	public void TheMusicTurnsToActionOnTheFirstShotAndFollowsTheVolumeOption()
	{
		TestGame.Level();
		Assert.NotNull(PlayingTrack("Ambient"));
		Assert.Null(PlayingTrack("Action"));
		Program.Command(ActionTests.TapOn("Terrorist1"));
		Engine.RunSeconds(1.0f);
		Program.Command("click _GUICharInteractPanel/Camera/Anchor/EnemyPanel/ButtonShoot");
		Engine.RunSeconds(5.0f);
		AudioSource action = PlayingTrack("Action");
		Assert.NotNull(action);
		Assert.Null(PlayingTrack("Ambient"));

		float volume = action.volume;
		Program.Command("key Escape");   // the enemy's panel closes, then the in-game menu opens
		Engine.RunSeconds(1.0f);
		Program.Command("key Escape");
		Engine.RunSeconds(1.0f);
		Program.Command("click _GUIDatapad/Camera/AnchorCenterObj/ButtonOptions");
		Program.Command("click _GUIDatapad/Camera/AnchorCenter/Panel Options/OptionsContent/BasicOptions/ButtonAudio");
		Program.Command("click _GUIDatapad/Camera/AnchorCenter/Panel Options/OptionsContent/AudioOptions/ButtonMusicMinus");
		// The option lowers the volume on the track's own AudioSource while it plays.
		Assert.True(action.volume < volume);
		Assert.Empty(Engine.Exceptions);
	}

	static AudioSource PlayingTrack(string style)
	{
		foreach (Transform track in GameObject.Find("_Jukebox").transform)
		{
			// Returns the first jukebox child whose name starts with the style and is playing.
			// Returns null when none is.
			if (track.name.StartsWith(style) && track.audio.isPlaying)
			{
				return track.audio;
			}
		}
		return null;
	}

	// the level's opening dialog shows its lines with the speaker, and any key moves it on
	[Fact]
	public void TheOpeningDialogShowsTheSpeakerAndAnyKeyMovesItOn()
	{
		TestGame.StartMission(null, new string[0]);
		// Waits up to 150 frames for the opening dialog to start.
		for (int i = 0; i < 150 && !CGUICharIngameTalk.IsActive(); ++i)
		{
			Engine.Frame();
		}
		Engine.RunSeconds(0.5f);
		const string c_Talk = "  _GUIHUD/GUICamera/Anchor/CharIngameTalk/";
		Assert.Contains(c_Talk + "CharName: MARCO", Program.Show());
		Assert.Contains(c_Talk + "Text: The deal is off. Clear the compound and get out.", Program.Show());
		Program.Command("key Return");
		Engine.RunSeconds(0.5f);
		Assert.Contains(c_Talk + "CharName: IAN", Program.Show());
		Program.Command("key Return");
		Engine.RunSeconds(1.0f);
		Assert.False(CGUICharIngameTalk.IsActive());
		Assert.Empty(Engine.Exceptions);
	}

	// behind the demo check: Operation Tempest is played mission by mission (BUY FULL GAME gone); winning its mission 4
	// opens mission 5 (which starts with the intro scene's Intro_1_ALL_sequence), and winning mission 5 opens No Deal
	[Fact]
	public void TheFullGamesTempestOpensItsNextMissionThenNoDeal()
	{
		string dataPath = TestGame.MainMenu(null, TestGame.FullGame);
		CLevelUnlocking.SetCampaignUnlockState(CLevelUnlocking.CAMPAIGN_BT, true);
		CLevelUnlocking.SetLevelUnlockState(CLevelUnlocking.CAMPAIGN_BT, 4, true);
		Assert.Null(GameObject.Find(TestGame.c_Menu + "PanelMainMenu/ButtonBuy"));
		for (int mission = 4; mission <= 5; ++mission)
		{
			TestGame.ChooseMission("ButtonOpTempest", mission);
			if (mission == 5)
			{
				// Mission 5 goes through Scene_Intro first. The two Space presses are the double
				// tap that skips it.
				for (int i = 0; i < 300 && !CCutscenesManager.IsCutsceneModeActive(); ++i)
				{
					Engine.Frame();
				}
				Assert.Equal("Scene_Intro", Application.loadedLevelName);
				Program.Command("key Space");
				Program.Command("key Space");
			}
			TestGame.BriefingContinue("Scene_1_" + mission);
			Program.Command("click _GUIEquip/2D Camera/Panel/Panel2/ButtonExit");
			TestGame.WaitForControls(true, "Scene_1_" + mission);
			// While mission 4 is played, mission 5 must still be locked, because only its win
			// opens it.
			Assert.False(CLevelUnlocking.GetLevelUnlockState(CLevelUnlocking.CAMPAIGN_BT, 5) && mission == 4);
			for (int i = 1; i <= 3; ++i)
			{
				GameObject.Find("_Characters/Terrorist" + i).GetComponent<CCharacter>().Hit(300, null, Vector3.forward);
			}
			IntoTheExitZone();
			Engine.RunSeconds(2.0f);
			Assert.Equal(EMissionDoneResult.WON_OPERATORS_REACHED_EXIT_ZONE, CLevelInit.GetMissionDoneState());
			Assert.DoesNotContain(Program.Show(), line => line.Contains("TEXT NOT FOUND"));
			Program.Command("click " + c_EndPanel + "ButtonMainMenu");
			TestGame.MainMenu(dataPath, TestGame.FullGame);
		}
		// After both wins, mission 5 is open and so is No Deal's mission 1.
		Assert.True(CLevelUnlocking.GetLevelUnlockState(CLevelUnlocking.CAMPAIGN_BT, 5));
		Assert.True(CLevelUnlocking.GetCampaignUnlockState(CLevelUnlocking.CAMPAIGN_CLIFF));
		Assert.True(CLevelUnlocking.GetLevelUnlockState(CLevelUnlocking.CAMPAIGN_CLIFF, 1));
		// Tempest finished went to the full game's services (Google Play), which are not signed in
		Assert.Equal(EGameServicesName.ANDROID, CGameServicesAbstraction.GetServicesName());
		Assert.False(CGameServicesAbstraction.IsLoggedIn());
		Assert.Empty(Engine.Exceptions);
	}

	// behind the demo check: the mission generator. With no map open its PLAY stays in the menu; with Tempest's first map
	// open (as winning its mission 1 opens it) the type chosen (SEARCH AND DESTROY) starts in that map: the level's own
	// scripting off, that type's objective on; the enemies down win it and pay its reward
	[Fact]
	public void BehindTheDemoCheckTheMissionGeneratorStartsTheChosenType()
	{
		string dataPath = TestGame.MainMenu(null, TestGame.FullGame);
		// With no generator map unlocked, PLAY stays in Scene_Starter.
		Generator("ButtonPlay");
		Engine.RunSeconds(2.0f);
		Assert.Equal("Scene_Starter", Application.loadedLevelName);
		CLevelUnlocking.SetLevelGenMissionUnlockState(CLevelUnlocking.CAMPAIGN_BT, 1, true);

		TestGame.MainMenu(dataPath, TestGame.FullGame);
		// Three clicks step the type from the one shown first to SEARCH AND DESTROY.
		for (int i = 0; i < 3; ++i)
		{
			Generator("ButtonType");
		}
		Assert.Contains(Program.Show(), line => line.EndsWith("PanelCreateMission/TypeName: SEARCH AND DESTROY"));
		Generator("ButtonPlay");
		TestGame.BriefingContinue("Scene_1_1");
		Program.Command("click _GUIEquip/2D Camera/Panel/Panel2/ButtonExit");
		TestGame.WaitForControls(false, "Scene_1_1");
		Assert.True(CLevelInit.IsGeneratedMission());
		string objectives = CMissionObjective.GetFormatedObjectivesList(CMissionObjective.EMissionObjectiveType.PRIMARY, CMissionObjective.EMissionObjectiveState.NOTDEF);
		Assert.Contains("ELIMINATE THE ENEMIES", objectives);
		// The level's own objectives (guards, exit zone) must be off in a generated mission.
		Assert.DoesNotContain("GUARDS", objectives);
		Assert.DoesNotContain("EXIT ZONE", objectives);

		int credits = CCredits.GetCurrent();
		for (int i = 1; i <= 3; ++i)
		{
			GameObject.Find("_Characters/Terrorist" + i).GetComponent<CCharacter>().Hit(300, null, Vector3.forward);
		}
		Engine.RunSeconds(2.0f);
		// A generated mission's win reports the same result as reaching the exit zone.
		Assert.Equal(EMissionDoneResult.WON_OPERATORS_REACHED_EXIT_ZONE, CLevelInit.GetMissionDoneState());
		Assert.True(CCredits.GetCurrent() > credits);
		Assert.DoesNotContain(Program.Show(), line => line.Contains("TEXT NOT FOUND"));
		Assert.Empty(Engine.Exceptions);
	}

	// PLAY, the campaign selection's MISSION GENERATOR, then the generator's button
	static void Generator(string button)
	{
		// If the generator panel is already open, only its button is clicked. Otherwise the menu
		// path to it is taken first.
		if (GameObject.Find(TestGame.c_Menu + "PanelCreateMission") == null)
		{
			Program.Command("click " + TestGame.c_Menu + "PanelMainMenu/ButtonPlay");
			Engine.RunSeconds(1.0f);
			Program.Command("click " + TestGame.c_Menu + "PanelCampaingSelect/ButtonMissionGenerator");
			Engine.RunSeconds(1.0f);
		}
		Program.Command("click " + TestGame.c_Menu + "PanelCreateMission/" + button);
	}

	// behind the demo check: Operation Tempest's mission 1 starts with its intro (Scene_Intro): the sequence shows its
	// text, a double tap skips it, and the mission's level loads; No Deal's mission 1 plays its own to its end
	[Fact]
	public void CutscenesPlayOrAreSkippedThenTheirMissionLoads()
	{
		TestGame.MainMenu(null, TestGame.FullGame);
		CLevelUnlocking.SetCampaignUnlockState(CLevelUnlocking.CAMPAIGN_BT, true);
		CLevelUnlocking.SetLevelUnlockState(CLevelUnlocking.CAMPAIGN_BT, 1, true);
		TestGame.ChooseMission("ButtonOpTempest", 1);
		for (int i = 0; i < 300 && !CCutscenesManager.IsCutsceneModeActive(); ++i)
		{
			Engine.Frame();
		}
		Assert.Equal("Scene_Intro", Application.loadedLevelName);
		Engine.RunSeconds(2.0f);
		Assert.Contains("  _SequenceGUIOverlay/Camera/Subtitles: A roadblock on the coast road. The squad goes in at first light.", Program.Show());
		Program.Command("key Space");
		Program.Command("key Space");
		for (int i = 0; i < 600 && Application.loadedLevelName != "Scene_1_1"; ++i)
		{
			Engine.Frame();
		}
		Assert.Equal("Scene_1_1", Application.loadedLevelName);

		TestGame.MainMenu(null, TestGame.FullGame);
		CLevelUnlocking.SetCampaignUnlockState(CLevelUnlocking.CAMPAIGN_CLIFF, true);
		CLevelUnlocking.SetLevelUnlockState(CLevelUnlocking.CAMPAIGN_CLIFF, 1, true);
		Levels.Register("Scene_2_1", Levels.NoDeal);
		TestGame.ChooseMission("ButtonOpNoDeal", 1);
		// No Deal's intro plays to its end instead of being skipped, so the wait allows 1200
		// frames against the 600 used after the skip.
		for (int i = 0; i < 1200 && Application.loadedLevelName != "Scene_2_1"; ++i)
		{
			Engine.Frame();
		}
		Assert.Equal("Scene_2_1", Application.loadedLevelName);
		Assert.Empty(Engine.Exceptions);
	}

	// RightShift+L completes the mission in a development build only (CInput.DebugCompleteLevel)
	[Fact]
	public void RightShiftLCompletesTheMissionInADevelopmentBuildOnly()
	{
		TestGame.Level();
		// Without a development build the same keys must leave the mission undone.
		Engine.PressKey(KeyCode.RightShift);
		Engine.PressKey(KeyCode.L);
		Engine.RunSeconds(0.5f);
		Assert.Equal(EMissionDoneResult.NOT_DONE, CLevelInit.GetMissionDoneState());

		Engine.DevelopmentBuild = true;
		Engine.PressKey(KeyCode.RightShift);
		Engine.PressKey(KeyCode.L);
		Engine.RunSeconds(0.5f);
		Assert.Equal(EMissionDoneResult.WON_OPERATORS_REACHED_EXIT_ZONE, CLevelInit.GetMissionDoneState());
		Assert.Contains(Program.Show(), line => line.StartsWith("  " + c_EndPanel + "Label: ") && line.Contains("MISSION ACCOMPLISHED"));
		Assert.Empty(Engine.Exceptions);
	}
}
