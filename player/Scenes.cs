// The player's part of Unity's scene files: builds each scene the scripts load, as Unity would load it from its
// scene file, with only the GameObjects, components and inspector values that the scripts look up, bind or need.
// Art stays a blank placeholder. Every result comes from the game's own scripts.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;

public static class Scenes
{
	// the object whose scripts receive the buttons' messages in the scene being built
	static GameObject s_Receiver;
	// the objects built since the last Serialized(): their components get the values a scene file gives them
	static List<GameObject> s_Built = new List<GameObject>();

	public static void Register()
	{
		s_Built.Clear();
		Engine.RegisterScene("Scene_Loader", () => { BuildLoader(); Serialized(); });
		Engine.RegisterScene("Scene_Starter", () => { BuildStarter(); Serialized(); });
		Levels.Register();
		Prefabs.Register();
	}

	// a scene or prefab file stores an unset public string field as "", an unset array or list as an empty one: the
	// built objects' components get that value
	public static void Serialized()
	{
		foreach (GameObject go in s_Built)
		{
			foreach (Component component in go.GetComponents<Component>())
			{
				foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
				{
					if (field.IsInitOnly || field.IsDefined(typeof(System.NonSerializedAttribute), false) || field.GetValue(component) != null)
					{
					}
					else if (field.FieldType == typeof(string))
					{
						field.SetValue(component, string.Empty);
					}
					else if (field.FieldType.IsArray)
					{
						field.SetValue(component, System.Array.CreateInstance(field.FieldType.GetElementType(), 0));
					}
					else if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>))
					{
						field.SetValue(component, System.Activator.CreateInstance(field.FieldType));
					}
				}
			}
		}
		s_Built.Clear();
	}

	// what the game's own editor code made while a scene was built (characters, cover envelopes) is saved with it
	public static void Saved(GameObject go)
	{
		s_Built.Add(go);
		foreach (Transform child in go.transform)
		{
			Saved(child.gameObject);
		}
	}

	//--------------------------------------------------------------
	// helpers
	//--------------------------------------------------------------

	public static GameObject Go(GameObject parent, string name, bool active = true)
	{
		GameObject go = new GameObject(name);
		s_Built.Add(go);
		if (parent != null)
		{
			go.transform.parent = parent.transform;
		}
		go.SetActive(active);
		return go;
	}

	public static T Add<T>(GameObject parent, string name) where T : Component
	{
		return Go(parent, name).AddComponent<T>();
	}

	public static UILabel Label(GameObject parent, string name, string text)
	{
		UILabel label = Add<UILabel>(parent, name);
		label.text = text;
		return label;
	}

	// an NGUI button: keys navigation, a label and one UIButtonMessage per handler of the receiver's scripts
	public static GameObject Button(GameObject parent, string name, string text, params string[] handlers)
	{
		GameObject button = Go(parent, name);
		button.AddComponent<UIButtonKeys>();
		foreach (string handler in handlers)
		{
			UIButtonMessage message = button.AddComponent<UIButtonMessage>();
			message.target = s_Receiver;
			message.functionName = handler;
		}
		if (text != null)
		{
			Label(button, "Label", text);
		}
		return button;
	}

	// a menu button that shows an item: its name, an info line and a lock sprite
	static GameObject ItemButton(GameObject parent, string name, string text, params string[] handlers)
	{
		GameObject button = Button(parent, name, null, handlers);
		Label(button, "Name", text);
		Label(button, "Info", string.Empty);
		Add<UISprite>(button, "Lock");
		return button;
	}

	// the button's click plays the panels' transitions: 'from' slides out and is disabled, 'to' is enabled and slides in,
	// then the receiver is told 'whenShown'; the labels of the shown panel are refreshed on the next frame
	static void Switch(GameObject button, GameObject from, GameObject to, string whenShown)
	{
		Message(button, "MenuTransitionStarted");
		if (from != null)
		{
			UIPlayAnimation hide = button.AddComponent<UIPlayAnimation>();
			hide.target = from.GetComponent<Animation>();
			hide.clipName = "Hide";
			hide.disableWhenFinished = AnimationOrTween.DisableCondition.DisableAfterForward;
		}
		if (to != null)
		{
			Message(button, "RefreshTextLabels");
			UIPlayAnimation show = button.AddComponent<UIPlayAnimation>();
			show.target = to.GetComponent<Animation>();
			show.clipName = "Show";
			show.ifDisabledOnPlay = AnimationOrTween.EnableCondition.EnableThenPlay;
			show.eventReceiver = s_Receiver;
			show.callWhenFinished = whenShown;
		}
	}

	static void Message(GameObject button, string handler)
	{
		UIButtonMessage message = button.AddComponent<UIButtonMessage>();
		message.target = s_Receiver;
		message.functionName = handler;
	}

	// a menu panel: it slides in ("Show") and out ("Hide") in half a second
	static GameObject Panel(GameObject anchor, string name, bool active)
	{
		GameObject panel = Go(anchor, name, active);
		Clip(panel, "Show", 0.5f);
		Clip(panel, "Hide", 0.5f);
		return panel;
	}

	// an Animation of the object, with a clip of that name and length
	static Animation Clip(GameObject go, string clipName, float length)
	{
		Animation animation = go.GetComponent<Animation>();
		if (animation == null)
		{
			animation = go.AddComponent<Animation>();
		}
		AnimationClip clip = new AnimationClip();
		clip.length = length;
		animation.AddClip(clip, clipName);
		return animation;
	}

	//--------------------------------------------------------------
	// Scene_Loader: the loading screen, kept over the next scene until that scene is ready
	//--------------------------------------------------------------

	static void BuildLoader()
	{
		GameObject loader = Go(null, "GUILoader");
		loader.AddComponent<CText>();
		CLoaderScene scene = loader.AddComponent<CLoaderScene>();
		scene.m_Camera = Go(loader, "Camera");
		scene.m_Camera.AddComponent<Camera>();
		scene.m_Panel = Go(scene.m_Camera, "Panel");
		scene.m_BcgTexture = Add<UITexture>(scene.m_Panel, "Background");
		scene.m_LoadingText = Label(scene.m_Panel, "LoadingText", "@LOADING_LABEL").gameObject;
		scene.m_TriviaText = Label(scene.m_Panel, "TriviaText", string.Empty).gameObject;
		scene.m_LoadingHints = new string[] { "LOADING_HINT_1", "LOADING_HINT_2", "LOADING_HINT_3", "LOADING_HINT_4" };
	}

	//--------------------------------------------------------------
	// Scene_Starter: the main menu
	//--------------------------------------------------------------

	static void BuildStarter()
	{
		Go(null, "_GeneralManager").AddComponent<CLevelInit>();
		Go(null, "_GameServices").AddComponent<CGameServicesAbstraction>();

		GameObject audio = Go(null, "Audio");
		Add<AudioSource>(audio, "AmbientSounds");
		Add<AudioSource>(audio, "RadioMusic");
		Add<AudioSource>(audio, "RadioTalk");

		GameObject cameraMain = Go(null, "Camera Main");
		cameraMain.AddComponent<Camera>();
		cameraMain.AddComponent<Animation>();
		GameObject soldier = Go(null, "Soldier_Anim");   // the idle clips last as long as CGUIMainMenu waits for them
		Clip(soldier, "MainMenu", 2.13f);
		Clip(soldier, "MainMenuDrink", 4.467f);
		Clip(soldier, "MainMenuLookUp", 8.23f);
		Add<Renderer>(soldier, "Heads");

		GameObject root = Go(null, "UI Root (2D)");
		s_Receiver = root;
		root.AddComponent<UIRoot>();
		CGUIMainMenu menu = root.AddComponent<CGUIMainMenu>();
		GameObject camera = Go(root, "Camera");
		camera.AddComponent<Camera>();
		camera.AddComponent<UICamera>();
		GameObject anchor = Go(camera, "Anchor");
		// the version label: five quick clicks unlock every mission (not in the demo)
		GameObject version = Label(Go(camera, "AnchorBR"), "DebugBuildTest", string.Empty).gameObject;
		version.GetComponent<UILabel>().enabled = false;
		version.AddComponent<BoxCollider>();
		Prefabs.Message(version, root, "DebugUnlockClicked");

		// main menu
		GameObject mainPanel = Panel(anchor, "PanelMainMenu", true);
		menu.m_MMPanel = mainPanel;
		UIPlayAnimation intro = mainPanel.AddComponent<UIPlayAnimation>();
		intro.target = Clip(anchor, "MainMenuIntro", 0.5f);
		intro.clipName = "MainMenuIntro";
		GameObject play = Button(mainPanel, "ButtonPlay", "@MAINMENU_PLAY");
		menu.m_ContinueGameButton = Button(mainPanel, "ButtonContinue", "@MAINMENU_CONTINUE", "LoadSavedGame");
		GameObject team = Button(mainPanel, "ButtonTeam", "@MAINMENU_TEAM", "InitTeamMenu", "SetStatsText");
		GameObject armory = Button(mainPanel, "ButtonArmory", "@MAINMENU_ARMORY", "ShowArmoryPanel");
		GameObject options = Button(mainPanel, "ButtonOptions", "@MAINMENU_OPTIONS", "RefreshOptions", "OpenOptionsMenuDelayed");
		GameObject google = Button(mainPanel, "ButtonGooglePlay", "@MAINMENU_GOOGLE_PLAY", "GooglePlayPressed");
		Add<UISprite>(google, "GamepadIcon");
		menu.m_ExitButton = Button(mainPanel, "ButtonExit", "@MAINMENU_EXIT", "QuitGame");
		menu.m_DemoMMBuyButton = Button(mainPanel, "ButtonBuy", "@MAINMENU_BUY_GAME", "BuyGame");

		// campaign selection
		GameObject campaignPanel = Panel(anchor, "PanelCampaingSelect", false);
		Label(campaignPanel, "Title", "@MAINMENU_SELECT_CAMPAIGN");
		GameObject bootCamp = ItemButton(campaignPanel, "ButtonBootCamp", "@MAINMENU_CAMPAIGN_NAME_0", "SelectedCamp0");
		GameObject tempest = ItemButton(campaignPanel, "ButtonOpTempest", "@MAINMENU_CAMPAIGN_NAME_1", "SelectedCamp1");
		GameObject noDeal = ItemButton(campaignPanel, "ButtonOpNoDeal", "@MAINMENU_CAMPAIGN_NAME_2", "SelectedCamp2");
		menu.m_CampaignButtons = new GameObject[] { bootCamp, tempest, noDeal, null, null };
		menu.m_MissionGeneratorButton = ItemButton(campaignPanel, "ButtonMissionGenerator", "@MAINMENU_MISSION_GENERATOR");
		GameObject campaignBack = Button(campaignPanel, "ButtonBack", "@MAINMENU_BACK");

		// missions of the selected campaign
		GameObject missionPanel = Panel(anchor, "PanelMissionPanel", false);
		Label(missionPanel, "Title", "@MAINMENU_SELECT_MISSION");
		menu.m_CurrCampaignDesc = Label(missionPanel, "CampaignDesc", string.Empty);
		menu.m_CampaignsMissionCount = new int[] { 2, 5, 5 };
		for (int i = 0; i < 5; ++i)
		{
			menu.m_MissionButtons[i] = ItemButton(missionPanel, "ButtonMission" + (i + 1), string.Empty, "LoadMission_" + (i + 1));
		}
		GameObject missionBack = Button(missionPanel, "ButtonBack", "@MAINMENU_BACK");

		// team: the operators' bio, stats and skills
		GameObject teamPanel = Panel(anchor, "PanelTeam", false);
		menu.m_TeamPanelBio = Go(teamPanel, "Bio");
		menu.m_SoldierName = Label(menu.m_TeamPanelBio, "SoldierName", string.Empty);
		menu.m_SoldierNameSuff = Label(menu.m_TeamPanelBio, "SoldierNameSuff", string.Empty);
		menu.m_SoldierSpec = Label(menu.m_TeamPanelBio, "SoldierSpec", string.Empty);
		menu.m_TeamPanelStats = Go(teamPanel, "Stats");
		menu.m_StatLabelNameCol = Label(menu.m_TeamPanelStats, "StatNames", string.Empty);
		menu.m_StatLabelValCol = Label(menu.m_TeamPanelStats, "StatValues", string.Empty);
		GameObject skills = Go(teamPanel, "SkillsPanel");
		GameObject teamBack = Button(skills, "ButtonBack", "@MAINMENU_BACK", "ResetSkillResetButton");
		Button(skills, "ButtonPrev", null, "ShowPrevSoldier");
		Button(skills, "ButtonNext", null, "ShowNextSoldier");
		Button(skills, "ButtonBioStats", null, "SwitchTeamPanels");
		menu.m_ResetSkillsButton = Button(skills, "ButtonReset", "@TEAM_RESET_SKILLS", "ResetCurrCharSkills");
		Label(menu.m_ResetSkillsButton, "LabelPenalty", "@TEAM_RESET_SKILLS_PENALTY").enabled = false;
		string[] skillNames = { "Explosives", "Grenades", "Medical", "Movement", "AR", "CC", "LMG", "Shotgun", "SR" };
		string[] skillHandlers = { "ClickedSkillExplosives", "ClickedSkillGrenades", "ClickedSkillMedicine", "ClickedSkillMovement", "ClickedSkillAR", "ClickedSkillCC", "ClickedSkillLMG", "ClickedSkillShotgun", "ClickedSkillSR" };
		menu.m_SkillListValuesLabels = new UILabel[skillNames.Length];
		for (int i = 0; i < skillNames.Length; ++i)
		{
			Button(skills, "ButtonSkill" + skillNames[i], "@TEAM_SKILL_" + skillNames[i].ToUpper(), skillHandlers[i]);
			menu.m_SkillListValuesLabels[i] = Label(skills, "Values" + skillNames[i], string.Empty);
		}
		menu.m_SkillDetailPanel = Go(teamPanel, "SkillDetailWindow");
		menu.m_SkillDetailBackButton = Button(menu.m_SkillDetailPanel, "ButtonBack", "@MAINMENU_BACK", "ToggleSkillDetailPanel");
		menu.m_RaiseSkillButton = Button(menu.m_SkillDetailPanel, "ButtonRaise", "@TEAM_RAISE_SKILL", "RaiseCurrentSkill");
		menu.m_SkillDetail_SkillName = Label(menu.m_SkillDetailPanel, "SkillName", string.Empty);
		menu.m_SkillDetail_SkillCurrEffect = Label(menu.m_SkillDetailPanel, "CurrEffect", string.Empty);
		menu.m_SkillDetail_SkillBonusActive = Label(menu.m_SkillDetailPanel, "BonusActive", string.Empty);
		menu.m_SkillDetail_SkillNextBonusActiveAt = Label(menu.m_SkillDetailPanel, "NextBonus", string.Empty);
		menu.m_SkillRaiseInfo = Label(menu.m_SkillDetailPanel, "RaiseInfo", string.Empty);
		menu.m_SkillRaiseInfoWarning = Label(menu.m_SkillDetailPanel, "RaiseWarning", string.Empty);

		// armory
		GameObject armoryPanel = Panel(anchor, "PanelArmory", false);
		menu.m_ArmoryPanel = armoryPanel;
		GameObject armoryExit = BuildArmory(armoryPanel, "ButtonExitArm");
		menu.m_BuyCredsGamePadButtIcon = armoryPanel.transform.Find("TopPart/ButtonBuyCredits/GamePad").GetComponent<UISprite>();

		// options (CGUIOptions hides its panel once it has built the panel's content)
		GameObject optionsPanel = Panel(anchor, "PanelOptions", true);
		menu.m_OptionsPanel = optionsPanel;
		CGUIOptions optionsScript = optionsPanel.AddComponent<CGUIOptions>();
		optionsScript.m_OptionsBackButton = Button(optionsPanel, "ButtonBack", "@MAINMENU_BACK", "HideOptionsPanel");
		optionsScript.m_OptionsCreditsButton = Button(optionsPanel, "ButtonCredits", "@MAINMENU_CREDITS", "ShowCredits");
		menu.m_CreditsText = Label(anchor, "CreditsText", string.Empty);
		menu.m_CreditsText.gameObject.SetActive(false);

		// mission generator
		GameObject createPanel = Panel(anchor, "PanelCreateMission", false);
		Label(createPanel, "Title", "@MISSION_GENERATOR_TITLE");
		ItemButton(createPanel, "ButtonPlay", "@MISSION_GENERATOR_PLAY", "LoadGeneratedMission");
		Button(createPanel, "ButtonType", null, "ChangeMissionGeneratorType");
		Button(createPanel, "ButtonMap", null, "ChangeMissionGeneratorMap");
		menu.m_MissionGeneratorTypeName = Label(createPanel, "TypeName", string.Empty);
		menu.m_MissionGeneratorTypeDesc = Label(createPanel, "TypeDesc", string.Empty);
		menu.m_MissionGeneratorMapName = Label(createPanel, "MapName", string.Empty);
		menu.m_MissionGeneratorMapDesc = Label(createPanel, "MapDesc", string.Empty);
		menu.m_MissionGeneratorMapDescInfo = Label(createPanel, "MapDescInfo", string.Empty);
		GameObject createBack = Button(createPanel, "ButtonBack", "@MAINMENU_BACK");

		// sign-in, leaderboards, achievements
		GameObject googlePanel = Panel(anchor, "PanelGoogle", false);
		ItemButton(googlePanel, "ButtonG+", "@MAINMENU_GPLUS", "LoginToGPlus");
		GameObject leaderboards = ItemButton(googlePanel, "ButtonLeaderboards", "@MAINMENU_LEADERBOARDS", "ShowLeaderboards");
		GameObject achievements = ItemButton(googlePanel, "ButtonAchievements", "@MAINMENU_ACHIEVEMENTS", "ShowAchievements");
		foreach (GameObject button in new GameObject[] { leaderboards, achievements })
		{
			button.AddComponent<UIButtonColor>();
			Add<UISprite>(button, "Icon");
		}
		GameObject googleBack = Button(googlePanel, "ButtonBack", "@MAINMENU_BACK");

		// demo end panel
		menu.m_DemoPanel = Panel(anchor, "PanelDemo", false);
		Label(menu.m_DemoPanel, "Text", "@MAINMENU_DEMO_END");
		menu.m_DemoCounter = Label(menu.m_DemoPanel, "Counter", string.Empty);
		menu.m_DemoExitButton = Button(menu.m_DemoPanel, "ButtonExit", "@MAINMENU_EXIT", "DemoInstantQuit");
		Button(menu.m_DemoPanel, "ButtonBuy", "@MAINMENU_BUY_GAME", "DemoBuyGame");

		// debug buttons (shown in debug builds only)
		menu.m_DbgCleanInstallButton = Button(anchor, "ButtonDbgCleanInstall", "CLEAN INSTALL", "DbgSimulateClearInstall");
		menu.m_DbgUnlockAllButton = Button(anchor, "ButtonDbgUnlockAll", "UNLOCK ALL", "DbgUnlockAllMissions");
		menu.m_DbgAddXPButton = Button(anchor, "ButtonDbgAddXP", "ADD XP", "DbgAddXP");

		menu.m_Foreground = Add<UISprite>(camera, "Foreground");

		// how the panels follow each other
		Switch(play, mainPanel, campaignPanel, "FocusCampaingMenu");
		Switch(team, mainPanel, teamPanel, "FocusTeamMenu");
		Switch(armory, mainPanel, armoryPanel, "FocusArmory");
		Switch(options, mainPanel, null, null);
		Switch(google, mainPanel, googlePanel, "FocusGoogleMenu");
		Switch(bootCamp, campaignPanel, missionPanel, "FocusMissionList");
		Switch(tempest, campaignPanel, missionPanel, "FocusMissionList");
		Switch(noDeal, campaignPanel, missionPanel, "FocusMissionList");
		Switch(menu.m_MissionGeneratorButton, campaignPanel, createPanel, "FocusMissionGenerator");
		Switch(campaignBack, campaignPanel, mainPanel, "FocusMainMenu");
		Switch(missionBack, missionPanel, campaignPanel, "FocusCampaingMenu");
		Switch(teamBack, teamPanel, mainPanel, "FocusMainMenu");
		Switch(armoryExit, armoryPanel, mainPanel, "FocusMainMenu");
		Switch(optionsScript.m_OptionsBackButton, null, mainPanel, "FocusMainMenu");
		Switch(createBack, createPanel, campaignPanel, "FocusCampaingMenu");
		Switch(googleBack, googlePanel, mainPanel, "FocusMainMenu");
	}

	// the armory panel and its CGUIArmory, which receives its buttons' messages (the main menu's, and the equip screen's
	// in a level); returns the exit button
	public static GameObject BuildArmory(GameObject panel, string exitName)
	{
		GameObject receiver = s_Receiver;
		s_Receiver = panel;
		CGUIArmory armory = panel.AddComponent<CGUIArmory>();
		GameObject top = Go(panel, "TopPart");
		GameObject bottom = Go(panel, "BottomPart");
		GameObject buyCredits = Button(top, "ButtonBuyCredits", "@ARMORY_SCREEN_BUY_CREDITS", "OpenInappMenu");
		Add<UISprite>(buyCredits, "GamePad");
		armory.m_AvailableCreditsText = Label(top, "Credits", string.Empty);
		armory.m_ItemSlot = new GameObject[6];
		for (int i = 0; i < 6; ++i)
		{
			armory.m_ItemSlot[i] = Button(bottom, "PoolSlot" + (i + 1), null, "PoolSlotItemSelectedClick");
			Add<UISprite>(armory.m_ItemSlot[i], "Icon");
			Label(armory.m_ItemSlot[i], "ItemName", string.Empty);
			Label(armory.m_ItemSlot[i], "ItemCount", string.Empty);
		}
		armory.m_SelItemName = Label(top, "ItemName", string.Empty);
		armory.m_SelItemDesc = Label(top, "ItemDesc", string.Empty);
		armory.m_UpgradesList = Label(top, "Upgrades", string.Empty);
		armory.m_PreviewImage = Add<UISprite>(top, "Preview");
		armory.m_FilterButton = Label(Button(bottom, "ButtonFilter", null, "ChangeFilter"), "Label", string.Empty);
		armory.m_SelItemInArmory = Label(top, "ItemInArmory", string.Empty);
		armory.m_SelItemUpgradeText = Label(top, "UpgradeText", string.Empty);
		armory.m_ItemCostText = Label(top, "ItemCost", string.Empty);
		armory.m_ArrowMoveLeft = Add<UISprite>(Button(bottom, "ButtonLeft", null, "ShowPrevItem"), "Arrow");
		armory.m_ArrowMoveRight = Add<UISprite>(Button(bottom, "ButtonRight", null, "ShowNextItem"), "Arrow");
		armory.m_UpgradeStars = new UISprite[] { Add<UISprite>(top, "Star1"), Add<UISprite>(top, "Star2"), Add<UISprite>(top, "Star3") };
		// CGUIArmory sets these two labels itself: plain text, not "@KEY" (CText would put a key's text back on every refresh)
		armory.m_UpgradeButton = Button(bottom, "ButtonUpgrade", "UPGRADES", "ToggleUpgrades");
		armory.m_BuyButton = Button(bottom, "ButtonBuy", "BUY", "BuySelected");
		Add<UISprite>(armory.m_BuyButton, "GamePad");
		armory.m_DbgAddCreditsButton = Button(top, "ButtonDbgAddCredits", "ADD CREDITS", "DbgAddCredits");
		armory.m_ExitButton = Button(bottom, exitName, "@MAINMENU_BACK", "ExitArmory");

		// the in-app store the armory opens: nothing can be bought in it; its back button returns to the armory
		s_Receiver = receiver;
		Message(buyCredits, "RefreshTextLabels");
		armory.m_InAppPanel = Panel(panel.transform.parent.gameObject, "PanelInApp", false);
		armory.m_InAppPanel.AddComponent<CGUIInapp>();
		Label(armory.m_InAppPanel, "Title", "@ARMORY_SCREEN_BUY_CREDITS");
		Switch(Button(armory.m_InAppPanel, "ButtonBack", "@MAINMENU_BACK", "ShowArmoryPanel"), armory.m_InAppPanel, panel, "FocusArmory");
		return armory.m_ExitButton;
	}
}
