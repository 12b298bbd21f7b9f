/*
 * Manages the single options panel. Awake instantiates the options content prefab under this
 * object, registers it as the static instance and caches the description labels. It then adapts
 * layout and pad navigation for the PS3 and for the starter scene, and deactivates the panel.
 * Other code drives the panel through static methods: OpenOptions shows it, focuses the back
 * button and refreshes texts; CloseOptions hides it and saves settings; the Set...CheckBox methods
 * push current settings into toggles. IsActive, RefreshLabels and the checkbox setters return
 * quietly without an instance, while the other statics dereference s_Instance directly and need
 * Awake to have run.
 */
using UnityEngine;
using System;

public class CGUIOptions : MonoBehaviour 
{
	/// <summary>
	/// Labels for the current graphics, difficulty, language and action-cam settings. RefreshLabels
	/// writes all four.
	/// </summary>
	private UILabel 	m_CurrGFXDesc 			= null;
	private UILabel 	m_CurrDiffDesc 			= null;
	private UILabel 	m_CurrLanguage			= null;
	private UILabel		m_CurrActCamSetting		= null;
	
	/// <summary>
	/// Set to this GameObject in Awake. OpenOptions activates it and GetOptionsPanel returns it.
	/// </summary>
	private GameObject	m_OptionsPanel			= null;
	
	//static Vars
	private static CGUIOptions s_Instance   = null;
	
	// need to know if we are in ingame or in menu
	public GameObject	ContPanel;
	private int			m_RefreshedOnFrame = 0;
	/// <summary>
	/// Written through SetIsActive, which OpenOptions and CloseOptions call. IsActive reads it.
	/// </summary>
	private bool		m_IsActive = false;
	
	//true if we selected the AUDIO!! :D
	private bool		m_AudioOptionsShown = false;
	
	/// <summary>
	/// Bottom buttons assigned in the inspector. EnableBottomOptionsButtons toggles both together,
	/// and on the PS3 the credits button joins the pad navigation chain.
	/// </summary>
	public GameObject m_OptionsBackButton;
	public GameObject m_OptionsCreditsButton;
	
	/// <summary>
	/// Gives NGUI focus to the back button inside the instantiated content. It needs a live
	/// instance whose Awake has already built that content.
	/// </summary>
	public static void SetInitButtonFocus()
	{
		UICamera.selectedObject = s_Instance.transform.Find("OptionsContent/BasicOptions/ButtonBack").gameObject;
	}
	
	/// <summary>
	/// Afterwards IsActive returns false and the null-checked statics do nothing. The unchecked
	/// statics need a new Awake before they can be called again.
	/// </summary>
	public static void ResetStaticVars()
	{
		s_Instance = null;
	}
	
