/*
 * Collects the action cameras placed under this object by child name and picks one for a
 * character's shoot or run action. A shoot request uses cover-specific cameras while the character
 * is in a cover envelope. Otherwise it tries the right shoulder camera and then the left, taking
 * the stand or crouch variant from the movement component. Any camera whose view to the target is
 * blocked by a sphere cast is rejected, and null means no camera fits. Awake disables the
 * shoulder, corner and obstacle cameras, and Start deactivates the whole object.
 */
using UnityEngine;

public class CCharActionCameras : MonoBehaviour
{
	Camera	m_ShootLeftShoulderCamera;
	Camera	m_ShootRightShoulderCamera;

	Camera	m_ShootLeftShoulderStandCamera;
	Camera	m_ShootRightShoulderStandCamera;

	Camera	m_ShootAroundCornerLeftCamera;
	Camera	m_ShootAroundCornerRightCamera;

	Camera	m_ShootOverObstacleLeftCamera;
	Camera	m_ShootOverObstacleRightCamera;

	Camera	m_RunCamera;

	CCharacter		m_Character;

	void Awake()
	{
		m_ShootLeftShoulderCamera  = transform.FindChild( "ShootLeftShoulderCamera"  ).camera;
		m_ShootRightShoulderCamera = transform.FindChild( "ShootRightShoulderCamera" ).camera;

		m_ShootLeftShoulderStandCamera  = transform.FindChild( "ShootLeftShoulderStandCamera"  ).camera;
		m_ShootRightShoulderStandCamera = transform.FindChild( "ShootRightShoulderStandCamera" ).camera;

		m_ShootAroundCornerLeftCamera  = transform.FindChild( "ShootAroundCornerLeft"  ).camera;
		m_ShootAroundCornerRightCamera = transform.FindChild( "ShootAroundCornerRight" ).camera;

		m_ShootOverObstacleLeftCamera  = transform.FindChild( "ShootOverObstacleLeft"  ).camera;
		m_ShootOverObstacleRightCamera = transform.FindChild( "ShootOverObstacleRight" ).camera;

		// The run camera sits one level below a pivot. The next line re-parents that pivot under
		// the Hips/Spine bone found beside this object, so the pivot moves with the spine.
		m_RunCamera = transform.FindChild( "RunCameraPivot" ).FindChild( "RunCamera" ).camera;

		// HACK to fix broken camera hierarchy from 3Ds Max export
		m_RunCamera.transform.parent.parent = transform.parent.FindChild( "Hips" ).FindChild( "Spine" );

		m_ShootLeftShoulderCamera.enabled  = false;
		m_ShootRightShoulderCamera.enabled = false;

		m_ShootLeftShoulderStandCamera.enabled  = false;
		m_ShootRightShoulderStandCamera.enabled = false;

		m_ShootAroundCornerLeftCamera.enabled  = false;
		m_ShootAroundCornerRightCamera.enabled = false;

		m_ShootOverObstacleLeftCamera.enabled  = false;
		m_ShootOverObstacleRightCamera.enabled = false;
	}

	void Start()
	{
		// Start runs after every Awake, so the cameras are already cached when the object
		// deactivates itself here.
		m_Character = transform.parent.gameObject.GetComponent<CCharacter>();

		gameObject.SetActive( false );
	}

	void Update()
	{
	}

	/// <summary>
	/// Only SHOOT and RUN are handled; any other type returns null.
	/// </summary>
	public Camera ChooseCameraByActionType( EActionCameraType actionCameraType, Vector3 targetPos, string param )
	{
		switch( actionCameraType )
		{
		case EActionCameraType.SHOOT:		return ChooseShootCamera( targetPos, param );
		case EActionCameraType.RUN:			return m_RunCamera;
		}

		return null;
	}

