/*
 * Reads gamepad sticks, triggers, D-pad and buttons through MogaInput and turns them into game
 * actions: moving the destination ghost or target spot, panning, rotating and zooming the camera,
 * selecting enemies and operators, ending the turn, and driving back and menu navigation.
 * ProcessControls is the entry point. It stops early unless the gamepad is allowed, the level is
 * ready, the turn waits for player action, and no spectate camera or external event is active. It
 * then samples every input through GetAxisValue and GetButtonState and passes the values to the
 * per-control Process methods in a fixed order. State that must last between calls is kept in
 * static fields: previous trigger and pad values for edge detection, the right-stick state
 * machine, the back-button latch and the double-tap timing for camera rotation. EnableControls
 * sets a global ignore flag plus a bitmask of ECtrl buttons that still get through.
 */
using UnityEngine;

/// <summary>
/// Every member that drives input is static, so this state is shared process-wide. Only ResetVars
/// or the setters below change it; ResetVars leaves the init flag, the right-stick state, the back
/// latch, the allowed mask and the last notice untouched.
/// </summary>
public class CGamepadControls : MonoBehaviour
{
//	MOGA Specific Part Start
	public enum ELastGamepadInfoShown
	{
		NONE,
		FOUND,
		DISCONNECTED
	}
	
	/// <summary>
	/// Set by EnableControls. When true, each button handler returns unless its ECtrl bit is in
	/// s_AllowedControls, the left stick stops spawning the ghost, and the right stick stops moving
	/// the strategy camera.
	/// </summary>
	private static bool s_IgnoreControls = false;
	/// <summary>
	/// Bitmask of ECtrl values that still work while s_IgnoreControls is true. For example,
	/// EnableControls(false, (uint)ECtrl.BUTTON_A) leaves only the A handler able to act.
	/// </summary>
	private static uint s_AllowedControls = 0;

	/// <summary>
	/// Player preference. ProcessControls returns at once while it is false; SetGamepadAllowed
	/// writes it, persists it and mirrors it into MogaInput.
	/// </summary>
	public static bool s_GamepadAllowed = true;
	
	/// <summary>
	/// Returned by IsGamepadConnected and cleared by ResetVars.
	/// </summary>
	public static bool s_GamePadFound = false;

	private float m_LastFrameRealTime = 0f;
	
	/// <summary>
	/// Right-stick phase between calls to ProcessRightStick, used to decide when the virtual-touch
	/// reset is sent to the spot selection and the destination ghost.
	/// </summary>
	private enum EStickState
	{
		NONE,	//no event must be thrown (=> no position update must be done on for example the destgosth)
		START,	//IF BUTTON WAS PRESSED THIS FRAME => START Time INTERVAL(since we don't have an event on BUTTON UP Like with Touch Input)  
		MOVE,	//BUTTON PRESSED we MUST THROW the Update EVENTS
		END		//IF BUTTON WAS RELEASED :  	=> THROW EVENT WITH up VALUE
	}

	/// <summary>
	/// Last trigger values seen. ProcessTriggers fires only when a trigger rises from exactly 0, so
	/// holding a trigger selects only once.
	/// </summary>
	private static float s_PrevLeftTriggerValue = 0f;
	private static float s_PrevRightTriggerValue = 0f;
	/// <summary>
	/// Last D-pad horizontal value. ProcessPad fires a rotation only when the value changes, so a
	/// held direction rotates once.
	/// </summary>
	private static float s_PrevPadHorValue = 0f;
	/// <summary>
	/// Position handed to CCharDestGhost.ShowGhost when the left stick spawns the ghost; it is
	/// zeroed whenever the left stick falls inside its dead zone.
	/// </summary>
	private static Vector2 s_VirtualTouch = Vector2.zero;
	
	/// <summary>
	/// Guards InitMOGAInputs so the key and axis mappings are registered once; ResetVars does not
	/// clear it.
	/// </summary>
	static bool s_MogaControlsInited = false;
	/// <summary>
	/// When true, triggers are read as buttons and Start and Back use other button numbers. On
	/// Android it also swaps the D-pad axes for held buttons and flips the left stick's vertical
	/// axis.
	/// </summary>
	public static bool s_MogaActive = false;
	/// <summary>
	/// Only acts together with s_MogaActive, except in ProcessTriggers, where it alone makes RT
	/// select the next operator. With s_MogaActive it enables double-tap camera rotation, makes LB
	/// select the next visible enemy and turns off ProcessPad.
	/// </summary>
	public static bool s_MogaIsPocketVersion = false;
	
	/// <summary>
	/// When true, the left stick's values replace the right stick's in ProcessControls, so the left
	/// stick pans the camera and ProcessLeftStick only sees a centered stick.
	/// </summary>
	static bool s_LeftStickAltBehaviorEnabled = false;
	/// <summary>
	/// Double-tap state for CheckAltCameraRotTrigger. The -1 start times make the first push fail
	/// the 0.5 s test, because Time.time - (-1) is at least 1.
	/// </summary>
	static float lastHorValue = 0f;
	static float timeLastLeftStarted = -1f;
	static float lastTimeLeftDur = -1f;
	static float timeLastRightStarted = -1f;
	static float lastTimeRightDur = -1f;

	
	private static ELastGamepadInfoShown s_LastGamepadInfoShown = ELastGamepadInfoShown.NONE;
	
	private static EStickState s_RightStickState = EStickState.NONE;
	
	private static bool s_BackPressed = false;	//needed to spam-prevent back button events. MOGA sees the pressed button always as down not in st any now-state.

	/// <summary>
	/// Clears the per-session input state. Leaves untouched the MogaInput registration flag,
	/// s_GamepadAllowed, s_MogaIsPocketVersion, the right-stick phase, the back latch, the allowed
	/// mask and the last connection notice.
	/// </summary>
	public static void ResetVars()
	{
		s_PrevLeftTriggerValue = 0f;
		s_PrevRightTriggerValue = 0f;
		s_PrevPadHorValue = 0f;
		s_VirtualTouch = Vector2.zero;
		
		s_IgnoreControls = false;
		s_GamePadFound = false;
		
		s_MogaActive = false;
		
		s_LeftStickAltBehaviorEnabled = false;
		timeLastLeftStarted = -1f;
		lastTimeLeftDur = -1f;
		timeLastRightStarted = -1f;
		lastTimeRightDur = -1f;
		lastHorValue = 0f;

		
	}
	
	/// <summary>
	/// Binds each Unity joystick key code and axis name to the numeric code MogaInput expects. The
	/// flag check at the top makes every call after the first a no-op.
	/// </summary>
	public static void InitMOGAInputs()
	{
		if (s_MogaControlsInited)
		{
			return;
		}
		
		
		MogaInput.RegisterInputKey(KeyCode.Joystick1Button8, 109); 	//start
		MogaInput.RegisterInputKey(KeyCode.Joystick1Button11, 105);  //select
		MogaInput.RegisterInputKey(KeyCode.Joystick1Button12, 104);  	//menu
		
		MogaInput.RegisterInputKey(KeyCode.Joystick1Button0, 96); 	//a
		MogaInput.RegisterInputKey(KeyCode.Joystick1Button1, 97);	//b
		MogaInput.RegisterInputKey(KeyCode.Joystick1Button3, 99);	//x
		MogaInput.RegisterInputKey(KeyCode.Joystick1Button4, 100);	//y
		MogaInput.RegisterInputKey(KeyCode.Joystick1Button6, 102);	//l1
		MogaInput.RegisterInputKey(KeyCode.Joystick1Button7, 103); //r1
		MogaInput.RegisterInputKey(KeyCode.Joystick1Button9, 108); //l3
		MogaInput.RegisterInputKey(KeyCode.Joystick1Button13, 106);	//r3
		
		
		MogaInput.RegisterInputKey(KeyCode.Joystick1Button14, 107); 	//L2
		
		MogaInput.RegisterInputKey(KeyCode.Joystick1Button16, 19); 	//Dpad Up
		MogaInput.RegisterInputKey(KeyCode.Joystick1Button17, 20); 	//Dpad down
		MogaInput.RegisterInputKey(KeyCode.Joystick1Button18, 21); 	//Dpad Left
		MogaInput.RegisterInputKey(KeyCode.Joystick1Button19, 22); 	//Dpad Right

		// Registers the stick and trigger axis names by number; GetAxisValue reads these names on
		// Android.
		MogaInput.RegisterInputAxis("Horizontal", 0);
		MogaInput.RegisterInputAxis("Vertical", 1);	
		
		MogaInput.RegisterInputAxis("RHorizontalAndroid", 11);
		MogaInput.RegisterInputAxis("RVerticalAndroid", 14);
		
		
		MogaInput.RegisterInputAxis("LTAndroid", 17);
		MogaInput.RegisterInputAxis("RTAndroid", 18);
	
		s_MogaControlsInited = true;
		
	}

