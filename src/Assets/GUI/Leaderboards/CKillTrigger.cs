/*
 * Tracks, per trigger, the names of characters still to be killed, and fires the trigger's game
 * events once that list is empty. Each trigger adds itself to a shared static registry in Start,
 * so the static CheckCharKillAll and RemoveCharFromList reach every live trigger. The names come
 * from m_CharList plus spawned characters in m_SpawnGroupName, or ForceStoreListChars replaces
 * them with restored names.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CKillTrigger : MonoBehaviour
{
	public EGameEvent[] m_GameEvent;
	public string[] m_GameEventPar;
	
	public string[] m_CharList;
	private static List<CKillTrigger> s_ExistingTriggers  = new List<CKillTrigger>(); 
	public List<string> m_CharsLeftToKill = new List<string>();
	
	public string m_SpawnGroupName;
	
	
	public static void 
		ClearList()
	{
		s_ExistingTriggers.Clear();
	}

	public void
		ClearSingleList()
	{
		m_CharsLeftToKill.Clear();
	}
	
	IEnumerator
		Start()
	{
		// Registration happens before the one-second wait, so kill checks already reach this
		// trigger while its list is still empty.
		s_ExistingTriggers.Add(this);
		yield return new WaitForSeconds(1.0f);
		
		for (int i = 0; i<m_CharList.Length; i++)
		{
			// The Contains check keeps names unique, so names already stored by
			// ForceStoreListChars are merged rather than duplicated.
			if (!m_CharsLeftToKill.Contains(m_CharList[i]))
			{
				m_CharsLeftToKill.Add(m_CharList[i]);
			}
		}
		
		if (!string.IsNullOrEmpty(m_SpawnGroupName))
		{
			foreach (CCharacter chr in CCharacterSpawner.GetSpawnChars())
			{
				if (!m_CharsLeftToKill.Contains(chr.name) && chr.m_SpawnGroupName == m_SpawnGroupName)
				{
					m_CharsLeftToKill.Add(chr.name);
				}
			}
		}
		
	}
	
	public static void
		CheckCharKillAll(CCharacter chr)
	{
		foreach (CKillTrigger trig in s_ExistingTriggers)
		{
			// Each check runs as a coroutine on its own trigger, so one trigger's event delays
			// don't hold up the others.
			trig.StartCoroutine(trig.CheckCharKill(chr));
		}
	}
	
	IEnumerator
		CheckCharKill(CCharacter chr)
	{
		
		if (m_CharsLeftToKill.Contains(chr.name))
		{
			m_CharsLeftToKill.Remove(chr.name);
			// Blank names are not counted, so a list holding "" and "Guard" reaches zero once
			// "Guard" is removed.
			if (GetCharsLeftToKillCount() == 0)
			{			
				for (int i = 0; i<m_GameEvent.Length; i++)
				{
					if (m_GameEvent[i] != EGameEvent.NONE)
					{
						string par = string.Empty; 
						if (i < m_GameEventPar.Length)
						{
							par = m_GameEventPar[i];
						}
						// Events fire one after another, each 1.5 s after the previous one: two
						// events fire at 1.5 s and 3.0 s. A parameter missing for an index is
						// passed as an empty string.
						yield return new WaitForSeconds(1.5f);
						CGameEvents.ProcessGameEvents(m_GameEvent[i], par, null);
					}
				}
			}
		}
		yield break;
	}
	
	int 
		GetCharsLeftToKillCount()
	{
		int count = 0;
		foreach(string s in m_CharsLeftToKill)
		{
			if (!string.IsNullOrEmpty(s))
			{
				count ++;
			}
		}
		return count;
	}
	
	public string[] 
		GetCharList()
	{
		return m_CharList;
	}
	
	
	public static void ReplaceChars(CCharacter newChar)
	{
	}
	
	public static void 
		RemoveCharFromList(CCharacter chr)
	{
		foreach(CKillTrigger trig in s_ExistingTriggers)
		{
			// Unlike CheckCharKill, this removes the name without checking the count, so no events
			// fire even if the list empties.
			if (trig.m_CharsLeftToKill.Contains(chr.name))
			{
				trig.m_CharsLeftToKill.Remove(chr.name);
			}
		}
	}

	public static void
		ForceStoreListChars(string trigName, List<string> charNames, string spawnGrpName)
	{
		GameObject go = GameObject.Find("_Gameplay/" + trigName);
		if (go)
		{
			CKillTrigger trig = go.GetComponent<CKillTrigger>();
			trig.ClearSingleList();
			trig.m_CharsLeftToKill = new List<string>();
			foreach(string s in charNames)
			{
				if (CCharacterManager.GetAnyCharForName(s))
				{
					trig.m_CharsLeftToKill.Add(s);
				}
			}

			if (!string.IsNullOrEmpty(spawnGrpName))
			{
				CCharacter[] chars = FindObjectsOfType(typeof(CCharacter)) as CCharacter[];
				foreach(CCharacter c in chars)
				{
					if (c)
					{
						if (c.m_SpawnGroupName == spawnGrpName)
						{
							// Dead characters are skipped here, while the spawn-group scan in
							// Start takes every member of the group.
							if (!trig.m_CharsLeftToKill.Contains(c.name) && c.GetCurrState() != ECharStates.DEAD)
							{
								trig.m_CharsLeftToKill.Add(c.name);
							}
						}
					}
				}
			}
		}
	}
}
