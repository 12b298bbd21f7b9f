using UnityEngine;

// The in-app store panel the armory opens (its m_InAppPanel carries this component). Nothing can be bought in it here: the store
// answers "nothing bought", so the panel only opens and closes.
public class CGUIInapp : MonoBehaviour
{
    private static CGUIInapp s_Instance = null;
    private static bool s_IsActive = false;

    //-------------------------------------------------------------------
    void Awake()
    {
        s_Instance = this;
    }

    //-------------------------------------------------------------------
    public static void ResetStaticVars()
    {
        s_Instance = null;
        s_IsActive = false;
    }

    //-------------------------------------------------------------------
    public static void Open()
    {
        s_IsActive = true;
    }

    //-------------------------------------------------------------------
    // back to the armory that opened the panel
    public static void Close()
    {
        s_IsActive = false;
        if (s_Instance != null)
        {
            s_Instance.gameObject.SetActive(false);
            GameObject.Find("UI Root (2D)/Camera/Anchor").transform.Find("PanelArmory").gameObject.SetActive(true);
            CGUIArmory.ArmoryOpened();
        }
    }

    //-------------------------------------------------------------------
    public static bool IsActive()
    {
        return s_IsActive;
    }
}
