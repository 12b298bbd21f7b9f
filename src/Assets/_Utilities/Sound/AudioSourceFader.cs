/*
 * Fades out every registered AudioSource: each component adds itself to a static list in Start and
 * removes itself in OnDestroy, and FadeOutAll starts a fade coroutine on each.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CAudioSourceFader : MonoBehaviour
{
	private static List<CAudioSourceFader> s_AudioSources = new List<CAudioSourceFader>();

	private void Start()
	{
		s_AudioSources.Add(this);
	}
	
	private void OnDestroy()
	{
		s_AudioSources.Remove(this);
	}
	
	public static void FadeOutAll(float time)
	{
		foreach (CAudioSourceFader source in s_AudioSources)
		{
			source.FadeOut(time);
		}
	}
	
	private void FadeOut(float time)
	{
		StartCoroutine(FadeOutCor(time));
	}
	
	private IEnumerator FadeOutCor(float time)
	{
		float startTime = Time.time;
		float endTime = startTime + time;
		float initVolume = audio.volume;
		float i;

		while (Time.time < endTime)
		{
			i = (Time.time - startTime) / time;
			// Subtracts the elapsed fraction of the fade time, so an initial 0.8 over 2 s gives
			// 0.3 at 1 s. A time of zero skips the loop.
			audio.volume = initVolume - i; 
			yield return 0;		
		}
	}
}
