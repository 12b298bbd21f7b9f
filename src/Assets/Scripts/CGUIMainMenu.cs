/*
 * Runs the main menu scene as a single MonoBehaviour whose static s_Instance lets other menu
 * scripts reach it through static wrappers such as PressedBackS, RefreshStats and the volume
 * methods. Awake reconciles unlock state, restores saved volume and input preferences and starts
 * the ambient audio. The Start coroutine waits until CLevelInit reports stored data restored, then
 * fades in the screen, starts the music ramps and builds labels and button navigation. Update
 * polls screen inversion, cheats, gamepad and MOGA connection, credits input and the back keys
 * every frame, and PressedBack turns a back press into an OnClick on the back button of the panel
 * recorded in m_MenuState. Campaign missions, saved games and generated missions all end in
 * LoadGame, which stores the target in CTransLevelData and loads the Scene_Loader scene.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

public class CGUIMainMenu : MonoBehaviour
{
    /// <summary>
    /// Static, so it keeps its value when the scene is reloaded within one run. Start reads it to
    /// choose between the first-launch intro (camera animation, music starting low and ramping up,
    /// main panel after 3 s) and the quicker return path (panel after 0.5 s), then sets it true.
    /// </summary>
    private static bool s_MainMenuStartedBefore = false;

    public bool DebugSkipInitAnim = false;


    /// <summary>
    /// Activated by EnableContinueButton only when CLoadGame reports a saved game. Its UIButtonKeys
    /// links are rewired there and in ToogleVersionSpecificsButtons, which reads its
    /// activeInHierarchy and so has to run afterwards.
    /// </summary>
    public GameObject m_ContinueGameButton;

    public UILabel m_CurrCampaignDesc;

    /// <summary>
    /// Mouse position from the previous frame while the cursor is hidden. Update compares against
    /// it so that the cursor reappears only after the mouse has actually moved.
    /// </summary>
    private Vector3 m_LastMousePos = Vector3.zero;

    /// <summary>
    /// Enabled at the start of Start to cover the scene while stored data loads, then tweened to
    /// Color.clear over 0.5 s to reveal the menu.
    /// </summary>
    public UISprite m_Foreground;

    /// <summary>
    /// Button slots for the mission list. RefreshMissionScreen hides every slot and then shows the
    /// first m_CampaignsMissionCount[campaign] of them, so the array needs at least as many entries
    /// as the largest count.
    /// </summary>
    public GameObject[] m_MissionButtons = new GameObject[5];

    /// <summary>
    /// Mission count per campaign index, read by RefreshMissionScreen. With these defaults campaign
    /// 0 shows 2 buttons, campaign 1 shows 5 and campaign 2 shows none; Inspector values replace
    /// them.
    /// </summary>
    public int[] m_CampaignsMissionCount = new int[] { 2, 5, 0 };
    /// <summary>
    /// Indexed by campaign number in FocusCampaingMenu, which passes the same index to
    /// CLevelUnlocking.GetCampaignUnlockState. Null entries are skipped there.
    /// </summary>
    public GameObject[] m_CampaignButtons = new GameObject[5];

    /// <summary>
    /// Indexed by soldier index in ToggleSoldierImage, so it pairs with the four-entry
    /// m_InternalTeamNames.
    /// </summary>
    public GameObject[] m_SoldierImages = new GameObject[4];

    /// <summary>
    /// Current soldier, 0 to 3, indexing m_InternalTeamNames and the RefreshCurrSoldier switch. The
    /// start value 1 is the soldier that RefreshCurrSoldier gives the leader suffix.
    /// ShowNextSoldier and ShowPrevSoldier wrap it around at both ends.
    /// </summary>
    private int m_ActiveSoldierIdx = 1;
    /// <summary>
    /// Index held before the last switch, so ToggleSoldierImage knows which image to fade out.
    /// </summary>
    private int m_PrevActiveSoldierIdx = 0;

    public UILabel m_SoldierName;

    public UILabel m_SoldierNameSuff;

    public UILabel m_SoldierSpec;

    /// <summary>
    /// Which menu panel has focus. PressedBack routes the back press by it, ListenForCheats listens
    /// only in three of its states, and other scripts read it through GetMenuState.
    /// </summary>
    private EMenuState m_MenuState = EMenuState.MAIN_MENU;

    public UILabel m_StatLabelNameCol;
    public UILabel m_StatLabelValCol;

    public UILabel m_CreditsText;

    /// <summary>
    /// Per-soldier keys passed to CCharSkills for storing, restoring, refunding and resetting
    /// skills, and upper-cased into speech keys. Their order must match the m_ActiveSoldierIdx
    /// cases in RefreshCurrSoldier.
    /// </summary>
    private string[] m_InternalTeamNames = new string[]
	{
		"IAN",
		"MARCO",
		"STAN",
		"DEREK"
	};

    public GameObject m_SkillDetailPanel;
    public GameObject m_RaiseSkillButton;
    public GameObject m_SkillDetailBackButton;
    public GameObject m_ResetSkillsButton;

    /// <summary>
    /// True while the skill detail window replaces the stats panel. Only ToggleSkillDetailPanel
    /// flips it; PressedBack and FocusTeamMenu read it to pick which back button to use.
    /// </summary>
    private bool m_SkillDetailPanelShown;

    /// <summary>
    /// RefreshSkillValuesInList matches these labels by GameObject name, so a label is filled only
    /// if its name is one of the nine value names in that switch.
    /// </summary>
    public UILabel[] m_SkillListValuesLabels;



    /// <summary>
    /// Set by the ClickedSkill handlers just before the detail panel opens. RefreshSkillDetailPanel
    /// and RaiseCurrentSkill act on whichever skill it holds.
    /// </summary>
    private CCharSkills.ECharSkills m_SelectedCharSkill = CCharSkills.ECharSkills.NONE;
    /// <summary>
    /// True from StartRollingCredits until StopCreditsRolling; while it is set, Update watches for
    /// input to end the credits.
    /// </summary>
    private bool m_CreditsRolling = false;
    /// <summary>
    /// Two-step stop: any key, left click, A or B press arms this flag, and the first later frame
    /// with none of them calls StopCreditsRolling. The credits therefore end when the press is
    /// released rather than on the frame it starts.
    /// </summary>
    private bool m_StopCreditsOnNoInput = false;
    public GameObject m_DbgCleanInstallButton;
    public GameObject m_DbgUnlockAllButton;

    public GameObject m_DbgAddXPButton;

    /// <summary>
    /// Target local position of the credits text, which starts at y = -220. Over the 35 s tween it
    /// travels 2300 + 220 = 2520 units, about 72 units per second.
    /// </summary>
    private Vector3 m_CreditsFinalPos = new Vector3(0.0f, 2300.0f, 0);

    /// <summary>
    /// Cleared in the demo so that OnApplicationQuit cancels a quit and shows the demo panel.
    /// ShowDemoPanel, the countdown and DemoInstantQuit set it back to true so that their own quit
    /// is not cancelled.
    /// </summary>
    private bool m_AllowQuit = true;

    public UISprite m_BuyCredsGamePadButtIcon;

    public UILabel m_StatDesc;

    public UILabel m_StatRaiseText;


    public GameObject m_RaiseButton;


    public GameObject m_MMPanel;

    public GameObject m_TeamPanelBio;
    public GameObject m_TeamPanelStats;
    /// <summary>
    /// Flipped by SwitchTeamPanels. The bio panel stays active in both states; only the stats panel
    /// is hidden while this is true.
    /// </summary>
    private bool m_TeamPanelShowsBio = false;

    public GameObject m_ArmoryPanel;


    public GameObject m_CreditsBackButton;


    public UILabel m_SkillDetail_SkillName;
    public UILabel m_SkillDetail_SkillCurrEffect;

    public UILabel m_SkillDetail_SkillBonusActive;
    public UILabel m_SkillDetail_SkillNextBonusActiveAt;
    public UILabel m_SkillRaiseInfo;

    public UILabel m_SkillRaiseInfoWarning;

    public GameObject m_ExitButton;

    public GameObject m_MissionGeneratorButton;

    public UILabel m_MissionGeneratorTypeName;

    public UILabel m_MissionGeneratorTypeDesc;

    public UILabel m_MissionGeneratorTypeDescInfo;

    public UILabel m_MissionGeneratorTypeButtonText;


    public UILabel m_MissionGeneratorMapName;

    public UILabel m_MissionGeneratorMapDesc;

    public UILabel m_MissionGeneratorMapDescInfo;

    public UILabel m_MissionGeneratorMapButtonText;

    /// <summary>
    /// Generated mission type. ChangeMissionGeneratorType cycles it and LoadGeneratedMission hands
    /// it to CTransLevelData.
    /// </summary>
    private EGeneratedMissionType m_CurrGenMissionType = EGeneratedMissionType.RANDOM;

    /// <summary>
    /// Campaign maps are numbered (campaign - 1) * 5 + mission, so MAP_2_3 is (2 - 1) * 5 + 3 = 8.
    /// RANDOM (0) and NONE (11) sit outside that range and get their own cases in the map switches.
    /// </summary>
    public enum EMissionGeneratorMaps
    {
        RANDOM = 0,
        MAP_1_1 = 1,
        MAP_1_2 = 2,
        MAP_1_3 = 3,
        MAP_1_4 = 4,
        MAP_1_5 = 5,
        MAP_2_1 = 6,
        MAP_2_2 = 7,
        MAP_2_3 = 8,
        MAP_2_4 = 9,
        MAP_2_5 = 10,
        NONE = 11,
    }

    /// <summary>
    /// Starts at NONE and is replaced by RefreshGenMissionMap in Awake. While it is NONE,
    /// LoadGeneratedMission does nothing and ChangeMissionGeneratorMap keeps it at NONE.
    /// </summary>
    private EMissionGeneratorMaps m_CurrGenMissionMap = EMissionGeneratorMaps.NONE;

    /// <summary>
    /// True while generated mission 1 of campaign 1 is locked. FocusMissionGenerator then shows the
    /// lock on the play button, focuses Back and disables the play button's hover animations.
    /// </summary>
    private bool m_NoMapsUnlocked = true;

    /// <summary>
    /// Cached by RadioMusicVolUp, which Start launches on the first menu visit only. While it is
    /// null, AdjustMusicVolume and ToggleMusic leave the radio music alone.
    /// </summary>
    private AudioSource m_RadioSong;
    /// <summary>
    /// Cached in Start after the data wait; the static sound methods skip it until then.
    /// </summary>
    private AudioSource m_AmbientSounds;
    /// <summary>
    /// Cached by RadioTalkVolUp half a second after that coroutine starts, and Start launches it on
    /// the first visit only. While it is null, the SFX volume methods skip it.
    /// </summary>
    private AudioSource m_RadioTalk;

    /// <summary>
    /// Backing field of skillResetConfirmed. It is true between the first and second press of the
    /// reset button.
    /// </summary>
    private bool m_SkillResetConfimed = false;

    /// <summary>
    /// -1 until CampaignSelect sets it. RefreshMissionScreen uses it as an array index, so a
    /// campaign has to be selected before the mission screen is refreshed.
    /// </summary>
    private int m_SelectedCampaign = -1;

    public ParticleSystem m_LightDust;

    /// <summary>
    /// Set in Awake and cleared by ResetStaticVars. ToggleSounds and ToggleMusic return early while
    /// it is null; the other static wrappers dereference it directly and need Awake to have run.
    /// </summary>
    static CGUIMainMenu s_Instance = null;

    /// <summary>
    /// Last gamepad connection state seen by Update, so the gamepad icons are refreshed only when
    /// that state changes.
    /// </summary>
    private bool m_GamepadWasConnected = false;

    /// <summary>
    /// Set by MenuTransitionStarted and cleared by the Focus methods and FocusControlCor.
    /// PressedBack ignores input while it is true.
    /// </summary>
    private bool m_TransitionsActive = false;


    public GameObject m_OptionsPanel;

    /// <summary>
    /// Time of the previous debug unlock click. DebugUnlockClicked restarts the count when clicks
    /// are more than 0.5 s apart.
    /// </summary>
    private float m_LastTimeDebugUnlockBtnClicked = 0.0f;
    private int m_DebugUnlockClickedTimes = 0;

    /// <summary>
    /// FocusCampaingMenu focuses ButtonOpNoDeal only while this is true or in the editor; otherwise
    /// it focuses Back.
    /// </summary>
    private bool m_SecondCampaignEnabled = true;


    //DEMO
    public GameObject m_DemoPanel;
    public GameObject m_DemoExitButton;
    public UILabel m_DemoCounter;
    public GameObject m_DemoMMBuyButton;
    public GameObject m_DemoWatermark;


    /// <summary>
    /// Demo hint arrows on the campaign screen. FocusCampaingMenu shows one or the other depending
    /// on whether CAMPAIGN_CLIFF is unlocked, and MenuTransitionStarted hides both.
    /// </summary>
    public UISprite m_DemoBootCCampArrow;
    public UISprite m_DemoNoDealCampArrow;
    /// <summary>
    /// Demo hint arrows on the mission list. FocusMissionList sets them from the selected campaign,
    /// and MenuTransitionStarted hides them again.
    /// </summary>
    public UISprite m_DemoScene_0_0_Arrow;
    public UISprite m_DemoScene_2_4_Arrow;
    //DEMO

    private string m_CreditsTextString =
        "[8E8674]DEVELOPMENT DIRECTOR[-]\n[F7BE36]Adam[-] Norwood\n\n" +
        "[8E8674]PRODUCER[-]\n[F7BE36]Victor[-] Hale\n\n" +
        "[8E8674]LEAD DESIGNER[-]\n[F7BE36]Oscar[-] Brandt\n\n" +
        "[8E8674]LEAD ARTIST[-]\n[F7BE36]Felix[-] Morrow\n\n" +
        "[8E8674]ART / LEVEL DESIGN[-]\n[F7BE36]Peter[-] Lindqvist\n\n" +
        "[8E8674]PROGRAMMING[-]\n[F7BE36]Victor[-] Ashford\n\n" +
        "[8E8674]MUSIC & SOUND EFFECTS[-]\n[F7BE36]Simon[-] Crane\n\n" +
        "[8E8674]ANIMATION & MOCAP[-]\n[F7BE36]Hugo[-] Fenwick\n[F7BE36]Daniel[-] Roth\n[F7BE36]Felix[-] Garner\n\n" +
        "[8E8674]MOCAP ACTORS[-]\n[F7BE36]Noah[-] Whitley\n[F7BE36]Peter[-] Vance\n\n" +
        "[8E8674]ADDITIONAL PROGRAMMING[-]\n[F7BE36]Leo[-] Harding\n\n" +
        "[8E8674]PUBLISHING DIRECTOR[-]\n[F7BE36]Ivo[-] Kessler\n\n" +
        "[8E8674]PRODUCTION[-]\n[F7BE36]Leo[-] Marsh\n\n" +
        "[8E8674]LOCALIZATIONS[-]\n[F7BE36]Peter[-] Dunmore\n\n" +
        "[F7BE36]Paolo[-] Ricci\n[F7BE36]Daniel[-] Falk\n[F7BE36]Ivan[-] Sorokov\n[F7BE36]Julien[-] [D6C3A3]'Sky Harbor'[-] Mercier\n" +
        "[D6C3A3]12th Co.'Iron Rain' eSports Club[-]\n" +
        "[F7BE36]Paolo[-][D6C3A3] 'KNIGHT'[-] Navarro\n[F7BE36]Mateo [-][D6C3A3] 'Zephyr'[-] Herrera\n" +
        "[F7BE36]Diego [-][D6C3A3] 'dino'[-] Molina\n[F7BE36]Rafael [-][D6C3A3] 'Halcon'[-] Herrera\n\n" +
        "[8E8674]SUPPORT&QA MANAGER[-]\n[F7BE36]Peter[-] Kessling\n\n" +
        "[8E8674]QA LEAD[-]\n[F7BE36]Peter[-] Orban\n[F7BE36]Anton[-] Reyes\n[F7BE36]Boris[-] Lenz\n\n" +
        "[8E8674]QA[-]\n[F7BE36]Erik[-] Stamm\n[F7BE36]Peter[-] Walsh\n\n" +
        "[8E8674]WEBDESIGNER[-]\n[F7BE36]Levon[-] Arakel\n\n" +
        "[8E8674]CUSTOMER SUPPORT[-]\n[F7BE36]Emil[-] Voss\n[F7BE36]Leo[-] Brandon\n[F7BE36]Otto[-] Ferris\n\n" +
        "[8E8674]IT SUPPORT[-]\n[F7BE36]Daniel[-] Kemp\n[F7BE36]Rolf[-] Asher\n\n" +
        "[8E8674]CFO[-]\n[F7BE36]Gregor[-] Lind\n\n" +
        "[8E8674]OPERATIONS MANAGER[-]\n[F7BE36]Clara[-] Weston\n\n" +
        "[8E8674]ASSISTANTS[-]\n[F7BE36]Nina[-] Harlow\n[F7BE36]Eva[-] Lorne\n\n" +
        "[8E8674]ACCOUNTING MANAGER[-]\n[F7BE36]Sara[-] Merrill\n\n" +
        "[8E8674]ACCOUNTANTS[-]\n[F7BE36]Hana[-] Bright\n[F7BE36]Vera[-] Colby\n\n" +
        "[8E8674]3RD PARTY PLUGINS[-]\n[F7BE36]NGUI[-]\n[F7BE36]uSequencer[-]\n[F7BE36]Prime31 plugins[-]\n\n\n\n" +
        "[8E8674]Made with [-] [F7BE36]UNITY ENGINE[-]";

    ////////////////////
    private void Awake()
    {
        // Subscribes to the game-services login event. OnDisable removes the handler, so a
        // disabled menu no longer refreshes the Google panel.
        GPGManager.authenticationSucceededEvent +=authenticationSucceededEvent;	

        // Invert screen if needed
        CTools.SetInvertScreenFlag();
		
        // Looked up first and destroyed further down if an object with this name exists in the
        // scene.
        GameObject l_PrevGUILoader = GameObject.Find("GUILoader");

        // Outside the demo, mirrors campaign progress into generated-mission unlocks: for
        // CAMPAIGN_CLIFF, each unlocked level n (2 to 5) unlocks generated mission n - 1. With
        // levels 2 and 3 unlocked, generated missions 1 and 2 become available. These setters only
        // pass true, so repeating them on every Awake changes nothing further.
        if (CTools.IsDemo() == false)
        {
            if (CLevelUnlocking.GetCampaignUnlockState(CLevelUnlocking.CAMPAIGN_CLIFF) == true)
            {
                if (CLevelUnlocking.GetLevelUnlockState(CLevelUnlocking.CAMPAIGN_CLIFF, 2) == true)
                {
                    CLevelUnlocking.SetLevelGenMissionUnlockState(CLevelUnlocking.CAMPAIGN_CLIFF, 1, true);
                }
                if (CLevelUnlocking.GetLevelUnlockState(CLevelUnlocking.CAMPAIGN_CLIFF, 3) == true)
                {
                    CLevelUnlocking.SetLevelGenMissionUnlockState(CLevelUnlocking.CAMPAIGN_CLIFF, 2, true);
                }
                if (CLevelUnlocking.GetLevelUnlockState(CLevelUnlocking.CAMPAIGN_CLIFF, 4) == true)
                {
                    CLevelUnlocking.SetLevelGenMissionUnlockState(CLevelUnlocking.CAMPAIGN_CLIFF, 3, true);
                }
                if (CLevelUnlocking.GetLevelUnlockState(CLevelUnlocking.CAMPAIGN_CLIFF, 5) == true)
                {
                    CLevelUnlocking.SetLevelGenMissionUnlockState(CLevelUnlocking.CAMPAIGN_CLIFF, 4, true);
                }
            }


            // Once generated mission 5 of CAMPAIGN_BT is unlocked, CAMPAIGN_CLIFF and its first
            // level are unlocked too.
            if (CLevelUnlocking.GetLevelGenMissionUnlockState(CLevelUnlocking.CAMPAIGN_BT, 5) == true)
            {

                CLevelUnlocking.SetCampaignUnlockState(CLevelUnlocking.CAMPAIGN_CLIFF, true);
                CLevelUnlocking.SetLevelUnlockState(CLevelUnlocking.CAMPAIGN_CLIFF, 1, true);
            }
        }

        if (CTools.IsDemo() == true)
        {
            // The preference flag makes CLevelUnlocking.SetDemoLockStates run on the first demo
            // launch only. Once the flag reads "true", later launches skip it.
            if (CTools.GetPlayerPrefsString("AT_InitDemoLockStatesSet", "false") == "false")
            {
                CTools.SetPlayerPrefsString("AT_InitDemoLockStatesSet", "true");
                CLevelUnlocking.SetDemoLockStates();
            }
        }

        if (l_PrevGUILoader != null)
        {
            Object.Destroy(l_PrevGUILoader);
        }

        //DEMO
        if (CTools.IsDemo() == true)
        {
            // In the demo, OnApplicationQuit cancels any quit request until something sets this
            // back to true.
            m_AllowQuit = false;

            if (m_DemoMMBuyButton != null)
            {
                // The buy button appears only in the demo. The null checks let scenes without the
                // button work.
                m_DemoMMBuyButton.SetActive(true);
            }
        }
        else
        {

            if (m_DemoMMBuyButton != null)
            {
                m_DemoMMBuyButton.SetActive(false);
            }


        }
        //DEMO


        // first store aspect, as we will need it when changing between portrait and landscape orientation in the menu
        CTools.StoreScreenAspect();

        // Picks the starting generated map from the unlock state reconciled above. Texts are not
        // refreshed here because Start calls RefreshMissionGeneratorTexts later.
        RefreshGenMissionMap(false); // init value

        // A static wrapper called before this line would dereference null.
        s_Instance = this;

        // this is needed when user lost focus and returned back, we need to invert screen instantly, so it doesn't appear normal then switches to inverted
        if (CTools.GetPlayerPrefsString("AT_FocusLost", "false") == "true")
        {
            CTools.SetPlayerPrefsString("AT_FocusLost", "false");
        }

        if (CTools.PlayedOnComputer() == true)
        {
            if (Application.platform == RuntimePlatform.WindowsPlayer)
            {
                // Among computer platforms, only the Windows player gets the custom cursor
                // texture, with its hotspot at the top-left corner.
                Cursor.SetCursor(Resources.Load("Textures/Cursor", typeof(Texture2D)) as Texture2D, Vector2.zero, CursorMode.Auto);
            }
        }

        // Preferences are keyed by the current player name. The defaults are 0.75 master volume,
        // full SFX and music volume, and gamepad allowed.
        AudioListener.volume = CTools.RestoreFloat("Prefs_MasterVolume", 0.75f, CPlayerID.GetPlayerName());
        CGameSounds.volume = CTools.RestoreFloat("Prefs_SFXVolume", 1.0f, CPlayerID.GetPlayerName());
        CMusic.volume = CTools.RestoreFloat("Prefs_MusicVolume", 1.0f, CPlayerID.GetPlayerName());
        CGamepadControls.SetGamepadAllowed(CTools.RestoreBool("Prefs_GamepadAllowed", true, CPlayerID.GetPlayerName()));

        // Applies the enhanced-graphics preference to the menu camera before the scene is shown.
        ToggleEnhMenuCamera();

        // Multiplies the volumes set on the scene's audio sources by the saved levels, so an
        // ambience source at 0.5 with SFX at 0.8 plays at 0.4. Start later overwrites the radio
        // music volume.
        GameObject.Find("Audio/AmbientSounds").audio.volume *= CGameSounds.volume;
        GameObject.Find("Audio/RadioMusic").audio.volume *= CMusic.volume;

        GameObject.Find("Audio/AmbientSounds").audio.Play();
        GameObject.Find("Audio/RadioMusic").audio.Play();

        //DEBUG BUILD VERSION
        GameObject l_DbgBuildText = GameObject.Find("UI Root (2D)/Camera/AnchorBR/DebugBuildTest");
        // The build-version label is optional. When present it shows the game version, with a DEMO
        // line above it in the demo.
        if (l_DbgBuildText != null)
        {
            l_DbgBuildText.GetComponent<UILabel>().enabled = true;

            if (CTools.IsDemo() == true)
            {
                l_DbgBuildText.GetComponent<UILabel>().text = "DEMO\n" + CLevelInit.gameVersion;
            }
            else
            {
                l_DbgBuildText.GetComponent<UILabel>().text = CLevelInit.gameVersion;
            }
        }
        //DEBUG BUILD VERSION
    }

    void OnDisable()
    {
        // Pairs with the subscription made in Awake.
        GPGManager.authenticationSucceededEvent -= authenticationSucceededEvent;	
    }

    ////////////////////
    IEnumerator Start()
    {

        if (CTools.IsDemo() == true)
        {
            // The demo shows an AppFlood banner here, and FocusTeamMenu destroys it.
            AppFlood.ShowAFBannerView(AppFlood.BANNER_MIDDLE, AppFlood.BANNER_TOP);
        }

        // Covers the scene while the wait below runs.
        m_Foreground.enabled = true;

        // A fixed one-second wait, then a check every frame until CLevelInit reports stored data
        // restored. The unlock, save and skill queries below read that data.
        yield return new WaitForSeconds(1.0f);

        while (CLevelInit.storedDataRestored == false)
        {
            yield return 0;
        }

        //set zoom level
        GameObject.Find("UI Root (2D)/Camera").camera.orthographicSize = CTools.GetGUIOrtographicsSizeByPlatformAndAspect();
        // set a fade in for our loading panel
        TweenColor.Begin(m_Foreground.gameObject, 0.5f, Color.clear);

        // start a soldier idle animation
        StartCoroutine(SoldierIdleAnims());

        // Cached so that AdjustSFXVolume and ToggleSounds can change it later. It is set to 0 if
        // sounds are disabled, even though Awake has already started it playing.
        m_AmbientSounds = GameObject.Find("Audio/AmbientSounds").GetComponent<AudioSource>();

        if (CGameSounds.AreSoundsEnabled() == false)
        {
            m_AmbientSounds.volume = 0;
        }

        // clear selected object (we dont allow selected object on start menu)
        UICamera.selectedObject = null;

        // these things only apply when I start app and immediatelly load main menu
        if (s_MainMenuStartedBefore == false)
        {
            // start low, play the song, and raise the volume
            GameObject.Find("Audio/RadioMusic").audio.volume = 0.1f * CMusic.volume;
            // First launch only: radio talk fades in after 0.5 s and music after 6.5 s. These
            // coroutines are also what cache m_RadioTalk and m_RadioSong.
            StartCoroutine(RadioTalkVolUp());
            StartCoroutine(RadioMusicVolUp());

            // First launch only: plays the camera animation from the poster view to the basic menu
            // view, and the main panel is shown 3 s later.
            GameObject.Find("Camera Main").animation.Play("CameraMM_FromPoster2Basic");

            StartCoroutine(ShowMMdelayed(3.0f));

            // Quality events with the GPU, device model and platform are sent once per run,
            // because this branch executes on the first menu visit only.
            GA.API.Quality.NewEvent("GameStart:GFX:", SystemInfo.graphicsDeviceName);
            GA.API.Quality.NewEvent("GameStart:Device:", SystemInfo.deviceModel);
            GA.API.Quality.NewEvent("GameStart:Platform:", Application.platform.ToString());


        }
        else
        {
            // In all other cases play the song
            GameObject.Find("Audio/RadioMusic").audio.volume = 0.3f * CMusic.volume;


            // Later visits skip the intro and show the panel after 0.5 s.
            StartCoroutine(ShowMMdelayed(0.5f));
        }

        // if music is not allowed to play
        if (CMusic.GetMusicState() == false)
        {
            // Placed after both branches so that disabled music overrides the 0.1 and 0.3 start
            // volumes.
            GameObject.Find("Audio/RadioMusic").audio.volume = 0;
        }

        CGamepadControls.InitMOGAInputs();


        // Set here so that the next load of this scene takes the short path.
        s_MainMenuStartedBefore = true;

        // check if we have a save game
        EnableContinueButton();

        // Must follow EnableContinueButton, because it reads whether the continue button is active
        // and rewires the same navigation links.
        ToogleVersionSpecificsButtons();

        CText.RefreshLabelTexts();
        // Fills the team screen for the default soldier, and then that soldier's skill values,
        // before the panels are hidden below.
        RefreshCurrSoldier();

        RefreshSkillValuesInList();
        // Matches m_SkillDetailPanelShown, which starts false.
        m_SkillDetailPanel.SetActive(false);

        m_TeamPanelStats.SetActive(false);

        RefreshMissionGeneratorTexts();

        // The debug buttons are visible only in development builds.
        m_DbgCleanInstallButton.SetActive(Debug.isDebugBuild);
        m_DbgUnlockAllButton.SetActive(Debug.isDebugBuild);
        m_DbgAddXPButton.SetActive(Debug.isDebugBuild);

        // Nothing follows, so this only delays the end of the coroutine.
        yield return new WaitForSeconds(4.0f);
    }
    ////////////////////
    void Update()
    {
        // Checked every frame so that an inversion request is applied as soon as CTools reports
        // it.
        if (CTools.ShouldInvertScreen())
        {
            CTools.InvertScreen();
        }

        ListenForCheats();

        CRealtimeTiming.UpdateRealTimeDelta();

        // On computers, a hidden cursor is shown again once the mouse position differs from the
        // previous frame. The position is tracked only while the cursor is hidden.
        if (CTools.PlayedOnComputer() == true)
        {
            // hide mouse cursor when it's still unless we moved it by hand
            if (Screen.showCursor == false)
            {
                if (m_LastMousePos != Input.mousePosition)
                {
                    Screen.showCursor = true;
                }

                m_LastMousePos = Input.mousePosition;
            }
        }

        // Icons are updated only when the connection state changes, not every frame.
        if (CGamepadControls.IsGamepadConnected() != m_GamepadWasConnected)
        {
            ShowGamepadButtonIcons(CGamepadControls.IsGamepadConnected());

            m_GamepadWasConnected = CGamepadControls.IsGamepadConnected();
        }

        if (m_CreditsRolling == true)
        {
            // While credits roll, any key, left click or gamepad A or B only arms the stop; see
            // m_StopCreditsOnNoInput.
            if (Input.anyKeyDown == true || Input.GetMouseButtonDown(0) == true || CGamepadControls.GetButtonState(EGamepadControls.BUTTON_A) == true || CGamepadControls.GetButtonState(EGamepadControls.BUTTON_B) == true)
            {
                m_StopCreditsOnNoInput = true;
            }
            else
            {
                if (m_StopCreditsOnNoInput == true)
                {
                    m_StopCreditsOnNoInput = false;
                    StopCreditsRolling();
                }
            }

        }

        int l_NumOfGamepads = Input.GetJoystickNames().Length;

        bool l_MogaIsPaired = false;

        // A MOGA controller state of 1 is treated as paired.
        l_MogaIsPaired = (MogaInput.GetControllerState() == 1);

        if (l_MogaIsPaired == true)
        {
            // On the first frame of pairing, stores whether the controller reports supported
            // version 0 as the pocket flag. It then marks MOGA and a gamepad as present and
            // enables gamepad features once.
            if (CGamepadControls.s_MogaActive == false)
            {
                CGamepadControls.s_MogaIsPocketVersion = (MogaInput.GetControllerSupportedVersion() == 0);
                CGamepadControls.s_MogaActive = true;
                CGamepadControls.s_GamePadFound = true;
                CGamepadControls.EnableGamepadFeatures(true);
            }
        }
        else
        {
            // Without MOGA, the found flag follows the joystick count, and EnableGamepadFeatures
            // runs only when that flag flips. Going from 0 to 1 joystick sets it true and enables
            // features; going back to 0 disables them.
            if (CGamepadControls.s_MogaActive == true)
            {
                CGamepadControls.s_MogaActive = false;
            }

            if (CGamepadControls.s_GamePadFound != l_NumOfGamepads > 0)
            {
                CGamepadControls.s_GamePadFound = l_NumOfGamepads > 0;
                CGamepadControls.EnableGamepadFeatures(CGamepadControls.s_GamePadFound);
            }
        }


        // Gamepad B and Back pass pressedB = true, which stops them from quitting from the main
        // menu. The Escape key is checked only when neither button is down.
        if (CGamepadControls.GetButtonState(EGamepadControls.BUTTON_B) == true ||
            CGamepadControls.GetButtonState(EGamepadControls.BUTTON_BACK) == true)
        {
            PressedBackS(true);
        }
        else
        {
            CheckAndroidButtons();
        }

    }

    ////////////////////
    private void CheckAndroidButtons()
    {
        // In Unity, Escape also receives the Android hardware back button, so that button goes
        // through the same back handling without the pressedB flag.
        if (Input.GetKeyDown(KeyCode.Escape) == true)
        {
            PressedBack();
        }
    }

    /// <summary>
    /// Lets other scripts trigger the back action; it needs s_Instance set by Awake.
    /// </summary>
    public static void PressedBackS(bool pressedB = false)
    {
        // hotfix static context
        s_Instance.PressedBack(pressedB);
    }

    /// <summary>
    /// Handles pressing BACK BUTTON (button looking left)
    /// </summary>
    private void PressedBack(bool pressedB = false)
    {
        // A back press during a menu transition is dropped, so it cannot act on a panel that is
        // only half shown.
        if (m_TransitionsActive == true)
        {
            return;
        }

        // When CGUIInapp reports active, the press only closes it and does not also leave the
        // current panel.
        if (CGUIInapp.IsActive() == true)
        {
            CGUIInapp.Close();
            return;
        }

        if (m_MenuState == EMenuState.TEAM)
        {
            // The team screen has two back buttons; which one is clicked depends on whether the
            // skill detail window is open.
            if (m_SkillDetailPanelShown == true)
            {
                GameObject.Find("UI Root (2D)/Camera/Anchor/PanelTeam/SkillDetailWindow/ButtonBack").SendMessage("OnClick");
            }
            else
            {
                GameObject.Find("UI Root (2D)/Camera/Anchor/PanelTeam/SkillsPanel/ButtonBack").SendMessage("OnClick");
            }
        }
        else if (m_MenuState == EMenuState.ARMORY)
        {
            // After clicking the armory's exit button, it also calls CGUIArmory.ExitArmorySt
            // directly.
            GameObject.Find("UI Root (2D)/Camera/Anchor/PanelArmory/BottomPart/ButtonExitArm").SendMessage("OnClick");
            CGUIArmory.ExitArmorySt();
        }
        else if (m_MenuState == EMenuState.OPTIONS)
        {
            // While credits roll, the back press does nothing here; Update's credits handling ends
            // them instead.
            if (m_CreditsRolling == false)
            {
                // With the audio sub-panel open, back closes that sub-panel rather than the whole
                // options screen. Its button is looked up with a null check.
                if (CGUIOptions.audioControlsShown == true)
                {
                    GameObject l_Button = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelOptions/OptionsContent/AudioOptions/ButtonBack");
                    if (l_Button != null)
                    {
                        l_Button.SendMessage("OnClick");
                    }
                }
                else
                {
                    GameObject.Find("UI Root (2D)/Camera/Anchor/PanelOptions/ButtonBack").SendMessage("OnClick");
                }
            }
        }
        else if (m_MenuState == EMenuState.CAMPAIGN)
        {
            GameObject.Find("UI Root (2D)/Camera/Anchor/PanelCampaingSelect/ButtonBack").SendMessage("OnClick");
        }
        else if (m_MenuState == EMenuState.MISSION_GENERATOR)
        {
            GameObject.Find("UI Root (2D)/Camera/Anchor/PanelCreateMission/ButtonBack").SendMessage("OnClick");
        }
        else if (m_MenuState == EMenuState.GOOGLE_MENU)
        {
            GameObject.Find("UI Root (2D)/Camera/Anchor/PanelGoogle/ButtonBack").SendMessage("OnClick");
        }
        else if (m_MenuState == EMenuState.MISSION_LIST)
        {
            GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMissionPanel/ButtonBack").SendMessage("OnClick");
        }
        else
        {
            // main menu
            if (m_MenuState == EMenuState.MAIN_MENU && pressedB == false)
            {
                // Reached for MAIN_MENU and for states with no branch above, such as CREDITS, but
                // it acts only in MAIN_MENU for a press without pressedB. Off computers this quits
                // the application in both demo and full versions; on computers nothing happens.
                if (CTools.PlayedOnComputer() == false)
                {
                    if (CTools.IsDemo() == true)
                    {
                        if (CTools.PlayedOnComputer() == true)
                        {
                            ShowDemoPanel();
                        }
                        else
                        {
                            Application.Quit();
                        }
                    }
                    else
                    {
                        Application.Quit();
                    }
                }
            }
        }
    }

    /// <summary>
    /// After this, ToggleSounds and ToggleMusic return early, while the other static wrappers would
    /// dereference null.
    /// </summary>
    public static void ResetStaticVars()
    {
        s_Instance = null;
    }

    //////////////////////
    private IEnumerator ShowMMdelayed(float time)
    {
        // Plays the main panel's UIPlayAnimation forward after the given delay: 3 s on first
        // launch, 0.5 s otherwise.
        yield return new WaitForSeconds(time);

        m_MMPanel.GetComponent<UIPlayAnimation>().Play(true);
    }
    ////////////////////
    private IEnumerator SoldierIdleAnims()
    {
        // Loops until stopped. StartRollingCredits stops it through StopAllCoroutines, and
        // StopCreditsRolling starts it again.
        GameObject l_TheSoldier = GameObject.Find("Soldier_Anim");

        while (true)
        {
            l_TheSoldier.animation.CrossFade("MainMenu", 0.1f, PlayMode.StopAll);
            // Each cycle plays the base idle for 2.13 s, then one random variation.
            yield return new WaitForSeconds(2.13f);

            // choose which anim to fire
            int l_RandAnim = Random.Range(0, 100);

            // Random.Range over ints 0 to 99 gives 60 values below 60. The drink animation (4.467
            // s) is therefore picked about 60% of the time and the look-up animation (8.23 s)
            // about 40%.
            if (l_RandAnim < 60)
            {
                l_TheSoldier.animation.CrossFade("MainMenuDrink", 0.1f, PlayMode.StopAll);
                yield return new WaitForSeconds(4.467f);
            }
            else
            {
                l_TheSoldier.animation.CrossFade("MainMenuLookUp", 0.1f, PlayMode.StopAll);
                yield return new WaitForSeconds(8.23f);
            }
        }
    }

    ////////////////////
    private void ToggleSoldierImage(int idx)
    {
        // Returns when the index has not changed. Otherwise it fades the old soldier image to
        // clear in 0.25 s and the new one to white in 0.75 s.
        if (m_PrevActiveSoldierIdx == m_ActiveSoldierIdx)
        {
            return;
        }

        TweenColor.Begin(m_SoldierImages[m_PrevActiveSoldierIdx], 0.25f, Color.clear);
        TweenColor.Begin(m_SoldierImages[m_ActiveSoldierIdx], 0.75f, Color.white);
    }
    ////////////////////
    private void ToggleButton(GameObject button_obj, bool is_mission_butt, bool enabled, int idx)
    {
        if (button_obj == null) { return; }

        // Needs child objects named Info and Name with UILabel components. The Info text is
        // cleared on every call.
        UILabel l_InfoLabel = button_obj.transform.Find("Info").gameObject.GetComponent<UILabel>();
        UILabel l_NameLabel = button_obj.transform.Find("Name").gameObject.GetComponent<UILabel>();

        l_InfoLabel.text = string.Empty;

        if (is_mission_butt == true)
        {
            // The mission name key is built from the selected campaign and the 1-based mission
            // number; campaign 1 with slot index 0 gives MAINMENU_MISSION_NAME_1_1.
            l_NameLabel.text = CText.GetText("MAINMENU_MISSION_NAME_" + m_SelectedCampaign + "_" + (idx + 1));
        }

        if (is_mission_butt == true && m_SelectedCampaign == 0 && idx == 0)
        {
            l_InfoLabel.text = "TUTORIAL NOT YET IMPLEMENTED";
        }
    }

    ////////////////////
    private void ToggleSkillDetailPanel()
    {
        // Shows exactly one of the skill detail window and the stats panel.
        m_SkillDetailPanelShown = !m_SkillDetailPanelShown;

        m_SkillDetailPanel.SetActive(m_SkillDetailPanelShown);
        m_TeamPanelStats.SetActive(!m_SkillDetailPanelShown);

        CText.RefreshLabelTexts();

        if (m_SkillDetailPanelShown == true)
        {
            // Opening fills the detail texts for m_SelectedCharSkill and focuses the window's back
            // button.
            RefreshSkillDetailPanel();
            FocusControl("UI Root (2D)/Camera/Anchor/PanelTeam/SkillDetailWindow/ButtonBack");
        }
        else
        {
            // Closing re-reads the skill values and the reset button state, since a raise in the
            // detail window may have changed them. RefreshCurrSoldier restores the name suffix
            // that RefreshSkillDetailPanel clears.
            RefreshSkillValuesInList();
            ShowResetSkillsButtons();
            RefreshCurrSoldier();

            FocusControl("UI Root (2D)/Camera/Anchor/PanelTeam/SkillsPanel/ButtonBack");
        }
    }

    /// <summary>
    /// Needs s_Instance set.
    /// </summary>
    public static bool IsTeamDetailScreenActive()
    {
        return s_Instance.m_SkillDetailPanelShown;
    }


    ////////////////////
    private void ShowNextSoldier()
    {
        // Drops any pending reset confirmation so it does not carry over to another soldier.
        skillResetConfirmed = false;

        m_PrevActiveSoldierIdx = m_ActiveSoldierIdx;

        m_ActiveSoldierIdx += 1;

        // Wraps past the last soldier: from 3 the index goes to 0.
        if (m_ActiveSoldierIdx > 3)
        {
            m_ActiveSoldierIdx = 0;
        }

        // Updates the name, description and head material, then the skill list and reset button
        // for the new soldier.
        RefreshCurrSoldier();

        // also refresh skill values
        RefreshSkillValuesInList();
        ShowResetSkillsButtons();

        // Plays one of three selection lines for the soldier now shown.
        PlayRandomSoldierTalk();
    }

    ////////////////////
    private void ShowPrevSoldier()
    {
        skillResetConfirmed = false;

        m_PrevActiveSoldierIdx = m_ActiveSoldierIdx;

        m_ActiveSoldierIdx -= 1;

        // Wraps below the first soldier: from 0 the index goes to 3.
        if (m_ActiveSoldierIdx < 0)
        {
            m_ActiveSoldierIdx = 3;
        }

        RefreshCurrSoldier();

        // also refresh skill values
        RefreshSkillValuesInList();
        ShowResetSkillsButtons();

        PlayRandomSoldierTalk();
    }

    ////////////////////
    private void RefreshCurrSoldier()
    {
        string l_FaceMatName = string.Empty;
        string l_SoldierDesc = string.Empty;


        // Cases are keyed by index, not by their order in the switch. Index 1 is the only one
        // given the leader suffix. The face material name chosen here goes on to SetHeadTexture.
        switch (m_ActiveSoldierIdx)
        {
            case 0:
                {
                    m_SoldierName.text = CText.GetText("OPERATOR_FULL_NAME_IAN");
                    l_FaceMatName = "Armafinity_Ian";
                    l_SoldierDesc = CText.GetText("OPERATOR_INFO_IAN");

                    m_SoldierNameSuff.text = string.Empty;
                }
                break;

            case 1:
                {
                    m_SoldierName.text = CText.GetText("OPERATOR_FULL_NAME_MARCO");
                    l_FaceMatName = "Armafinity_Marco";
                    l_SoldierDesc = CText.GetText("OPERATOR_INFO_MARCO");

                    m_SoldierNameSuff.text = CText.GetText("OPERATOR_INFO_LEADER");
                }
                break;

            case 3:
                {
                    m_SoldierName.text = CText.GetText("OPERATOR_FULL_NAME_DEREK");
                    l_FaceMatName = "Armafinity_Derek";
                    l_SoldierDesc = CText.GetText("OPERATOR_INFO_DEREK");

                    m_SoldierNameSuff.text = string.Empty;
                }
                break;

            case 2:
                {
                    m_SoldierName.text = CText.GetText("OPERATOR_FULL_NAME_STAN");
                    l_FaceMatName = "Armafinity_Stanley";
                    l_SoldierDesc = CText.GetText("OPERATOR_INFO_STAN");

                    m_SoldierNameSuff.text = string.Empty;
                }
                break;

        }

        m_SoldierSpec.text = l_SoldierDesc;

        SetHeadTexture(l_FaceMatName);
    }

    //////////////////////
    public void RefreshMissionScreen()
    {
        // Hides every slot first, so switching from campaign 1 (5 missions) to campaign 0 (2
        // missions) leaves slots 3 to 5 hidden.
        for (int i = 0; i < m_MissionButtons.Length; ++i)
        {
            m_MissionButtons[i].SetActive(false);
        }

        // Indexes with m_SelectedCampaign, so CampaignSelect must already have set it to a valid
        // campaign.
        int l_CampMissoinCount = m_CampaignsMissionCount[m_SelectedCampaign];
        for (int i = 0; i < l_CampMissoinCount; ++i)
        {
            m_MissionButtons[i].SetActive(true);

            // determine, if mission can be played
            bool l_LevelUnlocked = false;


            // Mission numbers passed to CLevelUnlocking are 1-based. The Lock sprite below is
            // shown when the level cannot be played.
            l_LevelUnlocked = CLevelUnlocking.CanLevelBePlayed(m_SelectedCampaign, i + 1);


            // toggle being enabled/disabled
            ToggleButton(m_MissionButtons[i], true, l_LevelUnlocked, i);

            // toggle lock over the mission
            m_MissionButtons[i].transform.Find("Lock").GetComponent<UISprite>().enabled = !l_LevelUnlocked;
        }
    }
    ///////////////////////////
    public void SetHeadTexture(string face_mat_name)
    {
        // Looks the soldier up by name on each call and swaps the Heads renderer's material for
        // one loaded by name from Resources/Prefabs/Characters/Materials.
        GameObject l_TheSoldier = GameObject.Find("Soldier_Anim");
        Transform l_HeadsGO = l_TheSoldier.transform.Find("Heads");
        l_HeadsGO.gameObject.renderer.material = Resources.Load("Prefabs/Characters/Materials/" + face_mat_name, typeof(Material)) as Material;
    }
    ////////////////////
    private void LoadMission_1()
    {
        // Locked missions are ignored, so clicking a locked button does nothing.
        if (CLevelUnlocking.CanLevelBePlayed(m_SelectedCampaign, 1) == false)
        {
            return;
        }

        // Campaign 0 selects its tutorial mode; other campaigns reset the mode to NOT_DEF.
        if (m_SelectedCampaign == 0)
        {
            CTransLevelData.SetLevelMode(CTransLevelData.ELevelMode.BASIC_TUTORIAL);
        }
        else
        {
            CTransLevelData.SetLevelMode(CTransLevelData.ELevelMode.NOT_DEF);
        }

        // A fresh mission start clears any existing save, unlike LoadSavedGame, which loads it.
        CSaveGame.ClearSave();


        StartCoroutine(LoadGame(m_SelectedCampaign, 1));
    }
    ////////////////////

    private void LoadMission_2()
    {
        if (CLevelUnlocking.CanLevelBePlayed(m_SelectedCampaign, 2) == false)
        {
            return;
        }

        if (m_SelectedCampaign == 0)
        {
            // Campaign 0 mission 2 uses EXP_ZONES mode. LoadGame sends both campaign 0 missions to
            // the same level index, so this mode is what tells them apart.
            CTransLevelData.SetLevelMode(CTransLevelData.ELevelMode.EXP_ZONES);
        }
        else
        {
            CTransLevelData.SetLevelMode(CTransLevelData.ELevelMode.NOT_DEF);
        }

        CSaveGame.ClearSave();

        StartCoroutine(LoadGame(m_SelectedCampaign, 2));
    }
    ////////////////////
    private void LoadMission_3()
    {
        if (CLevelUnlocking.CanLevelBePlayed(m_SelectedCampaign, 3) == false)
        {
            return;
        }

        CSaveGame.ClearSave();

        StartCoroutine(LoadGame(m_SelectedCampaign, 3));
    }
    ////////////////////
    private void LoadMission_4()
    {
        if (CLevelUnlocking.CanLevelBePlayed(m_SelectedCampaign, 4) == false)
        {
            return;
        }

        CSaveGame.ClearSave();
        // Missions 4 and 5 set NOT_DEF after clearing the save.
        CTransLevelData.SetLevelMode(CTransLevelData.ELevelMode.NOT_DEF);

        StartCoroutine(LoadGame(m_SelectedCampaign, 4));
    }
    ////////////////////
    private void LoadMission_5()
    {
        if (CLevelUnlocking.CanLevelBePlayed(m_SelectedCampaign, 5) == false)
        {
            return;
        }

        CSaveGame.ClearSave();
        CTransLevelData.SetLevelMode(CTransLevelData.ELevelMode.NOT_DEF);

        StartCoroutine(LoadGame(m_SelectedCampaign, 5));
    }
    ////////////////////
    private IEnumerator LoadGame(int camp_idx, int lvl_idx, bool noCutscene = false)
    {

        // On a device that CTools does not allow, nothing is loaded.
        if (CTools.IsDeviceAllowed() == false)
        {
            yield break;
        }

        // Campaign 0 remaps its 1-based mission numbers. Mission 1 becomes 0 here. Mission 2
        // becomes 1 here and then 0 in the next check, so both load level index 0 and differ only
        // by the level mode set beforehand.
        if (camp_idx == 0 && lvl_idx != 0)
        {
            lvl_idx--;
        }

        if (camp_idx == 0 && lvl_idx == 1)
        {
            lvl_idx = 0;
        }
        // Campaign-start entries: without noCutscene, CAMPAIGN_BT levels 1 and 5 load index 101
        // and CAMPAIGN_CLIFF level 1 loads 201, each with level 0, instead of the plain level.
        if (camp_idx == CLevelUnlocking.CAMPAIGN_BT && lvl_idx == 1 && noCutscene == false)// play intro with first level (this is the one with roadblock)
        {
            CTransLevelData.SetLevelToLoadIdx(101, 0);
        }
        else if (camp_idx == CLevelUnlocking.CAMPAIGN_BT && lvl_idx == 5 && noCutscene == false)// play outro with level 5
        {
            // Level 5 also names a cutscene to start when that level loads.
            CTransLevelData.SetCutsceneToStartAtLvlLoad("Intro_1_ALL_sequence");
            CTransLevelData.SetLevelToLoadIdx(101, 0);

        }
        else if (camp_idx == CLevelUnlocking.CAMPAIGN_CLIFF && lvl_idx == 1 && noCutscene == false)// play intro with first level (this is the one with roadblock)
        {
            CTransLevelData.SetLevelToLoadIdx(201, 0);
        }
        else
        {
            // The plain case, and every noCutscene call (generated missions and saved games),
            // loads the requested campaign and level directly.
            CTransLevelData.SetLevelToLoadIdx(camp_idx, lvl_idx);
        }


        // The target travels only through CTransLevelData; Scene_Loader is the scene loaded next.
        Application.LoadLevel("Scene_Loader");

        yield break;
    }

    /// <summary>
    /// Set stats to reflect current 
    /// </summary>
    public static void RefreshStats()
    {
        // Static entry point that needs s_Instance set.
        s_Instance.SetStatsText();
    }

    /// <summary>
    /// Set stats to reflect current 
    /// </summary>
    public void SetStatsText()
    {
        // Names and values come as two separately formatted columns from CStats for
        // EGameStatType.LEVEL.
        m_StatLabelNameCol.text = CStats.GetFormatedStatNameColumn(EGameStatType.LEVEL);
        m_StatLabelValCol.text = CStats.GetFormatedStatValColumn(EGameStatType.LEVEL);
    }

    /// <summary>
    /// Refreshes Options screen values
    /// </summary>
    public void RefreshOptions()
    {
        CGUIOptions.RefreshLabels();
    }


    public void StartRollingCredits()
    {
        CAnalytics.LogEvent(EAnalyticsEvent.CREDITS_ENTERED, string.Empty, string.Empty);
        m_CreditsRolling = true;

        // Stops every coroutine on this component, including the soldier idle loop and any pending
        // focus or delayed refresh. StopCreditsRolling restarts only the idle loop.
        StopAllCoroutines();


        m_CreditsText.text = m_CreditsTextString;


        // stop, then start
        StopCoroutine("StartRollingCreditsCor");
        // Started by name because StopCoroutine with a string stops only coroutines started with
        // that same string. Stopping first keeps a second call from running two copies.
        StartCoroutine("StartRollingCreditsCor");
    }

    private IEnumerator StartRollingCreditsCor()
    {

        GA.API.Design.NewEvent("GameFlow:ViewedCredits");

        // Scroll duration in seconds, shared by the position tween and the wait that ends the
        // credits.
        float l_Time = 35;

        m_CreditsText.gameObject.SetActive(true);

        m_CreditsText.color = Color.clear;
        // The text starts invisible at y = -220 and waits one second before fading in over 1 s and
        // scrolling.
        m_CreditsText.gameObject.transform.localPosition = new Vector3(0, -220, 0);

        yield return new WaitForSeconds(1.0f);
        TweenColor.Begin(m_CreditsText.gameObject, 1.0f, Color.white);
        TweenPosition.Begin(m_CreditsText.gameObject, l_Time, m_CreditsFinalPos);

        yield return new WaitForSeconds(2.0f);

        // Waits 2 + (35 - 3) = 34 s after the tween starts. StopCreditsRolling therefore runs
        // about a second before the 35 s tween would finish.
        yield return new WaitForSeconds(l_Time - 3);

        // If the text object is no longer active, the coroutine ends without calling
        // StopCreditsRolling or sending the till-end event.
        if (m_CreditsText.gameObject.activeInHierarchy == false)
        {
            yield break;
        }

        StopCreditsRolling();


        // Sent only when the credits ran their full time.
        GA.API.Design.NewEvent("GameFlow:ViewedCredits:TillEnd");
    }

    public void StopCreditsRolling()
    {
        // Also ends the coroutine when Update's input check stops the credits early.
        StopCoroutine("StartRollingCreditsCor");
        // Disables the position tween so the hidden text stops moving; the next roll resets its
        // position anyway.
        m_CreditsText.gameObject.GetComponent<TweenPosition>().enabled = false;
        m_CreditsRolling = false;
        m_CreditsText.gameObject.SetActive(false);

        m_OptionsPanel.SetActive(true);

        // Restarts the idle loop that StartRollingCredits stopped with StopAllCoroutines.
        StartCoroutine(SoldierIdleAnims());

        FocusOptionsMenu();
    }

    public void EnableLightDust()
    {
        if (m_LightDust != null)
        {
            // Play(true) and Stop(true) also affect child particle systems. Both methods do
            // nothing if no particle system is assigned.
            m_LightDust.Play(true);
        }
    }

    public void DisableLightDust()
    {
        if (m_LightDust != null)
        {
            m_LightDust.Stop(true);
        }
    }


    ////////////////////
    public void SelectedCamp0()
    {
        // Parameterless entry points for campaign indices 0, 1 and 2.
        CampaignSelect(0);
    }
    public void SelectedCamp1()
    {
        CampaignSelect(1);
    }

    public void SelectedCamp2()
    {
        CampaignSelect(2);
    }

    public void CampaignSelect(int camp_idx)
    {
        // The text key is built from the index, for example MAINMENU_CAMPAIGN_DESC_1.
        m_CurrCampaignDesc.text = CText.GetText("MAINMENU_CAMPAIGN_DESC_" + camp_idx);

        // Set before RefreshMissionScreen, which indexes by it.
        m_SelectedCampaign = camp_idx;
        RefreshMissionScreen();
    }

    private void ClickedSkillSR()
    {
        // Each skill click handler stores its skill and then toggles the detail window, so the
        // window opens on that skill when it was closed.
        m_SelectedCharSkill = CCharSkills.ECharSkills.SNIPER_RIFLES;
        ToggleSkillDetailPanel();
    }

    private void ClickedSkillShotgun()
    {
        m_SelectedCharSkill = CCharSkills.ECharSkills.SHOTGUNS;
        ToggleSkillDetailPanel();
    }

    private void ClickedSkillLMG()
    {
        m_SelectedCharSkill = CCharSkills.ECharSkills.LMACHINE_GUNS;
        ToggleSkillDetailPanel();
    }

    private void ClickedSkillCC()
    {
        m_SelectedCharSkill = CCharSkills.ECharSkills.CLOSE_COMBAT;
        ToggleSkillDetailPanel();
    }

    private void ClickedSkillAR()
    {
        m_SelectedCharSkill = CCharSkills.ECharSkills.RIFLES;
        ToggleSkillDetailPanel();
    }

    private void ClickedSkillMovement()
    {
        m_SelectedCharSkill = CCharSkills.ECharSkills.MOVEMENT;
        ToggleSkillDetailPanel();
    }

    private void ClickedSkillMedicine()
    {
        m_SelectedCharSkill = CCharSkills.ECharSkills.MEDICAL;
        ToggleSkillDetailPanel();
    }

    private void ClickedSkillGrenades()
    {
        m_SelectedCharSkill = CCharSkills.ECharSkills.GRENADE;
        ToggleSkillDetailPanel();
    }

    private void ClickedSkillExplosives()
    {
        m_SelectedCharSkill = CCharSkills.ECharSkills.EXPLOSIVES;
        ToggleSkillDetailPanel();
    }

    /// <summary>
    /// Slowly raises the radio music volume at the beginning
    /// </summary>
    public IEnumerator RadioMusicVolUp()
    {
        // Cached here so that AdjustMusicVolume and ToggleMusic can reach the source later.
        m_RadioSong = GameObject.Find("Audio/RadioMusic").audio;


        if (CMusic.GetMusicState() == false)
        {
            m_RadioSong.volume = 0.0f;
        }

        // Waits 6.5 s after the coroutine starts, and the music stays at the low start volume set
        // in Start during that time.
        yield return new WaitForSeconds(6.5f);

        if (CMusic.GetMusicState() == false)
        {
            yield break;
        }

        // Adds Time.deltaTime each frame, about 1 volume unit per second, up to 0.48 times the
        // music volume. Starting from 0.1 with music at 1.0, that takes roughly 0.38 s.
        while (m_RadioSong.volume < 0.48f * CMusic.volume)
        {
            m_RadioSong.volume += Time.deltaTime;
            yield return 0;
        }
    }

    public static void AdjustMusicVolume()
    {
        // Acts only after RadioMusicVolUp has cached the source, and only while music is enabled.
        // It uses the same 0.48 factor as the ramp.
        if (s_Instance.m_RadioSong != null)
        {
            if (CMusic.GetMusicState() == true)
            {
                s_Instance.m_RadioSong.volume = 0.48f * CMusic.volume;
            }
        }

    }

    public static void AdjustSFXVolume()
    {
        // Sets radio talk and ambience to the SFX volume, each only if its source has been cached.
        if (s_Instance.m_RadioTalk != null)
        {
            {
                s_Instance.m_RadioTalk.volume = 1f * CGameSounds.volume;
            }
        }

        if (s_Instance.m_AmbientSounds != null)
        {
            {
                s_Instance.m_AmbientSounds.volume = 1f * CGameSounds.volume;
            }
        }
    }


    /// <summary>
    /// Slowly raises the radio talk volume at the beginning
    /// </summary>
    public IEnumerator RadioTalkVolUp()
    {
        yield return new WaitForSeconds(0.5f);
        // Starts playback silently after half a second and caches the source.
        m_RadioTalk = GameObject.Find("Audio/RadioTalk").audio;
        m_RadioTalk.Play();
        m_RadioTalk.volume = 0.0f;

        // With music or sounds disabled, the talk keeps playing at volume 0.
        if (CMusic.GetMusicState() == false || CGameSounds.AreSoundsEnabled() == false)
        {
            yield break;
        }

        // Raises the volume by 0.6 per second of frame time until it reaches the SFX volume; at
        // SFX 1.0 that takes about 1.7 s.
        while (m_RadioTalk.volume < 1.0f * CGameSounds.volume)
        {
            m_RadioTalk.volume += Time.deltaTime * 0.6f;
            yield return 0;
        }
    }

    /// <summary>
    /// Reads the current state from CGameSounds: disabled sets radio talk and ambience to 0,
    /// enabled sets them to the SFX volume. It returns at once when no menu instance exists.
    /// </summary>
    public static void ToggleSounds(bool enabled)
    {
        if (s_Instance == null)
        {
            return;
        }

        if (s_Instance.m_RadioTalk != null)
        {
            if (CGameSounds.AreSoundsEnabled() == false)
            {
                s_Instance.m_RadioTalk.volume = 0;
            }
            else
                if (CGameSounds.AreSoundsEnabled() == true)
                {
                    s_Instance.m_RadioTalk.volume = 1.0f * CGameSounds.volume;
                }
        }

        if (s_Instance.m_AmbientSounds != null)
        {
            if (CGameSounds.AreSoundsEnabled() == false)
            {
                s_Instance.m_AmbientSounds.volume = 0;
            }
            else
                if (CGameSounds.AreSoundsEnabled() == true)
                {
                    s_Instance.m_AmbientSounds.volume = 1.0f * CGameSounds.volume;
                }
        }
    }

    /// <summary>
    /// Sets the radio music to 0 when music is off and to CMusic.volume when it is on. Nothing
    /// happens without a menu instance or a cached music source.
    /// </summary>
    public static void ToggleMusic(bool enabled)
    {
        if (s_Instance == null)
        {
            return;
        }

        if (s_Instance.m_RadioSong != null)
        {
            if (CMusic.GetMusicState() == false)
            {
                s_Instance.m_RadioSong.volume = 0;
            }
            else
                if (CMusic.GetMusicState() == true)
                {
                    s_Instance.m_RadioSong.volume = CMusic.volume;
                }
        }
    }
    ////////////////////
    //// just to imitate RESET of the mouse
    ////////////////////
    private void ResetFocus()
    {
        // Clearing NGUI's selected object removes keyboard and gamepad focus from every control.
        UICamera.selectedObject = null;
    }

    ////////////////////
    public void FocusArmory()
    {
        // Armory setup: sets the state, focuses the exit button, refreshes key links, logs
        // analytics, sets gamepad icons for the current connection and refreshes the filter label.
        m_MenuState = EMenuState.ARMORY;

        FocusControl("UI Root (2D)/Camera/Anchor/PanelArmory/BottomPart/ButtonExitArm");

        CGUIArmory.RefreshKeysConnection();

        CAnalytics.LogEvent(EAnalyticsEvent.ARMORY_ENTERED, string.Empty, string.Empty);

        CGUIArmory.ToggleGamePadIcons(CGamepadControls.IsGamepadConnected());
        CGUIArmory.RefreshFilterLabel();

        m_TransitionsActive = false;

    }

    ////////////////////
    public void FocusMissionGenerator()
    {
        m_MenuState = EMenuState.MISSION_GENERATOR;

        GameObject l_MGeneratorPlayButton = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelCreateMission/ButtonPlay");
        // The lock on the play button mirrors m_NoMapsUnlocked.
        GameObject.Find("UI Root (2D)/Camera/Anchor/PanelCreateMission/ButtonPlay/Lock").GetComponent<UISprite>().enabled = m_NoMapsUnlocked;

        // With nothing unlocked, the play button is not focused, and below its hover animations
        // are disabled.
        if (m_NoMapsUnlocked == true)
        {
            FocusControl("UI Root (2D)/Camera/Anchor/PanelCreateMission/ButtonBack");
        }
        else
        {
            FocusControl("UI Root (2D)/Camera/Anchor/PanelCreateMission/ButtonPlay");
        }

        // also disable transition plays
        UIPlayAnimation[] l_MGeneratorPlayButtHoverTransitions = l_MGeneratorPlayButton.GetComponents<UIPlayAnimation>();

        m_TransitionsActive = false;

        foreach (UIPlayAnimation transition in l_MGeneratorPlayButtHoverTransitions)
        {
            if (m_NoMapsUnlocked == true)
            {
                transition.enabled = false;
            }
            else
            {
                transition.enabled = true;
            }
        }

    }



    ////////////////////
    public void FocusMainMenu()
    {
        m_MenuState = EMenuState.MAIN_MENU;

        // Focuses Continue when a saved game exists, otherwise Play.
        if (CLoadGame.SavedGameExists() == true)
        {
            FocusControl("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonContinue");
        }
        else
        {
            FocusControl("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonPlay");
        }

        m_TransitionsActive = false;

        // Called on every return to the main menu, just as after raising or resetting skills.
        CLevelInit.SavePS3WiiURegistry();
    }

    ////////////////////
    public void FocusGoogleMenu()
    {
        m_MenuState = EMenuState.GOOGLE_MENU;

        FocusControl("UI Root (2D)/Camera/Anchor/PanelGoogle/ButtonBack");

        // When logged in, the G+ button label shows the signed-in player's name after the
        // localized prefix.
        UILabel l_GPlusButtonText = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelGoogle/ButtonG+/Name").GetComponent<UILabel>();

        // Logged in: leaderboard and achievement labels are opaque black and their hover colouring
        // is enabled. Logged out: the labels are black at 40% alpha and the hover colouring is
        // disabled.
        if (CGameServicesAbstraction.IsLoggedIn() == true)
        {
            l_GPlusButtonText.text = CText.GetText("MAINMENU_GPLUSSIGNED") + CGameServicesAbstraction.GetLocalPlayerName();

            GameObject.Find("UI Root (2D)/Camera/Anchor/PanelGoogle/ButtonLeaderboards/Name").GetComponent<UILabel>().color = Color.black;
            GameObject.Find("UI Root (2D)/Camera/Anchor/PanelGoogle/ButtonAchievements/Name").GetComponent<UILabel>().color = Color.black;

            GameObject.Find("UI Root (2D)/Camera/Anchor/PanelGoogle/ButtonLeaderboards").GetComponent<UIButtonColor>().enabled = true;
            GameObject.Find("UI Root (2D)/Camera/Anchor/PanelGoogle/ButtonAchievements").GetComponent<UIButtonColor>().enabled = true;


        }
        else
        {
            GameObject.Find("UI Root (2D)/Camera/Anchor/PanelGoogle/ButtonLeaderboards").GetComponent<UIButtonColor>().enabled = false;
            GameObject.Find("UI Root (2D)/Camera/Anchor/PanelGoogle/ButtonAchievements").GetComponent<UIButtonColor>().enabled = false;



            GameObject.Find("UI Root (2D)/Camera/Anchor/PanelGoogle/ButtonLeaderboards/Name").GetComponent<UILabel>().color = new Color(0, 0, 0, 0.4f);
            GameObject.Find("UI Root (2D)/Camera/Anchor/PanelGoogle/ButtonAchievements/Name").GetComponent<UILabel>().color = new Color(0, 0, 0, 0.4f);

            l_GPlusButtonText.text = CText.GetText("MAINMENU_GPLUS");
        }


        m_TransitionsActive = false;
    }

    private IEnumerator GooglePlayPressed()
    {
        // Waits one frame before changing the panel. GameObject.Find returns only active objects,
        // so the buttons have to be active by then.
        yield return 0;
        // With Kindle game services, the G+ button and both icons are hidden and the achievements
        // button loses its up link.
        if (CGameServicesAbstraction.GetServicesName() == EGameServicesName.KINDLE)
        {
            GameObject.Find("UI Root (2D)/Camera/Anchor/PanelGoogle/ButtonG+").SetActive(false);
            GameObject.Find("UI Root (2D)/Camera/Anchor/PanelGoogle/ButtonAchievements/").GetComponent<UIButtonKeys>().selectOnUp = null;

            GameObject.Find("UI Root (2D)/Camera/Anchor/PanelGoogle/ButtonLeaderboards/Icon").SetActive(false);
            GameObject.Find("UI Root (2D)/Camera/Anchor/PanelGoogle/ButtonAchievements/Icon").SetActive(false);
        }

    }

    /// <summary>
    /// Rebuilds the main menu's up/down gamepad links for four layouts: with or without a saved
    /// game, and with or without a visible exit button. In the demo, the buy button is inserted
    /// into the loop.
    /// </summary>
    private void EnableContinueButton()
    {
        if (CLoadGame.SavedGameExists() == true)
        {
            m_ContinueGameButton.SetActive(true);
            GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonPlay").GetComponent<UIButtonKeys>().selectOnUp = m_ContinueGameButton.GetComponent<UIButtonKeys>();

            // The exit-button links are skipped on PS3 even when the button is active.
            if (m_ExitButton.activeInHierarchy == true && Application.platform != RuntimePlatform.PS3)
            {
                GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonOptions").GetComponent<UIButtonKeys>().selectOnDown = m_ExitButton.GetComponent<UIButtonKeys>();


                if (CTools.IsDemo() == false)
                {
                    m_ContinueGameButton.GetComponent<UIButtonKeys>().selectOnUp = m_ExitButton.GetComponent<UIButtonKeys>();
                    m_ExitButton.GetComponent<UIButtonKeys>().selectOnDown = m_ContinueGameButton.GetComponent<UIButtonKeys>();
                }
                else
                {
                    m_ContinueGameButton.GetComponent<UIButtonKeys>().selectOnUp = m_DemoMMBuyButton.GetComponent<UIButtonKeys>();
                    m_ExitButton.GetComponent<UIButtonKeys>().selectOnDown = m_DemoMMBuyButton.GetComponent<UIButtonKeys>();
                    m_DemoMMBuyButton.GetComponent<UIButtonKeys>().selectOnDown = m_ContinueGameButton.GetComponent<UIButtonKeys>();
                }
            }
            else
            {
                GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonOptions").GetComponent<UIButtonKeys>().selectOnDown = m_ContinueGameButton.GetComponent<UIButtonKeys>();

                if (CTools.IsDemo() == false)
                {
                    m_ContinueGameButton.GetComponent<UIButtonKeys>().selectOnUp = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonOptions").GetComponent<UIButtonKeys>();
                }
                else
                {
                    m_ContinueGameButton.GetComponent<UIButtonKeys>().selectOnUp = m_DemoMMBuyButton.GetComponent<UIButtonKeys>();
                    m_DemoMMBuyButton.GetComponent<UIButtonKeys>().selectOnDown = m_ContinueGameButton.GetComponent<UIButtonKeys>();

                }
            }
        }
        else
        {
            // With no save, Continue is hidden and Play takes its place in the loop.
            m_ContinueGameButton.SetActive(false);

            if (m_ExitButton.activeInHierarchy == true)
            {
                GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonOptions").GetComponent<UIButtonKeys>().selectOnDown = m_ExitButton.GetComponent<UIButtonKeys>();

                if (CTools.IsDemo() == false)
                {
                    GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonPlay").GetComponent<UIButtonKeys>().selectOnUp = m_ExitButton.GetComponent<UIButtonKeys>();
                    m_ExitButton.GetComponent<UIButtonKeys>().selectOnDown = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonPlay").GetComponent<UIButtonKeys>();
                }
                else
                {

                    GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonPlay").GetComponent<UIButtonKeys>().selectOnUp = m_DemoMMBuyButton.GetComponent<UIButtonKeys>();
                    m_DemoMMBuyButton.GetComponent<UIButtonKeys>().selectOnDown = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonPlay").GetComponent<UIButtonKeys>();
                    m_ExitButton.GetComponent<UIButtonKeys>().selectOnDown = m_DemoMMBuyButton.GetComponent<UIButtonKeys>();

                }
            }
            else
            {
                // With no save and no exit button, Play and Options form a two-button loop.
                GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonPlay").GetComponent<UIButtonKeys>().selectOnUp = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonOptions").GetComponent<UIButtonKeys>();
                GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonOptions").GetComponent<UIButtonKeys>().selectOnDown = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonPlay").GetComponent<UIButtonKeys>();
            }
        }
    }


    ////////////////////
    public void FocusMissionList()
    {
        m_MenuState = EMenuState.MISSION_LIST;

        bool l_NoNextMissionFound = false;

        // DEMO

        if (CTools.IsDemo() == true && m_DemoScene_0_0_Arrow != null && m_DemoScene_2_4_Arrow != null)
        {
            // Demo arrows: on campaign 0 the first arrow shows until CAMPAIGN_CLIFF is unlocked;
            // on other campaigns the second arrow shows once it is unlocked.
            if (m_SelectedCampaign == 0)
            {
                m_DemoScene_0_0_Arrow.enabled = !CLevelUnlocking.GetCampaignUnlockState(CLevelUnlocking.CAMPAIGN_CLIFF);
                m_DemoScene_2_4_Arrow.enabled = false;
            }
            else
            {
                m_DemoScene_0_0_Arrow.enabled = false;
                Debug.Log("Scene arrow enabled " + CLevelUnlocking.GetCampaignUnlockState(CLevelUnlocking.CAMPAIGN_CLIFF));
                m_DemoScene_2_4_Arrow.enabled = CLevelUnlocking.GetCampaignUnlockState(CLevelUnlocking.CAMPAIGN_CLIFF);
            }
        }

        // DEMO


        // find the highest unlocked butt
        if (m_SelectedCampaign > 0)
        {
            // Focuses the first mission that is unlocked while the next one is not. With missions
            // 1 to 3 unlocked and 4 locked, ButtonMission3 gets focus. Campaign 0 skips this
            // search and focuses Back.
            for (int i = 1; i <= 5; ++i)
            {
                if (CLevelUnlocking.GetLevelUnlockState(m_SelectedCampaign, i) == true)
                {
                    if (CLevelUnlocking.GetLevelUnlockState(m_SelectedCampaign, i + 1) == false)
                    {
                        l_NoNextMissionFound = true;

                        FocusControl("UI Root (2D)/Camera/Anchor/PanelMissionPanel/ButtonMission" + i);
                        break;
                    }
                }
            }
        }

        // if no suitable mission button has been found, just focus the exit button
        if (l_NoNextMissionFound == false)
        {
            FocusControl("UI Root (2D)/Camera/Anchor/PanelMissionPanel/ButtonBack");
        }

        // Mission 2 of campaign 0 is unlocked here whenever CAMPAIGN_BT is unlocked.
        if (CLevelUnlocking.GetCampaignUnlockState(CLevelUnlocking.CAMPAIGN_BT) == true)
        {
            CLevelUnlocking.SetLevelUnlockState(0, 2, true);
        }

        UIButtonKeys l_Back = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMissionPanel/ButtonBack").GetComponent<UIButtonKeys>();
        UIButtonKeys l_MList1 = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMissionPanel/ButtonMission1").GetComponent<UIButtonKeys>();
        UIButtonKeys l_MList2 = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMissionPanel/ButtonMission2").GetComponent<UIButtonKeys>();

        // Campaign 0 shows two missions, so Back, Mission2 and Mission1 are chained directly.
        // Other campaigns point Back up to Mission5.
        if (m_SelectedCampaign == 0)
        {
            l_Back.selectOnUp = l_MList2;
            l_MList2.selectOnUp = l_MList1;

            l_MList1.selectOnDown = l_MList2;
            l_MList2.selectOnDown = l_Back;
        }
        else
        {
            l_Back.selectOnUp = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMissionPanel/ButtonMission5").GetComponent<UIButtonKeys>();
            l_MList1.selectOnDown = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMissionPanel/ButtonMission2").GetComponent<UIButtonKeys>();
        }

        m_TransitionsActive = false;
    }

    ////////////////////
    public void FocusCampaingMenu()
    {
        if (CTools.IsDemo() == true)
        {
            if (m_DemoBootCCampArrow != null)
            {
                // The demo arrows are complementary: the first shows until CAMPAIGN_CLIFF is
                // unlocked, the second from then on.
                m_DemoBootCCampArrow.enabled = !CLevelUnlocking.GetCampaignUnlockState(CLevelUnlocking.CAMPAIGN_CLIFF);
            }

            if (m_DemoNoDealCampArrow != null)
            {
                m_DemoNoDealCampArrow.enabled = CLevelUnlocking.GetCampaignUnlockState(CLevelUnlocking.CAMPAIGN_CLIFF);
            }
        }

        m_MenuState = EMenuState.CAMPAIGN;

        // Button index equals campaign index. The lock sprite is shown for a locked campaign when
        // its button has a Lock child.
        for (int i = 0; i < m_CampaignButtons.Length; ++i)
        {
            if (m_CampaignButtons[i] != null)
            {
                bool l_CampaignUnlocked = CLevelUnlocking.GetCampaignUnlockState(i);
                ToggleButton(m_CampaignButtons[i], false, l_CampaignUnlocked, i);

                Transform l_LockTransform = m_CampaignButtons[i].transform.Find("Lock");

                if (l_LockTransform != null)
                {
                    l_LockTransform.GetComponent<UISprite>().enabled = !l_CampaignUnlocked;
                }
            }

            m_TransitionsActive = false;
        }



        // The mission generator button stays locked until CAMPAIGN_BT is unlocked.
        if (CLevelUnlocking.GetCampaignUnlockState(CLevelUnlocking.CAMPAIGN_BT))
        {
            m_MissionGeneratorButton.transform.Find("Lock").GetComponent<UISprite>().enabled = false;
        }
        else
        {
            m_MissionGeneratorButton.transform.Find("Lock").GetComponent<UISprite>().enabled = true;
        }

        // Focus follows progress: BootCamp if CAMPAIGN_BT is locked, OpTempest if CAMPAIGN_CLIFF
        // is locked, then OpNoDeal while CAMPAIGN_CLIFF level 4 is locked and the second campaign
        // is enabled (or in the editor), otherwise Back.
        if (CLevelUnlocking.GetCampaignUnlockState(CLevelUnlocking.CAMPAIGN_BT) == false)
        {
            FocusControl("UI Root (2D)/Camera/Anchor/PanelCampaingSelect/ButtonBootCamp");

        }
        else if (CLevelUnlocking.GetCampaignUnlockState(CLevelUnlocking.CAMPAIGN_CLIFF) == false)
        {
            FocusControl("UI Root (2D)/Camera/Anchor/PanelCampaingSelect/ButtonOpTempest");
        }
        else
        {
            if (CLevelUnlocking.GetLevelUnlockState(CLevelUnlocking.CAMPAIGN_CLIFF, 4) == false)
            {
                if (Application.isEditor == true || m_SecondCampaignEnabled == true)
                {
                    FocusControl("UI Root (2D)/Camera/Anchor/PanelCampaingSelect/ButtonOpNoDeal");
                }
                else
                {
                    FocusControl("UI Root (2D)/Camera/Anchor/PanelCampaingSelect/ButtonBack");
                }
            }
            else
            {
                FocusControl("UI Root (2D)/Camera/Anchor/PanelCampaingSelect/ButtonBack");
            }
        }


        // Once level 1 of CAMPAIGN_BT is unlocked, level 2 of campaign 0 is unlocked too.
        if (CLevelUnlocking.GetLevelUnlockState(CLevelUnlocking.CAMPAIGN_BT, 1) == true)
        {
            CLevelUnlocking.SetLevelUnlockState(0, 2, true);
        }
    }



    ////////////////////
    private void InitTeamMenu()
    {
        GA.API.Design.NewEvent("GameFlow:TeamMenuEntered");

        // The bio panel is activated in both cases; only the stats panel depends on
        // m_TeamPanelShowsBio.
        if (m_TeamPanelShowsBio == true)
        {
            m_TeamPanelBio.SetActive(true);
            m_TeamPanelStats.SetActive(false);
        }
        else
        {
            m_TeamPanelBio.SetActive(true);
            m_TeamPanelStats.SetActive(true);
        }

        RefreshCurrSoldier();

        // Localized labels are refreshed one frame later by RefreshTextLabelsDelayed.
        RefreshTextLabels();
    }

    public void FocusTeamMenu()
    {
        if (CTools.IsDemo() == true)
        {
            // The demo banner started in Start is removed when the team screen opens.
            AppFlood.Destroy();
        }

        CAnalytics.LogEvent(EAnalyticsEvent.TEAM_ENTERED, string.Empty, string.Empty);

        m_MenuState = EMenuState.TEAM;

        // Focus goes to the detail window's back button if that window is open. Otherwise it goes
        // to the list's back button and a soldier line plays.
        if (m_SkillDetailPanelShown == true)
        {
            FocusControl("UI Root (2D)/Camera/Anchor/PanelTeam/SkillDetailWindow/ButtonBack");
        }
        else
        {
            FocusControl("UI Root (2D)/Camera/Anchor/PanelTeam/SkillsPanel/ButtonBack");

            // Play random soldier talk
            PlayRandomSoldierTalk();
        }

        m_TransitionsActive = false;
    }

    ////////////////////
    private void ResetSkillResetButton()
    {
        // Clears a pending reset confirmation; the property setter also restores the button label.
        skillResetConfirmed = false;
    }

    ////////////////////
    private void FocusControl(string controlName)
    {
        // When CTools disallows button focus, no control is selected and this path does not clear
        // m_TransitionsActive.
        if (CTools.AllowButtonFocus() == false)
        {
            return;
        }

        // The selection runs as a coroutine because the target may not exist yet.
        StartCoroutine(FocusControlCor(controlName));
    }

    ////////////////////
    private void SwitchTeamPanels()
    {
        // Both panels end up consistent with the flag: bio stays active, and stats is active only
        // when bio mode is off.
        m_TeamPanelShowsBio = !m_TeamPanelShowsBio;

        m_TeamPanelBio.SetActive(true);
        m_TeamPanelStats.SetActive(m_TeamPanelShowsBio == false);

        // don't know why, but it's a part of a workaround, because for some reason the panel is not visible until we leave and immediatelly
        // return to it, ON IOS !!
        FocusTeamMenu();
    }

    ////////////////////
    private IEnumerator FocusControlCor(string controlName)
    {
        // Clears the transition flag at once, before the target is found.
        MenuTransitionStopped();

        while (true)
        {
            // GameObject.Find sees only active objects, so this retries every frame until the
            // control is active. If it never appears, it keeps retrying until the coroutine is
            // stopped.
            GameObject controlGO = GameObject.Find(controlName);

            if (controlGO != null)
            {
                // this tels ngui to use OUR selection and not ngui's one, which would reakt to mouse / touchscreen hovering 
                UICamera.currentScheme = UICamera.ControlScheme.Controller;

                UICamera.selectedObject = controlGO;

                yield break;
            }
            yield return 0;
        }
    }

    ////////////////////
    private void RefreshSkillValuesInList()
    {
        // Labels are matched by GameObject name and filled with the stored level of the matching
        // skill for the current soldier. Concatenating with the empty string turns the int into
        // text.
        foreach (UILabel label in m_SkillListValuesLabels)
        {
            switch (label.name)
            {
                case "ValuesExplosives":
                    {
                        label.text = "" + CCharSkills.RestoreSkill(CCharSkills.ECharSkills.EXPLOSIVES, m_InternalTeamNames[m_ActiveSoldierIdx]);
                    }
                    break;

                case "ValuesGrenades":
                    {
                        label.text = "" + CCharSkills.RestoreSkill(CCharSkills.ECharSkills.GRENADE, m_InternalTeamNames[m_ActiveSoldierIdx]);
                    }
                    break;

                case "ValuesMedical":
                    {
                        label.text = "" + CCharSkills.RestoreSkill(CCharSkills.ECharSkills.MEDICAL, m_InternalTeamNames[m_ActiveSoldierIdx]);
                    }
                    break;

                case "ValuesMovement":
                    {
                        label.text = "" + CCharSkills.RestoreSkill(CCharSkills.ECharSkills.MOVEMENT, m_InternalTeamNames[m_ActiveSoldierIdx]);
                    }
                    break;

                case "ValuesAR":
                    {
                        label.text = "" + CCharSkills.RestoreSkill(CCharSkills.ECharSkills.RIFLES, m_InternalTeamNames[m_ActiveSoldierIdx]);
                    }
                    break;

                case "ValuesCC":
                    {
                        label.text = "" + CCharSkills.RestoreSkill(CCharSkills.ECharSkills.CLOSE_COMBAT, m_InternalTeamNames[m_ActiveSoldierIdx]);
                    }
                    break;

                case "ValuesLMG":
                    {
                        label.text = "" + CCharSkills.RestoreSkill(CCharSkills.ECharSkills.LMACHINE_GUNS, m_InternalTeamNames[m_ActiveSoldierIdx]);
                    }
                    break;

                case "ValuesShotgun":
                    {
                        label.text = "" + CCharSkills.RestoreSkill(CCharSkills.ECharSkills.SHOTGUNS, m_InternalTeamNames[m_ActiveSoldierIdx]);
                    }
                    break;

                case "ValuesSR":
                    {
                        label.text = "" + CCharSkills.RestoreSkill(CCharSkills.ECharSkills.SNIPER_RIFLES, m_InternalTeamNames[m_ActiveSoldierIdx]);
                    }
                    break;
            }
        }
    }

    ////////////////////
    private void RefreshSkillDetailPanel()
    {
        // Stored level of the selected skill for the current soldier; every text below is derived
        // from it.
        int l_SkillLvl = CCharSkills.RestoreSkill(m_SelectedCharSkill, m_InternalTeamNames[m_ActiveSoldierIdx]);

        // Hides the name suffix while the detail window is open; RefreshCurrSoldier restores it
        // when the window closes.
        m_SoldierNameSuff.text = string.Empty;

        // The title shows the current and maximum level, so level 3 with a maximum of 10 ends in
        // "(3/10)".
        m_SkillDetail_SkillName.text = CCharSkills.GetSkillName(m_SelectedCharSkill) + " (" + l_SkillLvl + "/" + CCharSkills.GetSkillMaxValue() + ")";


        // The four firearm skills share one layout: hit and critical modifiers for the weapon type
        // bound to the skill, scaled by 100 and shown with two decimals, so 0.125 becomes "12.50".
        switch (m_SelectedCharSkill)
        {
            case CCharSkills.ECharSkills.RIFLES:
            case CCharSkills.ECharSkills.SHOTGUNS:
            case CCharSkills.ECharSkills.LMACHINE_GUNS:
            case CCharSkills.ECharSkills.SNIPER_RIFLES:
                {
                    float l_HitProbB = 100 * CCombatMath.GetWeaponHitProbModifier(l_SkillLvl, CCharSkills.GetWeaponTypeBySkill(m_SelectedCharSkill));
                    float l_CritProbB = 100 * CCombatMath.GetWeaponCritProbModifier(l_SkillLvl, CCharSkills.GetWeaponTypeBySkill(m_SelectedCharSkill));

                    m_SkillDetail_SkillCurrEffect.text = string.Format(CText.GetText("TEAM_SKILL_DETAIL_CURR_BONUS_WEAPON"),
                        l_HitProbB.ToString("F2"), l_CritProbB.ToString("F2"));

                    // Chance of a free action point at this level, scaled to a percentage.
                    m_SkillDetail_SkillBonusActive.text =
string.Format(CText.GetText("TEAM_SKILL_DETAIL_CURR_EFFECT_WEAPON"), CCharSkills.GetAPFreeActionChance(l_SkillLvl, m_SelectedCharSkill) * 100);
                }
                break;

            // Grenade and explosives show extra distance with two decimals instead of hit chances.
            case CCharSkills.ECharSkills.GRENADE:
                {
                    m_SkillDetail_SkillCurrEffect.text = string.Format(CText.GetText("TEAM_SKILL_DETAIL_CURR_BONUS_GRENADE"), CCharSkills.GetGrenadeSkillDistanceAdd(l_SkillLvl).ToString("F2"));
                    m_SkillDetail_SkillBonusActive.text = string.Format(CText.GetText("TEAM_SKILL_DETAIL_CURR_EFFECT_GRENADE"), CCharSkills.GetAPFreeActionChance(l_SkillLvl, m_SelectedCharSkill) * 100);
                }
                break;

            case CCharSkills.ECharSkills.EXPLOSIVES:
                {
                    m_SkillDetail_SkillCurrEffect.text = string.Format(CText.GetText("TEAM_SKILL_DETAIL_CURR_BONUS_EXPLOSIVES"), CCharSkills.GetExplosivesSkillDistanceAdd(l_SkillLvl).ToString("F2"));
                    m_SkillDetail_SkillBonusActive.text = string.Format(CText.GetText("TEAM_SKILL_DETAIL_CURR_EFFECT_EXPLOSIVES"), CCharSkills.GetAPFreeActionChance(l_SkillLvl, m_SelectedCharSkill) * 100);
                }
                break;

            case CCharSkills.ECharSkills.CLOSE_COMBAT:
                {
                    // Close combat uses its own hit and critical modifiers rather than a weapon
                    // type.
                    float l_HitProbB = 100 * CCombatMath.GetCloseCombatHitProbModifier(l_SkillLvl);
                    float l_CritProbB = 100 * CCombatMath.GetCloseCombatCritProbModifier(l_SkillLvl);

                    m_SkillDetail_SkillCurrEffect.text = string.Format(CText.GetText("TEAM_SKILL_DETAIL_CURR_BONUS_CLOSE_COMBAT"),
                        l_HitProbB.ToString("F2"), l_CritProbB.ToString("F2"));

                    m_SkillDetail_SkillBonusActive.text = string.Format(CText.GetText("TEAM_SKILL_DETAIL_CURR_EFFECT_CLOSE_COMBAT"), CCharSkills.GetAPFreeActionChance(l_SkillLvl, m_SelectedCharSkill) * 100);
                }
                break;

            case CCharSkills.ECharSkills.MEDICAL:
                {
                    // Medical shows the heal amount at this level.
                    m_SkillDetail_SkillCurrEffect.text = string.Format(CText.GetText("TEAM_SKILL_DETAIL_CURR_BONUS_MEDICAL"), "" + CCharSkills.GetHealAmount(l_SkillLvl));
                    m_SkillDetail_SkillBonusActive.text = string.Format(CText.GetText("TEAM_SKILL_DETAIL_CURR_EFFECT_MEDICAL"), CCharSkills.GetAPFreeActionChance(l_SkillLvl, m_SelectedCharSkill) * 100);
                }
                break;

            case CCharSkills.ECharSkills.MOVEMENT:
                {
                    m_SkillDetail_SkillCurrEffect.text = string.Format(CText.GetText("TEAM_SKILL_DETAIL_CURR_BONUS_MOVEMENT"), "" + CCharSkills.GetMovementSkillDistAdd(l_SkillLvl));
                    // Movement's second line shows the interrupt-avoidance probability instead of
                    // the free-action chance.
                    m_SkillDetail_SkillBonusActive.text = string.Format(CText.GetText("TEAM_SKILL_DETAIL_CURR_EFFECT_MOVEMENT"), (CCharSkills.GetMovementSkillIntrptAvoidProb(l_SkillLvl) * 100));
                }
                break;
        }

        // Shows the free-action chance at the next bonus level, followed by a percent sign,
        // together with that level.
        m_SkillDetail_SkillNextBonusActiveAt.text = string.Format(CText.GetText("TEAM_SKILL_DETAIL_NEXT_BONUS"), CCharSkills.GetAPFreeActionChance(CCharSkills.GetNextBonusSkillLvl(l_SkillLvl), m_SelectedCharSkill) * 100 + "%", CCharSkills.GetNextBonusSkillLvl(l_SkillLvl));

        // A next bonus level of 0 is treated as no further bonus, and the line is blanked.
        if (CCharSkills.GetNextBonusSkillLvl(l_SkillLvl) == 0)
        {
            m_SkillDetail_SkillNextBonusActiveAt.text = string.Empty;
        }

        // Compares the cost of the next level with current experience. With a cost of 150 and 100
        // XP, the invalid text shows, the raise button hides, the warning shows 50, and Back loses
        // its up link and takes focus.
        int l_RaiseCost = CCharSkills.GetSkillRaiseXPCost(l_SkillLvl + 1);
        int l_EXP = CExperiencePoints.GetCurrent();

        if (l_RaiseCost <= l_EXP)
        {
            m_SkillRaiseInfo.text = string.Format(CText.GetText("TEAM_SKILL_DETAIL_RAISE_COST"), l_RaiseCost, l_EXP);
            m_SkillRaiseInfoWarning.gameObject.SetActive(false);
            m_RaiseSkillButton.SetActive(true);

            // Pressing up from Back reaches the raise button.
            m_SkillDetailBackButton.GetComponent<UIButtonKeys>().selectOnUp = m_RaiseSkillButton.GetComponent<UIButtonKeys>();

        }
        else
        {
            m_SkillRaiseInfo.text = string.Format(CText.GetText("TEAM_SKILL_DETAIL_RAISE_COST_INVALID"), l_RaiseCost, l_EXP);

            m_RaiseSkillButton.SetActive(false);//NOT ENOUGH FUNDS
            m_SkillRaiseInfoWarning.gameObject.SetActive(true);
            m_SkillRaiseInfoWarning.text = string.Format(CText.GetText("TEAM_SKILL_DETAIL_RAISE_WARNING"), l_RaiseCost - l_EXP);

            m_SkillDetailBackButton.GetComponent<UIButtonKeys>().selectOnUp = null;

            FocusControl("UI Root (2D)/Camera/Anchor/PanelTeam/SkillDetailWindow/ButtonBack");
        }
    }

    ////////////////////
    private void RaiseCurrentSkill()
    {
        // The raise is ignored once the next level would exceed the maximum.
        int l_PrevSkillLvl = CCharSkills.RestoreSkill(m_SelectedCharSkill, m_InternalTeamNames[m_ActiveSoldierIdx]);


        // trying do to it over finish
        if (l_PrevSkillLvl + 1 > CCharSkills.GetSkillMaxValue())
        {
            return;
        }

        // Does not compare cost with experience itself; it relies on RefreshSkillDetailPanel
        // having hidden the raise button when the cost is not covered.
        CExperiencePoints.Add(-CCharSkills.GetSkillRaiseXPCost(l_PrevSkillLvl + 1));

        // Stores the new level. The refresh below then recomputes the cost and button state for
        // the level after it.
        CCharSkills.StoreSkill(m_SelectedCharSkill, m_InternalTeamNames[m_ActiveSoldierIdx], l_PrevSkillLvl + 1);

        // refresh whole panel info
        RefreshSkillDetailPanel();

        CAnalytics.LogEvent(EAnalyticsEvent.SKILL_RAISED, "Skill", CCharSkills.GetSkillName(m_SelectedCharSkill));


        GA.API.Design.NewEvent("GameFlow:SkillRaised:" + m_SelectedCharSkill.ToString() + ":" + (l_PrevSkillLvl + 1).ToString());

        CLevelInit.SavePS3WiiURegistry();
    }

    ////////////////////
    private void ResetSkills()
    {
        // Resets the stored skills of all four soldiers; the simulated clean install uses it.
        for (int i = 0; i < m_InternalTeamNames.Length; i++)
        {
            CCharSkills.ResetSkills(m_InternalTeamNames[i]);
        }
    }


    ////////////////////
    private void RefreshTextLabels()
    {
        // Defers CText.RefreshLabelTexts by one frame through the coroutine below.
        StartCoroutine(RefreshTextLabelsDelayed());
    }

    ////////////////////
    private IEnumerator RefreshTextLabelsDelayed()
    {
        yield return null;

        CText.RefreshLabelTexts();
    }

    public void FocusOptionsMenu()
    {
        // Links the gamepad toggle and the credits button with up/down keys only when both exist;
        // GameObject.Find returns null for inactive objects.
        GameObject l_CreditsButt = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelOptions/ButtonCredits");

        UIButtonKeys l_CreditsKeys = null;

        if (l_CreditsButt != null)
        {
            l_CreditsKeys = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelOptions/ButtonCredits").GetComponent<UIButtonKeys>();
        }

        GameObject l_GamepadToggle = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelOptions/OptionsContent/BasicOptions/ButtonGamepad");

        if (l_GamepadToggle != null && l_CreditsKeys != null)
        {
            UIButtonKeys l_GamepadButt = l_GamepadToggle.GetComponent<UIButtonKeys>();

            l_GamepadButt.selectOnDown = l_CreditsKeys;
            l_CreditsKeys.selectOnUp = l_GamepadButt;
        }

        // focus back button
        FocusControl("UI Root (2D)/Camera/Anchor/PanelOptions/ButtonBack");

        CText.RefreshLabelTexts();
        // Clears the transition flag directly, in addition to the focus coroutine clearing it.
        m_TransitionsActive = false;
    }

    // TRANSITIONS  
    /////////////////
    private void ShowCredits()
    {
        // Hides the options panel and drops focus before the credits start; StopCreditsRolling
        // shows the panel again.
        m_OptionsPanel.SetActive(false);

        // disable focus so it doesn't pulsate while rolling credits
        ResetFocus();

        StartRollingCredits();
    }

    private void ShowArmoryPanel()
    {
        // Activates the panel before CGUIArmory.ArmoryOpened fills it.
        m_ArmoryPanel.SetActive(true);

        // fill the items with info, initialy
        CGUIArmory.ArmoryOpened();
    }


    private void HideArmoryPanel()
    {
        m_ArmoryPanel.SetActive(true);
    }

    ////////////////////////
    private void RefreshMissionGeneratorTexts()
    {
        // Each type and map value maps to a name key and a description key; all four are localized
        // together below.
        string l_MissionTypeNameTxt = string.Empty;
        string l_MissionDescTxt = string.Empty;

        string l_MissionMapNameTxt = string.Empty;
        string l_MissionMapDescTxt = string.Empty;

        switch (m_CurrGenMissionType)
        {
            case EGeneratedMissionType.RANDOM:
                {
                    l_MissionTypeNameTxt = "MISSION_GENERATOR_MISSION_TYPE_NAME_RANDOM";
                    l_MissionDescTxt = "MISSION_BACKGROUND_RANDOM";
                }
                break;

            case EGeneratedMissionType.ESCAPE_AND_EVASION:
                {
                    l_MissionTypeNameTxt = "MISSION_GENERATOR_MISSION_TYPE_NAME_ESCAPE";
                    l_MissionDescTxt = "MISSION_BACKGROUND_ESCAPE";
                }
                break;

            case EGeneratedMissionType.HOLD_POSITION:
                {
                    l_MissionTypeNameTxt = "MISSION_GENERATOR_MISSION_TYPE_NAME_HOLDPOS";
                    l_MissionDescTxt = "MISSION_BACKGROUND_HOLDPOS";
                }
                break;

            case EGeneratedMissionType.SEARCH_AND_DESTROY:
                {
                    l_MissionTypeNameTxt = "MISSION_GENERATOR_MISSION_TYPE_NAME_SEARCHDESTROY";
                    l_MissionDescTxt = "MISSION_BACKGROUND_SEARCHDESTROY";
                }
                break;

            case EGeneratedMissionType.MOVE_THROUGH:
                {
                    l_MissionTypeNameTxt = "MISSION_GENERATOR_MISSION_TYPE_NAME_MOVETHROUGH";
                    l_MissionDescTxt = "MISSION_BACKGROUND_MOVETHROUGH";
                }
                break;
        }

        switch (m_CurrGenMissionMap)
        {
            case EMissionGeneratorMaps.RANDOM:
                {
                    l_MissionMapNameTxt = "MISSION_GENERATOR_MISSION_MAP_RANDOM";
                    l_MissionMapDescTxt = "MAP_DESCRIPTION_RANDOM";
                }
                break;

            case EMissionGeneratorMaps.MAP_1_1:
                {
                    l_MissionMapNameTxt = "MISSION_GENERATOR_MISSION_MAP_1_1";
                    l_MissionMapDescTxt = "MAP_DESCRIPTION_1_1";
                }
                break;

            case EMissionGeneratorMaps.MAP_1_2:
                {
                    l_MissionMapNameTxt = "MISSION_GENERATOR_MISSION_MAP_1_2";
                    l_MissionMapDescTxt = "MAP_DESCRIPTION_1_2";
                }
                break;

            case EMissionGeneratorMaps.MAP_1_3:
                {
                    l_MissionMapNameTxt = "MISSION_GENERATOR_MISSION_MAP_1_3";
                    l_MissionMapDescTxt = "MAP_DESCRIPTION_1_3";
                }
                break;

            case EMissionGeneratorMaps.MAP_1_4:
                {
                    l_MissionMapNameTxt = "MISSION_GENERATOR_MISSION_MAP_1_4";
                    l_MissionMapDescTxt = "MAP_DESCRIPTION_1_4";
                }
                break;

            case EMissionGeneratorMaps.MAP_1_5:
                {
                    l_MissionMapNameTxt = "MISSION_GENERATOR_MISSION_MAP_1_5";
                    l_MissionMapDescTxt = "MAP_DESCRIPTION_1_5";
                }
                break;

            case EMissionGeneratorMaps.MAP_2_1:
                {
                    l_MissionMapNameTxt = "MISSION_GENERATOR_MISSION_MAP_2_1";
                    l_MissionMapDescTxt = "MAP_DESCRIPTION_2_1";
                }
                break;

            case EMissionGeneratorMaps.MAP_2_2:
                {
                    l_MissionMapNameTxt = "MISSION_GENERATOR_MISSION_MAP_2_2";
                    l_MissionMapDescTxt = "MAP_DESCRIPTION_2_2";
                }
                break;

            case EMissionGeneratorMaps.MAP_2_3:
                {
                    l_MissionMapNameTxt = "MISSION_GENERATOR_MISSION_MAP_2_3";
                    l_MissionMapDescTxt = "MAP_DESCRIPTION_2_3";
                }
                break;

            case EMissionGeneratorMaps.MAP_2_4:
                {
                    l_MissionMapNameTxt = "MISSION_GENERATOR_MISSION_MAP_2_4";
                    l_MissionMapDescTxt = "MAP_DESCRIPTION_2_4";
                }
                break;

            case EMissionGeneratorMaps.MAP_2_5:
                {
                    l_MissionMapNameTxt = "MISSION_GENERATOR_MISSION_MAP_2_5";
                    l_MissionMapDescTxt = "MAP_DESCRIPTION_2_5";
                }
                break;

            case EMissionGeneratorMaps.NONE:
                {
                    l_MissionMapNameTxt = "MISSION_GENERATOR_MISSION_MAP_NONE";
                    l_MissionMapDescTxt = "MAP_DESCRIPTION_NONE";
                }
                break;
        }


        m_MissionGeneratorTypeName.text = CText.GetText(l_MissionTypeNameTxt);
        m_MissionGeneratorTypeDesc.text = CText.GetText(l_MissionDescTxt);
        m_MissionGeneratorMapName.text = CText.GetText(l_MissionMapNameTxt);
        m_MissionGeneratorMapDesc.text = CText.GetText(l_MissionMapDescTxt);

        // Checks generated mission 5 of campaign 1 directly.
        bool l_SecondCampaignUnlocked = CLevelUnlocking.GetLevelGenMissionUnlockState(1, 5);

        // if at least one is unlocked
        if (m_NoMapsUnlocked == false && l_SecondCampaignUnlocked == false)
        {
            {
                // The more-maps hint appears while at least one map is unlocked and generated
                // mission 5 of campaign 1 is still locked.
                m_MissionGeneratorMapDescInfo.text = CText.GetText("MISSION_GENERATOR_MORE_MAPS_INFO");
            }
        }
    }

    //////////////////
    private void ChangeMissionGeneratorType()
    {
        // Cycles the five types in the order RANDOM, MOVE_THROUGH, ESCAPE_AND_EVASION,
        // SEARCH_AND_DESTROY, HOLD_POSITION, then back to RANDOM.
        switch (m_CurrGenMissionType)
        {
            case EGeneratedMissionType.RANDOM:
                {
                    m_CurrGenMissionType = EGeneratedMissionType.MOVE_THROUGH;
                }
                break;

            case EGeneratedMissionType.ESCAPE_AND_EVASION:
                {
                    m_CurrGenMissionType = EGeneratedMissionType.SEARCH_AND_DESTROY;
                }
                break;

            case EGeneratedMissionType.HOLD_POSITION:
                {
                    m_CurrGenMissionType = EGeneratedMissionType.RANDOM;
                }
                break;

            case EGeneratedMissionType.SEARCH_AND_DESTROY:
                {
                    m_CurrGenMissionType = EGeneratedMissionType.HOLD_POSITION;
                }
                break;

            case EGeneratedMissionType.MOVE_THROUGH:
                {
                    m_CurrGenMissionType = EGeneratedMissionType.ESCAPE_AND_EVASION;
                }
                break;

        }

        RefreshMissionGeneratorTexts();
    }

    //////////////////
    private void ChangeMissionGeneratorMap()
    {
        // Steps to the next map, recursing past any map whose generated mission is locked. Each
        // recursive call refreshes the texts itself, and the return skips the outer refresh.
        switch (m_CurrGenMissionMap)
        {
            case EMissionGeneratorMaps.NONE:
                {
                    // NONE stays NONE, so with no unlocked maps the button only refreshes the
                    // texts.
                    m_CurrGenMissionMap = EMissionGeneratorMaps.NONE;
                }
                break;

            case EMissionGeneratorMaps.RANDOM:
                {
                    // RANDOM moves to MAP_1_1 without an unlock check.
                    m_CurrGenMissionMap = EMissionGeneratorMaps.MAP_1_1;
                }
                break;

            case EMissionGeneratorMaps.MAP_1_1:
                {
                    m_CurrGenMissionMap = EMissionGeneratorMaps.MAP_1_2;

                    // if map not unlocked, proceed to next map
                    if (CLevelUnlocking.GetLevelGenMissionUnlockState(1, 2) == false)
                    { ChangeMissionGeneratorMap(); return; }
                }
                break;

            case EMissionGeneratorMaps.MAP_1_2:
                {
                    m_CurrGenMissionMap = EMissionGeneratorMaps.MAP_1_3;

                    // if map not unlocked, proceed to next map
                    if (CLevelUnlocking.GetLevelGenMissionUnlockState(1, 3) == false)
                    { ChangeMissionGeneratorMap(); return; }
                }
                break;

            case EMissionGeneratorMaps.MAP_1_3:
                {
                    m_CurrGenMissionMap = EMissionGeneratorMaps.MAP_1_4;

                    // if map not unlocked, proceed to next map
                    if (CLevelUnlocking.GetLevelGenMissionUnlockState(1, 4) == false)
                    { ChangeMissionGeneratorMap(); return; }
                }
                break;

            case EMissionGeneratorMaps.MAP_1_4:
                {
                    m_CurrGenMissionMap = EMissionGeneratorMaps.MAP_1_5;

                    // if map not unlocked, proceed to next map
                    if (CLevelUnlocking.GetLevelGenMissionUnlockState(1, 5) == false)
                    { ChangeMissionGeneratorMap(); return; }
                }
                break;

            case EMissionGeneratorMaps.MAP_1_5:
                {
                    // Crossing into the second campaign's maps checks campaign 2's generated
                    // missions.
                    m_CurrGenMissionMap = EMissionGeneratorMaps.MAP_2_1;

                    // if map not unlocked, proceed to next map
                    if (CLevelUnlocking.GetLevelGenMissionUnlockState(2, 1) == false)
                    { ChangeMissionGeneratorMap(); return; }
                }
                break;

            case EMissionGeneratorMaps.MAP_2_1:
                {
                    m_CurrGenMissionMap = EMissionGeneratorMaps.MAP_2_2;

                    // if map not unlocked, proceed to next map
                    if (CLevelUnlocking.GetLevelGenMissionUnlockState(2, 2) == false)
                    { ChangeMissionGeneratorMap(); return; }
                }
                break;

            case EMissionGeneratorMaps.MAP_2_2:
                {
                    m_CurrGenMissionMap = EMissionGeneratorMaps.MAP_2_3;

                    // if map not unlocked, proceed to next map
                    if (CLevelUnlocking.GetLevelGenMissionUnlockState(2, 3) == false)
                    { ChangeMissionGeneratorMap(); return; }
                }
                break;

            case EMissionGeneratorMaps.MAP_2_3:
                {
                    m_CurrGenMissionMap = EMissionGeneratorMaps.MAP_2_4;

                    // if map not unlocked, proceed to next map
                    if (CLevelUnlocking.GetLevelGenMissionUnlockState(2, 4) == false)
                    { ChangeMissionGeneratorMap(); return; }
                }
                break;

            case EMissionGeneratorMaps.MAP_2_4:
                {
                    m_CurrGenMissionMap = EMissionGeneratorMaps.MAP_2_5;

                    // if map not unlocked, proceed to next map
                    if (CLevelUnlocking.GetLevelGenMissionUnlockState(2, 5) == false)
                    { ChangeMissionGeneratorMap(); return; }
                }
                break;

            case EMissionGeneratorMaps.MAP_2_5:
                {
                    // After the last map, the cycle returns to RANDOM, which is kept only if
                    // generated mission 2 of campaign 1 is unlocked; otherwise it recurses on to
                    // MAP_1_1. From MAP_1_2, with 1_3 to 2_5 locked, one press walks past every
                    // locked map and lands on RANDOM.
                    m_CurrGenMissionMap = EMissionGeneratorMaps.RANDOM;

                    // if map not unlocked, proceed to next map
                    if (CLevelUnlocking.GetLevelGenMissionUnlockState(1, 2) == false)
                    { ChangeMissionGeneratorMap(); return; }
                }
                break;
        }

        RefreshMissionGeneratorTexts();
    }

    private void LoadGeneratedMission()
    {
        // These stay -1 only on the paths that return early.
        int l_CampaignToLoad = -1;
        int l_MissionToLoad = -1;

        switch (m_CurrGenMissionMap)
        {
            case EMissionGeneratorMaps.NONE:
                {
                    // Nothing loads while no map is available.
                    return;
                }

            case EMissionGeneratorMaps.RANDOM:
                {
                    // RANDOM is replaced by a concrete map drawn from CAMPAIGN_BT, and the
                    // recursion loads it. The chosen map stays in m_CurrGenMissionMap.
                    m_CurrGenMissionMap = GetRandomUnlockedMap(CLevelUnlocking.CAMPAIGN_BT);
                    LoadGeneratedMission();
                    return;
                }

            case EMissionGeneratorMaps.MAP_1_1:
                {
                    l_MissionToLoad = 1;
                    l_CampaignToLoad = CLevelUnlocking.CAMPAIGN_BT;
                }
                break;

            case EMissionGeneratorMaps.MAP_1_2:
                {
                    l_MissionToLoad = 2;
                    l_CampaignToLoad = CLevelUnlocking.CAMPAIGN_BT;
                }
                break;

            case EMissionGeneratorMaps.MAP_1_3:
                {
                    l_MissionToLoad = 3;
                    l_CampaignToLoad = CLevelUnlocking.CAMPAIGN_BT;
                }
                break;

            case EMissionGeneratorMaps.MAP_1_4:
                {
                    l_MissionToLoad = 4;
                    l_CampaignToLoad = CLevelUnlocking.CAMPAIGN_BT;
                }
                break;

            case EMissionGeneratorMaps.MAP_1_5:
                {
                    l_MissionToLoad = 5;
                    l_CampaignToLoad = CLevelUnlocking.CAMPAIGN_BT;
                }
                break;

            case EMissionGeneratorMaps.MAP_2_1:
                {
                    l_MissionToLoad = 1;
                    l_CampaignToLoad = CLevelUnlocking.CAMPAIGN_CLIFF;
                }
                break;

            case EMissionGeneratorMaps.MAP_2_2:
                {
                    l_MissionToLoad = 2;
                    l_CampaignToLoad = CLevelUnlocking.CAMPAIGN_CLIFF;
                }
                break;

            case EMissionGeneratorMaps.MAP_2_3:
                {
                    l_MissionToLoad = 3;
                    l_CampaignToLoad = CLevelUnlocking.CAMPAIGN_CLIFF;
                }
                break;

            case EMissionGeneratorMaps.MAP_2_4:
                {
                    l_MissionToLoad = 4;
                    l_CampaignToLoad = CLevelUnlocking.CAMPAIGN_CLIFF;
                }
                break;

            case EMissionGeneratorMaps.MAP_2_5:
                {
                    l_MissionToLoad = 5;
                    l_CampaignToLoad = CLevelUnlocking.CAMPAIGN_CLIFF;
                }
                break;
        }

        // The type is stored before loading. noCutscene = true below makes LoadGame load the level
        // itself rather than the campaign intro or outro.
        CTransLevelData.SetGeneratedMissionType(m_CurrGenMissionType);

        StartCoroutine(LoadGame(l_CampaignToLoad, l_MissionToLoad, true));
    }

    private EMissionGeneratorMaps GetRandomUnlockedMap(int campaginIdx)
    {
        // Counts the unlocked generated missions 1 to 5 of the given campaign and picks a number
        // from 1 to that count. With 3 unlocked, Random.Range(0, 3) gives 0 to 2, which maps to
        // MAP_1_1 to MAP_1_3. The pick covers exactly the unlocked maps only when they are
        // missions 1 to n.
        int l_UnlockedMissions = 0;

        for (int i = 1; i <= 5; i++)
        {
            if (CLevelUnlocking.GetLevelGenMissionUnlockState(campaginIdx, i) == true)
            {
                l_UnlockedMissions++;
            }
        }

        // Unity's integer Random.Range excludes the maximum, and with a count of 0 it returns 0,
        // so the result is MAP_1_1.
        int l_RandomIdx = Random.Range(0, l_UnlockedMissions) + 1;

        switch (l_RandomIdx)
        {
            case 1: return EMissionGeneratorMaps.MAP_1_1;
            case 2: return EMissionGeneratorMaps.MAP_1_2;
            case 3: return EMissionGeneratorMaps.MAP_1_3;
            case 4: return EMissionGeneratorMaps.MAP_1_4;
            case 5: return EMissionGeneratorMaps.MAP_1_5;
            case 6: return EMissionGeneratorMaps.MAP_2_1;
            case 7: return EMissionGeneratorMaps.MAP_2_2;
            case 8: return EMissionGeneratorMaps.MAP_2_3;
            case 9: return EMissionGeneratorMaps.MAP_2_4;
            case 10: return EMissionGeneratorMaps.MAP_2_5;
        }

        return EMissionGeneratorMaps.MAP_1_1;
    }

    private void DbgSimulateClearInstall()
    {
        // Debug reset: clears the save and every PlayerPrefs key, re-initializes level unlocking
        // and the generated map, then restores first-start values, the armory item list and the
        // starting skills.
        CSaveGame.ClearSave();
        PlayerPrefs.DeleteAll();
        CLevelUnlocking.InitLevelUnlocking();

        // refresh generated mission info
        RefreshGenMissionMap();

        // Runs on CLevelInit's own instance, so the coroutine is independent of this menu's
        // coroutines.
        CLevelInit.s_Instance.StartCoroutine(CLevelInit.s_Instance.InitFirstGameStartValues());
        CArmory.InitArmoryItemList();

        // also reset team skills
        ResetSkills();
        CGameplayInitValues.SetInitCharacterSkills();
    }

    private void DbgUnlockAllMissions()
    {
        // Unlocks everything, then refreshes the mission buttons and the generated map.
        // RefreshMissionScreen needs a selected campaign.
        CLevelUnlocking.UnlockAllMissions();

        RefreshMissionScreen();

        // refresh generated mission info
        RefreshGenMissionMap();
    }

    private void RefreshGenMissionMap(bool refreshTexts = true)
    {
        // NONE while generated mission 1 of campaign 1 is locked. RANDOM once mission 2 is also
        // unlocked, so that there is a choice; otherwise MAP_1_1.
        m_NoMapsUnlocked = (CLevelUnlocking.GetLevelGenMissionUnlockState(1, 1) == false);

        if (m_NoMapsUnlocked == true)
        {
            m_CurrGenMissionMap = EMissionGeneratorMaps.NONE;
        }
        else
        {
            if (CLevelUnlocking.GetLevelGenMissionUnlockState(1, 2) == true)
            { m_CurrGenMissionMap = EMissionGeneratorMaps.RANDOM; }
            else
            { m_CurrGenMissionMap = EMissionGeneratorMaps.MAP_1_1; }
        }

        // Awake passes false because Start fills the labels later.
        if (refreshTexts == true)
        {
            RefreshMissionGeneratorTexts();
        }
    }

    //////////////////
    private void DebugUnlockClicked()
    {
        // Hidden unlock: five clicks, each within 0.5 s of the previous one, unlock every mission.
        // It is ignored in the demo.
        if (CTools.IsDemo() == true)
        {
            // no debug in the demo!
            return;
        }
        // Clicks at 0.0, 0.3, 0.6, 0.9 and 1.2 s reach 5. A gap of 0.6 s resets the count to 0
        // before the increment, leaving 1.
        if (Time.time - m_LastTimeDebugUnlockBtnClicked > 0.5f)
        {
            m_DebugUnlockClickedTimes = 0;
        }

        m_LastTimeDebugUnlockBtnClicked = Time.time;

        m_DebugUnlockClickedTimes++;

        // The check is for exactly 5, so a sixth quick click does not unlock again.
        if (m_DebugUnlockClickedTimes == 5)
        {
            CLevelUnlocking.UnlockAllMissions();
        }
    }

    private void DbgAddXP()
    {
        // Adds 200 experience and refreshes the detail panel so the raise button reflects it.
        CExperiencePoints.Add(200);

        RefreshSkillDetailPanel();
    }

    private void MenuTransitionStarted()
    {
        // Blocks back presses until a Focus method or FocusControlCor clears the flag. It also
        // hides the demo arrows, which FocusCampaingMenu and FocusMissionList show again.
        m_TransitionsActive = true;

        if (m_DemoBootCCampArrow != null)
        {
            m_DemoBootCCampArrow.enabled = false;
        }

        if (m_DemoNoDealCampArrow != null)
        {
            m_DemoNoDealCampArrow.enabled = false;
        }

        if (m_DemoScene_0_0_Arrow != null)
        {
            m_DemoScene_0_0_Arrow.enabled = false;
        }

        if (m_DemoScene_2_4_Arrow != null)
        {
            m_DemoScene_2_4_Arrow.enabled = false;
        }

    }

    private void MenuTransitionStopped()
    {
        m_TransitionsActive = false;
    }

    public void ShowGamepadButtonIcons(bool show)
    {
        // The buy-credits gamepad icon follows the connection state that Update passes in.
        m_BuyCredsGamePadButtIcon.enabled = show;
    }

    private void PlayRandomSoldierTalk()
    {
        // Random.Range(1, 4) on ints gives 1, 2 or 3. A roll of 2 for soldier index 1 plays the
        // key INGAME_TALK_SELECTED_, then that soldier's upper-cased team name, then _2.
        CSpeech.PlaySpeech("INGAME_TALK_SELECTED_" + m_InternalTeamNames[m_ActiveSoldierIdx].ToUpper() + "_" + UnityEngine.Random.Range(1, 4), null, 1.0f);
    }

    /// <summary>
    /// Gets current menu state
    /// </summary>
    /// <returns></returns>
    public static EMenuState GetMenuState()
    {
        // Needs s_Instance set.
        return s_Instance.m_MenuState;
    }

    /// <summary>
    /// Refreshes ALL armory text labels
    /// </summary>
    private void RefreshArmoryTexts()
    {
        CGUIArmory.RefreshAll();
    }

    private void HideOptionsPanel()
    {
        m_OptionsPanel.SetActive(false);
    }

    private void OpenOptionsMenuDelayed()
    {
        StartCoroutine(OpenOptionsMenuDelayerCor());
    }

    private IEnumerator OpenOptionsMenuDelayerCor()
    {
        // Waits 1 s before showing options, then records OPTIONS and focuses the panel.
        yield return new WaitForSeconds(1.0f);

        m_OptionsPanel.SetActive(true);

        m_MenuState = EMenuState.OPTIONS;

        FocusOptionsMenu();
    }

    private void ShowAchievements()
    {
        CGameServicesAbstraction.ShowAchievements();
    }

    private void ShowLeaderboards()
    {
        CGameServicesAbstraction.ShowLeaderboards();
    }

    private void authenticationSucceededEvent(string param)
    {
        // A successful login calls FocusGoogleMenu, which refreshes the login labels and also sets
        // GOOGLE_MENU and moves focus there.
        FocusGoogleMenu();
    }


    private void LoginToGPlus()
    {
        // sign out if we were logged in

        if (CGameServicesAbstraction.IsLoggedIn() == true)
        {
            // Logs out first, so pressing while signed in starts a fresh sign-in.
            CGameServicesAbstraction.LogOut();
        }

        CGameServicesAbstraction.LogIn();
    }

    private void OnApplicationQuit()
    {
        // prevent quitting
        if (m_AllowQuit == false)
        {
            // Cancels the quit and shows the demo panel, which sets m_AllowQuit so that its
            // countdown or exit button can quit.
            Application.CancelQuit();

            ShowDemoPanel();

        }
    }

    private void QuitGame()
    {
        // The demo on a computer shows the demo panel instead of quitting; everywhere else the
        // application quits.
        if (CTools.IsDemo() == true)
        {
            if (CTools.PlayedOnComputer() == true)
            {
                ShowDemoPanel();
            }
            else
            {
                Application.Quit();
            }
        }
        else
        {
            Application.Quit();
        }
    }

    private void ResetCurrCharSkills()
    {
        // also need to confirm
        if (skillResetConfirmed == true)
        {
            // The second press performs the reset. Refunds from all nine skills of the current
            // soldier are summed, and 80% is returned, truncated: 333 refunded gives (int)266.4 =
            // 266.
            int l_ResetExp = 0;

            l_ResetExp += CCharSkills.RefundPoints(CCharSkills.ECharSkills.EXPLOSIVES, m_InternalTeamNames[m_ActiveSoldierIdx]);
            l_ResetExp += CCharSkills.RefundPoints(CCharSkills.ECharSkills.GRENADE, m_InternalTeamNames[m_ActiveSoldierIdx]);
            l_ResetExp += CCharSkills.RefundPoints(CCharSkills.ECharSkills.MEDICAL, m_InternalTeamNames[m_ActiveSoldierIdx]);
            l_ResetExp += CCharSkills.RefundPoints(CCharSkills.ECharSkills.MOVEMENT, m_InternalTeamNames[m_ActiveSoldierIdx]);
            l_ResetExp += CCharSkills.RefundPoints(CCharSkills.ECharSkills.RIFLES, m_InternalTeamNames[m_ActiveSoldierIdx]);
            l_ResetExp += CCharSkills.RefundPoints(CCharSkills.ECharSkills.CLOSE_COMBAT, m_InternalTeamNames[m_ActiveSoldierIdx]);
            l_ResetExp += CCharSkills.RefundPoints(CCharSkills.ECharSkills.LMACHINE_GUNS, m_InternalTeamNames[m_ActiveSoldierIdx]);
            l_ResetExp += CCharSkills.RefundPoints(CCharSkills.ECharSkills.SHOTGUNS, m_InternalTeamNames[m_ActiveSoldierIdx]);
            l_ResetExp += CCharSkills.RefundPoints(CCharSkills.ECharSkills.SNIPER_RIFLES, m_InternalTeamNames[m_ActiveSoldierIdx]);

            // 80% of worth
            l_ResetExp = (int)(l_ResetExp * 0.8f);

            CExperiencePoints.Add(l_ResetExp);

            RefreshSkillDetailPanel();


            RefreshSkillValuesInList();


            // Cleared while the reset button is still active, because the setter restores the
            // button's label only when the button is active. The button is hidden right after.
            skillResetConfirmed = false;

            m_ResetSkillsButton.SetActive(false);
            FocusControl("UI Root (2D)/Camera/Anchor/PanelTeam/SkillsPanel/ButtonBack");
        }
        else
        {
            // The first press only arms the confirmation, switching the button to its confirm text
            // and showing the penalty label.
            skillResetConfirmed = true;
        }

        // Runs on both presses.
        CLevelInit.SavePS3WiiURegistry();
    }

    private void ShowResetSkillsButtons()
    {
        // The reset button shows only when the soldier has spent skill points, and only then does
        // Prev's left link point to it.
        if (CCharSkills.GetSkillsTotal(m_InternalTeamNames[m_ActiveSoldierIdx]) > 0)
        {
            m_ResetSkillsButton.SetActive(true);
            GameObject.Find("UI Root (2D)/Camera/Anchor/PanelTeam/SkillsPanel/ButtonPrev").GetComponent<UIButtonKeys>().selectOnLeft = m_ResetSkillsButton.GetComponent<UIButtonKeys>();
        }
        else
        {
            m_ResetSkillsButton.SetActive(false);
            GameObject.Find("UI Root (2D)/Camera/Anchor/PanelTeam/SkillsPanel/ButtonPrev").GetComponent<UIButtonKeys>().selectOnLeft = null;
        }
    }

    /// <summary>
    /// The setter forces false while the reset button is inactive and leaves the labels alone.
    /// Otherwise it toggles the penalty label and switches the button text between the confirm and
    /// normal keys.
    /// </summary>
    private bool skillResetConfirmed
    {
        get
        {
            return m_SkillResetConfimed;
        }
        set
        {
            if (m_ResetSkillsButton.activeInHierarchy == false)
            {
                m_SkillResetConfimed = false;
            }
            else
            {
                m_SkillResetConfimed = value;
                GameObject.Find("UI Root (2D)/Camera/Anchor/PanelTeam/SkillsPanel/ButtonReset/LabelPenalty").GetComponent<UILabel>().enabled = value;

                CText.RefreshLabelTexts();

                if (value)
                {
                    GameObject.Find("UI Root (2D)/Camera/Anchor/PanelTeam/SkillsPanel/ButtonReset/Label").GetComponent<UILabel>().text = CText.GetText("TEAM_RESET_SKILLS_CONFIRM");
                }
                else
                {
                    GameObject.Find("UI Root (2D)/Camera/Anchor/PanelTeam/SkillsPanel/ButtonReset/Label").GetComponent<UILabel>().text = CText.GetText("TEAM_RESET_SKILLS");
                }
            }
        }
    }

    ////////////////////////
    private void ShowDemoPanel()
    {

        // Without a demo panel in the scene nothing happens, and m_AllowQuit keeps its value.
        if (m_DemoPanel == null)
        {
            return;
        }

        // Allows quitting, so the countdown, the exit button or a second quit request can close
        // the app.
        m_AllowQuit = true;

        m_DemoPanel.SetActive(true);

        UICamera.selectedObject = m_DemoExitButton;

        CText.RefreshLabelTexts();
        // Selects the exit button, then starts a 10 s countdown.
        StartCoroutine(DemoEndCountDown());

    }

    private IEnumerator DemoEndCountDown()
    {
        // Shows 10 down to 1, one second each, then quits after about 10 s.
        int l_SecondsLeft = 10;

        while (l_SecondsLeft > 0)
        {
            m_DemoCounter.text = "" + l_SecondsLeft;
            yield return new WaitForSeconds(1.0f);
            l_SecondsLeft--;
        }

        m_AllowQuit = true;
        Application.Quit();
    }

    private void DemoInstantQuit()
    {
        // close the app
        m_AllowQuit = true;
        Application.Quit();
    }

    private void BuyGameURL()
    {

        // Opens a store page chosen by platform: one for computers, one shared by the iPhone and
        // MetroPlayerARM players, and one for every other platform.
        if (CTools.PlayedOnComputer() == true)
        {
            Application.OpenURL("http://store.steampowered.com/app/STEAM_APP_ID/");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Application.OpenURL("https://itunes.apple.com/us/app/arma-tactics/idAPPSTORE_APP_ID?ls=1&mt=8");
        }
        else if (Application.platform == RuntimePlatform.MetroPlayerARM)
        {
            Application.OpenURL("https://itunes.apple.com/us/app/arma-tactics/idAPPSTORE_APP_ID?ls=1&mt=8");
        }
        else
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=ANDROID_PACKAGE_ID");
        }

    }

    private void BuyGame()
    {
        BuyGameURL();
    }

    private void DemoBuyGame()
    {
        // Opens the store page, then quits.
        BuyGameURL();
        Application.Quit();
    }
    ////////////////////////
    /// <summary>
    /// Toggles Camera_Main accordingly to user settings in previous menu screen
    /// </summary>
    public static void ToggleEnhMenuCamera()
    {
        // When no preference was saved, the default is whether CTools judges the device good
        // enough for enhanced graphics.
        bool l_EnhEnabled = CTools.RestoreBool("Prefs_EnhGFXEnabled", CTools.IsDeviceGoodForEnhGFX(), CPlayerID.GetPlayerName());

        GameObject l_EnhMenuCamera = GameObject.Find("Camera Main");

        if (l_EnhMenuCamera == null)
        {
            return;
        }

        if (l_EnhEnabled == true)
        {
            // The broadcast reaches the camera and its children; DontRequireReceiver avoids errors
            // where no component handles the message.
            l_EnhMenuCamera.BroadcastMessage("Activate", null, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            l_EnhMenuCamera.BroadcastMessage("Deactivate", null, SendMessageOptions.DontRequireReceiver);
        }
    }


    // neednt be an output, just check the letters
    private const string m_CheatString = "IWANTARMA";
    /// <summary>
    /// Number of cheat letters typed in order so far, which is also the index of the next expected
    /// letter.
    /// </summary>
    private int m_CheatLettersMatched = 0;

    private void ListenForCheats()
    {
        // cheat can be typed in main menu, or campaign menu (when no campaign is selected)
        if (Input.anyKeyDown == false) { return; }
        // Listens only in the main menu, campaign and mission list states, and not at all in the
        // demo.
        if (m_MenuState != EMenuState.MAIN_MENU && m_MenuState != EMenuState.CAMPAIGN && m_MenuState != EMenuState.MISSION_LIST)
        {
            return;
        }

        if (CTools.IsDemo() == true)
        {
            return;
        }

        // Only letters that occur in the cheat string are recognized; any other key returns
        // without touching the progress.
        char l_KeyPressed = ' ';

        if (Input.GetKeyDown(KeyCode.A) == true)
        {
            l_KeyPressed = 'A';
        }
        else if (Input.GetKeyDown(KeyCode.I) == true)
        {
            l_KeyPressed = 'I';
        }
        else if (Input.GetKeyDown(KeyCode.W) == true)
        {
            l_KeyPressed = 'W';
        }
        else if (Input.GetKeyDown(KeyCode.N) == true)
        {
            l_KeyPressed = 'N';
        }
        else if (Input.GetKeyDown(KeyCode.T) == true)
        {
            l_KeyPressed = 'T';
        }
        else if (Input.GetKeyDown(KeyCode.R) == true)
        {
            l_KeyPressed = 'R';
        }
        else if (Input.GetKeyDown(KeyCode.M) == true)
        {
            l_KeyPressed = 'M';
        }
        else
        {
            return;
        }


        // A matching letter advances the counter. After the full string, it resets, unlocks all
        // missions and refreshes the current screen, or clicks Play in the main menu.
        if (l_KeyPressed == m_CheatString[m_CheatLettersMatched])
        {
            m_CheatLettersMatched++;

            if (m_CheatLettersMatched == m_CheatString.Length)
            {
                m_CheatLettersMatched = 0;

                CLevelUnlocking.UnlockAllMissions();

                if (m_MenuState == EMenuState.CAMPAIGN)
                {
                    FocusCampaingMenu();
                }
                else
                    if (m_MenuState == EMenuState.MISSION_LIST)
                    {
                        FocusMissionList();
                    }
                    else
                    {
                        GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonPlay").SendMessage("OnClick");
                    }


            }
        }
        else
            if (Input.GetKeyDown(KeyCode.I) == true)
            {
                m_CheatLettersMatched = 1;
            }
            else
            {
                m_CheatLettersMatched = 0;
            }
    }

    private void LoadSavedGame()
    {
        // The level mode is reset before loading a save.
        CTransLevelData.SetLevelMode(CTransLevelData.ELevelMode.NOT_DEF);

        StartCoroutine(LoadSavedGameCoroutine());
    }

    private IEnumerator LoadSavedGameCoroutine()
    {
        int l_CampIdx = -1;
        int l_LvlIdx = -1;

        // Campaign and level come from the saved game; LoadGame's campaign 0 remapping still
        // applies to them.
        CLoadGame.GetSavedGameLvlInfo(out l_CampIdx, out l_LvlIdx);

        // Tells the next level to load the saved state, and noCutscene keeps LoadGame from routing
        // to an intro or outro.
        CTransLevelData.SetLoadSavedGameOnInit(true);

        StartCoroutine(LoadGame(l_CampIdx, l_LvlIdx, true));

        yield break;
    }

    private void ToogleVersionSpecificsButtons()
    {

        // Android full versions that are not on a streaming box hide the exit button. With
        // non-Kindle services, the Google Play button links down to Continue, or to itself when
        // there is no save. With Kindle services, it is relabelled with the AMAZON_GAME_CIRCLE
        // text and its gamepad icon is hidden.
        if (Application.platform == RuntimePlatform.Android && CTools.IsDemo() == false && CTools.IsAmazonStreamingBox() == false)
        {

            m_ExitButton.SetActive(false);

            if (CGameServicesAbstraction.GetServicesName() != EGameServicesName.KINDLE)
            {

                if (m_ContinueGameButton.activeInHierarchy == true)
                {
                    GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonGooglePlay").GetComponent<UIButtonKeys>().selectOnDown = m_ContinueGameButton.GetComponent<UIButtonKeys>();
                }
                else
                {
                    GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonGooglePlay").GetComponent<UIButtonKeys>().selectOnDown = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonGooglePlay").GetComponent<UIButtonKeys>();
                }
            }
            else
            {
                GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonGooglePlay/Label").GetComponent<UILabel>().text = CText.GetText("AMAZON_GAME_CIRCLE");
                GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonGooglePlay/GamepadIcon").SetActive(false);
            }
        }
        else
        {
            // On every other setup, the Google Play button is removed.
            GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonGooglePlay").SetActive(false);

            //
            /// define all platforms which HAVENT exit button - iphone, ipad, ios, ANDORID, AMAZON STREAMING BOX
            //
            if (Application.platform != RuntimePlatform.WindowsPlayer && Application.platform != RuntimePlatform.OSXPlayer && Application.platform != RuntimePlatform.LinuxPlayer &&
                Application.isEditor == false)
            {

                // Platforms other than the Windows, Mac and Linux players and the editor get no
                // exit button. The demo links Options down to the buy button; full versions link
                // Options down to Continue, or loop Options and Play when there is no save.
                if (CTools.IsDemo() == true)
                {
                    GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonOptions").GetComponent<UIButtonKeys>().selectOnDown = m_DemoMMBuyButton.GetComponent<UIButtonKeys>();
                    m_DemoMMBuyButton.GetComponent<UIButtonKeys>().selectOnUp = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonOptions").GetComponent<UIButtonKeys>();
                }
                else
                    if (m_ContinueGameButton.activeInHierarchy == true)
                    {
                        GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonOptions").GetComponent<UIButtonKeys>().selectOnDown = m_ContinueGameButton.GetComponent<UIButtonKeys>();
                    }
                    else
                    {
                        GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonOptions").GetComponent<UIButtonKeys>().selectOnDown = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonPlay").GetComponent<UIButtonKeys>();
                        GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonPlay").GetComponent<UIButtonKeys>().selectOnUp = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonOptions").GetComponent<UIButtonKeys>();
                    }

                m_ExitButton.SetActive(false);
            }
            else
                if (CTools.PlayedOnComputer() == true)
                {
                    // On computers, the exit button is shown and placed below Options and above
                    // Continue or Play. The demo on a computer puts the buy button below Exit and
                    // above Continue or Play.
                    GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonOptions").GetComponent<UIButtonKeys>().selectOnDown = m_ExitButton.GetComponent<UIButtonKeys>();

                    if (m_ContinueGameButton.activeInHierarchy == true)
                    {
                        m_ExitButton.GetComponent<UIButtonKeys>().selectOnDown = m_ContinueGameButton.GetComponent<UIButtonKeys>();

                        if (CTools.IsDemo() == true && CTools.PlayedOnComputer() == true)
                        {
                            m_ContinueGameButton.GetComponent<UIButtonKeys>().selectOnUp = m_DemoMMBuyButton.GetComponent<UIButtonKeys>();
                        }
                        else
                        {
                            m_ContinueGameButton.GetComponent<UIButtonKeys>().selectOnUp = m_ExitButton.GetComponent<UIButtonKeys>();
                        }
                    }
                    else
                    {
                        m_ExitButton.GetComponent<UIButtonKeys>().selectOnDown = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonPlay").GetComponent<UIButtonKeys>();

                        if (CTools.IsDemo() == true && CTools.PlayedOnComputer() == true)
                        {
                            GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonPlay").GetComponent<UIButtonKeys>().selectOnUp = m_DemoMMBuyButton.GetComponent<UIButtonKeys>();
                        }
                        else
                        {
                            GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonPlay").GetComponent<UIButtonKeys>().selectOnUp = m_ExitButton.GetComponent<UIButtonKeys>();
                        }
                    }

                    if (CTools.IsDemo() == true && CTools.PlayedOnComputer() == true)
                    {
                        m_ExitButton.GetComponent<UIButtonKeys>().selectOnDown = m_DemoMMBuyButton.GetComponent<UIButtonKeys>();
                    }

                    GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonOptions").GetComponent<UIButtonKeys>().selectOnDown = m_ExitButton.GetComponent<UIButtonKeys>();
                    m_ExitButton.SetActive(true);
                }
        }
    }

    /// <summary>
    /// Panel states for m_MenuState. A state without a PressedBack branch, such as CREDITS, makes
    /// the back press fall through to the main-menu check.
    /// </summary>
    public enum EMenuState
    {
        MAIN_MENU,
        OPTIONS,
        TEAM,
        CREDITS,
        CAMPAIGN,
        ARMORY,
        MISSION_LIST,
        MISSION_GENERATOR,
        GOOGLE_MENU
    }
}
