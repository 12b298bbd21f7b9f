/*
 * Boots and runs each scene's start-up, and holds per-scene settings that other classes read
 * through static accessors. Awake sets the singleton, restores platform and quality settings,
 * creates helper objects and starts GetStoredData, which loads player preferences and then sets
 * m_StoredDataRestored. Start waits for that flag, then prepares generated missions, restores a
 * saved game if one was asked for, fades in, removes the loader scene and hands controls to the
 * player. Focus loss pauses time and may autosave; focus gain shows the datapad again. Destroying
 * the object resets the static state of the game's systems so the next scene starts clean.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Singleton level controller; nearly every static accessor below reaches the live scene's instance
/// through s_Instance.
/// </summary>
public class CLevelInit : MonoBehaviour
{
    public GameObject m_SpecialStrategyCam = null;

    /// <summary>
    /// When set, InitGeneratedMissions uses this definition in preference to a saved or random one;
    /// on its own it only triggers a generated mission in debug builds.
    /// </summary>
    public CGeneratedMissionDef m_DebugGeneratedMission = null;
    /// <summary>
    /// Mission definition chosen by InitGeneratedMissions; Start later passes it to
    /// CGeneratedMissionDef.InitMission when m_IsGeneratedMission is true.
    /// </summary>
    private CGeneratedMissionDef m_CurrGeneratedMissionDef = null;

    [HideInInspector] public bool m_DebugLoadSaveOnInit = false;
    /// <summary>
    /// Read from the DbgGameToLoad preference in Awake; in a debug build a non-empty value makes
    /// Start load that named save.
    /// </summary>
    private string m_DebugLoadNamedSaveOnInit = string.Empty;

    /// <summary>
    /// These three flags are read only through WillSkipDatapad, InifiniteAPEnabled and
    /// InfiniteMoveDistEnabled, which return false in non-debug builds whatever the inspector says.
    /// </summary>
    public bool m_DebugSkipDatapad = false;
    public bool m_DebugInfiniteAP = false;
    public bool m_DebugInfiniteMoveDist = false;

    public bool m_ShowInvisibleChars = false;
    public bool m_ShowTutorialHints = false;
    public bool m_ShowFPS = false;

    public bool m_SkyboxAlwaysOn = false;
    public bool m_ForceIndoorCamera = false;

    /// <summary>
    /// Nothing in this class changes it, so Start always enables turn mode and
    /// LevelStartedInFreeMode returns false.
    /// </summary>
    private bool m_StartInTurnMode = true;
    private EGeneratedMissionType m_GeneratedMissionType = EGeneratedMissionType.RANDOM;
    /// <summary>
    /// Taken from CTransLevelData in Awake, and set to true in InitGeneratedMissions by a debug
    /// override or a restored generated mission.
    /// </summary>
    private bool m_IsGeneratedMission = false;
    private EGameLanguage m_CurrentLanguage = EGameLanguage.ENGLISH;

    /// <summary>
    /// Campaign and level indices stay -1 until StoreLvlAndCampIdxs parses them from the scene name
    /// in a playable level.
    /// </summary>
    private int m_LevelIdx = -1;
    private int m_CampaignIdx = -1;
    private int m_NextSceneCampIdx = -1;
    private int m_NextSceneIdx = -1;
    /// <summary>
    /// GetBuildVersion turns this float into the first part of the version text.
    /// </summary>
    private static float m_BuildVersion = 0.310f;

    /// <summary>
    /// Set once Start has begun restoring a saved game; CGUIEnemyButton buttons are enabled from
    /// it.
    /// </summary>
    private bool m_GameWasRestored = false;
    private bool m_LoadingInited = false;
    /// <summary>
    /// Set in OnApplicationQuit even when a demo cancels the quit.
    /// </summary>
    private bool m_GameIsQuitting = false;

    /// <summary>
    /// Computed from the scene name by SetIsPlayableLvl before s_Instance is assigned.
    /// </summary>
    private bool m_IsLevelPlayable = false;
    /// <summary>
    /// Scale factors filled in Awake; both are 0.25 on a device matching the base DPI and base
    /// width below.
    /// </summary>
    private float m_DPIFactor = 1.0f;
    private float m_ScreenFactor = 1.0f;

    private const float BASE_DEVICE_DPI = 150.0f;
    private const float BASE_DEVICE_WIDTH = 1366f;

    private static int m_BuildVersionAlt = 0; //for example 0.200.0.000

    private string m_AndroidBundleId = string.Empty;
    private string m_GameVersion = string.Empty;

    /// <summary>
    /// Overhead camera limits for this level, handed out by GetOvrhdCamLevelValues.
    /// </summary>
    public Vector2 m_OverheadCamLevelMax = new Vector2(32.0f, 43.0f);
    public Vector2 m_OverheadCamLevelMin = new Vector2(-22.0f, -23.0f);

    /// <summary>
    /// Assigned in Awake and cleared in ResetAllStaticVars; the static getters that read it
    /// directly need it set.
    /// </summary>
    public static CLevelInit s_Instance = null;

    /// <summary>
    /// Becomes true in Start after the first short wait; the focus-gain check requires it before
    /// showing the datapad.
    /// </summary>
    private bool m_LevelReadyToRun = false;
    /// <summary>
    /// True when this scene was entered through the loader scene, which Start then hides and
    /// destroys.
    /// </summary>
    private bool m_RunFromLoader = false;
    private EMissionDoneResult m_MissionDone = EMissionDoneResult.NOT_DONE;
    public CCameraStrategy.EInitialCameraRot m_StrategyCameraInitialRotation = CCameraStrategy.EInitialCameraRot.DEG_245;

    private bool m_VeteranModeEnabled = false;
    private bool m_EnhGFXModeEnabled = false;

    /// <summary>
    /// Counts finished runs of InitialGameFadeInCor; the location text is shown only while this is
    /// 0.
    /// </summary>
    private int m_LevelInitedTimes = 0;
    /// <summary>
    /// Skybox material present when Start runs; EnableSkybox puts it back when the sky is switched
    /// on, so it is null before Start reaches that point.
    /// </summary>
    private Material m_OrigSkyboxMax = null;

    private bool m_Paused = false;

    /// <summary>
    /// Start times for scaled and real-time level clocks; m_LastLevelTimeRefresh marks where the
    /// last time-played stat update stopped.
    /// </summary>
    private float m_LevelStartTime = 0.0f;
    private float m_LevelStartRealTime = 0.0f;
    private float m_LastLevelTimeRefresh = 0.0f;

    /// <summary>
    /// Stays 0 until Start hands over control; the pause and resume handlers use a value above 0 to
    /// tell that gameplay has begun.
    /// </summary>
    private float m_TimePlayerGotControls = 0.0f;
    /// <summary>
    /// Movement restriction used by hold-position generated missions; ResetAllStaticVars clears
    /// only the flag, leaving centre and distance as they were.
    /// </summary>
    private static bool s_MoveOnlyInsideArea = false;
    private static Vector3 s_MoveAreaCenter = new Vector3();
    private static float s_MoveAreaMaxDistFromCenter = 0.0f;
    private Vector3 m_MoveAreaCenter = new Vector3();

    public static bool s_InitActive = false;

    /// <summary>
    /// True only during the 1.5 second window in which Start restores a saved game; reported by
    /// ProcessingLoad.
    /// </summary>
    private bool m_GameIsBeingLoaded = false;

    /// <summary>
    /// Set at the end of GetStoredData; Start spins on it so that no set-up runs before preferences
    /// are read.
    /// </summary>
    private bool m_StoredDataRestored = false;
    /// <summary>
    /// Builds a map camera position above the player's first operator: the operator's X and Z with
    /// a fixed height of 35. A second lookup by plain name covers scenes that lack the _Characters
    /// parent.
    /// </summary>
    public static Vector3 GetInitMapCamPos()
    {
        GameObject plr_char = GameObject.Find("_Characters/Operator1");
        if (plr_char == false)
        {
            plr_char = GameObject.Find("Operator1"); //demo version
        }

        return new Vector3(plr_char.transform.position.x, 35.0f, plr_char.transform.position.z);
    }

    /// <summary>
    /// Unity calls this when the app loses or regains focus; editor runs and one console platform
    /// skip it.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.PS3) //ignore in editor and on PS3
        {
            return;
        }

        // On losing focus, save first while the player is waiting to act in a playable level other
        // than the Scene_0_0 scenes, then freeze time with timeScale 0.
        if (pause == true)
        {
            //save the game automatically if we lost focus during gameplay
            if (CLevelInit.GetTimePlayerGotControls() > 0.0f && CLevelInit.IsPlayableLvl() &&
                Application.loadedLevelName.Contains("Scene_0_0") == false &&
                CTurnManager.GetCurrState() == ETurnState.WAITING_FOR_PLR_ACTION)
            {
                //save
                CSaveGame.Save(false);
            }

            CTools.GetPlayerPrefsString("AT_FocusLost", "true");
            Time.timeScale = 0.0f;

            GA.API.Design.NewEvent("GameFlow:FocusLost");
        }
        else
        {
            CTools.GetPlayerPrefsString("AT_FocusLost", "false");

            // Time is resumed before the datapad coroutine starts, because its WaitForSeconds
            // counts scaled time and would never end at timeScale 0.
            Time.timeScale = 1.0f;

            // The datapad is shown again only when play has started and no other screen, talk or
            // mission text is already on top.
            if ( //show datapad (restore focus during gameplay)
                CLevelInit.GetTimePlayerGotControls() > 0.0f && CLevelInit.IsPlayableLvl() == true &&
                CGUIDatapad.IsDatapadActive() == false && CLevelInit.IsLevelReadyToRun() == true &&
                CGUIIngameMenu.IsInGameMenuActive() == false && CGUIEquipScreen.IsEquipScreenActive() == false &&
                CGUICharIngameTalk.IsActive() == false && CGUIHUD.IsMissionTextVisible() == false &&
                CGUIHUD.IsMissionEndTextVisible() == false && CLevelInit.IsLevelReadyToRun() == true
                )
            {
                StartCoroutine(EnableDatapadDelayed(true, false, true));
            }

            GA.API.Design.NewEvent("GameFlow:FocusGained");
        }
    }

    /// <summary>
    /// Opens or closes the datapad after a short delay in scaled time; both focus regain and other
    /// callers go through it.
    /// </summary>
    public IEnumerator EnableDatapadDelayed(bool state, bool runAtLvlStart = false, bool calledIgame = false)
    {
        yield return new WaitForSeconds(0.05f);
        CGUIDatapad.EnableDatapad(state, runAtLvlStart, calledIgame);    
        yield break;
    }

    /// <summary>
    /// In the demo, quitting from a playable level is cancelled and turned into a return to the
    /// main menu.
    /// </summary>
    void OnApplicationQuit()
    {
        m_GameIsQuitting = true;
        if (CTools.IsDemo() && CLevelInit.IsPlayableLvl())
        {
            Application.CancelQuit();
            LoadMainMenu();
        }
    }

    /// <summary>
    /// Leaving the scene tears down every system's static state through ResetAllStaticVars.
    /// </summary>
    void OnDestroy()
    {
        ResetAllStaticVars();
    }

    /// <summary>
    /// Clears the static lists, instances and flags of the game's systems so nothing from this
    /// scene leaks into the next one. A new system with static state needs its reset call added
    /// here. It ends by destroying the singleton's object and clearing s_Instance, so static
    /// getters that read s_Instance directly must not be called after this.
    /// </summary>
    public static void ResetAllStaticVars()
    {
        s_MoveOnlyInsideArea = false;

        CSystemInfoLabel.ResetStaticVars();
        CObjectList.ResetStaticVars();
        CGamepadControls.ResetVars();
        CEnhancedGFXFeature.ClearList();
        CCharToCharInteraction.ClearLists();
        CCharacterSpawner.ClearList();
        CKillTrigger.ClearList();
        CArmory.ClearList();
        CStats.ClearList();
        CCharAnimation.ResetStaticVars();
        CConditions.Clear();
        CMortarExplosion.ResetStaticVars();
        CGUIFlyOutText.ResetVars();
        CDebugMessaging.ResetInstance();
        CCharacterManager.ResetStaticVars();
        CText.ResetInstance();
        CGUIIntelPOI.ResetStaticVars();
        CDebugKeyboard.ResetInstance();
        CTurnManager.ResetStatVars();
        CGUIWeaponBar.ResetStaticVars();
        CGUITutorialHints.ResetStaticVars();
        CGUITurnProgressBar.ResetStaticVars();
        CGUIPlacementGhostLabel.ResetStaticVars();
        CGUIPOITree.ResetStaticVars();
        CGUIOptions.ResetStaticVars();
        CGUIMainMenu.ResetStaticVars();
        CGUIIngameMenu.ResetStaticVars();
        CGUIHUD.ResetStaticVars();
        CCharFloatName.ResetStaticVars();
        CGUIHPBar.ResetStaticVars();
        CGUIGameInfo.ResetStaticVars();
        CGUIGame.ResetStaticVars();
        CGUIFPSLabel.ResetStaticVars();
        CGameEvents.ResetStaticVars();
        CGUIEquipScreen.ResetStaticVars();
        CGUIEquip.ResetStaticVars();
        CGUIEnemyPanel.ResetStaticVars();
        CGUIEnemyButton.ResetStaticVars();
        CGUIEndTurn.ResetStaticVars();
        CGUIDebugMenu.ResetStaticVars();
        CGUICtrlHints.ResetStaticVars();
        CGUICoverInfo.ResetStaticVars();
        CGUICharPortrait.ResetStaticVars();
        CGUICharIngameTalk.ResetStaticVars();
        CGUIArmory.ResetStaticVars();
        CGUIActCharPanel.ResetStaticVars();
        CGUIAPPoints.ResetStaticVars();
        CCutscenesManager.ResetStaticVars();
        CLevelTapSolver.ResetStaticVars();
        CInput.ResetStaticVars();
        CCoverEnvSilhouette.ResetStaticVars();
        CControls.ResetStaticVars();
        CCharDestGhost.ResetStaticVars();
        CCameraSpectate.ResetStaticVars();
        CCameraMap.ResetStaticVars();
        CCameraManager.ResetStaticVars();
        CCameraIdleFlyThru.ResetStaticVars();
        CGeneratedMissionDef.ResetStaticVars();
        CTutorial.ResetStaticVars();
        CSpeech.ResetStaticVars();
        CLoadGame.ResetStaticVars();
        CGUIInapp.ResetStaticVars();
        CShooting.ResetStaticVars();
        CGUIHUDInvItems.ResetStaticVars();
        CGUIInAppText.ResetStaticVars();
        CLevelSpotSelection.ResetStaticVars();
        CGUIEnmTurnIndicator.ResetStaticVars();
        CCharPath.ResetStaticVars();
        CTutorial.ResetStaticVars();
        CGUIDatapadCharDot.ResetStaticVars();
        CTriggerZone.ResetStaticVars();
        CExperiencePoints.ResetStaticVars();
        CUnclickableArea.ResetStaticVars();
        CMissionState.ResetStaticVars();
        CCharWalkRange.ResetStaticVars();

        Destroy(CLevelInit.s_Instance.gameObject);
        CLevelInit.s_Instance = null;
    }

    /// <summary>
    /// Runs before Start; the order of steps matters because later steps query the singleton and
    /// the restored settings.
    /// </summary>
    void Awake()
    {
        CPS3System.Init();

        // The bundle id is fetched from stored data only when not already set; the androidBundleId
        // property does the same lazily.
        if (string.IsNullOrEmpty(m_AndroidBundleId))
        {
            m_AndroidBundleId = CTools.GetStoredBundleId();
        }

        Debug.Log("Android bundle id: " + m_AndroidBundleId);

        CTools.SetInvertScreenFlag();

        if (CTools.IsDemo() == true)
        {
            AppFlood.Initialize("APPFLOOD_APP_KEY", "APPFLOOD_SECRET_KEY", AppFlood.AD_FULLSCREEN);
        }

        if (CTools.PlayedOnComputer() == true && Application.platform == RuntimePlatform.WindowsPlayer) //webplayer can't change cursor
        {
            Cursor.SetCursor(Resources.Load("Textures/Cursor", typeof(Texture2D)) as Texture2D, Vector2.zero, CursorMode.Auto);
        }

        // Quality is chosen before other set-up so that GetStoredData can record which level was
        // used.
        CTools.StoreScreenAspect();

        SetOverallQuality();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        RenderSettings.fog = true;

        CTools.SetInitValues();
        // The playable flag is set here, but IsPlayableLvl reads it through s_Instance and so
        // reports false until the assignment below.
        SetIsPlayableLvl();

        m_DebugLoadNamedSaveOnInit = CTools.GetPlayerPrefsString("DbgGameToLoad", string.Empty);
        // Preferences load in a coroutine; its first step waits one frame, and Start waits for it
        // to finish.
        StartCoroutine(GetStoredData());

        // Must come before CreateGOandComponents, whose IsPlayableLvl check needs the singleton.
        s_Instance = this;
        CAnalytics.StartSession(EAnalyticsService.LOCALYTICS);

        CreateGOandComponents();

        CStats.PopulateStatsList();

        CRealtimeTiming.Init();
        CGUIGame.CreateGUI();

        CPS3ShaderSwitch.SwitchNGUIShaders();

        CCharFloatName.InitFloatingNames();

        CGamepadControls.InitMOGAInputs();

        // DPI factor is 0.25 scaled by base DPI over real DPI: a 300 DPI screen gives 150/300*0.25
        // = 0.125. Devices reporting 0 DPI fall back to 0.25.
        if (Screen.dpi != 0.0f)
        {
            m_DPIFactor = (CLevelInit.BASE_DEVICE_DPI / Screen.dpi) * 0.25f;
        }
        else
        {
            m_DPIFactor = 0.25f;
        }

        // Screen factor uses the same scheme with width: 2732 pixels wide gives 1366/2732*0.25 =
        // 0.125, and 1366 gives 0.25.
        m_ScreenFactor = BASE_DEVICE_WIDTH / (float)Screen.width * 0.25f;

        if (CTransLevelData.s_Instance)
        {
            m_IsGeneratedMission = CTransLevelData.IsGeneratedMission();
        }

        // Device details are logged only when the scene loads within the app's first 50 frames,
        // that is on the first scene after launch.
        if (Time.frameCount < 50)
        {
            Debug.Log("INIT: res: " + Screen.width + "x" + Screen.height +
                " Model: " + SystemInfo.deviceModel +
                " type:  " + SystemInfo.deviceType +
                " gdid: " + SystemInfo.graphicsDeviceID +
                " gdname: " + SystemInfo.graphicsDeviceName +
                " UID: " + SystemInfo.deviceUniqueIdentifier
                );
        }
            
        //on high resolution android devices limit the resolution
        if (Application.platform == RuntimePlatform.Android)
        {
            // Wide Android screens are capped to 1280 pixels wide at the same aspect: 2560x1600
            // has ratio 1.6 and becomes 1280x800 in full screen.
            if (Screen.width > 1790)
            {
                float ratio = (float)Screen.width / (float)Screen.height;
                Screen.SetResolution(1280, (int)(1280 / ratio), true);
            }  
        }
    }

    /// <summary>
    /// Coroutine that brings the level from black screen to player control, waiting on preferences,
    /// saved-game restore, the datapad, the loader and the opening dialog in turn.
    /// </summary>
    IEnumerator Start()
    {
        m_LevelStartTime = Time.time;
        m_LevelStartRealTime = Time.realtimeSinceStartup;
        m_LastLevelTimeRefresh = m_LevelStartTime;

        CPS3ShaderSwitch.SwitchRendererShaders();

        // Playable levels start fully black so the set-up below is hidden until the fade-in.
        if (IsPlayableLvl() == true)
        {
            CCameraFade.BlackIsOnTop(true);
            CCameraFade.FadeToBlack(-1.0f);
        }

        // Waits one frame at a time until GetStoredData has restored preferences; the mission,
        // sound and armory set-up below depend on them.
        while (m_StoredDataRestored == false)
        {
            yield return 0;//while we are loading our data
        }

        InitGeneratedMissions();

        CGameSounds.RestoreSoundsEnabledState();

        CArmory.InitArmoryItemList();

        CEnhancedGFXFeature.RefreshObjects();
        CharacterInteractSelection.Reset();

        CMissionState.ResetMissionData();

        CDifficultySettings.SetDiffChangedDuringMission(false);

        CLootBox.InitLevelLootBoxes();

        CIngameDialog init_dialog = CIngameDialog.GetLevelInitDialog();

        // All gamepad, touch and NGUI input stays off during set-up and is turned back on near the
        // end of Start.
        CGamepadControls.EnableControls(false, 0u);
        CInput.EnableSceneTouchControls(false, false);
        CInput.EnableNGUIButtons(false, false);

        // Fog of war follows the player's stored option, default off; surface shaders switch only
        // when a fog system exists and the option is on.
        FOWSystem.SetEnabledByOptions(CTools.RestoreBool("Prefs_FOWEnabled", false, CPlayerID.GetPlayerName()));
        if (FOWSystem.instance != null && FOWSystem.GetEnabledByOptions() == true)
        {
            FOWSystem.SwitchSurfaceShaders(true);
        }

        if (CLevelInit.IsPlayableLvl() == true)
        {
            CAnalytics.LogEvent(EAnalyticsEvent.LEVEL_STARTED, "LevelName", m_LevelIdx.ToString());

            CCameraFade.ShowBlack(true); //show black until start

            // Enhanced graphics mode, restored in GetStoredData, selects the enhanced strategy
            // camera at level start.
            if (m_EnhGFXModeEnabled == true)
            {
                CCameraManager.GetStrategyCamera().SetCameraObjType(CCameraStrategy.ECameraType.ENHANCED);
            }

            yield return new WaitForSeconds(0.1f);

            // A condition named by the previous scene through CTransLevelData is raised before the
            // level is marked ready.
            if (string.IsNullOrEmpty(CTransLevelData.GetConditionToSetOnLoad()) == false)
            {
                CConditions.Set(CTransLevelData.GetConditionToSetOnLoad(), true);
            }

            SetLevelReadyToRun(true);

            CTurnManager.EnableTurnMode(m_StartInTurnMode, false);

            // The second wait gives enemy buttons time to refresh before their info is read.
            yield return new WaitForSeconds(0.1f); //wait for all enemy buttons to refresh

            CGUIEnemyButton.RefreshVisibleEnemiesInfo();

            //generated missions
            if (m_IsGeneratedMission == true)
            {
                CGeneratedMissionDef.InitMission(m_CurrGeneratedMissionDef);
            }

            bool loaded_game = false;

            //load game
            if (CTransLevelData.ShouldLoadeSavedGameOnInit() == true || (Debug.isDebugBuild == true &&
                (m_DebugLoadSaveOnInit == true || (Debug.isDebugBuild == true && string.IsNullOrEmpty(m_DebugLoadNamedSaveOnInit) == false)))
                )
            {
                m_GameWasRestored = true;
                m_GameIsBeingLoaded = true;
                CLoadGame.Load(m_DebugLoadNamedSaveOnInit);

                // Trigger zone entries are ignored while the restored characters are placed, so
                // zones are not fired by the restore itself; they are re-enabled after the wait.
                CTriggerZone.SetIgnoreEntriesEvents(true);
                loaded_game = true;

                // A restored game skips the level's opening dialog.
                init_dialog = null;
            }
            
            yield return new WaitForSeconds(1.5f); //restored game takes some time

            m_GameIsBeingLoaded = false;

            // Enemy buttons are allowed after a restore and in the Scene_0_0 scenes; elsewhere
            // other code decides.
            if (m_GameWasRestored || Application.loadedLevelName.Contains("Scene_0_0"))
            {
                CGUIEnemyButton.s_CanShowEnemyButtons = true;
            }

            CTriggerZone.SetIgnoreEntriesEvents(false);

            // The basic tutorial in Scene_0_0 skips the mission briefing, the same as a restored
            // game.
            bool bypass_loading = Application.loadedLevelName.Contains("Scene_0_0") && CTransLevelData.GetLevelMode() == CTransLevelData.ELevelMode.BASIC_TUTORIAL;

            CPS3ShaderSwitch.SwitchRendererShaders();
            CGUIHUD.ShowLoaderBcg(false);

            if (loaded_game == true || bypass_loading == true)
            {
                CCameraFade.FadeFromBlack(0.5f);
            }
            else
            {
                // Otherwise time is frozen behind the mission text. The datapad wait below yields
                // frames, not WaitForSeconds, so it keeps running at timeScale 0.
                Time.timeScale = 0.0f;
                CGUIIngameMenu.EnableBcg(true);
                CGUIHUD.EnableHUDButtons(false);
                CGUIHUD.ShowMissionText(true);

                CCameraFade.FadeFromBlack(0.5f);

                while (CGUIDatapad.IsDatapadActive() == true)
                {
                    yield return 0;
                }
            }
        }
        else
        {
            CPS3ShaderSwitch.SwitchRendererShaders();
            yield return new WaitForSeconds(0.1f);
            SetLevelReadyToRun(true);
        }

        //restore ambient sounds
        if (CAmbientSoundManager.GetInstance())
        {
            CAmbientSoundManager.GetInstance().ToggleSounds(CGameSounds.AreSoundsEnabled());

            if (CGameSounds.AreSoundsEnabled() == true)
            {
                CAmbientSoundManager.GetInstance().RefreshSounds();
            }
        }

        // The experience-zones mode of Scene_0_0 spawns its enemy group here.
        if (Application.loadedLevelName.Contains("Scene_0_0") && CTransLevelData.GetLevelMode() == CTransLevelData.ELevelMode.EXP_ZONES)
        {
            CCharacterSpawner.SpawnCharGroup("GatherXPSpawnGrp", 0);
        }

        // The objects present now are recorded as the level's initial set, so objects added later
        // can be told apart.
        CObjectList.StoreObjects(); //store all initial objects to keep track of soft-add objects

        CGUIHUD.ShowMenuIcon(true);

        m_OrigSkyboxMax = RenderSettings.skybox; //save it for later
        // Called with the inspector flag: with false, computers keep the sky and other platforms
        // drop it.
        EnableSkybox(m_SkyboxAlwaysOn);

        if (m_ForceIndoorCamera)
        {
            CCameraManager.GetStrategyCamera().SwitchCameraMode(ECameraStrategyMode.INDOOR);
        }

        //destroy loader
        if (CLoaderScene.s_Instance != null)
        {
            if (CLoaderScene.IsVisible())
            {
                CLoaderScene.Toggle(false, 1.5f);
            }
            m_RunFromLoader = true;
            CLoaderScene.Toggle(false, 0.6f);

            while (CLoaderScene.IsVisible() == true)
            {
                yield return new WaitForFixedUpdate();
            }
            CLoaderScene.DestroyLoader();
        }

        CGUIEnemyButton.RefreshVisibleEnemiesInfo();//neccessary

        // The load request is consumed so the next scene does not restore a save unless asked
        // again.
        CTransLevelData.SetLoadSavedGameOnInit(false);

        if (CLevelInit.IsPlayableLvl() == true)
        {
            // With an opening dialog, input is left off and the dialog is played; otherwise input
            // is turned back on at once. Either way the time of handover is recorded, which arms
            // the pause and resume handlers.
            if (init_dialog)
            {
                yield return new WaitForSeconds(1.0f);
                CGUICharIngameTalk.PlayDialog(init_dialog, null);
                CLevelInit.SetTimePlayerGotControls(Time.time);
            }
            else
            {
                CGamepadControls.EnableControls(true, 0u);
                CInput.EnableSceneTouchControls(true, false);
                CInput.EnableNGUIButtons(true, false);
                CLevelInit.SetTimePlayerGotControls(Time.time);
            }

            // Music starts only after any running dialog has ended plus one second, polled once
            // per second.
            yield return new WaitForSeconds(1.0f);
            if (CGUICharIngameTalk.IsActive() == true)
            {
                while (CGUICharIngameTalk.IsActive() == true)
                {
                    yield return new WaitForSeconds(1.0f);
                }
                yield return new WaitForSeconds(1.0f);
            }

            CMusic.StartJukebox();
        }
        else
        {
            CLevelInit.SetTimePlayerGotControls(Time.time);
        }

        CArmory.SetArmoryItemUpgradeBought(CArmory.GetItemForName("Weap M4A1"), 2, true);

        // A leftover loader GUI object is removed once the level is running.
        if (GameObject.Find("GUILoader"))
        {
            Destroy(GameObject.Find("GUILoader"));
        }
    }

    /// <summary>
    /// Reads the player's stored preferences into the game's systems, then sets
    /// m_StoredDataRestored for Start.
    /// </summary>
    private IEnumerator GetStoredData()
    {
        yield return 0;

        // First ever launch: the starting values coroutine has no waiting step, so StartCoroutine
        // runs it to the end at once and any language it stores is read below.
        if (CTools.GetPlayerPrefsString("AT_AlreadyStarted", "false") == "false")
        {
            StartCoroutine(InitFirstGameStartValues());
        }

        // The start counter rises only when this runs within the first 50 frames of the app, so
        // later scene loads in the same session don't count.
        if (Time.frameCount < 50)
        {
            int played_times = CTools.GetPlayerPrefsInt("AT_GameStartedTimes", 1);
            CTools.SetPlayerPrefsInt("AT_GameStartedTimes", played_times + 1);
        }

        CLevelUnlocking.InitLevelUnlocking();

        // Records whether Awake picked quality level 1, the level used when the half-texture
        // resource exists.
        CTools.StoreBool(QualitySettings.GetQualityLevel() == 1, "Prefs_UseHightVisQuality", string.Empty);

        m_VeteranModeEnabled = (CTools.RestoreBool("Prefs_VeteranDiffEnabled", false, CPlayerID.GetPlayerName()));
        // Enhanced graphics default to whether the device is judged good enough; writing the value
        // back makes that default persist.
        m_EnhGFXModeEnabled = (CTools.RestoreBool("Prefs_EnhGFXEnabled", CTools.IsDeviceGoodForEnhGFX(), CPlayerID.GetPlayerName()));
        CTools.StoreBool(m_EnhGFXModeEnabled, "Prefs_EnhGFXEnabled", CPlayerID.GetPlayerName());

        AudioListener.volume = CTools.RestoreFloat("Prefs_MasterVolume", 0.75f, CPlayerID.GetPlayerName());

        CGameSounds.volume = CTools.RestoreFloat("Prefs_SFXVolume", 1.0f, CPlayerID.GetPlayerName());
        CMusic.volume = CTools.RestoreFloat("Prefs_MusicVolume", 1.0f, CPlayerID.GetPlayerName());

        CGamepadControls.SetGamepadAllowed(CTools.RestoreBool("Prefs_GamepadAllowed", true, CPlayerID.GetPlayerName()));

        // Resolves the stored language, default ENGLISH, to an enum and stores it again; the text
        // tables are then loaded for that language.
        SetCurrGameLanguage(CTools.RestoreString("Prefs_Language", "ENGLISH", CPlayerID.GetPlayerName()));

        CText.InitGameTextsStructSt(CText.GetCurrLangSuffix());
        CCameraManager.SetActCamProb(CTools.RestoreString("Prefs_ActCamProb", "LOW", CPlayerID.GetPlayerName()));

        // Shadows follow enhanced graphics mode here and in EnableEnhGFXMode.
        CShadows.EnableShadows(m_EnhGFXModeEnabled);

        m_StoredDataRestored = true;
        yield break;        
    }

    /// <summary>
    /// Starting values for the very first launch: analytics events, a flag so this runs once,
    /// starting credits, character skills and a language from the system setting.
    /// </summary>
    public IEnumerator InitFirstGameStartValues()
    {
        //send some metrics
        GA.API.Quality.NewEvent("FirstGameStart:GFX:", SystemInfo.graphicsDeviceName);
        GA.API.Quality.NewEvent("FirstGameStart:Device:", SystemInfo.deviceModel);
        GA.API.Quality.NewEvent("FirstGameStart:Platform:", Application.platform.ToString());

        CTools.SetPlayerPrefsString("AT_AlreadyStarted", "true");

        //set initial money amount
        if (CTools.IsDemo() == true)
        {
            // The demo starts with five times the normal starting credits.
            CCredits.Set(CGameplayInitValues.s_InitalCredits * 5);//give a lot of money in demo
        }
        else
        {
            CCredits.Set(CGameplayInitValues.s_InitalCredits);
        }
        //save initial chars skills
        CGameplayInitValues.SetInitCharacterSkills();

        string languageStr = string.Empty;

        //found supported language
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Czech:
                languageStr = "CZECH";
                break;
            case SystemLanguage.Italian:
                languageStr = "ITALIAN";
                break;
            case SystemLanguage.Russian:
                languageStr = "RUSSIAN";
                break;
            case SystemLanguage.Spanish:
                languageStr = "SPANISH";
                break;
            case SystemLanguage.German:
                languageStr = "GERMAN";
                break;
            case SystemLanguage.French:
                languageStr = "FRENCH";
                break;
            default:
                yield break;
        }

        //only store when supported langugae found
        CTools.StoreString(languageStr, "Prefs_Language", CPlayerID.GetPlayerName());
    }

    /// <summary>
    /// Creates objects every scene needs from prefabs, plus per-level weapon flashes in playable
    /// levels. The manager components are added only when missing, so a manager object already
    /// holding one gets no duplicate; without a _GeneralManager object none are added.
    /// </summary>
    private void CreateGOandComponents()
    {
        if (IsPlayableLvl() == true)
        {
            // Indices are parsed only in playable levels, which keeps them at -1 elsewhere.
            StoreLvlAndCampIdxs();
            CTools.CreateGOFromRes("Prefabs/LevelEssentials/WeaponFlashes", "_WeaponFlashes", string.Empty);
        }

        //jukebox
        CTools.CreateGOFromRes("Prefabs/LevelEssentials/Jukebox", "_Jukebox", string.Empty);
        CTools.CreateGOFromRes("Prefabs/Gameplay/GenericKillEnmFirstDlg", "[Dialog] Generic Kill Enms First", "_Gameplay");

        GameObject object_mngr_obj = GameObject.Find("_GeneralManager");
        if (object_mngr_obj != null)
        {
            if (object_mngr_obj.GetComponent<CText>() == null)
            {
                object_mngr_obj.AddComponent<CText>();
            }

            if (object_mngr_obj.GetComponent<CLevelSpotSelection>() == null)
            {
                object_mngr_obj.AddComponent<CLevelSpotSelection>();
            }

            if (object_mngr_obj.GetComponent<CSpeech>() == null)
            {
                object_mngr_obj.AddComponent<CSpeech>();
            }

            if (object_mngr_obj.GetComponent<CTurnManager>() == null)
            {
                object_mngr_obj.AddComponent<CTurnManager>();
            }

            if (object_mngr_obj.GetComponent<CPerfInspector>() == null)
            {
                object_mngr_obj.AddComponent<CPerfInspector>();
            }

            if (object_mngr_obj.GetComponent<CGameEvents>() == null)
            {
                object_mngr_obj.AddComponent<CGameEvents>();
            }
        }
    }

    /// <summary>
    /// Parses campaign and level indices from the scene name. "Scene_2_3" splits into Scene, 2 and
    /// 3, giving campaign 2 and level 3. A name with no underscore gives 1 and 1; int.Parse throws
    /// if the second or third part is not a number, and a name with fewer than three parts fails on
    /// the index.
    /// </summary>
    private void StoreLvlAndCampIdxs()
    {
        if (Application.loadedLevelName.Contains("_") == false)
        {
            m_CampaignIdx = 1;
            m_LevelIdx = 1;
            return;
        }

        if (IsPlayableLvl() == false)
        {
            m_CampaignIdx = -1;
            m_LevelIdx = -1;
            return;
        }

        string[] split_name = Application.loadedLevelName.Split('_');
        m_CampaignIdx = int.Parse(split_name[1]);
        m_LevelIdx = int.Parse(split_name[2]);
    }

    /// <summary>
    /// Safe to call with no instance: it returns false then.
    /// </summary>
    public static bool IsPlayableLvl()
    {
        if (CLevelInit.s_Instance == false)
        {
            return false;
        }
        CLevelInit l_cinit = CLevelInit.s_Instance;
        return l_cinit.m_IsLevelPlayable;
    }

    /// <summary>
    /// Any scene whose name contains none of the starter, menu, loader, intro or cutscene markers
    /// counts as a playable level.
    /// </summary>
    private void SetIsPlayableLvl()
    {
        m_IsLevelPlayable = !Application.loadedLevelName.Contains("Scene_Starter") && !Application.loadedLevelName.Contains("Scene_MainMenu")
            && !Application.loadedLevelName.Contains("Scene_Loader") && !Application.loadedLevelName.Contains("Scene_Intro") && !Application.loadedLevelName.Contains("Cutscene");
    }

    /// <summary>
    /// Appends the alternate number only when above 0: an alternate of 12 adds ".12" after the
    /// float text, while 0 leaves the float text alone.
    /// </summary>
    public static string GetBuildVersion()
    {
        string r_buildVers = string.Empty + m_BuildVersion;

        if (m_BuildVersionAlt > 0)
        {
            r_buildVers = r_buildVers + "." + m_BuildVersionAlt;
        }

        return r_buildVers;
    }

    public static void InitialGameFadeInStatic()
    {
        CLevelInit.s_Instance.InitialGameFadeIn();
    }

    public void InitialGameFadeIn()
    {
        StartCoroutine(InitialGameFadeInCor());
    }

    /// <summary>
    /// Waits frame by frame for an active character, then types out the location text on the
    /// level's first initialisation only. The text key is built from the indices, for example
    /// MISSION_1_2_TIMESTAMP for campaign 1 level 2.
    /// </summary>
    public IEnumerator InitialGameFadeInCor()
    {
        while (CCharacterManager.GetActiveChar() == false) //wait for the char to initialize
        {
            yield return 0;
        }

        if (CTransLevelData.s_Instance != null && m_LevelInitedTimes == 0) //show loc text on first init
        {
            CGUIGame.ToggleTypeOutLocationText(true,
                                               CText.GetText("MISSION_" + CLevelInit.GetCurrCampaignIdx() + "_" + CLevelInit.GetCurrLevelIdx() + "_TIMESTAMP"), true, 0.5f, 0.035f);
            yield return new WaitForSeconds(4.0f);
        }

        m_LevelInitedTimes += 1;
        yield break;
    }

    /// <summary>
    /// The next level is the current index plus one in the same campaign, so level 3 of campaign 1
    /// loads (1, 4). The demo always jumps to campaign 2, level 4.
    /// </summary>
    public static void LoadNextLevel()
    {
        CTransLevelData.SetLevelMode(CTransLevelData.ELevelMode.NOT_DEF);

        if (CTools.IsDemo() == true)
        {
            CLevelInit.LoadScene(2, 4); //camp 2, level 4 is campaign end
            return; //nothing to load
        }

        CLevelInit.LoadScene(CLevelInit.GetCurrCampaignIdx(), CLevelInit.GetCurrLevelIdx() + 1);
    }

    /// <summary>
    /// Stores the target indices for the loader scene and opens it; the loader reads them from
    /// CTransLevelData.
    /// </summary>
    public static void LoadScene(int camp_idx, int lvl_idx)
    {
        Debug.Log("LoadScene " + camp_idx + " " + lvl_idx);
        CTransLevelData.SetLevelToLoadIdx(camp_idx, lvl_idx);
        Application.LoadLevel("Scene_Loader");
    }


    public static void LoadMainMenu()
    {
        s_Instance.StartCoroutine(s_Instance.LoadMainMenuCor());
    }

    /// <summary>
    /// Waits for any in-game talk to end, then sends (-1, -1) as the target indices through the
    /// loader scene for the main menu.
    /// </summary>
    IEnumerator LoadMainMenuCor()
    {
        yield return 0;
        while (CGUICharIngameTalk.IsActive() == true)
        {
            yield return new WaitForSeconds(1.0f);
        }

        yield return 0;
        CTransLevelData.SetLevelToLoadIdx(-1, -1);
        Debug.Log("LoadMainMenuCor Scene_Loader ");
        Application.LoadLevel("Scene_Loader");
    }

    public static void GetOvrhdCamLevelValues(out Vector2 max, out Vector2 min)
    {
        max = s_Instance.m_OverheadCamLevelMax;
        min = s_Instance.m_OverheadCamLevelMin;
    }

    public static float GetBaseDeviceDPI()
    {
        return CLevelInit.BASE_DEVICE_DPI;
    }
    public static float GetBaseDeviceWidth()
    {
        return CLevelInit.BASE_DEVICE_WIDTH;
    }

    public static float GetDPIFactor()
    {
        return s_Instance.m_DPIFactor;
    }
    public static float GetScreenFactor()
    {
        return s_Instance.m_ScreenFactor;
    }

    /// <summary>
    /// Like IsPlayableLvl, returns false when there is no instance instead of failing.
    /// </summary>
    public static bool IsLevelReadyToRun()
    {
        if (CLevelInit.s_Instance == false)
        {
            return false;
        }
        CLevelInit l_cinit = CLevelInit.s_Instance;
        return l_cinit.m_LevelReadyToRun;
    }

    public static void SetLevelReadyToRun(bool is_ready)
    {
        CLevelInit.s_Instance.m_LevelReadyToRun = is_ready;
    }

    public static bool IsLevelRunFromLoader()
    {
        return CLevelInit.s_Instance.m_RunFromLoader;
    }

    public static void SetMissionDoneState(EMissionDoneResult state)
    {
        CLevelInit.s_Instance.m_MissionDone = state;
    }

    public static EMissionDoneResult GetMissionDoneState()
    {
        return CLevelInit.s_Instance.m_MissionDone;
    }

    public static int GetCurrCampaignIdx()
    {
        return CLevelInit.s_Instance.m_CampaignIdx;
    }

    public static int GetCurrLevelIdx()
    {
        return CLevelInit.s_Instance.m_LevelIdx;
    }

    public static bool LevelStartedInFreeMode()
    {
        return !CLevelInit.s_Instance.m_StartInTurnMode;
    }

    public static bool CanShowTutorialHints()
    {
        return CLevelInit.s_Instance.m_ShowTutorialHints;
    }

    public static bool ShowShowFPS()
    {
        return CLevelInit.s_Instance.m_ShowFPS;
    }
    public static bool ShowInvisibleChars()
    {
        return CLevelInit.s_Instance.m_ShowInvisibleChars;
    }

    public static EGeneratedMissionType GetGeneratedMissionType()
    {
        return CLevelInit.s_Instance.m_GeneratedMissionType;
    }

    public static bool IsGeneratedMission()
    {
        return CLevelInit.s_Instance.m_IsGeneratedMission;
    }

    private static CGeneratedMissionDef GetCurrGeneratedMissionDef()
    {
        return CLevelInit.s_Instance.m_CurrGeneratedMissionDef;
    }

    public static void ResetInstance()
    {
        CLevelInit.s_Instance = null;
    }

    /// <summary>
    /// The three debug switches below report false in non-debug builds regardless of the inspector.
    /// </summary>
    public static bool WillSkipDatapad()
    {
        if (Debug.isDebugBuild == false)
        {
            return false;
        }

        return CLevelInit.s_Instance.m_DebugSkipDatapad;
    }

    public static bool InifiniteAPEnabled()
    {
        if (Debug.isDebugBuild == false)
        {
            return false;
        }

        return CLevelInit.s_Instance.m_DebugInfiniteAP;
    }
    public static bool InfiniteMoveDistEnabled()
    {
        if (Debug.isDebugBuild == false)
        {
            return false;
        }

        return CLevelInit.s_Instance.m_DebugInfiniteMoveDist;
    }

    public static bool IsVeteranModeEnabled()
    {
        return CLevelInit.s_Instance.m_VeteranModeEnabled;
    }

    /// <summary>
    /// Persists the choice for the current player, switches the difficulty mode to match and
    /// updates the options checkbox.
    /// </summary>
    public static void EnableVeteranMode(bool enable)
    {
        CLevelInit.s_Instance.m_VeteranModeEnabled = enable;
        CTools.StoreBool(CLevelInit.s_Instance.m_VeteranModeEnabled, "Prefs_VeteranDiffEnabled", CPlayerID.GetPlayerName());

        if (CLevelInit.s_Instance.m_VeteranModeEnabled == true)
        {
            CDifficultySettings.SetCurrentDiffMode(EDiffMode.VETERAN);
        }
        else
        {
            CDifficultySettings.SetCurrentDiffMode(EDiffMode.DEFAULT);
        }

        CGUIOptions.SetVeteranDiffCheckBox(CLevelInit.s_Instance.m_VeteranModeEnabled);
    }

    /// <summary>
    /// The choice is stored at once, but the camera, shadow, object and sound changes apply only in
    /// playable levels; elsewhere Start applies it at the next level start.
    /// </summary>
    public static void EnableEnhGFXMode(bool enable)
    {
        CLevelInit.s_Instance.m_EnhGFXModeEnabled = enable;
        CTools.StoreBool(CLevelInit.s_Instance.m_EnhGFXModeEnabled, "Prefs_EnhGFXEnabled", CPlayerID.GetPlayerName());

        if (CLevelInit.IsPlayableLvl() == false)
        {
            return;
        }

        if (CLevelInit.s_Instance.m_EnhGFXModeEnabled == true)
        {
            CCameraManager.GetStrategyCamera().SetCameraObjType(CCameraStrategy.ECameraType.ENHANCED);
        }
        else
        {
            CCameraManager.GetStrategyCamera().SetCameraObjType(CCameraStrategy.ECameraType.BASIC);
        }
        CCameraManager.GetStrategyCamera().UpdateMaxZoomDist();

        CGUIOptions.SetHightGFXCheckBox(CLevelInit.s_Instance.m_EnhGFXModeEnabled);

        CShadows.EnableShadows(CLevelInit.s_Instance.m_EnhGFXModeEnabled);

        CEnhancedGFXFeature.RefreshObjects();

        if (CGameSounds.AreSoundsEnabled() == true)
        {
            if (CAmbientSoundManager.GetInstance())
            {
                CAmbientSoundManager.GetInstance().RefreshSounds();
            }
        }

        CCharacterManager.ToggleBlobShadows();
    }

    /// <summary>
    /// With no instance, the stored preference is read directly, using the device check as the
    /// default.
    /// </summary>
    public static bool IsEnhGFXModeEnabled()
    {
        if (CLevelInit.s_Instance == false)
        {
            return CTools.RestoreBool("Prefs_EnhGFXEnabled", CTools.IsDeviceGoodForEnhGFX(), CPlayerID.GetPlayerName());
        }
        return CLevelInit.s_Instance.m_EnhGFXModeEnabled;
    }

    /// <summary>
    /// Switching the sky off is ignored on computers, when the level keeps the sky always on, and
    /// outside playable levels. Switching on restores the material saved in Start.
    /// </summary>
    public static void EnableSkybox(bool enable)
    {
        if (CTools.PlayedOnComputer() && !enable)
        {
            return;
        }

        if (CLevelInit.s_Instance.m_SkyboxAlwaysOn && !enable)
        {
            return;
        }

        if (!CLevelInit.IsPlayableLvl())
        {
            return;
        }

        if (enable)
        {
            RenderSettings.skybox = s_Instance.m_OrigSkyboxMax;
        }
        else
        {
            RenderSettings.skybox = null;
        }
    }

    /// <summary>
    /// Scaled level time excludes frozen periods such as focus loss, while the real-time version
    /// below includes them.
    /// </summary>
    public static float GetLevelRunTime()
    {
        return Time.time - s_Instance.m_LevelStartTime;
    }

    public static float GetLevelRealRuntTime()
    {
        return Time.realtimeSinceStartup - s_Instance.m_LevelStartRealTime;
    }

    /// <summary>
    /// Adds the scaled seconds since the last refresh to the time-played stat and moves the marker:
    /// refreshes at 70 and 100 after a start at 10 add 60 then 30.
    /// </summary>
    public static void RefreshTimePlayedStat()
    {
        float time_played = Time.time - s_Instance.m_LastLevelTimeRefresh;
        s_Instance.m_LastLevelTimeRefresh = Time.time;
        CStats.AdjValue(EStats.TIME_PLAYED, 0, time_played, string.Empty, false, true);
    }

    /// <summary>
    /// Reads the stored language and passes it through SetCurrGameLanguage, which also stores it
    /// again.
    /// </summary>
    public static EGameLanguage GameCurrGameLanguage()
    {
        return CLevelInit.SetCurrGameLanguage(CTools.RestoreString("Prefs_Language", "ENGLISH", CPlayerID.GetPlayerName()));
    }

    /// <summary>
    /// Steps through the languages in the order ENGLISH, FRENCH, GERMAN, SPANISH, CZECH, RUSSIAN,
    /// ITALIAN and back to ENGLISH; any other value goes to ENGLISH. The result is stored, the
    /// texts are reloaded and labels and operator buttons are refreshed.
    /// </summary>
    public static void ChangeCurrGameLanguage()
    {
        EGameLanguage def_lang = EGameLanguage.ENGLISH;

        switch (CLevelInit.s_Instance.m_CurrentLanguage)
        {
            case EGameLanguage.ENGLISH:
                {
                    def_lang = EGameLanguage.FRENCH;
                    break;
                }

            case EGameLanguage.FRENCH:
                {
                    def_lang = EGameLanguage.GERMAN;
                    break;
                }

            case EGameLanguage.GERMAN:
                {
                    def_lang = EGameLanguage.SPANISH;
                    break;
                }

            case EGameLanguage.SPANISH:
                {
                    def_lang = EGameLanguage.CZECH;
                    break;
                }

            case EGameLanguage.CZECH:
                {
                    def_lang = EGameLanguage.RUSSIAN;
                    break;
                }

            case EGameLanguage.RUSSIAN:
                {
                    def_lang = EGameLanguage.ITALIAN;
                    break;
                }

            case EGameLanguage.ITALIAN:
                {
                    def_lang = EGameLanguage.ENGLISH;
                    break;
                }
        }

        CLevelInit.s_Instance.m_CurrentLanguage = def_lang;
        CTools.StoreString(CLevelInit.s_Instance.m_CurrentLanguage.ToString(), "Prefs_Language", CPlayerID.GetPlayerName());
        CText.InitGameTextsStructSt(CText.GetCurrLangSuffix());
        CText.RefreshLabelTexts();

        CGUIIntelPOI.RefreshAllLabels();
        CGUIHUD.RefreshOperatorButtons();
    }

    /// <summary>
    /// Maps a language name to the enum, falling back to ENGLISH for a name not listed. The raw
    /// string passed in is what gets stored at the end. It works without an instance and then only
    /// touches preferences.
    /// </summary>
    public static EGameLanguage SetCurrGameLanguage(string lang)
    {
        if (CLevelInit.s_Instance)
        {
            CLevelInit.s_Instance.m_CurrentLanguage = EGameLanguage.ENGLISH;
        }
        CTools.StoreString("ENGLISH", "Prefs_Language", CPlayerID.GetPlayerName());

        //found supported language, set on prefs
        EGameLanguage r_lang = EGameLanguage.ENGLISH;
        switch (lang)
        {
            case "FRENCH":
                {
                    r_lang = EGameLanguage.FRENCH;
                    break;
                }
            case "GERMAN":
                {
                    r_lang = EGameLanguage.GERMAN;
                    break;
                }
            case "SPANISH":
                {
                    r_lang = EGameLanguage.SPANISH;
                    break;
                }
            case "ENGLISH":
                {
                    r_lang = EGameLanguage.ENGLISH;
                    break;
                }
            case "CZECH":
                {
                    r_lang = EGameLanguage.CZECH;
                    break;
                }
            case "RUSSIAN":
                {
                    r_lang = EGameLanguage.RUSSIAN;
                    break;
                }
            case "ITALIAN":
                {
                    r_lang = EGameLanguage.ITALIAN;
                    break;
                }
        }

        if (CLevelInit.s_Instance)
        {
            CLevelInit.s_Instance.m_CurrentLanguage = r_lang;
        }
        CTools.StoreString(lang, "Prefs_Language", CPlayerID.GetPlayerName());
        return r_lang;
    }

    /// <summary>
    /// Chooses and sets up the generated mission definition. A debug override wins first, then a
    /// generated mission found in the saved game, then a random available mission of the type
    /// passed in from the previous scene.
    /// </summary>
    private void InitGeneratedMissions()
    {
        //find saved generated mission
        bool found_saved_gen_mission = false;
        EGeneratedMissionType saved_gen_mission_type = EGeneratedMissionType.RANDOM;

        // The saved game is checked only when a load was requested, so found_saved_gen_mission
        // stays false otherwise.
        if (CTransLevelData.ShouldLoadeSavedGameOnInit() == true)
        {
            found_saved_gen_mission = CLoadGame.GetSavedGameGenMissionDef(out saved_gen_mission_type, string.Empty);
        }

        if ((CLevelInit.IsPlayableLvl() == true && (m_IsGeneratedMission == true
            || (Debug.isDebugBuild == true && m_DebugGeneratedMission != null)))
            || (CTransLevelData.ShouldLoadeSavedGameOnInit() == true && found_saved_gen_mission) //restore from saved game
            )
        {
            if (m_DebugGeneratedMission != null) //if debug override
            {
                CGeneratedMissionDef.ClearGameplayFolder(m_DebugGeneratedMission);
                m_CurrGeneratedMissionDef = m_DebugGeneratedMission;
                m_GeneratedMissionType = m_DebugGeneratedMission.GetMissionType();
                m_IsGeneratedMission = true;
            }
            else
            {
                //restore from saved game
                if (CTransLevelData.ShouldLoadeSavedGameOnInit() == true && found_saved_gen_mission)
                {
                    m_GeneratedMissionType = saved_gen_mission_type;
                    m_IsGeneratedMission = true;
                    // A restored mission uses a fixed definition per type; types other than the
                    // first three listed use the kill definition.
                    if (m_GeneratedMissionType == EGeneratedMissionType.ESCAPE_AND_EVASION)
                    {
                        m_CurrGeneratedMissionDef = GameObject.Find("_Gameplay/_GeneratedMissions/MissionDefs/TestMissionEscape1").GetComponent<CGeneratedMissionDef>();
                    }
                    else if (m_GeneratedMissionType == EGeneratedMissionType.HOLD_POSITION)
                    {
                        m_CurrGeneratedMissionDef = GameObject.Find("_Gameplay/_GeneratedMissions/MissionDefs/TestMissionHoldPos1").GetComponent<CGeneratedMissionDef>();
                    }
                    else if (m_GeneratedMissionType == EGeneratedMissionType.MOVE_THROUGH)
                    {
                        m_CurrGeneratedMissionDef = GameObject.Find("_Gameplay/_GeneratedMissions/MissionDefs/TestMissionMoveThru1").GetComponent<CGeneratedMissionDef>();
                    }
                    else
                    {
                        m_CurrGeneratedMissionDef = GameObject.Find("_Gameplay/_GeneratedMissions/MissionDefs/TestMissionKillTerrorist1").GetComponent<CGeneratedMissionDef>();
                    } 
                }
                else //prep random mission
                {
                    m_CurrGeneratedMissionDef = CGeneratedMissionDef.GetRandomAvailableGenMission(CTransLevelData.GetGeneratedMissionType());
                    m_GeneratedMissionType = CTransLevelData.GetGeneratedMissionType();
                }

                // The chosen definition's gameplay folder is cleared before objectives and objects
                // are set up from it.
                CGeneratedMissionDef.ClearGameplayFolder(m_CurrGeneratedMissionDef);
            }
            CGeneratedMissionDef.InitGeneratedMissionObjectives(m_GeneratedMissionType);
            CGeneratedMissionDef.InitGameplayObjects(m_CurrGeneratedMissionDef);

            // Hold-position missions with a move zone keep movement within 20 units of the zone's
            // position.
            if (m_CurrGeneratedMissionDef.m_MissionType == EGeneratedMissionType.HOLD_POSITION && m_CurrGeneratedMissionDef.m_MoveZone != null)
            {
                SetMoveOnlyInsideArea(true);
                SetMoveAreaCenter(m_CurrGeneratedMissionDef.m_MoveZone.gameObject.transform.position);
                SetMoveAreaMaxDistFromCenter(20.0f);
            }
        }
    }

    /// <summary>
    /// Quality level 1 is used when the half-texture resource is present in the build, level 0
    /// otherwise.
    /// </summary>
    private void SetOverallQuality()
    {
        GameObject res = Resources.Load("_UseHalfTextures") as GameObject; //if there is a special resource, use low quality

        if (res != null)
        {
            QualitySettings.SetQualityLevel(1);
        }
        else
        {
            QualitySettings.SetQualityLevel(0);
        }
    }

    public static bool WasGameRestored()
    {
        return s_Instance.m_GameWasRestored;
    }

    public static void SetTimePlayerGotControls(float time)
    {
        s_Instance.m_TimePlayerGotControls = time;
    }
    public static float GetTimePlayerGotControls()
    {
        return s_Instance.m_TimePlayerGotControls;
    }

    public static void SetMoveOnlyInsideArea(bool enabled)
    {
        s_MoveOnlyInsideArea = enabled;
    }
    public static bool GetMoveOnlyInsideArea()
    {
        return s_MoveOnlyInsideArea;
    }

    public static void SetMoveAreaCenter(Vector3 center)
    {
        s_MoveAreaCenter = center;
    }
    public static Vector3 GetMoveAreaCenter()
    {
        return s_MoveAreaCenter;
    }

    public static void SetMoveAreaMaxDistFromCenter(float dist)
    {
        s_MoveAreaMaxDistFromCenter = dist;
    }
    public static float GetMoveAreaMaxDistFromCenter()
    {
        return s_MoveAreaMaxDistFromCenter;
    }

    public static void SetLoadingInited(bool val)
    {
        s_Instance.m_LoadingInited = val;
    }
    public static bool GetLoadingInited()
    {
        return s_Instance.m_LoadingInited;
    }

    /// <summary>
    /// Reports true when there is no instance, which callers see as quitting.
    /// </summary>
    public static bool IsGameQutting()
    {
        if (s_Instance == false)
        {
            return true;
        }

        return s_Instance.m_GameIsQuitting;
    }

    public static void SetNextScene(int campIdx, int lvlIdx)
    {
        s_Instance.m_NextSceneCampIdx = campIdx;
        s_Instance.m_NextSceneIdx = lvlIdx;
    }
    public static int GetNextSceneCampIdx()
    {
        return s_Instance.m_NextSceneCampIdx;
    }
    public static int GetNextSceneIdx()
    {
        return s_Instance.m_NextSceneIdx;
    }

    public static bool ProcessingLoad()
    {
        return s_Instance.m_GameIsBeingLoaded;
    }

    /// <summary>
    /// Loads the bundle id lazily and logs it; an empty result is fetched again on each later read.
    /// </summary>
    public static string androidBundleId 
    { 
        get 
        { 
            if (string.IsNullOrEmpty(CLevelInit.s_Instance.m_AndroidBundleId))
            {
                CLevelInit.s_Instance.m_AndroidBundleId = CTools.GetStoredBundleId();
                Debug.Log("Android bundle id: " + CLevelInit.s_Instance.m_AndroidBundleId);
            }
            return CLevelInit.s_Instance.m_AndroidBundleId; 
        } 
    }

    /// <summary>
    /// The version text is read from file on first use and then cached; an empty result is read
    /// again next time.
    /// </summary>
    public static string gameVersion
    {
        get
        {
            if (string.IsNullOrEmpty(CLevelInit.s_Instance.m_GameVersion))
            {
                CLevelInit.s_Instance.m_GameVersion = CTools.GetVersionNumFromFile();
            }
            return CLevelInit.s_Instance.m_GameVersion;
        }
    }

    /// <summary>
    /// Safe with no instance: false then, and otherwise true once GetStoredData has finished.
    /// </summary>
    public static bool storedDataRestored
    {
        get
        {
            if (s_Instance == false)
            {
                return false;
            }

            return s_Instance.m_StoredDataRestored; 
        }
    }

    //ps3
    public static void SavePS3WiiURegistry()
    {
    }
    public static void SavePS3File(string filename, string data)
    {       
    }
}
