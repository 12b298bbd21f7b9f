/*
 * Plays ambient sounds gathered at Awake from the AudioSource on this object and on its direct
 * children, with each source's volume scaled by the global CGameSounds.volume. The looping type
 * plays only the first gathered source. The random type runs a coroutine that repeatedly picks a
 * source, plays it, and waits its length plus a random gap. StartPlaying, StopPlaying and Refresh
 * drive playback, and UpdateVolume reapplies the global factor to every source.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CAmbientSound : MonoBehaviour 
{
	public enum EAmbientSoundType
	{
		ALWAYS_LOOP = 0,
		RANDOM_TIMING,
	}
	
	public EAmbientSoundType	m_ClipType;
	
	public float				m_InitDelayMin;
	public float				m_InitDelayMax;
	
	
	public float				m_ReplayTimeMin = 1.0f;
	public float				m_ReplayTimeMax = 5.0f;
	
	//kdyz je tento GameObject deaktivovany, zvuk se nespusti
	public GameObject			m_CheckGOEnabled;
	
	/// <summary>
	/// Parallel lists: m_ClipsInitialVolumes[i] is the inspector volume of m_Clips[i], kept so that
	/// repeated scaling by the global volume never compounds.
	/// </summary>
	private List<AudioSource>	m_Clips = new List<AudioSource>();
	private List<float>			m_ClipsInitialVolumes = new List<float>();
	private	bool				m_MultipleClips;
	
	private void Awake()
	{
		GetClips();
	}
	
	public void StopPlaying()
	{
		// Stopping by name works because StartPlaying starts this coroutine by the same string
		// name.
		StopCoroutine("PlayThread");
		foreach(AudioSource audio in m_Clips)
		{
			audio.Stop();
		}
	}
	
	public void StartPlaying()
	{
		if (m_CheckGOEnabled != null && !m_CheckGOEnabled.activeInHierarchy)
		{
			return;
		}
		
		if (this.m_ClipType == EAmbientSoundType.ALWAYS_LOOP)
		{
			// Needs at least one gathered source. An initial volume of 0.5 times a global volume
			// of 0.4 gives 0.2.
			m_Clips[0].volume = m_ClipsInitialVolumes[0] * CGameSounds.volume;
			m_Clips[0].Play();
		}
		else
		{
			StartCoroutine("PlayThread");
		}
	}
	
	public void Refresh()
	{
		StopPlaying();
		StartPlaying();
	}
	
	public void UpdateVolume()
	{
		for (int i = 0; i < m_Clips.Count; i++)
		{
			m_Clips[i].volume = m_ClipsInitialVolumes[i] * CGameSounds.volume;
		}
	}
	
	private void GetClips()
	{
		AudioSource audio = GetComponent<AudioSource>();
		
		//vytazeni audio objektu nad childem
		if (audio)
		{
			m_Clips.Add(audio);
			m_ClipsInitialVolumes.Add(audio.volume);
		}
		
		//vytazeni zvukovych audio objektu pod childem, m_Clips
		for (int i = 0; i < transform.childCount; i++)
		{
			audio = transform.GetChild(i).GetComponent<AudioSource>();
			
			if (audio)
			{
				m_Clips.Add(audio);
				m_ClipsInitialVolumes.Add(audio.volume);
			}
		}
		
		//kdyz je vic zvukovych objektu, tak multiple clips na true
		m_MultipleClips = (m_Clips.Count > 1);
	}
	
	private IEnumerator PlayThread()
	{
		yield return new WaitForSeconds(Random.Range(m_InitDelayMin, m_InitDelayMax));
		
		while(true)
		{
			int clipIndex;
			if (!m_MultipleClips)
			{
				clipIndex = 0;
			}
			else
			{
				clipIndex = Random.Range(0, m_Clips.Count);
			}
			
			AudioSource audio = m_Clips[clipIndex];
			float initialVolume = m_ClipsInitialVolumes[clipIndex];
			
			audio.volume = initialVolume * CGameSounds.volume;
			audio.Play();
			
			// Waits the clip length and then a gap between m_ReplayTimeMin and m_ReplayTimeMax, so
			// with the defaults a 3 s clip restarts 4 to 8 s after it began.
			yield return new WaitForSeconds(audio.clip.length);
			yield return new WaitForSeconds(Random.Range(m_ReplayTimeMin, m_ReplayTimeMax));
		}
	}
}
