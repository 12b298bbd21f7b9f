// The player's part of the GUI prefab files that a level loads (CGUIGame.CreateGUI and the scripts it wakes): the HUD,
// the datapad, the characters' interaction panels, the equip screen. Only the widgets the scripts look up (the
// _GUIHUD/..., _GUIDatapad/..., _GUIEquip/... paths) or bind through their inspector fields; buttons fire the game's
// control events (CGUIButton) or send their message to the screen's script (UIButtonMessage).
using UnityEngine;

/// <summary>
/// Builds, in code, the GUI prefabs that a level loads. Each builder returns a root GameObject that
/// holds the widgets the scripts look up or bind. Registration ties each resource path to its
/// builder, so nothing is built until that path is asked for.
/// </summary>
public static class LevelGUI
{
	public static void Register()
	{
		// The HUD, datapad, interaction panels, POI tree and equip screen have named builders
		// below. The small entries (map dot, interact icon, fly-out text) are built inline because
		// each is just one script with a child or two.
		Prefabs.Register("Prefabs/GUI/GUIHUD", HUD);
		Prefabs.Register("Prefabs/GUI/CGUIDatapad", Datapad);
		Prefabs.Register("Prefabs/GUI/GUICharInteractPanels", CharInteractPanels);
		Prefabs.Register("Prefabs/GUI/GUIEquipMenu", EquipMenu);
		Prefabs.Register("Prefabs/GUI/GUIPOIs", POIs);
		// The map dot is a TweenColor object that also carries CGUIDatapadCharDot, with no
		// children.
		Prefabs.Register("Prefabs/GUI/GUIMapCharDot", () => { GameObject dot = Scenes.Add<TweenColor>(null, "GUIMapCharDot").gameObject; dot.AddComponent<CGUIDatapadCharDot>(); return dot; });
		Prefabs.Register("Prefabs/GUI/GUIPOIEntry", POIEntry);
		Prefabs.Register("Prefabs/GUI/GUIFloatNames", FloatNames);
		// The interact icon gets a BoxCollider, as the HUD's buttons do, and an "Icon" sprite
		// child under its CGUIInteractIcon root.
		Prefabs.Register("Prefabs/GUI/GUIInteractIconEntry", () =>
		{
			GameObject icon = Scenes.Add<CGUIInteractIcon>(null, "GUIInteractIconEntry").gameObject;
			icon.AddComponent<BoxCollider>();
			Scenes.Add<UISprite>(icon, "Icon");
			return icon;
		});
		Prefabs.Register("Prefabs/GUI/GUIFlyOutText", () => { GameObject text = Scenes.Add<CGUIFlyOutText>(null, "GUIFlyOutText").gameObject; Scenes.Label(text, "Label", string.Empty); return text; });
	}

	// a button that fires a control event (CGUIButton, with a collider as the HUD's buttons have), with a label
	static CGUIButton Button(GameObject parent, string name, string text, string clickEvent, int eventIdx = 0)
	{
		// Scenes.Button builds the labelled widget. This helper adds the collider and the
		// CGUIButton that holds the event name and its index. Callers that pass no eventIdx get 0.
		// Callers with a row of like buttons pass the row index instead, so one event serves the
		// whole row.
		GameObject go = Scenes.Button(parent, name, text);
		go.AddComponent<BoxCollider>();
		CGUIButton button = go.AddComponent<CGUIButton>();
		button.m_ClickEvent = clickEvent;
		button.m_EventIdx = eventIdx;
		return button;
	}

	// a button that sends its message to the screen's script
	static GameObject Message(GameObject parent, string name, string text, GameObject target, string handler)
	{
		// Unlike Button, no CGUIButton or collider is added here. The click is wired by
		// Prefabs.Message to the handler name on the target, which here is always the root that
		// holds the screen's script.
		GameObject go = Scenes.Button(parent, name, text);
		Prefabs.Message(go, target, handler);
		return go;
	}

	// an item slot: icon, name and count
	static GameObject Slot(GameObject go)
	{
		// Returns the same GameObject it was given, so a call can wrap Button or Message and chain
		// on (see the equip screen's slots).
		Scenes.Add<UISprite>(go, "Icon");
		Scenes.Label(go, "ItemName", string.Empty);
		Scenes.Label(go, "ItemCount", string.Empty);
		return go;
	}

	//--------------------------------------------------------------
	// the HUD (CGUIHUD and CGUIIngameMenu on its root: see their headers), with the turn's widgets
	//--------------------------------------------------------------

