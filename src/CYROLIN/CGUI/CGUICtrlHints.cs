/*
 * Singleton control-hint widget with a sprite and a label. Awake hides both. ShowCtrlHint enables
 * them, sets the text through CText.GetText and shows the sprite only when an image name is given.
 * HideCtrlHint disables both again.
 */
using UnityEngine;

public class CGUICtrlHints : MonoBehaviour {
	
	public UISprite m_HintImage;
	public UILabel m_HintText;
	
	private static CGUICtrlHints s_Instance = null;
	
	private void Awake()
	{
		// setup the singleton
		s_Instance = this;
		
		ToggleComponents(false);
	}
	
	// this should be called when new game is started
	public static void ResetStaticVars()
	{
		s_Instance = null;
	}
	
	public static void ShowCtrlHint(string imgName, string text)
	{
		s_Instance.ToggleComponents(true);
		s_Instance.m_HintText.text = CText.GetText(text);
		
		// An empty or null name turns the image back off after ToggleComponents enabled it.
		if (string.IsNullOrEmpty(imgName))
		{
			s_Instance.m_HintImage.enabled = false;
		} else
		{
			s_Instance.m_HintImage.enabled = true;
			s_Instance.m_HintImage.spriteName = imgName;
		}
		

	}
	
	public static void HideCtrlHint()
	{
		s_Instance.ToggleComponents(false);
	}
	
	private void ToggleComponents(bool show)
	{
		m_HintImage.enabled = show;
		m_HintText.enabled = show;
	}
	

}
