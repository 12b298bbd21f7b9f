/*
 * Handles the options content's buttons and sliders. It swaps between the basic and audio
 * sub-panels, moving NGUI focus and setting the audioControlsShown flag in CGUIOptions. Each
 * volume callback stores the new value per player through CTools.StoreFloat and applies it to
 * AudioListener, CMusic or CGameSounds. Outside levels the main menu is also told to adjust. Plus
 * and minus buttons step a slider by m_SliderStep, clamped to 0..1.
 */
using UnityEngine;

public class CGUIOptionsContent : MonoBehaviour 
{	
	//this is here to avoid code duplication
	public GameObject m_AudioPanel;
	public GameObject m_BasicPanel;
	
	void Start()
	{
	}
	
	void OnEnable()
	{
	}
	
	private void PressedBack()
	{
	}

	/// <summary>
	/// Each link handler first sends a named event through GA.API.Design, then opens the page with
	/// Application.OpenURL.
	/// </summary>
	private void OpenFB()
	{
		GA.API.Design.NewEvent("Misc:FacebookLinkClicked");
		Application.OpenURL("http://social.example/game-page");
	}
	
	private void OpenZENTAVIO()
	{
		GA.API.Design.NewEvent("Misc:ZENTAVIOLinkClicked");
		Application.OpenURL("http://forums.studio.example/forumdisplay.php?176-game-forum");
	}
	
	private void OpenAudioControls()
	{
		m_AudioPanel.SetActive(true);
		
		// Outside levels the audio panel is placed at x 50 and put on the GUI Cam layer. Only the
		// panel itself and its direct children are relayered, not deeper descendants.
		if(!CLevelInit.IsPlayableLvl())
		{
			m_AudioPanel.transform.localPosition = new Vector3(50.0f, 0.0f, 0.0f);
		
			//removes the back button and copyright from the back of the panel
			CGUIOptions.EnableBottomOptionsButtons(false);
			
			//set the layer of the panel and its children
			m_AudioPanel.layer = LayerMask.NameToLayer("GUI Cam");
			foreach (Transform child in m_AudioPanel.transform)
			{
				child.gameObject.layer = LayerMask.NameToLayer("GUI Cam");	
			}
		}
		
		m_BasicPanel.SetActive(false);
		CText.RefreshLabelTexts();
		// Focus moves to the audio panel's back button, and the shared flag records that the audio
		// sub-panel is open.
		UICamera.selectedObject = transform.Find("AudioOptions/ButtonBack").gameObject;
		CGUIOptions.audioControlsShown = true;
		
		// The sliders start from the live master, music and SFX volumes, so they show the current
		// levels when the panel opens.
		transform.Find("AudioOptions/SliderMaster").GetComponent<UISlider>().value = AudioListener.volume;
		transform.Find("AudioOptions/SliderMusic").GetComponent<UISlider>().value = CMusic.volume;
		transform.Find("AudioOptions/SliderSFX").GetComponent<UISlider>().value = CGameSounds.volume;
	}
	
	/// <summary>
	/// Reverses OpenAudioControls. Outside levels it restores the bottom buttons and focuses the
	/// panel's separate back button, found by full scene path; in levels it focuses the content's
	/// own back button.
	/// </summary>
	private void CloseAudioOptions()
	{
		CGUIOptions.audioControlsShown = false;
		m_AudioPanel.SetActive(false);
		m_BasicPanel.SetActive(true);
		
		if(!CLevelInit.IsPlayableLvl())
		{
			CGUIOptions.EnableBottomOptionsButtons(true);
			UICamera.selectedObject = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelOptions/ButtonBack").gameObject;
		}
		else
		{
			UICamera.selectedObject = transform.Find("BasicOptions/ButtonBack").gameObject;
		}
	}
	
	/// <summary>
	/// UIProgressBar.current is the slider raising the NGUI change notification, so this only works
	/// as that callback. The value is stored under the player's name before it is applied.
	/// </summary>
	public void OnMasterSliderChange()
	{
		CTools.StoreFloat(UIProgressBar.current.value, "Prefs_MasterVolume", CPlayerID.GetPlayerName());
		AudioListener.volume = UIProgressBar.current.value;
	}
	
	public void OnSliderMusicChange()
	{
		CTools.StoreFloat(UIProgressBar.current.value, "Prefs_MusicVolume", CPlayerID.GetPlayerName());
		CMusic.volume = UIProgressBar.current.value;
		//now if we are in main menu, just update the music volume
		if(!CLevelInit.IsPlayableLvl())
		{
			CGUIMainMenu.AdjustMusicVolume();	
		}
	}
	
	public void OnSliderSFXChange()
	{
		CTools.StoreFloat(UIProgressBar.current.value, "Prefs_SFXVolume", CPlayerID.GetPlayerName());
		CGameSounds.volume = UIProgressBar.current.value;
		
		//now if we are in main menu, just update the SFX volume
		if(!CLevelInit.IsPlayableLvl())
		{
			CGUIMainMenu.AdjustSFXVolume();	
		}
	}
	
	private void ToggleGamepad()
	{
        CGamepadControls.SetGamepadAllowed(!CGamepadControls.s_GamepadAllowed);
	}
	
	private void MusicPlus()
	{
		SliderPlus(transform.Find("AudioOptions/SliderMusic").GetComponent<UISlider>());
	}
	private void MusicMinus()
	{
		SliderMinus(transform.Find("AudioOptions/SliderMusic").GetComponent<UISlider>());
	}
	private void MasterPlus()
	{
		SliderPlus(transform.Find("AudioOptions/SliderMaster").GetComponent<UISlider>());
	}
	private void MasterMinus()
	{
		SliderMinus(transform.Find("AudioOptions/SliderMaster").GetComponent<UISlider>());
	}
	private void SFXPlus()
	{
		SliderPlus(transform.Find("AudioOptions/SliderSFX").GetComponent<UISlider>());
	}
	private void SFXMinus()
	{
		SliderMinus(transform.Find("AudioOptions/SliderSFX").GetComponent<UISlider>());
	}

	/// <summary>
	/// Step per plus or minus press, clamped to 0..1. For example 0.9 + 0.15 becomes 1, so seven
	/// presses go from 0 to full.
	/// </summary>
	float m_SliderStep		= 0.15f;
	private void SliderPlus(UISlider slider)
	{
		slider.value = Mathf.Clamp(slider.value + m_SliderStep, 0f, 1f);
	}
	private void SliderMinus(UISlider slider)
	{
		slider.value = Mathf.Clamp(slider.value - m_SliderStep, 0f, 1f);
	}
};
