// The player's part of Unity's prefab files: builds each prefab the scripts load with Resources.Load, with only the
// GameObjects, components and inspector values that the scripts look up, bind or need. Art stays a blank placeholder.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

public static class Prefabs
{
	public static void Register()
	{
		Engine.RegisterPrefab("Prefabs/LevelEssentials/Jukebox", BuildJukebox);
		Engine.RegisterPrefab("Prefabs/GUI/GUIOptionsPanelContent", BuildOptionsContent);
		Engine.RegisterPrefab("Prefabs/VisualEffects/SpotSelectionGizmo", BuildSpotSelectionGizmo);
		Engine.RegisterPrefab("Prefabs/VisualEffects/RadiusSpereGizmo", BuildRadiusGizmo);
	}

	//--------------------------------------------------------------
	// the gizmos of a spot selection in the level: a turning marker and the radius of a grenade's blast
	//--------------------------------------------------------------

	static GameObject BuildSpotSelectionGizmo()
	{
		GameObject gizmo = Scenes.Go(null, "SpotSelectionGizmo");
		gizmo.AddComponent<Renderer>();
		gizmo.AddComponent<CSpotSelectGizmo>();
		return gizmo;
	}

	static GameObject BuildRadiusGizmo()
	{
		GameObject gizmo = Scenes.Go(null, "RadiusSpereGizmo");
		gizmo.AddComponent<Renderer>();
		return gizmo;
	}

	//--------------------------------------------------------------
	// the music player: its tracks are audio sources of its children
	//--------------------------------------------------------------

	static GameObject BuildJukebox()
	{
		GameObject jukebox = Scenes.Go(null, "Jukebox");
		CMusic music = jukebox.AddComponent<CMusic>();
		music.m_AmbientTracks = new List<GameObject> { Scenes.Add<AudioSource>(jukebox, "Ambient1").gameObject, Scenes.Add<AudioSource>(jukebox, "Ambient2").gameObject };
		music.m_ActionTracks = new List<GameObject> { Scenes.Add<AudioSource>(jukebox, "Action1").gameObject, Scenes.Add<AudioSource>(jukebox, "Action2").gameObject };
		music.m_MissionFailedTrack = Scenes.Add<AudioSource>(jukebox, "MissionFailed").gameObject;
		music.m_MissionSuccessTrack = Scenes.Add<AudioSource>(jukebox, "MissionSuccess").gameObject;
		return jukebox;
	}

	//--------------------------------------------------------------
	// the options' content, shared by the main menu and the in-game options
	//--------------------------------------------------------------

	static GameObject BuildOptionsContent()
	{
		GameObject content = Scenes.Go(null, "GUIOptionsPanelContent");
		CGUIOptionsContent script = content.AddComponent<CGUIOptionsContent>();

		GameObject basic = Scenes.Go(content, "BasicOptions");
		script.m_BasicPanel = basic;
		Scenes.Button(basic, "ButtonBack", "@MAINMENU_BACK");
		Scenes.Label(basic, "GFXText", string.Empty);
		Scenes.Label(basic, "DiffText", string.Empty);
		Scenes.Button(basic, "ButtonLanguage", string.Empty);
		Scenes.Button(basic, "ButtonActionCam", string.Empty);
		Scenes.Button(basic, "ButtonAudio", "@OPTMENU_AUDIO");
		foreach (string toggle in new string[] { "ButtonDifficulty", "ButtonGfx", "ButtonFOW", "ButtonGamepad" })
		{
			Scenes.Button(basic, toggle, null).AddComponent<UIToggle>();
		}

		GameObject audio = Scenes.Go(content, "AudioOptions", false);
		script.m_AudioPanel = audio;
		Scenes.Button(audio, "ButtonBack", "@MAINMENU_BACK");
		Scenes.Button(audio, "ButtonSound", null).AddComponent<UIToggle>();
		Scenes.Button(audio, "ButtonMusic", null).AddComponent<UIToggle>();
		foreach (string slider in new string[] { "SliderMaster", "SliderMusic", "SliderSFX" })
		{
			Scenes.Add<UISlider>(audio, slider);
		}
		return content;
	}
}
