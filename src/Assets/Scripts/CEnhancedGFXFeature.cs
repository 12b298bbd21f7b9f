using System;
using System.Collections.Generic;
using UnityEngine;

// !!! 
// NOTE : 
// if childs of a GO that has an instance of this component are disabled manually during Awake()!, 
// they will never be enabled because this component will disable the whole GO in its Awake() once its state has been set there.
// If you really need the child to be disabled, you need to delay the disabling with half a sec in the editor...
//
public class CEnhancedGFXFeature : MonoBehaviour
{
	// if yes, this gameObject would ONLY be visible when running the simple gfx mode
	public bool m_IsSimpleGFXFeature;
	
	
	private bool m_InitialState;
	
	
	private static List<CEnhancedGFXFeature> s_Objects = new List<CEnhancedGFXFeature>();
	
	void Awake()
	{
		// Captured before the SetActive below; RefreshObjects only ever toggles objects that were
		// active in the hierarchy here.
		m_InitialState = gameObject.activeInHierarchy;
		// Starts in the simple-mode state, so enhanced-only features stay hidden until
		// RefreshObjects runs.
		gameObject.SetActive( m_IsSimpleGFXFeature );
		s_Objects.Add( this );
		
		if( Application.isEditor )
		{
			CEnhancedGFXFeature[] test = gameObject.GetComponents<CEnhancedGFXFeature>();
			if( test.Length > 1 )
			{
				Debug.LogError( "More than one component of type : CEnhancedGFXFeature " + gameObject.name );
			}
		}
	}
	
	void OnDestroy()
	{
		// Keeps RefreshObjects from reaching destroyed components.
		s_Objects.Remove( this );
	}
	
	
	
	public static void ClearList()
	{
		s_Objects.Clear();
	}
	
	
	
	public static void RefreshObjects()
	{
		bool isEnhGfxModeEnabled = CLevelInit.IsEnhGFXModeEnabled();
		
		for( int i = 0; i < s_Objects.Count; ++i )
		{
			CEnhancedGFXFeature it = s_Objects[i];
			if( it.m_InitialState == true )
			{
				if( it.m_IsSimpleGFXFeature == true )
				{
					it.gameObject.SetActive( isEnhGfxModeEnabled == false );
				}
				else
				{
					it.gameObject.SetActive( isEnhGfxModeEnabled != false );
					// Leaving enhanced mode also drops the now-inactive object from the map
					// camera's hidden set.
					if( !isEnhGfxModeEnabled && CCameraManager.s_ObjectsHiddenFromMapCam.Contains( it.gameObject ) )
					{
						CCameraManager.s_ObjectsHiddenFromMapCam.Remove( it.gameObject );
					}
				}
			}
		}
	}
}