	// no script refreshes the HUD's labels before the tutorial's first turn (CText.RefreshLabelTexts): plain text
	static GameObject HUD()
	{
		// The tree is GUIHUD/GUICamera/Anchor/..., so every widget's path starts under the
		// camera's "Anchor". The fade panel and loader background sit first under it.
		GameObject hud = Scenes.Go(null, "GUIHUD");
		GameObject camera = Scenes.Go(hud, "GUICamera");
		camera.AddComponent<Camera>();
		camera.AddComponent<UICamera>();
		GameObject anchor = Scenes.Go(camera, "Anchor");
		Scenes.Go(anchor, "LoaderBcg");
		GameObject fade = Scenes.Go(anchor, "Panel Fade");
		fade.AddComponent<UIPanel>();
		Scenes.Add<UISprite>(fade, "BlackTile");

		// "Panel HUD" groups the anchored corners and middle. Each corner is a plain child whose
		// name the scripts look up.
		GameObject panel = Scenes.Go(anchor, "Panel HUD");
		panel.AddComponent<UIPanel>();
		GameObject middle = Scenes.Go(panel, "Anchor Middle");
		GameObject missionText = Scenes.Go(middle, "MissionTextPanel");
		Scenes.Label(missionText, "Label", string.Empty);
		// The mission text's CONTINUE leads to the equip screen. The mission end panel's three
		// buttons fire the same level events as the in-game menu below.
		Button(missionText, "ButtonContinue", "CONTINUE", "ShowEquipScreen");
		GameObject missionEnd = Scenes.Go(middle, "MissionEndTextPanel");
		Scenes.Label(missionEnd, "Label", string.Empty);
		Button(missionEnd, "ButtonNext", "NEXT MISSION", "LoadNextLevel");
		Button(missionEnd, "ButtonRestart", "RESTART", "ReloadLevel");
		Button(missionEnd, "ButtonMainMenu", "MAIN MENU", "LoadMainMenu");
		Scenes.Label(middle, "ObjectiveLabel", string.Empty);
		// A null text gives an unlabelled button, used for icon-only controls such as the head
		// camera's exit and the camera rotations.
		Button(middle, "ButtonExitHeadCam", null, "ExitHeadCam");
		GameObject topLeft = Scenes.Go(panel, "AnchorTL");
		// The debug conditions label exists for lookups but starts disabled. The debug text beside
		// it stays enabled.
		Scenes.Label(topLeft, "DbgConditions", string.Empty).enabled = false;
		Scenes.Label(topLeft, "DebugText", string.Empty);
		// The menu button sits two levels down, at AnchorTR/MenuIcon/ButtonMenu.
		Button(Scenes.Go(Scenes.Go(panel, "AnchorTR"), "MenuIcon"), "ButtonMenu", "MENU", "ShowInGameMenu");
		GameObject bottomLeft = Scenes.Go(panel, "Anchor BL");
		GameObject operators = Scenes.Go(bottomLeft, "ActiveCharHUD");
		// Four operator buttons. Each passes its index twice: as the event index of SelectOperator
		// and as CGUIOperatorButton.m_CharIdx. For i = 2 that gives "Char3 New", which fires
		// SelectOperator with index 2 and has m_CharIdx 2.
		for (int i = 0; i < 4; ++i)
		{
			GameObject button = Button(operators, "Char" + (i + 1) + " New", null, "SelectOperator", i).gameObject;
			button.AddComponent<CGUIOperatorButton>().m_CharIdx = i;
			Scenes.Go(button, "APBox1");
			Scenes.Go(button, "APBox2");
			Scenes.Add<UISprite>(button, "WeaponIcon");
			Scenes.Label(button, "Name", string.Empty);
			// The HP and weapon bars are sliders, each with a label child.
			Scenes.Label(Scenes.Add<UISlider>(button, "HPBar").gameObject, "HPLabel", string.Empty);
			Scenes.Label(Scenes.Add<UISlider>(button, "WeaponBar").gameObject, "Label", string.Empty);
			Scenes.Add<UISprite>(button, "Bcg");
		}
		Button(bottomLeft, "ButtonNextChar", "NEXT", "SelectNextOperator");
		GameObject bottomRight = Scenes.Go(panel, "Anchor BR");
		Button(bottomRight, "ButtonRotateCamLeft", null, "RotateCamLeft");
		Button(bottomRight, "ButtonRotateCamRight", null, "RotateCamRight");

		// The in-game menu's CONTINUE fires HideInGameMenu, not ShowEquipScreen. Its RESTART and
		// MAIN MENU reuse the mission end panel's events.
		GameObject menu = Scenes.Go(anchor, "Panel InGame Menu");
		Button(menu, "ButtonContinue", "CONTINUE", "HideInGameMenu");
		Button(menu, "ButtonRestart", "RESTART", "ReloadLevel");
		Button(menu, "ButtonMainMenu", "MAIN MENU", "LoadMainMenu");
		Button(menu, "ButtonStats", "STATISTICS", "ShowFullStats");
		Scenes.Go(menu, "GamePadHints");
		Scenes.Go(anchor, "Panel InGame Bcg");

		// The talk widget's fields are bound straight to children made under its own object.
		CGUICharIngameTalk talk = Scenes.Add<CGUICharIngameTalk>(anchor, "CharIngameTalk");
		talk.m_Bcg = Scenes.Add<UISprite>(talk.gameObject, "Bcg");
		talk.m_Face = Scenes.Add<UISprite>(talk.gameObject, "Face");
		talk.m_CharName = Scenes.Label(talk.gameObject, "CharName", string.Empty);
		talk.m_Text = Scenes.Label(talk.gameObject, "Text", string.Empty);
		talk.m_TalkTexture = Scenes.Add<UITexture>(talk.gameObject, "TalkTexture");
		GameObject ap = Scenes.Go(anchor, "APPoints");
		// Two AP sprites, AP1 and AP2, match the two AP boxes on each operator button and the
		// action buttons' two cost marks.
		ap.AddComponent<CGUIAPPoints>().m_APSprites = new UISprite[] { Scenes.Add<UISprite>(ap, "AP1"), Scenes.Add<UISprite>(ap, "AP2") };

		GameObject endTurn = Scenes.Go(anchor, "EndTurn");
		CGUIEndTurn turn = endTurn.AddComponent<CGUIEndTurn>();
		turn.m_TurnAnnouncement = Scenes.Label(endTurn, "TurnAnnouncement", string.Empty);
		// The clips are blank. They only give the announcement's Animation two named clips,
		// TurnAnnounceMoveIn and TurnAnnounceMoveOut.
		Animation announce = turn.m_TurnAnnouncement.gameObject.AddComponent<Animation>();
		announce.AddClip(new AnimationClip(), "TurnAnnounceMoveIn");
		announce.AddClip(new AnimationClip(), "TurnAnnounceMoveOut");
		turn.m_TurnAnnouncementInfo = Scenes.Label(endTurn, "TurnAnnouncementInfo", string.Empty);
		// The end turn button is bound as its CGUIButton, which fires EndPlayerTurn. The Xbox and
		// PS3 images are bare objects beside it.
		turn.m_EndTurnButton = Button(endTurn, "ButtonEndTurn", "END TURN", "EndPlayerTurn");
		turn.m_EndTurnXboxButtImg = Scenes.Go(endTurn, "XboxButton");
		turn.m_EndTurnPS3ButtImg = Scenes.Go(endTurn, "PS3Button");

		Scenes.Label(anchor, "EnemyTurnIndicator", string.Empty).gameObject.AddComponent<CGUIEnmTurnIndicator>();
		// The progress bar's object carries both the UISlider and CGUITurnProgressBar. Its sliced
		// sprites and text are children.
		GameObject bar = Scenes.Go(anchor, "TurnProgressBar");
		bar.AddComponent<UISlider>();
		CGUITurnProgressBar progress = bar.AddComponent<CGUITurnProgressBar>();
		progress.m_Foreground = Scenes.Add<UISlicedSprite>(bar, "Foreground");
		progress.m_Background = Scenes.Add<UISlicedSprite>(bar, "Background");
		progress.m_Text = Scenes.Label(bar, "Text", string.Empty);

		// the turn's other widgets: the enemy target buttons (a click selects that enemy), the cover, hint, HP, weapon and
		// inventory panels of the active operator, the tutorial's hints, the system messages
		GameObject targets = Scenes.Go(anchor, "EnemyTargets");
		CGUIEnemyButton enemies = targets.AddComponent<CGUIEnemyButton>();
		// The "all enemies" button fires SelectNextVisibleEnemy with index 0. Its label is a child
		// of the button.
		enemies.m_EnemiesButton = Button(targets, "ButtonEnemies", null, "SelectNextVisibleEnemy").gameObject;
		enemies.m_EnemiesButtonLabel = Scenes.Label(enemies.m_EnemiesButton, "Label", string.Empty);
		// The count comes from the script's own arrays, so m_EnemyTargets and
		// m_EnemyTargetsHitProbText must already exist once AddComponent returns. The second must
		// also be at least as long as the first, or the indexed store throws.
		for (int i = 0; i < enemies.m_EnemyTargets.Length; ++i)
		{
			// Target(i+1) fires SelectEnemy with index i. Its bound UISprite sits on the button
			// itself, and its hit chance label is a child.
			GameObject target = Button(targets, "Target" + (i + 1), null, "SelectEnemy", i).gameObject;
			enemies.m_EnemyTargets[i] = target.AddComponent<UISprite>();
			enemies.m_EnemyTargetsHitProbText[i] = Scenes.Label(target, "HitProb", string.Empty);
		}
		CGUICoverInfo cover = Scenes.Add<CGUICoverInfo>(anchor, "CoverInfo");
		cover.m_CoverInfoText = Scenes.Label(cover.gameObject, "Text", string.Empty);
		cover.m_Bcg = Scenes.Add<UISprite>(cover.gameObject, "Bcg");
		// The cover info reuses the HUD camera's Camera, added to GUICamera at the start of HUD.
		cover.m_Camera = camera.GetComponent<Camera>();
		CGUICtrlHints hints = Scenes.Add<CGUICtrlHints>(anchor, "CtrlHints");
		hints.m_HintImage = Scenes.Add<UISprite>(hints.gameObject, "Image");
		hints.m_HintText = Scenes.Label(hints.gameObject, "Text", string.Empty);
		Scenes.Label(anchor, "PlacementGhostLabel", string.Empty).gameObject.AddComponent<CGUIPlacementGhostLabel>();
		// C# evaluates the assignment's receiver, Scenes.Add, before the right side. So the
		// "CharPortrait" child already exists when Find looks it up, and the portrait sprite is
		// made under it.
		Scenes.Add<CGUICharPortrait>(anchor, "CharPortrait").m_ActCharPortrait = Scenes.Add<UISprite>(anchor.transform.Find("CharPortrait").gameObject, "Portrait");
		// The HP and weapon bars share one shape: the script's object, a "Bar" child that the
		// script holds, and a filled sprite and a label under it.
		CGUIHPBar hp = Scenes.Add<CGUIHPBar>(anchor, "HPBar");
		hp.m_HealthBar = Scenes.Go(hp.gameObject, "Bar");
		hp.m_HealthBarBar = Scenes.Add<UIFilledSprite>(hp.m_HealthBar, "Fill");
		hp.m_HealthBarDesc = Scenes.Label(hp.m_HealthBar, "Desc", string.Empty);
		CGUIWeaponBar weapon = Scenes.Add<CGUIWeaponBar>(anchor, "WeaponBar");
		weapon.m_WeaponBar = Scenes.Go(weapon.gameObject, "Bar");
		weapon.m_WeaponBarBar = Scenes.Add<UIFilledSprite>(weapon.m_WeaponBar, "Fill");
		weapon.m_WeaponBarLabel = Scenes.Label(weapon.m_WeaponBar, "Label", string.Empty);
		CGUIHUDInvItems items = Scenes.Add<CGUIHUDInvItems>(anchor, "InvItems");
		// Four inventory slots. Each count label is a child of its item sprite, so slot 3 is
		// InvItems/Item3/Count.
		items.m_ItemImages = new UISprite[4];
		items.m_ItemCounts = new UILabel[4];
		for (int i = 0; i < 4; ++i)
		{
			items.m_ItemImages[i] = Scenes.Add<UISprite>(items.gameObject, "Item" + (i + 1));
			items.m_ItemCounts[i] = Scenes.Label(items.m_ItemImages[i].gameObject, "Count", string.Empty);
		}
		// As with CharPortrait, the receiver runs first, so Find returns the new "GameInfo" child,
		// and "Panel" is made under it.
		Scenes.Add<CGUIGameInfo>(anchor, "GameInfo").m_GameInfoPanel = Scenes.Go(anchor.transform.Find("GameInfo").gameObject, "Panel");
		CGUITutorialHints tutorial = Scenes.Add<CGUITutorialHints>(anchor, "TutorialHints");
		// The tutorial's button, gamepad sprite and texts all go under the panel, not under the
		// script's object.
		tutorial.m_TutorialPanel = Scenes.Go(tutorial.gameObject, "Panel");
		tutorial.m_TutorialPanel.AddComponent<Animation>();   // TutHintEnter, TutHintLeave
		Button(tutorial.m_TutorialPanel, "ButtonHint", null, "TutorialHintPressed");
		tutorial.m_GamepadButton = Scenes.Add<UISprite>(tutorial.m_TutorialPanel, "GamepadButton");
		tutorial.m_TapHint = Scenes.Label(tutorial.m_TutorialPanel, "TapHint", string.Empty);
		tutorial.m_TutorialText = Scenes.Label(tutorial.m_TutorialPanel, "Text", string.Empty);
		tutorial.m_TutorialTapToContText = Scenes.Label(tutorial.m_TutorialPanel, "TapToContinue", string.Empty);
		Scenes.Label(anchor, "SystemInfo", string.Empty).gameObject.AddComponent<CSystemInfoLabel>();

		// The two root scripts are added after the whole tree exists. Unity wakes a component
		// added to an active object at once, so any lookup made on waking finds its children.
		hud.AddComponent<CGUIHUD>();
		hud.AddComponent<CGUIIngameMenu>();
		return hud;
	}

