/*
 * Central in-game GUI controller. Awake registers one instance, and nearly every static method
 * reaches the HUD widgets through s_Instance, so they need Awake to have run and fail after
 * ResetStaticVars. Start launches Init, which resets the panels and sets s_GameGUIInitDone. On
 * playable levels Init then restores the debug-conditions preference, waits until characters are
 * stored and sizes the UI by physical screen width. CreateGUI separately replaces the datapad,
 * POI, HUD, interaction and equipment GUI objects with fresh prefab copies.
 */
using System.Collections;
using UnityEngine;

public class CGUIGame : MonoBehaviour
{
    /// <summary>
    /// Bounds for UIRoot.manualHeight in SetGUISize, reached at screen widths of 3 and 8 inches.
    /// </summary>
    const int GUI_SIZE_MAX = 750;
    const int GUI_SIZE_MIN = 650;
    
    public bool m_ShowTutorialOnStart;

    public GameObject m_GUICamGO;
    public Camera m_GUICam;
    
    public GameObject m_DebugMenuPanel;
    public GameObject m_MouseCatcherPanel;

    public GameObject m_HUDPanel;
    public GameObject m_MissionEndPanel;
    public GameObject m_MenuButton;
    public GameObject m_HintButton;
    public GameObject m_MenuCloseButton;

    public GameObject m_FPSPanel;
    public UISprite m_FPSCross1;
    public UISprite m_FPSCross2;
    public UISprite m_FPSCross3;
    public UISprite m_FPSCross4;

    public GameObject m_PausedActionButton;
    public GameObject m_CharPortrait;
    public GameObject m_CharPortraitName;
    public GameObject m_ActiveItemButton;
    public GameObject m_ActiveItemImage;

    public GameObject m_StoredActionName;

    public GameObject m_StoredActionIcon;

    public GameObject m_HUDMessageBottom;

    public GameObject m_CharAggrModeIcon;
    public GameObject m_TacticPauseButton;

    public UILabel m_DbgConditionsLbl;

    public UILabel m_AmmoCountText;

    public UILabel m_TypedOutLocationText;

    public UILabel m_MissionHeadline;
    public UILabel m_MissionReason;
    public UILabel m_MissionQuickStats;

    public GameObject m_MissionFailStatsButt;
    public GameObject m_MissionFailMM;
    public GameObject m_MissionFailRestart;

    public GameObject m_MissionOKStatsButt;
    public GameObject m_MissionOKMM;
    public GameObject m_MissionOKRestart;
    public GameObject m_MissionOKNext;

    public GameObject m_InGameMenu;

    public GameObject m_PortraitButton;
    public GameObject[] m_CharModeButtons = new GameObject[3];
    public GameObject[] m_BasicButtons = new GameObject[4];

    public GameObject[] m_IntItemButtons = new GameObject[4];
    public UILabel[] m_IntItemCountLabels = new UILabel[4];

    public UIFilledSprite[] m_TeamButtonsBloodTiles = new UIFilledSprite[4];
    public UIFilledSprite[] m_TeamButtonsDeathTiles = new UIFilledSprite[4];

    public GameObject m_StoringEventGO = null;
    public UILabel m_StoringEventLabel = null;
    public GameObject m_RunStoredEventsButton = null;

    public GameObject m_FireButton = null;
    public GameObject m_ReloadButton = null;

    public UILabel m_ActiveItemCountLabel = null;

    public bool m_InventoryShown = false;
    
    static bool s_GameHUDInitDone = false;
    static bool s_GameGUIInitDone = false;
    
    /// <summary>
    /// Static, shared across instances, and read by SetHUDButtonsClickable.
    /// </summary>
    static GameObject[] m_TeamButtons = new GameObject[4];
    /// <summary>
    /// Reused hit buffer for CheckElement.
    /// </summary>
    static RaycastHit m_Hit = new RaycastHit();
    public static CGUIGame s_Instance;

	int m_ShowBottomMessageCorThreadIdx = 0;
	
