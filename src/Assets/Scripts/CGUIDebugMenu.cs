/*
 * Static calls reach the instance stored in Start, so they need Start to have run; they flip a
 * flag and show or hide the assigned panel.
 */
using UnityEngine;

public class CGUIDebugMenu : MonoBehaviour {

	private static CGUIDebugMenu s_Instance;

	public GameObject m_DebugMenuPanel;
	private bool m_DebugMenuActive = false;


	// Use this for initialization
	void Start () {
		s_Instance = this;
	}

	public static void ResetStaticVars()
	{
		s_Instance = null;
	}

	public static void ShowDebugMenu ()
	{
		s_Instance.m_DebugMenuActive = !s_Instance.m_DebugMenuActive;
	}

	public static void ShowDebugMenuPanel( bool show )
	{
		s_Instance.m_DebugMenuPanel.SetActive( show ); 
	}
		
}
