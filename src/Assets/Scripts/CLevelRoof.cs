/*
 * Shows or hides all registered roofs together; each roof adds itself in Awake, removes itself in
 * OnDestroy, and a shared flag tracks visibility.
 */
using UnityEngine;
using System.Collections.Generic;

public class CLevelRoof : MonoBehaviour
{
	static bool s_RoofsVisible = true;
	static List<GameObject> s_LvlRoofs = new List<GameObject>();

	void Awake()
	{
		s_LvlRoofs.Add( gameObject );
	}

	void OnDestroy()
	{
		s_LvlRoofs.Remove( gameObject );
		s_RoofsVisible = true;
	}

	public static void ToggleLevelRoofs()
	{
		ShowLevelRoofs( !s_RoofsVisible );
	}

	public static void ShowLevelRoofs( bool show )
	{
		Debug.Log( "ShowLevelRoofs " + show );
		s_RoofsVisible = show;
		foreach( GameObject roof in s_LvlRoofs )
		{
			// Roofs for which CCharacter.IsGOHiddenByAnyChar returns true keep their current
			// active state, though the flag still changes.
			if ( !CCharacter.IsGOHiddenByAnyChar( roof, null ) )
			{
				roof.SetActive( show );
			}
		}
	}

	public static bool LevelRoofsAreVisible()
	{
		return s_RoofsVisible;
	}

}
