using UnityEngine;
using System;


/////////////////////////////////////////////////////////////////////////
// This class polls the hardware devices for any changes, and feeds
// the necessary data back to the input handler
/////////////////////////////////////////////////////////////////////////
public class CInput : MonoBehaviour
{
	const float HOLD_INIT_TIME	= 0.4f;
	const int MAX_TOUCHES		= 2;

	private static CInput	s_Instance = null;

	private IInputHandler	m_InputHandler	= null;
	private int m_SceneTouchControlsDisabled = 0;
	private bool m_IgnoreTouchCtrlsTillRelease = false;
	private int m_NGUIButtonsDisabled = 0;
	private bool m_HasUsedGamePad = false;


	public bool m_DebugMe = false;

	private TTouch[] m_Touch = new TTouch[MAX_TOUCHES];
	private float MIN_DIST_FOR_DRAG = 0;
	private float MIN_DIST_FOR_DRAG_SQR = 0;
	private bool m_PinchActive = false;
	private float m_PinchDistance = 0;
	private float m_PinchFirstDistance = 0;
	private float m_PinchReleaseTime = 0;
	private bool m_PinchReleaseTimeSet = false;

	private int m_PrevFrameTouchCount = 0;
	private float m_PrevLeftTriggerValue = 0;
	private float m_PrevRightTriggerValue = 0;
	private bool m_PrevFrameLMBPRessed = false;
	private bool m_PrevFrameRMBPRessed = false;
	private float m_PrevPadHorValue = 0;
	private float m_PrevRStickHorValue = 0;
	private float m_RealTimeDelta = 0;
	private float m_LastTimeDeltaCheck = 0;
	private Vector3 m_LastMousePos;

	private bool m_BackButtonPressed = false;
	private string m_LastDebugStr;
	private Vector2 m_OperatorButtonSize;



	public static void		ResetStaticVars()
	{
		s_Instance = null;
	}



	/////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Function that is messages when the script's attached gameobject is created
	/// </summary>
	void Awake()
	{
		// Slots must be initialised here: Id starts at -1 and the smoothing buffers are allocated.
		s_Instance = this;

		for(int i = 0; i < MAX_TOUCHES; ++i)
		{
			m_Touch[i].Init();
		}

		CRealtimeTiming.Init();
	}



	void OnEnable()
	{
		CRealtimeTiming.Init();
	}



	/////////////////////////////////////////////////////////////////////
	/// <summary>
	/// used to set the handler of the inputs.
	/// </summary>
	public static void		SetInputHandler(IInputHandler handler)
	{
		// Needs Awake to have run first. The handler must be set before any touch event, since the
		// event senders do not check it for null.
		s_Instance.m_InputHandler = handler;
	}
	
	public static void		ResetDynamicDrag()
	{
		for(int i = 0; i < MAX_TOUCHES; ++i)
		{
			s_Instance.m_Touch[i].DynamicDrag = false;
		}
	}
	

	/////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Start is called just before any of the Update methods is called the first time
	/// </summary>
	void Start()
	{
		// Scales with the screen. A factor of 2 gives 16 px, and the squared value 256 is cached
		// for sqrMagnitude comparisons.
		MIN_DIST_FOR_DRAG		= 8 * CLevelInit.GetScreenFactor();

		MIN_DIST_FOR_DRAG_SQR	= MIN_DIST_FOR_DRAG * MIN_DIST_FOR_DRAG;
	}



