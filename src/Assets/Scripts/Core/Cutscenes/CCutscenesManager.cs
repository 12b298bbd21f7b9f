/*
 * Singleton that plays cutscenes. It finds a USSequencer whose CCutscene has a given internal
 * name, or a level-start cutscene, adjusts audio, starts the cutscene's side coroutines and plays
 * the sequencer. Awake sets s_Instance, and every static entry point goes through it, so Awake
 * must have run before any of them is called. The mode flag is set just before PlayCutscene and
 * cleared only by the in-level end path, which CCutscene.RemoveCameraEffects polls. Ending either
 * loads another scene, or stops the sequencer, restores the GUI cameras and runs the end events.
 * Update ends a skippable cutscene on the second key or button press.
 */
using UnityEngine;
using System.Collections;

public class CCutscenesManager : MonoBehaviour 
{
	private bool m_CutsceneModeActive = false;
	private static CCutscenesManager s_Instance = null;
	private GameObject m_HUDCamGO = null;
	private GameObject m_FloatCamGO = null;
	
	/// <summary>
	/// Cleared only by ResetInputCount; the first press shows the skip hint and the second ends the
	/// cutscene.
	/// </summary>
	private int m_InputCount = 0;
	
	private CCutscene m_CurrentCutscene = null;
	private USSequencer m_CurrentSequencer = null;
	private string m_CutsceneToRunAfterDelay = null;
	/// <summary>
	/// Saved in PlayCutscene and written back to AudioListener.volume when the cutscene ends.
	/// </summary>
	private float m_PriorSoundVolume;
	
	
	
	public CCutscene m_RunCutsceneOnLevelStart = null;
	public float m_StartDelay = 0.0f;
	/// <summary>
	/// When true, the object is deactivated in Awake, so Unity defers Start until StartCutscene or
	/// PlayCutscene activates it again.
	/// </summary>
	public bool m_DeactivateOnAwake = false;
	
	public static void ResetStaticVars()
	{	
		s_Instance = null;
	}	
	
	/// <summary>
	/// s_Instance is set before CText is added through it. CSpeech is added here only when no
	/// _GeneralManager object exists in the scene.
	/// </summary>
	private void Awake()
	{
		if(!CLevelInit.IsPlayableLvl())
		{
			CPS3ShaderSwitch.SwitchRendererShaders();
		}
		
		CTools.StoreScreenAspect(); // store the currently used aspect, so timers etc are counted right in case of resolution switches
		
		if (!GameObject.Find("_GeneralManager"))
		{
			gameObject.AddComponent<CSpeech>();
		}
		
		s_Instance = this;
		
		// instantiate the GUI overlay in case it isn't present, CGUISequenceOverlay does the rest there
		if(!GameObject.Find("_SequenceGUIOverlay"))
		{
			GameObject overlay = Instantiate(Resources.Load("Prefabs/GUI/SequenceGUIOverlay")) as GameObject;
			overlay.name = "_SequenceGUIOverlay";
		}
		
		CPS3ShaderSwitch.SwitchNGUIShaders();
		
		// add CText here as well, incase we are enteringt he level via cutscene
		if (!CText.IsInited())
		{
			s_Instance.gameObject.AddComponent<CText>();
		}
		
		if (m_DeactivateOnAwake)
		{
			gameObject.SetActive(false);
		}
	}	
	