	void Awake() 
	{
		m_OptionsPanel = gameObject;
		s_Instance = this;
		// The content is built from a prefab at runtime and renamed, because every later lookup
		// path starts with OptionsContent.
		GameObject optionsContent = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/GUI/GUIOptionsPanelContent")) as GameObject;
		optionsContent.name = "OptionsContent";
        optionsContent.transform.parent = gameObject.transform;
		
		// In playable levels the panel and all its children, including the freshly parented
		// content, move to the GUIDatapad layer. This has to come after the reparenting for the
		// content to be included.
		if(CLevelInit.IsPlayableLvl())
		{
			CTools.SetLayerRecursively(gameObject, LayerMask.NameToLayer("GUIDatapad"));
		}
		
		// The content's own back button. It is shown in levels and hidden in the starter scene,
		// where the panel's separate ButtonBack is linked in instead.
		GameObject iphoneButton = optionsContent.transform.Find("BasicOptions/ButtonBack").gameObject;
		m_CurrGFXDesc 			= transform.Find("OptionsContent/BasicOptions/GFXText").gameObject.GetComponent<UILabel>();
		m_CurrDiffDesc 			= transform.Find("OptionsContent/BasicOptions/DiffText").gameObject.GetComponent<UILabel>();
		m_CurrLanguage			= transform.Find("OptionsContent/BasicOptions/ButtonLanguage/Label").gameObject.GetComponent<UILabel>();
		m_CurrActCamSetting		= transform.Find("OptionsContent/BasicOptions/ButtonActionCam/Label").gameObject.GetComponent<UILabel>();
		
        // s_Instance is already set at this point, so the call reaches the toggle. Start repeats
        // it.
        SetGamepadEnabledCheckBox(CGamepadControls.s_GamepadAllowed);
		
		
		// On the PS3 the graphics, difficulty, FOW, gamepad and links controls are hidden. Pad
		// navigation is rewired so Up/Down skip them and Right leads nowhere from the remaining
		// buttons.
		if(Application.platform == RuntimePlatform.PS3) 
		{		
			transform.Find("OptionsContent/BasicOptions/ButtonAudio").GetComponent<UIButtonKeys>().selectOnDown = 
					transform.Find("OptionsContent/BasicOptions/ButtonBack").GetComponent<UIButtonKeys>();
			
			transform.Find("OptionsContent/BasicOptions/FowBcg").gameObject.SetActive(false);
			transform.Find("OptionsContent/BasicOptions/FoWText").gameObject.SetActive(false);
			transform.Find("OptionsContent/BasicOptions/Links").gameObject.SetActive(false);
			transform.Find("OptionsContent/BasicOptions/GFXBcgW").gameObject.SetActive(false);
			transform.Find("OptionsContent/BasicOptions/GFXText").gameObject.SetActive(false);
			transform.Find("OptionsContent/BasicOptions/ButtonGfx").gameObject.SetActive(false);
			transform.Find("OptionsContent/BasicOptions/ButtonDifficulty").gameObject.SetActive(false);
			transform.Find("OptionsContent/BasicOptions/DiffText").gameObject.SetActive(false);
			transform.Find("OptionsContent/BasicOptions/DiffBcgW").gameObject.SetActive(false);
			transform.Find("OptionsContent/BasicOptions/ButtonFOW").gameObject.SetActive(false);
			transform.Find("OptionsContent/BasicOptions/ButtonGamepad").gameObject.SetActive(false);
			
			transform.Find("OptionsContent/BasicOptions/ButtonLanguage").GetComponent<UIButtonKeys>().selectOnRight = null;
			transform.Find("OptionsContent/BasicOptions/ButtonActionCam").GetComponent<UIButtonKeys>().selectOnRight = null;
			transform.Find("OptionsContent/BasicOptions/ButtonAudio").GetComponent<UIButtonKeys>().selectOnRight = null;
			
			transform.Find("OptionsContent/BasicOptions/ButtonFOW").GetComponent<UIButtonKeys>().selectOnUp =
				transform.Find("OptionsContent/BasicOptions/ButtonLanguage").GetComponent<UIButtonKeys>();

		
			// Outside levels the chain continues from the audio button down to the credits button
			// and back up. In levels it links the audio button and the content's back button both
			// ways.
			if(!CLevelInit.IsPlayableLvl())
			{
				transform.Find("OptionsContent/BasicOptions/ButtonAudio").GetComponent<UIButtonKeys>().selectOnDown = 
					m_OptionsCreditsButton.GetComponent<UIButtonKeys>();	
				
				m_OptionsCreditsButton.GetComponent<UIButtonKeys>().selectOnUp =
				transform.Find("OptionsContent/BasicOptions/ButtonAudio").GetComponent<UIButtonKeys>();
			}
			else
			{
				iphoneButton.GetComponent<UIButtonKeys>().selectOnUp =
					transform.Find("OptionsContent/BasicOptions/ButtonAudio").GetComponent<UIButtonKeys>();
				
				transform.Find("OptionsContent/BasicOptions/ButtonAudio").GetComponent<UIButtonKeys>().selectOnDown = 
					iphoneButton.GetComponent<UIButtonKeys>();
			}
		}
		
		
		// The starter scene shrinks the content to 0.65 and shifts it left, hides the inner back
		// button and links the panel's own back button into navigation. Other scenes use 0.8 scale
		// and keep the inner button.
		if(Application.loadedLevelName.Contains("Scene_Starter"))
		{
			optionsContent.transform.localPosition = new Vector3(-444f, 0f, 0f);
			optionsContent.transform.localScale = new Vector3(0.65f, 0.65f, 1f);
			iphoneButton.SetActive(false);
			//link the iphone button to the other buttons
			UIButtonKeys tmp =GameObject.Find("UI Root (2D)/Camera/Anchor/PanelOptions/ButtonBack").GetComponent<UIButtonKeys>();
			
			// On the PS3 the difficulty button is hidden, so the audio button is the neighbour
			// above the back button. Elsewhere the difficulty button is.
			if(Application.platform == RuntimePlatform.PS3)
			{
				tmp.selectOnUp = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelOptions/OptionsContent/BasicOptions/ButtonAudio").GetComponent<UIButtonKeys>();
				GameObject.Find("UI Root (2D)/Camera/Anchor/PanelOptions/OptionsContent/BasicOptions/ButtonAudio").GetComponent<UIButtonKeys>().selectOnDown = 
					m_OptionsCreditsButton.GetComponent<UIButtonKeys>();
			}
			else
			{
				tmp.selectOnUp = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelOptions/OptionsContent/BasicOptions/ButtonDifficulty").GetComponent<UIButtonKeys>();
				GameObject.Find("UI Root (2D)/Camera/Anchor/PanelOptions/OptionsContent/BasicOptions/ButtonDifficulty").GetComponent<UIButtonKeys>().selectOnDown = tmp;
			}
			
		}
		else
		{
			optionsContent.transform.localPosition = new Vector3(-87f, 0f, -3.2f);
			optionsContent.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
			iphoneButton.SetActive(true);
		}
		
		// The panel starts hidden. Because it is deactivated inside Awake, Unity defers Start
		// until the panel is first activated.
		gameObject.SetActive(false);
		
		Transform TempComingSoonTrans = transform.Find("OptionsContent/BasicOptions/ButtonLanguage/ComingSoonLabel");
		
		if(!(bool)TempComingSoonTrans)
		{
			return;
		}
	}
	
