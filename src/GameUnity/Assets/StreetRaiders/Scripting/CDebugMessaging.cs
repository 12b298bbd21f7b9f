using UnityEngine;

// Combat log of debug builds: numbered lines "<attacker><what happened>" in the game's log.
public class CDebugMessaging
{
    private static int s_EntryCount = 0;

    //-------------------------------------------------------------------
    public static void AddCombatLogEntry(string text, GameObject attacker)
    {
        s_EntryCount++;
        Debug.Log("Combat #" + s_EntryCount + ": " + (attacker != null ? attacker.name : "?") + text);
    }

    //-------------------------------------------------------------------
    public static void ResetInstance()
    {
        s_EntryCount = 0;
    }
}
