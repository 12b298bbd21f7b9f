/*
 * Holds the inspector data for one cutscene and runs the timed tracks that play alongside its
 * sequencer: timestamp captions, a solid background camera window, subtitles, audio tracks and
 * removal of camera effects. CCutscenesManager starts these coroutines when a cutscene begins, and
 * it calls StopAudioTracks, LoadsLevelOnEnd and RunEndEvents when the cutscene ends. Parallel
 * arrays share one index: m_Texts with m_TextsTime, m_Audiotracks with m_AudiotracksStart and
 * m_Volumes, and m_RunEventsAtEnd with m_RunEventsAtEndParams. m_AudioSources stays null until
 * PlayAudioTracksLoop assigns it, so StopAudioTracks and SyncAudio rely on PlayAudioTracks having
 * run first.
 */
using UnityEngine;
using System.Collections;

public class CCutscene : MonoBehaviour 
{
	public string m_InternalName;
	public EGameEvent[] m_RunEventsAtEnd;
	/// <summary>
	/// Matched to m_RunEventsAtEnd by index; an event with no entry at its index gets an empty
	/// string.
	/// </summary>
	public string[] m_RunEventsAtEndParams;
	/// <summary>
	/// The manager activates this object for one frame and then deactivates it.
	/// </summary>
	public GameObject m_PreCacheCamera = null;
	
	/// <summary>
	/// When true, the manager passes m_CampaignIdx and m_LevelIdx to the loader scene at the end,
	/// unless m_LoadSpecLvlOnEnd is non-empty, which is checked first.
	/// </summary>
	public bool m_LoadLevelOnEnd = false;
	public int m_LevelIdx = 1;
	public int m_CampaignIdx = 1;
	public string m_LoadSpecLvlOnEnd = string.Empty;
	public bool m_CanBeSkipped = true;
	
	/// <summary>
	/// ShowTimeStampTexts(0) uses the Init array and delay; any other index uses this array and
	/// m_TimeStampShowDelay.
	/// </summary>
	public string[] m_TimeStampTextsId;
	public float m_TimeStampShowDelay = 0;
	public string[] m_InitTimeStampTextsId;
	public float m_InitTimeStampShowDelay = 0;
	
	public string[] m_Texts;
	public string[] m_TextVolumes;
	/// <summary>
	/// Seconds after ShowCutsceneTexts starts at which each m_Texts entry appears, so this array
	/// must be at least as long as m_Texts; -1 means show as soon as the previous line's speech
	/// stops.
	/// </summary>
	public float[] m_TextsTime;
	
	public AudioClip[] m_Audiotracks;
	/// <summary>
	/// Real-time offsets in seconds from the start of PlayAudioTracksLoop; tracks start in array
	/// order, each no earlier than its own offset.
	/// </summary>
	public float[] m_AudiotracksStart;
	private AudioSource[] m_AudioSources;
	
	/// <summary>
	/// Set when playback starts and never cleared in this class, so each instance plays its tracks
	/// at most once.
	/// </summary>
	private bool m_AudioTracksPlaying = false;
	public float[] m_Volumes;
	
	/// <summary>
	/// Seconds after StartSolidBcgCamSwitcher; the default -1 for the start time disables the
	/// switcher.
	/// </summary>
	public float m_SolidBcgCamStartTime = -1;
	public float m_SolidBcgCamEndTime = -1;
	
	public GameObject[] m_UsedCameras;
	/// <summary>
	/// The last camera stripped by RemoveCameraEffects, so that one camera is not processed again
	/// on every frame.
	/// </summary>
	private GameObject m_LastActiveCamera = null;

	public void ShowTimeStampTexts(int textsIdx = 0)
	{
		if (textsIdx == 0)
		{
			StartCoroutine(ShowTimeStampTextLoop(m_InitTimeStampTextsId, m_InitTimeStampShowDelay));	
		}
		else
		{
			StartCoroutine(ShowTimeStampTextLoop(m_TimeStampTextsId, m_TimeStampShowDelay));
		}
	}
	