	/// <summary>
	/// Reacts to a gamepad appearing or disappearing. On disconnect it drops the UI selection; on
	/// connect it moves focus to a sensible button. The connection notice is skipped when
	/// CTools.IsDeviceShield is true, on PS3, or when the same notice was the last one shown.
	/// </summary>
	public static void EnableGamepadFeatures(bool enable)
	{
		if (!enable)
		{
			UICamera.selectedObject = null;
			
			if (s_LastGamepadInfoShown != ELastGamepadInfoShown.DISCONNECTED && !CTools.IsDeviceShield() && Application.platform != RuntimePlatform.PS3)
			{
				CSystemInfoLabel.ShowInfo("GAMEPAD_DISCONNECTED");
				s_LastGamepadInfoShown = ELastGamepadInfoShown.DISCONNECTED;
			}
		}
		else
		{
			if (s_LastGamepadInfoShown != ELastGamepadInfoShown.FOUND && !CTools.IsDeviceShield() && Application.platform != RuntimePlatform.PS3)
			{
				CSystemInfoLabel.ShowInfo("GAMEPAD_FOUND");
				s_LastGamepadInfoShown = ELastGamepadInfoShown.FOUND;
			}
			
			SetCurrentWindowFocus();			
		}
		
		// Outside playable levels only the notice and focus change; the in-level HUD hint toggles
		// and the label refresh below need a playable level.
		if (!CLevelInit.IsPlayableLvl())
		{
			return;
		}
		
		CGUIEndTurn.ShowGamepadButtImg(enable);
		CGUIIngameMenu.ShowGamePadFeatures(enable);
		CGUITutorialHints.ToggleGamePadHints(enable);
		
		CText.RefreshLabelTexts();
	}
	
	/// <summary>
	/// Picks the UI button to focus from the scene name and the current menu or overlay state.
	/// GameObject.Find takes full hierarchy paths and returns null when no active object matches,
	/// so a renamed or inactive panel leaves the selection empty.
	/// </summary>
	private static void SetCurrentWindowFocus()
	{
		if (Application.loadedLevelName.Contains( "Scene_Starter"))
		{
			if (CGUIMainMenu.GetMenuState() == CGUIMainMenu.EMenuState.ARMORY)
			{
				UICamera.selectedObject = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelArmory/BottomPart/ButtonExit");
			}
			else if (CGUIMainMenu.GetMenuState() == CGUIMainMenu.EMenuState.CAMPAIGN)
			{
				UICamera.selectedObject = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelArmory/BottomPart/ButtonExit");
			}
			else if (CGUIMainMenu.GetMenuState() == CGUIMainMenu.EMenuState.MISSION_GENERATOR)
			{
				UICamera.selectedObject = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelCreateMission/ButtonBack");
			}
			else if (CGUIMainMenu.GetMenuState() == CGUIMainMenu.EMenuState.MISSION_LIST)
			{
				UICamera.selectedObject = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMissionPanel/ButtonBack");
			}
			else if (CGUIMainMenu.GetMenuState() == CGUIMainMenu.EMenuState.TEAM)
			{
				if (CGUIMainMenu.IsTeamDetailScreenActive())
				{
					UICamera.selectedObject = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelTeam/SkillDetailWindow/ButtonBack");
				}
				else
				{
					UICamera.selectedObject = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelTeam/SkillsPanel/ButtonBack");
				}
			}
			else
			{
				UICamera.selectedObject = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonPlay");
			}			
		}
		else
		{
			if (CGUIHUD.IsMissionTextVisible())
			{
				UICamera.selectedObject = GameObject.Find("_GUIHUD/GUICamera/Anchor/Panel HUD/Anchor Middle/MissionTextPanel/ButtonContinue");
			}
			else if (CGUIDatapad.IsDatapadActive())
			{
				if (CGUIOptions.IsActive())
				{
					CGUIOptions.SetInitButtonFocus();
				}
				else if (CGUIDatapad.AreGamePadControlsVisible())
				{
					UICamera.selectedObject = GameObject.Find("_GUIDatapad/Camera/AnchorCenter/GamePadControlsParent/ButtonExit");
				}
				else
				{
					UICamera.selectedObject = GameObject.Find("_GUIDatapad/Camera/AnchorCenterObj/ButtonExit");
				}
			}
		}
	}
	
	/// <summary>
	/// With its defaults, EnableControls() turns all buttons back on. EnableControls(false) with
	/// mask 0 blocks every masked button handler.
	/// </summary>
	public static void EnableControls(bool enable = true, uint allowed = 0)
	{
		s_IgnoreControls = !enable;
		s_AllowedControls = allowed;
	}
	
	public static bool IsGamepadConnected()
	{
		return s_GamePadFound;
	}
	