	/// <summary>
	/// Update is called once per frame
	/// </summary>
	void Update()
	{
		// invert the screen?
		if (CTools.ShouldInvertScreen())
		{
			CTools.InvertScreen();
		}

		// In debug builds, four fingers on a playable level complete it at once.
		if(Debug.isDebugBuild  &&  Input.touchCount == 4  &&  CLevelInit.IsPlayableLvl())
		{
			DebugCompleteLevel();
			return;
		}

		// unhide cursor (usually after screenshot)
		if (CTools.PlayedOnComputer() && !Screen.showCursor)
		{
			// cursor moved?
			if (m_LastMousePos != Input.mousePosition)
			{
				Screen.showCursor = true;
			}
			m_LastMousePos = Input.mousePosition;
		}
			

		// calculate delta
		m_RealTimeDelta = Time.realtimeSinceStartup - m_LastTimeDeltaCheck;
		// Uses real time, so it is not affected by Time.timeScale.
		m_LastTimeDeltaCheck = Time.realtimeSinceStartup;

		int nGamepads = Input.GetJoystickNames().Length;

		// check if MOGA controller is active
		bool bIsMogaControllerActive = false;
		bIsMogaControllerActive = MogaInput.GetControllerState() == (int)ControllerState.Connected;

		if (bIsMogaControllerActive == true)
		{
			if (CGamepadControls.s_MogaActive == false)
			{
				CGamepadControls.s_MogaIsPocketVersion = MogaInput.GetControllerSupportedVersion() == (int) ControllerVersion.Pocket;
				CGamepadControls.s_MogaActive = true;

                CGamepadControls.s_GamePadFound = true;
                CGamepadControls.EnableGamepadFeatures(true);
			}
		}
		else
		{
			if (CGamepadControls.s_MogaActive == true)
			{
				CGamepadControls.s_MogaActive = false;
			}
		}

		// update gamepad found
		if (bIsMogaControllerActive == false)
        {
            // Gamepad features are switched only when the found flag and the joystick count
            // disagree, not every frame.
            bool bGamepadStateChange = (CGamepadControls.s_GamePadFound == true  &&  nGamepads == 0)
                                    || (CGamepadControls.s_GamePadFound == false  &&  nGamepads > 0);
            if (bGamepadStateChange == true)
            {
                CGamepadControls.s_GamePadFound = nGamepads > 0;
                CGamepadControls.EnableGamepadFeatures(CGamepadControls.s_GamePadFound);
            }
        }

		// process android buttons
		CheckAndroidButtons();

        // don't bother processing anything if we aren't in a playable level
        if (!CLevelInit.IsPlayableLvl())
        {
            return;
        }
        else
        {
            if (CCameraIdleFlyThru.IdleFlyThruCamPresent() == true
            && CControls.GetTimeSinceLastuserInput() > CCameraIdleFlyThru.GetIdleTimeToStart()
            && CCameraIdleFlyThru.IsActive() == false
            && CCameraSpectate.IsActive() == false)
            {
                // The idle fly-through starts only while the player is expected to act with no
                // menu or datapad open. Otherwise the idle timer restarts.
                if (CTurnManager.GetCurrState() != ETurnState.WAITING_FOR_PLR_ACTION || CGUIIngameMenu.IsInGameMenuActive() == true || CGUIDatapad.IsDatapadActive() == true)
                {
                    CControls.ResetLastUserInputTime();
                }
                else
                {
                    CCameraIdleFlyThru.EnableCam(true);
                }
            }
        }

		// check if we should start processing events again
		if(Input.touches.Length == 0 && Input.GetMouseButton(0) == false && m_IgnoreTouchCtrlsTillRelease == true)
		{
			m_IgnoreTouchCtrlsTillRelease = false;
		}
			
		
		// update time delta
		CRealtimeTiming.UpdateRealTimeDelta();


		// handle screen input
		if(CInput.SceneTouchControlsEnabled() == true  &&  m_IgnoreTouchCtrlsTillRelease == false)
		{
			s_Instance.ProcessScreenInput();
		}


		// Simulate dynamic dragging
		for(int i = 0; i < MAX_TOUCHES; ++i)
		{
			if(m_Touch[i].DynamicDrag == true)
			{
				// RawDeltaPos is stored multiplied by the screen factor, so it is divided back
				// before moving the screen position.
				m_Touch[i].Pos += m_Touch[i].RawDeltaPos / CLevelInit.GetScreenFactor();
				m_Touch[i].TotalDeltaPos += m_Touch[i].RawDeltaPos;
				
				float vx = EventTouch_Drag(m_Touch[i].RawDeltaPos, m_Touch[i].Pos, m_Touch[i].TotalDeltaPos);

				// The handler's return value sets the decay rate. For example, vx = 5 at 0.016 s
				// per frame moves about 8% toward zero each frame; vx = 0 stops the momentum at
				// once.
				m_Touch[i].RawDeltaPos = Vector2.Lerp(m_Touch[i].RawDeltaPos, Vector2.zero, CRealtimeTiming.realTimeDelta * vx);


				
				// Ends when the speed drops below 0.01 per frame (squared 0.0001).
				if(m_Touch[i].RawDeltaPos.sqrMagnitude < 0.0001f || vx == 0)
				{
					EndDrag(i, true);
				}
			}
		}

		// send to keyboard if mobile  &  debug build
		if(CTools.IsMobilePlatform() && CInput.SceneTouchControlsEnabled() == true && Debug.isDebugBuild == true)
		{
			if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.C))
			{
				CDebugKeyboard.ShowKeyboard();
			}

