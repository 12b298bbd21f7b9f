/*
 * Lets the rest of the game drive a single HUD instance through static calls. Awake looks up every
 * listed child once and sets the start state. Each static call that touches the HUD first checks
 * s_Instance and does nothing when there is no HUD. The briefing and result visibility flags are
 * static, so their queries answer even without an instance. Floating labels are gathered once by
 * CacheFloatingObjects, and UpdateFloatingHUDSize later rescales them together from the strategy
 * camera's distance. ResetStaticVars drops the instance, the flags and the cached arrays.
 */
using UnityEngine;
using System.Collections;

// The in-level HUD, on the root of the Prefabs/GUI/GUIHUD prefab (_GUIHUD); it also sizes the floating level labels to the camera.
// Children it expects (paths under the root; P = GUICamera/Anchor/Panel HUD):
//   GUICamera/Anchor/LoaderBcg                      background covering the level while it loads
//   P                                               the whole HUD
//   P/Anchor Middle/MissionTextPanel                mission briefing: Label (UILabel), ButtonContinue (CGUIButton "ShowEquipScreen")
//   P/Anchor Middle/MissionEndTextPanel             mission result: Label (UILabel), ButtonNext (CGUIButton "LoadNextLevel"),
//                                                   ButtonRestart (CGUIButton "ReloadLevel"), ButtonMainMenu (CGUIButton "LoadMainMenu")
//   P/Anchor Middle/ObjectiveLabel                  UILabel, "objectives updated"
//   P/Anchor Middle/ButtonExitHeadCam               head camera exit button (the scripts only hide it)
//   P/AnchorTL/DbgConditions                        UILabel, debug conditions list
//   P/AnchorTR/MenuIcon                             holds the in-game menu button (see CGUIIngameMenu)
//   P/Anchor BL/ActiveCharHUD/Char1 New .. Char4 New    CGUIOperatorButton (m_CharIdx 0..3)
//   P/Anchor BL/ButtonNextChar                      CGUIButton "SelectNextOperator"
//   P/Anchor BR/ButtonRotateCamLeft, ButtonRotateCamRight    CGUIButton "RotateCamLeft" / "RotateCamRight"
// The HUD buttons (EnableHUDButtons) are the CGUIButtons under Anchor BL, Anchor BR and AnchorTR, each with a collider.
public class CGUIHUD : MonoBehaviour
{
    /// <summary>
    /// Prefix that FindChild adds. Its trailing slash lets callers pass paths relative to the HUD
    /// panel.
    /// </summary>
    private const string    c_HUDPanel = "GUICamera/Anchor/Panel HUD/";
    private const float     c_ObjectiveLabelTime = 3.0f;
    private const float     c_RotateButtonsFadeDelay = 2.0f;
    private const float     c_RotateButtonsFadedAlpha = 0.3f;
    /// <summary>
    /// Screens narrower than this many inches get the large GUI; see LargeGUINeeded.
    /// </summary>
    private const float     c_LargeGUIMaxScreenInches = 5.5f;
    /// <summary>
    /// Together with the clamp limits below this sets the label scale; GetFloatingHUDScaleFactor
    /// traces worked numbers.
    /// </summary>
    private const float     c_FloatingHUDBaseDist = 15.0f;     // camera distance at which floating labels have scale 1
    private const float     c_FloatingHUDMinScale = 0.5f;
    private const float     c_FloatingHUDMaxScale = 1.5f;

    /// <summary>
    /// Set in Awake. Calls made before the HUD exists or after ResetStaticVars return without
    /// effect.
    /// </summary>
    private static CGUIHUD              s_Instance = null;
    /// <summary>
    /// Static so the visibility queries work without an instance. ShowEndMissionText also compares
    /// against its flag to ignore repeated calls.
    /// </summary>
    private static bool                 s_MissionTextVisible = false;
    private static bool                 s_MissionEndTextVisible = false;
    /// <summary>
    /// Empty arrays, not null, so the rescale loops run safely before CacheFloatingObjects has
    /// filled them.
    /// </summary>
    private static CCharFloatName[]     s_FloatNames = new CCharFloatName[0];
    private static CGUISpecStateIcon[]  s_SpecStateIcons = new CGUISpecStateIcon[0];
    private static CItemScreenText[]    s_ItemScreenTexts = new CItemScreenText[0];