	//--------------------------------------------------------------
	// the datapad: the mission's objectives over the map, its buttons, the controls' help and the options
	//--------------------------------------------------------------

	static GameObject Datapad()
	{
		// The datapad's script sits on the root and its Camera on the "Camera" child. The Message
		// buttons below target this same root, so their handlers reach CGUIDatapad.
		GameObject root = Scenes.Go(null, "CGUIDatapad");
		GameObject camera = Scenes.Go(root, "Camera");
		CGUIDatapad datapad = root.AddComponent<CGUIDatapad>();
		datapad.m_DatapadGUICamera = camera.AddComponent<Camera>();
		camera.AddComponent<UICamera>();
		GameObject center = Scenes.Go(camera, "AnchorCenter");
		GameObject centerObj = Scenes.Go(camera, "AnchorCenterObj");
		// The black tile goes under AnchorCenter, with the panels. The main buttons and objectives
		// go under AnchorCenterObj.
		datapad.m_BlackTile = Scenes.Add<UISprite>(center, "BlackTile").gameObject;
		datapad.m_ButtonExit = Button(centerObj, "ButtonExit", "@DATAPAD_EXIT", "CloseMap").gameObject;
		datapad.m_ButtonRestart = Button(centerObj, "ButtonRestart", "@DATAPAD_RESTART", "ReloadLevel").gameObject;
		datapad.m_ButtonMainMenu = Button(centerObj, "ButtonMainMenu", "@DATAPAD_MAIN_MENU", "LoadMainMenu").gameObject;
		datapad.m_ButtonOptions = Button(centerObj, "ButtonOptions", "@MAINMENU_OPTIONS", "ShowOptionsMenu").gameObject;
		datapad.m_ButtonControls = Button(centerObj, "ButtonControls", "@DATAPAD_CONTROLS", "ShowControlsPanel").gameObject;
		datapad.m_IntelObjectivesParent = Scenes.Go(centerObj, "Objectives");
		// The title label gets its text here. Primary and secondary objectives start empty and are
		// bound so the script can fill them.
		Scenes.Label(datapad.m_IntelObjectivesParent, "Title", "@DATAPAD_OBJECTIVES");
		datapad.m_IntelObjectivesText = Scenes.Label(datapad.m_IntelObjectivesParent, "Primary", string.Empty);
		datapad.m_IntelObjectivesOptText = Scenes.Label(datapad.m_IntelObjectivesParent, "Secondary", string.Empty);

		// the options (CGUIOptions builds its content and hides it) and the controls' help: basics (pages), keyboard, gamepad
		datapad.m_OptionsPanel = Scenes.Add<CGUIOptions>(center, "Panel Options").gameObject;
		datapad.m_ControlsPanel = Scenes.Go(center, "Panel Controls");
		// The basics button is not bound to a field. The other three controls buttons are, as
		// their GameObjects.
		Button(datapad.m_ControlsPanel, "ButtonBasics", "@GAME_BASIC_BUTTON", "ShowBasicControls");
		datapad.m_KeyboardSchemeButton = Button(datapad.m_ControlsPanel, "ButtonKeyboard", "@DATAPAD_KEYBOARD", "ShowKeyboardScheme").gameObject;
		datapad.m_GamepadButton = Button(datapad.m_ControlsPanel, "ButtonGamepad", "@GAME_GAMEPAD_BUTTON", "ShowGamepadScheme").gameObject;
		datapad.m_ExitControlsButton = Button(datapad.m_ControlsPanel, "ButtonExit", "@MAINMENU_BACK", "CloseControlsPanel").gameObject;
		GameObject basics = datapad.m_ControlsBasicPanel = Scenes.Go(center, "Panel Basics");
		Button(basics, "ButtonExit", "@MAINMENU_BACK", "CloseBasicControls");
		// Page turning goes through SendMessage-style handlers on the root, not control events.
		// Both page buttons are bound so their state can be changed.
		datapad.m_ControlsBasicPrevPageButt = Message(basics, "ButtonPrev", "<", root, "ShowBasicControlsPrevPage");
		datapad.m_ControlsBasicNextPageButt = Message(basics, "ButtonNext", ">", root, "ShowBasicControlsNextPage");
		datapad.m_BasicControlsHeaderLabel = Scenes.Label(basics, "Header", string.Empty);
		datapad.m_BasicControlsLabel = Scenes.Label(basics, "Text", string.Empty);
		datapad.m_BasicControlsHeaderLabelLarge = Scenes.Label(basics, "HeaderLarge", string.Empty);
		datapad.m_BasicControlsLargeLabel = Scenes.Label(basics, "TextLarge", string.Empty);
		// There are two sets of header and text labels with their backgrounds: the normal ones and
		// the "Large" ones. All are under Panel Basics, beside its texture.
		datapad.m_BasicControlsLabelBcg = Scenes.Add<UISprite>(basics, "TextBcg");
		datapad.m_BasicControlsLabelHeaderBcg = Scenes.Add<UISprite>(basics, "HeaderBcg");
		datapad.m_BasicControlsLabelBcgLarge = Scenes.Add<UISprite>(basics, "TextBcgLarge");
		datapad.m_BasicControlsLabelHeaderBcgLarge = Scenes.Add<UISprite>(basics, "HeaderBcgLarge");
		datapad.m_BasicControlsTexture = Scenes.Add<UITexture>(basics, "Texture");
		datapad.m_KeyboardControlsParent = Scenes.Go(center, "KeyboardControlsParent");
		Scenes.Add<UITexture>(datapad.m_KeyboardControlsParent, "ControllerTexture");
		datapad.m_KeyboardControlsContButt = Button(datapad.m_KeyboardControlsParent, "ButtonContinue", "@MAINMENU_BACK", "HideKeyboardScheme").gameObject;
		datapad.m_GamepadControlsParent = Scenes.Go(center, "GamePadControlsParent");
		datapad.m_GamepadControlsContButt = Button(datapad.m_GamepadControlsParent, "ButtonContinue", "@MAINMENU_BACK", "HideGamepadScheme").gameObject;
		// Seven gamepad schemes are built in padNames order, and index i feeds the matching field
		// below. Reordering one list without the other binds the wrong pad, for example
		// MogaPocket's object to the PS3 field. Each starts inactive.
		GameObject[] pads = new GameObject[7];
		string[] padNames = { "Xbox", "MogaPro", "MogaPocket", "Shield", "PS3", "WiiU", "Amazon" };
		for (int i = 0; i < pads.Length; ++i)
		{
			pads[i] = Scenes.Go(datapad.m_GamepadControlsParent, padNames[i]);
			Scenes.Add<UITexture>(pads[i], "ControllerTexture");
			pads[i].SetActive(false);
		}
		datapad.m_GamepadControlsParentXbox = pads[0];
		datapad.m_GamepadControlsParentMogaPro = pads[1];
		datapad.m_GamepadControlsParentMogaPocket = pads[2];
		datapad.m_GamepadControlsParentShield = pads[3];
		datapad.m_GamepadControlsParentPS3 = pads[4];
		datapad.m_GamepadControlsParentWiiU = pads[5];
		datapad.m_GamepadControlsParentAmazon = pads[6];
		// The controls panel, basics, keyboard and gamepad panels start hidden. The options panel
		// is left out, since its own script hides it.
		foreach (GameObject panel in new GameObject[] { datapad.m_ControlsPanel, basics, datapad.m_KeyboardControlsParent, datapad.m_GamepadControlsParent })
		{
			panel.SetActive(false);
		}
		return root;
	}

