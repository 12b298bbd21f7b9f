// The player's part of the cutscene scenes that the loader names (CLoaderScene): each holds its sequences (the
// uSequencer stand-in plays a sequence's events over its length), their texts and audio (a blank placeholder clip), and
// CCutscenesManager, which plays the level's first sequence and, at the sequence's end (CUSEndCutscene) or on a double
// tap, loads the level that the sequence names. No art: the sequences show their texts only.
using System;
using UnityEngine;
using UnityEngine.StandIn;

public static class Cutscenes
{
	const float c_SequenceLength = 12.0f;

	public static void Register()
	{
		// Operation Tempest: its intro before mission 1; the same scene's "Intro_1_ALL_sequence" before mission 5
		Register("Scene_Intro", Sequence("Intro_1_sequence", 1, 1, "CUTSCENE_INTRO_1"), Sequence("Intro_1_ALL_sequence", 1, 5, "CUTSCENE_INTRO_5"));
		Register("Scene_1_1_Cutscene", Sequence("Cutscene_1_1", 1, 1, "CUTSCENE_1_1"));
		Register("Scene_2_1_Cutscene", Sequence("Cutscene_2_1", 2, 1, "CUTSCENE_2_1"));
		Prefabs.Register("Prefabs/GUI/SequenceGUIOverlay", Overlay);
	}

	static void Register(string sceneName, params Action[] sequences)
	{
		Engine.RegisterScene(sceneName, () =>
		{
			foreach (Action sequence in sequences)
			{
				sequence();
			}
			// the first sequence plays at the level's start (unless the loader names another: CTransLevelData)
			Scenes.Go(null, "_Cutscenes").AddComponent<CCutscenesManager>().m_RunCutsceneOnLevelStart =
				GameObject.FindObjectOfType(typeof(CCutscene)) as CCutscene;
			Scenes.Serialized();
		});
	}

	// a sequence: its text as subtitle and time stamp, its audio track, its end that loads the mission
	static Action Sequence(string name, int campaign, int level, string textId)
	{
		return () =>
		{
			GameObject go = Scenes.Go(null, name);
			go.AddComponent<USSequencer>().Duration = c_SequenceLength;
			CCutscene cutscene = go.AddComponent<CCutscene>();
			cutscene.m_InternalName = name;
			cutscene.m_LoadLevelOnEnd = true;
			cutscene.m_CampaignIdx = campaign;
			cutscene.m_LevelIdx = level;
			cutscene.m_TimeStampTextsId = new string[] { textId + "_PLACE" };
			cutscene.m_Texts = new string[] { textId };
			cutscene.m_TextsTime = new float[] { 1.0f };
			cutscene.m_Audiotracks = new AudioClip[] { new AudioClip() };
			cutscene.m_AudiotracksStart = new float[] { 0.0f };
			cutscene.m_Volumes = new float[] { 1.0f };
			Scenes.Add<CUSEndCutscene>(go, "End").FireTime = c_SequenceLength;
		};
	}

	// the cutscenes' GUI: its camera, the skip hint, the time stamps (three lines, top and bottom) and the subtitles
	static GameObject Overlay()
	{
		GameObject root = Scenes.Go(null, "SequenceGUIOverlay");
		GameObject camera = Scenes.Add<Camera>(root, "Camera").gameObject;
		CGUISequenceOverlay overlay = root.AddComponent<CGUISequenceOverlay>();
		overlay.m_SkipCutsceneLabel = Scenes.Label(camera, "SkipHint", string.Empty);
		overlay.m_TimeStampTexts = new UILabel[3];
		overlay.m_TimeStampTextsTop = new UILabel[3];
		for (int i = 0; i < 3; ++i)
		{
			overlay.m_TimeStampTexts[i] = Scenes.Label(camera, "TimeStamp" + (i + 1), string.Empty);
			overlay.m_TimeStampTextsTop[i] = Scenes.Label(camera, "TimeStampTop" + (i + 1), string.Empty);
		}
		overlay.m_Subtitles = Scenes.Label(camera, "Subtitles", string.Empty);
		return root;
	}
}