	/// <summary>
	/// Runs on first activation. It syncs the gamepad toggle again and, outside playable levels,
	/// places the panel by screen aspect: 4:3 gets x 356 and scale 0.87, 3:2 gets x 396 and scale
	/// 0.97, and any other aspect keeps the current placement.
	/// </summary>
	void Start()
	{
        SetGamepadEnabledCheckBox(CGamepadControls.s_GamepadAllowed);
        
		//move options as far left to the right as possible
		if(!CLevelInit.IsPlayableLvl())
		{
			float 	FloatTemp;
			
			//the screen is 4:3
			if(CTools.GetScreenAspect() == CTools.EScreenAspect.ASPECT_4_3)
			{
				transform.localPosition = new Vector3(356.0f, -4.0f, transform.localPosition.z);	
					
				FloatTemp = 0.87f;
				transform.localScale = Vector3.one * FloatTemp;
			
			}
			else if(CTools.GetScreenAspect() == CTools.EScreenAspect.ASPECT_3_2)//3:2 Aspect
			{
				transform.localPosition = new Vector3(396.0f, -4.0f, transform.localPosition.z);	
					
				FloatTemp = 0.97f;
				transform.localScale = Vector3.one * FloatTemp;
			} 
		}
	}
	
	/// <summary>
	/// Dereferences s_Instance without a check, so it needs a live instance.
	/// </summary>
	public static void SetIsActive(bool isActive)
	{
		s_Instance.m_IsActive = isActive;
	}
	
	/// <summary>
	/// Returns false when no instance exists, for example before Awake or after ResetStaticVars.
	/// </summary>
	public static bool IsActive()
	{
		if(!s_Instance)
		{
			return false;
		}
		return s_Instance.m_IsActive;
	}
	
	/// <summary>
	/// Rewrites the four description labels from CText keys chosen by the current language,
	/// action-cam probability, veteran flag and enhanced-graphics flag, then passes each label to
	/// CText.FixTextOverflow. A language or action-cam value not listed in the switches leaves that
	/// label's previous text in place.
	/// </summary>
	public static void RefreshLabels()
	{
		if(!s_Instance)
		{
			return;
		}
		switch(CLevelInit.GameCurrGameLanguage())
		{
			case EGameLanguage.ENGLISH:
				s_Instance.m_CurrLanguage.text = CText.GetText("OPTMENU_LANG_ENG");	
				break;
			case EGameLanguage.GERMAN:
				s_Instance.m_CurrLanguage.text = CText.GetText("OPTMENU_LANG_GER");	
				break;
			case EGameLanguage.CZECH:
				s_Instance.m_CurrLanguage.text = CText.GetText("OPTMENU_LANG_CZE");	
				break;
			case EGameLanguage.FRENCH:
				s_Instance.m_CurrLanguage.text = CText.GetText("OPTMENU_LANG_FR");	
				break;
			case EGameLanguage.ITALIAN:
				s_Instance.m_CurrLanguage.text = CText.GetText("OPTMENU_LANG_ITA");	
				break;
			case EGameLanguage.RUSSIAN:
				s_Instance.m_CurrLanguage.text = CText.GetText("OPTMENU_LANG_RUS");	
				break;
			case EGameLanguage.SPANISH:
				s_Instance.m_CurrLanguage.text = CText.GetText("OPTMENU_LANG_SPA");	
				break;
		}
		
		
		switch(CCameraManager.GetActionCamProb())
		{
			case EActionCamProb.HIGH:
				s_Instance.m_CurrActCamSetting.text = CText.GetText("OPTMENU_ACT_CAM_HIGH");
				break;
			case EActionCamProb.LOW:
				s_Instance.m_CurrActCamSetting.text = CText.GetText("OPTMENU_ACT_CAM_LOW");
				break;
			case EActionCamProb.NEVER:
				s_Instance.m_CurrActCamSetting.text = CText.GetText("OPTMENU_ACT_CAM_NEVER");
				break;
		}

		
		//set the difficulty text 
		if(CLevelInit.IsVeteranModeEnabled())
		{		
			s_Instance.m_CurrDiffDesc.text = CText.GetText("OPTMENU_DIFF_DESC_HARD");
		}
		else
		{
			s_Instance.m_CurrDiffDesc.text = CText.GetText("OPTMENU_DIFF_DESC_EASY");
		}
		 
		//set the hiGFX text 
		if(CLevelInit.IsEnhGFXModeEnabled())
		{
			s_Instance.m_CurrGFXDesc.text = CText.GetText("OPTMENU_GFX_DESC_HIGH");
		}
		else
		{
			s_Instance.m_CurrGFXDesc.text = CText.GetText("OPTMENU_GFX_DESC_LOW");
		}
		
		CText.FixTextOverflow(s_Instance.m_CurrGFXDesc);
		CText.FixTextOverflow(s_Instance.m_CurrActCamSetting);
		CText.FixTextOverflow(s_Instance.m_CurrDiffDesc);
		CText.FixTextOverflow(s_Instance.m_CurrLanguage);
	}
	
