/*
 * Plays background music from two inspector-assigned track lists, ambient and action, plus
 * separate mission success and failure tracks, through one scene instance that the static methods
 * reach. Awake records each track's authored AudioSource volume as its full level, so a track's
 * effective volume is that level times the global volume and the static music volume.
 * PlayTrackLocal is the central path: it fades a track in when nothing is playing, or crossfades
 * from the current one, and it records the chosen style and index. While the jukebox runs, Update
 * notices when the current track has ended and starts WaitForNextTrack, which plays the next
 * ambient track after a pause. The on/off state is saved per player and mirrored into the menu
 * GUI.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CMusic : MonoBehaviour
{
	/// <summary>
	/// Seconds that CrossfadeMusic takes to move from the playing track to the new one.
	/// </summary>
	private const float c_CrossfadeLength = 2.5f;

	private const float c_PlayFadeInTime = 3.0f;
	/// <summary>
	/// Seconds of silence between the end of a jukebox track and the start of the next.
	/// </summary>
	private const float c_NextTrackWaitTime = 30.0f;

	/// <summary>
	/// Static, so the volume setter can store a value even before an instance exists.
	/// </summary>
	private static float s_MusicVolume = 1.0f;
	/// <summary>
	/// GetTrackFullVolume applies this to every ambient and action track; the mission tracks are
	/// scaled only by the music volume.
	/// </summary>
	public float m_GlobalVolume = 0.66f;

	private static CMusic s_Instance;

	public List<GameObject> m_AmbientTracks;
	/// <summary>
	/// Filled by InitTracksVolumes in the same order as m_AmbientTracks, so index i in both lists
	/// refers to the same track.
	/// </summary>
	private List<float> m_AmbientVolumes = new List<float>();

	public List<GameObject> m_ActionTracks;
	private List<float> m_ActionVolumes = new List<float>();

	public GameObject m_MissionFailedTrack;
	public GameObject m_MissionSuccessTrack;

	private float m_MissionFailedTrackVolume;
	private float m_MissionSuccessTrackVolume;

	/// <summary>
	/// Set by StartJukebox and cleared by StopJukebox; Update only advances tracks while it is
	/// true.
	/// </summary>
	private bool m_JukeboxInProgress = false;

	private bool m_MusicOn = false;
	/// <summary>
	/// PlayTrackLocal compares the integer values of this enum, so a request that is not forced
	/// succeeds only for a style ranked higher than this one.
	/// </summary>
	private EMusicStyle m_LastMusicStyle = EMusicStyle.NONE;

    /// <summary>
    /// When this is null, PlayTrackLocal fades in instead of crossfading, and Update does not queue
    /// a next track.
    /// </summary>
    private GameObject m_ActPlayingTrack;

	/// <summary>
	/// Last chosen index for each style, indexed by the style's integer value, so ChooseRandomTrack
	/// can avoid repeating a track.
	/// </summary>
	private int[] m_LastTracks = new int[Convert.ToInt32(EMusicStyle.COUNT)];
	/// <summary>
	/// Jukebox position: WaitForNextTrack advances it and wraps it at the ambient track count, and
	/// action use takes it modulo the action track count.
	/// </summary>
	private int m_LastTrackIndex = 0;

	/// <summary>
	/// Setting the volume rescales the current track at once, as authored volume × music volume ×
	/// global volume; for example 0.8 × 0.5 × 0.66 = 0.264. Nothing changes while music is off or
	/// no track is set.
	/// </summary>
	public static float volume
	{
		get
		{
			return s_MusicVolume;
		}
		set
		{
			s_MusicVolume = value;
			if (s_Instance == null)
				return;

			if (s_Instance.m_ActPlayingTrack != null && s_Instance.m_MusicOn)
			{
				if (s_Instance.m_LastMusicStyle == EMusicStyle.ACTION)
				{
					// The modulo matches the action index that SwitchToActionStyle chose.
					s_Instance.m_ActPlayingTrack.audio.volume = s_Instance.m_ActionVolumes[s_Instance.m_LastTrackIndex % s_Instance.m_ActionTracks.Count] * s_MusicVolume * s_Instance.m_GlobalVolume;
				}
				else if (s_Instance.m_LastMusicStyle == EMusicStyle.AMBIENT)
				{
					s_Instance.m_ActPlayingTrack.audio.volume = s_Instance.m_AmbientVolumes[s_Instance.m_LastTrackIndex] * s_MusicVolume * s_Instance.m_GlobalVolume;
				}
			}
		}
	}

	/// <summary>
	/// Must run before any static call. It records the authored volumes before anything changes
	/// them, then restores the saved on/off state for the current player, defaulting to on.
	/// </summary>
	private void Awake()
	{
		s_Instance = this;
		InitTracksVolumes();

		SetMusicState(CTools.RestoreBool("Prefs_MusicEnabled", true, CPlayerID.GetPlayerName()));
	}

	// Update is called once per frame
	void Update()
	{
		if (m_JukeboxInProgress == false)
			return;

		// Turning music off only mutes the track, so it still counts as playing here. Clearing the
		// field makes this fire once per ended track. The coroutine is started by name so that
		// PlayTrackLocal can cancel it with StopCoroutine("WaitForNextTrack").
		if(m_ActPlayingTrack && !m_ActPlayingTrack.audio.isPlaying)
		{
			m_ActPlayingTrack = null;
			StartCoroutine("WaitForNextTrack", c_NextTrackWaitTime);
		}
	}
	public static bool GetMusicState()
	{
		return s_Instance.m_MusicOn;
	}

	/// <summary>
	/// Saves the state first. It then unmutes and resumes the current track, or mutes it to 0
	/// without stopping it, or, when turning on with no track, force-starts the last style. The GUI
	/// is updated in every case once an instance exists.
	/// </summary>
	public static void SetMusicState(bool state)
	{
		if (s_Instance == false)
			return;

		s_Instance.m_MusicOn = state;

		CTools.StoreBool(s_Instance.m_MusicOn, "Prefs_MusicEnabled", CPlayerID.GetPlayerName());

		if (s_Instance.m_ActPlayingTrack)
		{
			if (state)
			{
                // Index -1 makes GetTrackFullVolume look up the playing track's index; that value
                // already includes the global volume, so only the music volume is applied here.
                s_Instance.m_ActPlayingTrack.audio.volume = s_Instance.GetTrackFullVolume(s_Instance.m_LastMusicStyle, -1) * s_MusicVolume;
				if (s_Instance.m_ActPlayingTrack.audio.isPlaying == false)
				{
					s_Instance.m_ActPlayingTrack.audio.Play();
				}
			}
			else
			{
				s_Instance.m_ActPlayingTrack.audio.volume = 0;
			}
		}
		else if(state)
		{
			// If the last style is still NONE, PlayTrackLocal returns without playing anything.
			s_Instance.PlayTrackLocal(s_Instance.m_LastMusicStyle, true);
		}

	    CGUIMainMenu.ToggleMusic(state);
	    CGUIOptions.SetMusicEnabledCheckBox(state);
	}


	/// <summary>
	/// Restarts from ambient track 0 and forces it to replace whatever is playing; calls made while
	/// the jukebox is already running are ignored.
	/// </summary>
	public static void StartJukebox()
	{
		if (s_Instance.m_JukeboxInProgress)
			return;

		s_Instance.m_LastTrackIndex = 0;

		s_Instance.m_JukeboxInProgress = true;
		s_Instance.PlayTrackLocal(EMusicStyle.AMBIENT, true, s_Instance.m_LastTrackIndex);

	}

	public static void StopJukebox(float fadeoutTime)
	{
		if (s_Instance.m_JukeboxInProgress == false)
			return;

		// Cleared before the fade so that Update does not queue a next track once the faded track
		// stops; a fadeoutTime of 0 stops the track at once.
		s_Instance.m_JukeboxInProgress = false;

		if (s_Instance.m_ActPlayingTrack)
		{
			s_Instance.StartCoroutine(s_Instance.StopMusicWithFadeOut(s_Instance.m_ActPlayingTrack.audio, fadeoutTime));
		}

	}

	public static void SwitchToActionStyle()
	{
		// The switch is forced only from AMBIENT; otherwise the style ranking decides. For
		// example, with jukebox index 5 and 3 action tracks, track 2 plays.
		s_Instance.PlayTrackLocal(EMusicStyle.ACTION, s_Instance.m_LastMusicStyle == EMusicStyle.AMBIENT, s_Instance.m_LastTrackIndex % s_Instance.m_ActionTracks.Count);
	}

	public static void PlayMissionSuccessTrack()
	{
		// Plays on the track's own source alongside any current music, at authored volume × music
		// volume, and not at all while music is off.
		if (s_Instance.m_MusicOn)
		{
			s_Instance.m_MissionSuccessTrack.audio.volume = s_Instance.m_MissionSuccessTrackVolume * s_MusicVolume;
			s_Instance.m_MissionSuccessTrack.audio.Play();
		}
	}

	public static void PlayMissionFailedTrack()
	{
		if (s_Instance.m_MusicOn)
		{
			s_Instance.m_MissionFailedTrack.audio.volume = s_Instance.m_MissionFailedTrackVolume * s_MusicVolume;
			s_Instance.m_MissionFailedTrack.audio.Play();
		}
	}

	private void PlayTrackLocal(EMusicStyle style, bool forced = false, int trackIndex = -1)
	{
		if (style == EMusicStyle.NONE)
			return;
	
		// For example, an ACTION request that is not forced is ignored while ACTION is already the
		// last style.
		if ((int)m_LastMusicStyle >= (int)style && forced == false)
			return;

		// Cancels a pending jukebox advance so it cannot override this choice after its wait.
		StopCoroutine("WaitForNextTrack");

		// -1 means a random track that differs from the last one used for this style.
		if (trackIndex == -1)
			trackIndex = ChooseRandomTrack(style);

		List<GameObject> tracklist = GetTracklist(style);

		// With nothing playing, the track fades in from zero over c_PlayFadeInTime. While music is
		// off, only the style and index are recorded, so SetMusicState can start that track later.
		if (m_LastMusicStyle == EMusicStyle.NONE || m_ActPlayingTrack == null)
		{
			if (m_MusicOn)
			{
				m_ActPlayingTrack = tracklist[trackIndex];
				StartCoroutine(PlayMusicWithFadeIn(tracklist[trackIndex].audio, s_MusicVolume * GetTrackFullVolume(style, trackIndex), c_PlayFadeInTime));
			}
			m_LastMusicStyle = style;
			m_LastTracks[Convert.ToInt32(style)] = trackIndex;
			return;
		}

		if (m_MusicOn)
		{
			// The field switches to the new track at once, so Update and the volume setter address
			// it during the crossfade.
			StartCoroutine(CrossfadeMusic(m_ActPlayingTrack.audio, tracklist[trackIndex].audio, s_MusicVolume * GetTrackFullVolume(style, trackIndex), c_CrossfadeLength));
			m_ActPlayingTrack = tracklist[trackIndex];
		}
		else
		{
			// With music off, the old track is stopped, and m_ActPlayingTrack still refers to it.
			m_ActPlayingTrack.audio.Stop();
		}
		m_LastMusicStyle = style;
		m_LastTracks[Convert.ToInt32(style)] = trackIndex;

	}

	private int ChooseRandomTrack(EMusicStyle style)
	{
		List<GameObject> tracks = GetTracklist(style);
		// A single track returns at once; otherwise the reroll loop below could never end.
		if (tracks.Count == 1)
			return 0;

		int lastUsed = m_LastTracks[Convert.ToInt32(style)];
		int r;
		do
		{
			// The integer overload excludes the maximum, giving 0..Count-1; with 3 tracks and last
			// used 1, the result is 0 or 2.
			r = UnityEngine.Random.Range(0, tracks.Count);
		} while (r == lastUsed);

		return r;
	}

	private List<GameObject> GetTracklist(EMusicStyle style)
	{
		if (style == EMusicStyle.AMBIENT)
			return m_AmbientTracks;
		else if (style == EMusicStyle.ACTION)
			return m_ActionTracks;

		// NONE and any other style have no track list.
		return null;
	}

	/// <summary>
	/// Lowers the volume linearly from its current value to zero, paced by
	/// CRealtimeTiming.realTimeDelta. It clears m_ActPlayingTrack only if the field still refers to
	/// this track, so a track started during the fade stays recorded.
	/// </summary>
	private IEnumerator StopMusicWithFadeOut(AudioSource track, float fadeOutTime)
	{
		if (fadeOutTime == 0.0f)
		{
			track.Stop();
			m_ActPlayingTrack = null;
			yield break;
		}

		float fTimeFactor = 0;
		float fTimeCounter = 0;
		float actVolume = track.volume;

		while (fTimeCounter < fadeOutTime)
		{
			// Turning music off ends the fade immediately.
			if (m_MusicOn == false)
			{
				track.Stop();
				if (m_ActPlayingTrack == track.gameObject)
					m_ActPlayingTrack = null;
				yield break;
			}

			fTimeCounter += CRealtimeTiming.realTimeDelta;
			fTimeFactor = fTimeCounter / fadeOutTime;

			// For example, a 2 s fade from 0.6 at 0.5 s elapsed gives 0.6 × 0.75 = 0.45.
			track.volume = actVolume * (1.0f - fTimeFactor);
			yield return 0;
		}

		track.Stop();
		if (m_ActPlayingTrack == track.gameObject)
			m_ActPlayingTrack = null;
	}

	/// <summary>
	/// Starts the clip and raises its volume linearly from zero to targetVolume, then sets it to
	/// exactly targetVolume, or to 0 if music was turned off.
	/// </summary>
	private IEnumerator PlayMusicWithFadeIn(AudioSource track, float targetVolume, float fadeInTime)
	{
		float fTimeFactor = 0;
		float fTimeCounter = 0;

		track.Play();

		while (fTimeCounter < fadeInTime)
		{
			if (m_MusicOn == false)
			{
				track.volume = 0;
				yield break;
			}

			fTimeCounter += CRealtimeTiming.realTimeDelta;
			fTimeFactor = fTimeCounter / fadeInTime;

			track.volume = targetVolume * fTimeFactor;

			yield return 0;
		}

		if (m_MusicOn == false)
		{
			track.volume = 0;
		}
		else
		{
			track.volume = targetVolume;
		}
	}

	/// <summary>
	/// The old source falls from its current volume to zero while the new one rises to
	/// targetVolume, and the old one is stopped at the end. If music turns off midway, both are
	/// muted and left playing.
	/// </summary>
	private IEnumerator CrossfadeMusic(AudioSource musicFrom, AudioSource musicTo, float targetVolume, float crossFadeTime)
	{
		float fTimeFactor = 0;
		float fTimeCounter = 0;

		float actTrackVolume = musicFrom.volume;
		musicTo.Play();

		while (fTimeCounter < crossFadeTime)
		{
			if (m_MusicOn == false)
			{
				musicFrom.volume = 0;
				musicTo.volume = 0;
				yield break;
			}

			fTimeCounter += CRealtimeTiming.realTimeDelta;
			fTimeFactor = fTimeCounter / crossFadeTime;

			musicFrom.volume = actTrackVolume * (1.0f - fTimeFactor);
			musicTo.volume = targetVolume * fTimeFactor;

			yield return 0;
		}

		if (m_MusicOn == false)
		{
			musicTo.volume = 0;
		}
		else
		{
			musicTo.volume = targetVolume;
		}
		musicFrom.Stop();
	}

	/// <summary>
	/// The index advances before the wait and wraps at the ambient count; for example, with 4
	/// ambient tracks, 3 becomes 0. If PlayTrackLocal cancels the coroutine during the wait, the
	/// advance still stands. After the wait, ACTION falls back to AMBIENT.
	/// </summary>
	IEnumerator WaitForNextTrack(float time)
	{
		m_LastTrackIndex++;
		if (m_LastTrackIndex >= m_AmbientTracks.Count)
		{
			m_LastTrackIndex = 0;
		}

		yield return new WaitForSeconds(time);
		if (m_LastMusicStyle == EMusicStyle.ACTION)
		{
			PlayTrackLocal(EMusicStyle.AMBIENT, true, m_LastTrackIndex);
		}
		else
		{
			PlayTrackLocal(m_LastMusicStyle, true, m_LastTrackIndex);
		}
	}

	/// <summary>
	/// The captured values serve as each track's full volume, so this must run before any code
	/// changes a source's volume.
	/// </summary>
	private void InitTracksVolumes()
	{
		for (int i = 0; i < m_AmbientTracks.Count; i++)
		{
			m_AmbientVolumes.Add(m_AmbientTracks[i].audio.volume);
		}

		for (int i = 0; i < m_ActionTracks.Count; i++)
		{
			m_ActionVolumes.Add(m_ActionTracks[i].audio.volume);
		}

		m_MissionFailedTrackVolume = m_MissionFailedTrack.audio.volume;
		m_MissionSuccessTrackVolume = m_MissionSuccessTrack.audio.volume;
	}

	/// <summary>
	/// Returns authored volume × m_GlobalVolume. Index -1 finds m_ActPlayingTrack in the style's
	/// list by reference.
	/// </summary>
	private float GetTrackFullVolume(EMusicStyle musicStyle, int index = -1)
	{
		List<float> volumelist = null;
		List<GameObject> tracklist = null;

		switch (musicStyle)
		{
			case EMusicStyle.AMBIENT:
			volumelist = m_AmbientVolumes;
			tracklist = m_AmbientTracks;
			break;

			case EMusicStyle.ACTION:
			volumelist = m_ActionVolumes;
			tracklist = m_ActionTracks;
			break;
		}

		if (index == -1)
		{
			for (int i = 0; i < tracklist.Count; i++)
			{
				if(tracklist[i] == m_ActPlayingTrack)
				{
					index = i;
					break;
				}
			}
		}

		return volumelist[index] * m_GlobalVolume;
	}
}