    private GameObject              m_HUDPanel;
    private GameObject              m_LoaderBcg;
    private GameObject              m_MissionTextPanel;
    private UILabel                 m_MissionTextLabel;
    private GameObject              m_MissionEndTextPanel;
    private UILabel                 m_MissionEndTextLabel;
    private GameObject              m_NextLevelButton;
    private UILabel                 m_ObjectiveLabel;
    private GameObject              m_ExitHeadCamButton;
    private UILabel                 m_DbgConditionsLabel;
    private GameObject              m_MenuIcon;
    private GameObject              m_OperatorButtonsParent;
    private CGUIOperatorButton[]    m_OperatorButtons;
    private GameObject              m_NextCharButton;
    private GameObject[]            m_RotateCamButtons;
    /// <summary>
    /// Every CGUIButton under Anchor BL, Anchor BR and AnchorTR, including inactive ones, gathered
    /// once in Awake.
    /// </summary>
    private CGUIButton[]            m_HUDButtons;

    //-------------------------------------------------------------------
    void Awake()
    {
        s_Instance = this;

        // transform.Find returns null for a missing path, and reading gameObject then throws. The
        // prefab needs every child listed in the header.
        m_HUDPanel = transform.Find("GUICamera/Anchor/Panel HUD").gameObject;
        m_LoaderBcg = transform.Find("GUICamera/Anchor/LoaderBcg").gameObject;
        m_MissionTextPanel = FindChild("Anchor Middle/MissionTextPanel");
        m_MissionTextLabel = FindChild("Anchor Middle/MissionTextPanel/Label").GetComponent<UILabel>();
        m_MissionEndTextPanel = FindChild("Anchor Middle/MissionEndTextPanel");
        m_MissionEndTextLabel = FindChild("Anchor Middle/MissionEndTextPanel/Label").GetComponent<UILabel>();
        m_NextLevelButton = FindChild("Anchor Middle/MissionEndTextPanel/ButtonNext");
        m_ObjectiveLabel = FindChild("Anchor Middle/ObjectiveLabel").GetComponent<UILabel>();
        m_ExitHeadCamButton = FindChild("Anchor Middle/ButtonExitHeadCam");
        m_DbgConditionsLabel = FindChild("AnchorTL/DbgConditions").GetComponent<UILabel>();
        m_MenuIcon = FindChild("AnchorTR/MenuIcon");
        m_OperatorButtonsParent = FindChild("Anchor BL/ActiveCharHUD");
        m_NextCharButton = FindChild("Anchor BL/ButtonNextChar");
        m_RotateCamButtons = new GameObject[] { FindChild("Anchor BR/ButtonRotateCamLeft"), FindChild("Anchor BR/ButtonRotateCamRight") };

        // Fixed at four buttons: "Char1 New" is index 0 and "Char4 New" is index 3.
        m_OperatorButtons = new CGUIOperatorButton[4];
        for (int i = 0; i < m_OperatorButtons.Length; i++)
        {
            m_OperatorButtons[i] = FindChild("Anchor BL/ActiveCharHUD/Char" + (i + 1) + " New").GetComponent<CGUIOperatorButton>();
        }

        // The true argument includes inactive buttons, so buttons that Awake hides just below
        // still get enabled or disabled by EnableHUDButtons.
        CGUIButton[] bl = FindChild("Anchor BL").GetComponentsInChildren<CGUIButton>(true);
        CGUIButton[] br = FindChild("Anchor BR").GetComponentsInChildren<CGUIButton>(true);
        CGUIButton[] tr = FindChild("AnchorTR").GetComponentsInChildren<CGUIButton>(true);
        // Concatenated in BL, BR, TR order; each copy offset is the total length of the arrays
        // before it.
        m_HUDButtons = new CGUIButton[bl.Length + br.Length + tr.Length];
        bl.CopyTo(m_HUDButtons, 0);
        br.CopyTo(m_HUDButtons, bl.Length);
        tr.CopyTo(m_HUDButtons, bl.Length + br.Length);

        // Start state: the loader background covers the level and the panels, the label and the
        // optional buttons are hidden. The rotate buttons fade to the dimmed alpha, which works
        // here because s_Instance is already set.
        m_LoaderBcg.SetActive(true);
        m_MissionTextPanel.SetActive(false);
        m_MissionEndTextPanel.SetActive(false);
        m_ObjectiveLabel.gameObject.SetActive(false);
        m_ExitHeadCamButton.SetActive(false);
        m_MenuIcon.SetActive(false);
        m_NextCharButton.SetActive(false);
        FadeRotateCamButtons(false);
    }

    //-------------------------------------------------------------------
    GameObject FindChild(string path)
    {
        return transform.Find(c_HUDPanel + path).gameObject;
    }

    //-------------------------------------------------------------------
    public static void ResetStaticVars()
    {
        s_Instance = null;
        s_MissionTextVisible = false;
        s_MissionEndTextVisible = false;
        s_FloatNames = new CCharFloatName[0];
        s_SpecStateIcons = new CGUISpecStateIcon[0];
        s_ItemScreenTexts = new CItemScreenText[0];
    }

