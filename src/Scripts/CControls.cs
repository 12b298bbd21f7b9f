/*
 * Routes touch, pinch, drag and button callbacks from the input layer into camera, character-move,
 * dialog and menu systems. Nearly every handler first passes a chain of early-return gates (head
 * cam, idle flythrough via ResetLastUserInputTime, dialog, external events, mission text,
 * CanProcessScreenTouches, level readiness, turn state) and only then acts. Input_Touch_Touch
 * records whether a touch began on the active character or on another idle operator,
 * Input_Touch_Drag uses that to show the destination ghost, switch the active character or move
 * the camera, and the release handlers commit the ghost move or perform a level tap. Static fields
 * hold the last input time, gamepad use, a back-press debounce and a drag-in-effect flag that a
 * short coroutine clears after a drag ends.
 */
using System.Collections;
using UnityEngine;

public class CControls : MonoBehaviour, IInputHandler
{
    private const float         ADJUSTROTATION_FACTOR = 0.007f;                    //factor to determine the force with which we apply the drag for head rotation

    public static bool          s_ButtonControlsEnabled         = true;
            
    public bool                 m_DebugMe                       = false;
    /// <summary>
    /// Set in Input_Touch_Touch only when the chosen hit is the active character, the turn waits
    /// for player action and spot selection is off; cleared again on release. While it is true,
    /// drags place the destination ghost instead of moving the camera.
    /// </summary>
    private bool                m_TouchStartedOverActiveChar    = false;
    /// <summary>
    /// Set by Input_Touch_Drag once its UI gates pass and cleared by drag release, so
    /// Input_Touch_Drag can tell the first accepted drag event from later ones.
    /// </summary>
    private bool                m_Dragging                      = false;
    /// <summary>
    /// Screen offset added to the touch position wherever the destination ghost is shown or moved,
    /// so the ghost sits above the finger; Start overwrites y. Example: dpi 320 on a 1280 px wide
    /// screen gives 320/1280*400 = 100 px.
    /// </summary>
    public static Vector2       s_DeviceDragDelta               = new Vector2(0.0f,25.0f);
    private static bool         s_HasUsedGamePad                = false;
    /// <summary>
    /// Time.time of the last input that reached ResetLastUserInputTime, read by
    /// GetTimeSinceLastuserInput.
    /// </summary>
    private static float        s_LastUserInputTime             = 0.0f;
    /// <summary>
    /// Real time of the last accepted PressedBack, used for its 0.5 s debounce.
    /// </summary>
    private static float        s_LastRealTimePressedBack       = 0.0f;
    private static bool         s_DraggingInEffect              = false;        //set to true on Drag(...) and back to false on DragRelease with quick delay
    /// <summary>
    /// Idle operator with AP left that the last touch hit; the next accepted drag makes it the
    /// active character and then clears it. Every touch clears it first.
    /// </summary>
    private     GameObject      m_NonActCharTapped              = null;

