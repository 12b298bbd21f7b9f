/*
 * Cutscene overlay holding the skip hint, timed caption texts and subtitles, all driven through
 * static calls on one registered instance. The object starts inactive, and each show call
 * activates it. CutsceneEnded or an instant subtitle hide deactivates it again. Caption texts go
 * to one of two label sets chosen by screen aspect, with 4:3 and 3:2 using the top set, and the
 * matching hide calls pick the same set. Texts fade in from full transparency through color
 * tweens.
 */
using UnityEngine;
using System.Collections;

public class CGUISequenceOverlay : MonoBehaviour {

	public UILabel m_SkipCutsceneLabel;
	
	public UILabel[] m_TimeStampTexts;
	public UILabel[] m_TimeStampTextsTop;

	public UILabel m_Subtitles;
	
	private static CGUISequenceOverlay s_Instance;

	void Awake()
	{
		s_Instance = this;
		
		m_SkipCutsceneLabel.enabled = false;
		
		// Deactivated only after the static instance is stored, so the static calls can still
		// reach and reactivate it.
		gameObject.SetActive(false);

		m_Subtitles.text = string.Empty;
	}
	
	void OnDestroy()
	{
		s_Instance = null;
	}

	/// <summary>
	/// Fades the hint in to 75 percent over 0.25 s, holds it for 4 s and fades it out over 2 s. It
	/// then hides the hint and resets the cutscene input count, about 6 s in all.
	/// </summary>
	IEnumerator ShowHint()
	{
		s_Instance.m_SkipCutsceneLabel.text = CText.GetText("CUTSCENE_SKIP_HINT");
		s_Instance.m_SkipCutsceneLabel.enabled = true;
		
		s_Instance.m_SkipCutsceneLabel.color = Color.clear;
		TweenColor.Begin(s_Instance.m_SkipCutsceneLabel.gameObject, 0.25f, new Color(1.0f, 1.0f, 1.0f, 0.75f));

		yield return new WaitForSeconds(4.0f);
		TweenColor.Begin(s_Instance.m_SkipCutsceneLabel.gameObject, 2.0f, new Color(1.0f, 1.0f, 1.0f, 0.0f));

		yield return new WaitForSeconds(2.0f);
		
		s_Instance.m_SkipCutsceneLabel.enabled = false;
		CCutscenesManager.ResetInputCount();
	}
	
	public static void RefreshCam()
	{
		// Turns the child named Camera off and on within one call, which runs the camera's disable
		// and enable handling without leaving it off.
		s_Instance.transform.Find("Camera").GetComponent<Camera>().enabled = false;	
		s_Instance.transform.Find("Camera").GetComponent<Camera>().enabled = true;	
	}
	
	public static void CutsceneEnded()
	{
		// Stopping coroutines first halts a running skip hint, so the hint cannot reset the input
		// count after the cutscene is over.
		s_Instance.StopAllCoroutines();
		s_Instance.m_SkipCutsceneLabel.enabled = false;
		s_Instance.gameObject.SetActive(false);
	}
	
	public static void ShowSkipHint()
	{
		if(!s_Instance)
		{
			return;
		}
		// Activated before StartCoroutine, because Unity does not start coroutines on an inactive
		// object.
		s_Instance.gameObject.SetActive(true);
		s_Instance.StartCoroutine(s_Instance.ShowHint());
	}
	
	public static void ShowTimeStampText(string textId, int textIdx)
	{
		s_Instance.gameObject.SetActive(true);
		
		// textIdx must be valid for whichever array the aspect selects. The text fades from alpha
		// 0 to 0.65 over 2 s.
		if( CTools.GetScreenAspect() == CTools.EScreenAspect.ASPECT_4_3  || CTools.GetScreenAspect() == CTools.EScreenAspect.ASPECT_3_2)
		{
			s_Instance.m_TimeStampTextsTop[textIdx].enabled = true;
			s_Instance.m_TimeStampTextsTop[textIdx].color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			s_Instance.m_TimeStampTextsTop[textIdx].text = CText.GetText(textId);
	
			TweenColor.Begin(s_Instance.m_TimeStampTextsTop[textIdx].gameObject, 2.0f, new Color(1.0f, 1.0f, 1.0f, 0.65f));
		}
		else
		{
			s_Instance.m_TimeStampTexts[textIdx].enabled = true;
			s_Instance.m_TimeStampTexts[textIdx].color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			s_Instance.m_TimeStampTexts[textIdx].text = CText.GetText(textId);
	
			TweenColor.Begin(s_Instance.m_TimeStampTexts[textIdx].gameObject, 2.0f, new Color(1.0f, 1.0f, 1.0f, 0.65f));
		}
	}

