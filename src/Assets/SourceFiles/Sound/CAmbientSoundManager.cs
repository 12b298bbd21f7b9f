/*
 * Singleton that holds the CAmbientSound components found on its direct children at Awake and
 * forwards start, stop, refresh and volume updates to each of them. CGameSounds reaches it through
 * GetInstance, which returns null once it is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class CAmbientSoundManager : MonoBehaviour 
{
	static CAmbientSoundManager s_Instance = null;
	private List<CAmbientSound> m_SoundList = new List<CAmbientSound>();
	
	//getter na instanci
	public static CAmbientSoundManager GetInstance()
	{
		return (s_Instance);
	}
	
	private void Awake()
	{
		s_Instance = this;
		GetSoundList();
	}
	
	private void OnDestroy()
	{
		s_Instance = null;
	}
	
	private void GetSoundList()
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			CAmbientSound sound = transform.GetChild(i).GetComponent<CAmbientSound>();
			
			// Children inactive at Awake are skipped and never added later, so later toggles leave
			// them silent.
			if (sound == null || !sound.gameObject.activeInHierarchy)
			{
				continue;
			}
			
			m_SoundList.Add(sound);
		}
	}
	
	//funkce pro mute, kdyz je true, tak vezme sound list podle childu...
	public void ToggleSounds(bool state)
	{
		foreach (CAmbientSound sound in m_SoundList)
		{
			if (state == false)
			{
				sound.StopPlaying();
			}
			else
			{
				sound.StartPlaying();
			}
		}
	}
	
	
	public void RefreshSounds()
	{
		foreach (CAmbientSound sound in m_SoundList)
		{
			sound.Refresh();
		}
	}
	
	public void UpdateVolume()
	{
		foreach (CAmbientSound sound in m_SoundList)
		{
			sound.UpdateVolume();
		}
	}
}
