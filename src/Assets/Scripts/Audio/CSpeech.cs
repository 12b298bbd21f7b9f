/*
 * Plays lines from Resources "Speech/" on temporary AudioSources, tracking one as current; a new
 * line fades out the previous one. Each source is destroyed 0.25 s after its clip ends, or when
 * its fade finishes. Awake must have set s_Instance before use; ResetStaticVars clears it.
 */
using UnityEngine;
using System.Collections;

public class CSpeech : MonoBehaviour
{
	private static CSpeech s_Instance = null;
	private AudioSource m_CurrentlyPlayingAudioSource = null;

	private static float s_Volume = 0.5f;

	private void Awake()
	{
		s_Instance = this;
	}

	public static void ResetStaticVars()
	{
		s_Instance = null;
	}

	/// <summary>
	/// Returns the clip length in seconds so callers can wait on it, or 0 when sounds are disabled
	/// or the clip is missing. vol -1 selects s_Volume.
	/// </summary>
	public static float PlaySpeech(string fileName, CCharacter speakerChar = null, float vol = -1)
	{
		if (CGameSounds.AreSoundsEnabled()==false)
			return 0;

		AudioClip speechAudioClip = (AudioClip) Resources.Load("Speech/" + fileName);
		if (speechAudioClip == null)
		{
			Debug.LogWarning("CSpeech::PlaySpeech - can't find " + fileName);
			return 0;
		}

		GameObject speechAudioObject = new GameObject("SpeechAudioSource");
		AudioSource speechAudioSource = speechAudioObject.AddComponent<AudioSource>();

		if (speakerChar)
		{
			// Places the sound 1.7 units above the speaker; without a speaker it stays at the
			// origin.
			speechAudioObject.transform.position = speakerChar.transform.position + (Vector3.up * 1.7f);
		}

		if (s_Instance.m_CurrentlyPlayingAudioSource)
		{
			s_Instance.StartCoroutine(s_Instance.FadeAudioSource(s_Instance.m_CurrentlyPlayingAudioSource));
		}
		s_Instance.m_CurrentlyPlayingAudioSource = speechAudioSource;
		speechAudioSource.clip = speechAudioClip;
		if (vol != -1)
			speechAudioSource.volume = vol;
		else
			speechAudioSource.volume = s_Volume;

		speechAudioSource.volume *= CGameSounds.volume;

		float speechDuration = speechAudioClip.length;
		s_Instance.StartCoroutine(s_Instance.DestroyAudioSourceDelayed(speechAudioSource, speechDuration + 0.25f));
		speechAudioSource.Play();

		return speechDuration;
	}

	public static void FadeCurrentAudio()
	{
		if (s_Instance.m_CurrentlyPlayingAudioSource)
		{
			s_Instance.StartCoroutine(s_Instance.FadeAudioSource(s_Instance.m_CurrentlyPlayingAudioSource));
		}
	}

	private IEnumerator FadeAudioSource(AudioSource audioSource)
	{
		float initVol = audioSource.volume;
		// i rises at twice the frame time, so the fade lasts about half a second. It stops early
		// if the source has already been destroyed.
		for (float i = 0; i < 1.0f; i += Time.deltaTime * 2)
		{
			if (audioSource == null)
			{
				yield break;
			}
			audioSource.volume = Mathf.Lerp(initVol, 0, i);
			yield return new WaitForFixedUpdate();
		}
		if (audioSource)
		{
			Destroy(audioSource.gameObject);
		}
	}

	private IEnumerator DestroyAudioSourceDelayed(AudioSource audioSource, float delay)
	{
		yield return new WaitForSeconds(delay);

		if(audioSource == null)
		{
			yield break;
		}

		// Clears the current line only if it is still this source, so newer speech stays tracked.
		if (audioSource == m_CurrentlyPlayingAudioSource)
		{
			m_CurrentlyPlayingAudioSource = null;
		}
		Destroy(audioSource.gameObject);
	}

	public static bool IsSpeechPlaying()
	{
		return s_Instance.m_CurrentlyPlayingAudioSource != null;
	}
}
