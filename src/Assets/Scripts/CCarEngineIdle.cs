using UnityEngine;

public class CCarEngineIdle : MonoBehaviour
{
	Vector3 m_BasePos;
	Transform m_Transform;
	
	public float test2;
	public float test;
	// Use this for initialization
	void Start ()
	{
		m_Transform = transform;
		m_BasePos = m_Transform.localPosition;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Rebuilt from m_BasePos each frame, so the bob never accumulates drift.
		m_Transform.localPosition = m_BasePos + (Vector3.up * (Mathf.Sin( Time.time * test2 ) * test) * Time.deltaTime );
	}
}