    //-------------------------------------------------------------------
    // the whole HUD
    public static void SetActive(bool active)
    {
        if (s_Instance != null)
        {
            s_Instance.m_HUDPanel.SetActive(active);
        }
    }

    //-------------------------------------------------------------------
    public static void ShowLoaderBcg(bool show)
    {
        if (s_Instance != null)
        {
            s_Instance.m_LoaderBcg.SetActive(show);
        }
    }

    //-------------------------------------------------------------------
    public static void EnableHUDButtons(bool enable)
    {
        if (s_Instance == null)
        {
            return;
        }
        foreach (CGUIButton button in s_Instance.m_HUDButtons)
        {
            // The disabled flag is set on every button, but EnableButton is called only for
            // buttons that have a collider.
            button.m_Disabled = !enable;
            if (button.collider)
            {
                button.EnableButton(enable, true);
            }
        }
    }

    //-------------------------------------------------------------------
    public static bool LargeGUINeeded()
    {
        // Screen.dpi is 0 when the platform can't report it, and the base device DPI is used then.
        // Example: 1280 pixels at 320 dpi is 4 inches, below 5.5, so true; at 160 dpi it is 8
        // inches, so false.
        float dpi = Screen.dpi > 0.0f ? Screen.dpi : CLevelInit.GetBaseDeviceDPI();
        return Screen.width / dpi < c_LargeGUIMaxScreenInches;
    }

    //-------------------------------------------------------------------
    // ---------------- mission briefing and mission result ----------------
    // the briefing lists the mission objectives (a generated mission's background first) over the datapad, which the
    // level start opens with it (CLevelInit waits while it is open) and the equip screen closes
    public static void ShowMissionText(bool show)
    {
        if (s_Instance == null)
        {
            return;
        }
        s_MissionTextVisible = show;
        // The datapad is changed when showing, or when hiding if it is the datapad opened at level
        // start. Hiding while the datapad is open for another reason leaves it alone.
        if (show || (CGUIDatapad.IsDatapadActive() && CGUIDatapad.GetIsActivatedAtLvlStart()))
        {
            if (!show)
            {
                CGUIDatapad.ExitIntel();
            }
            CGUIDatapad.EnableDatapad(show, show);
            Time.timeScale = 0.0f;   // stopped for the briefing and after it on the equip screen, whose START MISSION lets it run
        }

        if (show)
        {
            string text = CMissionObjective.GetFormatedObjectivesList(CMissionObjective.EMissionObjectiveType.PRIMARY, CMissionObjective.EMissionObjectiveState.NOTDEF);
            if (CLevelInit.IsGeneratedMission())
            {
                // A generated mission puts the datapad's mission text first, then a blank line,
                // then the primary objectives.
                text = CGUIDatapad.GetGeneratedMissionObjText() + "\n\n" + text;
            }
            s_Instance.m_MissionTextLabel.text = text;
        }
        s_Instance.m_MissionTextPanel.SetActive(show);
        if (show)
        {
            // Runs after SetActive, once the panel's labels are active.
            CText.RefreshLabelTexts();
        }
    }

    //-------------------------------------------------------------------
    public static bool IsMissionTextVisible()
    {
        return s_MissionTextVisible;
    }

    //-------------------------------------------------------------------
    // the result (CMissionState's SITREP) once the mission is done; the next mission is offered only after a success
    public static void ShowEndMissionText(bool show)
    {
        // A call with the value already shown returns early, so the stats, the result text and the
        // button states are set up once per show. Without an instance the flag stays unchanged.
        if (s_Instance == null || show == s_MissionEndTextVisible)
        {
            return;
        }
        s_MissionEndTextVisible = show;

        if (show)
        {
            CLevelInit.RefreshTimePlayedStat();
            s_Instance.m_MissionEndTextLabel.text = CMissionState.GetMissionResultText();
            // Next is offered only after a success in a non-generated mission whose following
            // scene exists. Example: campaign 1, level 2 checks Scene_1_3; if the build can't load
            // it, the button stays hidden.
            s_Instance.m_NextLevelButton.SetActive(!CMissionState.s_MissionFailed && !CLevelInit.IsGeneratedMission() &&
                Application.CanStreamedLevelBeLoaded("Scene_" + CLevelInit.GetCurrCampaignIdx() + "_" + (CLevelInit.GetCurrLevelIdx() + 1)));
            // Only the show path changes these buttons; hiding the panel leaves them as they are.
            EnableHUDButtons(false);
            CGUIEndTurn.ShowEndTurnButton(false);
        }
        s_Instance.m_MissionEndTextPanel.SetActive(show);
        if (show)
        {
            CText.RefreshLabelTexts();
        }
    }