	/// <summary>
	/// Each checkbox setter writes the value of a UIToggle found by path under the content, and
	/// does nothing when there is no instance.
	/// </summary>
	public static void SetVeteranDiffCheckBox(bool isChecked)
	{
		if(s_Instance)
		{
			s_Instance.transform.Find("OptionsContent/BasicOptions/ButtonDifficulty").gameObject.GetComponent<UIToggle>().value = isChecked;
		}
	}
	
	public static void SetHightGFXCheckBox(bool isChecked)
	{
		if(s_Instance)
		{
			s_Instance.transform.Find("OptionsContent/BasicOptions/ButtonGfx").gameObject.GetComponent<UIToggle>().value = isChecked;
		}
	}
	
	public static void SetSFXEnabledCheckBox(bool isChecked)
	{
		if(s_Instance)
		{
			// The audio toggles live under AudioOptions rather than BasicOptions.
			s_Instance.transform.Find("OptionsContent/AudioOptions/ButtonSound").gameObject.GetComponent<UIToggle>().value = isChecked;
		}
	}
	
	public static void SetMusicEnabledCheckBox(bool isChecked)
	{
		if(s_Instance)
		{
			s_Instance.transform.Find("OptionsContent/AudioOptions/ButtonMusic").gameObject.GetComponent<UIToggle>().value = isChecked;
		}
	}

	public static void SetGamepadEnabledCheckBox(bool isChecked)
	{
		if(s_Instance)
		{
			s_Instance.transform.Find("OptionsContent/BasicOptions/ButtonGamepad").gameObject.GetComponent<UIToggle>().value = isChecked;
		}
	}
	
	/// <summary>
	/// Marks the panel inactive, hides it, restores the datapad objectives text when in a level,
	/// then calls CLevelInit.SavePS3WiiURegistry on every close.
	/// </summary>
	public static void CloseOptions()
	{
		SetIsActive(false);
		
		s_Instance.gameObject.SetActive(false);
		
		if(CLevelInit.IsPlayableLvl())
		{
            CGUIDatapad.SetObjectivesText(0);
		}
        CLevelInit.SavePS3WiiURegistry();
	}
	
    /// <summary>
    /// Marks the panel active, shows it, focuses its back button, then refreshes this panel's
    /// labels followed by all texts through CText.RefreshLabelTexts.
    /// </summary>
    public static void OpenOptions()
	{
        SetIsActive(true);
        s_Instance.m_OptionsPanel.SetActive(true);		
		SetInitButtonFocus();
		RefreshLabels();
		CText.RefreshLabelTexts();
	}
	
	public static GameObject GetOptionsPanel()
	{
		return s_Instance.m_OptionsPanel;	
	}

	//ACCESSORS
	public static bool audioControlsShown
	{
		// CGUIOptionsContent sets this flag when the audio sub-panel opens and clears it when it
		// closes.
		get { return s_Instance.m_AudioOptionsShown; }
		set { s_Instance.m_AudioOptionsShown = value; }	
	}
	
	/// <summary>
	/// Shows or hides the back and credits buttons together. CGUIOptionsContent calls it around the
	/// audio sub-panel outside levels.
	/// </summary>
	public static void EnableBottomOptionsButtons(bool enable)
	{
		s_Instance.m_OptionsBackButton.SetActive(enable);
		s_Instance.m_OptionsCreditsButton.SetActive(enable);
	}
};