			if (Application.platform == RuntimePlatform.Android)
			{
				if (Input.GetKeyDown(KeyCode.Return)	||  Input.GetKeyDown("enter")  ||  Input.GetKeyDown(KeyCode.KeypadEnter)  ||  Input.GetKeyDown("return"))
				{
					CDebugKeyboard.PressedEnter();
				}
			}
		}

        if( !CTools.IsMobilePlatform() )
		{
            if(Input.GetAxis("Mouse X") > 0 || Input.GetAxis("Mouse Y") > 0)
			{
				Screen.showCursor = true;
			}

			// On desktop, each early return below skips the rest of Update for this frame,
			// including ControlsUpdate and gamepad processing.
			if(CGUICharIngameTalk.IsActive())
			{
				if(Input.anyKeyDown == true)
				{
					CGUICharIngameTalk.ForceNextDialogNode();
				}
				return;
			}

			if(CGameEvents.IsExtEventActive())
			{
				return;
			}

			if(CTurnManager.GetCurrState() == ETurnState.ENM_ACTION_UNDERWAY)
			{
				return;
			}

			if(CGUIHUD.IsMissionTextVisible() == true
            || CGUIHUD.IsMissionEndTextVisible() == true)
			{
				return;
			}

			if(CCutscenesManager.IsCutsceneModeActive())
			{
				return;
			}

			if(Input.GetAxis("Mouse ScrollWheel") != 0f)
			{
				CGUIHUD.CacheFloatingObjects();
				EventTouch_Pinch(-Input.GetAxis("Mouse ScrollWheel") * 0.8f);
				// Scrolling is reported as a pinch. The release is sent 0.1 s after the last
				// scroll step.
				m_PinchReleaseTime = Time.realtimeSinceStartup + 0.1f;
				m_PinchReleaseTimeSet = true;
			}

			if(m_PinchReleaseTimeSet == true  &&  Time.realtimeSinceStartup > m_PinchReleaseTime)
			{
				m_PinchReleaseTimeSet = false;
				EventTouch_PinchRelease();
			}
			
			if(CGUIDatapad.IsDatapadActive() == true)
			{
				if (CGamepadControls.IsGamepadConnected() == true)
                {
                    CGamepadControls.ProcessControls();
                }
				return;
			}

			if(Debug.isDebugBuild && Input.GetKey(KeyCode.RightShift) && Input.GetKeyDown(KeyCode.L) && CLevelInit.IsPlayableLvl())
			{
				DebugCompleteLevel();
				return;
			}

			if(CCameraManager.IsCameraFocusing() == true)
			{
				return;
			}

			if(CCameraManager.GetStrategyCamera().IsMoving() == true)
			{
				return;
			}

			// rotate cam via q & e
			if( Input.GetKeyDown(KeyCode.E) )
			{				
				CControlEvents.ProcessControlEvents("RotateCamLeft", 3, false, Vector3.zero, -1, string.Empty);
			}

			if( Input.GetKeyDown(KeyCode.Q) )
			{				
				CControlEvents.ProcessControlEvents("RotateCamRight", 3, false, Vector3.zero, -1, string.Empty);
			}			

            Vector2 v = Vector2.zero;
            bool pCheat = false;
            if (!pCheat)
			{
	            // A has priority over D and S over W. Forward (W) moves at 700 units per second,
	            // the others at 400.
	            if (Input.GetKey(KeyCode.A))
	            {
	                v.x += 400 * Time.deltaTime;
	            }
	            else if (Input.GetKey(KeyCode.D))
	            {
	                v.x -= 400 * Time.deltaTime;
	            }

	            if (Input.GetKey(KeyCode.S))
	            {
	                v.y += 400 * Time.deltaTime;
	            }
	            else if (Input.GetKey(KeyCode.W))
	            {
	                v.y -= 700 * Time.deltaTime;
	            }
			}

            if (v != Vector2.zero)
                CCameraManager.MoveStrategyCamera(v);

			// move cam via right  mouse button
			if(Input.GetMouseButton(1) == true)
			{
				if(Input.GetMouseButtonDown(1) == true)
				{
					CCameraManager.GetStrategyCamera().StartFreeRotate();
				}
				else
				{
					// Get movement of the camera
					Vector3 pos = m_LastMousePos - Input.mousePosition;

					CCameraManager.FreeRotateStrategyCamera(CLevelInit.GetScreenFactor() * pos);
				}
			}
			else
			{
				if(Input.GetMouseButtonUp(1) == true)
				{
					CCameraManager.GetStrategyCamera().FinishFreeRotate();
				}
			}

			m_LastMousePos = Input.mousePosition;

			if(CInput.SceneTouchControlsEnabled() == true)
			{
				// direct select of op
				if( Input.GetKeyDown(KeyCode.Alpha1))
				{					
					CControlEvents.ProcessControlEvents("SetActiveChar", 0, false, Vector3.zero, -1, string.Empty);
				}
				//
				if( Input.GetKeyDown(KeyCode.Alpha2))
				{
					CControlEvents.ProcessControlEvents("SetActiveChar", 1, false, Vector3.zero, -1, string.Empty);
				}
				//
				if( Input.GetKeyDown(KeyCode.Alpha3))
				{
					CControlEvents.ProcessControlEvents("SetActiveChar", 2, false, Vector3.zero, -1, string.Empty);
				}
				//
				if( Input.GetKeyDown(KeyCode.Alpha4))
				{					
					CControlEvents.ProcessControlEvents("SetActiveChar", 3, false, Vector3.zero, -1, string.Empty);
				}

				if( Input.GetKeyDown(KeyCode.F11))
				{
					CTools.TakeScreenshot();
				}

				if( Input.GetKeyDown(KeyCode.Tab))
				{
					CControlEvents.ProcessControlEvents("SelectNextVisibleEnemy", 2, false, Vector3.zero, -1, string.Empty);
				}

				if( Input.GetKeyDown(KeyCode.M) &&  CGUIDatapad.IsDatapadActive() == false && CHeadCam.IsHeadCamActive() == false && CGameEvents.IsExtEventActive() == false && CGUICharIngameTalk.IsActive() == false  && CGUIHUD.IsMissionTextVisible() == false && CGUIOptions.IsActive() == false )
				{
                    CGUIDatapad.EnableDatapad(true, false, true);

				}
				// Rotates one step on key release, and only when smooth rotation is off.
				if( Input.GetKeyUp(KeyCode.LeftArrow))
				{
                    if (!CCameraManager.s_CameraStrategySmoothRotation)
					    CCameraManager.RotateStrategyCamera(1);
				}
				else if( Input.GetKeyUp(KeyCode.RightArrow) )
				{
                    if (!CCameraManager.s_CameraStrategySmoothRotation)
					    CCameraManager.RotateStrategyCamera(-1);
				}
				
				if( Input.GetKey(KeyCode.UpArrow))
				{
					CCameraManager.ZoomStrategyCamera(Time.deltaTime * -10f, true);
				}
				else if( Input.GetKey(KeyCode.DownArrow))
				{
					CCameraManager.ZoomStrategyCamera(Time.deltaTime * 10f, true);
				}

				// end turn
				if( Input.GetKey(KeyCode.Space)	||  Input.GetKey(KeyCode.Return)  ||  Input.GetKey(KeyCode.End))
				{					
					CControlEvents.ProcessControlEvents("EndPlayerTurn", 2, false, Vector3.zero, -1, string.Empty);
				}
			}
		}
			
		ControlsUpdate();

		// launchpad update
		if (CGamepadControls.IsGamepadConnected() == true)
		{
			CGamepadControls.ProcessControls();
		}
	}



	/////////////////////////////////////////////////////////////////////
	public CInput()
	{
	}



	/////////////////////////////////////////////////////////////////////
	bool CursorInValidArea()
	{
		// if cursor is not situated over some NGUI object,
		// assume it's safe to cycle thru indicator who want user input
		return (UICamera.hoveredObject == null);
	}


	/////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Simulates android button press by pressing and instantly releasing it
	/// </summary>
	private void CheckAndroidButtons()
	{
		// original android back button
		if( Input.GetKeyDown(KeyCode.Escape) )
		{
			CControls.PressedBack(false);
		}
	}

	/// <summary>
	/// Returns delta time between last two update events
	/// </summary>
	public static float GetRealTimeDelta()
	{
		return s_Instance.m_RealTimeDelta;
	}

	/// <summary>
	/// Called every frame
	/// </summary>
	void ControlsUpdate()
	{
		if(m_InputHandler == null)
		{
			return;
		}
	}




	/////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Cancel any touches in effect
	/// </summary>
	void ReleaseInput()
	{
		for(int i = 0; i < 2; ++i)
		{
			if(m_Touch[i].Id != -1)
			{
				m_Touch[i].End = true;
			}
		}

		// ProcessTouchEnd may start momentum on a drag. The EndDrag calls below then clear
		// DynamicDrag, so nothing keeps moving after a release. Only slot 0 sends DragReleased.
		ProcessTouchEnd();

		for(int i = 0; i < MAX_TOUCHES; ++i)
		{
			EndDrag(i, (i == 0) );
		}
	}



	/////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Returns whether NGUI buttons are responding
	/// </summary>
	public static bool NGUIButtonsEnabled()
	{
		// With no instance, NGUI buttons count as enabled.
		if(s_Instance == false)
			return true;

		return (s_Instance.m_NGUIButtonsDisabled == 0);
	}

	public static void		EnableNGUIButtons(bool enable, bool force = false)
	{
		if (s_Instance)
		{
			if (!force)
			{
				// Same nesting counter as the scene controls: clamped to 0..10, and force sets 0
				// or 1.
				s_Instance.m_NGUIButtonsDisabled += enable ? -1 : +1;
			}
			else
			{
				s_Instance.m_NGUIButtonsDisabled = enable ? 0 : 1;	
			}
			s_Instance.m_NGUIButtonsDisabled = Mathf.Clamp(s_Instance.m_NGUIButtonsDisabled, 0, 10);
		}
	}



	/////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Returns whether touch controls on the screen are responding
	/// </summary>
	public static bool SceneTouchControlsEnabled()
	{
		// Needs s_Instance; it is used every frame from Update.
		return (s_Instance.m_SceneTouchControlsDisabled == 0);
	}

	public static void		EnableSceneTouchControls(bool enable, bool force = false)
	{
		if (s_Instance)
		{
			bool wasDisabled = s_Instance.m_SceneTouchControlsDisabled > 0;
			// Ends all current touches before the counter changes, so no gesture survives a change
			// of state.
			s_Instance.ReleaseInput();

			if (!force)
			{
				// Disable calls nest: each disable needs a matching enable. The count is clamped
				// to 0..10, so an extra enable at 0 has no effect and disables past 10 are not
				// counted. Force sets the count to exactly 0 or 1.
				s_Instance.m_SceneTouchControlsDisabled += enable ? -1 : +1;
			}
			else
			{
				s_Instance.m_SceneTouchControlsDisabled = enable ? 0 : 1;
			}
			s_Instance.m_SceneTouchControlsDisabled = Mathf.Clamp(s_Instance.m_SceneTouchControlsDisabled, 0, 10);

            // When a disable period ends, any touch still held is ignored until it is lifted, so
            // it cannot act once the controls come back.
            if (wasDisabled == true  &&  s_Instance.m_SceneTouchControlsDisabled == 0)
            {
                s_Instance.m_IgnoreTouchCtrlsTillRelease = true;
			}
		}
	}



    /////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Ignore touch controls until the current touch is released
    /// </summary>
    public static void		IgnoreCurrentTouch()
    {
        if (!s_Instance)
        {
            return;
        }

        s_Instance.m_IgnoreTouchCtrlsTillRelease = true;
    }



	/// <summary>
	/// Handle touches that have ended
	/// </summary>
	void ProcessTouchEnd()
	{
		if(m_Touch[0].Id != -1 && m_Touch[0].End == true)
		{
			m_Touch[0].End = false;
			m_Touch[0].Id = -1;

			// Priority at release is drag first, then pinch, then hold or tap. A finger that
			// dragged never sends a tap release.
			if(m_Touch[0].Dragging == true)
			{
				// The momentum keeps whichever is faster: the smoothed or the last raw delta.
				if(m_Touch[0].GetSmoothDeltaPos().sqrMagnitude > m_Touch[0].RawDeltaPos.sqrMagnitude)
				{
					m_Touch[0].RawDeltaPos = m_Touch[0].GetSmoothDeltaPos();
				}
				m_Touch[0].DynamicDrag = true;

				EventTouch_DragEndRaw();
			}
			else if(m_PinchActive == true)
			{
				m_PinchActive = false;
				EventTouch_PinchRelease();
			}
			else
			{
				if(m_Touch[0].Holding == true)
				{
					EventTouch_HoldRelease(m_Touch[0].Pos, m_Touch[0].GUIElementName);
				}
				else if(m_Touch[0].Dragged == false)
				{				
					EventTouch_Release(m_Touch[0].Pos,							 m_Touch[0].GUIElementName);
				}
			}

			m_Touch[0].ResetSmoothDeltaPos();
		}
		
		if(m_Touch[1].Id != -1 && m_Touch[1].End == true)
		{
			m_Touch[1].End = false;
			m_Touch[1].Id = -1;

			if(m_PinchActive == true)
			{
				m_PinchActive = false;
				
				EventTouch_PinchRelease();

				// fix to make post-longpress drag work
				m_Touch[0].StartTime	= 1e37f;
				m_Touch[0].TotalDeltaPos = Vector3.zero;
				m_Touch[0].ResetSmoothDeltaPos();
			}
			else if(m_Touch[1].Dragged == false  &&  m_Touch[1].Holding == false  &&  m_Touch[1].GUIElement != EGUIElement.FallthroughButton)
			{
				EventTouch_Release(m_Touch[1].Pos, m_Touch[1].GUIElementName);
				
			}
		}
	}



	/////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Update hold and drag state of some touch
	/// </summary>
	void UpdateTouch(int idx, bool sendevents)
	{
		// A hold starts after 0.4 s only if the touch has not already dragged. Holding and
		// dragging can still both become true later.
		if(m_Touch[idx].Holding == false && m_Touch[idx].Dragged == false  &&  Time.realtimeSinceStartup - m_Touch[idx].StartTime > HOLD_INIT_TIME)
		{
			if(sendevents == true)
			{
				EventTouch_Hold(m_Touch[idx].Pos, m_Touch[idx].GUIElementName);
			}
			
			m_Touch[idx].Holding = true;
		}

		float dist_for_drag = MIN_DIST_FOR_DRAG_SQR;

		if(m_Touch[idx].GUIElement == EGUIElement.FallthroughButton)
		{
			// Touches on the fallthrough button need three times the squared distance, about 1.73
			// times the distance. With a factor of 1 that is about 13.9 px instead of 8.
			dist_for_drag = MIN_DIST_FOR_DRAG_SQR * 3;
		}
		
		if(m_Touch[idx].Dragging == false && m_Touch[idx].TotalDeltaPos.sqrMagnitude > dist_for_drag)
		{			
			m_Touch[idx].Dragging = true;
			m_Touch[idx].Dragged = true;
		}

		if(sendevents == true  &&  m_Touch[idx].Dragging == true && m_Touch[idx].DeltaPos != Vector2.zero)
		{
			EventTouch_Drag(m_Touch[idx].DeltaPos, m_Touch[idx].Pos, m_Touch[idx].TotalDeltaPos);
			CControls.draggingInEffect = true;
		}
	}



	/////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Reset the dragging state of some touch
	/// </summary>
	void EndDrag(int idx, bool sendevent)
	{
		// Does nothing unless the touch is dragging, so it is safe to call on idle slots.
		if(m_Touch[idx].Dragging == true)
		{
			m_Touch[idx].Dragging = false;
			m_Touch[idx].DynamicDrag = false;
			if(sendevent)
			{
				EventTouch_DragReleased(m_Touch[idx].Pos);
			}
		}
	}



	/////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Update touch states
	/// </summary>
	void ProcessScreenInput()
	{
			// is the platform on computer?
			if(!CTools.IsMobilePlatform())
			{
				if(Input.GetMouseButton(0) == true || Input.GetMouseButton(2) == true)
				{
					// Left and middle buttons both map to slot 0 with Id 0. A press that starts on
					// a Button element is left for NGUI and not tracked.
					if(Input.GetMouseButtonDown(0) == true ||Input.GetMouseButtonDown(2) == true)
					{
						string name;
						EGUIElement lement_type = CGUIGame.CheckElement(Input.mousePosition, out name);

						// capture unless it's a button
						if(lement_type != EGUIElement.Button)
						{
							m_Touch[0].Id = 0; // left button
							m_Touch[0].Pos = Input.mousePosition;
							m_Touch[0].StartTime = Time.realtimeSinceStartup;
							m_Touch[0].TotalDeltaPos = m_Touch[0].DeltaPos = m_Touch[0].RawDeltaPos = Vector2.zero;
							m_Touch[0].Begin = true;
							m_Touch[0].GUIElement = lement_type;
							m_Touch[0].GUIElementName = name;
							
							EventTouch_Touch(m_Touch[0].Pos, m_Touch[0].GUIElementName);

							Screen.showCursor = false;
						}
					}
					else
					{
						if(m_Touch[0].Id != -1)
						{
							m_Touch[0].Pos = Input.mousePosition;

							m_Touch[0].RawDeltaPos = (m_Touch[0].Pos - m_Touch[0].LastPos) * CLevelInit.GetScreenFactor();

							m_Touch[0].DeltaPos = m_Touch[0].UpdateSmoothDeltaPos(m_Touch[0].RawDeltaPos);
							m_Touch[0].TotalDeltaPos += m_Touch[0].RawDeltaPos;
						}
					}
				}
				else if(m_Touch[0].Id != -1)
				{
					m_Touch[0].End = true;
					Screen.showCursor = true;
				}

				// Fires once when both left and right buttons become held, as long as at least one
				// was up last frame.
				if( !m_PrevFrameLMBPRessed || !m_PrevFrameRMBPRessed ) 
				{
					if( Input.GetMouseButton(0) && Input.GetMouseButton(1) )
					{
						EventTouch_DoubleTouch();
					}
				}

				m_PrevFrameLMBPRessed = Input.GetMouseButton(0);
				m_PrevFrameRMBPRessed = Input.GetMouseButton(1);
			}
			else
			{
				for(int i = 0, count = Input.touchCount; i < count; ++i)
				{
					if(Input.GetTouch(i).phase == TouchPhase.Began)
					{
						string name;

						EGUIElement lement_type = CGUIGame.CheckElement(Input.GetTouch(i).position, out name);

						// capture unless it's a button
						if(lement_type != EGUIElement.Button)
						{
							for(int j = 0; j < MAX_TOUCHES; ++j)
							{
								// A finger is placed in the first free slot; a third finger is not
								// tracked. Only slot 0 sends the touch event.
								if(m_Touch[j].Id == -1)
								{
									m_Touch[j].Id = Input.GetTouch(i).fingerId;
									m_Touch[j].Pos = Input.GetTouch(i).position;
									m_Touch[j].TotalDeltaPos = m_Touch[j].DeltaPos = m_Touch[j].RawDeltaPos = Vector2.zero;
									m_Touch[j].StartTime = Time.realtimeSinceStartup;
									m_Touch[j].Begin = true;
									m_Touch[j].End = false;
									m_Touch[j].GUIElement = lement_type;
									m_Touch[j].GUIElementName = name;
	
									if(j == 0)
									{
										EventTouch_Touch(m_Touch[j].Pos, m_Touch[0].GUIElementName);
									}
									break;
								}
							}
						}
					}
					else
					{
						for(int j = 0; j < MAX_TOUCHES; ++j)
						{
							if(m_Touch[j].Id == Input.GetTouch(i).fingerId)
							{
								m_Touch[j].Pos = Input.GetTouch(i).position;
								m_Touch[j].End = (Input.GetTouch(i).phase == TouchPhase.Canceled || Input.GetTouch(i).phase == TouchPhase.Ended);

								m_Touch[j].RawDeltaPos = (m_Touch[j].Pos - m_Touch[j].LastPos) * CLevelInit.GetScreenFactor();
								
								m_Touch[j].DeltaPos = m_Touch[j].UpdateSmoothDeltaPos(m_Touch[j].RawDeltaPos);

								m_Touch[j].TotalDeltaPos += m_Touch[j].RawDeltaPos;
								break;
							}
						}
					}
				}

				// Fires only on the frame the count becomes exactly 2.
				if( Input.touchCount == 2 &&  m_PrevFrameTouchCount < 2 )
				{
					EventTouch_DoubleTouch();
				}
				
				m_PrevFrameTouchCount = Input.touchCount;
			}

			// handle any ended touches
			ProcessTouchEnd();

			if(m_Touch[0].Id != -1)
			{
				if(m_Touch[0].Begin == true)
				{
					m_PinchFirstDistance = 0;
					// ResetFlags clears Begin, so this runs only on the first processed frame of a
					// touch.
					m_Touch[0].ResetFlags();
				}

				if(m_PinchActive == false)
				{
					UpdateTouch(0, true);
				}
			}

			if(m_Touch[1].Id != -1)
			{
				if(m_Touch[1].Begin == true)
				{					
					m_PinchFirstDistance = 0;
					m_Touch[1].ResetFlags();
				}
				
				if(m_PinchActive == false)
				{
					UpdateTouch(1, false);
				}
			}

			if(m_Touch[0].Id != -1 && m_Touch[1].Id != -1)
			{
				// handle special case: when first touch is not in fallthrough button, and second is the op button,
				// swap touches around this creating automatic drag start.
				if(m_Touch[0].Dragging == false && m_Touch[0].GUIElement == EGUIElement.FallthroughButton && m_Touch[1].Dragging == true)
				{
					TTouch temp = m_Touch[0];
					m_Touch[0] = m_Touch[1];
					m_Touch[1] = temp;
				}
				else if(m_Touch[0].GUIElement != EGUIElement.FallthroughButton && m_Touch[1].GUIElement != EGUIElement.FallthroughButton)
				{
					// Marks finger 0 as dragged so lifting it during a two-finger gesture does not
					// count as a tap.
					m_Touch[0].Dragged = true;

					float curr_pinch_dist = Vector2.Distance(m_Touch[0].Pos, m_Touch[1].Pos) * CLevelInit.GetScreenFactor();
					// if m_PinchFirstDistance is 0 (meaning this is the first frame of a pinch)
					if(m_PinchFirstDistance == 0)
					{
						// cache our first distance
						m_PinchFirstDistance = curr_pinch_dist;
						CGUIHUD.CacheFloatingObjects();
					}
					if(m_PinchActive == true)
					{
						// make the pinch
						EventTouch_Pinch((m_PinchDistance - curr_pinch_dist) * 0.01f);
					}
					else if(m_Touch[1].GUIElement != EGUIElement.FallthroughButton)
					{
						// if the pinch is not active, AND our two touches are farther apart than the minimum drag distance (meaning we're actively pinching)
						if(Mathf.Abs( curr_pinch_dist - m_PinchFirstDistance) > MIN_DIST_FOR_DRAG || m_Touch[1].Holding == true || m_Touch[1].Dragging == true)
						{
							// activate pinch
							m_PinchActive = true;
							m_Touch[1].Dragged = true;
							// Only slot 0 reports the drag end, which matches slot 0 being the
							// only slot that sends drag events.
							EndDrag(0, true);	// send drag end to single touch
							EndDrag(1, false);
						}
					}
					
					m_PinchDistance = curr_pinch_dist;
				}
			}
		for(int i = 0; i < MAX_TOUCHES; ++i)
		{
			// Must run after all processing; the next frame's RawDeltaPos is measured against this
			// position.
			m_Touch[i].LastPos = m_Touch[i].Pos;
		}
	}

	void DebugCompleteLevel()
	{
		if(Application.loadedLevelName.Contains("Scene_0_0"))
		{
			CLevelUnlocking.SetCampaignUnlockState(1, true);
			CLevelUnlocking.SetLevelUnlockState(1, 1, true);
		}

		CMissionState.MissionDone(EMissionDoneResult.WON_OPERATORS_REACHED_EXIT_ZONE);
		CGUIHUD.ShowEndMissionText(true);
	}


	/////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Send touch hold event to handler
	/// </summary>
	void EventTouch_Hold(Vector2 touch_pos, string butt_name)
	{
		if(m_DebugMe==true && Debug.isDebugBuild)
		{
			Debug.Log("CInput:EventTouch_Hold at " + Time.time);
		}

		m_InputHandler.Input_Touch_Hold(touch_pos, butt_name);
	}



	/////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Send touch release to handler
	/// </summary>
	void EventTouch_Release(Vector2 touch_pos, string butt_name)
	{
		if(m_DebugMe==true && Debug.isDebugBuild)
			Debug.Log("CInput:EventTouch_Release at " + Time.time);

		m_InputHandler.Input_Touch_Release(touch_pos, butt_name, false);
	}



	void EventTouch_HoldRelease(Vector2 touch_pos, string butt_name)
	{
		if(m_DebugMe==true && Debug.isDebugBuild)
			Debug.Log("CInput:EventTouch_HoldRelease at " + Time.time);
		
		m_InputHandler.Input_Touch_HoldRelease(touch_pos, butt_name);
	}

	/////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Send touch drag to handler
	/// </summary>
	float EventTouch_Drag(Vector2 drag_delta, Vector2 touch_pos, Vector2 drag_total_delta)
	{
		if(m_DebugMe==true && Debug.isDebugBuild)
			Debug.Log("CInput:EventTouch_Drag " + drag_delta + "( " + drag_total_delta + " ) at " + Time.time);

		return m_InputHandler.Input_Touch_Drag(drag_delta, touch_pos, drag_total_delta);
	}



	/////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Send touch drag release to handler
	/// </summary>
	void EventTouch_DragReleased(Vector2 touch_pos)
	{
		if(m_DebugMe==true && Debug.isDebugBuild)
			Debug.Log("CInput:EventTouch_DragReleased at " + Time.time);

		m_InputHandler.Input_Touch_DragReleased(touch_pos);
	}



	/////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Send pinch event to handler
	/// </summary>
	void EventTouch_Pinch(float pinch_delta)
	{
		if(m_DebugMe==true && Debug.isDebugBuild)
			Debug.Log("CInput:EventTouch_Pinch at " + Time.time);

		m_InputHandler.Input_Touch_Pinch(pinch_delta);
	}



	/////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Send double touch event to handler
	/// </summary>
	void EventTouch_DoubleTouch()
	{
		if(m_DebugMe==true && Debug.isDebugBuild)
			Debug.Log("CInput:EventTouch_DoubleTouch at " + Time.time);

		m_InputHandler.Input_Touch_DoubleTouch();
	}



	/////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Send pinch release event to handler
	/// </summary>
	void EventTouch_PinchRelease()
	{
		if(m_DebugMe==true && Debug.isDebugBuild)
			Debug.Log("CInput:EventTouch_PinchRelease at " + Time.time);

		m_InputHandler.Input_Touch_PinchRelease();
	}



	/////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Send multitouch tap event to handler
	/// </summary>
	void EventTouch_MultiTap()
	{
		if(m_DebugMe==true && Debug.isDebugBuild)
			Debug.Log("CInput:EventTouch_MultiTap at " + Time.time);

		m_InputHandler.Input_Touch_MultiTap();
	}


	/////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Send android back button press event to handler
	/// </summary>
	void EventButton_Back()
	{
		if(m_DebugMe==true && Debug.isDebugBuild)
			Debug.Log("CInput:EventButton_Back at " + Time.time);

		m_InputHandler.Input_Button_Back();
	}



	/////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Send android menu button press event to handler
	/// </summary>
	void EventButton_Menu()
	{
		if(m_DebugMe==true && Debug.isDebugBuild)
			Debug.Log("CInput:EventButton_Menu at " + Time.time);

		m_InputHandler.Input_Button_Menu();
	}


	/////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Send debug keypress to handler
	/// </summary>
	void EventButton_Debug(KeyCode keycode)
	{
		m_InputHandler.Input_Button_Debug(keycode);
	}



	/////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Send touch touch event to handler
	/// </summary>
	void EventTouch_Touch(Vector2 touch_pos, string butt_name)
	{
		if(m_DebugMe==true && Debug.isDebugBuild)
			Debug.Log("CInput:EventTouch_Touch at " + Time.time);

		m_InputHandler.Input_Touch_Touch(touch_pos, butt_name);
	}


	/////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Send to Handler
	/// </summary>
	void EventTouch_DragEndRaw()
	{
		m_InputHandler.Input_Touch_DragEndRaw();
	}


	/////////////////////////////////////////////////////////////////////
	// struct touch
	/////////////////////////////////////////////////////////////////////
	struct TTouch
	{
		const int TOUCHDELTABUFFER_MAXITEMS = 60;
		const float TOUCHDELTABUFFER_MAXTIME = 0.15f;

		const float TOUCH_MAX_DELTA_TIME = 0.05f;

		public int Id;
		public Vector2 Pos;								// current pos
		public Vector2 RawDeltaPos;
		public Vector2 DeltaPos;						// CPU smoothed delta pos
		public Vector2 TotalDeltaPos;					// start pos
		public Vector2 LastPos;							// last pos
		public float StartTime;

		public bool Begin;								// touch began
		public bool End;								// touch ended
		public bool Holding;							// touch is holding
		public bool Dragging;							// touch is in dragging state (but still in motion)	
		public bool Dragged;							// touch has dragged at least some
		public bool DynamicDrag;						// only RawDeltaPos is used to control drag speed
		
		public EGUIElement GUIElement;
		public string GUIElementName;
		
		//--- Delta smoothing by CPU updates ---
		private bool m_TouchCounterUsed;
		private int m_TouchDeltaBufferCtr;
		private int m_TouchDeltaBufferCtr_Last;			// last = next to last
		private Vector2 m_TouchDeltaCtr;				// CPU smooting counter
		private float m_TouchTimeCtr;
		private Vector2[] m_TouchBuffer_Pos;
		private float[] m_TouchBuffer_Time;
		

		public void ResetFlags()
		{
			Begin = false;
			End = false;
			Holding = false;
			Dragged = false;
			Dragging = false;
			DynamicDrag = false;
		}



		/////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Initiailize touch state
		/// </summary>
		public void Init()
		{
			Id = -1;
			// A default TTouch has null buffers, so Init must run before UpdateSmoothDeltaPos or
			// ResetSmoothDeltaPos.
			m_TouchBuffer_Pos  = new Vector2[ TOUCHDELTABUFFER_MAXITEMS ];
			m_TouchBuffer_Time = new float[ TOUCHDELTABUFFER_MAXITEMS ];
			// Set to true so the ResetSmoothDeltaPos call below really fills the newly allocated
			// buffers.
			m_TouchCounterUsed = true;
		
			ResetSmoothDeltaPos();
		}



		/////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Feeds the smooth delta position generator with next item
		/// </summary>
		public Vector2 UpdateSmoothDeltaPos(Vector2 touchdelta)
		{
			// update to indicate reset is needed
			m_TouchCounterUsed = true;

			// time correction for hanging frames
			float time_delta = CRealtimeTiming.realTimeDelta;
			
			// if hanging too long, reduce delta like it changed slower, to avoid large jumps and lag or fixes it, 
			// if lag is periodic.
			if( time_delta  >  TOUCH_MAX_DELTA_TIME )
			{
				// A stalled frame is treated as if it had lasted only TOUCH_MAX_DELTA_TIME, and
				// its delta is scaled down to match. For example, a 0.1 s frame with a delta of 20
				// is stored as a delta of 10 over 0.05 s, so one hitch cannot fling the smoothed
				// speed.
				touchdelta *= TOUCH_MAX_DELTA_TIME/time_delta;
				time_delta = TOUCH_MAX_DELTA_TIME;
			}			
			m_TouchBuffer_Pos[  m_TouchDeltaBufferCtr ] = touchdelta;
			m_TouchBuffer_Time[ m_TouchDeltaBufferCtr ] = time_delta;
			
			// Wrap buffer
			m_TouchDeltaBufferCtr++;
			if( m_TouchDeltaBufferCtr >= TOUCHDELTABUFFER_MAXITEMS )
				m_TouchDeltaBufferCtr = 0;

			// add item
			m_TouchDeltaCtr  += touchdelta *time_delta;			
			m_TouchTimeCtr   += time_delta;

			// remove older items essential old
			while( m_TouchTimeCtr >= TOUCHDELTABUFFER_MAXTIME  ||  m_TouchDeltaBufferCtr == m_TouchDeltaBufferCtr_Last )
			{
				m_TouchDeltaCtr  -= m_TouchBuffer_Pos[ m_TouchDeltaBufferCtr_Last ] *m_TouchBuffer_Time[ m_TouchDeltaBufferCtr_Last ];
				m_TouchTimeCtr   -= m_TouchBuffer_Time[ m_TouchDeltaBufferCtr_Last ];

				m_TouchDeltaBufferCtr_Last++;
				if( m_TouchDeltaBufferCtr_Last >= TOUCHDELTABUFFER_MAXITEMS )
					m_TouchDeltaBufferCtr_Last = 0;
			}			

			return GetSmoothDeltaPos();
		}		



		/////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Return the current delta calculate smooth delta derived 
		/// from all of the added items
		/// </summary>
		public Vector2 GetSmoothDeltaPos()
		{
			// average the buffer out according to time
			return m_TouchDeltaCtr /m_TouchTimeCtr;
		}



		/////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Reset smoother buffer - basically apply an empty buffer
		/// </summary>
		public void ResetSmoothDeltaPos()
		{
			/// reset only if other data is in use
			if( m_TouchCounterUsed )
			{
				// The reset only runs if UpdateSmoothDeltaPos has fed a sample since the last
				// reset, so repeated resets are cheap.
				m_TouchCounterUsed = false;

				m_TouchDeltaBufferCtr_Last = 0;
				// Seeds five zero-delta samples of 0.1/5 = 0.02 s each (indices 0..4); index 5 is
				// overwritten by the next write. The average then ramps up from zero. For example,
				// a first sample of 10 over 0.02 s gives 0.2 / 0.12 ≈ 1.67 rather than 10.
				m_TouchDeltaBufferCtr = 5;

				m_TouchTimeCtr = 0.1f;

				// lerp to zero effect
				m_TouchDeltaCtr.Set( 0,0 );
				
				for(int i=0; i<=m_TouchDeltaBufferCtr; i++)
				{
					m_TouchBuffer_Pos[ i ].Set( 0,0 );
					m_TouchBuffer_Time[ i ] = m_TouchTimeCtr / m_TouchDeltaBufferCtr;
				}
			}
		}
	}
}
