/*
 * Runs the in-game datapad. It is a single overlay that, when opened, hides the HUD shortcuts and
 * characters, replaces the strategy camera with a map camera showing POIs and character dots,
 * shows mission objectives and then stops time. When closed, it restores those things.
 * EnableDatapad is the main entry point: it calls ToggleGUI, which activates the object and calls
 * ToggleMap, while ExitIntel takes the map view down again. The controls help, the paged
 * basic-controls screen and the options panel are sub-screens switched by static methods, which
 * also move NGUI's selected object so gamepad navigation lands on a usable button. Most static
 * methods reach the component through s_Instance, so Awake must have run before they are called.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CGUIDatapad : MonoBehaviour
{
	const float c_BcgFadeAlpha = 0.25f;

	[HideInInspector]
	public Camera	m_DatapadGUICamera;

	[HideInInspector]
	public GameObject m_BlackTile = null;

	[HideInInspector]
	public GameObject m_ButtonExit = null;

	[HideInInspector]
	public GameObject m_ButtonRestart = null;

	[HideInInspector]
	public GameObject m_ButtonMainMenu = null;

	[HideInInspector]
	public GameObject m_ButtonOptions = null;

	[HideInInspector]
	public GameObject m_ButtonControls = null;

	[HideInInspector]
	public UILabel m_BasicControlsLabel = null;

	[HideInInspector]
	public UILabel m_BasicControlsLargeLabel = null;

	[HideInInspector]
	public UILabel m_BasicControlsHeaderLabel = null;

	[HideInInspector]
	public UILabel m_BasicControlsHeaderLabelLarge = null;

	[HideInInspector]
	public UISprite m_BasicControlsLabelBcg = null;

	[HideInInspector]
	public UISprite m_BasicControlsLabelHeaderBcg = null;

	[HideInInspector]
	public UISprite m_BasicControlsLabelBcgLarge = null;

	[HideInInspector]
	public UISprite m_BasicControlsLabelHeaderBcgLarge = null;

	[HideInInspector]
	public UITexture m_BasicControlsTexture = null;

    [HideInInspector]
    public GameObject m_OptionsPanel = null;

	[HideInInspector]
	public GameObject m_ControlsPanel = null;

	[HideInInspector]
	public GameObject m_ControlsBasicPanel = null;
	/// <summary>
	/// Index of the basic-controls page being shown. Pages 0–4 use the picture layout and 5–6 the
	/// large text layout; RefreshBasicControlsContent turns any other value into 0.
	/// </summary>
	private int m_ControlsBasicCurrPageIdx = 0;

	[HideInInspector]
	public GameObject m_ControlsBasicNextPageButt = null;

	[HideInInspector]
	public GameObject m_ControlsBasicPrevPageButt = null;

	/// <summary>
	/// Per-device gamepad help layouts, each a child under GamePadControlsParent.
	/// ShowGamePadControlsScheme switches on one of them, chosen by device.
	/// </summary>
	[HideInInspector]
	public GameObject m_GamepadControlsParentXbox = null;

	[HideInInspector]
	public GameObject m_GamepadControlsParentMogaPro = null;

	[HideInInspector]
	public GameObject m_GamepadControlsParentMogaPocket = null;

	[HideInInspector]
	public GameObject m_GamepadControlsParentShield = null;

	[HideInInspector]
	public GameObject m_GamepadControlsParentPS3 = null;

	[HideInInspector]
	public GameObject m_GamepadControlsParentWiiU = null;

	[HideInInspector]
	public GameObject m_GamepadControlsParentAmazon = null;

	[HideInInspector]
	public GameObject m_GamepadControlsParent = null;

	[HideInInspector]
	public GameObject m_KeyboardSchemeButton = null;

	[HideInInspector]
	public GameObject m_KeyboardControlsParent = null;

	[HideInInspector]
	public GameObject m_ExitControlsButton = null;

	[HideInInspector]
	public GameObject m_GamepadButton = null;
	/// <summary>
	/// Mirrors the last value given to ShowGamePadControlsScheme and is read by
	/// AreGamePadControlsVisible.
	/// </summary>
	private bool m_GamePadControlsVisible = false;

	[HideInInspector]
	public GameObject m_GamepadControlsContButt = null;

	[HideInInspector]
	public GameObject m_KeyboardControlsContButt = null;

	[HideInInspector]
	public GameObject m_IntelObjectivesParent = null;

	[HideInInspector]
	public UILabel m_IntelObjectivesText = null;

	[HideInInspector]
	public UILabel m_IntelObjectivesOptText = null;

	/// <summary>
	/// Set in Awake. Static methods that touch fields dereference it without a null check, except
	/// IsOptionsPanelVisible.
	/// </summary>
	public static CGUIDatapad s_Instance = null;

	/// <summary>
	/// Written by EnableDatapad, ToggleGUI(true) and HideAll. ToggleGUI(false) alone leaves it as
	/// it was.
	/// </summary>
	private bool m_DatapadIsActive = false;
	/// <summary>
	/// Decides how closing the datapad continues: returning to the in-game menu, or resuming play
	/// with time set back to 1.
	/// </summary>
	private bool m_ActivatedAtLvlStart = false;
	/// <summary>
	/// Cleared every time ToggleGUI shows the GUI and exposed through GetIsActivatedAtMissionEnd.
	/// </summary>
	private bool m_ActivatedAtMissionEnd = false;

	private bool m_ButtonLockActive = false;
	/// <summary>
	/// Real-time stamp, in seconds since startup, of the last InitButtonLock call; Update compares
	/// against it.
	/// </summary>
	private float m_ButtonLockTime = 0;

	/// <summary>
	/// True when EnableDatapad was called with calledIgame set. Cleared at the end of every close
	/// so the next open starts clean.
	/// </summary>
	private bool m_StartedFromHUD = false;

	private bool m_ControlsPanelActive = false;
	private bool m_BasicControlsPanelActive = false;

	private bool KeyboardControlsVisible = false;


	//-----------------------------------------------------------------
	void Awake () 
	{
		// Must be assigned before ToggleGUI, because ToggleGUI works through
		// s_Instance.gameObject.
		s_Instance	= this;

		// Deactivates the whole datapad object straight away, so it starts hidden until
		// EnableDatapad shows it.
		ToggleGUI(false);

		// Change controller's button D-pad down navigations in case it is gamepad platform
		if(!CTools.PlayedOnComputer())
		{
			// On non-computer platforms, links D-pad down from the gamepad button to the
			// exit-controls button, and up back again, so both directions connect.
			m_GamepadButton.GetComponent<UIButtonKeys>().selectOnDown = m_ExitControlsButton.GetComponent<UIButtonKeys>();
			m_ExitControlsButton.GetComponent<UIButtonKeys>().selectOnUp = m_GamepadButton.GetComponent<UIButtonKeys>();
		}

		// Adjust Datapad's GUI camera orthographic size by platform and aspect
		Camera cam = (Camera) transform.Find("Camera").camera;
		// The GUI camera's orthographic size comes from CTools, which picks it by platform and
		// screen aspect, so the layout fits the display.
		cam.orthographicSize = CTools.GetGUIOrtographicsSizeByPlatformAndAspect();
	}


	//-----------------------------------------------------------------
	void Update () 
	{
		// Uses realtimeSinceStartup, so the timer still advances while timeScale is 0. When more
		// than 0.6 s have passed since the lock was set, InitButtonLock(false) clears it and
		// disables this component, which stops Update until something enables it again.
		if(Time.realtimeSinceStartup - m_ButtonLockTime > 0.6f)
			InitButtonLock(false);
	}


	//-----------------------------------------------------------------
	public static void SetObjectivesText(int special_objectives_idx = 0)
	{
		// Builds the primary and secondary objective lists with CMissionObjective, using state
		// NOTDEF, and writes them into the two intel labels.
		string objText = CMissionObjective.GetFormatedObjectivesList(CMissionObjective.EMissionObjectiveType.PRIMARY, CMissionObjective.EMissionObjectiveState.NOTDEF);
		SetIntelObjectiveText(objText);

		objText = CMissionObjective.GetFormatedObjectivesList(CMissionObjective.EMissionObjectiveType.SECONDARY, CMissionObjective.EMissionObjectiveState.NOTDEF);
		SetIntelObjectiveOptText(objText);
	}

	//-----------------------------------------------------------------
	public static string GetGeneratedMissionObjText()
	{
		// Turns the generated mission type into a localization key and resolves it with
		// CText.GetText. A type not listed in the switch passes string.Empty.
		string text = string.Empty;

		switch(CLevelInit.GetGeneratedMissionType())
		{
			case EGeneratedMissionType.ESCAPE_AND_EVASION : text = "MISSION_BACKGROUND_ESCAPE"; break;
			case EGeneratedMissionType.HOLD_POSITION :      text = "MISSION_BACKGROUND_HOLDPOS"; break;
			case EGeneratedMissionType.SEARCH_AND_DESTROY : text = "MISSION_BACKGROUND_SEARCHDESTROY"; break;
			case EGeneratedMissionType.MOVE_THROUGH :       text = "MISSION_BACKGROUND_MOVETHROUGH"; break;
		}

		return CText.GetText(text);
	}

	//-----------------------------------------------------------------
	public static void EnableDatapad(bool state, bool runAtLvlStart = false, bool calledIgame = false)
	{
		// Opening: refuses while the level isn't ready to run or while an enemy action is
		// underway. If the datapad is already active, only the HUD-origin flag gets updated,
		// because it is written before the active check.
		if(state)
		{
			if(!CLevelInit.IsLevelReadyToRun())
				return;

			if(CTurnManager.GetCurrState() == ETurnState.ENM_ACTION_UNDERWAY)
				return;

			s_Instance.m_StartedFromHUD = calledIgame;

			if(s_Instance.m_DatapadIsActive)
				return;

			// Hides the camera-rotate buttons and the turn announcement, activates the object,
			// hides the in-game menu button, and disables gamepad controls, passing 962 as the
			// second argument.
			CGUIHUD.EnableRotateCamButtons(false);
			CGUIEndTurn.SetTurnAnnouncementText(string.Empty);

			s_Instance.gameObject.SetActive(true);

			CGUIIngameMenu.ShowInGameMenuButton(false);
			CGamepadControls.EnableControls(false, 962);

			SetIsActivatedAtLvlStart(runAtLvlStart);

			s_Instance.m_IntelObjectivesParent.SetActive(true);

			// Turns the in-game menu background on only when the in-game menu isn't already up.
			if(!CGUIIngameMenu.IsInGameMenuActive())
				CGUIIngameMenu.EnableBcg(true);

			CLevelInit.RefreshTimePlayedStat();
		}
		else
		{
			// Closing: restores camera rotation and gamepad controls. The in-game menu button
			// comes back only when the datapad wasn't opened from the HUD; this check has to run
			// before m_StartedFromHUD is cleared further down.
			CGUIHUD.EnableRotateCamButtons(true);
			CGamepadControls.EnableControls(true);
			
			if(!s_Instance.m_StartedFromHUD)
				CGUIIngameMenu.ShowInGameMenuButton(true);
		}

		// Everything from here runs for both opening and closing. Each shortcut group is set to
		// the inverse of state, so opening hides the operator, menu, target and end-turn buttons
		// and the characters, and closing shows them again.
		s_Instance.m_DatapadIsActive = state;

		// Turn off the camera ignored objects...
		CCameraManager.HideMapCamIgnoredObjects(state);

		// Toggle all shortcuts
		CGUIHUD.ShowOperatorButtons(!state);
		CGUIHUD.ShowMenuIcon(!state);
		CGUIEnemyButton.ShowTargetButtons(!state);

		CGUIEndTurn.ShowEndTurnButton(!state);

		CCharacterManager.ToggleCharactersVis(!state);

		// Opening, ToggleGUI(true) also runs ToggleMap(true). It must activate the GameObject
		// before the StartCoroutine call below, because a coroutine can't be started on an
		// inactive object.
		ToggleGUI(state);

		if(!state)
		{
            // If the datapad was opened from neither the level start nor the HUD, closing returns
            // focus to the in-game menu's Continue button and leaves time as it is. Otherwise play
            // resumes: time goes back to 1 and the background and target buttons come back.
            if((!s_Instance.m_ActivatedAtLvlStart)
            && (!s_Instance.m_StartedFromHUD)  )
            {
                UICamera.selectedObject = GameObject.Find("_GUIHUD/GUICamera/Anchor/Panel InGame Menu/ButtonContinue");
            }
            else
            {
                Time.timeScale = 1;

                CGUIIngameMenu.EnableBcg(false);
                CGUIEnemyButton.ShowTargetButtons(true);

                CGUIEnemyButton.RefreshVisibleEnemiesInfo();
            }

			s_Instance.m_StartedFromHUD = false;
		}
		else
		{
			// Clears the selection now and re-selects the exit button one frame later in
			// HiliteExitButtonDelayed.
			UICamera.selectedObject = null;
			s_Instance.StartCoroutine(s_Instance.HiliteExitButtonDelayed());
		}
	}

	/// <summary>
	/// Coroutine started when the datapad opens. After waiting one frame, it selects the datapad
	/// exit button by its scene path and sets timeScale to 0.
	/// </summary>
	System.Collections.IEnumerator HiliteExitButtonDelayed()
	{
		// pause to make sure all other ui highlight change behavior is complete
		// (import when leaving datapad on mission completion/failure)
		yield return 0;

		UICamera.selectedObject = GameObject.Find("_GUIDatapad/Camera/AnchorCenterObj/ButtonExit");

		// we need to stop time must be stopped on end of one iteration, otherwise we don't get a chance to interact with the intel
		Time.timeScale = 0.0f;
	}

	//-----------------------------------------------------------------
	public static void ToggleGUI(bool show)
	{
		// Toggle the shine zones effect
		CGUIDatapadBlinkingZone.ToggleZones(show);

        // Shows or hides the whole datapad hierarchy. Hiding does nothing further; showing resets
        // the mission-end flag, refreshes the texts and objectives, selects the exit button, marks
        // the datapad active and opens the map.
        s_Instance.gameObject.SetActive(show);
        if(show)
		{
			s_Instance.m_ActivatedAtMissionEnd = false;

            // Turns on the map camera's AudioListener only when CTools finds no listener already
            // active.
            if(!CTools.ActiveListenerExists())
			  ( (AudioListener)((Camera) CCameraMap.GetCamera()).GetComponent(typeof(AudioListener)) ).enabled = true;

			// As localization currently doesn't work on UILabel without Anchor (with camera angle 89 derived from DatapadGUI Camera),
			// we need to refresh the UILabels, which are delivered
			CText.RefreshLabelTexts();

			SetObjectivesText();

			UICamera.selectedObject = s_Instance.m_ButtonExit;

			s_Instance.m_DatapadIsActive = true;

			ToggleMap(true);
		}
	}

	//-----------------------------------------------------------------
	public static void TogglePOIs(bool show)
	{
		// Enable or disable POIs
		CGUIIntelPOI[] all_poi = (CGUIIntelPOI[])FindObjectsOfType(typeof(CGUIIntelPOI)) ;
		// Init or Disable is called on every CGUIIntelPOI that FindObjectsOfType returns. Because
		// that call only finds active objects, ToggleMap creates the POIs before calling this.
		foreach(CGUIIntelPOI poi in all_poi)
		{
            if(show)
				poi.Init();
            else		
				poi.Disable();
		}
	}

	//-----------------------------------------------------------------
	public static void HideAll()
	{
        // Removes the character dots, clears the active flag and hides the GUI. It does not call
        // ExitIntel, so the map camera state is left as it is.
        CGUIDatapadCharDot.RemoveDots();

		s_Instance.m_DatapadIsActive = false;

		ToggleGUI(false);
	}

	//-----------------------------------------------------------------
	public static void ToggleMap(bool show)
	{
		// Only the showing branch is implemented here; ExitIntel undoes these steps, running fog,
		// touch controls, map camera, strategy camera, shadows, POIs and dots back in roughly
		// reverse order.
		if(show)
		{
            RenderSettings.fog = false;

			// Clears the exit button's D-pad up link while the map is open.
			s_Instance.m_ButtonExit.GetComponent<UIButtonKeys>().selectOnUp = null;

			CInput.EnableSceneTouchControls(true, true);

			CText.RefreshLabelTexts();

			CGUIPOITree.CreatPOIs();
			CGUIIngameMenu.EnableBcg(false);

			CShadows.EnableShadows(false);

			// Turn off strategy camera
			((Camera) CCameraManager.GetStrategyCamera().GetCameraComponent()).gameObject.SetActive(false);

			// Create and set up map camera
			CCameraManager.CreateMapCamera();
			CCameraManager.SetMapCameraActive(true);

			CGUIDatapadCharDot.ShowCharDots();

			CCameraMap.FadeCameraContrastStat(true);

			CGUIPOITree.EnableCamera(true);

			UICamera.selectedObject = s_Instance.m_ButtonExit;

			TogglePOIs(true);
		}
	}


	public static void ExitIntel()
	{
		RenderSettings.fog = true;
		// Hides the objectives and turns the in-game menu background back on after the map camera
		// is destroyed and the strategy camera is reactivated.
		s_Instance.m_IntelObjectivesParent.SetActive(false);

		CInput.EnableSceneTouchControls(false, true);

		CGUIIngameMenu.EnableBcg(true);

		CCameraManager.SetMapCameraActive(false);
		CCameraMap.DestroyCam();

		((Camera) CCameraManager.GetStrategyCamera().GetCameraComponent()).gameObject.SetActive(true);

		CShadows.EnableShadows(true);

		CGUIPOITree.RemovePOIs();

		CGUIPOITree.EnableCamera(false);

		CGUIDatapadCharDot.RemoveDots();

		// The ghost camera and the floating character names refresh only after the strategy camera
		// is active again, so they pick up that camera.
		CCameraManager.GetStrategyCamera().RefreshGhostCam();
		CCharFloatName.RefreshCam();

		TogglePOIs(false);
	}

	//-----------------------------------------------------------------
	public static void SetIntelObjectiveText (String text)
	{
		s_Instance.m_IntelObjectivesText.text = text;
	}

	//-----------------------------------------------------------------
	public static void SetIntelObjectiveOptText (String text)
	{
		s_Instance.m_IntelObjectivesOptText.text = text;
	}

	//-----------------------------------------------------------------
	public static bool IsDatapadActive()
	{
		return s_Instance.m_DatapadIsActive;
	}

	//-----------------------------------------------------------------
	public static void SetIsActivatedAtLvlStart(bool val)
	{
		s_Instance.m_ActivatedAtLvlStart = val;
	}

	//-----------------------------------------------------------------
	public static bool GetIsActivatedAtMissionEnd()
	{
		return s_Instance.m_ActivatedAtMissionEnd;
	}
	//-----------------------------------------------------------------
	public static bool GetIsActivatedAtLvlStart()
	{
		return s_Instance.m_ActivatedAtLvlStart;
	}

	//-----------------------------------------------------------------
	private static void InitButtonLock(bool enable)
	{
		s_Instance.m_ButtonLockActive = enable;
		// Sets the lock flag and this component's enabled state together. So enable=true also
		// starts Update, which clears the lock 0.6 s later in real time, while enable=false stops
		// it.
		s_Instance.enabled = enable;

		s_Instance.m_ButtonLockTime = Time.realtimeSinceStartup;
	}

	//-----------------------------------------------------------------
	public static bool GetButtonLockActive()
	{
		return s_Instance.m_ButtonLockActive;
	}

	//-----------------------------------------------------------------
	public static bool GetWasRunFromHUD()
	{
		return s_Instance.m_StartedFromHUD;
	}

	//-----------------------------------------------------------------
	public static void EnableDatapadFeatures(bool show)
	{
		// Shows or hides the five main datapad buttons and the objectives block together;
		// ShowOptions hides them while the options panel is open.
		s_Instance.m_ButtonRestart.SetActive(show);
		s_Instance.m_ButtonMainMenu.SetActive(show);
		s_Instance.m_ButtonOptions.SetActive(show);
		s_Instance.m_ButtonControls.SetActive(show);
		s_Instance.m_ButtonExit.SetActive(show);
		s_Instance.m_IntelObjectivesParent.SetActive(show);
	}

	//-----------------------------------------------------------------
	public static void ShowGamePadControlsScheme(bool show)
	{
		s_Instance.m_GamepadControlsParent.SetActive(show);
		s_Instance.m_GamePadControlsVisible = show;

		// With a gamepad connected, focus first moves to the Continue button of the gamepad help.
		// When hiding, the exit assignment below overrides it.
		if(CGamepadControls.IsGamepadConnected())
			UICamera.selectedObject = s_Instance.m_GamepadControlsContButt;

		if(!show)
		{
			UICamera.selectedObject = s_Instance.m_ButtonExit;

			// When hiding, only the Xbox, Moga Pro, Moga Pocket and Shield sub-layouts are
			// switched off here.
			s_Instance.m_GamepadControlsParentXbox.SetActive(false);
			s_Instance.m_GamepadControlsParentMogaPro.SetActive(false);
			s_Instance.m_GamepadControlsParentMogaPocket.SetActive(false);
			s_Instance.m_GamepadControlsParentShield.SetActive(false);
		}
		else
		{
			// Amazon special touch controls
			if(CTools.IsAmazonDevice())
			{
				s_Instance.m_GamepadControlsParentAmazon.SetActive(true);

				s_Instance.transform.Find("Camera/AnchorCenter/GamePadControlsParent/Amazon/ControllerTexture").GetComponent<UITexture>().mainTexture = UnityEngine.Resources.Load("Textures/Help_amazon") as Texture2D;
			}
			else
			// Switch on the gamepad help image by platform
			if(CGamepadControls.s_MogaActive)
			{
				if(CGamepadControls.s_MogaIsPocketVersion)
				{
					s_Instance.m_GamepadControlsParentMogaPocket.SetActive(true);

					s_Instance.transform.Find("Camera/AnchorCenter/GamePadControlsParent/MogaPocket/ControllerTexture").GetComponent<UITexture>().mainTexture = UnityEngine.Resources.Load("Textures/Help_Moga_Pocket_Layout") as Texture2D;
				}
				else
				{
				    s_Instance.m_GamepadControlsParentMogaPro.SetActive(true);

					s_Instance.transform.Find("Camera/AnchorCenter/GamePadControlsParent/MogaPro/ControllerTexture").GetComponent<UITexture>().mainTexture = UnityEngine.Resources.Load("Textures/Help_Moga_Pro_Layout") as Texture2D;
				}
			}
			else
			if(Application.platform == RuntimePlatform.PS3)
			{
				s_Instance.m_GamepadControlsParentPS3.SetActive(true);

				s_Instance.transform.Find("Camera/AnchorCenter/GamePadControlsParent/PS3/ControllerTexture").GetComponent<UITexture>().mainTexture = UnityEngine.Resources.Load("Textures/Help_PS3") as Texture2D;
			}
			else
			if(CTools.IsDeviceShield())
			{
				s_Instance.m_GamepadControlsParentShield.SetActive(true);

				// Shield and the Xbox fallback both load the GUIGamePadLayout texture.
				s_Instance.transform.Find("Camera/AnchorCenter/GamePadControlsParent/Shield/ControllerTexture").GetComponent<UITexture>().mainTexture = UnityEngine.Resources.Load("Textures/GUIGamePadLayout") as Texture2D;
			}
			else
			{
				s_Instance.m_GamepadControlsParentXbox.SetActive(true);

				s_Instance.transform.Find("Camera/AnchorCenter/GamePadControlsParent/Xbox/ControllerTexture").GetComponent<UITexture>().mainTexture = UnityEngine.Resources.Load("Textures/GUIGamePadLayout") as Texture2D;
			}

			// Refreshes localized labels after the chosen layout has been activated.
			CText.RefreshLabelTexts();
		}
	}


	//-----------------------------------------------------------------
	public static void ShowKeyboardControlsScheme(bool show)
	{
		s_Instance.m_KeyboardControlsParent.SetActive(show);
		s_Instance.KeyboardControlsVisible = show;

		// Same focus rule as the gamepad scheme: Continue when a gamepad is connected, then the
		// datapad exit button when hiding.
		if(CGamepadControls.IsGamepadConnected())
			UICamera.selectedObject = s_Instance.m_KeyboardControlsContButt;

		if(!show)
		{
			UICamera.selectedObject = s_Instance.m_ButtonExit;

			// Hiding the keyboard scheme switches off the gamepad sub-layouts as well.
			s_Instance.m_GamepadControlsParentXbox.SetActive(false);
			s_Instance.m_GamepadControlsParentMogaPro.SetActive(false);
			s_Instance.m_GamepadControlsParentMogaPocket.SetActive(false);
			s_Instance.m_GamepadControlsParentShield.SetActive(false);
		}
		else
		{
			// Loads the keyboard help texture each time the scheme is shown.
			s_Instance.transform.Find("Camera/AnchorCenter/KeyboardControlsParent/ControllerTexture").GetComponent<UITexture>().mainTexture = UnityEngine.Resources.Load("Textures/Help_keyboard_PC") as Texture2D;

			CText.RefreshLabelTexts();
		}
	}


	//-----------------------------------------------------------------
	public static void ShowControlsPanel(bool show, bool keepBcg = false)
	{
		// Returns early when the panel's activeInHierarchy already matches show. Note that
		// activeInHierarchy is also false while any parent is inactive.
		if(s_Instance.m_ControlsPanel.activeInHierarchy == show)
			return;

		s_Instance.m_ControlsPanelActive = show;

		// Simplifies to show || !keepBcg. Showing always turns the black tile on; hiding turns it
		// off unless keepBcg is true. For example, ShowControlsPanel(false, true) leaves the tile
		// visible.
		if(show || (!show && !keepBcg))
			s_Instance.m_BlackTile.SetActive(show);

		s_Instance.m_ControlsPanel.SetActive(show);

		CText.RefreshLabelTexts();

		GameObject buttonBasics = GameObject.Find("_GUIDatapad/Camera/AnchorCenter/Panel Controls/ButtonBasics/Label");
		GameObject buttonGamePAd = GameObject.Find("_GUIDatapad/Camera/AnchorCenter/Panel Controls/ButtonGamepad/Label");

		// These two button captions are written directly, after the global refresh, and each is
		// set only if its label was found by path.
		if(buttonBasics)	buttonBasics.GetComponent<UILabel>().text		= CText.GetText("GAME_BASIC_BUTTON");
		if(buttonGamePAd)	buttonGamePAd.GetComponent<UILabel>().text		= CText.GetText("GAME_GAMEPAD_BUTTON");

		if(show)
		{
			UICamera.selectedObject = GameObject.Find("_GUIDatapad/Camera/AnchorCenter/Panel Controls/ButtonExit");

			// On PS3, there is no keyboard scheme
			if(Application.platform == RuntimePlatform.PS3)
			{
				GameObject btnGamepad = GameObject.Find("_GUIDatapad/Camera/AnchorCenter/Panel Controls/ButtonGamepad");

				if(btnGamepad)
					btnGamepad.GetComponent<UIButtonKeys>().selectOnDown = GameObject.Find("_GUIDatapad/Camera/AnchorCenter/Panel Controls/ButtonExit").GetComponent<UIButtonKeys>();

				GameObject.Find("_GUIDatapad/Camera/AnchorCenter/Panel Controls/ButtonExit").GetComponent<UIButtonKeys>().selectOnUp = GameObject.Find("_GUIDatapad/Camera/AnchorCenter/Panel Controls/ButtonGamepad").GetComponent<UIButtonKeys>();

				GameObject obKeyboard = GameObject.Find("_GUIDatapad/Camera/AnchorCenter/Panel Controls/ButtonKeyboard");

				if(obKeyboard)
					obKeyboard.SetActive(false);
			}
		}
	}

	//-----------------------------------------------------------------
	public static bool IsControlsPanelVisible()
	{
		return s_Instance.m_ControlsPanelActive;
	}


	//-----------------------------------------------------------------
	public static void ShowBasicControls(bool show)
	{
		// Showing always restarts at page 0 and focuses the panel's own exit button. The
		// visibility flag is updated last, whichever way.
		s_Instance.m_ControlsBasicPanel.SetActive(show);

		if(show)
		{
			s_Instance.RefreshBasicControlsContent(0);

			UICamera.selectedObject = GameObject.Find("_GUIDatapad/Camera/AnchorCenter/Panel Basics/ButtonExit");
		}

		s_Instance.m_BasicControlsPanelActive = show;
	}

	//-----------------------------------------------------------------
	public static bool IsBasicControlsPanelVisible()
	{
		return s_Instance.m_BasicControlsPanelActive;
	}

	//-----------------------------------------------------------------
	public static void ShowOptions(bool show)
	{
		// The black tile and the options panel follow show. The main datapad buttons follow its
		// inverse, so closing brings the buttons and objectives back and returns focus to the exit
		// button.
		s_Instance.m_BlackTile.SetActive(show);

		// show/hide Datapad buttons
		EnableDatapadFeatures(!show);

		s_Instance.m_OptionsPanel.SetActive(show);

		if(!show)
		{
			UICamera.selectedObject = s_Instance.m_ButtonExit;
		}

		if(show)
			CGUIOptions.OpenOptions();
        else
			CGUIOptions.CloseOptions();
	}

	//-----------------------------------------------------------------
	public static bool IsOptionsPanelVisible()
	{
		// Unlike the other accessors, this one checks s_Instance first and returns false when it
		// is missing or destroyed.
		if(!s_Instance)
      	  return false;

		return s_Instance.m_OptionsPanel.activeInHierarchy;
	}

	//-----------------------------------------------------------------
	public static bool AreGamePadControlsVisible()
	{
		return s_Instance.m_GamePadControlsVisible;
	}

	//-----------------------------------------------------------------
	public static bool AreKeyboardControlsVisible()
	{
		return s_Instance.KeyboardControlsVisible;
	}

	//-----------------------------------------------------------------
	private void ShowBasicControlsNextPage()
	{
		// Steps forward one page. Going past the last page sends index 7 to
		// RefreshBasicControlsContent, which sends it back to page 0.
		RefreshBasicControlsContent(m_ControlsBasicCurrPageIdx + 1);
	}

	//-----------------------------------------------------------------
	private void ShowBasicControlsPrevPage()
	{
		// Steps back one page. From page 0 this gives -1, which RefreshBasicControlsContent also
		// turns into page 0.
		RefreshBasicControlsContent(m_ControlsBasicCurrPageIdx - 1);
	}

	//-----------------------------------------------------------------
	private void RefreshBasicControlsContent(int pageIdx)
	{
		// Stores the index first, then resets everything to the picture layout: texture, small
		// label and header with their backgrounds on, and the large label and header off. The
		// previous button is always hidden and the next button always shown.
		m_ControlsBasicCurrPageIdx = pageIdx;

		m_BasicControlsLargeLabel.enabled		= false;
		m_BasicControlsLabel.enabled			= true;
		m_BasicControlsHeaderLabel.enabled		= true;
		m_BasicControlsTexture.enabled			= true;

		// Enable/disable Next/Prev page buttons
		m_ControlsBasicPrevPageButt.SetActive(false);
		m_ControlsBasicNextPageButt.SetActive(true);

		// Enable/disable background bcg sprites
		m_BasicControlsLabelBcgLarge.enabled = false;
		m_BasicControlsLabelHeaderBcgLarge.enabled = false;

		m_BasicControlsLargeLabel.enabled = false;
		m_BasicControlsHeaderLabelLarge.enabled = false;

		m_BasicControlsLabelBcg.enabled = true;
		m_BasicControlsLabelHeaderBcg.enabled = true;

		// Pages from 5 upward switch to the large text layout: texture, small label, small header
		// and their backgrounds off; large label, large header and their backgrounds on.
		if(pageIdx >= 5)
		{
			m_BasicControlsLabelBcgLarge.enabled = true;
			m_BasicControlsLabelHeaderBcgLarge.enabled = true;

			m_BasicControlsLargeLabel.enabled = true;

			m_BasicControlsTexture.enabled		= false;
			m_BasicControlsLabel.enabled		= false;
			m_BasicControlsHeaderLabel.enabled	= false;
			m_BasicControlsLabelBcg.enabled		= false;
			m_BasicControlsLabelHeaderBcg.enabled = false;

			m_BasicControlsHeaderLabelLarge.enabled = true;
		}

		switch(pageIdx)
		{
			case 0:
			{
				// on PS3 we check directly to the app platform as we have both - Moga Pocket detected and the basic platform & control as well
				if(Application.platform == RuntimePlatform.PS3)
				{
					m_BasicControlsTexture.mainTexture = UnityEngine.Resources.Load("Textures/Help_Movement_PS3") as Texture2D;
				}
				else
				// on windows keyboard control 
				if(CTools.PlayedOnComputer())
				{
					m_BasicControlsTexture.mainTexture = UnityEngine.Resources.Load("Textures/Help_movement_PC") as Texture2D;
				}
				else
				{
					m_BasicControlsTexture.mainTexture = UnityEngine.Resources.Load("Textures/Help_movement") as Texture2D;
				}

				m_BasicControlsLabel.text = CText.GetText("GAME_BASIC_TEXT_1");
				m_BasicControlsHeaderLabel.text = CText.GetText("GAME_BASIC_TEXT_1_HEADER");

				break;
			}

			case 1:
			{
				if(Application.platform == RuntimePlatform.PS3)
				{
					m_BasicControlsTexture.mainTexture = UnityEngine.Resources.Load("Textures/Help_Healing_PS3") as Texture2D;
				}
				else
				if(CTools.PlayedOnComputer())
				{
					m_BasicControlsTexture.mainTexture = UnityEngine.Resources.Load("Textures/Help_healing_PC") as Texture2D;
				}
				else
				{
					m_BasicControlsTexture.mainTexture = UnityEngine.Resources.Load("Textures/Help_healing") as Texture2D;
				}

				m_BasicControlsLabel.text = CText.GetText("GAME_BASIC_TEXT_2");
				m_BasicControlsHeaderLabel.text = CText.GetText("GAME_BASIC_TEXT_2_HEADER");

				break;
			}

			case 2:
			{
				if(Application.platform == RuntimePlatform.PS3)
				{
					m_BasicControlsTexture.mainTexture = UnityEngine.Resources.Load("Textures/Help_Healing_PS3") as Texture2D;
				}
				else
				if(CTools.PlayedOnComputer())
				{
					m_BasicControlsTexture.mainTexture = UnityEngine.Resources.Load("Textures/Help_healing_PC") as Texture2D;
				}
				else
				{
					m_BasicControlsTexture.mainTexture = UnityEngine.Resources.Load("Textures/Help_healing") as Texture2D;
				}

				m_BasicControlsLabel.text = CText.GetText("GAME_BASIC_TEXT_2B");
				m_BasicControlsHeaderLabel.text = CText.GetText("GAME_BASIC_TEXT_2B_HEADER");

				break;
			}

			case 3: 
			{
				m_BasicControlsTexture.mainTexture = UnityEngine.Resources.Load("Textures/Help_shooting") as Texture2D;

				m_BasicControlsLabel.text = CText.GetText("GAME_BASIC_TEXT_3");
				m_BasicControlsHeaderLabel.text = CText.GetText("GAME_BASIC_TEXT_3_HEADER");

				break;
			}

			case 4: 
			{
				m_BasicControlsTexture.mainTexture = UnityEngine.Resources.Load("Textures/Help_shooting") as Texture2D;

				m_BasicControlsLabel.text = CText.GetText("GAME_BASIC_TEXT_3B");
				m_BasicControlsHeaderLabel.text = CText.GetText("GAME_BASIC_TEXT_3B_HEADER");

				break;
			}

			case 5: 
			{
				// Tips pages join three localized tips, separated by blank lines, under a tips
				// header.
				m_BasicControlsHeaderLabelLarge.text = CText.GetText("GAME_BASIC_TEXT_TIPS_HEADER");
				m_BasicControlsLargeLabel.text = CText.GetText("GAME_BASIC_TEXT_TIP_4") + "\n\n" + CText.GetText("GAME_BASIC_TEXT_TIP_1") + "\n\n" + 
												 CText.GetText("GAME_BASIC_TEXT_TIP_2");
				break;
			}

			case 6: 
			{
				m_BasicControlsHeaderLabelLarge.text = CText.GetText("GAME_BASIC_TEXT_TIPS_HEADER_2");
				m_BasicControlsLargeLabel.text = CText.GetText("GAME_BASIC_TEXT_TIP_3") + "\n\n" + CText.GetText("GAME_BASIC_TEXT_TIP_5") + "\n\n" +
												 CText.GetText("GAME_BASIC_TEXT_TIP_6");
				break;
			}

			default: 
			{
				// Any other index, such as 7 or -1, reloads page 0. That recursive call stores 0,
				// rebuilds the layout and refreshes the labels itself, so the return skips a
				// second refresh here.
				RefreshBasicControlsContent(0);

				return;
			}
		}

		CText.RefreshLabelTexts();
	}
};