	// the datapad map's points of interest and characters' dots, over its camera
	static GameObject POIs()
	{
		GameObject pois = Scenes.Go(null, "GUIPOIs");
		GameObject camera = Scenes.Add<Camera>(pois, "Camera").gameObject;
		// The POI tree gets the top-left anchor under its camera as the parent of the entries it
		// places.
		pois.AddComponent<CGUIPOITree>().m_ParentAnchor = Scenes.Go(camera, "AnchorTopLeft");
		return pois;
	}

	static GameObject POIEntry()
	{
		GameObject entry = Scenes.Go(null, "GUIPOIEntry");
		CGUIIntelPOI poi = entry.AddComponent<CGUIIntelPOI>();
		// A POI entry is its script with a sliced sprite icon and a label, both bound.
		poi.m_Icon = Scenes.Add<UISlicedSprite>(entry, "Icon");
		poi.m_Label = Scenes.Label(entry, "Label", string.Empty);
		return entry;
	}

	// the operators' names floating over them
	static GameObject FloatNames()
	{
		GameObject names = Scenes.Go(null, "GUIFloatNames");
		Camera camera = Scenes.Add<Camera>(names, "GUIFNamesCamera");
		GameObject anchor = Scenes.Go(camera.gameObject, "Anchor");
		// Four float names, one per operator index. All of them share the one GUIFNamesCamera, and
		// each has its own Label child.
		for (int i = 0; i < 4; ++i)
		{
			CCharFloatName name = Scenes.Add<CCharFloatName>(anchor, "FloatName" + (i + 1));
			name.m_CharIdx = i;
			name.m_Camera = camera;
			Scenes.Label(name.gameObject, "Label", string.Empty);
		}
		return names;
	}