	public static void CreateGUI()
	{
		if( !CLevelInit.IsPlayableLvl() )
			return;

		// Each block removes an existing object found by name and creates a new one from a prefab.
		// Unity's Destroy takes effect at the end of the frame, so the old and new objects coexist
		// until then.
		GameObject go = GameObject.Find( "_GUIIntel" );
		if ( go != null )
			Destroy( go );

		go = CTools.CreateGOFromRes( "Prefabs/GUI/CGUIDatapad", "_GUIDatapad", string.Empty );
		// Each created GUI root is moved to y -5000, away from the world origin.
		go.transform.position = new Vector3(0,-5000,0);

        go = GameObject.Find( "_GUIPOIs" );
		if ( go != null )
			Destroy( go );

		go = CTools.CreateGOFromRes( "Prefabs/GUI/GUIPOIs", "_GUIPOIs", string.Empty );
		go.transform.position = new Vector3(0,-5000,0);

		go = GameObject.Find( "_GUIHUD" );
		if ( go != null )
			Destroy( go );

		go = CTools.CreateGOFromRes( "Prefabs/GUI/GUIHUD", "_GUIHUD", string.Empty );
		go.transform.position = new Vector3(0,-5000,0);

		go = GameObject.Find( "_GUICharInteractPanel" );
		if ( go != null )
			Destroy( go );

		go = CTools.CreateGOFromRes( "Prefabs/GUI/GUICharInteractPanels", "_GUICharInteractPanel", string.Empty );
		go.transform.position = new Vector3(0,-5000,0);


		go = GameObject.Find( "_GUIEquip" );
		if ( go != null )
			Destroy( go );

		go = CTools.CreateGOFromRes( "Prefabs/GUI/GUIEquipMenu", "_GUIEquip", string.Empty );
		// The equipment menu alone also gets z -1.
		go.transform.position = new Vector3(0,-5000,-1);
	}
	
    // ---------------- MISSION END GUI -----------------
    public static void ToggleMissionEndPanel( bool enable )
    {
        // Enabling freezes game time; disabling leaves Time.timeScale as it is.
        s_Instance.m_MissionEndPanel.SetActive( enable );
        if (enable )
            Time.timeScale = 0;
    }

    public static void SetMissionPanelValues( EMissionDoneResult result )
    {
        bool fail = false;

		CText.RefreshLabelTexts();
		
		// Only FAIL_OPERATOR_KILLED counts as a failure; every other result shows the success
		// buttons.
		switch (result)
		{
			case EMissionDoneResult.FAIL_OPERATOR_KILLED:
				fail = true;
				break;
			case EMissionDoneResult.WON_OPERATORS_REACHED_EXIT_ZONE:
				fail = false;
				break;
			default:
				fail = false;
				break;
		}

        s_Instance.m_MissionFailStatsButt.SetActive( fail );
        s_Instance.m_MissionFailMM.SetActive( fail );
        s_Instance.m_MissionFailRestart.SetActive( fail );

        s_Instance.m_MissionOKStatsButt.SetActive( fail == false );
        s_Instance.m_MissionOKMM.SetActive( fail == false );
        s_Instance.m_MissionOKRestart.SetActive( fail == false );
        // Next is offered only on success with a CTransLevelData instance. Restart is centred at x
        // 0 when shown alone and moved to x -83 when it sits beside Next.
        if ( fail == false && CTransLevelData.s_Instance != null )
        {
	        if( CLevelInit.GetCurrLevelIdx() == -1 || CLevelInit.GetCurrLevelIdx() == 3 ) // free mode, no next mission
	        {
		        s_Instance.m_MissionOKNext.SetActive( false );
		        s_Instance.m_MissionOKRestart.transform.localPosition = new Vector3( 0, s_Instance.m_MissionOKRestart.transform.localPosition.y,s_Instance.m_MissionOKRestart.transform.localPosition.z );
	        }
	        else
	        {
		        s_Instance.m_MissionOKRestart.transform.localPosition = new Vector3( -83, s_Instance.m_MissionOKRestart.transform.localPosition.y,s_Instance.m_MissionOKRestart.transform.localPosition.z );
                s_Instance.m_MissionOKNext.SetActive( true );
	        }
        }
        else
	        s_Instance.m_MissionOKNext.SetActive( false );
    }

    // the whole gui
    static void ToggleGUIComplete( bool enable )
    {
        s_Instance.gameObject.SetActive( enable );
    }

    public static void ToggleHUDPanel( bool enable )
    {
        // Only the UIPanel component is toggled, not its object. The active item, fire and reload
        // widgets are hidden whichever way enable goes.
        s_Instance.m_HUDPanel.GetComponent<UIPanel>().enabled = enable;
        s_Instance.m_ActiveItemButton.SetActive( false );
		s_Instance.m_ActiveItemCountLabel.gameObject.SetActive( false );
        s_Instance.m_ActiveItemImage.gameObject.SetActive( false );
        
        s_Instance.m_FireButton.SetActive( false );
        s_Instance.m_ReloadButton.SetActive( false );
        
    }

    public static void ResetStaticVars()
    {
        s_GameHUDInitDone = false;
        s_GameGUIInitDone = false;
        s_Instance = null;
    }
    
    void ToggleHUDCam( bool enable )
    {
        s_Instance.m_GUICam.gameObject.SetActive( enable );
    }
    
    void Awake()
    {
        s_Instance = this;
    }

    // Use this for initialization
    void Start( )
    {
        // Clears any coroutine on this component before starting Init.
        StopAllCoroutines( );
        StartCoroutine( Init() );
    }

