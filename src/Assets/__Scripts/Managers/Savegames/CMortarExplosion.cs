using UnityEngine;

// A mortar target zone of a level. While the mortar fire is on, every enabled zone is shelled each c_TurnsBetweenShells turns;
// a zone kept disabled stays quiet even when the fire is switched on again. The save restores the fire and each zone (by name).
public class CMortarExplosion : MonoBehaviour
{
    private const int   c_TurnsBetweenShells = 2;

    public static bool  s_MortarFireActive = false;

    public  bool        m_IsEnabled = true;
    public  bool        m_KeepDisabled = false;
    public  int         m_TurnsTillExpl = c_TurnsBetweenShells;
    public  int         m_TurnsSinceActive = 0;
    private int         m_LastTurn;

    //-------------------------------------------------------------------
    public static void ResetStaticVars()
    {
        s_MortarFireActive = false;
    }

    //-------------------------------------------------------------------
    // switches the fire on every zone; turnsTillExpl / turnsSinceActive of -1 leave the zones' counters as they are
    public static void EnableMortarFire(bool enable, bool keepDisabled, int turnsTillExpl, int turnsSinceActive)
    {
        s_MortarFireActive = enable;

        foreach (CMortarExplosion zone in FindObjectsOfType(typeof(CMortarExplosion)) as CMortarExplosion[])
        {
            zone.m_KeepDisabled = zone.m_KeepDisabled || (keepDisabled && !enable);
            zone.m_IsEnabled = enable && !zone.m_KeepDisabled;
            zone.SetCounters(turnsTillExpl, turnsSinceActive);
        }
    }

    //-------------------------------------------------------------------
    public static void SetFromSave(string zoneName, bool isEnabled, bool keepDisabled, int turnsTillExpl, int turnsSinceActive)
    {
        foreach (CMortarExplosion zone in FindObjectsOfType(typeof(CMortarExplosion)) as CMortarExplosion[])
        {
            if (zone.name == zoneName)
            {
                zone.m_IsEnabled = isEnabled;
                zone.m_KeepDisabled = keepDisabled;
                zone.SetCounters(turnsTillExpl, turnsSinceActive);
            }
        }
    }

    //-------------------------------------------------------------------
    void SetCounters(int turnsTillExpl, int turnsSinceActive)
    {
        if (turnsTillExpl >= 0)
        {
            m_TurnsTillExpl = turnsTillExpl;
        }
        if (turnsSinceActive >= 0)
        {
            m_TurnsSinceActive = turnsSinceActive;
        }
        m_LastTurn = CTurnManager.GetCurrentTurn();
    }

    //-------------------------------------------------------------------
    void Start()
    {
        m_LastTurn = CTurnManager.GetCurrentTurn();
    }

    //-------------------------------------------------------------------
    void Update()
    {
        int turn = CTurnManager.GetCurrentTurn();

        if (turn == m_LastTurn)
        {
            return;
        }
        m_LastTurn = turn;

        if (!s_MortarFireActive || !m_IsEnabled)
        {
            return;
        }

        m_TurnsSinceActive++;
        if (--m_TurnsTillExpl <= 0)
        {
            m_TurnsTillExpl = c_TurnsBetweenShells;
            CAreaDamage.SimulateExplosion(transform.position, CAreaDamage.EExplosionType.MORTAR_SHELL);
        }
    }
}
