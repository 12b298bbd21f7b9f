// The player's part of Unity's prefab files: builds each prefab the scripts load with Resources.Load, with only the
// GameObjects, components and inspector values that the scripts look up, bind or need. Art stays a blank placeholder.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

public static class Prefabs
{
	public static void Register()
	{
		// Each path must match, letter for letter, the string the scripts pass to Resources.Load,
		// or that load does not get this prefab.
		Register("Prefabs/LevelEssentials/Jukebox", BuildJukebox);
		Register("Prefabs/GUI/GUIOptionsPanelContent", BuildOptionsContent);
		Register("Prefabs/VisualEffects/SpotSelectionGizmo", BuildSpotSelectionGizmo);
		Register("Prefabs/VisualEffects/RadiusSpereGizmo", BuildRadiusGizmo);
	}

	public static void Register(string resourcePath, System.Func<GameObject> build)
	{
		// Each time the lambda runs, build comes first and Scenes.Serialized second, and only then
		// is the new prefab returned.
		Engine.RegisterPrefab(resourcePath, () => { GameObject prefab = build(); Scenes.Serialized(); return prefab; });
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
		music.m_AmbientTracks = new List<GameObject> { Track(jukebox, "Ambient1"), Track(jukebox, "Ambient2") };
		music.m_ActionTracks = new List<GameObject> { Track(jukebox, "Action1"), Track(jukebox, "Action2") };
		music.m_MissionFailedTrack = Track(jukebox, "MissionFailed");
		music.m_MissionSuccessTrack = Track(jukebox, "MissionSuccess");
		return jukebox;
	}

	// a track: its audio source with a blank placeholder clip of a track's length
	static GameObject Track(GameObject jukebox, string name)
	{
		AudioSource track = Scenes.Add<AudioSource>(jukebox, name);
		track.clip = new AudioClip();
		// The placeholder clip gets 120 seconds so that code timed by clip.length sees a
		// track-sized length.
		track.clip.length = 120.0f;
		return track.gameObject;
	}

	//--------------------------------------------------------------
	// the options' content, shared by the main menu and the in-game options
	//--------------------------------------------------------------

	static GameObject BuildOptionsContent()
	{
		GameObject content = Scenes.Go(null, "GUIOptionsPanelContent");
		CGUIOptionsContent script = content.AddComponent<CGUIOptionsContent>();

		// the buttons send control events (CGUIButton); a check box's CGUIButton is told of its changes and starts from its setting's pref
		GameObject basic = Scenes.Go(content, "BasicOptions");
		script.m_BasicPanel = basic;
		EventButton(basic, "ButtonBack", "@MAINMENU_BACK", "CloseIngameOptionsMenu");
		Scenes.Label(basic, "GFXText", string.Empty);
		Scenes.Label(basic, "DiffText", string.Empty);
		Scenes.Button(basic, "ButtonLanguage", string.Empty);   // English only: the game sets the language to English (SetCurrGameLanguage)
		EventButton(basic, "ButtonActionCam", string.Empty, "OptionsChangeActionCamProb");
		Message(Scenes.Button(basic, "ButtonAudio", "@OPTMENU_AUDIO"), content, "OpenAudioControls");
		CheckBox(basic, "ButtonDifficulty", "OptionsToggleDiff", "Prefs_VeteranDiffEnabled", false);
		CheckBox(basic, "ButtonGfx", "OptionsToggleGFX", "Prefs_EnhGFXEnabled", true);
		CheckBox(basic, "ButtonFOW", "OptionsToggleFOW", "Prefs_FOWEnabled", false);
		GameObject gamepad = Scenes.Button(basic, "ButtonGamepad", "@OPTMENU_GAMEPAD");
		gamepad.AddComponent<UIToggle>();
		Message(gamepad, content, "ToggleGamepad");
		GameObject links = Scenes.Go(basic, "Links");   // the links: logos, no label
		Message(Scenes.Button(links, "ButtonFB", null), content, "OpenFB");
		Message(Scenes.Button(links, "ButtonZENTAVIO", null), content, "OpenZENTAVIO");

		GameObject audio = Scenes.Go(content, "AudioOptions", false);
		script.m_AudioPanel = audio;
		Message(Scenes.Button(audio, "ButtonBack", "@MAINMENU_BACK"), content, "CloseAudioOptions");
		CheckBox(audio, "ButtonSound", "OptionsToggleSFX", "Prefs_SFXEnabled", true);
		CheckBox(audio, "ButtonMusic", "OptionsToggleMusic", "Prefs_MusicEnabled", true);
		// These are parallel arrays: sliderHandlers[i] handles sliders[i]. The handler names
		// follow no common pattern, so they are listed by hand. The plus and minus handlers are
		// built from the name instead, e.g. "Master" gives ButtonMasterMinus calling MasterMinus.
		string[] sliders = { "Master", "Music", "SFX" };
		string[] sliderHandlers = { "OnMasterSliderChange", "OnSliderMusicChange", "OnSliderSFXChange" };
		for (int i = 0; i < sliders.Length; ++i)
		{
			UISlider slider = Scenes.Add<UISlider>(audio, "Slider" + sliders[i]);
			slider.eventReceiver = content;
			slider.functionName = sliderHandlers[i];
			Message(Scenes.Button(audio, "Button" + sliders[i] + "Minus", "-"), content, sliders[i] + "Minus");
			Message(Scenes.Button(audio, "Button" + sliders[i] + "Plus", "+"), content, sliders[i] + "Plus");
		}
		return content;
	}

	public static void Message(GameObject button, GameObject target, string handler)
	{
		UIButtonMessage message = button.AddComponent<UIButtonMessage>();
		message.target = target;
		message.functionName = handler;
	}

	static CGUIButton EventButton(GameObject parent, string name, string text, string clickEvent)
	{
		CGUIButton button = Scenes.Button(parent, name, text).AddComponent<CGUIButton>();
		button.m_ClickEvent = clickEvent;
		return button;
	}

	static void CheckBox(GameObject parent, string name, string clickEvent, string pref, bool prefDefault)
	{
		// The name must start with "Button", which Substring(6) drops, so "ButtonSound" gets the
		// label "@OPTMENU_SOUND". A name shorter than 6 characters throws.
		CGUIButton button = EventButton(parent, name, "@OPTMENU_" + name.Substring(6).ToUpper(), clickEvent);
		button.m_InitBasedOnRegistry = pref;
		button.m_InitBasedOnRegistryDefault = prefDefault;
		button.gameObject.AddComponent<UIToggle>().functionName = "CheckBoxClicked";
	}
}