	/// <summary>
	/// A cutscene name stored in CTransLevelData takes precedence over m_RunCutsceneOnLevelStart
	/// and is cleared so that it runs only once. The side tracks start before m_StartDelay and the
	/// sequencer starts after it. PlayCutscene's later PlayAudioTracks call then does nothing, and
	/// it shows the second timestamp set.
	/// </summary>
	IEnumerator Start()
	{
		CCutscene levelStartCutscene = null;
				
		if (CTransLevelData.s_Instance && !string.IsNullOrEmpty(CTransLevelData.GetCutsceneToStartAtLvlLoad()))
		{
			levelStartCutscene = GameObject.Find(CTransLevelData.GetCutsceneToStartAtLvlLoad()).GetComponent<CCutscene>();
			CTransLevelData.SetCutsceneToStartAtLvlLoad(string.Empty);
		}
		else if (m_RunCutsceneOnLevelStart)
		{
			levelStartCutscene = m_RunCutsceneOnLevelStart;
		}

		if (levelStartCutscene)
		{
			levelStartCutscene.StartSolidBcgCamSwitcher();
			levelStartCutscene.ShowTimeStampTexts(0);
			levelStartCutscene.PlayAudioTracks();
			
			// turn the loader off if if needed
			if (CLoaderScene.s_Instance != null && CLoaderScene.IsVisible())
			{
				CLoaderScene.Toggle(false, 1.5f);
			}

			yield return new WaitForSeconds(m_StartDelay);
			
			// start the sequence
			m_CutsceneModeActive = true;
			PlayCutscene(levelStartCutscene.GetComponent<USSequencer>());
		}
		
		yield break;
	}
	
	private void Update()
	{
		// check for input - skip on two taps, show tap hint on the first tap
		if (m_CurrentCutscene && m_CurrentCutscene.CanBeSkipped())
		{
			if(Input.anyKeyDown || 
					CGamepadControls.GetButtonState(EGamepadControls.BUTTON_A) || 
						CGamepadControls.GetButtonState(EGamepadControls.BUTTON_B) || 
							CGamepadControls.GetButtonState(EGamepadControls.BUTTON_X) ||
								CGamepadControls.GetButtonState(EGamepadControls.BUTTON_Y))
								
			{
				m_InputCount++;
				// Each further press past the second falls into the else branch and shows the hint
				// again.
				if (m_InputCount == 2)
				{
					EndCutscene();
				}
				else
				{
					CGUISequenceOverlay.ShowSkipHint();
				}
			}
		}
	}
	
	/// <summary>
	/// Each yield of 0 waits one frame, so the camera is active for exactly one frame, starting on
	/// the next frame.
	/// </summary>
	private IEnumerator InitPreCacheCamera(GameObject cam)
	{
		yield return 0;
		cam.SetActive(true);
		yield return 0;
		cam.SetActive(false);
	}
	
	public static void ResetInputCount()
	{
		s_Instance.m_InputCount = 0;
	}
	
	public static bool IsCutsceneModeActive()
	{
		if (!s_Instance) return false; // can happen on Exit(), too late to deactivate cutscene, don't wait
		return s_Instance.m_CutsceneModeActive;
	}
	
	/// <summary>
	/// The name is stored in a shared field that each delay coroutine reads only when it finishes,
	/// so two quick calls both start the most recently stored name.
	/// </summary>
	public static void StartCutsceneDelayed(string name)
	{
		// store the name, start corountine and let it execute the cutscene when char bark ends
		s_Instance.m_CutsceneToRunAfterDelay = name;
		s_Instance.StartCoroutine(s_Instance.StartCutsceneDelay());
	}
	
	/// <summary>
	/// Waits at least 1 s, then checks once per second until the in-game character talk ends.
	/// </summary>
	private IEnumerator StartCutsceneDelay()
	{
		// wait until speech ends
		yield return new WaitForSeconds(1);
		while (CGUICharIngameTalk.IsActive())
		{
			yield return new WaitForSeconds(1.0f);
		}
		StartCutscene(m_CutsceneToRunAfterDelay);
	}
	
