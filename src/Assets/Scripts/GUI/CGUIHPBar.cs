/*
 * Holds one instance, set in Awake, driving a health bar; Enable toggles the bar object together
 * with its fill sprite and text label.
 */
using UnityEngine;

public class CGUIHPBar : MonoBehaviour
{
    public GameObject m_HealthBar;
    public UIFilledSprite m_HealthBarBar;
    public UILabel m_HealthBarDesc;

    static CGUIHPBar s_Instance;

    // Use this for initialization
    void Awake()
    {
        s_Instance = this;
    }
    
    public static void ResetStaticVars()
    {
        s_Instance = null;
    }
    
    public static void RefreshHPBar( int HP, int maxHP )
    {
        // Fill is HP over maxHP as floats, so 30 of 120 gives 0.25 and the text "30/120".
        s_Instance.m_HealthBarBar.fillAmount = ( (float)HP / (float)maxHP );
        s_Instance.m_HealthBarDesc.text = string.Empty + HP + '/' + maxHP;
    }

    public static void Enable( bool show )
    {
        s_Instance.m_HealthBar.SetActive( show );
        s_Instance.m_HealthBarBar.enabled = show;
        s_Instance.m_HealthBarDesc.enabled = show;
    }
}
