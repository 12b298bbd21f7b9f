/*
 * Plays an in-game dialog as a talk overlay through one static instance. ShowCharTalk resets the
 * per-dialog state, hides other GUI, turns off NGUI buttons and some gamepad controls, fades the
 * camera, and starts the ShowCurrentDialogNode coroutine. That coroutine steps through the
 * dialog's nodes, filling in the text, portrait, speaker name, voice and images for each one, then
 * waits for the voice or a timeout unless ForceNextDialogNode cuts the wait short. After the last
 * node, EnableControls restores input and hides the object. PlayDialog either starts at once or
 * stores the dialog name for a later turn, and Awake must have run before any static call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//----------------------------------------------------------	
public class CGUICharIngameTalk : MonoBehaviour
{
	//----------------------------------------------------------	
	private static CGUICharIngameTalk 	s_Instance 			= null;
	
	public UILabel						m_Text;
	public UISprite						m_Face;
	public UISprite						m_Bcg;
	public UILabel						m_CharName;
	public UITexture					m_TalkTexture;
	
	/// <summary>
	/// The dialog being played. ShowCurrentDialogNode walks its nodes from m_CurrentDialogNodeIdx
	/// up to m_CurrentDialogNodeCount - 1.
	/// </summary>
	CIngameDialog						m_CurrentDialog;
	int									m_CurrentDialogNodeCount;
	int									m_CurrentDialogNodeIdx;
		
	/// <summary>
	/// Set by ForceNextDialogNode to end a node's wait early. If it is still true when the next
	/// node starts, that node's text keeps its color and gets no fade-in tween.
	/// </summary>
	private bool						m_ForceNextNode 	= false;
	
	/// <summary>
	/// True while ShowCurrentDialogNode is running. IsActive reports this flag.
	/// </summary>
	private bool						m_IngameTalkActive	= false;
	/// <summary>
	/// The portrait used by the previous node. The face is tweened again only when the sprite
	/// changes between nodes.
	/// </summary>
	private string 						m_LastSpeakerSpriteName = string.Empty;
	
	/// <summary>
	/// A dialog name stored by PlayDialog when it cannot play yet. It is cleared when a dialog is
	/// played directly.
	/// </summary>
	private string						m_DialogToBePlayed	= string.Empty;
	private GameObject					m_DialogToBePlayedInstigGO;			// the entity that is causing the dialog 
																			// example: the dialog is defined, but we don't know yet who the
																			// speaker is. We need the game object to determine that.
	
	private GameObject					m_InstigatorGO		= null;
																			
	//----------------------------------------------------------	
	void Awake()
	{
		// The last object to wake becomes the target of every static call. It starts inactive, so
		// nothing shows until ShowCharTalk.
		s_Instance = this;
		s_Instance.gameObject.SetActive(false);
	}

	public static void ResetStaticVars()
	{
		s_Instance = null;
	}
	
	//----------------------------------------------------------	
	public static void ShowCharTalk(CIngameDialog dialog, GameObject instigatorGO = null)
	{
		// The object must be active before StartCoroutine is called below, because Unity cannot
		// start a coroutine on an inactive object.
		s_Instance.gameObject.SetActive(true);
		
		// The widgets stay hidden until the coroutine has waited for the active character to stop
		// moving.
		s_Instance.m_Text.enabled 				= false;
		s_Instance.m_Face.enabled 				= false;
		s_Instance.m_Bcg.enabled 				= false;
		s_Instance.m_CharName.enabled 			= false;
		
		// Stops any dialog already running, and any pending EnableControls, so the new dialog
		// starts from node 0 with clean flags.
		s_Instance.StopAllCoroutines();
		s_Instance.m_IngameTalkActive 			= false;
		s_Instance.m_CurrentDialogNodeIdx 		= 0;
		s_Instance.m_CurrentDialog 				= dialog;
		s_Instance.m_ForceNextNode				= false;
		s_Instance.m_DialogToBePlayed			= string.Empty;
		
		s_Instance.m_LastSpeakerSpriteName		= string.Empty;
		s_Instance.m_CurrentDialogNodeCount		= dialog.GetDialogNodeCount();
		
		s_Instance.m_InstigatorGO				= instigatorGO;
		
		s_Instance.StartCoroutine(s_Instance.ShowCurrentDialogNode());
		
		// hide some GUI elements
		if (CCharDestGhost.GhostActive())
			CCharDestGhost.ShowGhost(false, Vector2.zero, false);
		
		if (CGUIEnemyPanel.IsPanelVisible())
			CGUIEnemyPanel.ToggleEnemyCharPanel(false, null, true);
		
		if (CGUIActCharPanel.IsPanelVisible())
			CGUIActCharPanel.ToggleActiveCharPanel(false, 0);
		
		if (CLevelSpotSelection.IsActive())
		{
			CGUICtrlHints.HideCtrlHint();
			CLevelSpotSelection.Deactivate(false);
		}
		
		// Input is taken over for the length of the dialog. EnableControls undoes the button, menu
		// and gamepad parts.
		CInput.EnableNGUIButtons(false);
		CInput.EnableSceneTouchControls(true);
		
		CGUIIngameMenu.ShowInGameMenuButton(false);
		
		CCameraFade.FadeToBlack(1.0f, false, 0.35f);
		
		// Bits 0, 1, 2, 3 and 6 are passed as the mask here. EnableControls later re-enables with
		// no mask.
		CGamepadControls.EnableControls(false, (uint)(1<<0 | 1<<1 | 1<<2 | 1<<3 | 1<<6));
	}

	//----------------------------------------------------------	
	public IEnumerator ShowCurrentDialogNode()
	{
		s_Instance.m_IngameTalkActive = true;

		// if the op is still moving, we can't show the dialog yet
		while (CCharacterManager.GetActiveCharMoveComp().IsMoving())
		    yield return new WaitForSeconds(0.25f);
		
		s_Instance.m_Text.enabled 				= true;
		s_Instance.m_Face.enabled 				= true;
		s_Instance.m_Bcg.enabled 				= true;
		s_Instance.m_CharName.enabled 			= true;
		bool fade_in							= false;
		
		float hide_time							= 0.0f;

		bool is_tutorial_text					= false;
		
		float audio_dur							= 0.0f;
		
		// Each pass shows one node. The fade, event and image settings on the dialog apply only to
		// the node whose index matches them.
		while (m_CurrentDialogNodeIdx < m_CurrentDialogNodeCount)
		{
			fade_in								= false;
			m_TalkTexture.enabled				= false;
			
			// A node counts as tutorial text when it has no speaker name and the level is either
			// Scene_0_0 in BASIC_TUTORIAL mode or Scene_2_2. Because && binds tighter than ||, the
			// Scene_2_2 case ignores the level mode. Tutorial nodes get no portrait, no speech and
			// no name, and their wait never times out.
			is_tutorial_text					= string.IsNullOrEmpty(m_CurrentDialog.GetTextSpeakerName(m_CurrentDialogNodeIdx)) && 
												   (Application.loadedLevelName.Contains("Scene_0_0") && (CTransLevelData.GetLevelMode() == CTransLevelData.ELevelMode.BASIC_TUTORIAL)
												   || Application.loadedLevelName.Contains("Scene_2_2"));
	
			// check if we should first fade the screen in... also get the text from the proper line
			if (m_CurrentDialog.m_FadeInOutBeforeNode == m_CurrentDialogNodeIdx)
			{
				// Jumps to black at once and waits 2.5 s; FadeFromBlack is called further down,
				// after the node is set up.
				fade_in							= true;
				CCameraFade.FadeToBlack(1.0f, true, 1.0f, true);	// instant
				yield return new WaitForSeconds (2.5f);
			}
			
			// check if we should run some game event before the dialog plays...
			if (m_CurrentDialog.m_GameEventToRun != CGameEvents.EEventMarkedData.INVALID && 
				m_CurrentDialog.m_RunEventBeforeNodeIdx == m_CurrentDialogNodeIdx)
			{
				// The game event runs before the node's text is shown, optionally followed by a
				// delay.
				CGameEvents.ProcessGameEvents(m_CurrentDialog.m_GameEventToRun, m_CurrentDialog.m_GameEventStringPar, m_CurrentDialog.m_GameEventGOPar);
				
				if (m_CurrentDialog.m_DelayNextNodeOnEvent > 0.0f)
					yield return new WaitForSeconds (m_CurrentDialog.m_DelayNextNodeOnEvent);
			}
									
		    string speaker_name					= string.Empty;
		    // When the instigator says the line, the speaker comes from m_InstigatorGO. The
		    // upper-cased name, with a leading "_", is appended to both the text key and the voice
		    // file name.
		    if (m_CurrentDialog.m_SaidByEventInstigator)
			{
			    speaker_name					= CCharacterManager.GetNameForGO(m_InstigatorGO);
				m_Face.spriteName				= CCharacterManager.GetPortraitBitmapNameForSpeakerName(speaker_name);
			    m_Text.text						= m_CurrentDialog.GetTextString(m_CurrentDialogNodeIdx, "_" + speaker_name.ToUpper());
			}
		    else
			{
			    m_Text.text 					= m_CurrentDialog.GetTextString(m_CurrentDialogNodeIdx);
				if (is_tutorial_text)
					m_Face.enabled				= false;
				else
				{
					m_Face.enabled				= true;
				    m_Face.spriteName			= CCharacterManager.GetPortraitBitmapNameForSpeakerName(m_CurrentDialog.GetTextSpeakerName(m_CurrentDialogNodeIdx));
				}
			}
			
		    if (is_tutorial_text)
		    {
			    // Without a portrait the text spreads to 1.2 times the background width.
			    m_Text.width				    = (int)(m_Bcg.width * 1.2f);
			    m_CharName.text				    = string.Empty;
			}
			else
			{
			    if (m_CurrentDialog.m_SaidByEventInstigator)
			        audio_dur					= CSpeech.PlaySpeech(m_CurrentDialog.GetTextVOFileName(m_CurrentDialogNodeIdx) + "_" + speaker_name.ToUpper());
			    else
			        audio_dur					= CSpeech.PlaySpeech(m_CurrentDialog.GetTextVOFileName(m_CurrentDialogNodeIdx));
			    // Spoken nodes put the text back at x = 124.
			    m_Text.transform.localPosition	= new Vector3(124.0f, m_Text.transform.localPosition.y, m_Text.transform.localPosition.z);
			    if (m_CurrentDialog.m_SaidByEventInstigator)
			        m_CharName.text				= CCharacterManager.GetOpSimpleNameForShortName(speaker_name.ToUpper());
			    else
			    	m_CharName.text				= CCharacterManager.GetOpSimpleNameForShortName(m_CurrentDialog.GetTextSpeakerName(m_CurrentDialogNodeIdx));
			}

			// check if we should draw some image(s) over the previous dialog node
			for (int i=0; i<m_CurrentDialog.m_TalkImagesDialogNodeIdx.Length; i++)
			{
				// Several images may target the same node. Each match overwrites the texture, so
				// the last one wins.
				if (m_CurrentDialog.m_TalkImagesDialogNodeIdx[i] == m_CurrentDialogNodeIdx)
				{
					// The PS3 player and the editor first try the "_PS3" variant and fall back to
					// the plain name if it is missing. Computers load the "_PC" variant, except
					// for "Help_shooting", and have no fallback.
					if (Application.platform == RuntimePlatform.PS3 || Application.isEditor)
					{
					    m_TalkTexture.mainTexture = Resources.Load("Textures/" + m_CurrentDialog.m_TalkImagesBitmapNames[i] + "_PS3") as Texture2D;
						if (m_TalkTexture.mainTexture == null)
							m_TalkTexture.mainTexture = Resources.Load("Textures/" + m_CurrentDialog.m_TalkImagesBitmapNames[i]) as Texture2D;
					}
					else
					if (CTools.PlayedOnComputer() && (m_CurrentDialog.m_TalkImagesBitmapNames[i] != "Help_shooting"))
					    m_TalkTexture.mainTexture = Resources.Load("Textures/" + m_CurrentDialog.m_TalkImagesBitmapNames[i] + "_PC") as Texture2D;
					else
						m_TalkTexture.mainTexture = Resources.Load("Textures/" + m_CurrentDialog.m_TalkImagesBitmapNames[i]) as Texture2D;
					
					m_TalkTexture.enabled = true;
				}
			}

			// The first node fades every widget in from transparent. Later nodes fade in only the
			// text, and the face only if its sprite changed.
			if (m_CurrentDialogNodeIdx == 0)
			{
				m_Bcg.color 		= new Color(1.0f, 1.0f, 1.0f, 0.0f);
				m_Face.color		= Color.clear;
				m_Text.color		= Color.clear;
				m_CharName.color	= Color.clear;
			
				TweenColor.Begin(m_Face.gameObject, 0.05f, Color.white);
				TweenColor.Begin(m_Bcg.gameObject, 0.25f, new Color(1.0f, 1.0f, 1.0f, 0.25f));
				TweenColor.Begin(m_Text.gameObject, 0.35f, new Color(1.0f, 1.0f, 1.0f, 0.85f));
				TweenColor.Begin(m_CharName.gameObject, 0.35f, new Color(1.0f, 1.0f, 1.0f, 0.45f));
			}
			else
			{
				if (!m_ForceNextNode)
				{
					m_Text.color		     = Color.clear;
					if (m_LastSpeakerSpriteName != m_Face.spriteName)
						TweenColor.Begin(m_Face.gameObject, 0.05f, Color.white);
					TweenColor.Begin(m_Text.gameObject, 0.35f, new Color(1.0f, 1.0f, 1.0f, 0.85f));
				}
			}
			
			// The screen is revealed once the node is set up, then there is a 0.5 s pause.
			if (fade_in)
			{
				CCameraFade.FadeFromBlack(1.5f, true, 0.0f);	// we want it instant
				yield return new WaitForSeconds (0.5f);
			}
		
			m_LastSpeakerSpriteName		= m_Face.spriteName;
			
			if (!is_tutorial_text)
			{
			    // Spoken nodes wait for the audio length plus 0.5 s. Silent ones wait 2 s plus one
			    // second per 30 characters, so a 60-character line waits 4 s. Tutorial nodes wait
			    // until forced.
			    if (audio_dur > 0.0f)
				    hide_time 				= Time.time + audio_dur + 0.5f;
			    else
				    hide_time 				= Time.time + 2.0f + ((float)m_Text.text.Length / 30.0f);
			}
			else
				hide_time					= 9999999.0f;
			
			m_ForceNextNode 				= false;
			
			// wait for a while, but not indefinitely
			while ((Time.time < hide_time) && !m_ForceNextNode)
			{
				// The deadline is checked every 0.25 s, so a node can run up to that much past
				// hide_time.
				yield return new WaitForSeconds (0.25f);
			}
			
			// Only after the last node are all widgets faded out, with a 0.5 s pause.
			if (m_CurrentDialogNodeIdx == (m_CurrentDialogNodeCount - 1))
			{
				TweenColor.Begin(m_Bcg.gameObject, 0.25f, new Color(1.0f, 1.0f, 1.0f, 0.0f));
				TweenColor.Begin(m_Face.gameObject, 0.5f, Color.clear);
				TweenColor.Begin(m_Text.gameObject, 0.25f, Color.clear);
				TweenColor.Begin(m_CharName.gameObject, 0.25f, Color.clear);
				yield return new WaitForSeconds (0.5f);
			}
			
			m_CurrentDialogNodeIdx++;
		}
		
		CSpeech.FadeCurrentAudio();

		// The dialog counts as finished here, although input comes back 0.5 s later in
		// EnableControls.
		s_Instance.m_IngameTalkActive	= false;
		CCameraFade.FadeFromBlack(0.5f);
		
		// don't do these yet...
		StartCoroutine(EnableControls());
		
		// In Scene_0_0 with the tutorial active, character 0's AP is set to 2, the operator
		// buttons are refreshed, and the walk range is redrawn.
		if (Application.loadedLevelName.Contains("Scene_0_0") && CTutorial.IsActive())
		{
			// refresh the main windows...
			CCharacterManager.GetCharForIdx(0).GetCharDataComponent().SetAP(2);
			CGUIHUD.RefreshOperatorButtons();
			
			CCharWalkRange.Hide(CCharacterManager.GetActiveChar());
			CCharWalkRange.Show(CCharacterManager.GetActiveChar());
		}
	}
	
	//----------------------------------------------------------	
	private IEnumerator EnableControls()
	{
		yield return new WaitForSeconds (0.5f);
		
		CInput.EnableNGUIButtons(true, true);
		CGUIIngameMenu.ShowInGameMenuButton(true);
		
		CGamepadControls.EnableControls(true);
		
		// Hides the overlay until the next ShowCharTalk.
		gameObject.SetActive(false);
	}
	
	//----------------------------------------------------------	
	public static void PlayDialog(string internalName, GameObject instigatorGO = null, bool forcePlay = false)
	{
		// Plays at once while waiting for player action, or when forced. Otherwise the name and
		// instigator are stored for GetDialogWaitingToBePlayed and GetDialogToBePlayedInstigGO.
		if ((CTurnManager.GetCurrState() == ETurnState.WAITING_FOR_PLR_ACTION) || forcePlay)
		{
			s_Instance.m_DialogToBePlayed = string.Empty;
			
			// A linear search over every loaded CIngameDialog, where the first one whose
			// m_InternalName matches is played. If none matches, nothing plays, and the pending
			// name has already been cleared.
			CIngameDialog[] dialogs = FindObjectsOfType(typeof(CIngameDialog)) as CIngameDialog[];
			foreach (CIngameDialog dialog in dialogs)
			{
				if (dialog.m_InternalName == internalName)
				{
					ShowCharTalk(dialog, instigatorGO);
					return;
				}
			}
		}
		else	// dialog will be played at the beginning of next turn
		{
			// Only one dialog can be pending, so a later deferred call replaces it.
			s_Instance.m_DialogToBePlayed = internalName;
			s_Instance.m_DialogToBePlayedInstigGO = instigatorGO;
		}
	}
	
	//----------------------------------------------------------	
	public static void PlayDialog(CIngameDialog dialog, GameObject instigatorGO = null)
	{
		ShowCharTalk(dialog, instigatorGO);
	}
	
	//----------------------------------------------------------	
	public static void ForceNextDialogNode()
	{
		// Picked up by the node's 0.25 s wait loop.
		s_Instance.m_ForceNextNode	= true;
	}
	
	//----------------------------------------------------------	
	public static bool IsActive()
	{
		return s_Instance.m_IngameTalkActive;
	}
	
	//----------------------------------------------------------	
	public static string GetDialogWaitingToBePlayed()
	{
		return s_Instance.m_DialogToBePlayed;
	}
	
	public static GameObject GetDialogToBePlayedInstigGO()
	{
		return s_Instance.m_DialogToBePlayedInstigGO;
	}
}
