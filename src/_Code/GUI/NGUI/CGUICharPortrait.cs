/*
 * A static reference to the last awakened instance lets other code change its portrait sprite.
 * RefreshActCharPortrait sets the sprite to the name from
 * CCharacterManager.GetActCharPortraitName, and Enable shows or hides it. Calls made before Awake,
 * or after ResetStaticVars, find no instance.
 */
using UnityEngine;

//----------------------------------------------------------	
public class CGUICharPortrait : MonoBehaviour
{
	//----------------------------------------------------------	
	public UISprite	m_ActCharPortrait;
	
	private static CGUICharPortrait 	s_Instance 			= null;

	//----------------------------------------------------------	
	void Awake()
	{
		s_Instance = this;
	}

	public static void ResetStaticVars()
	{
		s_Instance = null;
	}
	
	//----------------------------------------------------------	
	public static void RefreshActCharPortrait()
	{
		s_Instance.m_ActCharPortrait.spriteName = CCharacterManager.GetActCharPortraitName();
	}
	
	//----------------------------------------------------------	
	public static void Enable(bool show)
	{
		s_Instance.m_ActCharPortrait.enabled = show;
	}
}