    /// <summary>
    /// Gates run in a fixed order; any failure skips the whole call, including the edge-tracking
    /// updates inside the handlers.
    /// </summary>
    public static void ProcessControls()
	{
		if (!s_GamepadAllowed)
		{
			return;
		}
		
		if (!CLevelInit.IsLevelReadyToRun())
		{
			return;
		}
		
		if (CTurnManager.GetCurrState() != ETurnState.WAITING_FOR_PLR_ACTION)
		{
			return;
		}
		
		if (CCameraSpectate.IsActive())
		{
			return;
		}
		
		if (CGameEvents.IsExtEventActive())
		{
			return;
		}
		
		// Set when any stick axis, trigger or face, shoulder, Start or Back button is active this
		// call; stick clicks and the D-pad do not count.
		bool Movement = false;
		
		float horizontal = 0f;
		float vertical = 0f;
		
		//right stick movements camera, left stick cursor movement
		CTools.GetGamepadFactor(GetAxisValue(EGamepadControls.AXIS_R_STICK_HOR), 
								GetAxisValue(EGamepadControls.AXIS_R_STICK_VERT), 
								0.8f, 
								1.5f, 
								out horizontal, 
								out vertical);
			
		// Uses the right stick's horizontal value before the alternative left-stick mode below can
		// overwrite it.
		if (s_MogaActive && s_MogaIsPocketVersion)
		{
			CheckAltCameraRotTrigger(horizontal);
		}
		
		float leftHorizontal = 0f;
		float leftVertical = 0f;
		
		// In this mode the left stick fills horizontal and vertical, which ProcessRightStick uses
		// for the camera, and leftHorizontal and leftVertical stay 0.
		if (s_LeftStickAltBehaviorEnabled)	//alt leftstick behavior is stick for movement and camera rotation by 'double' click on the side
		{
			CTools.GetGamepadFactor(GetAxisValue(EGamepadControls.AXIS_L_STICK_HOR), 
									GetAxisValue(EGamepadControls.AXIS_L_STICK_VERT), 
									0.8f, 
									1.5f, 
									out horizontal, 
									out vertical);			
		}
		else
		{
			CTools.GetGamepadFactor(GetAxisValue(EGamepadControls.AXIS_L_STICK_HOR), 
									GetAxisValue(EGamepadControls.AXIS_L_STICK_VERT), 
									0.85f, 
									2.5f, 
									out leftHorizontal, 
									out leftVertical);
		}
		float leftTrigger = GetAxisValue(EGamepadControls.AXIS_LT);
		float rightTrigger = GetAxisValue(EGamepadControls.AXIS_RT);
		
		float padVertical = GetAxisValue(EGamepadControls.AXIS_PAD_VERT);
		float padHorizontal = GetAxisValue(EGamepadControls.AXIS_PAD_HOR);
		
		bool buttonA = GetButtonState(EGamepadControls.BUTTON_A);
		bool buttonB = GetButtonState(EGamepadControls.BUTTON_B);
		bool buttonX = GetButtonState(EGamepadControls.BUTTON_X);
		bool buttonY = GetButtonState(EGamepadControls.BUTTON_Y);
		
		bool buttonRBump = GetButtonState(EGamepadControls.BUTTON_RB);
		bool buttonLBump = GetButtonState(EGamepadControls.BUTTON_LB);
		
		bool lStickButton = GetButtonState(EGamepadControls.BUTTON_L_STICK);
		bool rStickButton = GetButtonState(EGamepadControls.BUTTON_R_STICK);
		
		bool buttonStart = GetButtonState(EGamepadControls.BUTTON_START);
		bool buttonBack = GetButtonState(EGamepadControls.BUTTON_BACK);
		
		Movement = ((horizontal != 0f) || (vertical != 0f) || (leftHorizontal != 0f) || (leftVertical != 0f) || (leftTrigger != 0f) || (rightTrigger != 0f) ||(buttonA) || (buttonB) || (buttonX) || (buttonY) || (buttonStart) || (buttonBack) ||(buttonLBump) || buttonRBump);
		
		// When CControls.ResetLastUserInputTime returns false, the call ends before any handler
		// runs, so none of this call's input has any effect.
		if (Movement)
		{
            Screen.showCursor = false;
			CControls.SetHasUsedGamePad(true);
			if (!CControls.ResetLastUserInputTime())
			{
				return;
			}
		}

		// Triggers run before the sticks and buttons. With the right stick clicked,
		// ProcessRightStick toggles spectate and ProcessRightStickPress acts in the same call.
		ProcessTriggers(leftTrigger, rightTrigger);
		
		ProcessLeftStick(leftHorizontal, leftVertical, lStickButton);	//these are left stick events
		// The right stick's values are negated here, so pushing the stick moves the camera the
		// opposite way.
		ProcessRightStick(-horizontal, -vertical, rStickButton);			//these are right stick events
		ProcessRightStickPress(rStickButton);
		
		ProcessButtonA(buttonA);
		ProcessButtonB(buttonB);
		ProcessButtonX(buttonX);
		ProcessButtonY(buttonY);
		
		ProcessRightButton(buttonRBump);
		ProcessLeftButton(buttonLBump);
		
		ProcessStartButton(buttonStart);
		ProcessBackButton(buttonBack);
		
		ProcessPad(padHorizontal, padVertical);
		
	}
	
	/// <summary>
	/// Moves the destination ghost or the target spot with the left stick, or spawns the ghost when
	/// neither is active. Clicking the stick recenters the camera on the active character and hides
	/// the ghost.
	/// </summary>
	private static void ProcessLeftStick(float horizontal, float vertical, bool pressed)
	{
		if (CHeadCam.IsHeadCamActive())
		{
			return;
		}
		
		if (CGUIHUD.IsMissionTextVisible())
		{
			return;
		}
		
		if (CGUIHUD.IsMissionEndTextVisible())
		{
			return;
		}
		
		if (CGUIEquipScreen.IsEquipScreenActive())
		{
			return;
		}
		
		if (CGUIDatapad.AreGamePadControlsVisible())
		{
			return;
		}
			
		if (pressed)
		{
			if (CTurnManager.GetCurrState() == ETurnState.WAITING_FOR_PLR_ACTION)
			{
				CCameraManager.GetStrategyCamera().CenterTo(CCharacterManager.GetActiveCharGO().transform.position, true);
				
				if (CCharDestGhost.GhostActive())
				{
					CCharDestGhost.ShowGhost(false, Vector2.zero, true);
				}
			}
			
			return;
		}
		
		// A dead zone of 0.1 per axis; inside it the virtual touch is reset instead.
		if ((Mathf.Abs(horizontal) > 0.1f) || (Mathf.Abs(vertical) > 0.1f))
		{
			float swidth = Screen.width;
			
			// The speed scales with screen width: at 1920 px, full deflection and a 0.016 s frame,
			// the offset is 1 × 240 × 0.016 = 3.84 px.
			horizontal = horizontal * ((swidth / 8f) * Time.deltaTime);
			vertical = vertical * ((swidth / 8f) * Time.deltaTime);

			
			if (CLevelSpotSelection.IsActive())
			{
				// Spot selection also multiplies by real-time delta × 15, so its speed depends on
				// the frame time twice.
				CLevelSpotSelection.UpdatePosGamePad(new Vector2(horizontal * CInput.GetRealTimeDelta() * 15f, vertical * CInput.GetRealTimeDelta() * 15f));
			}
			else if (CCharDestGhost.GhostActive())
			{
				CCharDestGhost.UpdateGhostPos(new Vector2(horizontal, vertical), true, false, false);
			}
			else if (!s_IgnoreControls)
			{
				
				// The ghost is spawned only while the strategy camera is still, and only when
				// controls are not ignored.
				if (!CCameraManager.GetStrategyCamera().IsMoving())
				{
					CCharDestGhost.ShowGhost(true, s_VirtualTouch, true);
				}
			}
		}
		else
		{
			s_VirtualTouch = Vector2.zero;
		}
	}

	/// <summary>
	/// Pans the map camera while the datapad is open, or the strategy camera otherwise. Any
	/// non-zero value counts as movement here, since no dead zone is applied beyond
	/// GetGamepadFactor's.
	/// </summary>
	private static void ProcessRightStick(float horizontal, float vertical, bool pressed)
	{
		if (CHeadCam.IsHeadCamActive())
		{
			return;
		}
		
		if (CGUIDatapad.AreGamePadControlsVisible())
		{
			return;
		}
		
		if (CGUIHUD.IsMissionTextVisible())
		{
			return;
		}
		
		if (CGUIOptions.IsActive())
		{
			return;
		}
		
		if (pressed)
		{
			CCameraSpectate.EnableSpectateCam(!CCameraSpectate.IsActive());
		}
		
		if ((Mathf.Abs(horizontal) > 0f) || (Mathf.Abs(vertical) > 0f))
		{
			// While the stick stays deflected, the state cycles NONE→START, START→MOVE→END within
			// one call, then END→NONE with a virtual-touch reset. The reset is therefore sent
			// every third deflected call, and once more after release if the state was END.
			switch(s_RightStickState)
			{
				case EStickState.NONE:
					s_RightStickState = EStickState.START;
					break;
				case EStickState.START:	
					s_RightStickState = EStickState.MOVE;	//don't update pos second time, as in touch start case
					break;
			}
			
			if (s_RightStickState == EStickState.NONE)
			{
				s_RightStickState = EStickState.START; // => for next pass
				return;
			}
			
			// The datapad check comes before the ignore flag, so map panning still works while
			// controls are ignored.
			if (CGUIDatapad.IsDatapadActive())
			{
				CCameraMap.MoveCam(new Vector2(horizontal * CInput.GetRealTimeDelta() * 75f, vertical * CInput.GetRealTimeDelta() * 75f));
				return;
			}
			else if (s_IgnoreControls)
			{
				return;
			}
			else
			{
				// At full deflection and a 0.02 s frame, the camera moves 250 × 0.02 = 5 units per
				// axis.
				CCameraManager.MoveStrategyCamera( new Vector2(horizontal * 250f * Time.deltaTime, vertical * 250f * Time.deltaTime));
			}
		}
		
		switch (s_RightStickState)
		{
			case EStickState.MOVE:	//camera must be mover in other direction and we must save that the camera was moved this frame as it is maybe or not => so next frame we set the state to none instead of end if no movement happend
				s_RightStickState = EStickState.END;
				break;
			case EStickState.END:
				s_RightStickState = EStickState.NONE;
						
				if (CLevelSpotSelection.IsActive())
				{
					CLevelSpotSelection.ResetVirtTouchOnNextPosUpdate();
				}
				if (CCharDestGhost.GhostActive())
				{
					CCharDestGhost.ResetVirtTouchOnNextPosUpdate();
				}	
				break;
		}
	}

