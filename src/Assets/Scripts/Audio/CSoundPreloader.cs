/*
 * Plays each assigned clip once at start, nearly silently, through CSingleShotAudio.
 */
using UnityEngine;

public class CSoundPreloader : MonoBehaviour
{
	public AudioClip[] m_PreloadSounds;
	
	// Use this for initialization
	void Start()
	{
		foreach (AudioClip clip in m_PreloadSounds)
		{
			CSingleShotAudio.PlaySilendSound(clip);
		}
	}
}
