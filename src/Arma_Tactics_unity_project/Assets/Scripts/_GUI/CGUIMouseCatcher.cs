using UnityEngine;


/// <summary>
/// Component with two private flags, both starting false.
/// </summary>
public class CGUIMouseCatcher : MonoBehaviour 
{
	bool	m_ProcessExtMouseTouches = false;
	bool	m_DoSingleFrameUpdate = false;
}