	/// <summary>
	/// Clicking the right stick closes the datapad by sending OnClick to its exit button, or opens
	/// the map through CControlEvents when the datapad is closed.
	/// </summary>
	private static void ProcessRightStickPress(bool pressed)
	{
		if (CHeadCam.IsHeadCamActive())
		{
			return;
		}
		
		if (CGUIDatapad.AreGamePadControlsVisible())
		{
			return;
		}
		
		if (CGUIHUD.IsMissionTextVisible())
		{
			return;
		}
		
		if (!pressed)
		{
			return;
		}
		
		if (CGUIDatapad.IsDatapadActive())
		{
			GameObject backButton = GameObject.Find("_GUIDatapad/Camera/AnchorCenterObj/ButtonExit");
			if (backButton)
			{
				backButton.SendMessage("OnClick");
			}
		}
		else
		{	
			CControlEvents.ProcessControlEvents("ShowMap", -1, false, Vector3.zero, -1, string.Empty);
		}
	}

	/// <summary>
	/// Acts on rising edges only. LT going 0 → 0.4 selects the next visible enemy; 0.4 → 1.0 does
	/// nothing. When both triggers rise in the same call, LT wins.
	/// </summary>
	private static void ProcessTriggers(float leftTrigger, float rightTrigger)
	{
		if (CHeadCam.IsHeadCamActive())
		{
			return;
		}
		
		if (CGUIHUD.IsMissionTextVisible())
		{
			return;
		}
		
		if (CGUIDatapad.AreGamePadControlsVisible())
		{
			return;
		}
		
		if (CGUIHUD.IsMissionEndTextVisible())
		{
			return;
		}
		
		if (CGUIEquipScreen.IsEquipScreenActive())
		{
			return;
		}
		
		// The early returns above skip the store at the end, so each edge is judged against the
		// last value seen while no overlay blocked input.
		if ((leftTrigger != 0f) || (rightTrigger != 0f))
		{
			if (leftTrigger > 0f && s_PrevLeftTriggerValue == 0f)
			{				
				CControlEvents.ProcessControlEvents("SelectNextVisibleEnemy", -1, false, Vector3.zero, -1, string.Empty);
			}
			else if (rightTrigger > 0f && s_PrevRightTriggerValue == 0f)
			{
				// The pocket flag alone switches RT from selecting the previous enemy to selecting
				// the next operator.
				if (s_MogaIsPocketVersion)
				{
					CCharacterManager.SelectNextOperator(0f, false);
				}
				else
				{
					CControlEvents.ProcessControlEvents("SelectPrevVisibleEnemy", -1, false, Vector3.zero, -1, string.Empty);
				}
			}
		}
		
		s_PrevLeftTriggerValue = leftTrigger;
		s_PrevRightTriggerValue = rightTrigger;
	}
	
	/// <summary>
	/// A press advances ingame dialog first. Otherwise it confirms in priority order: the interact
	/// selection, then a valid grenade spot, then a valid ghost destination.
	/// </summary>
	private static void ProcessButtonA(bool pressed)
	{
		if (!pressed)
		{
			return;
		}
		
		// Example: with s_IgnoreControls true and s_AllowedControls holding only BUTTON_B, the AND
		// with BUTTON_A is 0 and the press is dropped.
		if (s_IgnoreControls && ((s_AllowedControls & (uint)ECtrl.BUTTON_A) == 0))
		{
			return;
		}
		
		if (CHeadCam.IsHeadCamActive())
		{
			return;
		}
		
		if (CGUIHUD.IsMissionTextVisible())
		{
			return;
		}
		
		if (CGUIDatapad.AreGamePadControlsVisible())
		{
			return;
		}
		
		if (CGUICharIngameTalk.IsActive())
		{
			CGUICharIngameTalk.ForceNextDialogNode();
			return;
		}	
		
		if (CGUIHUD.IsMissionEndTextVisible())
		{
			return;
		}
		
		if (CharacterInteractSelection.IsActive())
		{
			CharacterInteractSelection.ConfirmSelection(null);
		}
		else if (CLevelSpotSelection.IsActive())
		{
			if (CLevelSpotSelection.IsCurrPosValid())
			{
				// The grenade throw takes its parameter and position from the spot selection and
				// hides the control hint only when the spot is valid.
				CControlEvents.ProcessControlEvents("ThrowGrenade", CLevelSpotSelection.GetParameter(), true, CLevelSpotSelection.GetCurrPos(), -1, string.Empty);		
				CGUICtrlHints.HideCtrlHint();
			}
		}
		else if (CCharDestGhost.GhostActive())
		{
			if (CCharDestGhost.IsCurrDestValid())
			{
				CCharDestGhost.MoveToCurrDest();
				CCharDestGhost.ShowGhost(false, Vector2.zero, false);
			}
		}	
	}	
	
	
	/// <summary>
	/// actAsBack false runs the same gates and dialog advance without calling
	/// CControls.PressedBack; ProcessButtonY calls it that way.
	/// </summary>
	private static void ProcessButtonB(bool pressed, bool actAsBack = true)
	{
		if (!pressed)
		{
			return;
		}
		
		if (s_IgnoreControls && ((s_AllowedControls & (uint)ECtrl.BUTTON_B) == 0))
		{
			return;
		}
		
		if (CHeadCam.IsHeadCamActive())
		{
			return;
		}
		
		if (CGUIHUD.IsMissionTextVisible())
		{
			return;
		}
		
		if (CGUIHUD.IsMissionEndTextVisible())
		{
			return;
		}	
		
		if (CGUICharIngameTalk.IsActive())
		{
			CGUICharIngameTalk.ForceNextDialogNode();
			return;
		}
		
		if (actAsBack)
		{
			CControls.PressedBack(true);
		}	
	}
	
	/// <summary>
	/// The overlay checks run before the press check, but they only cause early returns, so nothing
	/// changes when the button is up.
	/// </summary>
	private static void ProcessButtonX(bool pressed)
	{
		if (CHeadCam.IsHeadCamActive())
		{
			return;
		}		
		
		if (CGUIDatapad.AreGamePadControlsVisible())
		{
			return;
		}
		
		if (CGUIHUD.IsMissionTextVisible())
		{
			return;
		}
		
		if (CGUIHUD.IsMissionEndTextVisible())
		{
			return;
		}
			
		if (pressed)
		{
			if (s_IgnoreControls && ((s_AllowedControls & (uint)ECtrl.BUTTON_X) == 0))
			{
				return;
			}
						
			if (CGUIEquipScreen.IsEquipScreenActive())
			{
				CGUIEquipScreen.RemoveCurrentSelItem();
				return;
			}
			
			if (CGUICharIngameTalk.IsActive())
			{
				CGUICharIngameTalk.ForceNextDialogNode();
				return;
			}
			
			// Ending the turn is blocked during the first 2 seconds of level run time.
			if (CLevelInit.GetLevelRunTime() < 2f)
      		{
        		return;
      		}
			
			CTurnManager.EndTurn(false, 0f);	
		}
	}
	
