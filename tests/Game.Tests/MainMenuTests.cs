// The start: from Scene_Loader to the main menu, and the main menu's Play button.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// the engine stand-in is one static world: tests run one after the other
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MainMenuTests
{
	[Fact]
	public void LoaderOpensTheMainMenuAndPlayOpensTheCampaignSelection()
	{
		TestGame.Player();
		Assert.Equal("Scene_Loader", Application.loadedLevelName);
		// Waits at most 300 frames for Scene_Loader to give way to Scene_Starter.
		for (int i = 0; i < 300 && Application.loadedLevelName != "Scene_Starter"; ++i)
		{
			Engine.Frame();
		}
		Assert.Equal("Scene_Starter", Application.loadedLevelName);

		// Gives the main menu three seconds to appear before its labels are read.
		Engine.RunSeconds(3.0f);
		List<string> menu = Program.Show();
		Assert.Contains("  UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonPlay/Label: PLAY", menu);
		Assert.Contains("  UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonOptions/Label: OPTIONS", menu);
		// On this start there is no CONTINUE button.
		Assert.Null(GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonContinue"));
		Assert.DoesNotContain(menu, line => line.Contains("PanelCampaingSelect") || line.Contains("TEXT NOT FOUND") || line.Contains("@"));

		Program.Command("click UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonPlay");
		Engine.RunSeconds(1.0f);
		List<string> campaigns = Program.Show();
		Assert.Equal(CGUIMainMenu.EMenuState.CAMPAIGN, CGUIMainMenu.GetMenuState());
		Assert.Contains("  UI Root (2D)/Camera/Anchor/PanelCampaingSelect/ButtonBootCamp/Name: BOOT CAMP", campaigns);
		Assert.DoesNotContain(campaigns, line => line.Contains("PanelMainMenu") || line.Contains("TEXT NOT FOUND") || line.Contains("@"));
		Assert.Empty(Engine.Exceptions);
	}

	// the demo: BUY FULL GAME opens the store page (the stand-in writes its address); EXIT shows the demo panel, whose
	// count down ends the game
	[Fact]
	public void TheDemoSendsToTheStoreAndItsExitCountsDownToTheEnd()
	{
		TestGame.MainMenu();
		// Console output goes to a StringWriter only around the click, then is restored before the
		// assert. This way later output reaches the console even if the assert fails.
		System.IO.TextWriter console = System.Console.Out;
		System.IO.StringWriter log = new System.IO.StringWriter();
		System.Console.SetOut(log);
		Program.Command("click UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonBuy");
		System.Console.SetOut(console);
		Assert.Contains("Application.OpenURL: http://store.steampowered.com/", log.ToString());

		Program.Command("click UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonExit");
		Engine.RunSeconds(1.0f);
		Assert.Contains(Program.Show(), line => line.StartsWith("  UI Root (2D)/Camera/Anchor/PanelDemo/Counter: "));
		Assert.False(Engine.QuitRequested);
		// Twelve seconds covers the demo panel's countdown. Before it ends, quitting must not yet
		// be requested.
		Engine.RunSeconds(12.0f);
		Assert.True(Engine.QuitRequested);
	}

	// the options' two links (CGUIOptionsContent.OpenFB, OpenZENTAVIO) record their analytics event and open their page
	[Fact]
	public void TheOptionsLinksOpenTheirPages()
	{
		TestGame.MainMenu();
		Program.Command("click UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonOptions");
		Engine.RunSeconds(1.0f);
		System.IO.TextWriter console = System.Console.Out;
		System.IO.StringWriter log = new System.IO.StringWriter();
		System.Console.SetOut(log);
		Program.Command("click UI Root (2D)/Camera/Anchor/PanelOptions/OptionsContent/BasicOptions/Links/ButtonFB");
		Program.Command("click UI Root (2D)/Camera/Anchor/PanelOptions/OptionsContent/BasicOptions/Links/ButtonZENTAVIO");
		System.Console.SetOut(console);
		string newLine = System.Environment.NewLine;
		// The analytics event must come right before the page opens: both lines are adjacent and
		// in that order.
		Assert.Contains("GA design event: Misc:FacebookLinkClicked" + newLine + "Application.OpenURL: http://social.example/game-page", log.ToString());
		Assert.Contains("GA design event: Misc:ZENTAVIOLinkClicked" + newLine + "Application.OpenURL: http://forums.studio.example/", log.ToString());
	}

	// the debug tools: the demo refuses IWANTARMA and the version label's five clicks; behind the checks (the full game, a
	// development build) each unlocks every mission, and the debug buttons show: ADD XP adds 200 XP, the armory's ADD
	// CREDITS 100 credits, CLEAN INSTALL puts the progress back to a first start
	[Fact]
	public void BehindTheChecksTheDebugToolsUnlockEverything()
	{
		TestGame.MainMenu();
		// In the demo both the cheat word and the five version clicks are tried. Neither unlocks
		// anything, and no debug button shows.
		Type("IWANTARMA");
		ClickVersion(5);
		Assert.False(CLevelUnlocking.GetLevelUnlockState(CLevelUnlocking.CAMPAIGN_BT, 5));
		Assert.Null(GameObject.Find("UI Root (2D)/Camera/Anchor/ButtonDbgCleanInstall"));

		// The callback runs before the menu loads, so the full game and the development build
		// apply from the start.
		TestGame.MainMenu(null, () => { TestGame.FullGame(); Engine.DevelopmentBuild = true; });
		Assert.False(CTools.IsDemo());
		Assert.Null(GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonBuy"));
		// This is a fresh data path again, so the missions are locked until IWANTARMA is typed.
		Assert.False(CLevelUnlocking.GetLevelUnlockState(CLevelUnlocking.CAMPAIGN_BT, 5));
		Type("IWANTARMA");
		Assert.True(CLevelUnlocking.GetLevelUnlockState(CLevelUnlocking.CAMPAIGN_BT, 5));
		Assert.True(CLevelUnlocking.GetLevelUnlockState(CLevelUnlocking.CAMPAIGN_CLIFF, 5));
		int xp = CExperiencePoints.GetCurrent();
		Program.Command("click UI Root (2D)/Camera/Anchor/ButtonDbgAddXP");
		Assert.Equal(xp + 200, CExperiencePoints.GetCurrent());

		// Another fresh start: this time the five version clicks alone do the unlock.
		TestGame.MainMenu(null, () => { TestGame.FullGame(); Engine.DevelopmentBuild = true; });
		ClickVersion(5);
		Assert.True(CLevelUnlocking.GetLevelUnlockState(CLevelUnlocking.CAMPAIGN_BT, 5));
		int credits = CCredits.GetCurrent();
		Program.Command("click UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonArmory");
		Engine.RunSeconds(1.0f);
		Program.Command("click UI Root (2D)/Camera/Anchor/PanelArmory/TopPart/ButtonDbgAddCredits");
		Assert.Equal(credits + 100, CCredits.GetCurrent());
		Program.Command("click UI Root (2D)/Camera/Anchor/PanelArmory/BottomPart/ButtonExitArm");
		Engine.RunSeconds(1.0f);
		Program.Command("click UI Root (2D)/Camera/Anchor/ButtonDbgCleanInstall");
		Engine.RunSeconds(1.0f);
		Assert.False(CLevelUnlocking.GetLevelUnlockState(CLevelUnlocking.CAMPAIGN_BT, 5));
		Assert.True(CLevelUnlocking.GetLevelUnlockState(0, 1));
		// CLEAN INSTALL also undoes the 100 debug credits, bringing them back to the count before
		// ADD CREDITS.
		Assert.Equal(credits, CCredits.GetCurrent());
		Assert.Empty(Engine.Exceptions);
	}

	// quick clicks on the main menu's version label
	static void ClickVersion(int times)
	{
		// The clicks go out with no engine time between them, which is what makes them quick.
		for (int i = 0; i < times; ++i)
		{
			Program.Command("click UI Root (2D)/Camera/AnchorBR/DebugBuildTest");
		}
	}

	static void Type(string letters)
	{
		foreach (char letter in letters)
		{
			Program.Command("key " + letter);
		}
	}
}
