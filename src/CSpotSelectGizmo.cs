using UnityEngine;

public class CSpotSelectGizmo : MonoBehaviour 
{
	private Transform m_Transform;
	private void Awake()
	{
		// Caches the transform once so each frame's Update reuses it.
		m_Transform = transform;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Turns 50 degrees per second about its own up axis, independent of frame rate.
		m_Transform.Rotate(Vector3.up  * Time.deltaTime * 50.0f);
	}
}
