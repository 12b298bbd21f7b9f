/*
 * Holds one instance, set in Awake, that shows or hides the game-info panel; the check uses
 * activeInHierarchy, so an inactive parent also reports false.
 */
using UnityEngine;

public class CGUIGameInfo : MonoBehaviour
{

    public GameObject m_GameInfoPanel;

    static CGUIGameInfo s_Instance;

    // Use this for initialization
    void Awake()
    {
        s_Instance = this;
    }

    public static void ResetStaticVars()
    {
        s_Instance = null;
    }
    
    public static void ShowGameInfoPanel( bool enable )
    {
        s_Instance.m_GameInfoPanel.SetActive( enable );
    }

    public static bool GameInfoPanelVisible()
    {
        return s_Instance.m_GameInfoPanel.activeInHierarchy;
    }
}
