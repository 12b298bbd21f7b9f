// How the tests start the game: as the player does (Program.Start, Scene_Loader first), or with a scene of only the
// objects the scripts under test look up (tests run one at a time: see MainMenuTests).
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

	// the game's own reset of its statics (CLevelInit.OnDestroy does it when a level unloads), then the data folder
	// (a fresh one unless given: the same folder is the next run of the game on the same computer)
	static string Fresh(string dataPath)
	{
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

	// a scene of the given objects (and prefabs: the player's and the given ones), loaded as the first scene
	// (prefs in a fresh folder, texts from src/Resources unless given)
	public static string Scene(string name, Action build, Action prefabs = null, string resourcesRoot = null)
	{
		string dataPath = Fresh(null);
		Engine.Reset();
		Engine.PersistentDataPath = dataPath;
		Engine.ResourcesRoot = resourcesRoot ?? Path.Combine(s_Root, "src", "Resources");
		Prefabs.Register();
		prefabs?.Invoke();
		Engine.RegisterScene(name, build);
		Engine.Start(name);
		return dataPath;
	}

	//--------------------------------------------------------------
	// a mission of the demo's campaign (Scene_2_4; never Scene_1_1, whose presence makes the game the full game) with
	// only the objects the level's scripts look up: the managers, one operator, the HUD's turn widgets, the datapad
	// and what the operator's selection touches. No enemy stands in it; 'gameplay' adds the mission's own objects.
	//--------------------------------------------------------------

	public const string c_Level = "Scene_2_4";

	// the level alone, in a fresh data folder, until the player has the controls
	public static string Level(Action gameplay = null)
	{
		string dataPath = Scene(c_Level, () => BuildLevel(gameplay), RegisterLevelPrefabs);
		WaitForControls();
		return dataPath;
	}

	// the level among the player's scenes, for the main menu to load
	public static void RegisterLevel(Action gameplay = null)
	{
		Engine.RegisterScene(c_Level, () => BuildLevel(gameplay));
		RegisterLevelPrefabs();
	}

	// once the level gives the player the controls, time runs again as when the briefing closes
	public static void WaitForControls()
	{
		for (int i = 0; i < 600 && (Application.loadedLevelName != c_Level || CLevelInit.GetTimePlayerGotControls() == 0.0f); ++i)
		{
			Engine.Frame();
		}
		Assert.Equal(c_Level, Application.loadedLevelName);
		Time.timeScale = 1.0f;
		Engine.RunSeconds(1.5f);
	}

	static void BuildLevel(Action gameplay)
	{
		CTools.StoreBool(false, "Prefs_EnhGFXEnabled", CPlayerID.GetPlayerName());
		Scenes.Go(null, "_GeneralManager").AddComponent<CLevelInit>();
		Scenes.Go(null, "_CameraManager").AddComponent<CCameraManager>();
		Scenes.Go(null, "_CharDestGhost").AddComponent<CCharDestGhost>();
		Scenes.Go(null, "_AI").AddComponent<CComputerBrain>();
		GameObject characters = Scenes.Go(null, "_Characters");
		characters.AddComponent<CCharacterManager>();
		BuildOperator(characters, "Operator1");
		gameplay?.Invoke();
	}

	// what CCharacter, its parts and CCharacterManager look up on an operator: the tag, the body, the bones, the parts
	static void BuildOperator(GameObject characters, string name)
	{
		GameObject op = Scenes.Go(characters, name, false);
		op.tag = "CharacterOperator";
		Scenes.Add<Renderer>(op, "Body");
		Scenes.Add<Renderer>(op, "Heads");
		Scenes.Go(op, "BlobShadow");
		GameObject spine2 = Scenes.Go(Scenes.Go(Scenes.Go(Scenes.Go(op, "Hips"), "Spine"), "Spine1"), "Spine2");
		Scenes.Go(Scenes.Go(spine2, "Neck"), "Head");
		Scenes.Go(Scenes.Go(Scenes.Go(Scenes.Go(spine2, "RightShoulder"), "RightArm"), "RightForeArm"), "RightHand");
		op.AddComponent<Animation>();
		op.AddComponent<NavMeshAgent>();
		op.AddComponent<CapsuleCollider>();
		op.AddComponent<CCharData>().m_Weapon = EWeaponList.WEAP_M4A1_CARBINE;
		op.AddComponent<CCharMovement>();
		op.AddComponent<CCharStateManager>();
		op.AddComponent<CCharInventory>();
		op.AddComponent<CCharAnimation>();
		op.AddComponent<CCharWeaponManager>();
		op.AddComponent<CCharInteractionIcons>();
		op.AddComponent<CCharAI>();
		op.AddComponent<CCharSkills>();
		op.AddComponent<CCharVisAdjust>();
		op.AddComponent<CCharRing>();
		op.AddComponent<CCharActionManager>();
		op.AddComponent<CCharIdleState>();
		op.AddComponent<CCharActionShoot>();
		op.AddComponent<CCharActionKnifeAttack>();
		op.AddComponent<CCharActionThrowGrenade>();
		op.AddComponent<CCharacter>();
		op.SetActive(true);
	}

	static void RegisterLevelPrefabs()
	{
		Engine.RegisterPrefab("Prefabs/GUI/GUIHUD", BuildHUD);
		Engine.RegisterPrefab("Prefabs/GUI/CGUIDatapad", () =>
		{
			GameObject datapad = Scenes.Go(null, "CGUIDatapad");
			Scenes.Add<Camera>(datapad, "Camera");
			datapad.AddComponent<CGUIDatapad>();
			return datapad;
		});
		Engine.RegisterPrefab("Prefabs/GUI/GUICharInteractPanels", () =>
		{
			GameObject panels = Scenes.Go(null, "GUICharInteractPanels");
			GameObject anchor = Scenes.Go(Scenes.Add<Camera>(panels, "Camera").gameObject, "Anchor");
			GameObject enemy = Scenes.Add<UIPanel>(anchor, "EnemyPanel").gameObject;
			CGUIEnemyPanel enemyPanel = enemy.AddComponent<CGUIEnemyPanel>();
			enemyPanel.m_ButtonHintHeader = Scenes.Label(enemy, "HintHeader", string.Empty);
			enemyPanel.m_ButtonHintText = Scenes.Label(enemy, "HintText", string.Empty);
			GameObject act = Scenes.Add<UIPanel>(anchor, "ActCharPanel").gameObject;
			CGUIActCharPanel actPanel = act.AddComponent<CGUIActCharPanel>();
			actPanel.m_Buttons = new CGUIButton[] { Scenes.Add<CGUIButton>(act, "Button") };
			actPanel.m_ButtonHintHeader = Scenes.Label(act, "HintHeader", string.Empty);
			actPanel.m_ButtonHintText = Scenes.Label(act, "HintText", string.Empty);
			return panels;
		});
		Engine.RegisterPrefab("Prefabs/Cameras/CameraStrategy_PC", () =>
		{
			GameObject cam = Scenes.Go(null, "CameraStrategy");
			Scenes.Add<Camera>(cam, "Camera");
			Scenes.Add<Camera>(cam, "CameraEnh");
			Scenes.Add<Camera>(cam, "GhostOverlayCamera");
			Scenes.Add<AudioListener>(cam, "AudioListener");
			cam.AddComponent<CCameraStrategy>();
			return cam;
		});
		// inactive, as CCharacter parents it before it wakes
		Engine.RegisterPrefab("Prefabs/Characters/ActionCameras", () =>
		{
			GameObject cams = Scenes.Go(null, "ActionCameras", false);
			Scenes.Add<Camera>(Scenes.Go(cams, "RunCameraPivot"), "RunCamera");
			foreach (string cam in new string[] { "ShootLeftShoulderCamera", "ShootRightShoulderCamera", "ShootLeftShoulderStandCamera",
				"ShootRightShoulderStandCamera", "ShootAroundCornerLeft", "ShootAroundCornerRight", "ShootOverObstacleLeft", "ShootOverObstacleRight" })
			{
				Scenes.Add<Camera>(cams, cam);
			}
			cams.AddComponent<CCharActionCameras>();
			return cams;
		});
		Engine.RegisterPrefab("Prefabs/Characters/BodyTarget", () => Scenes.Add<CCharBodyTarget>(null, "BodyTarget").gameObject);
		Engine.RegisterPrefab("Prefabs/Weapons/M4A1_Carabine", () =>
		{
			GameObject weapon = Scenes.Add<Renderer>(null, "M4A1_Carabine").gameObject;
			weapon.AddComponent<CWeaponData>();
			Scenes.Go(weapon, "Nozzle");
			Scenes.Add<CWeaponFlash>(weapon, "Flash");
			return weapon;
		});
	}

	static GameObject BuildHUD()
	{
		GameObject hud = Scenes.Go(null, "GUIHUD");
		GameObject anchor = Scenes.Go(Scenes.Go(hud, "GUICamera"), "Anchor");
		GameObject fade = Scenes.Go(anchor, "Panel Fade");
		fade.AddComponent<UIPanel>();
		Scenes.Add<UISprite>(fade, "BlackTile");
		Scenes.Label(Scenes.Go(Scenes.Go(anchor, "Panel HUD"), "AnchorTL"), "DebugText", string.Empty);
		Scenes.Add<CGUICharIngameTalk>(anchor, "CharIngameTalk");
		GameObject ap = Scenes.Go(anchor, "APPoints");
		ap.AddComponent<CGUIAPPoints>().m_APSprites = new UISprite[] { Scenes.Add<UISprite>(ap, "AP1"), Scenes.Add<UISprite>(ap, "AP2") };

		GameObject endTurn = Scenes.Go(anchor, "EndTurn");
		CGUIEndTurn turn = endTurn.AddComponent<CGUIEndTurn>();
		turn.m_TurnAnnouncement = Scenes.Label(endTurn, "TurnAnnouncement", string.Empty);
		Animation announce = turn.m_TurnAnnouncement.gameObject.AddComponent<Animation>();
		announce.AddClip(new AnimationClip(), "TurnAnnounceMoveIn");
		announce.AddClip(new AnimationClip(), "TurnAnnounceMoveOut");
		turn.m_TurnAnnouncementInfo = Scenes.Label(endTurn, "TurnAnnouncementInfo", string.Empty);
		CGUIButton button = Scenes.Add<CGUIButton>(endTurn, "ButtonEndTurn");
		button.m_ClickEvent = "EndPlayerTurn";
		button.m_PressEvent = button.m_HeldEvent = button.m_HintText = string.Empty;
		turn.m_EndTurnButton = button;
		turn.m_EndTurnXboxButtImg = Scenes.Go(endTurn, "XboxButton");
		turn.m_EndTurnPS3ButtImg = Scenes.Go(endTurn, "PS3Button");

		Scenes.Label(anchor, "EnemyTurnIndicator", string.Empty).gameObject.AddComponent<CGUIEnmTurnIndicator>();
		GameObject bar = Scenes.Go(anchor, "TurnProgressBar");
		bar.AddComponent<UISlider>();
		CGUITurnProgressBar progress = bar.AddComponent<CGUITurnProgressBar>();
		progress.m_Foreground = Scenes.Add<UISlicedSprite>(bar, "Foreground");
		progress.m_Background = Scenes.Add<UISlicedSprite>(bar, "Background");
		progress.m_Text = Scenes.Label(bar, "Text", string.Empty);
		return hud;
	}
}