	/// <summary>
	/// Characters are hidden before the search, so if no sequencer matches the name they stay
	/// hidden and nothing plays. Only the first match is played.
	/// </summary>
	public static void StartCutscene(string name)
	{
		if (s_Instance.m_DeactivateOnAwake)
		{
			s_Instance.gameObject.SetActive(true);
		}
		
		CCharacter activeChar = CCharacterManager.GetActiveChar();
		
		if (activeChar)
		{
			CCharWalkRange.Hide(activeChar);
		}
		
		// HACK - Scene_2_5
		if (Application.loadedLevelName.Contains("Scene_2_5"))
		{
			if (name == "Cutscene_Outro")
			{
				GameObject target = GameObject.Find("_Gameplay/[zone trig] Move to Exit Zone/Target_Particle");
				
				if (target)
				{
					target.GetComponent<ParticleSystem>().Stop();
				}
			}
		}
			
		// Terrorist objects are deactivated; operators stay active but become invisible.
		CCutscenesManager.HideAllTerrorists();
		CCutscenesManager.HideAllOperators();
		
		USSequencer[] sequencers = FindObjectsOfType(typeof(USSequencer)) as USSequencer[];
		foreach (USSequencer sequencer in sequencers)
		{
			CCutscene cutscene = sequencer.GetComponent<CCutscene>();

			if (cutscene && cutscene.GetInternalName() == name)
			{

				s_Instance.m_CutsceneModeActive = true;
				s_Instance.PlayCutscene(sequencer);
				break;
			}
		}
	}
	
	private void PlayCutscene(USSequencer sequence)
	{
		if (CLevelInit.IsPlayableLvl()) 
		CLevelInit.EnableSkybox(true);
		
		// mute the sound
		s_Instance.m_PriorSoundVolume = AudioListener.volume; // store the prior sound level for restoring upon cutscene end
		
		// The volume is forced to zero only when game sounds are disabled; otherwise the stored
		// level is left unchanged.
		if (!CGameSounds.AreSoundsEnabled())
		{
			AudioListener.volume = 0.0f;
		}
			
		gameObject.SetActive(true);
		CMusic.SetMusicState(false);
						
		// The sequencer must carry a CCutscene component; that component becomes the target of
		// Update, SyncAudio and the end logic.
		m_CurrentCutscene = sequence.gameObject.GetComponent<CCutscene>();
		m_CurrentSequencer = sequence;
		
		m_CurrentCutscene.PlayAudioTracks();
		m_CurrentCutscene.ShowTimeStampTexts(1);
		m_CurrentCutscene.ShowCutsceneTexts();
		
		ClearFoW();
		
		// prepare cameras for switching
		m_FloatCamGO = GameObject.Find("_GUIFloatNames/GUIFNamesCamera");
		m_HUDCamGO = GameObject.Find("_GUIHUD/GUICamera");
		
		// set the cutscene running
		sequence.Play();
		
		// remove camera effects when enhanced graphics are off or on PS3
	    if (!CTools.RestoreBool("Prefs_EnhGFXEnabled", CTools.IsDeviceGoodForEnhGFX(), CPlayerID.GetPlayerName()) || (Application.platform == RuntimePlatform.PS3))
		{
			m_CurrentCutscene.StartCoroutine(m_CurrentCutscene.RemoveCameraEffects());
		}
		
		
		
		// precache a camera if any i sset
		if (m_CurrentCutscene.m_PreCacheCamera)
		{
			StartCoroutine(InitPreCacheCamera(m_CurrentCutscene.m_PreCacheCamera));	
		}
	}
	
	private void ClearFoW()
	{
		FOWSystem fow = FOWSystem.instance;
		if (fow == null)
		{
			fow = FindObjectOfType(typeof(FOWSystem)) as FOWSystem;
		}
			
		if (fow)
		{
			fow.enabled = false;
		}
	}
	
