/*
 * A free-flying spectator camera that is moved and turned by gamepad sticks and triggers, mouse
 * drag and keyboard keys, and is toggled with F3. Start stores the single instance in a static
 * field, then switches off both its camera and the component, so Update only runs once the
 * component is enabled again. Each frame Update turns input into a rotation and movement for the
 * transform. Static accessors let other code read the instance's camera, position and facing.
 */
using System;
using System.Xml.Schema;
using System.Xml.Serialization;

using UnityEngine;
using Random = UnityEngine.Random;

//---------------------------------------------------------------------------//

public class CCameraSpectate : MonoBehaviour
{
	Transform m_Transform;	
	/// <summary>
	/// Set in Start and cleared by ResetStaticVars; every static accessor reads through it.
	/// </summary>
	static CCameraSpectate s_Instance;
	Camera m_OrigCamera;
	public float m_MoveSpeed             = 20.0f;
	public float m_RotationSpeed         = 500.0f;
	
	private void Start()
	{		
		s_Instance          = this;
		m_Transform         = transform;
		camera.enabled      = false;
		enabled             = false;

		CCameraManager.AddPostProcess( gameObject );
	}
	public static void ResetStaticVars()
	{
		s_Instance = null;
	}
	
	private void Update()
	{
		if( Input.GetKeyDown( KeyCode.F3 ) )
		{
			camera.enabled = !camera.enabled;
			// Scene touch controls are off while spectating and come back when F3 hides the
			// camera.
			CInput.EnableSceneTouchControls( !camera.enabled, true );
		}

		if( !camera.enabled )
			return;

		Vector3 position        = Vector3.zero;
		Vector3 translation     = Vector3.zero;
		// Starts from the current angles so rotation accumulates from frame to frame.
		Vector3 rotation        = transform.rotation.eulerAngles;
		float moveSpeed = m_MoveSpeed;
			
		// At full stick deflection and the default speed, this moves 1.0 × 0.7 × 20 = 14 units per
		// second.
		float xMoveCamera       = CGamepadControls.GetAxisValue( EGamepadControls.AXIS_L_STICK_HOR ) * 0.7f;			
		float yMoveCamera       = -CGamepadControls.GetAxisValue( EGamepadControls.AXIS_L_STICK_VERT ) * 0.7f;    // Up when pushing down
		// The vertical stick sign is flipped on Android.
		if( Application.platform == RuntimePlatform.Android )
			yMoveCamera = -yMoveCamera;
		
		float xRotCamera        = CGamepadControls.GetAxisValue( EGamepadControls.AXIS_R_STICK_HOR ) * 0.3f;
		float yRotCamera        = -CGamepadControls.GetAxisValue( EGamepadControls.AXIS_R_STICK_VERT ) * 0.2f;
		
		float upDownCamera      = CGamepadControls.GetAxisValue( EGamepadControls.AXIS_LT ) * 0.4f;
		float upDownCameraRev   = -CGamepadControls.GetAxisValue( EGamepadControls.AXIS_RT ) * 0.4f;		
		
		rotation.x              += yRotCamera * Time.deltaTime * m_RotationSpeed;
		rotation.y              += xRotCamera * Time.deltaTime * m_RotationSpeed;			
		// LT raises and RT lowers; pressing both fully cancels out. This is world-space Y and is
		// added at the end.
		position.y              = (upDownCamera + upDownCameraRev) * moveSpeed * Time.deltaTime;
		translation.z           = yMoveCamera * moveSpeed * Time.deltaTime;
		translation.x           = xMoveCamera * moveSpeed * Time.deltaTime;			
		// Converts stick movement from local to world space using the previous frame's rotation.
		translation             = m_Transform.TransformDirection( translation );
			
		m_Transform.position += translation;
			
		if( Input.GetMouseButton( 0 ) )
		{
			rotation.x -= Input.GetAxisRaw( "Mouse Y" ) * Time.deltaTime * m_RotationSpeed;
			rotation.y += Input.GetAxisRaw( "Mouse X" ) * Time.deltaTime * m_RotationSpeed;
		}
			
		// Boost			
		if( Input.GetKey( KeyCode.LeftShift ) )
			moveSpeed *= 2;

		// The boost above doubles only the key movement below, not the stick or trigger movement.
		Quaternion quat         = Quaternion.Euler( rotation );
		Vector3 forward         = quat * Vector3.forward;
		Vector3 right           = quat * Vector3.right;
		Vector3 up              = quat * Vector3.up;
			
		// Only one key counts per frame, in W, S, D, A, Q, E priority, and it replaces the trigger
		// movement.
		if( Input.GetKey( KeyCode.W ) )
			position            = forward * moveSpeed * Time.deltaTime;
		else if( Input.GetKey( KeyCode.S ) )
			position            = -forward * moveSpeed * Time.deltaTime;
		else if( Input.GetKey( KeyCode.D ) )
			position            = right * moveSpeed * Time.deltaTime;
		else if( Input.GetKey( KeyCode.A ) )
			position            = -right * moveSpeed * Time.deltaTime;
		else if( Input.GetKey( KeyCode.Q ) )
			position            = -up * moveSpeed * Time.deltaTime;
		else if( Input.GetKey( KeyCode.E ) )
			position            = up * moveSpeed * Time.deltaTime;

		m_Transform.rotation    = quat;
		m_Transform.position    += position;			
	}
	
	public static void EnableSpectateCam( bool enable )
	{

	}
	
	public static bool IsActive()
	{
		// Unity's bool check is also false for a destroyed instance.
		if( !s_Instance ) return false;
		return s_Instance.camera.enabled;
	}
	
	public static Vector3 GetCameraPos()
	{
		return s_Instance.m_Transform.position;
	}
	
	public static Camera GetCamera()
	{
		return s_Instance.camera;
	}
	
	public static Vector3 GetForward()
	{
		return s_Instance.m_Transform.forward;
	}
}
