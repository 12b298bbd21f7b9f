/*
 * Debug camera that starts disabled, toggles with the O key and, while keys are held, slides along
 * world axes at m_MoveSpeed units per second.
 */
using UnityEngine;

public class CCameraOverhead : MonoBehaviour {
	
	Transform _oTransform;
	public float m_MoveSpeed = 5.0f;
	void Start () {
		_oTransform = transform;
		camera.enabled = false;
	}
	
	void Update () {	
		Vector3 translate = Vector3.zero;	
		
		//camera rig
		if (Input.GetKeyDown(KeyCode.O))
		{
			camera.enabled =! camera.enabled;
		}		
		
		//camera controls
		if (Input.GetKey (KeyCode.UpArrow))
		{
			// Up/Down drive world x, PageUp/PageDown y and Left/Right z; because of the else-if,
			// Up wins over Down when both are held. With the default speed of 5 and a 0.02 s
			// frame, each step is 0.1.
			translate[0]+=m_MoveSpeed*Time.deltaTime;
		}
		else if (Input.GetKey(KeyCode.DownArrow))
		{
			translate[0]-= m_MoveSpeed*Time.deltaTime;
		}		
		if (Input.GetKey (KeyCode.PageUp))
		{
			translate[1]+=m_MoveSpeed*Time.deltaTime;
		}
		else if (Input.GetKey(KeyCode.PageDown))
		{
			translate[1]-=m_MoveSpeed*Time.deltaTime;
		}		
		if (Input.GetKey (KeyCode.LeftArrow))
		{
			translate[2]+=m_MoveSpeed*Time.deltaTime;
		}	
		else if (Input.GetKey(KeyCode.RightArrow))
		{
			translate[2]-=m_MoveSpeed*Time.deltaTime;
		}
		if (translate != Vector3.zero)
		{
			_oTransform.position+= translate;
		}
	}
}