	/// <summary>
	/// Any Y press switches UICamera to the controller scheme before the ignore mask and overlay
	/// checks, even when the press is then dropped.
	/// </summary>
	private static void ProcessButtonY(bool pressed)
	{
		if (pressed)
		{
			UICamera.currentScheme = UICamera.ControlScheme.Controller;
		}
				
		if (!pressed)
		{
			return;
		}
		
		if (s_IgnoreControls && ((s_AllowedControls & (uint)ECtrl.BUTTON_Y) == 0))
		{
			return;
		}
				
		if (CHeadCam.IsHeadCamActive())
		{
			return;
		}	
		
		if (CGUIDatapad.AreGamePadControlsVisible())
		{
			return;
		}
		
		if (CGUIHUD.IsMissionEndTextVisible())
		{
			return;
		}
			
		if (CGUIHUD.IsMissionTextVisible())
		{
			return;
		}
		
		if (CGUIIngameMenu.IsInGameMenuActive())
		{
			return;
		}
					
		if (CGUIEquipScreen.IsEquipScreenActive())
		{
			CGUIEquipScreen.EquipCurrentSelItem();
			return;
		}
		
		if (CGUICharIngameTalk.IsActive())
		{
			CGUICharIngameTalk.ForceNextDialogNode();
			return;
		}
			
		// Y toggles the active-character panel. Opening it first runs the back gates, then centers
		// the camera on the active character.
		if (CGUIActCharPanel.IsPanelVisible())
		{
			CGUIActCharPanel.ToggleActiveCharPanel(false);
		}
		else
		{
			ProcessButtonB(true, false);	//emulate a back if we have overlapping panels...
			
			CCameraManager.GetStrategyCamera().CenterTo(CCharacterManager.GetActiveCharGO().transform.position, true);
			CGUIActCharPanel.ToggleActiveCharPanel(true);
		}
	}
	
	/// <summary>
	/// RB picks the next entry in priority order: the interact item, then the equip-screen
	/// character, then the next operator. Inside the datapad it does nothing.
	/// </summary>
	private static void ProcessRightButton(bool pressed)
	{
		if (!pressed)
		{
			return;
		}
		
		if (s_IgnoreControls && ((s_AllowedControls & (uint)ECtrl.BUTTON_RB) == 0))
		{
			return;
		}
		
		if (CHeadCam.IsHeadCamActive())
		{
			return;
		}
		
		if (CGUIDatapad.AreGamePadControlsVisible())
		{
			return;
		}
		
		if (CGUIHUD.IsMissionEndTextVisible())
		{
			return;
		}
			
		if (CGUIHUD.IsMissionTextVisible())
		{
			return;
		}
			
		if (CharacterInteractSelection.IsActive())
		{
			CharacterInteractSelection.SelectNextItem();
		}
		else if (CGUIEquipScreen.IsEquipScreenActive())
		{
			CGUIEquipScreen.SelectNextChar();
		}
		else if (!CGUIDatapad.IsDatapadActive())
		{
			CCharacterManager.SelectNextOperator(0f, false);
		}
	}	
	
	/// <summary>
	/// LB checks the equip screen before the interact selection, the reverse of RB. Outside them,
	/// the pocket variant selects the next visible enemy; otherwise SelectNextOperator gets true as
	/// its second argument.
	/// </summary>
	private static void ProcessLeftButton(bool pressed)
	{
		if (!pressed)
		{
			return;
		}
		
		if (s_IgnoreControls && ((s_AllowedControls & (uint)ECtrl.BUTTON_LB) == 0))
		{
			return;
		}
		
		if (CHeadCam.IsHeadCamActive())
		{
			return;
		}
		
		if (CGUIDatapad.AreGamePadControlsVisible())
		{
			return;
		}
			
		if (CGUIHUD.IsMissionTextVisible())
		{
			return;
		}
		
		if (CGUIHUD.IsMissionEndTextVisible())
		{
			return;
		}
			
		if (CGUIEquipScreen.IsEquipScreenActive())
		{
			CGUIEquipScreen.SelectPrevChar();
		}
		else if (CharacterInteractSelection.IsActive())
		{
			CharacterInteractSelection.SelectPrevItem();
		}
		else if (!CGUIDatapad.IsDatapadActive())
		{
			if (s_MogaActive && s_MogaIsPocketVersion)
			{
				CControlEvents.ProcessControlEvents("SelectNextVisibleEnemy", -1, false, Vector3.zero, -1, string.Empty);
			}
			else
			{
				CCharacterManager.SelectNextOperator(0f, true);
			}			
		}
	}
	
	/// <summary>
	/// Start closes the options menu if it is open. Otherwise it advances dialog, or exits the
	/// datapad or opens the map like a right-stick click.
	/// </summary>
	private static void ProcessStartButton(bool pressed)
	{
		if (!pressed)
		{
			return;
		}
		
		if (s_IgnoreControls && ((s_AllowedControls & (uint)ECtrl.BUTTON_START) == 0))
		{
			return;
		}
				
		if (CHeadCam.IsHeadCamActive())
		{
			return;
		}	
		
		if (CGUIDatapad.AreGamePadControlsVisible())
		{
			return;
		}
			
		if (CGUIHUD.IsMissionTextVisible())
		{
			return;
		}
		
		if (CGUIHUD.IsMissionEndTextVisible())
		{
			return;
		}
		
		if (CGUIOptions.IsActive())	//if optionsmenu is open, close it...
		{
			CGUIOptions.CloseOptions();
			CGUIDatapad.ShowOptions(false);
			return;
		}
				
		if (CGUICharIngameTalk.IsActive())
		{
			CGUICharIngameTalk.ForceNextDialogNode();
			return;
		}
		
		if (CGUIOptions.IsActive())
		{
			CGUIOptions.CloseOptions();
			return;
		}
				
		CControls.SetHasUsedGamePad(true);
		if (CGUIDatapad.IsDatapadActive())
		{
			GameObject backButton = GameObject.Find("_GUIDatapad/Camera/AnchorCenterObj/ButtonExit");
			if (backButton)
			{
				backButton.SendMessage("OnClick");
			}
		}
		else
		{
			CControlEvents.ProcessControlEvents("ShowMap", -1, false, Vector3.zero, -1, string.Empty);
		}
	}
	
	/// <summary>
	/// While controls are ignored, Back passes only if both the BUTTON_BACK and BUTTON_B bits are
	/// in the mask. It calls PressedBack(false), where B passes true.
	/// </summary>
	private static void ProcessBackButton(bool pressed)
	{
		if (!pressed)
		{
			return;
		}
		
		if (s_IgnoreControls && ((s_AllowedControls & (uint)ECtrl.BUTTON_BACK) == 0))
		{
			return;
		}
		
		if (s_IgnoreControls && ((s_AllowedControls & (uint)ECtrl.BUTTON_B) == 0))
		{
			return;
		}
		
		if (CHeadCam.IsHeadCamActive())
		{
			return;
		}
			
		if (CGUIHUD.IsMissionEndTextVisible())
		{
			return;
		}
			
		if (CGUIHUD.IsMissionTextVisible())
		{
			return;
		}
		
		if (CGUICharIngameTalk.IsActive())
		{
			CGUICharIngameTalk.ForceNextDialogNode();
			return;
		}	
		
		CControls.PressedBack(false);
	}

	/// <summary>
	/// D-pad left and right rotate the camera once per change of value: 0 → 1 fires RotateCamLeft,
	/// 1 → 1 fires nothing, 1 → -1 fires RotateCamRight. Up and down zoom continuously.
	/// </summary>
	private static void ProcessPad(float padHorizontal, float padVertical)
	{
		if (s_MogaActive && s_MogaIsPocketVersion)
		{
			return;
		}
		
		if (CHeadCam.IsHeadCamActive())
		{
			return;
		}
		
		if (CGUIDatapad.AreGamePadControlsVisible())
		{
			return;
		}
			
		if (CGUIHUD.IsMissionTextVisible())
		{
			return;
		}
		
		if (CGUIHUD.IsMissionEndTextVisible())
		{
			return;
		}
		
		if (CGUIDatapad.IsDatapadActive())
		{
			return;
		}
		
		if (padHorizontal != 0f || padVertical != 0f)
		{
			if (CGUIDatapad.IsDatapadActive())
			{
				if (padVertical != 0f)
				{
					CCameraMap.ElevateCam(Mathf.Sign(padVertical) * CInput.GetRealTimeDelta() * -1.2f);
				}
				return;
			}
			else
			{
				if (padHorizontal > 0f && padHorizontal != s_PrevPadHorValue)
				{
					CControlEvents.ProcessControlEvents("RotateCamLeft", -1, false, Vector3.zero, -1, string.Empty);
				}
				else if (padHorizontal < 0f && padHorizontal != s_PrevPadHorValue)
				{
					CControlEvents.ProcessControlEvents("RotateCamRight", -1, false, Vector3.zero, -1, string.Empty);
				}

				if (padVertical != 0f)
				{
					// Zoom uses only the sign: up (1) with a 0.02 s frame gives 1 × -10 × 0.02 =
					// -0.2 per call.
					CCameraManager.ZoomStrategyCamera(Mathf.Sign(padVertical) * -10f * Time.deltaTime, true);
				}
			}
		}
		
		// Stored only when no early return happened, so the rotation edge is judged against the
		// last unblocked value.
		s_PrevPadHorValue = padHorizontal;
	}
	