    IEnumerator Init()
    {
        // These static calls go through s_Instance, which Awake has already set.
        ToggleGUIComplete( true );
        ToggleHUDCam( true );
        ToggleInfoText( false, EInfoTextType.NONE );
        ShowFPSButtons( false );
        ToggleMissionEndPanel( false );
        ToggleHintButton( false );
        s_GameGUIInitDone = true;

        // Non-playable levels keep the HUD hidden and skip sizing.
        if( CLevelInit.IsPlayableLvl() == false )
        {
            m_HUDPanel.SetActive( false );
            yield break;
        }

        CGUIHUD.EnableConditionsList( CTools.RestoreBool("Prefs_DbgCondsShown", false, string.Empty) );
        
        // Polls once per physics step until the character manager reports its characters stored;
        // only then is the UI sized.
        while( CCharacterManager.s_CharactersStored == false )
            yield return new WaitForFixedUpdate();

        SetGUISize();
    }

    public static void ToggleHintButton( bool state )
    {
        s_Instance.m_HintButton.SetActive( state );
    }

    public static void InitHUD()
    {
        // Runs once until ResetStaticVars clears the flag.
        if( s_GameHUDInitDone )
            return;

        s_GameHUDInitDone = true;
        EnableFPSPanel( false );
        ResetCamera();
    }

    private void SetGUISize()
    {
	    float screenSizeInInch;
	    // Screen.dpi is 0 when the device doesn't report it, so a base DPI is used instead.
	    if(UnityEngine.Screen.dpi == 0)
		    screenSizeInInch = Screen.width / CLevelInit.GetBaseDeviceDPI();
	    else
		    screenSizeInInch = Screen.width / UnityEngine.Screen.dpi; // X dpi
    
	    Debug.Log("Screen inches: " + screenSizeInInch);
	    // Maps a width of 3 in to 0 and 8 in to 1, without clamping. Example: 1920 px at 320 dpi
	    // is 6 in, so fac is 0.6 and the height 650 + 100 × 0.6 = 710; a 10 in screen gives 790.
	    float fac = ( screenSizeInInch - 3.0f) / (8.0f - 3.0f); // 3 zacatek fustu  8velkej fust
	    UIRoot gui = gameObject.GetComponent<UIRoot>();
	    gui.manualHeight = (int)(GUI_SIZE_MIN + (GUI_SIZE_MAX-GUI_SIZE_MIN)*fac);
    }
    
    public static void ToggleCamera(bool enabled)
    {
        s_Instance.m_GUICam.enabled = enabled;
    }

    public static bool CondListShown()
    {
        return s_Instance.m_DbgConditionsLbl.enabled;
    }

    public static void RefreshDbgCondList()
    {
    }

    public static void SetHUDButtonsClickable(bool state)
    {
        // With colliders off, UICamera raycasts no longer hit these buttons, so they stay visible
        // but can't be clicked.
        s_Instance.m_PortraitButton.collider.enabled = state;

        for (int i = 0; i < 4; ++i)
        {
            s_Instance.m_BasicButtons[i].collider.enabled = state;
            m_TeamButtons[i].collider.enabled = state;
        }
    }
    
    public static bool IsInventoryVisible()
    {
        return s_Instance.m_InventoryShown;
    }
    
    public static void ToggleInfoText( bool show, EInfoTextType type = EInfoTextType.NONE )
    {
        if( show )
        {
	        // Text is set only when showing and only for these three types; any other type shows
	        // whatever text the label last held.
	        if ( type == EInfoTextType.STORING_EVENT )
				s_Instance.m_StoringEventLabel.text = string.Format( CText.GetText( "HUDMSGS_STORING_ACTIVE" ), CCharacterManager.GetActiveCharNameColored() );
	        else
            if( type == EInfoTextType.SELECT_AMONG_CHARS )
                s_Instance.m_StoringEventLabel.text = CText.GetText( "INGAME_HINT_CHAR_SELECT" );
            else
            if( type == EInfoTextType.SETTING_GRENADE_TARGET )
	            s_Instance.m_StoringEventLabel.text = CText.GetText("INGAME_HINT_GRENADE_THROW");
        }

        s_Instance.m_StoringEventGO.SetActive( show );
    }
    
    public static void SetInvItemBitmap( int item_idx, string bitmap_name )
    {
        CTools.ChangeButtonIconTexture( s_Instance.m_IntItemButtons[item_idx], bitmap_name ); 
    }

    public static void ResetCamera()
    {
        // Disabling and re-enabling the camera component in one call makes it run its disable and
        // enable handling again.
        ToggleCamera( false );
        ToggleCamera( true );
    }
    
