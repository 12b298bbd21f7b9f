// How the tests start the game: as the player does (Program.Start, Scene_Loader first), and reach a level through the
// main menu (tests run one at a time: see MainMenuTests).
using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

static class TestGame
{
	/// <summary>
	/// This goes two folders up from this file's folder: tests/Game.Tests, then tests, then the
	/// tree's root.
	/// </summary>
	public static readonly string s_Root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(ThisFile()), "..", ".."));

	/// <summary>
	/// The path is set when the tests are built, so the root holds wherever their build lies.
	/// </summary>
	static string ThisFile([CallerFilePath] string path = "")
	{
		return path;
	}

	// the game's own reset of its statics (CLevelInit.OnDestroy does it when a level unloads), the same random rolls,
	// then the data folder (a fresh one unless given: the same folder is the next run of the game on the same computer)
	static string Fresh(string dataPath)
	{
		UnityEngine.Random.seed = 1;   // the same rolls on every run
		// A level still up from the last test never unloaded, so its statics are reset here; with
		// no level up there is nothing to reset.
		if (CLevelInit.s_Instance)
		{
			CLevelInit.ResetAllStaticVars();
		}
		dataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "tactics-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataPath);
		return dataPath;
	}

	// the player's start: Scene_Loader, which goes on to the main menu (the player finds src/Resources above the
	// current folder when the test's build lies outside the tree)
	public static string Player(string dataPath = null, Action behindTheChecks = null)
	{
		dataPath = Fresh(dataPath);
		// This is set before the start because the player looks for src/Resources above the
		// current folder.
		Directory.SetCurrentDirectory(s_Root);
		Program.Start(dataPath);
		if (behindTheChecks != null)
		{
			behindTheChecks();
		}
		return dataPath;
	}

	// the full game: Operation Tempest's levels can be loaded (CTools.IsDemo: Scene_1_1), here the player's mission level
	// under their names
	public static void FullGame()
	{
		for (int mission = 1; mission <= 5; ++mission)
		{
			Levels.Register("Scene_1_" + mission, Levels.NoDeal);
		}
	}

	public static string MainMenu(string dataPath = null, Action behindTheChecks = null)
	{
		dataPath = Player(dataPath, behindTheChecks);
		// It waits up to 300 frames for the main menu's scene, then three seconds for it to
		// settle.
		for (int i = 0; i < 300 && Application.loadedLevelName != "Scene_Starter"; ++i)
		{
			Engine.Frame();
		}
		Engine.RunSeconds(3.0f);
		Assert.Equal("Scene_Starter", Application.loadedLevelName);
		return dataPath;
	}

	// a scene of the given objects, loaded as the first scene (prefs in a fresh folder, texts from the given folder)
	public static void Scene(string name, Action build, string resourcesRoot)
	{
		string dataPath = Fresh(null);
		// The reset comes first, so the paths set next belong to this scene's start.
		Engine.Reset();
		Engine.PersistentDataPath = dataPath;
		Engine.ResourcesRoot = resourcesRoot;
		Engine.RegisterScene(name, build);
		Engine.Start(name);
	}

	//--------------------------------------------------------------
	// a mission of the demo's campaign, Scene_2_4 (never Scene_1_1, whose presence makes the game the full game), from
	// the main menu as a user reaches it: Operation No Deal unlocked (the progress that finishing the tutorial gives),
	// mission 4, the briefing's CONTINUE, the equip screen's START MISSION, until the player has the controls
	//--------------------------------------------------------------

	public const string c_Level = "Scene_2_4";
	public const string c_Menu = "UI Root (2D)/Camera/Anchor/";
	const string c_Equip = "_GUIEquip/2D Camera/Panel/";

	// items to equip ("2 Morphine": on the third operator, operators in order) are bought first, then equipped on the
	// equip screen
	public static string Level(string dataPath = null, params string[] equip)
	{
		dataPath = StartMission(dataPath, equip);
		WaitForControls();
		return dataPath;
	}

	// the same up to START MISSION's click
	public static string StartMission(string dataPath, string[] equip)
	{
		dataPath = MainMenu(dataPath);
		foreach (string order in equip)
		{
			// "2 Morphine" becomes "Morphine": the first character is the operator's number, and
			// the space is skipped.
			CArmory.AddArmoryBoughtItem(CArmory.GetItemForName(order.Substring(2)), 1);
		}
		CLevelUnlocking.SetCampaignUnlockState(CLevelUnlocking.CAMPAIGN_CLIFF, true);
		CLevelUnlocking.SetLevelUnlockState(CLevelUnlocking.CAMPAIGN_CLIFF, 4, true);
		ChooseMission("ButtonOpNoDeal", 4);
		BriefingContinue(c_Level);
		// This counts the operators shown so far. It only grows, so orders must come by rising
		// operator number, one digit each.
		int shown = 0;
		foreach (string order in equip)
		{
			// '2' - '0' is 2, so NEXT CHAR is clicked until the third operator is shown.
			for (; shown < order[0] - '0'; ++shown)
			{
				Program.Command("click " + c_Equip + "Panel2/ButtonNextChar");
			}
			// The pool shows the item under its string table name, so that is what Equip looks
			// for.
			Equip(CText.GetText(CArmory.GetItemForName(order.Substring(2)).m_ItemName));
		}
		Program.Command("click " + c_Equip + "Panel2/ButtonExit");
		return dataPath;
	}

	// the main menu's PLAY, the campaign's button, the mission's button
	public static void ChooseMission(string campaignButton, int mission)
	{
		foreach (string button in new string[] { "PanelMainMenu/ButtonPlay", "PanelCampaingSelect/" + campaignButton, "PanelMissionPanel/ButtonMission" + mission })
		{
			Program.Command("click " + c_Menu + button);
			Engine.RunSeconds(1.0f);
		}
	}

	// the level's briefing on the datapad, then its CONTINUE, which opens the equip screen
	public static void BriefingContinue(string level)
	{
		for (int i = 0; i < 600 && (Application.loadedLevelName != level || !CGUIDatapad.IsDatapadActive()); ++i)
		{
			Engine.Frame();
		}
		Engine.RunSeconds(1.0f);
		Program.Command("click _GUIDatapad/Camera/AnchorCenterObj/ButtonExit");
		Engine.RunSeconds(1.0f);
	}

	// the pool slot that shows the item, under one of the filters, then EQUIP
	internal static void Equip(string itemName)
	{
		// Each ButtonFilter click shows the next filter, and at most four are looked through.
		for (int filter = 0; filter < 4; ++filter)
		{
			string slot = Program.Show().Find(line => line.StartsWith("  " + c_Equip + "AnchorBottom/Panel/PoolSlot") && line.EndsWith("/ItemName: " + itemName));
			if (slot != null)
			{
				// "  <path>/ItemName: Morphine" gives <path>, the slot to click.
				Program.Command("click " + slot.Substring(2, slot.IndexOf("/ItemName") - 2));
				Program.Command("click " + c_Equip + "Panel3/ButtonEquip");
				Engine.RunSeconds(0.5f);   // a button takes no second click within half a second (CGUIButton)
				return;
			}
			Program.Command("click " + c_Equip + "AnchorBottom/Panel/ButtonFilter");
		}
	}

	// until the level gives the player the controls and its opening dialog (none in a restored game) is over
	public static void WaitForControls(bool openingDialog = true, string level = c_Level)
	{
		for (int i = 0; i < 900 && (Application.loadedLevelName != level || CLevelInit.GetTimePlayerGotControls() == 0.0f); ++i)
		{
			Engine.Frame();
		}
		// It waits up to 150 frames for the dialog to start, then in the loop below until it ends.
		for (int i = 0; openingDialog && i < 150 && !CGUICharIngameTalk.IsActive(); ++i)
		{
			Engine.Frame();
		}
		for (int i = 0; i < 900 && CGUICharIngameTalk.IsActive(); ++i)
		{
			Engine.Frame();
		}
		Assert.Equal(level, Application.loadedLevelName);
		Assert.False(CGUICharIngameTalk.IsActive());
		Engine.RunSeconds(2.5f);
	}
}