	//--------------------------------------------------------------
	// the panels of the active operator's actions and of the selected enemy: each button shows while its condition
	// holds (CGUIButton.IsButtonValid: AP, the item it uses, the condition the interactions set)
	//--------------------------------------------------------------

	static GameObject CharInteractPanels()
	{
		GameObject panels = Scenes.Go(null, "GUICharInteractPanels");
		Camera camera = Scenes.Add<Camera>(panels, "Camera");
		GameObject anchor = Scenes.Go(camera.gameObject, "Anchor");

		// Each panel object carries a UIPanel (made by Scenes.Add) and its script. Both panels are
		// given this prefab's own camera.
		GameObject enemy = Scenes.Add<UIPanel>(anchor, "EnemyPanel").gameObject;
		CGUIEnemyPanel enemyPanel = enemy.AddComponent<CGUIEnemyPanel>();
		enemyPanel.m_Camera = camera;
		// The enemy buttons carry an ability. SHOOT and KNIFE cost 1 AP and AIMED SHOT costs 2.
		// The shots need ammo and the knife needs a knife-killable enemy.
		enemyPanel.m_Buttons = new CGUIButton[]
		{
			PanelButton(enemy, "ButtonShoot", "SHOOT", "FireAtSelectedEnemy", 1, "ActCharHasAmmo", null, EAbilities.BASIC_SHOT),
			PanelButton(enemy, "ButtonAimedShot", "AIMED SHOT", "FireAtSelectedEnemyPrecise", 2, "ActCharHasAmmo", null, EAbilities.AIMED_SHOT),
			PanelButton(enemy, "ButtonKnife", "KNIFE", "KnifeAttackSelEnemy", 1, "SelEnemyCanBeKnifeKilled", null, EAbilities.KNIFE_ATTACK)
		};
		// The six out arguments bind straight into the script's fields, so one helper fills both
		// panels' texts and backgrounds.
		PanelTexts(enemy, out enemyPanel.m_MajorInfoLabel, out enemyPanel.m_MinorInfoLabel, out enemyPanel.m_InfoBcg, out enemyPanel.m_ButtonHintHeader, out enemyPanel.m_ButtonHintText, out enemyPanel.m_ButtonHintBcg);

		GameObject act = Scenes.Add<UIPanel>(anchor, "ActCharPanel").gameObject;
		CGUIActCharPanel actPanel = act.AddComponent<CGUIActCharPanel>();
		actPanel.m_Camera = camera;
		// In the action buttons a null condition or null item leaves that check unset. The
		// grenades and the plain mine depend only on their item. RELOAD and LOOT depend only on a
		// condition, and HEAL, REVIVE and LAY REMOTE MINE on both. DETONATE and the silencer
		// toggles cost 0 AP.
		actPanel.m_Buttons = new CGUIButton[]
		{
			PanelButton(act, "ButtonReload", "RELOAD", "ActCharReload", 1, "ActCharCanReload", null),
			PanelButton(act, "ButtonFragGrenade", "FRAG GRENADE", "SelectGrenadeTarget", 1, null, "FragGrenade"),
			PanelButton(act, "ButtonFlashBang", "FLASHBANG", "SelectFlashBangTarget", 1, null, "FlashBang"),
			PanelButton(act, "ButtonSmokeGrenade", "SMOKE GRENADE", "SelectSmokeGrenadeTarget", 1, null, "SmokeGrenade"),
			PanelButton(act, "ButtonHeal", "HEAL", "HealNearChar", 1, "InjuredCharNearActChar", "Medkit"),
			PanelButton(act, "ButtonRevive", "REVIVE", "UseMorphine", 1, "IncapCharNearActChar", "Morphine"),
			PanelButton(act, "ButtonLoot", "LOOT", "LootNearObj", 1, "LootableObjNearActChar", null),
			PanelButton(act, "ButtonMine", "LAY MINE", "LayMine", 1, null, "ProximityMine"),
			PanelButton(act, "ButtonRemoteMine", "LAY REMOTE MINE", "LayRemoteMine", 1, "ActCharNotLaidRemoteMine", "RemoteCtrlExplosives"),
			PanelButton(act, "ButtonDetonate", "DETONATE", "ExplodeRemoteMine", 0, "ActCharLaidRemoteMine", null),
			PanelButton(act, "ButtonSilencerOn", "SILENCER ON", "EquipSilencer", 0, "ActCharCanEquipSilencer", null),
			PanelButton(act, "ButtonSilencerOff", "SILENCER OFF", "UnEquipSilencer", 0, "ActCharCanUnEquipSilencer", null),
			PanelButton(act, "ButtonCover", "EXTRA COVER", "ActivateCharCover", 1, "ActCharNotInCoverState", null)
		};
		// The sort index is the button's place in the array, so RELOAD is 0 and EXTRA COVER is 12.
		// Reordering the array changes their order.
		for (int i = 0; i < actPanel.m_Buttons.Length; ++i)
		{
			actPanel.m_Buttons[i].m_ButtonSortIndex = i;
		}
		// The action panel has no info background field, so that sprite is still built under the
		// panel but lands in a local.
		PanelTexts(act, out actPanel.m_MajorInfoLabel, out actPanel.m_MinorInfoLabel, out UISprite unused, out actPanel.m_ButtonHintHeader, out actPanel.m_ButtonHintText, out actPanel.m_ButtonHintBcg);
		return panels;
	}