	Camera ChooseShootCamera( Vector3 targetPos, string param )
	{
		Vector3 toTragetVec;
		CCoverEnvelope coverEnv = m_Character.GetMovementComponent().GetCurrCoverEnv();
		// The params NormalStand and NormalDuck bypass the cover cameras even in cover. Any other
		// param while in cover returns either a clear cover camera or null, never a shoulder
		// camera.
		if( coverEnv && param != "NormalStand" && param != "NormalDuck" ) // choose camera based on current cover envelope
		{
			Camera cover_enc_cam = ChooseShootCameraByCoverEnvelope( coverEnv, param );
			if( cover_enc_cam )
			{
				toTragetVec = targetPos - cover_enc_cam.transform.position;
				// The 0.2-radius cast runs from the camera toward the target for exactly the
				// distance between them. A true result rejects the camera.
				if( ! CTools.SphereCast( cover_enc_cam.transform.position, 0.2f, toTragetVec, toTragetVec.magnitude, 2u ) )
				{
					return cover_enc_cam;
				}
			}

			return null;
		}

			Camera shootLeftShoulder, shootRightShoulder;
			// GetCamera picks the stand or crouch variant itself from IsStanding.
			if( m_Character.GetMovementComponent().IsStanding() )
			{
				shootLeftShoulder = GetCamera( EActionCamera.SHOOT_LEFT_SHOULDER );
				shootRightShoulder = GetCamera( EActionCamera.SHOOT_RIGHT_SHOULDER );
			}
			else
			{
				shootLeftShoulder = GetCamera( EActionCamera.SHOOT_LEFT_SHOULDER );
				shootRightShoulder = GetCamera( EActionCamera.SHOOT_RIGHT_SHOULDER );
			}


			// try front shoulder camera
			toTragetVec = targetPos - shootRightShoulder.transform.position;
			// The right shoulder camera is tried before the left one.
			if( ! CTools.SphereCast( shootRightShoulder.transform.position, 0.2f, toTragetVec, toTragetVec.magnitude, 2u ) )
			{
				return shootRightShoulder;
			}
	
			// try back shoulder camera
			toTragetVec = targetPos - shootLeftShoulder.transform.position;
			if( ! CTools.SphereCast( shootLeftShoulder.transform.position, 0.2f, toTragetVec, toTragetVec.magnitude, 2u ) )
			{
				return shootLeftShoulder;
			}
		
		return null;
	}

	/// <summary>
	/// Corner stand envelopes map straight to a corner camera whatever the param. Duck envelopes
	/// need the param OverObstacleLeft or OverObstacleRight; every other combination returns null.
	/// </summary>
	Camera ChooseShootCameraByCoverEnvelope( CCoverEnvelope coverEnv, string param )
	{
		ECoverEnvelopeType	envType = coverEnv.GetEnvelopeType();
		switch( envType )
		{
		case ECoverEnvelopeType.CET_LEFTCORNER_STAND:		return m_ShootAroundCornerLeftCamera;
		case ECoverEnvelopeType.CET_RIGHTCORNER_STAND:		return m_ShootAroundCornerRightCamera;

		case ECoverEnvelopeType.CET_LEFTCORNER_DUCK:
		case ECoverEnvelopeType.CET_RIGHTCORNER_DUCK:
		case ECoverEnvelopeType.CET_MIDDLE_DUCK:
			switch( param )
			{
			case "OverObstacleLeft":	return m_ShootOverObstacleLeftCamera;
			case "OverObstacleRight":	return m_ShootOverObstacleRightCamera;
			}
			break;
		}

		return null;
	}

	Camera GetCamera( EActionCamera type )
	{
		bool standing = m_Character.GetMovementComponent().IsStanding();

		switch( type )
		{
		// A standing character gets the Stand variant and a crouching one the plain shoulder
		// camera.
		case EActionCamera.SHOOT_LEFT_SHOULDER:		return standing ? m_ShootLeftShoulderStandCamera	: m_ShootLeftShoulderCamera;
		case EActionCamera.SHOOT_RIGHT_SHOULDER:	return standing ? m_ShootRightShoulderStandCamera   : m_ShootRightShoulderCamera;
		}

		return null;
	}
}