    //-------------------------------------------------------------------
    public static bool IsMissionEndTextVisible()
    {
        return s_MissionEndTextVisible;
    }

    //-------------------------------------------------------------------
    public static void DisplayObjectiveLabel(string text)
    {
        if (s_Instance == null)
        {
            return;
        }
        s_Instance.m_ObjectiveLabel.text = text;
        s_Instance.m_ObjectiveLabel.gameObject.SetActive(true);
        // Fades in to white over 0.2 s. Restarting the coroutine means a newer objective gets the
        // full hold and is not hidden early by an older timer.
        TweenColor.Begin(s_Instance.m_ObjectiveLabel.gameObject, 0.2f, Color.white);
        s_Instance.StopCoroutine("HideObjectiveLabel");
        s_Instance.StartCoroutine("HideObjectiveLabel");
    }

    //-------------------------------------------------------------------
    IEnumerator HideObjectiveLabel()
    {
        // The label shows for 3 s, fades to clear over 1 s, then is deactivated. WaitForSeconds
        // counts scaled time, so while Time.timeScale is 0 the label stays up.
        yield return new WaitForSeconds(c_ObjectiveLabelTime);
        TweenColor.Begin(m_ObjectiveLabel.gameObject, 1.0f, Color.clear);
        yield return new WaitForSeconds(1.0f);
        m_ObjectiveLabel.gameObject.SetActive(false);
    }

    //-------------------------------------------------------------------
    // ---------------- debug conditions list ----------------
    public static void EnableConditionsList(bool show)
    {
        if (s_Instance == null)
        {
            return;
        }
        s_Instance.m_DbgConditionsLabel.enabled = show;
        // Besides toggling the label's enabled flag, the choice is stored under the
        // Prefs_DbgCondsShown key. The label object itself stays active.
        CTools.StoreBool(show, "Prefs_DbgCondsShown");
    }

    //-------------------------------------------------------------------
    public static bool CondListShown()
    {
        return s_Instance != null && s_Instance.m_DbgConditionsLabel.enabled;
    }

    //-------------------------------------------------------------------
    // ---------------- buttons ----------------
    public static void ShowMenuIcon(bool show)
    {
        if (s_Instance != null)
        {
            s_Instance.m_MenuIcon.SetActive(show);
        }
    }

    //-------------------------------------------------------------------
    public static void ShowExitHeadCamModeButton(bool show)
    {
        if (s_Instance != null)
        {
            s_Instance.m_ExitHeadCamButton.SetActive(show);
        }
    }

    //-------------------------------------------------------------------
    public static void EnableRotateCamButtons(bool enable)
    {
        if (s_Instance == null)
        {
            return;
        }
        foreach (GameObject button in s_Instance.m_RotateCamButtons)
        {
            // Switches whole objects on or off, while the fade methods only change their colour.
            button.SetActive(enable);
        }
    }

    //-------------------------------------------------------------------
    // the rotate buttons show fully while the camera is being adjusted and fade back afterwards
    public static void FadeRotateCamButtons(bool fadeIn)
    {
        if (s_Instance == null)
        {
            return;
        }
        // Stops a pending delayed fade first, so this immediate fade isn't overridden two seconds
        // later by an older request.
        s_Instance.StopCoroutine("FadeRotateCamButtonsCor");
        foreach (GameObject button in s_Instance.m_RotateCamButtons)
        {
            // Fade in: 0.3 s to full white. Fade out: 1 s to white at alpha 0.3.
            TweenColor.Begin(button, fadeIn ? 0.3f : 1.0f, new Color(1.0f, 1.0f, 1.0f, fadeIn ? 1.0f : c_RotateButtonsFadedAlpha));
        }
    }

    //-------------------------------------------------------------------
    public static void FadeRotateCamButtonsDelayed(bool fadeIn)
    {
        // Unity can't start a coroutine on an inactive object, so the delayed fade is skipped
        // while the HUD is inactive.
        if (s_Instance != null && s_Instance.gameObject.activeInHierarchy)
        {
            s_Instance.StopCoroutine("FadeRotateCamButtonsCor");
            // Replaces any pending delayed fade, so only the latest request runs after the 2 s
            // delay.
            s_Instance.StartCoroutine("FadeRotateCamButtonsCor", fadeIn);
        }
    }