	/// <summary>
	/// Returns one axis value with platform-specific sources: Unity axis names, Android-specific
	/// names, or, when s_MogaActive is set, values built from buttons. Any control not handled
	/// returns 0.
	/// </summary>
	public static float GetAxisValue(EGamepadControls ctrl)
	{
		switch (ctrl)
		{
		case EGamepadControls.AXIS_LT:
			if (s_MogaActive)
			{
				// The trigger becomes digital: 1 only on the call where button 11 goes down
				// (GetKeyDown), and 0 while it is held.
				return _GetButtonState(11) ? 1 : 0;
			}
			else if (Application.platform == RuntimePlatform.Android)
			{
				return MogaInput.GetAxis("LTAndroid");
			}
			else
			{
				return MogaInput.GetAxis ("LT");
			}
		case EGamepadControls.AXIS_RT:
			if (s_MogaActive)
			{
				return _GetButtonState(12) ? 1 : 0;
			}
			else if (Application.platform == RuntimePlatform.Android)
			{
				return MogaInput.GetAxis("RTAndroid");
			}
			else
			{
				return MogaInput.GetAxis ("RT");
			}
		case EGamepadControls.AXIS_L_STICK_HOR:
			if (Application.platform == RuntimePlatform.Android)
			{
				return MogaInput.GetAxis ("Horizontal");
			}
			else
			{
				return MogaInput.GetAxis ("Horizontal");
			}
		case EGamepadControls.AXIS_L_STICK_VERT:
			if (Application.platform == RuntimePlatform.Android)
			{
				if  (s_MogaActive)
				{
					// The vertical axis is negated only on Android with s_MogaActive.
					return MogaInput.GetAxis ("Vertical") * -1;
				}
				return MogaInput.GetAxis ("Vertical");
			}
			else
			{
				return MogaInput.GetAxis ("Vertical");
			}
		case EGamepadControls.AXIS_R_STICK_HOR:
			if (Application.platform == RuntimePlatform.Android)
			{	
				return MogaInput.GetAxis ("RHorizontalAndroid");
			}
			else
			{
				return MogaInput.GetAxis ("RHorizontal");
			}
		case EGamepadControls.AXIS_PAD_HOR:
			if (Application.platform == RuntimePlatform.Android)
			{	
				if (s_MogaActive)
				{
					float ret = 0f;
					// The D-pad comes from held buttons: 18 gives -1 and 19 gives 1, and 18 wins
					// when both are held. Below, 16 gives 1 and 17 gives -1.
					if (_IsButtonHeld(18))
					{
						ret = -1f;
					}
					else if(_IsButtonHeld(19))
					{
						ret = 1f;
					}
					return ret;
				}
				else
				{
					return MogaInput.GetAxis ("PadVerticalAndroid");
				}
			}
			else
			{
				return MogaInput.GetAxis ("PadVertical");
			}
		case EGamepadControls.AXIS_PAD_VERT:
			if (Application.platform == RuntimePlatform.Android)
			{	
				if (s_MogaActive)
				{
					float ret = 0f;
					if (_IsButtonHeld(16))
					{
						ret = 1f;
					}
					else if(_IsButtonHeld(17))
					{
						ret = -1f;
					}
					return ret;
				}
				else
				{
					return MogaInput.GetAxis ("PadHorizontalAndroid") * -1;
				}
			}
			else
			{
				return MogaInput.GetAxis ("PadHorizontal");
			}
		case EGamepadControls.AXIS_R_STICK_VERT:
			if (Application.platform == RuntimePlatform.Android)
			{	
				return MogaInput.GetAxis ("RVerticalAndroid") * -1;
			}
			else
			{
				return MogaInput.GetAxis ("RVertical");
			}
		}

		return 0f;
	}
	
	/// <summary>
	/// Gives a held state through GetKey, true on every call while the button is down, unlike
	/// GetButtonState's press edge. Only BUTTON_A is handled; every other control returns false.
	/// </summary>
	public static bool IsButtonHeld(EGamepadControls ctrl)
	{	//some kind of pseudo held state yay
		switch(ctrl)
		{
		case EGamepadControls.BUTTON_A:
			return _IsButtonHeld(0);
		}
		return false;
	}
	
