// The level scenes of the player (Levels.cs): reached from the main menu, with the briefing, the equip screen and the
// HUD, and the cover envelopes that the game's own generator made from the level's cover.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class LevelTests
{
	const string c_Equip = "_GUIEquip/2D Camera/Panel/";

	/// <summary>
	/// Counts how many of the named item the armory still has for equipping. Equipping takes one
	/// and removing gives it back.
	/// </summary>
	static int Stock(string item)
	{
		return CArmory.GetAvailableItemCount(CArmory.GetItemForName(item));
	}

	// Operation No Deal, mission 4: the briefing lists the objectives on the datapad; the equip screen moves items
	// between the armory's stock and the operators; START MISSION gives the squad the HUD
	[Fact]
	public void MainMenuToBriefingEquipScreenAndHUD()
	{
		TestGame.MainMenu();
		// The campaign and its mission 4 must be unlocked in the prefs before the mission button
		// can start it.
		CLevelUnlocking.SetCampaignUnlockState(CLevelUnlocking.CAMPAIGN_CLIFF, true);
		CLevelUnlocking.SetLevelUnlockState(CLevelUnlocking.CAMPAIGN_CLIFF, 4, true);
		foreach (string button in new string[] { "PanelMainMenu/ButtonPlay", "PanelCampaingSelect/ButtonOpNoDeal", "PanelMissionPanel/ButtonMission4" })
		{
			Program.Command("click " + TestGame.c_Menu + button);
			Engine.RunSeconds(1.0f);
		}
		// Waits up to 600 frames for the level scene to load and its datapad to open. It stops as
		// soon as both hold.
		for (int i = 0; i < 600 && !(Application.loadedLevelName == TestGame.c_Level && CGUIDatapad.IsDatapadActive()); ++i)
		{
			Engine.Frame();
		}
		Engine.RunSeconds(1.0f);
		// This is the objectives label as Program.Show prints it: each objective's header, then
		// its text, with the parts joined by " / ".
		Assert.Contains("  _GUIDatapad/Camera/AnchorCenterObj/Objectives/Primary: [0C3618]ELIMINATE THE GUARDS[-] / [333333]Take out the terrorists guarding the compound.[-] /  / [0C3618]REACH THE EXIT ZONE[-] / [333333]Move the squad to the exit zone.[-] /  / ", Program.Show());

		Program.Command("click _GUIDatapad/Camera/AnchorCenterObj/ButtonExit");
		Assert.True(CGUIEquipScreen.IsEquipScreenActive());
		Assert.False(CGUIDatapad.IsDatapadActive());
		// ButtonNextChar moves from the first operator to MARCO, who is character index 1 below.
		Program.Command("click " + c_Equip + "Panel2/ButtonNextChar");
		Assert.Contains("  " + c_Equip + "Panel2/CharName: MARCO", Program.Show());
		CCharInventory marco = CCharacterManager.GetCharForIdx(1).GetInventoryComponent();
		int morphine = Stock("Morphine");
		// Pool slot 5 is taken to be the morphine. The stock and inventory counts below confirm
		// it.
		Program.Command("click " + c_Equip + "AnchorBottom/Panel/PoolSlot5");
		Program.Command("click " + c_Equip + "Panel3/ButtonEquip");
		Assert.Equal(morphine - 1, Stock("Morphine"));
		Assert.Equal(1, marco.GetItemCount(CArmory.GetItemForName("Morphine")));
		Program.Command("click " + c_Equip + "Panel3/ButtonRemove");
		Assert.Equal(morphine, Stock("Morphine"));
		Assert.Equal(0, marco.GetItemCount(CArmory.GetItemForName("Morphine")));

		Program.Command("click " + c_Equip + "Panel2/ButtonExit");
		TestGame.WaitForControls();
		List<string> screen = Program.Show();
		Assert.False(CGUIEquipScreen.IsEquipScreenActive());
		Assert.Contains("  _GUIHUD/GUICamera/Anchor/Panel HUD/Anchor BL/ActiveCharHUD/Char4 New/Name: DEREK", screen);
		Assert.Contains("  _GUIHUD/GUICamera/Anchor/EndTurn/ButtonEndTurn/Label: END TURN", screen);
		Assert.Contains(screen, line => line.StartsWith("  Operator1: HP 100, AP 2, IDLE, tap "));
		// No Terrorist16 line, no missing-text marker and no stray "@" may appear anywhere on the
		// HUD.
		Assert.DoesNotContain(screen, line => line.Contains("Terrorist16") || line.Contains("TEXT NOT FOUND") || line.Contains("@"));
		Assert.Empty(Engine.Exceptions);
	}

	// the equip screen's ARMORY (CGUIEquipScreen.ShowArmory): an item bought there comes to the equip screen's pool after
	// the armory's BACK (Escape presses it), and EQUIP gives it to the operator; START MISSION works as before
	[Fact]
	public void TheEquipScreensArmorySellsToThePool()
	{
		TestGame.MainMenu();
		CLevelUnlocking.SetCampaignUnlockState(CLevelUnlocking.CAMPAIGN_CLIFF, true);
		CLevelUnlocking.SetLevelUnlockState(CLevelUnlocking.CAMPAIGN_CLIFF, 4, true);
		TestGame.ChooseMission("ButtonOpNoDeal", 4);
		TestGame.BriefingContinue(TestGame.c_Level);
		Program.Command("click " + c_Equip + "Panel1/ButtonArmory");
		Engine.RunSeconds(0.5f);
		Assert.True(CGUIArmory.armoryActive);
		// While the armory is open, the equip screen's character panel is gone.
		Assert.Null(GameObject.Find(c_Equip + "Panel2"));
		CInvItemDef gun = CArmory.GetItemForName("Weap M249");
		int credits = CCredits.GetCurrent();
		int stock = CArmory.GetAvailableItemCount(gun);
		Program.Command("click _GUIEquip/2D Camera/AnchorTop/PanelArmory/BottomPart/PoolSlot5");
		Program.Command("click _GUIEquip/2D Camera/AnchorTop/PanelArmory/BottomPart/ButtonBuy");
		Assert.Equal(credits - gun.m_ItemCreditsCost, CCredits.GetCurrent());

		Program.Command("key Escape");
		Assert.False(CGUIArmory.armoryActive);
		Assert.True(CGUIEquipScreen.IsEquipScreenActive());
		// The bought M249 may land in any pool slot, so the check looks at every slot's item name.
		Assert.Contains(Program.Show(), line => line.StartsWith("  " + c_Equip + "AnchorBottom/Panel/PoolSlot") && line.EndsWith("/ItemName: M249"));
		// The purchase adds to the equip screen's available stock, not only the armory's.
		Assert.Equal(stock + 1, CArmory.GetAvailableItemCount(gun));
		TestGame.Equip("M249");
		Assert.Equal(1, CCharacterManager.GetCharForIdx(0).GetInventoryComponent().GetItemCount(gun));
		Program.Command("click " + c_Equip + "Panel2/ButtonExit");
		TestGame.WaitForControls();
		Assert.False(CGUIEquipScreen.IsEquipScreenActive());
		Assert.Empty(Engine.Exceptions);
	}

	// Boot Camp, mission 1, on a fresh start: the basic tutorial begins at once (no briefing, no equip screen) with Ian
	// alone awake; the cover envelopes lie along the crates and walls, on the side the squad can walk
	[Fact]
	public void BootCampStartsTheTutorialWithCoverAlongTheCrates()
	{
		TestGame.MainMenu();
		foreach (string button in new string[] { "PanelMainMenu/ButtonPlay", "PanelCampaingSelect/ButtonBootCamp", "PanelMissionPanel/ButtonMission1" })
		{
			Program.Command("click " + TestGame.c_Menu + button);
			Engine.RunSeconds(1.0f);
		}
		// Waits up to 600 frames for Scene_0_0 to load and hand over the controls. A control time
		// of zero means not yet.
		for (int i = 0; i < 600 && (Application.loadedLevelName != "Scene_0_0" || CLevelInit.GetTimePlayerGotControls() == 0.0f); ++i)
		{
			Engine.Frame();
		}
		Engine.RunSeconds(1.0f);
		Assert.True(CTutorial.IsActive());
		Assert.False(CGUIDatapad.IsDatapadActive());
		Assert.False(CGUIEquipScreen.IsEquipScreenActive());
		List<string> screen = Program.Show();
		Assert.Contains("  _GUIHUD/GUICamera/Anchor/Panel HUD/Anchor BL/ActiveCharHUD/Char1 New/Name: IAN", screen);
		Assert.DoesNotContain(screen, line => line.Contains("Char2 New"));
		Assert.Contains(screen, line => line.StartsWith("  Operator2: HP 100, AP 2, SLEEPING, tap "));

		CCoverEnvelope[] envelopes = Object.FindObjectsOfType(typeof(CCoverEnvelope)) as CCoverEnvelope[];
		Bounds crate = GameObject.Find("_Level/Crate1").GetComponent<BoxCollider>().bounds;
		// Each bound is the crate's half-size plus 0.5, so an envelope counts if it is within half
		// a unit of the crate's box on x and z. The next assert keeps it out of the box itself.
		Assert.Contains(envelopes, envelope => Mathf.Abs(envelope.transform.position.x - crate.center.x) <= crate.extents.x + 0.5f &&
			Mathf.Abs(envelope.transform.position.z - crate.center.z) <= crate.extents.z + 0.5f);
		Assert.DoesNotContain(envelopes, envelope => crate.Contains(envelope.transform.position));
		Assert.Empty(Engine.Exceptions);
	}

	// M opens the datapad over the map and stops the time; its CONTROLS pages through the basics and shows the keyboard's
	// scheme; its OPTIONS show the options (FOG OF WAR switches the fog); a drag pans the camera (the characters' screen points follow)
	[Fact]
	public void TheDatapadShowsTheMapTheControlsHelpAndTheOptions()
	{
		TestGame.Level();
		const string c_Center = "_GUIDatapad/Camera/AnchorCenter/";
		Program.Command("key M");
		Engine.RunSeconds(1.0f);
		Assert.True(CGUIDatapad.IsDatapadActive());
		Assert.True(CCameraManager.IsMapCameraActive());
		// A time scale of zero means game time stops while the map is open.
		Assert.Equal(0.0f, Time.timeScale);

		Program.Command("click _GUIDatapad/Camera/AnchorCenterObj/ButtonControls");
		Program.Command("click " + c_Center + "Panel Controls/ButtonBasics");
		Assert.Contains("  " + c_Center + "Panel Basics/Header: MOVING", Program.Show());
		Program.Command("click " + c_Center + "Panel Basics/ButtonNext");
		Assert.Contains("  " + c_Center + "Panel Basics/Header: SHOOTING", Program.Show());
		Program.Command("click " + c_Center + "Panel Basics/ButtonExit");
		Engine.RunSeconds(0.5f);
		Program.Command("click " + c_Center + "Panel Controls/ButtonKeyboard");
		Assert.True(CGUIDatapad.AreKeyboardControlsVisible());
		Program.Command("click " + c_Center + "KeyboardControlsParent/ButtonContinue");
		Engine.RunSeconds(0.5f);
		Program.Command("click " + c_Center + "Panel Controls/ButtonExit");
		Engine.RunSeconds(0.5f);
		Program.Command("click _GUIDatapad/Camera/AnchorCenterObj/ButtonOptions");
		Assert.Contains(Program.Show(), line => line.StartsWith("  " + c_Center + "Panel Options/OptionsContent/BasicOptions/GFXText: "));
		bool fogOfWar = FOWSystem.GetEnabledByOptions();
		Program.Command("click " + c_Center + "Panel Options/OptionsContent/BasicOptions/ButtonFOW");
		Assert.Equal(!fogOfWar, FOWSystem.GetEnabledByOptions());
		Program.Command("click " + c_Center + "Panel Options/OptionsContent/BasicOptions/ButtonBack");
		Engine.RunSeconds(0.5f);
		Program.Command("click _GUIDatapad/Camera/AnchorCenterObj/ButtonExit");
		Engine.RunSeconds(1.0f);
		Assert.False(CGUIDatapad.IsDatapadActive());

		string before = Program.Show().Find(line => line.StartsWith("  Operator1: "));
		// Drags 100 pixels left at y = 200. Operator1's line includes his screen point, so a
		// camera pan must change it.
		Program.Command("drag 640 200 540 200");
		Engine.RunSeconds(0.5f);
		Assert.NotEqual(before, Program.Show().Find(line => line.StartsWith("  Operator1: ")));
		Assert.Empty(Engine.Exceptions);
	}

	// the options' HIGH GRAPHICS turns the level's enhanced-graphics objects off and on (CEnhancedGFXFeature); a roof hides
	// while an operator stands in its house (CTriggerZone, CLevelRoof); the desktop's frame rate is capped (CFPSLimiter)
	[Fact]
	public void GraphicsOptionTheRoofAndTheFrameRate()
	{
		TestGame.Level();
		Transform level = GameObject.Find("_Level").transform;
		GameObject foliage = level.Find("Foliage").gameObject;
		GameObject roof = level.Find("House1_roof").gameObject;
		Assert.Equal(CLevelInit.IsEnhGFXModeEnabled(), foliage.activeInHierarchy);
		// The desktop cap is 120 frames per second.
		Assert.Equal(120, Application.targetFrameRate);
		bool enhanced = CLevelInit.IsEnhGFXModeEnabled();
		Program.Command("key Escape");
		Engine.RunSeconds(1.0f);
		Program.Command("click _GUIDatapad/Camera/AnchorCenterObj/ButtonOptions");
		Program.Command("click _GUIDatapad/Camera/AnchorCenter/Panel Options/OptionsContent/BasicOptions/ButtonGfx");
		Assert.Equal(!enhanced, CLevelInit.IsEnhGFXModeEnabled());
		Assert.Equal(!enhanced, foliage.activeInHierarchy);

		CCharacter ian = CCharacterManager.GetOperatorForIdx(0);
		// The point (-8, 0, -4) is inside House1, and (0, 0, -4) is outside it. The two-second
		// waits give the trigger zone time to see the move.
		ian.transform.position = new Vector3(-8.0f, 0.0f, -4.0f);
		Engine.RunSeconds(2.0f);
		Assert.False(roof.activeInHierarchy);
		ian.transform.position = new Vector3(0.0f, 0.0f, -4.0f);
		Engine.RunSeconds(2.0f);
		Assert.True(roof.activeInHierarchy);
		Assert.Empty(Engine.Exceptions);
	}

	// the options' ACTION CAMERA: at OFTEN a shot takes the camera to the shooter's shoulder and back (CCameraManager,
	// CCharActionCameras), at NEVER it stays where it was
	[Fact]
	public void TheActionCameraShowsAShotWhereTheOptionAllowsIt()
	{
		TestGame.Level();
		const string c_ActionCam = "_GUIDatapad/Camera/AnchorCenter/Panel Options/OptionsContent/BasicOptions/ButtonActionCam";
		Program.Command("key Escape");
		Engine.RunSeconds(1.0f);
		Program.Command("click _GUIDatapad/Camera/AnchorCenterObj/ButtonOptions");
		// Each click steps the label to the next setting. The loop has no cap, so it ends only
		// when OFTEN comes round.
		while (!Program.Show().Contains("  " + c_ActionCam + "/Label: ACTION CAMERA: OFTEN"))
		{
			Program.Command("click " + c_ActionCam);
		}
		Program.Command("click _GUIDatapad/Camera/AnchorCenter/Panel Options/OptionsContent/BasicOptions/ButtonBack");
		Engine.RunSeconds(0.5f);
		Program.Command("click _GUIDatapad/Camera/AnchorCenterObj/ButtonExit");
		Engine.RunSeconds(1.0f);
		Assert.True(ShotIsShownInActionCamera());
		// After the shot the strategy camera has come back from the action camera.
		Assert.False(CCameraManager.GetStrategyCamera().IsInActionCamera());

		// This sets the probability directly instead of going through the options.
		CCameraManager.SetActCamProb("NEVER");
		Assert.False(ShotIsShownInActionCamera());
		Assert.Empty(Engine.Exceptions);
	}

	// Ian's basic shot at Terrorist1: whether the strategy camera went to an action camera meanwhile
	static bool ShotIsShownInActionCamera()
	{
		Program.Command(ActionTests.TapOn("Terrorist1"));
		Engine.RunSeconds(1.0f);
		Program.Command("click _GUICharInteractPanel/Camera/Anchor/EnemyPanel/ButtonShoot");
		bool shown = false;
		// Sixty steps of 0.1 s watch six seconds. The |= keeps shown true once any step saw the
		// action camera, so a brief switch still counts.
		for (int i = 0; i < 60; ++i)
		{
			Engine.RunSeconds(0.1f);
			shown |= CCameraManager.GetStrategyCamera().IsInActionCamera();
		}
		return shown;
	}
}