	// a panel's button: its label (plain text: nothing refreshes the panels' labels), icon, background, AP cost marks
	// and the chance of success (InfoText)
	static CGUIButton PanelButton(GameObject panel, string name, string text, string clickEvent, int apCost, string condition, string item, EAbilities ability = EAbilities.INVALID)
	{
		// The panel button fires its event with index 0. Its AP cost, condition name, item name
		// and ability go into CGUIButton's fields.
		CGUIButton button = Button(panel, name, text, clickEvent);
		button.m_APCost = apCost;
		button.m_ValidCondition = condition;
		button.m_TiedToInvItemName = item;
		button.m_InitAbility = ability;
		Scenes.Add<UISprite>(button.gameObject, "Icon");
		Scenes.Add<UISprite>(button.gameObject, "Background");
		Scenes.Add<UISprite>(button.gameObject, "APCost1");
		Scenes.Add<UISprite>(button.gameObject, "APCost2");
		Scenes.Label(button.gameObject, "InfoText", string.Empty);
		// Every panel button starts inactive, so none shows until something turns it on.
		button.gameObject.SetActive(false);
		return button;
	}

	static void PanelTexts(GameObject panel, out UILabel major, out UILabel minor, out UISprite bcg, out UILabel hintHeader, out UILabel hintText, out UISprite hintBcg)
	{
		// All six widgets are direct children of the panel, made in the order of the out
		// arguments.
		major = Scenes.Label(panel, "MajorInfo", string.Empty);
		minor = Scenes.Label(panel, "MinorInfo", string.Empty);
		bcg = Scenes.Add<UISprite>(panel, "InfoBcg");
		hintHeader = Scenes.Label(panel, "HintHeader", string.Empty);
		hintText = Scenes.Label(panel, "HintText", string.Empty);
		hintBcg = Scenes.Add<UISprite>(panel, "HintBcg");
	}