	/// <summary>
	/// Maps each logical button to a button number that depends on the platform, e.g. X is 3 on
	/// Android and 2 elsewhere. All results are press edges from _GetButtonState, except desktop
	/// Back, which uses its own latch.
	/// </summary>
	public static bool GetButtonState(EGamepadControls ctrl)
	{
		switch(ctrl)
		{
		case EGamepadControls.BUTTON_A:
			return _GetButtonState(0);
		case EGamepadControls.BUTTON_B:
			return _GetButtonState(1);
		case EGamepadControls.BUTTON_X:
			if (Application.platform == RuntimePlatform.Android)
			{
				return _GetButtonState(3);
			}
			else
			{
				return _GetButtonState(2);
			}
		case EGamepadControls.BUTTON_Y:
			if (Application.platform == RuntimePlatform.Android)
			{
				return _GetButtonState(4);
			}
			else
			{
				return _GetButtonState(3);
			}
		case EGamepadControls.BUTTON_LB:
			if (Application.platform == RuntimePlatform.Android)
			{
				return _GetButtonState(6);
			}
			else
			{
				return _GetButtonState(4);
			}
		case EGamepadControls.BUTTON_RB:
			if (Application.platform == RuntimePlatform.Android)
			{
				return _GetButtonState(7);
			}
			else
			{
				return _GetButtonState(5);
			}
		case EGamepadControls.BUTTON_L_STICK:
			if (Application.platform == RuntimePlatform.Android)
			{
				return _GetButtonState(13);
			}
			else
			{
				return _GetButtonState(8);
			}
		case EGamepadControls.BUTTON_R_STICK:
			if (Application.platform == RuntimePlatform.Android)
			{
				return _GetButtonState(14);
			}
			else
			{
				return _GetButtonState(9);
			}
		case EGamepadControls.BUTTON_START:
			if (s_MogaActive)
			{
				return _GetButtonState(9);
			}
			else if (Application.platform == RuntimePlatform.Android)
			{
				return _GetButtonState(11);
			}
			else
			{
				return _GetButtonState(7);
			}
		case EGamepadControls.BUTTON_BACK:
			if (s_MogaActive)
			{
				return _GetButtonState(8);
			}
			else if (CTools.IsDeviceShield())
			{
				return false;
			}
			else  if (Application.platform == RuntimePlatform.Android)
			{
				return false;
			}
			else
			{
				// Latch trace: the first call with the button down sees the latch false, sets it
				// and returns true. Later calls while the button is held return false, and a call
				// with the button up clears the latch.
				bool currState = _GetButtonState(6);
				
				if(currState == false)
				{
					s_BackPressed = false;
				}
				else if(s_BackPressed == false)
				{
					s_BackPressed = true;
					return true;
				}
				
				return false;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Checks the same button number on joysticks 1 through 4, so a press on any of them counts.
	/// Numbers outside 0–19 return false.
	/// </summary>
	private static bool _GetButtonState(int butt_idx)
	{
		switch(butt_idx)
		{	///MOGA KeyMapping (if dpad and buttons the same then they have 4 keys to map, first basic, second pocket edition, third android and forth new moga portal)
		case 0:
			return MogaInput.GetKeyDown(KeyCode.Joystick1Button0) || MogaInput.GetKeyDown(KeyCode.Joystick2Button0) || MogaInput.GetKeyDown(KeyCode.Joystick3Button0) || MogaInput.GetKeyDown(KeyCode.Joystick4Button0);
		case 1:
			return MogaInput.GetKeyDown(KeyCode.Joystick1Button1) || MogaInput.GetKeyDown(KeyCode.Joystick2Button1) || MogaInput.GetKeyDown(KeyCode.Joystick3Button1) || MogaInput.GetKeyDown(KeyCode.Joystick4Button1);
		case 2:
			return MogaInput.GetKeyDown(KeyCode.Joystick1Button2) || MogaInput.GetKeyDown(KeyCode.Joystick2Button2) || MogaInput.GetKeyDown(KeyCode.Joystick3Button2) || MogaInput.GetKeyDown(KeyCode.Joystick4Button2);
		case 3:
			return MogaInput.GetKeyDown(KeyCode.Joystick1Button3) || MogaInput.GetKeyDown(KeyCode.Joystick2Button3) || MogaInput.GetKeyDown(KeyCode.Joystick3Button3) || MogaInput.GetKeyDown(KeyCode.Joystick4Button3);
		case 4:
			return MogaInput.GetKeyDown(KeyCode.Joystick1Button4) || MogaInput.GetKeyDown(KeyCode.Joystick2Button4) || MogaInput.GetKeyDown(KeyCode.Joystick3Button4) || MogaInput.GetKeyDown(KeyCode.Joystick4Button4);
		case 5:
			return MogaInput.GetKeyDown(KeyCode.Joystick1Button5) || MogaInput.GetKeyDown(KeyCode.Joystick2Button5) || MogaInput.GetKeyDown(KeyCode.Joystick3Button5) || MogaInput.GetKeyDown(KeyCode.Joystick4Button5);
		case 6:
			return MogaInput.GetKeyDown(KeyCode.Joystick1Button6) || MogaInput.GetKeyDown(KeyCode.Joystick2Button6) || MogaInput.GetKeyDown(KeyCode.Joystick3Button6) || MogaInput.GetKeyDown(KeyCode.Joystick4Button6);
		case 7:
			return MogaInput.GetKeyDown(KeyCode.Joystick1Button7) || MogaInput.GetKeyDown(KeyCode.Joystick2Button7) || MogaInput.GetKeyDown(KeyCode.Joystick3Button7) || MogaInput.GetKeyDown(KeyCode.Joystick4Button7);
		case 8:
			return MogaInput.GetKeyDown(KeyCode.Joystick1Button8) || MogaInput.GetKeyDown(KeyCode.Joystick2Button8) || MogaInput.GetKeyDown(KeyCode.Joystick3Button8) || MogaInput.GetKeyDown(KeyCode.Joystick4Button8);
		case 9:
			return MogaInput.GetKeyDown(KeyCode.Joystick1Button9) || MogaInput.GetKeyDown(KeyCode.Joystick2Button9) || MogaInput.GetKeyDown(KeyCode.Joystick3Button9) || MogaInput.GetKeyDown(KeyCode.Joystick4Button9);
		case 10:
			return MogaInput.GetKeyDown(KeyCode.Joystick1Button10) || MogaInput.GetKeyDown(KeyCode.Joystick2Button10) || MogaInput.GetKeyDown(KeyCode.Joystick3Button10) || MogaInput.GetKeyDown(KeyCode.Joystick4Button10);
		case 11:
			return MogaInput.GetKeyDown(KeyCode.Joystick1Button11) || MogaInput.GetKeyDown(KeyCode.Joystick2Button11) || MogaInput.GetKeyDown(KeyCode.Joystick3Button11) || MogaInput.GetKeyDown(KeyCode.Joystick4Button11);
		case 12:
			return MogaInput.GetKeyDown(KeyCode.Joystick1Button12) || MogaInput.GetKeyDown(KeyCode.Joystick2Button12) || MogaInput.GetKeyDown(KeyCode.Joystick3Button12) || MogaInput.GetKeyDown(KeyCode.Joystick4Button12);
		case 13:
			return MogaInput.GetKeyDown(KeyCode.Joystick1Button13) || MogaInput.GetKeyDown(KeyCode.Joystick2Button13) || MogaInput.GetKeyDown(KeyCode.Joystick3Button13) || MogaInput.GetKeyDown(KeyCode.Joystick4Button13);
		case 14:
			return MogaInput.GetKeyDown(KeyCode.Joystick1Button14) || MogaInput.GetKeyDown(KeyCode.Joystick2Button14) || MogaInput.GetKeyDown(KeyCode.Joystick3Button14) || MogaInput.GetKeyDown(KeyCode.Joystick4Button14);
		case 15:
			return MogaInput.GetKeyDown(KeyCode.Joystick1Button15) || MogaInput.GetKeyDown(KeyCode.Joystick2Button15) || MogaInput.GetKeyDown(KeyCode.Joystick3Button15) || MogaInput.GetKeyDown(KeyCode.Joystick4Button15);
		case 16:
			return MogaInput.GetKeyDown(KeyCode.Joystick1Button16) || MogaInput.GetKeyDown(KeyCode.Joystick2Button16) || MogaInput.GetKeyDown(KeyCode.Joystick3Button16) || MogaInput.GetKeyDown(KeyCode.Joystick4Button16);
		case 17:
			return MogaInput.GetKeyDown(KeyCode.Joystick1Button17) || MogaInput.GetKeyDown(KeyCode.Joystick2Button17) || MogaInput.GetKeyDown(KeyCode.Joystick3Button17) || MogaInput.GetKeyDown(KeyCode.Joystick4Button17);
		case 18:
			return MogaInput.GetKeyDown(KeyCode.Joystick1Button18) || MogaInput.GetKeyDown(KeyCode.Joystick2Button18) || MogaInput.GetKeyDown(KeyCode.Joystick3Button18) || MogaInput.GetKeyDown(KeyCode.Joystick4Button18);
		case 19:
			return MogaInput.GetKeyDown(KeyCode.Joystick1Button19) || MogaInput.GetKeyDown(KeyCode.Joystick2Button19) || MogaInput.GetKeyDown(KeyCode.Joystick3Button19) || MogaInput.GetKeyDown(KeyCode.Joystick4Button19);
		
		}

		return false;
	}
	
	
	/// <summary>
	/// Same mapping as _GetButtonState, but with MogaInput.GetKey, so it stays true for as long as
	/// the button is down.
	/// </summary>
	private static bool _IsButtonHeld(int butt_idx)
	{
		switch(butt_idx)
		{
		case 0:
			return MogaInput.GetKey(KeyCode.Joystick1Button0) || MogaInput.GetKey(KeyCode.Joystick2Button0) || MogaInput.GetKey(KeyCode.Joystick3Button0) || MogaInput.GetKey(KeyCode.Joystick4Button0);
		case 1:
			return MogaInput.GetKey(KeyCode.Joystick1Button1) || MogaInput.GetKey(KeyCode.Joystick2Button1) || MogaInput.GetKey(KeyCode.Joystick3Button1) || MogaInput.GetKey(KeyCode.Joystick4Button1);
		case 2:
			return MogaInput.GetKey(KeyCode.Joystick1Button2) || MogaInput.GetKey(KeyCode.Joystick2Button2) || MogaInput.GetKey(KeyCode.Joystick3Button2) || MogaInput.GetKey(KeyCode.Joystick4Button2);
		case 3:
			return MogaInput.GetKey(KeyCode.Joystick1Button3) || MogaInput.GetKey(KeyCode.Joystick2Button3) || MogaInput.GetKey(KeyCode.Joystick3Button3) || MogaInput.GetKey(KeyCode.Joystick4Button3);
		case 4:
			return MogaInput.GetKey(KeyCode.Joystick1Button4) || MogaInput.GetKey(KeyCode.Joystick2Button4) || MogaInput.GetKey(KeyCode.Joystick3Button4) || MogaInput.GetKey(KeyCode.Joystick4Button4);
		case 5:
			return MogaInput.GetKey(KeyCode.Joystick1Button5) || MogaInput.GetKey(KeyCode.Joystick2Button5) || MogaInput.GetKey(KeyCode.Joystick3Button5) || MogaInput.GetKey(KeyCode.Joystick4Button5);
		case 6:
			return MogaInput.GetKey(KeyCode.Joystick1Button6) || MogaInput.GetKey(KeyCode.Joystick2Button6) || MogaInput.GetKey(KeyCode.Joystick3Button6) || MogaInput.GetKey(KeyCode.Joystick4Button6);
		case 7:
			return MogaInput.GetKey(KeyCode.Joystick1Button7) || MogaInput.GetKey(KeyCode.Joystick2Button7) || MogaInput.GetKey(KeyCode.Joystick3Button7) || MogaInput.GetKey(KeyCode.Joystick4Button7);
		case 8:
			return MogaInput.GetKey(KeyCode.Joystick1Button8) || MogaInput.GetKey(KeyCode.Joystick2Button8) || MogaInput.GetKey(KeyCode.Joystick3Button8) || MogaInput.GetKey(KeyCode.Joystick4Button8);
		case 9:
			return MogaInput.GetKey(KeyCode.Joystick1Button9) || MogaInput.GetKey(KeyCode.Joystick2Button9) || MogaInput.GetKey(KeyCode.Joystick3Button9) || MogaInput.GetKey(KeyCode.Joystick4Button9);
		case 10:
			return MogaInput.GetKey(KeyCode.Joystick1Button10) || MogaInput.GetKey(KeyCode.Joystick2Button10) || MogaInput.GetKey(KeyCode.Joystick3Button10) || MogaInput.GetKey(KeyCode.Joystick4Button10);
		case 11:
			return MogaInput.GetKey(KeyCode.Joystick1Button11) || MogaInput.GetKey(KeyCode.Joystick2Button11) || MogaInput.GetKey(KeyCode.Joystick3Button11) || MogaInput.GetKey(KeyCode.Joystick4Button11);
		case 12:
			return MogaInput.GetKey(KeyCode.Joystick1Button12) || MogaInput.GetKey(KeyCode.Joystick2Button12) || MogaInput.GetKey(KeyCode.Joystick3Button12) || MogaInput.GetKey(KeyCode.Joystick4Button12);
		case 13:
			return MogaInput.GetKey(KeyCode.Joystick1Button13) || MogaInput.GetKey(KeyCode.Joystick2Button13) || MogaInput.GetKey(KeyCode.Joystick3Button13) || MogaInput.GetKey(KeyCode.Joystick4Button13);
		case 14:
			return MogaInput.GetKey(KeyCode.Joystick1Button14) || MogaInput.GetKey(KeyCode.Joystick2Button14) || MogaInput.GetKey(KeyCode.Joystick3Button14) || MogaInput.GetKey(KeyCode.Joystick4Button14);
		case 15:
			return MogaInput.GetKey(KeyCode.Joystick1Button15) || MogaInput.GetKey(KeyCode.Joystick2Button15) || MogaInput.GetKey(KeyCode.Joystick3Button15) || MogaInput.GetKey(KeyCode.Joystick4Button15);
		case 16:
			return MogaInput.GetKey(KeyCode.Joystick1Button16) || MogaInput.GetKey(KeyCode.Joystick2Button16) || MogaInput.GetKey(KeyCode.Joystick3Button16) || MogaInput.GetKey(KeyCode.Joystick4Button16);
		case 17:
			return MogaInput.GetKey(KeyCode.Joystick1Button17) || MogaInput.GetKey(KeyCode.Joystick2Button17) || MogaInput.GetKey(KeyCode.Joystick3Button17) || MogaInput.GetKey(KeyCode.Joystick4Button17);
		case 18:
			return MogaInput.GetKey(KeyCode.Joystick1Button18) || MogaInput.GetKey(KeyCode.Joystick2Button18) || MogaInput.GetKey(KeyCode.Joystick3Button18) || MogaInput.GetKey(KeyCode.Joystick4Button18);
		case 19:
			return MogaInput.GetKey(KeyCode.Joystick1Button19) || MogaInput.GetKey(KeyCode.Joystick2Button19) || MogaInput.GetKey(KeyCode.Joystick3Button19) || MogaInput.GetKey(KeyCode.Joystick4Button19);
		
		}
		
		return false;
	}
	
	/// <summary>
	/// Switches ProcessControls between the standard left-stick mode and the alternative one, where
	/// the left stick pans the camera.
	/// </summary>
	public static void EnableLeftStickAltBehavior(bool enable)
	{
		s_LeftStickAltBehaviorEnabled = enable;
	}
	
	/// <summary>
	/// Detects a double tap on the horizontal stick. Each push from exactly 0 records its start
	/// time, and each return to exactly 0 records that push's length. A push fires a rotation when
	/// the previous push the same way started under 0.5 s ago and lasted under 0.8 s.
	/// </summary>
	private static void CheckAltCameraRotTrigger(float rStickValue)
	{
		if (lastHorValue == 0f)
		{
			if (rStickValue < 0f)
			{
				// Example: left at t = 10.0, released at 10.2 (length 0.2), left again at 10.4.
				// Then 10.4 - 10.0 = 0.4 < 0.5 and 0.2 < 0.8, so RotateCamRight fires; a left tap
				// rotates right.
				if ((Time.time - timeLastLeftStarted < 0.5f) && (lastTimeLeftDur < 0.8f))
				{
					CControlEvents.ProcessControlEvents("RotateCamRight", -1, false, Vector3.zero, -1, string.Empty);
				}
				timeLastLeftStarted = Time.time;
			}
			else if (rStickValue > 0f)
			{
				if ((Time.time - timeLastRightStarted < 0.5f) && (lastTimeRightDur < 0.8f))
				{
					CControlEvents.ProcessControlEvents("RotateCamLeft", -1, false, Vector3.zero, -1, string.Empty);
				}
				timeLastRightStarted = Time.time;
			}
		}
		else if (rStickValue == 0f)
		{
			if (lastHorValue < 0f)
			{
				lastTimeLeftDur = Time.time - timeLastLeftStarted;
			}
			else if(lastHorValue > 0f)
			{
				lastTimeRightDur = Time.time - timeLastRightStarted;
			}
		}
		
		
		lastHorValue = rStickValue;
	}
	
	/// <summary>
	/// Applies the gamepad preference. It updates the options checkbox, stores the value under a
	/// key tied to the player name, and focuses the options back button for the current scene type,
	/// or clears focus when turned off.
	/// </summary>
	public static void SetGamepadAllowed(bool allowed)
	{
		s_GamepadAllowed = allowed;
		CGUIOptions.SetGamepadEnabledCheckBox(allowed);
		CTools.StoreBool(s_GamepadAllowed,"Prefs_GamepadAllowed", CPlayerID.GetPlayerName());
		
		if (!allowed)
		{
			UICamera.selectedObject = null;
		}
		else
		{
			if (CLevelInit.IsPlayableLvl())
			{
				UICamera.selectedObject = GameObject.Find("_GUIDatapad/Camera/AnchorCenter/Panel Options/OptionsContent/BasicOptions/ButtonBack");
			}
			else
			{
				UICamera.selectedObject = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelOptions/ButtonBack");
			}
		}
		
		// Mirrors the flag into MogaInput's own static flag, so both hold the same value.
		MogaInput.s_GamepadAllowed = allowed;
	}
}
