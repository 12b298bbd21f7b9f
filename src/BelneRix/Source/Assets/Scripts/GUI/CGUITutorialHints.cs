/*
 * Tutorial hint panel that pages through a series of localized texts. ShowTutorialHint sets the
 * base key and page count and plays the enter animation. ButtonPressed moves to the next page
 * until the last one, then plays the leave animation and hides the panel one second later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CGUITutorialHints : MonoBehaviour
{

	public UnityEngine.GameObject m_TutorialPanel;
	public UISprite m_GamepadButton;
	public UILabel m_TapHint;
	public UILabel m_TutorialText;
	public UILabel m_TutorialTapToContText;
	
	private static CGUITutorialHints s_Instance;
	
	private int m_CurrTextShownNum = 1;
	private int m_TotalTextsToShow;
	private string m_CurrText;
	private bool m_IsVisible;
	
	/// <summary>
	/// Keys already shown with showOnce. Later showOnce calls with the same key return early, while
	/// calls without showOnce still show the hint.
	/// </summary>
	private List<string> m_TextsToIgnore = new List<string>();
		
	void Awake()
	{
		s_Instance = this;
	}
	
	public static void ResetStaticVars()
	{
		s_Instance = null;
	}
	
	public static void ShowTutorialHint(string xmlText, int textsToShow = 0, bool showOnce = false)
	{
		if(!CLevelInit.CanShowTutorialHints())
		{
			return;
		}

		if(showOnce)
		{
			if(s_Instance.m_TextsToIgnore.Contains(xmlText))
			{
				return;
			}
			else
			{
				s_Instance.m_TextsToIgnore.Add(xmlText);
			}
		}
		
		s_Instance.m_CurrTextShownNum = 1;
		s_Instance.m_TotalTextsToShow = textsToShow;
		s_Instance.m_CurrText = xmlText;

		_ShowTutorialHint(s_Instance.m_CurrTextShownNum);
		
		s_Instance.m_TutorialPanel.animation.Play("TutHintEnter");
	}
	
	public static void _ShowTutorialHint(int textToShowNum = 1)
	{
		// The footer says continue while pages remain. With the default count of 0, the first page
		// already says hide.
		if(s_Instance.m_TotalTextsToShow > textToShowNum)
		{
			s_Instance.m_TutorialTapToContText.text = "TAP TO CONTINUE";
		}
		else
		{
			s_Instance.m_TutorialTapToContText.text = "TAP TO HIDE";
		}
		
		s_Instance.m_CurrTextShownNum = textToShowNum;

		s_Instance.m_TutorialPanel.SetActive(true);
		// Page 1 uses the key as given, and later pages append _n: key K with 3 pages shows K, K_2
		// and K_3.
		if(textToShowNum == 1)
		{
			s_Instance.m_TutorialText.text = CText.GetText(s_Instance.m_CurrText);
		}
		else
		{
			s_Instance.m_TutorialText.text = CText.GetText(s_Instance.m_CurrText + "_" + textToShowNum);
		}
	
		s_Instance.m_TutorialText.color = new Color(1.0f,1.0f,1.0f,0.0f);
		TweenColor.Begin(s_Instance.m_TutorialText.gameObject, 1.0f, Color.white);
		
		s_Instance.m_IsVisible = true;
	}
	
	public static void HideTutorialHint()
	{
		s_Instance.m_TutorialPanel.animation.Play("TutHintLeave");
		
		s_Instance.HideDelayed(1.0f);
	}
	
	public static void ButtonPressed()
	{
		// With textsToShow at 0 or 1, the first press hides the hint.
		if(s_Instance.m_CurrTextShownNum >= s_Instance.m_TotalTextsToShow)
		{
			HideTutorialHint();
		}
		else
		{
			_ShowTutorialHint(s_Instance.m_CurrTextShownNum + 1);
		}
	}
	
	public static bool IsVisible()
	{
		if(!s_Instance)
		{
			return false;
		}
		
		return s_Instance.m_IsVisible;
	}
	
	private void HideDelayed(float delay)
	{
		// If this object is inactive, no delayed hide starts, so the panel stays active and
		// IsVisible stays true.
		if(! gameObject.activeInHierarchy)
		{
			return;
		}
		
		StartCoroutine(HideDelayedCor(delay));
	}
	
	
	IEnumerator HideDelayedCor(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		m_TutorialPanel.SetActive(false);
		s_Instance.m_IsVisible = false;
	}
	
	public static void ToggleGamePadHints(bool enable)
	{
		s_Instance.m_GamepadButton.gameObject.SetActive(false);
		s_Instance.m_TapHint.gameObject.SetActive(false);
	}
}
