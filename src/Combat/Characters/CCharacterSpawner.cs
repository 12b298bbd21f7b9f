/*
 * Keeps one static list of spawnable characters, shared by every caller and returned live by
 * GetSpawnChars. Entries are matched by object name as well as identity. SpawnCharGroup wakes the
 * sleeping members of a named group, either now or after a given number of turns.
 */
using UnityEngine;
using System.Collections.Generic;

public class CCharacterSpawner : MonoBehaviour 
{
    private static List<CCharacter> s_SpawnableChars = new List<CCharacter>();

    public static void ClearList()
    {
        s_SpawnableChars.Clear();
    }

    public static void AddChar(CCharacter chr)  
    {
        // kill two charcters with the same name
        foreach (CCharacter foundChar in s_SpawnableChars)
        {
            // A different object with the same name is removed and the method restarts, since the
            // foreach cannot continue after the list changes; each pass removes one such
            // duplicate.
            if (foundChar.name == chr.name && foundChar != chr)
            {
                s_SpawnableChars.Remove(foundChar);
                AddChar(chr);
                return;
            }
        }

        if (!s_SpawnableChars.Contains(chr))
        {
            s_SpawnableChars.Add(chr);
        }
    }



    public static void RemoveChar(CCharacter chr)  
    {
        // remove two charcters with the same name
        foreach(CCharacter foundChar in s_SpawnableChars)
        {
            if (foundChar.name == chr.name && foundChar != chr)
            {
                s_SpawnableChars.Remove(foundChar);
                RemoveChar(chr);
                return;
            }
        }

        if (s_SpawnableChars.Contains(chr))
        {
            s_SpawnableChars.Remove(chr);
        }
    }
    
    public static void SpawnCharGroup(string groupName, int delayedTurns = 0)
    {
        foreach(CCharacter chr in s_SpawnableChars)
        {
            if (chr.GetCurrState() == ECharStates.SLEEPING && chr.m_SpawnGroupName == groupName)
            {
                SpawnChar(chr, delayedTurns);
            }
        }
    }

    public static void SpawnChar(CCharacter chr, int delayedTurns = 0)
    {
        // 0 wakes the character at once; any other value defers the wake-up by that many turns.
        if (delayedTurns == 0)
        {
            chr.WakeUpChar();
        }
        else
        {
            chr.WakeUpAfterTurns(delayedTurns);
        }
    }

    public static List<CCharacter> GetSpawnChars()
    {
        return s_SpawnableChars;
    }
}
