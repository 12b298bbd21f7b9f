/*
 * Static access to a singleton HUD component that shows one sprite for each action point of the
 * active character. Awake registers the instance, so both static methods need it to have run
 * first.
 */
using UnityEngine;

public class CGUIAPPoints : MonoBehaviour 
{
	private static CGUIAPPoints s_Instance = null;
	
	public UISprite[] m_APSprites	= new UISprite[2];

	public static void ResetStaticVars()
	{
		s_Instance = null;
	}
	
	private void Awake()
	{
		s_Instance = this;
	}
		
	public static void RefreshAPPointsVis()
	{
		if(CCharacterManager.GetActiveChar() == null)
		{
			return;
		}
		
		// If there is no active character, the method returns before this line and the sprites
		// keep their state.
		int APpoints = CCharacterManager.GetActiveChar().GetCharDataComponent().GetCurrAP();
		
		for(int i = 0; i < s_Instance.m_APSprites.Length; i++)
		{
			// Example: with 1 AP and two sprites, sprite 0 is shown and sprite 1 is hidden.
			if(APpoints > i)
			{
				s_Instance.m_APSprites[i].enabled = true;
			}
			else
			{
				s_Instance.m_APSprites[i].enabled = false;
			}
		}
	}	
	
	public static void Enable(bool enable)
	{
		// Overrides the AP count until RefreshAPPointsVis is called again.
		foreach(UISprite sprite in s_Instance.m_APSprites)
		{
			sprite.enabled = enable;
		}
	}
}