	/// <summary>
	/// Restores the volume and deactivates this object, then takes one of three exits. A named
	/// scene is loaded first; otherwise an indexed level is loaded through Scene_Loader; otherwise
	/// the cutscene is torn down in place. Both loading exits return before the mode flag is
	/// cleared or the end events run.
	/// </summary>
	private IEnumerator EndCutsceneCor()
	{
		if (CLevelInit.IsPlayableLvl()) CLevelInit.EnableSkybox(true);
		
		AudioListener.volume = s_Instance.m_PriorSoundVolume;
		gameObject.SetActive(false);
		
		int lvlToLoad = 0;
		int campToLoad = 0;
		
		CGUISequenceOverlay.EnableSolidBcgCamera(true);
		CGUISequenceOverlay.HideAllTextsInstantly();
		
		m_CurrentCutscene.StopAudioTracks();
			
		if (!string.IsNullOrEmpty(m_CurrentCutscene.m_LoadSpecLvlOnEnd))
		{
			// Tries the name with the default suffix first and falls back to the plain name if
			// that scene cannot be loaded.
			string suffix = CTools.DefaultSceneSuffix();
			if (!Application.CanStreamedLevelBeLoaded(m_CurrentCutscene.m_LoadSpecLvlOnEnd + suffix))
			{
				suffix = string.Empty;
			}
			
			Application.LoadLevel(m_CurrentCutscene.m_LoadSpecLvlOnEnd + suffix);			
			yield break;
		}

		if (m_CurrentCutscene.LoadsLevelOnEnd(out campToLoad, out lvlToLoad))
		{
			CTransLevelData.SetLevelToLoadIdx(campToLoad, lvlToLoad);
			Application.LoadLevel("Scene_Loader"); 
			yield break;
		}	

		// end running cutscene
		if (!m_CurrentSequencer)
		{
			 Debug.Log("Problem in CCutscenesManager - calling EndCutscene with null instance or sequencer");	
			 yield break;
		}
		 
		m_CurrentSequencer.Stop();
		m_CurrentSequencer = null;
		
		// revert the camera layers to be rendered
		if (m_FloatCamGO)
		{
			m_FloatCamGO.SetActive(true);
		}
		
		// The GUI camera objects are activated with their camera components off while the strategy
		// camera object is activated, and the components are switched back on afterwards.
		if (m_HUDCamGO)
		{
			m_HUDCamGO.SetActive(true);
			m_HUDCamGO.camera.enabled = false;
		}
		
		if (m_FloatCamGO)
		{
			m_FloatCamGO.camera.enabled = false;
		}
		
		// hackish way to make sure the level is populated with the cam data
		if (CCameraManager.GetStrategyCamera())
		{
			CCameraManager.GetStrategyCamera().GetCameraComponent().gameObject.SetActive(true);
		}
		
		if (m_FloatCamGO)
		{
			m_FloatCamGO.camera.enabled = true;
		}
		
		if (m_HUDCamGO)
		{
			m_HUDCamGO.camera.enabled = true;
		}
		
		// Cleared before the end events run, so the camera effect coroutine and any code that
		// checks IsCutsceneModeActive see the cutscene as finished.
		m_CutsceneModeActive = false;
		CGUISequenceOverlay.CutsceneEnded();
		
		CInput.IgnoreCurrentTouch();

		m_CurrentCutscene.RunEndEvents();
		// Clearing this stops the skip checks in Update.
		m_CurrentCutscene = null;
		
		yield break;
	}
	
	public static void EndCutscene()
	{
		// Does nothing when no instance is registered.
		if (s_Instance) // null after Exit()
		{
			s_Instance.StartCoroutine(s_Instance.EndCutsceneCor());
		}
	}
	
	private static void HideAllOperators()
	{
		CCharacter[] chars = FindObjectsOfType(typeof(CCharacter)) as CCharacter[];
		foreach (CCharacter chara in chars)
		{
			if(chara.GetCharType() == ECharType.OPERATOR)
			{
				chara.SetCharacterVisualMode(ECharVisualMode.INVISIBLE, false);
				CCharWalkRange.Hide(chara);
			}
		}		
	}
	
	private static void HideAllTerrorists()
	{
		CCharacter[] chars = FindObjectsOfType(typeof(CCharacter)) as CCharacter[];
		foreach (CCharacter chara in chars)
		{
			if (chara.GetCharType() == ECharType.TERRORIST)
			{
				chara.gameObject.SetActive(false);
			}
		}		
	}
	
	public static void SyncAudio(float audioTime)
	{
		// Assumes a cutscene is playing; it forwards to that cutscene's first audio source.
		s_Instance.m_CurrentCutscene.SyncAudio(audioTime);
	}
}
