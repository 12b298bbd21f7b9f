/*
 * Plays a random footstep clip at a source's position when it lies within 15 units of the strategy
 * camera pivot, on a temporary AudioSource destroyed after the clip ends.
 */
using UnityEngine;

public class CStepSound : MonoBehaviour
{


	/// <summary>
	/// Squared (225), so it can be compared with sqrMagnitude without a square root.
	/// </summary>
	const float c_MaxDistanceFromCameraSqr = 15 * 15;
	const float c_GenStepsVolume = 0.7f;

	public static void Play(GameObject source)
	{
		CCameraStrategy camera = CCameraManager.GetStrategyCamera();
		Vector3 pos = source.transform.position;
		if ((pos - camera.GetPivotPosition()).sqrMagnitude > c_MaxDistanceFromCameraSqr)
		{
			return;
		}

		GameObject soundSource = new GameObject("StepSoundSoundSource");
		AudioSource newSource = soundSource.AddComponent<AudioSource>();
		newSource.volume = c_GenStepsVolume;
		newSource.minDistance = 1.5f;
		newSource.maxDistance = 20;

		AudioClip clip = GetAudioClip();
		
		CDelayedDestroy delayedDestroy = soundSource.AddComponent<CDelayedDestroy>();
		delayedDestroy.Init(clip.length);
		
		newSource.clip = clip;
		newSource.transform.position = pos;
		
		newSource.volume *= CGameSounds.volume; 
		newSource.Play();
	}

	public static AudioClip GetAudioClip() 
	{
		// The integer range excludes 5, so walk_01 to walk_04 are loaded.
		return (AudioClip)Resources.Load("Sounds/Walksteps/walk_0" + Random.Range(1,5));
	}
	
}