    public static void SetFPSCrossDispersion( float dist )
    {
        // Places the four crosshair parts dist units above, right, below and left of the centre;
        // dist 10 gives (0,10), (10,0), (0,-10) and (-10,0).
        s_Instance.m_FPSCross1.transform.localPosition = new Vector3( 0, dist, 0 );
        s_Instance.m_FPSCross2.transform.localPosition = new Vector3( dist, 0, 0 );
        s_Instance.m_FPSCross3.transform.localPosition = new Vector3( 0, -dist, 0 );
        s_Instance.m_FPSCross4.transform.localPosition = new Vector3( -dist, 0, 0 );
    }
    
    public static void SetFPSCrossColor( Color clr )
    {
        s_Instance.m_FPSCross1.color = clr;
        s_Instance.m_FPSCross2.color = clr;
        s_Instance.m_FPSCross3.color = clr;
        s_Instance.m_FPSCross4.color = clr;
    }

    public static void EnableFPSPanel( bool state )
    {
        s_Instance.m_FPSPanel.SetActive( state );
    }

    public static void ToggleCharModeButtons( bool show )
    {
    }

    /// <summary>
    /// True once Init has run the part before its first yield.
    /// </summary>
    public static bool IsGameGUIInited()
    {
        return s_GameGUIInitDone;
    }

    static void RefreshActiveCharPortrait( bool hide = false )
    {
        int char_idx = CCharacterManager.GetActiveCharIdx();

        // hide clears the portrait texture. Otherwise the texture changes only when a character is
        // active; an index of -1 leaves the current portrait.
        if( hide )
            CTools.ChangeSpriteTexture( s_Instance.m_CharPortrait, string.Empty );
        else
        if( char_idx != -1 )
            CTools.ChangeSpriteTexture( s_Instance.m_CharPortrait, CCharacterManager.GetPortraitBitmapNameForIdx( char_idx ) );
    }

    public static void AdjustDeathTile( bool enable, int tile_idx, float val )
    {
        // tile_idx indexes arrays created with four slots; val is the fill fraction.
        s_Instance.m_TeamButtonsDeathTiles[tile_idx].enabled = enable;
        s_Instance.m_TeamButtonsDeathTiles[tile_idx].fillAmount = val;
    }

    public static void AdjustBloodTile( bool enable, int tile_idx, float val )
    {
        s_Instance.m_TeamButtonsBloodTiles[tile_idx].enabled = enable;
        s_Instance.m_TeamButtonsBloodTiles[tile_idx].fillAmount = val;
    }
    
    public static void RefreshAmmoCount()
    {
	    if( CCharacterManager.GetActiveChar() == null )
		    return;

        CCharWeaponManager wm = CCharacterManager.GetActiveChar().GetWeaponManagerComponent();
        // The left operand is already a string, so '/' is appended as a character, giving e.g.
        // "12/30".
        s_Instance.m_AmmoCountText.text = string.Empty + wm.GetAmmoCount() + '/' + wm.GetAmmoMaxCount();
    }

    public static void ClearOperatorsStoredActionLabels()
    {
    }

    public static void ShowFPSButtons( bool show )
    {
        s_Instance.m_FireButton.SetActive( show );
        s_Instance.m_ReloadButton.SetActive( show );
    }

    public static string GetBasicColorButtonName( int char_idx, bool is_active_char, bool has_stored_action = false )
    {
        string outName = string.Empty;

        // Indices 0 to 3 map to colour names. Any other index gives an empty base, so with a
        // stored action the result is just "Action".
        switch( char_idx )
        {
            case 0: outName = "CharRed"; break;
            case 1: outName = "CharGreen"; break;
            case 2: outName = "CharBlue"; break;
            case 3: outName = "CharYellow"; break;
        }

        if( has_stored_action )
            outName = outName + "Action";

        return outName;

    }

    public static EGUIElement CheckElement( Vector2 pos, out string el_name )
    {
        el_name = string.Empty;

        // A hit on the collider named "WeaponTrigger" reports a fall-through button, and any other
        // hit a plain button. No hit returns None with an empty name.
        if( UICamera.Raycast( pos, out m_Hit ) )
        {
            el_name = m_Hit.collider.gameObject.name;
            if( el_name == "WeaponTrigger" )
            {
                return EGUIElement.FallthroughButton;
            }
            else
            {
                return EGUIElement.Button;
            }
        }
        
        return EGUIElement.None;

    }

    public static void ToggleTypeOutLocationText( bool state, string text = "", bool fade_when_done = false, float show_time = 0, float typing_delay = 0 )
    {
        // Hiding only disables the label; the text and timing arguments are ignored then.
        if( state )
        {
            s_Instance.m_TypedOutLocationText.enabled = true;
            CText.SetTypedOutLabel( s_Instance.m_TypedOutLocationText, text, fade_when_done, show_time, typing_delay );
        }
        else
            s_Instance.m_TypedOutLocationText.enabled = false;
    }
}