	public static void ShowSubtitle(string textId)
	{
		s_Instance.gameObject.SetActive(true);

		s_Instance.m_Subtitles.enabled = true;
		s_Instance.m_Subtitles.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		s_Instance.m_Subtitles.text = CText.GetText(textId);

		// Speech for the same key starts together with the caption.
		CSpeech.PlaySpeech(textId, null, 1.0f);

		TweenColor.Begin(s_Instance.m_Subtitles.gameObject, 2.0f, new Color(1.0f, 1.0f, 1.0f, 0.65f));
	}


	
	public static void HideSubtitle(bool instHide = false)
	{
		// An instant hide clears the text and deactivates the whole overlay. The default fades the
		// subtitle to transparent over 0.5 s and leaves its text and the overlay active.
		if(instHide)
		{
			s_Instance.m_Subtitles.text = string.Empty;
			s_Instance.gameObject.SetActive(false);
		}
		else
		{
			// Expects a TweenColor already on the subtitle object. It is switched off and on
			// before the new fade begins.
			s_Instance.m_Subtitles.gameObject.GetComponent<TweenColor>().enabled = false;
			s_Instance.m_Subtitles.gameObject.GetComponent<TweenColor>().enabled = true;
			TweenColor.Begin(s_Instance.m_Subtitles.gameObject, 0.5f, new Color(1.0f, 1.0f, 1.0f, 0.0f));
		}
	}
	
	public static void HideTimeStampText(int textIdx)
	{
		if(CTools.GetScreenAspect() == CTools.EScreenAspect.ASPECT_4_3  || CTools.GetScreenAspect() == CTools.EScreenAspect.ASPECT_3_2)
		{
			TweenColor.Begin(s_Instance.m_TimeStampTextsTop[textIdx].gameObject, 1.0f, new Color(1.0f, 1.0f, 1.0f, 0.0f));	
		}
		else
		{
			TweenColor.Begin(s_Instance.m_TimeStampTexts[textIdx].gameObject, 1.0f, new Color(1.0f, 1.0f, 1.0f, 0.0f));	
		}
	}
	
	public static void HideAllTextsInstantly()
	{
		// Only the label set for the current aspect is disabled; the other set is left as it is.
		if(CTools.GetScreenAspect() == CTools.EScreenAspect.ASPECT_4_3  || CTools.GetScreenAspect() == CTools.EScreenAspect.ASPECT_3_2)
		{
			for(int i = 0; i < s_Instance.m_TimeStampTextsTop.Length; i++)
			{
				s_Instance.m_TimeStampTextsTop[i].enabled = false;
			}
		}
		else
		{
			for(int i = 0; i < s_Instance.m_TimeStampTexts.Length; i++)
			{
				s_Instance.m_TimeStampTexts[i].enabled = false;
			}
		}
		
		s_Instance.m_SkipCutsceneLabel.enabled = false;
		s_Instance.m_Subtitles.enabled = false;
	}
	
	public static void EnableSolidBcgCamera(bool enable)
	{
		Camera mDepthCamera = s_Instance.transform.Find("Camera").GetComponent<Camera>();
		
		if(enable)
		{
			// A solid black clear hides everything drawn before this camera. A depth-only clear
			// lets those earlier cameras show through beneath the overlay.
			mDepthCamera.clearFlags = CameraClearFlags.SolidColor;
			mDepthCamera.backgroundColor = Color.black;
		}
		else
		{
			mDepthCamera.clearFlags = CameraClearFlags.Depth;
		}
	}
}
