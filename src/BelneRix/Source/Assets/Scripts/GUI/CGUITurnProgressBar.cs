/*
 * Progress bar for a turn, driven by static calls on one instance that Start registers and then
 * deactivates. Showing fades the bar in after a one-second delay. Hiding fades it out and
 * deactivates it after 0.6 s.
 */
using UnityEngine;
using System.Collections;

public class CGUITurnProgressBar : MonoBehaviour
{
	
	private static CGUITurnProgressBar s_Instance;
	
	private UISlider m_Slider;
	
	public UISlicedSprite m_Foreground;
	public UISlicedSprite m_Background;
	
	public UILabel m_Text;
	
	void Start()
	{
		s_Instance = this;

		m_Slider = gameObject.GetComponent<UISlider>();
		
		gameObject.SetActive(false);
	}
	
	public static void ResetStaticVars()
	{
		s_Instance = null;
	}

	
	public static void ShowTurnProgressBar(bool show)
	{
		if(show)
		{
			s_Instance.gameObject.SetActive(true);
			s_Instance.StartCoroutine(s_Instance.EnableBar());
			
			// EnableBar runs up to its first yield inside StartCoroutine and sets 0 there, so this
			// 0.01 is the value left afterwards.
			SetProgressBarValue(0.01f);
		}
		else
		{
				s_Instance.StartCoroutine(s_Instance.DisableBar());
		}
		
	}
	
	public static void SetProgressBarValue(float val)
	{
		s_Instance.m_Slider.value = val;	

		// Switching the foreground and this component off and on runs their disable and enable
		// handlers after each value change.
		s_Instance.m_Foreground.enabled = false;
		s_Instance.m_Foreground.enabled = true;
		
		s_Instance.enabled = false;
		s_Instance.enabled = true;
	}
	
	IEnumerator EnableBar()
	{
		s_Instance.m_Slider.value = 0.0f;	
		
		gameObject.SetActive(true);
		
		s_Instance.m_Foreground.color  = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		s_Instance.m_Background.color  = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		s_Instance.m_Text.color  = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		
		yield return new WaitForSeconds(1.0f);
		
		TweenColor.Begin(s_Instance.m_Foreground.gameObject, 1.5f, Color.red);
		TweenColor.Begin(s_Instance.m_Background.gameObject, 1.5f, Color.white);
		TweenColor.Begin(s_Instance.m_Text.gameObject, 1.5f, Color.white);
	}
	
	IEnumerator DisableBar()
	{
		// The foreground fades over 0.6 s, matching the wait before deactivation. The background
		// and text are gone after 0.3 s.
		TweenColor.Begin(s_Instance.m_Foreground.gameObject, 0.6f, new Color(1.0f, 0.0f, 0.0f, 0.0f));
		TweenColor.Begin(s_Instance.m_Background.gameObject, 0.3f, new Color(1.0f, 1.0f, 1.0f, 0.0f));
		TweenColor.Begin(s_Instance.m_Text.gameObject, 0.3f, new Color(1.0f, 1.0f, 1.0f, 0.0f));
		
		yield return new WaitForSeconds(0.6f);
		
		gameObject.SetActive(false);
	}
}
