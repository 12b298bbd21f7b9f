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
	public static readonly string s_Root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(ThisFile()), "..", ".."));

	static string ThisFile([CallerFilePath] string path = "")
	{
		return path;
	}

	// the game's own reset of its statics (CLevelInit.OnDestroy does it when a level unloads), the same random rolls,
	// then the data folder (a fresh one unless given: the same folder is the next run of the game on the same computer)
	static string Fresh(string dataPath)
	{
		UnityEngine.Random.seed = 1;   // the same rolls on every run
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
	public static string Player(string dataPath = null)
	{
		dataPath = Fresh(dataPath);
		Directory.SetCurrentDirectory(s_Root);
		Program.Start(dataPath);
		return dataPath;
	}

	public static string MainMenu(string dataPath = null)
	{
		dataPath = Player(dataPath);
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

	public static string Level(string dataPath = null)
	{
		dataPath = MainMenu(dataPath);
		CLevelUnlocking.SetCampaignUnlockState(2, true);
		CLevelUnlocking.SetLevelUnlockState(2, 4, true);
		Program.Command("click " + c_Menu + "PanelMainMenu/ButtonPlay");
		Engine.RunSeconds(1.0f);
		Program.Command("click " + c_Menu + "PanelCampaingSelect/ButtonOpNoDeal");
		Engine.RunSeconds(1.0f);
		Program.Command("click " + c_Menu + "PanelMissionPanel/ButtonMission4");
		for (int i = 0; i < 600 && (Application.loadedLevelName != c_Level || !CGUIDatapad.IsDatapadActive()); ++i)
		{
			Engine.Frame();
		}
		Engine.RunSeconds(1.0f);
		Program.Command("click _GUIDatapad/Camera/AnchorCenterObj/ButtonExit");
		Engine.RunSeconds(1.0f);
		Program.Command("click _GUIEquip/2D Camera/Panel/Panel2/ButtonExit");
		WaitForControls();
		return dataPath;
	}

	// until the level gives the player the controls and its opening dialog (none in a restored game) is over
	public static void WaitForControls(bool openingDialog = true)
	{
		for (int i = 0; i < 900 && (Application.loadedLevelName != c_Level || CLevelInit.GetTimePlayerGotControls() == 0.0f); ++i)
		{
			Engine.Frame();
		}
		for (int i = 0; openingDialog && i < 150 && !CGUICharIngameTalk.IsActive(); ++i)
		{
			Engine.Frame();
		}
		for (int i = 0; i < 900 && CGUICharIngameTalk.IsActive(); ++i)
		{
			Engine.Frame();
		}
		Assert.Equal(c_Level, Application.loadedLevelName);
		Assert.False(CGUICharIngameTalk.IsActive());
		Engine.RunSeconds(2.5f);
	}
}