	/// <summary>
	/// Captions are right-aligned into overlay slots ending at 2: with two texts, slot = 3 - 2 + i
	/// gives slots 1 and 2; with three texts, slots 0 to 2. Empty entries keep their slot and their
	/// 1.5 s step but show nothing.
	/// </summary>
	private IEnumerator ShowTimeStampTextLoop(string[] texts, float delay)
	{
		int textsCount = texts.Length;
		
		if (texts.Length == 0)
		{
			yield break;	
		}
		
		yield return new WaitForSeconds(delay);
		
		// refresh the camera
		CGUISequenceOverlay.RefreshCam();
		
		// show timestamp text
		for (int i = 0; i < texts.Length; ++i)
		{
			if (!string.IsNullOrEmpty(texts[i]))
			{
				CGUISequenceOverlay.ShowTimeStampText(texts[i], 3 - textsCount + i);
			}
			
			yield return new WaitForSeconds(1.5f);
		}
		
		// A single caption stays 1 s after the show loop; several stay 0.75 s.
		float keepTime = 0.75f;
		if (textsCount == 1)
		{
			keepTime = 1.0f;
		}
		// wait for some time
		yield return new WaitForSeconds(keepTime);
		
		// hide timestamp text
		for (int i = 0; i < texts.Length; ++i)
		{
			if (!string.IsNullOrEmpty(texts[i]))
			{
				CGUISequenceOverlay.HideTimeStampText(3 - textsCount + i);
			}
			
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	public void StartSolidBcgCamSwitcher()
	{
		if (m_SolidBcgCamStartTime > -1)
		{
			StartCoroutine(StartSolidBcgCamSwitcherLoop());	
		}
	}
	
	private IEnumerator StartSolidBcgCamSwitcherLoop()
	{
		// wait for start time
		yield return new WaitForSeconds(m_SolidBcgCamStartTime);

		// enable solifBcg
		CGUISequenceOverlay.EnableSolidBcgCamera(true);
		
		// wait for end time
		if (m_SolidBcgCamEndTime >= m_SolidBcgCamStartTime)
		{
			yield return new WaitForSeconds(m_SolidBcgCamEndTime - m_SolidBcgCamStartTime);
		}
		// disable solidBcg
		CGUISequenceOverlay.EnableSolidBcgCamera(false);
			
	}
	
	public void ShowCutsceneTexts()
	{
		StartCoroutine(ShowCutsceneTextsLoop());
	}
	
	/// <summary>
	/// Polls every 0.5 s and shows each subtitle once its time has passed. A subtitle hides itself
	/// 4 s after it appears, and SubtitleHack caps any subtitle at 6 s. The coroutine ends 2 s
	/// after the last subtitle's self-hide.
	/// </summary>
	private IEnumerator ShowCutsceneTextsLoop()
	{
		float startTime = Time.time;
		int textsToShow = m_Texts.Length;
		int textsShown = 0;
		
		// timer variables in case the currently shown text has to be hidden on its own
		float currTextShownAt = 0;
		float currTextShowDuration = 0;
		
		while (true)
		{
			if (textsShown < textsToShow)
			{
				if ((Time.time - startTime) > m_TextsTime[textsShown] || m_TextsTime[textsShown] == -1)
				{
					// Restarted by string name so that StopCoroutine can find it; the 6 s cap
					// counts from the newest subtitle.
					StopCoroutine("SubtitleHack");
					StartCoroutine("SubtitleHack");
					
					// show some text
					CGUISequenceOverlay.ShowSubtitle(m_Texts[textsShown]);
			
					// store the show duration and time
					currTextShowDuration = 4;
					currTextShownAt = Time.realtimeSinceStartup;
					
					++textsShown;
					
					// This runs if the line just shown is the last one or the next one is marked
					// -1. Example: times {0, -1}: text 0 shows, the loop waits for CSpeech to
					// finish, then text 1 shows at once.
					if (textsShown == m_TextsTime.Length || m_TextsTime[textsShown] == -1)
					{
						// wait briefly for the speech to load
						yield return new WaitForSeconds(0.1f);
				
						// wait for speech to end (to hide the text)
						while (CSpeech.IsSpeechPlaying())
						{
							yield return new WaitForSeconds(0.5f);
						}
					}

				}
				else
				{
					yield return new WaitForSeconds(0.5f);
				}
			}
			else
			{
				yield return new WaitForSeconds(0.5f);
			}

			// check if we have to self-hide the last shown text
			if (currTextShowDuration > 0 && (Time.time - currTextShownAt) > currTextShowDuration)
			{
				// hide the text
				CGUISequenceOverlay.HideSubtitle(true); // hide with scaling
				// remove variable setting
				currTextShowDuration = 0;
				// end the script since this was the last text
				if (textsShown == textsToShow)
				{
					yield return new WaitForSeconds(2.0f);
					
					// forcefully stop the subtitle hack if needed
					StopCoroutine("SubtitleHack");
					
					// forcefully close the subtitles
					CGUISequenceOverlay.HideSubtitle(true);
						
					yield break;
				}
			}
			
		}
	}
	
	/// <summary>
	/// Hides whatever subtitle is showing 6 s after it starts, unless ShowCutsceneTextsLoop
	/// restarts or stops it.
	/// </summary>
	private IEnumerator SubtitleHack()
	{
		yield return new WaitForSeconds(6); // subtitles should not be visible for more than 6 seconds
		CGUISequenceOverlay.HideSubtitle(true);
	}
	
	#region utility
	
	public bool CanBeSkipped()
	{
		return m_CanBeSkipped;
	}
	
	/// <summary>
	/// Both out values are filled even when the method returns false.
	/// </summary>
	public bool LoadsLevelOnEnd(out int campIdx, out int lvlIdx)
	{
		campIdx = m_CampaignIdx;
		lvlIdx =  m_LevelIdx;
		return m_LoadLevelOnEnd;
	}
	
	public string GetInternalName()
	{
		return m_InternalName;
	}
	
	public void RunEndEvents()
	{
		for(int i = 0; i < m_RunEventsAtEnd.Length; ++i)
		{
			// EVENT_NULL entries are skipped, but they still use up their index in the params
			// array.
			if (m_RunEventsAtEnd[i] != EGameEvent.EVENT_NULL)
			{
				string param = string.Empty;
				if (i < m_RunEventsAtEndParams.Length)
				{
					param = m_RunEventsAtEndParams[i];
				}
				CGameEvents.ProcessGameEvents(m_RunEventsAtEnd[i], param, null);
			}
		}
	}
	
	#endregion
	
	// audio
	public void PlayAudioTracks()
	{
		if (m_AudioTracksPlaying) return;
		
		if (m_Audiotracks.Length > 0)
		{
			StartCoroutine(PlayAudioTracksLoop());	
		}
	}
	
	private IEnumerator PlayAudioTracksLoop()
	{
		if (m_AudioTracksPlaying) yield break;
		
		m_AudioTracksPlaying = true;
		m_AudioSources = new AudioSource[m_Audiotracks.Length];
		
		float startTime = Time.realtimeSinceStartup;
		int tracksPlayed = 0;
		
		while(true)
		{
			// At most one track starts per frame. Real time keeps the offsets independent of
			// Time.timeScale.
			if (Time.realtimeSinceStartup > (startTime + m_AudiotracksStart[tracksPlayed]))
			{
				GameObject audioSourceGO = new GameObject("SpeechAudioSource");
				m_AudioSources[tracksPlayed] = audioSourceGO.AddComponent<AudioSource>();
				m_AudioSources[tracksPlayed].clip = m_Audiotracks[tracksPlayed];
				m_AudioSources[tracksPlayed].volume = m_Volumes[tracksPlayed];
				m_AudioSources[tracksPlayed].Play();
				
				++tracksPlayed;
				
				if (tracksPlayed == m_Audiotracks.Length)
				{
					yield break;
				}
				
			}
			
			// Waits one frame before checking the next track's offset.
			yield return 0;
		}
	}
	
	public void StopAudioTracks()
	{
		for (int i = 0; i < m_Audiotracks.Length; ++i)
		{
			// Tracks whose start time has not come yet have no source, and Unity's null check
			// skips them.
			if (m_AudioSources[i])
			{
				m_AudioSources[i].Stop();
			}
		}
	}
	
	/// <summary>
	/// Only the first track is corrected. Example: the source is at 10.4 s and audioTime is 10.0:
	/// the 0.4 s gap exceeds 0.25, so it seeks to 10.0. At 10.2 s the source is left alone.
	/// </summary>
	public void SyncAudio(float audioTime)
	{				
		if (m_AudioSources.Length == 0) return;

		if (!m_AudioSources[0]) return;
		
		if (Mathf.Abs(m_AudioSources[0].time - audioTime) > 0.25f)
		{
			m_AudioSources[0].time = audioTime;
		}
	}
	
	/// <summary>
	/// Runs while cutscene mode is active. Each frame it removes Bloom and DepthOfFieldScatter from
	/// any active camera that differs from the one handled last. If the cutscene has no cameras, it
	/// exits at once.
	/// </summary>
	public IEnumerator RemoveCameraEffects()
	{
		if (m_UsedCameras.Length == 0) yield break;

		while (CCutscenesManager.IsCutsceneModeActive())
		{
			foreach (GameObject cameraGO in m_UsedCameras)
			{
				if (cameraGO.activeInHierarchy && cameraGO != m_LastActiveCamera)
				{
					Bloom bloomEff = cameraGO.GetComponent<Bloom>();
					if (bloomEff)
					{
						Destroy(bloomEff);
					}
				
					DepthOfFieldScatter scatterEff = cameraGO.GetComponent<DepthOfFieldScatter>();
					if (scatterEff)
					{	
						Destroy(scatterEff);
					}
								
					m_LastActiveCamera = cameraGO;
				}
			}
			
			yield return 0;
		}
	}
}
