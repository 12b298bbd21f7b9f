/*
 * Static helpers that play one-off clips, each on a new GameObject with an AudioSource at a given
 * position, which CDelayedDestroy removes after the clip's length. Each public method picks a clip
 * (loaded from Resources or passed in), a volume and a min-distance multiplier, then goes through
 * PlaySound. Nothing plays while CGameSounds reports sounds disabled.
 */
using UnityEngine;

public class CSingleShotAudio : MonoBehaviour
{
    public static void PlaySirenSound()
    {
        var clip = Resources.Load("Sounds/siren") as AudioClip;
		// A volume of 0 keeps the AudioSource's default volume.
		PlaySound(Vector3.zero, clip, 0, 1);
    }

	public static void PlayDestroyBeaconSound()
	{
        var clip = Resources.Load("Sounds/hit_beacon") as AudioClip;
		PlaySound(Vector3.zero, clip, 0.35f, 1);
	}

    public static void PlayReloadSound(CCharacter chr, AudioClip clip)
    {
        PlaySound(chr.transform.position, clip, 0);
    }

    public static void PlayKnifeAttackSound(CCharacter chr)
    {
        AudioClip clip = Resources.Load("Sounds/civil-equipment-run-04") as AudioClip;

        // Resources.Load returns null for a missing asset, so the sound is skipped rather than
        // played.
        if (clip != null)
        {
            PlaySound(chr.transform.position, clip, 10);
        }
    }


	public static void PlaySilendSound(AudioClip clip)
	{
		// Volume 0.001 plays the clip almost inaudibly.
		PlaySound(Vector3.zero, clip, 0.001f);
	}


    public static void PlayLevelHitSound(Vector3 position)
    {
        AudioClip clip;

        // Picks either clip with equal chance.
        if (Random.value < 0.5f)
            clip = Resources.Load("Sounds/hit_earth_01") as AudioClip;
        else
            clip = Resources.Load("Sounds/hit_earth_02") as AudioClip;

        if (clip != null)
        {
            PlaySound(position, clip, 10f);
        }
    }


    public static void Play(Vector3 pos, AudioClip clip, float vol = 0)
    {
        PlaySound(pos, clip, vol);
    }



	public static void Play(CCharacter shooter)
	{
		float multiplier = 1;
		
		if (Application.platform == RuntimePlatform.Android)
		{
			// Android gets a minimum distance of 15 instead of 1.5.
			multiplier = 10;
		}
		
		if (CGameSounds.AreSoundsEnabled()==false)
			return;

		AudioClip clip = shooter.GetWeaponManagerComponent().GetShotSound();
		Vector3 pos = shooter.GetWeaponManagerComponent().GetWeaponNozzlePos();
		PlaySound(pos, clip, 0, multiplier);
	}
	
    /// <summary>
    /// Lifetime equals the clip length, so the object goes away when the clip ends. A positive vol
    /// replaces the default volume, and the result is then scaled by CGameSounds.volume.
    /// </summary>
    private static void PlaySound(Vector3 pos, AudioClip clip, float vol = 0, float minDistanceMulti = 1)
    {
		if (CGameSounds.AreSoundsEnabled() == false)
			return;

		GameObject soundSource = new GameObject("ShotSoundSource");
		AudioSource newSource = soundSource.AddComponent<AudioSource>();



		newSource.minDistance = 1.5f * minDistanceMulti;


		CDelayedDestroy delayedDestroy = soundSource.AddComponent<CDelayedDestroy>();
		delayedDestroy.Init(clip.length);

		if (vol > 0f)
			newSource.volume = vol;
		
		newSource.volume *= CGameSounds.volume;
		newSource.clip = clip;
		newSource.transform.position = pos;

		newSource.Play();
	}
}