	//--------------------------------------------------------------
	// the equip screen before a mission: the active operator's inventory, the armory's stock (six slots), the
	// selected item, the armory; its buttons fire the equip events
	//--------------------------------------------------------------

	static GameObject EquipMenu()
	{
		// The equip screen's script sits on the root, with the whole widget tree under "2D
		// Camera". Message buttons target the root.
		GameObject root = Scenes.Go(null, "GUIEquipMenu");
		GameObject camera = Scenes.Go(root, "2D Camera");
		camera.AddComponent<Camera>();
		camera.AddComponent<UICamera>();
		CGUIEquipScreen equip = root.AddComponent<CGUIEquipScreen>();
		GameObject panel = Scenes.Go(camera, "Panel");
		// Panel1 holds the armory button, Panel2 the header and Panel3 the item details.
		GameObject bottom = Scenes.Go(panel, "Panel1");
		GameObject top = Scenes.Go(panel, "Panel2");
		GameObject center = Scenes.Go(panel, "Panel3");

		Scenes.Label(top, "Title", "@EQUIP_SCREEN_TITLE");
		equip.m_ActiveCharFace = Scenes.Add<UISprite>(top, "CharFace");
		equip.m_ActiveCharName = Scenes.Label(top, "CharName", string.Empty);
		Button(top, "ButtonPrevChar", "<", "EquipSelectPrevChar");
		Button(top, "ButtonNextChar", ">", "EquipSelectNextChar");
		// AUTOMATIC, RESET and the two character arrows are unbound event buttons. Only the exit,
		// which reads @EQUIP_SCREEN_START, is bound.
		Button(top, "ButtonAutomatic", "@EQUIP_SCREEN_AUTOMATIC", "EquipAutomatic");
		Button(top, "ButtonReset", "@EQUIP_SCREEN_RESET", "EquipReset");
		equip.m_ExitButton = Button(top, "ButtonExit", "@EQUIP_SCREEN_START", "CloseEquipScreen").gameObject;
		equip.m_ControlsInfoText = Scenes.Label(top, "ControlsInfo", string.Empty);

		GameObject inventory = Scenes.Go(center, "Inventory");
		// The count comes from the script's preallocated m_ActiveCharInvSlots. Slot i fires
		// RemoveEqItem with index i and also gets a UIButton, which is what the array holds.
		for (int i = 0; i < equip.m_ActiveCharInvSlots.Length; ++i)
		{
			GameObject slot = Slot(Button(inventory, "InvSlot" + (i + 1), null, "RemoveEqItem", i).gameObject);
			equip.m_ActiveCharInvSlots[i] = slot.AddComponent<UIButton>();
		}
		equip.m_SelItemName = Scenes.Label(center, "SelItemName", string.Empty);
		equip.m_SelItemDesc = Scenes.Label(center, "SelItemDesc", string.Empty);
		equip.m_SelItemCount = Scenes.Label(center, "SelItemCount", string.Empty);
		equip.m_SelItemCountEquipped = Scenes.Label(center, "SelItemCountEquipped", string.Empty);
		equip.m_PreviewImage = Scenes.Add<UISprite>(center, "Preview");
		equip.m_EquipText = Scenes.Label(center, "EquipText", string.Empty);
		// EQUIP and REMOVE carry both a CGUIButton, which fires the event, and the UIButton that
		// the script holds.
		equip.m_EquipButton = Button(center, "ButtonEquip", "@EQUIP_SCREEN_EQUIP", "EquipCurrItem").gameObject.AddComponent<UIButton>();
		equip.m_RemoveButton = Button(center, "ButtonRemove", "@EQUIP_SCREEN_REMOVE", "RemoveCurrItem").gameObject.AddComponent<UIButton>();
		equip.m_WarningPanel = Scenes.Go(center, "WarningPanel");
		Scenes.Add<UISprite>(equip.m_WarningPanel, "WarningBcg");
		equip.m_WarningLabel = Scenes.Label(equip.m_WarningPanel, "WarningLabel", string.Empty);

		GameObject pool = Scenes.Go(Scenes.Go(panel, "AnchorBottom"), "Panel");
		// All six armory stock slots send the same handler to the root. Unlike the inventory
		// slots, they carry no index.
		equip.m_PoolItemSlots = new UIButton[6];
		for (int i = 0; i < 6; ++i)
		{
			equip.m_PoolItemSlots[i] = Slot(Message(pool, "PoolSlot" + (i + 1), null, root, "PoolSlotItemSelectedClick")).AddComponent<UIButton>();
		}
		// The arrows fire events. What the script binds is the "Arrow" sprite inside each button.
		equip.m_ArrowMoveLeft = Scenes.Add<UISprite>(Button(pool, "ButtonLeft", null, "EquipShowPrevItem").gameObject, "Arrow");
		equip.m_ArrowMoveRight = Scenes.Add<UISprite>(Button(pool, "ButtonRight", null, "EquipShowNextItem").gameObject, "Arrow");
		// The filter's field is a UILabel: the label child of a Message button whose click calls
		// ChangeFilter on the root.
		equip.m_FilterButton = Scenes.Label(Message(pool, "ButtonFilter", null, root, "ChangeFilter"), "Label", string.Empty);

		// the armory inside the equip screen: its button hides the three panels (ShowArmory), its exit brings them back;
		// no BUY CREDITS: the in-app store's way back is the main menu's animated transition, and time stands still here
		Message(bottom, "ButtonArmory", "@MAINMENU_ARMORY", root, "ShowArmory");
		// The armory panel is built inactive, under its own AnchorTop beside "Panel".
		equip.m_ArmoryPanel = Scenes.Go(Scenes.Go(camera, "AnchorTop"), "PanelArmory", false);
		// BuildArmory's result, named by "ButtonExit", is wired to ExitArmory on the root.
		Prefabs.Message(Scenes.BuildArmory(equip.m_ArmoryPanel, "ButtonExit"), root, "ExitArmory");
		// This needs BuildArmory to have made TopPart/ButtonBuyCredits. Otherwise Find returns
		// null and .gameObject throws.
		equip.m_ArmoryPanel.transform.Find("TopPart/ButtonBuyCredits").gameObject.SetActive(false);
		return root;
	}
}
