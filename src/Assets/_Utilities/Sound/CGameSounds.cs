/*
 * Holds the global sound-effect switch and volume and plays one-shot effects. PlayGameSound maps a
 * sound type to a Resources clip name and volume, and spawns a temporary GameObject with an
 * AudioSource at the given object's position. That object is handed to CDelayedDestroy with the
 * clip length. EnableSounds and the volume setter push their changes to the main menu, the ambient
 * sound manager and stored preferences.
 */
using UnityEngine;

public class CGameSounds : MonoBehaviour
{
	private static bool s_SoundsEnabled = true;
	private static float s_SoundsVolume = 1.0f;
	
	public static void PlayGameSound(EGameSounds sound_type)
	{
		PlayGameSound(sound_type, null);
	}
	
	public static void PlayGameSound(EGameSounds sound_type, GameObject go)
	{	
		if (!s_SoundsEnabled)
		{
			return;
		}
		
		string soundFilename = string.Empty;
		Vector3 sndPosition = Vector3.zero;
		float volume = 1.0f;
		
		// Integer range 0 to 99. The three-way groan and hit picks split it at 33 and 66, so 50
		// selects the second clip.
		int randomNum = Random.Range(0, 100);
		
		if (go != null)
		{
			sndPosition = go.transform.position;
		}
		
		switch(sound_type)
		{
			
			case EGameSounds.CHAR_MOVE_START:
			{
				soundFilename = "civil-equipment-run-04";
				volume = 0.3f;
				break;
			}
			
			case EGameSounds.CHAR_MOVE_END:
			{
				soundFilename = "civil-equipment-run-04";
				volume = 0.3f;
				break;
			}
			
			case EGameSounds.CHAR_WOUNDED_GROAN:
			{
				if (randomNum < 33)
				{
					soundFilename = "george-damage-g1-04";
				}
				else if (randomNum < 66)
				{
					soundFilename = "george-damage-g2-01";
				}
				else
				{
					soundFilename = "george-damage-g2-02";
				}
				break;
			}
			
			case EGameSounds.CHAR_HIT:
			{
				if (randomNum < 33)
				{
					soundFilename = "george-hit-05";
				}
				else if (randomNum < 66)
				{
					soundFilename = "george-hit-06";
				}
				else
				{
					soundFilename = "george-hit-07";
				}
				volume = 0.4f;
				break;
			}	
	
			
			
			case EGameSounds.CHAR_FALL:
			{
				soundFilename = "fall_to_ground1";
				volume = 0.35f;
				break;
			}
			
			case EGameSounds.GUI_OPEN_INV:
			{
				soundFilename = "Gear-prim-sprint-04";
				volume = 0.35f;
				break;
			}
			
			case EGameSounds.CHAR_PLACES_MINE:
			{
				soundFilename = "walk_02";
				volume = 0.75f;
				break;
			}
			
			//we are opening INGAME menu and there will be a sound
			case EGameSounds.GUI_OPEN_INGAME_MENU:
			{
				soundFilename = "Map_zoom_in";
				break;
			}
			case EGameSounds.GUI_CLOSE_INGAME_MENU:
			{
				soundFilename = "Map_zoom_out";
				break;
			}
			
			// Unlisted sound types return before any GameObject is created.
			default:
			{
				return;
			}
		}
		
		//kdyz je go null, zvuk se nacita jako gui
		GameObject go1 = new GameObject("GameSoundSource_" + sound_type);
		AudioSource asrc = go1.AddComponent<AudioSource>();
		asrc.volume = volume;
		asrc.minDistance = 3.5f;
		
		string path = "Sounds/";
		// With no target object the clip loads from the GUI folder and the source stays at the
		// world origin.
		if (go == null)
		{
			path = "Sounds/GUI/";
		}
		
		AudioClip clip = (AudioClip)Resources.Load(path + soundFilename);
		CDelayedDestroy dd = go1.AddComponent<CDelayedDestroy>();
		dd.Init(clip.length);
		
		asrc.clip = clip;
		asrc.transform.position = sndPosition;
		asrc.Play();
	}
	
	
	
	
	
	public static void ToggleSounds()
	{
		EnableSounds(!s_SoundsEnabled);
	}
	
	
	public static void EnableSounds(bool enabled)
	{
		s_SoundsEnabled = enabled;
		CGUIMainMenu.ToggleSounds(s_SoundsEnabled);
		
		if (CAmbientSoundManager.GetInstance())
		{
			CAmbientSoundManager.GetInstance().ToggleSounds(s_SoundsEnabled);
		}
		
		// The switch is stored per player name under Prefs_SFXEnabled and read back by
		// RestoreSoundsEnabledState, which defaults to enabled.
		CTools.StoreBool(s_SoundsEnabled, "Prefs_SFXEnabled", CPlayerID.GetPlayerName());
		
		//pozastaveni speechu, kdyz se zvuky vypnou
		if (!enabled && CSpeech.IsSpeechPlaying())
		{
			CSpeech.FadeCurrentAudio();
		}
	}
	
	public static bool AreSoundsEnabled()
	{
		return (s_SoundsEnabled);
	}
	
	public static void RestoreSoundsEnabledState()
	{
		s_SoundsEnabled = CTools.RestoreBool("Prefs_SFXEnabled", true, CPlayerID.GetPlayerName());
		CGUIOptions.SetSFXEnabledCheckBox(s_SoundsEnabled);		
	}
	
	
	//getter a setter na volume k mutu
	public static float volume
	{
		get
		{
			return (s_SoundsVolume);
		}

		set
		{
			// Ambient sources multiply this value into their stored initial volumes, so the
			// manager is told to reapply it at once.
			s_SoundsVolume = value;
			
			if (CAmbientSoundManager.GetInstance())
			{
				CAmbientSoundManager.GetInstance().UpdateVolume();
			}
		}
	}
}
