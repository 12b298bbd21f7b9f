/*
 * Adds sound events at fixed times to the firing animation's clip, then plays the matching sound
 * whenever one fires. Start reuses a single AnimationEvent, changing its time and intParameter
 * before each AddEvent call. PlaySound maps that integer to a clip and plays it at one fixed world
 * position.
 */
using System.Collections;
using UnityEngine;

public class CNPCBootCampShooter : MonoBehaviour
{
	public AudioClip m_ShootSound; // 0
	public AudioClip m_ReloadInSound; // 2
	public AudioClip m_ReloadOutSound; // 1
	
	// Use this for initialization
	IEnumerator Start () 
	{
		yield return new WaitForSeconds(3f);
		
		AnimationEvent shootSoundEvent = new AnimationEvent();
		shootSoundEvent.functionName="PlaySound";
		shootSoundEvent.intParameter = 0;
		
		// Every event up to here carries intParameter 0, so each of these times plays the shoot
		// sound.
		shootSoundEvent.time = 0.08f; animation["F_firing_soldier1"].clip.AddEvent(shootSoundEvent);
		shootSoundEvent.time = 0.18f; animation["F_firing_soldier1"].clip.AddEvent(shootSoundEvent);
		
		shootSoundEvent.time = 1.09f; animation["F_firing_soldier1"].clip.AddEvent(shootSoundEvent);
		
		shootSoundEvent.time = 1.80f; animation["F_firing_soldier1"].clip.AddEvent(shootSoundEvent);
		shootSoundEvent.time = 2.15f; animation["F_firing_soldier1"].clip.AddEvent(shootSoundEvent);
		
		shootSoundEvent.time = 3.00f+0.01f; animation["F_firing_soldier1"].clip.AddEvent(shootSoundEvent);
		
		shootSoundEvent.time = 8.22f; animation["F_firing_soldier1"].clip.AddEvent(shootSoundEvent);
		
		shootSoundEvent.time = 9.10f; animation["F_firing_soldier1"].clip.AddEvent(shootSoundEvent);
		shootSoundEvent.time = 9.28f; animation["F_firing_soldier1"].clip.AddEvent(shootSoundEvent);
		
		shootSoundEvent.time = 10.13f; animation["F_firing_soldier1"].clip.AddEvent(shootSoundEvent);
		shootSoundEvent.time = 10.32f; animation["F_firing_soldier1"].clip.AddEvent(shootSoundEvent);
		
		
		
		
		// From here the parameter changes, so the 5.00 second event plays the reload-out sound and
		// the 7.00 second event plays the reload-in sound.
		shootSoundEvent.intParameter = 1;
		shootSoundEvent.time = 5.00f; animation["F_firing_soldier1"].clip.AddEvent(shootSoundEvent);
		
		
		shootSoundEvent.intParameter = 2;
		shootSoundEvent.time = 7.00f; animation["F_firing_soldier1"].clip.AddEvent(shootSoundEvent);
	}
	
	void PlaySound(AnimationEvent animEvent)
	{
		if( !CGameSounds.AreSoundsEnabled() ) { return; }
		// Sound plays only while the tutorial is active at stage 1 or lower, so stage 2 is silent.
		if( !CTutorial.IsActive() || CTutorial.GetCurrTutorialStage() > 1 ) { return; }
        // The shoot sound plays at volume 0.1 and the reload sounds at 0.5; any other parameter
        // plays nothing.
        if ( animEvent.intParameter == 0 ) CSingleShotAudio.Play( new Vector3( 9.7f, -0.89f, 10.98f ), m_ShootSound, 0.1f );
        
		else if( animEvent.intParameter == 1 ) CSingleShotAudio.Play( new Vector3( 9.7f, -0.89f, 10.98f ), m_ReloadOutSound, 0.5f );
        else if ( animEvent.intParameter == 2 ) CSingleShotAudio.Play( new Vector3( 9.7f, -0.89f, 10.98f ), m_ReloadInSound, 0.5f );
	}
}