    //---------------------------------------init----------------------
    private void    Awake()
    {
        // Adds MogaInput only if absent, so repeated Awake calls on the same object never stack
        // components.
        if(!gameObject.GetComponent<MogaInput>())
        {
            gameObject.AddComponent<MogaInput>();
        }

        RestoreSettings();
    }
    //---------------------------------------
    /// <summary>reset static parameters before level load
    /// </summary>
    public static void  ResetStaticVars()
    {
        // s_LastUserInputTime, s_DeviceDragDelta and s_DraggingInEffect keep their values through
        // this reset.
        s_ButtonControlsEnabled    = true;

        s_HasUsedGamePad = false;
        // A zero timestamp means the next PressedBack only fails the debounce within the first
        // half second after startup.
        s_LastRealTimePressedBack = 0.0f;
    }
    //---------------------------------------
    private void RestoreSettings()
    {
    }
    //---------------------------------------
    private void    Start()
    {
        // Hands this instance to CInput as its IInputHandler.
        CInput.SetInputHandler(this);

        // If Screen.dpi reports 0 the offset becomes 0 and the ghost is placed right at the touch
        // point.
        s_DeviceDragDelta.y = (Screen.dpi / Screen.width) * 400.0f;
    }
    //--------------------------------Input X--------------------------------
    //---------------------------------------
    public void Input_Touch_DragReleased(Vector2 touch_pos)
    {
        // Cleared before any gate, so the next drag counts as new even when this release is
        // swallowed.
        m_Dragging = false;

        // Stamps the input time; if the idle flythrough is running it is stopped and this release
        // is consumed.
        if(!ResetLastUserInputTime())
        {
            return;                                                 //cam flythrough active, no user input allowed
        }

        m_TouchStartedOverActiveChar = false;

        if(!CLevelInit.IsLevelReadyToRun())
        {
            return;                                                 //can't interact while level isn't running
        }

        // Ends the camera drag, hides the rotate buttons and routes through Input_Touch_Release
        // with was_dragging true, so a ghost move or spot selection can be committed but no level
        // tap fires.
        CCameraManager.DragReleased();
        CGUIHUD.FadeRotateCamButtons(false);
        Input_Touch_Release(touch_pos, string.Empty, true);

        // Reached only when all gates above pass; the coroutine started by Input_Touch_DragEndRaw
        // also clears this flag.
        s_DraggingInEffect = false;
    }
    //---------------------------------------
    public void Input_Touch_DragEndRaw()
    {
        // Runs on this MonoBehaviour, so the delayed reset is dropped if the object is disabled or
        // destroyed first.
        StartCoroutine(SetEndDragFlag());
    }
    //---------------------------------------
    /// <summary>sets a flag that we're not dragging anymore if user doesn't start a new drag within a certain period,
    /// prevents floating point value errors
    /// </summary>
    /// <returns></returns>
    private IEnumerator    SetEndDragFlag()
    {
        // A drag that resumes within 0.05 s can set the flag again, although this coroutine still
        // clears it when it wakes.
        yield return new WaitForSeconds(0.05f);

        s_DraggingInEffect = false;
    }
    //---------------------------------------
    public void Input_Touch_DoubleTap(Vector2 screen_touch_pos)
    {
        if(CHeadCam.IsHeadCamActive())
        {
            return;
        }
        if(!ResetLastUserInputTime())
        {
            return;
        }

        // Goes straight to the level tap; only the head cam and flythrough gates apply, not the
        // dialog, turn or UI gates of Input_Touch_Release.
        CLevelTapSolver.ProcessLevelTap(screen_touch_pos);
    }
    //---------------------------------------
    public void Input_Touch_MultiTap()
    {
        // Has no gates; toggles debug stats in any state.
        CDebugStats.ToggleDebugStats();
    }
    //---------------------------------------
    public void Input_Touch_Pinch(float pinch_delta)
    {
        if(CHeadCam.IsHeadCamActive())
        {
            return;
        }
        if(!ResetLastUserInputTime())
        {
            return;
        }

        // On the map camera a pinch changes its elevation; otherwise it zooms the strategy camera
        // with a 10x scale, so a pinch delta of 0.3 zooms by 3.
        if(CCameraManager.IsMapCameraActive())
        {
            CCameraMap.ElevateCam(pinch_delta);
        }
        else
        {
            CCameraManager.ZoomStrategyCamera(10.0f*pinch_delta, false);
        }
    }
    //---------------------------------------
    public void Input_Touch_PinchRelease()
    {
        if(!ResetLastUserInputTime())
        {
            return;
        }
        CCameraManager.StrategyCameraPinchRelease();
    }
    //---------------------------------------
    /// <summary>check if received gui callback from touch panel belongs to current control scheme and process it
    /// </summary>
    /// <param name="butt_name"></param>
    public void Input_Touch_Release(Vector2 touch_pos, string butt_name, bool was_dragging = false)
    {
        if(CHeadCam.IsHeadCamActive())
        {
            // With the head cam on, a release ends the rotation begun in Input_Touch_Touch and
            // carried on by drags; no other action runs.
            CHeadCam.GetActiveHeadCam().FinishRotation();
            return;
        }
        if(!ResetLastUserInputTime())
        {
            return;                                                 //cam flythrough active, no user input allowed
        }

        m_TouchStartedOverActiveChar = false;

        //-ignore while ingame dialog runs--

        if(CGUICharIngameTalk.IsActive())
        {
            return;
        }
        if(CGameEvents.IsExtEventActive())
        {
            return;
        }
        if(CGUIHUD.IsMissionTextVisible())
        {
            return;
        }
        if(!CanProcessScreenTouches())
        {
            return;
        }
                                                
        if(!CLevelInit.IsLevelReadyToRun())
        {
            return;                                                 //can't interact while level isn't running
        }

        // Passes when the state is WAITING_FOR_PLR_ACTION, or when it is PLR_ACTION_UNDERWAY while
        // turn mode is off. Example: PLR_ACTION_UNDERWAY with turn mode on fails both parts and
        // returns.
        if( CTurnManager.GetCurrState()     !=  ETurnState.WAITING_FOR_PLR_ACTION &&
           (CTurnManager.GetCurrState()     !=  ETurnState.PLR_ACTION_UNDERWAY || 
            CTurnManager.IsTurnModeActive()                                       ))
        {
            return;                                                 //actions allowed while waiting for player action, or any control while turn action isn't yet complete
        }

        // A release of the weapon trigger button is ignored here.
        if(butt_name        ==  "WeaponTrigger")
        {
            return;
        }
        
        if(CGUIDatapad.IsDatapadActive())
        {
            return;                                                 //if datapad menu is active, don't do anything else
        }
        CGUICtrlHints.HideCtrlHint();

        //-specific ranged object selection mode--
        if(CLevelSpotSelection.IsActive())
        {
            // With spot selection on, a release either fires the ThrowGrenade event at the current
            // spot or, if that spot is invalid, leaves selection mode; in both cases nothing below
            // runs.
            if(CLevelSpotSelection.IsCurrPosValid())
            {
                CControlEvents.ProcessControlEvents("ThrowGrenade", CLevelSpotSelection.GetParameter(),
                                                 true, CLevelSpotSelection.GetCurrPos(), -1, string.Empty);
            }
            else                                                    //back to initial screen
            {
                CLevelSpotSelection.Deactivate(false);
                CGUICtrlHints.HideCtrlHint();
            }
            
            return;
        }    

        //-move preperations--
        if(CCharDestGhost.GhostActive() && !CCharDestGhost.FirstSceneTapActive())
        {
            if(CCharDestGhost.IsCurrDestValid())
            {
                CCharDestGhost.MoveToCurrDest();
            }
            CCharDestGhost.ShowGhost(false, Vector2.zero, false);
            return;
        }    

        //-perform level tap--
        if (!was_dragging)
        {
            CLevelTapSolver.ProcessLevelTap(touch_pos);
        }
    }
    //---------------------------------------
    public void Input_Touch_HoldRelease(Vector2 touch_pos, string butt_name)
    {
        if(CHeadCam.IsHeadCamActive())
        {
            return;
        }
        if(!ResetLastUserInputTime())
        {
            return;                                                 //cam flythrough active, no user input allowed
        }

        // Runs the full drag-release path, which may return early before hiding the ghost, so the
        // ghost is hidden here as a fallback.
        Input_Touch_DragReleased(touch_pos);

        if(CCharDestGhost.GhostActive())
        {
            CCharDestGhost.ShowGhost(false, Vector2.zero, false);
        }
    }
    //---------------------------------------
    public float Input_Touch_Drag(Vector2 drag_delta, Vector2 touch_pos, Vector2 drag_delta_total)
    {
        // Taken before m_Dragging is set below, so it is true only for the first accepted event of
        // a drag.
        bool    new_drag = !m_Dragging;
        if(CHeadCam.IsHeadCamActive())
        {
            // With the head cam on, the drag only rotates that camera and reports no extra
            // distance.
            CHeadCam.GetActiveHeadCam().Rotate(touch_pos);
            return 0.0f;
        }
        if(!ResetLastUserInputTime())
        {
            return 0.0f;                                            //cam flythrough active, no user input allowed
        }

        if(!CanProcessScreenTouches())
        {
            return 0.0f;
        }

        if(CGUICharIngameTalk.IsActive())
        {
            return 0.0f;
        }

        if(CGameEvents.IsExtEventActive())
        {
            return 0.0f;
        }

        if(CGUIHUD.IsMissionTextVisible())
        {
            return 0.0f;
        }
        
        if(CGUIOptions.IsActive())
        {
            return 0.0f;
        }

        // Set only after the UI gates above, so a drag blocked there leaves the next accepted
        // event still counted as new.
        m_Dragging = true;

        // Map camera drags go on even when the level isn't ready to run.
        if(!CLevelInit.IsLevelReadyToRun() && !CCameraManager.IsMapCameraActive())
        {
            return 0.0f;                                            //can't interact while level isn't running
        }

        //-specific ranged object selection mode--

        if(CLevelSpotSelection.IsActive())
        {
            CLevelSpotSelection.UpdatePos(touch_pos);
            return 0.0f;
        }

        if(CGUIDatapad.AreGamePadControlsVisible())
        {
            return 0.0f;                                            //nothing does happen while game pad controls are shown
        }

        //--perform camera rotation early (don't move cam when drag starts on char/weapon button)
        //by 'rotate' the we actually fade in the rotate camera buttons that 'enable' rotation
        float   rotate_cam_added_drag_dist = 0.0f;
            
        if(CGUIDatapad.IsOptionsPanelVisible())
        {
            return 0.0f;
        }

        //-dpad handling--
        if(CGUIDatapad.IsDatapadActive())
        {
            rotate_cam_added_drag_dist = 15.0f;

            CCameraMap.MoveCam(drag_delta);

            return rotate_cam_added_drag_dist;
        }

        // A drag begun on the active character opens the destination ghost at the offset touch
        // position.
        if(m_TouchStartedOverActiveChar && !CCharDestGhost.GhostActive())
        {
            CCharDestGhost.ShowGhost(true, touch_pos + s_DeviceDragDelta, false);               //start drag operation
        }
        if(m_NonActCharTapped && !CCharDestGhost.GhostActive())
        {
            // Switching operators is allowed only while the turn waits for player action;
            // otherwise the pending operator is dropped.
            if(CTurnManager.GetCurrState() != ETurnState.WAITING_FOR_PLR_ACTION)
            {
                m_NonActCharTapped = null;
                return 0.0f;
            }
            CCharacterManager.SetActiveChar(m_NonActCharTapped, true);      //start drag operation
            CCharDestGhost.ShowGhost(true, touch_pos + s_DeviceDragDelta, false);
            m_NonActCharTapped  =   null;
            return 0.0f;
        }

        //-process move prep / camera control--
        if(CCharDestGhost.GhostActive())
        {
            // Outside the first-scene-tap phase the ghost follows the finger; during that phase it
            // is hidden and the drag falls through to camera movement.
            if(!CCharDestGhost.FirstSceneTapActive())
            {
                CCharDestGhost.UpdateGhostPos(touch_pos + s_DeviceDragDelta, false, false, false);
                return 0.0f;
            }
            else
            {
                CCharDestGhost.ShowGhost(false, Vector2.zero, false);
            }
        }

        // The camera moves only if the touch didn't begin on the active character; the rotate
        // buttons fade in once per drag, on its first accepted event.
        if(!m_TouchStartedOverActiveChar)
        {
            rotate_cam_added_drag_dist = 5.0f;
            CCameraManager.MoveStrategyCamera(drag_delta);

            if(new_drag)                                            //cam adjustment done, fade in rotation buttons
            {
                CGUIHUD.FadeRotateCamButtons(true);
            }
        }

        return rotate_cam_added_drag_dist;
    }
    //---------------------------------------
    public void Input_Touch_Hold(Vector2 touch_pos, string butt_name)
    {
    }
    //---------------------------------------
    public void Input_Touch_Touch(Vector2 touch_pos, string butt_name)
    {
        bool    tap_over_active_char    = false;
        m_NonActCharTapped              = null;
            
        if(CHeadCam.IsHeadCamActive())
        {
            // With the head cam on, a touch begins its rotation and nothing else.
            CHeadCam.GetActiveHeadCam().StartRotation(touch_pos);
            return;
        }

        if(CGameEvents.IsExtEventActive())
        {
            return;
        }

        if(CGUIHUD.IsMissionTextVisible())
        {
            return;
        }

        if(!CanProcessScreenTouches())
        {
            return;
        }

        if(!CLevelInit.IsLevelReadyToRun())
        {
            return;                                                 //abort if level isn't inited (probably not enough clearance when ingamedialog is displayed)
        }

        //-allow to click through ingamedialog--
        if(CGUICharIngameTalk.IsActive())
        {
            // A touch while the in-game dialog shows advances it to the next node.
            CGUICharIngameTalk.ForceNextDialogNode();
            return;
        }

        m_TouchStartedOverActiveChar = false;

        // Character capsules leave trigger mode only for the raycast and are restored right after
        // it, so later physics sees them as triggers again.
        CCharacter.ToggleCharsCapsuleIsTrigger(false);
        RaycastHit[] ray_hits  = CLevelTapSolver.GetTappedLevelObjects(touch_pos);
        CCharacter.ToggleCharsCapsuleIsTrigger(true);

        float       mindist = float.MaxValue;
        int         hitidx  = -1;
        bool        iscompsurf;
        bool        temp    = false;
        // Picks one hit: a character replaces a non-character best at any distance, a
        // non-character replaces the best only if closer, and a character never replaces a
        // character best. Example: wall at 5 then character at 10 gives the character, index 1.
        for(int i=0; i<ray_hits.Length; ++i)
        {
            iscompsurf = ray_hits[i].collider.GetComponent<CCharacter>() != null ? true : false;
            if(!temp && iscompsurf || ray_hits[i].distance < mindist && (!iscompsurf || !temp))
            {
                temp = iscompsurf;
                hitidx = i;
                mindist = ray_hits[i].distance;
            }
        }
        // hitidx stays -1 when the raycast hit nothing, and then neither the active nor another
        // character counts as tapped.
        if(hitidx != -1 && ray_hits[hitidx].collider != null)
        {
            if(ray_hits[hitidx].collider.gameObject == CCharacterManager.GetActiveCharGO())
            {
                tap_over_active_char = true;
            }
            else
            {
                CCharacter  topchar = ray_hits[hitidx].collider.gameObject.GetComponent<CCharacter>();

                // Only an idle operator with more than 0 AP is kept as a switch candidate; the
                // switch itself waits for a drag.
                if(topchar && topchar.GetCharType() == ECharType.OPERATOR && topchar.GetCurrState() ==  ECharStates.IDLE)
                {
                    if(topchar.GetCharDataComponent().GetCurrAP() > 0)
                    {
                        m_NonActCharTapped = ray_hits[hitidx].collider.gameObject;
                        //prepare way operator change, actual update occures when initial touch is simultaneously repeated as a drag
                    }
                }
            }
        }

        // The touch-over-active-character flag is set only outside spot selection and only while
        // waiting for player action; with spot selection on, the touch sets the start position.
        if(!CLevelSpotSelection.IsActive())
        {
            if(CTurnManager.GetCurrState()      ==  ETurnState.WAITING_FOR_PLR_ACTION)  //allow op char movement only while waiting for player input
            {
                if(tap_over_active_char)
                {   
                    m_TouchStartedOverActiveChar    = true;
                }
            }
        }
        else //spot selection is active
        {
            CLevelSpotSelection.UpdatePos(touch_pos);//update start position
        }
    }
    //---------------------------------------
    public void Input_Button_Debug(KeyCode keycode)
    {
        // Refreshes the operator at index 1 whatever key code arrives.
        CCharacterCreator.RefreshExistingChar(CCharacterManager.GetOperatorForIdx(1).gameObject,false);
    }
    //---------------------------------------
    public void Input_Button_Back()
    {
        // Back quits the application only while the in-game menu is active.
        if(CGUIIngameMenu.IsInGameMenuActive())
        {
            Application.Quit();
        }
    }
    //---------------------------------------
    public void Input_Button_Menu()
    {
        // The menu button only stamps input time and stops a running flythrough.
        if(!ResetLastUserInputTime())
        {
            return;
        }

    }
    //---------------------------------------
    public void Input_Touch_DoubleTouch()
    {
        if (CHeadCam.IsHeadCamActive())
        {
            return;
        }
        if (!ResetLastUserInputTime())
        {
            return;
        }
        if (!CLevelInit.IsLevelReadyToRun())
        {
            return;
        }
        if (!CanProcessScreenTouches())
        {
            return;
        }
        if (CGameEvents.IsExtEventActive())
        {
            return;
        }
        if (CGUIHUD.IsMissionTextVisible())
        {
            return;
        }
        // A double touch while a spot is being picked hides the info text and leaves grenade spot
        // mode.
        if(CLevelTapSolver.GettingSpotActive())
        {
            CGUIGame.ToggleInfoText(false, EInfoTextType.NONE);
            CLevelTapSolver.ToggleGetSpotMode(false, ESelectSpotMode.GRENADE);
        }
    }
    //------------------------------external statics---------------------------------
    public static void  SetHasUsedGamePad(bool val)
    {
        s_HasUsedGamePad = val;
    }
    //---------------------------------------
    public static bool  HasUsedGamePad()
    {
        return s_HasUsedGamePad;
    }
    //---------------------------------------
    public static bool  ResetLastUserInputTime()
    {
        // Stamped before the flythrough check, so even a swallowed input restarts the idle timer.
        s_LastUserInputTime = Time.time;

        if(CCameraIdleFlyThru.IsActive())                           //disable flythrough on user input
        {
            CCameraIdleFlyThru.EnableCam(false);
            return false;                                           //operations ignored while cam flythrough active
        }

        return true;
    }
    //---------------------------------------
    public static void PressedBack(bool initedByBButton = false)
    {
        // Debounce on unscaled real time, so a paused Time.timeScale doesn't affect it. Example:
        // presses at 10.0, 10.3 and 10.6 s; the second is ignored and the third accepted.
        if (Time.realtimeSinceStartup - s_LastRealTimePressedBack < 0.5f)
        {
            return;
        }
        s_LastRealTimePressedBack = Time.realtimeSinceStartup;

        // In the starter scene nothing else in this chain runs; only the main menu state reacts,
        // quitting unless the press came from the B button.
        if (Application.loadedLevelName.Contains("Scene_Starter"))
        {  //simulate choose exit that will quit the app (prevent it in main menu)
            if (CGUIMainMenu.GetMenuState() == CGUIMainMenu.EMenuState.MAIN_MENU)
            {
                if (!initedByBButton)
                {
                    Application.Quit();
                }
                return; 
            }
        }
        else if(CGUIArmory.armoryActive)
        {
            // Back is applied by finding the screen's exit button by hierarchy path and sending it
            // OnClick, as if it were tapped; if the path finds nothing, the press does nothing.
            GameObject go = GameObject.Find("_GUIEquip/2D Camera/AnchorTop/PanelArmory/BottomPart/ButtonExit");
            if(go)
            {
                go.SendMessage("OnClick");
            }
            return;
        }
        else if (CGUIEquipScreen.IsEquipScreenActive())
        {
            GameObject go = GameObject.Find("_GUIEquip/2D Camera/Panel/Panel2/ButtonExit");
            if (go && go.activeInHierarchy)
            {
                go.SendMessage("OnClick");
            }
            return;
        }
        else if(CHeadCam.IsHeadCamActive())
        {
            CHeadCam.Hide();
            return;
        }
        else if (CGameEvents.IsExtEventActive())
        {
            return;
        }
        else if (CGUICharIngameTalk.IsActive())
        {
            CGUICharIngameTalk.ForceNextDialogNode();
        }
        else if(CGUIHUD.IsMissionTextVisible())
        {
            GameObject go = GameObject.Find("_GUIHUD/GUICamera/Anchor/Panel HUD/Anchor Middle/MissionTextPanel/ButtonContinue");
            if (go)
            {
                go.SendMessage("OnClick");
            }
            return;
        }
        else if (CGUIDatapad.IsControlsPanelVisible())
        {
            GameObject.Find("_GUIDatapad/Camera/AnchorCenter/Panel Controls/ButtonExit").SendMessage("OnClick");
        }
        else if (CGUIDatapad.IsBasicControlsPanelVisible())
        {
            GameObject.Find("_GUIDatapad/Camera/AnchorCenter/Panel Basics/ButtonExit").SendMessage("OnClick");
        }
        else if (CGUIDatapad.IsDatapadActive() && CGUIDatapad.AreGamePadControlsVisible())
        {
            GameObject.Find("_GUIDatapad/Camera/AnchorCenter/GamePadControlsParent/ButtonExit").SendMessage("OnClick");
        }
        else if (CGUIDatapad.IsDatapadActive() && CGUIDatapad.AreKeyboardControlsVisible())
        {
            GameObject.Find("_GUIDatapad/Camera/AnchorCenter/KeyboardControlsParent/ButtonExit").SendMessage("OnClick");
        }
        else if (CGUIOptions.IsActive())
        {
            // The audio sub-panel back button is looked up only in playable levels; elsewhere go
            // stays null and the press does nothing.
            if(CGUIOptions.audioControlsShown)
            {
                GameObject go = null;
                if (CLevelInit.IsPlayableLvl())
                {
                    go = GameObject.Find("_GUIDatapad/Camera/AnchorCenter/Panel Options/OptionsContent/AudioOptions/ButtonBack");
                }
                if (go)
                {
                    go.SendMessage("OnClick");
                }
            }
            else
            {
                CGUIOptions.CloseOptions();
                CGUIDatapad.ShowOptions(false);
            }
            return;
        }
        else if(CGUIDatapad.IsDatapadActive())
        {
            GameObject go = GameObject.Find("_GUIDatapad/Camera/AnchorCenterObj/ButtonExit");
            if (go)
            {
                go.SendMessage("OnClick");
            }
        }
        else if(CharacterInteractSelection.IsActive())
        {
            CharacterInteractSelection.EndSelection();
        }
        else if(CGUIOptions.IsActive())
        {
            CGUIOptions.CloseOptions();
        }
        else if(CLevelSpotSelection.IsActive())
        {
            CGUICtrlHints.HideCtrlHint();
            CLevelSpotSelection.Deactivate(false);
        }
        else if(CCharDestGhost.GhostActive())
        {
            CCharDestGhost.ShowGhost(false, Vector2.zero, false);
        }
        else if(CGUIEnemyPanel.IsPanelVisible())
        {
            CGUIEnemyPanel.ToggleEnemyCharPanel(false, null, true);
            CCharacterManager.SetSelectedEnemy(null, false);
        }
        else if(CGUIActCharPanel.IsPanelVisible())
        {
            CGUIActCharPanel.ToggleActiveCharPanel(false, (int)EGUIPanelButtonType.BIN_DISCARD);
        }
        else
        {
            // Fallback when no screen is open: opens the datapad, but not for a B-button press.
            if(!CGUIDatapad.IsDatapadActive() && !initedByBButton)
            {
                CGUIDatapad.EnableDatapad(true, false, true);
            }
        }
    }
    //---------------------------------------
    public static bool  GetIgnoreNGUITouch()
    {
        // Always returns false.
        return false;
    }
    //-------------------------------general purpose inquiries---------------------------
    public static bool CanProcessScreenTouches()
    {
        // Head cam, mission text, an interrupted turn and cutscenes block touches even while the
        // datapad is open.
        if(CHeadCam.IsHeadCamActive())  return false;

        if(CGUIHUD.IsMissionTextVisible()) return false;

        if(CTurnManager.IsTurnInterrupted())    return false;

        if(CCutscenesManager.IsCutsceneModeActive())    return false;

        // An open datapad allows touches before the menu, equip, spectate, flythrough and
        // enemy-turn checks below are reached.
        if(CGUIDatapad.IsDatapadActive())   return true;
        
        if(CGUIIngameMenu.IsInGameMenuActive() || CGUIEquipScreen.IsEquipScreenActive() || CCameraSpectate.IsActive() || CCameraIdleFlyThru.IsActive() || CTurnManager.GetCurrState() == ETurnState.ENM_ACTION_UNDERWAY)
        {
            return false;
        }

        return true;
    }
    //---------------------------------------
    public static float GetTimeSinceLastuserInput()
    {
        // Seconds of game time since ResetLastUserInputTime last ran; 0 at the same frame.
        return Time.time - s_LastUserInputTime;
    }

    // ignore these guys
    public void Input_Touch_DoubleTapRelease(Vector2 touch_pos) {}
    public void Input_Touch_DoubleDragRelease() {}
    public void Input_Touch_DoubleDrag(Vector2 drag_delta) {}
    public void Input_Touch_ShortTapRelease(Vector2 touch_pos) {}

    /// <summary>
    /// Gives other code read and write access to the drag-in-effect flag.
    /// </summary>
    public static bool draggingInEffect
    {
        get { return s_DraggingInEffect; }
        set { s_DraggingInEffect = value; }
    }
}