    //-------------------------------------------------------------------
    IEnumerator FadeRotateCamButtonsCor(bool fadeIn)
    {
        yield return new WaitForSeconds(c_RotateButtonsFadeDelay);
        FadeRotateCamButtons(fadeIn);
    }

    //-------------------------------------------------------------------
    public static void ShowOperatorButtons(bool show)
    {
        if (s_Instance != null)
        {
            s_Instance.m_OperatorButtonsParent.SetActive(show);
        }
    }

    //-------------------------------------------------------------------
    public static void RefreshOperatorButtons(bool doFade = false, bool activate = false)
    {
        // Does nothing until the character manager has stored its characters.
        if (s_Instance == null || !CCharacterManager.s_CharactersStored)
        {
            return;
        }
        foreach (CGUIOperatorButton button in s_Instance.m_OperatorButtons)
        {
            // Buttons whose index has no operator are left untouched. Example: with two operators,
            // Char3 New and Char4 New are not refreshed.
            if (CCharacterManager.GetOperatorForIdx(button.GetCharIdx()) != null)
            {
                button.RefreshButton(doFade, activate);
            }
        }
    }

    //-------------------------------------------------------------------
    public static void ShowOperatorButtonHitEffect(int charIdx)
    {
        if (s_Instance == null)
        {
            return;
        }
        foreach (CGUIOperatorButton button in s_Instance.m_OperatorButtons)
        {
            // Every button with a matching index gets the effect; an index with no button does
            // nothing.
            if (button.GetCharIdx() == charIdx)
            {
                button.ShowHitEffect();
            }
        }
    }

    //-------------------------------------------------------------------
    // the "next operator" button shows while another operator can still act
    public static void RefreshNextCharButtVisibility()
    {
        if (s_Instance != null && CCharacterManager.s_CharactersStored)
        {
            // Example: with one operator left with AP the button hides; with two it shows.
            s_Instance.m_NextCharButton.SetActive(CCharacterManager.GetOperatorsWithAPCount() > 1);
        }
    }

    //-------------------------------------------------------------------
    // ---------------- floating level labels (names, state icons, item texts) ----------------
    public static void CacheFloatingObjects()
    {
        // A snapshot of the labels present now. FindObjectsOfType skips inactive objects, so
        // labels that appear later aren't rescaled until this runs again.
        s_FloatNames = Object.FindObjectsOfType(typeof(CCharFloatName)) as CCharFloatName[];
        s_SpecStateIcons = Object.FindObjectsOfType(typeof(CGUISpecStateIcon)) as CGUISpecStateIcon[];
        s_ItemScreenTexts = Object.FindObjectsOfType(typeof(CItemScreenText)) as CItemScreenText[];
    }

    //-------------------------------------------------------------------
    // scale of a floating label at pos: 1 at c_FloatingHUDBaseDist from the strategy camera, smaller farther away
    public static float GetFloatingHUDScaleFactor(Vector3 pos)
    {
        CCameraStrategy cam = CCameraManager.GetStrategyCamera();
        if (cam == null)
        {
            return 1.0f;
        }
        // Example: at 30 units 15/30 = 0.5; at 10 units the scale is 1.5. At 5 units the raw 3
        // clamps to 1.5, and at 60 units 0.25 clamps to 0.5. A zero distance skips the division
        // and gives the maximum.
        float dist = Vector3.Distance(cam.GetCameraPos(), pos);
        return dist > 0.0f ? Mathf.Clamp(c_FloatingHUDBaseDist / dist, c_FloatingHUDMinScale, c_FloatingHUDMaxScale) : c_FloatingHUDMaxScale;
    }

    //-------------------------------------------------------------------
    // rescales the cached floating labels to the camera's zoom; false while there is no strategy camera yet
    public static bool UpdateFloatingHUDSize()
    {
        CCameraStrategy cam = CCameraManager.GetStrategyCamera();
        if (cam == null)
        {
            return false;
        }

        // One scale for all labels, measured at the camera's pivot rather than at each label, so
        // every label is the same size at the current zoom.
        float scale = GetFloatingHUDScaleFactor(cam.GetPivotPosition());

        foreach (CCharFloatName floatName in s_FloatNames)
        {
            // Labels destroyed since the snapshot compare as null and are skipped.
            if (floatName)
            {
                floatName.AddjustScaleAndPos(scale);
            }
        }
        foreach (CGUISpecStateIcon icon in s_SpecStateIcons)
        {
            if (icon)
            {
                icon.AddjustScaleAndPos(scale);
            }
        }
        foreach (CItemScreenText itemText in s_ItemScreenTexts)
        {
            if (itemText)
            {
                itemText.AddjustScaleAndPos(scale);
            }
        }
        return true;
    }
}
