using UnityEngine;

// Level trigger that runs its game events the first time the enemies detect the operators; the save stores whether it is still armed.
public class CDetectedTrigger : MonoBehaviour
{
    public EGameEvent[] m_GameEvent = new EGameEvent[0];
    public string[]     m_GameEventPar = new string[0];
    public bool         m_IsActive = true;

    //-------------------------------------------------------------------
    public static void OperatorsDetected()
    {
        CDetectedTrigger[] triggers = FindObjectsOfType(typeof(CDetectedTrigger)) as CDetectedTrigger[];

        foreach (CDetectedTrigger trig in triggers)
        {
            if (!trig.m_IsActive)
            {
                continue;
            }
            trig.m_IsActive = false;

            for (int i = 0; i < trig.m_GameEvent.Length; i++)
            {
                if (trig.m_GameEvent[i] != EGameEvent.NONE)
                {
                    CGameEvents.ProcessGameEvents(trig.m_GameEvent[i], i < trig.m_GameEventPar.Length ? trig.m_GameEventPar[i] : string.Empty, trig.gameObject);
                }
            }
        }
    }

    //-------------------------------------------------------------------
    // restores the armed state of the named trigger from a save
    public static void ForceSetTrigg(string trigName, bool isActive)
    {
        CDetectedTrigger[] triggers = FindObjectsOfType(typeof(CDetectedTrigger)) as CDetectedTrigger[];

        foreach (CDetectedTrigger trig in triggers)
        {
            if (trig.name == trigName)
            {
                trig.m_IsActive = isActive;
            }
        }
    }
}
