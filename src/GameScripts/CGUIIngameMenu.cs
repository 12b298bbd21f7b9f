using UnityEngine;

// The in-game menu of a level, on the root of the Prefabs/GUI/GUIHUD prefab (_GUIHUD). While it is open the game is paused.
// Children it expects (paths under the root):
//   GUICamera/Anchor/Panel InGame Menu                          the menu (CGUIButtons: ButtonContinue "HideInGameMenu", ...)
//   GUICamera/Anchor/Panel InGame Menu/ButtonContinue
//   GUICamera/Anchor/Panel InGame Menu/GamePadHints             gamepad button images
//   GUICamera/Anchor/Panel InGame Bcg                           dark background behind the menu, the datapad and the briefing
//   GUICamera/Anchor/Panel HUD/AnchorTR/MenuIcon/ButtonMenu     HUD button that opens the menu (CGUIButton "ShowInGameMenu")
public class CGUIIngameMenu : MonoBehaviour
{
    private const string c_MenuPanel = "GUICamera/Anchor/Panel InGame Menu";

    private static CGUIIngameMenu s_Instance = null;
    private static bool s_IsActive = false;

    private GameObject m_MenuPanel;
    private GameObject m_ContinueButton;
    private GameObject m_GamePadHints;
    private GameObject m_Bcg;
    private GameObject m_MenuButton;

    //-------------------------------------------------------------------
    void Awake()
    {
        s_Instance = this;

        m_MenuPanel = transform.Find(c_MenuPanel).gameObject;
        m_ContinueButton = transform.Find(c_MenuPanel + "/ButtonContinue").gameObject;
        m_GamePadHints = transform.Find(c_MenuPanel + "/GamePadHints").gameObject;
        m_Bcg = transform.Find("GUICamera/Anchor/Panel InGame Bcg").gameObject;
        m_MenuButton = transform.Find("GUICamera/Anchor/Panel HUD/AnchorTR/MenuIcon/ButtonMenu").gameObject;

        m_MenuPanel.SetActive(false);
        m_GamePadHints.SetActive(false);
        m_Bcg.SetActive(false);
    }

    //-------------------------------------------------------------------
    public static void ResetStaticVars()
    {
        s_Instance = null;
        s_IsActive = false;
    }

    //-------------------------------------------------------------------
    // showMenuButton: whether the HUD's menu button shows while the menu is open
    public static void OpenIngameMenu(bool showMenuButton)
    {
        if (s_Instance == null || s_IsActive)
        {
            return;
        }
        s_IsActive = true;
        s_Instance.m_MenuPanel.SetActive(true);
        EnableBcg(true);
        ShowInGameMenuButton(showMenuButton);
        CText.RefreshLabelTexts();
        UICamera.selectedObject = s_Instance.m_ContinueButton;
        Time.timeScale = 0.0f;
    }

    //-------------------------------------------------------------------
    // showMenuButton: whether the HUD's menu button shows again after the menu closed
    public static void CloseIngameMenu(bool showMenuButton)
    {
        if (s_Instance == null || !s_IsActive)
        {
            return;
        }
        s_IsActive = false;
        s_Instance.m_MenuPanel.SetActive(false);
        EnableBcg(false);
        ShowInGameMenuButton(showMenuButton);
        Time.timeScale = 1.0f;
    }

    //-------------------------------------------------------------------
    public static void ToggleInGameMenu()
    {
        if (s_IsActive)
        {
            CloseIngameMenu(true);
        }
        else
        {
            OpenIngameMenu(false);
        }
    }

    //-------------------------------------------------------------------
    public static void SetInGameMenuActive(bool active)
    {
        if (active)
        {
            OpenIngameMenu(false);
        }
        else
        {
            CloseIngameMenu(true);
        }
    }

    //-------------------------------------------------------------------
    public static bool IsInGameMenuActive()
    {
        return s_IsActive;
    }

    //-------------------------------------------------------------------
    public static void EnableBcg(bool enable)
    {
        if (s_Instance != null)
        {
            s_Instance.m_Bcg.SetActive(enable);
        }
    }

    //-------------------------------------------------------------------
    public static void ShowInGameMenuButton(bool show)
    {
        if (s_Instance != null)
        {
            s_Instance.m_MenuButton.SetActive(show);
        }
    }

    //-------------------------------------------------------------------
    public static void ShowGamePadFeatures(bool show)
    {
        if (s_Instance != null)
        {
            s_Instance.m_GamePadHints.SetActive(show);
        }
    }
}
