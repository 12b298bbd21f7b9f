using System.Collections;
using System.Collections.Generic;
using UnityEngine;

///-----------------------------------------------------------------------
/// Class:          CCameraStrategy
/// Description:    PC-like camera for strategy mode in jagged alliance style
///-----------------------------------------------------------------------
public class CCameraStrategy : MonoBehaviour
{
    public enum ECameraType
    {
        NONE = 0,
        BASIC,
        ENHANCED
    }

    public enum EInitialCameraRot
    {
        DEG_65 = 65,
        DEG_155 = 155,
        DEG_245 = 245,
        DEG_335 = 335
    }

	// Touch
	const int TOUCHDELTABUFFER_MAXITEMS = 60;
	const float TOUCHDELTABUFFER_MAXTIME = 0.15f;
	const float TOUCH_MAX_DELTA_TIME = 0.05f;
	
	// 
	const float c_CollisionCheckTimeDelayBasic 			= 0.25f;	//!< in intervals in seconds
	const float c_CollisionCheckTimeDelayShort 			= 0.1f;		//!< in intervals in seconds
	const float c_DistanceFriction 						= 5f;		//!< distance in which the camera starts slowing down when nearing a position
	const float c_RotationTime 							= 0.5f;		//!< time in seconds for one rotation
	
	// camera movement
	const float c_MoveSpeedShortDistance				= 5f;
	const float c_MoveSpeedMiddleDistance				= 10f;
	const float c_MoveSpeedLongDistance					= 30f;
	
	// camera zoom
	const float c_ZoomBetweenTwoPointsMinDistance		= 3f;
	const float c_ZoomBetweenTwoPointsMaxDistance		= 15f;
	const float c_PointScreenDistMinY					= 4f;		//!< marks when the camera should zoom out - default: 4, even lower = switching more often
	const float c_PointScreenDistMaxY					= 10f;		//!< marks when the camera should zoom in - default: 10
	const float c_MoveBetweenPointsOffset				= 3f;		//!< by how much the center point between two other is pushed forward(to enhance the shooters visibility - default: 3
	const float c_MinDistBetweenPointsOutdoor			= 15f;
	const float c_MinDistBetweenPointsIndoor			= 5f;
	const float c_PinchReturnNormalSpeed				= 20f;
	const float c_PinchReturnSlowSpeed					= 2.5f;
	
	// action camera
	const float c_ActionShakeAmplitudeX					= 0.02f;
	const float c_ActionShakeAmplitudeY					= 0.02f;
	const float c_ActionShakePeriodX					= 4.0f;
	const float c_ActionShakePeriodY					= 3.0f;
	const float c_InterpolateToActCamTime				= 1.0f;
	const float c_InterpolateFromActCamTime				= 1.0f;
	const float c_SwitchModeTime						= 0.5f;
	
	// rotations
	private static float[]	s_RotationIndents;
	
	private bool  	m_DynamicRotation 		= false;
	
	// fingers
	private int 	m_TouchDeltaBufferCtr 	= 0;
	private int 	m_TouchDeltaBufferCtr_Last = 0;
	private Vector2 m_TouchDeltaCtr			= Vector2.zero;
	private Vector2[] m_TouchBuffer_Pos   	= new Vector2[TOUCHDELTABUFFER_MAXITEMS];
	private float   m_TouchTimeCtr        	= 0;
	private float[] m_TouchBuffer_Time    	= new float[TOUCHDELTABUFFER_MAXITEMS];
	private float   m_LastDeltaAngle 		= 0f;

		
	private float m_MinFOV					= 30.0f;
	private float m_MaxFOV					= 45.0f;
	private float m_MaxFOVHigh				= 50.0f;
	private float m_MaxZoomDistance			= 3.0f;
	private float m_MaxZoomDistanceLow		= 3.0f;
	private float m_MaxZoomDistanceHigh		= 13.0f;
	public Vector3 m_PositionFromPivot;
	public Vector3 m_PositionFromPivotIndoor;
	public Vector2 m_CameraDragFactor     	= new Vector2(0.2f, 0.2f);
	public float m_CameraZoomFactor     	= 2.0f;
	
	// collision layers
	private bool m_IgnoreAllCamCollisions 	= false;
	private bool m_ForceIndoorCamMode 		= false;
			
	// cameras
	private AudioListener m_Listener;		
	private Camera m_CameraBasic = null;
	private Camera m_CameraEnh   = null;
	private Camera	m_Camera	 = null;
	private Transform m_Transform;					//!< may be deprecated...
	private Camera m_GhostCamera = null;			//!< may be deprecated...
	
	private Vector3 m_PivotPosition 		= Vector3.zero;
	private float 	m_PivotRotation     	= 0.0f;
	
	private ECameraType m_CameraObjType;
	private ECameraStrategyMode m_CameraMode;
	private bool 	m_SwitchCameraMode 		= false;
	
	// movement
	private bool  	m_Moving 				= false;
	
    // zoom
    private bool    m_Interpolating         = false;
	private float 	m_DesiredFOV          	= 0.0f;
    private float   m_DesiredDeltaFOV       = 0.0f;
    private float   m_LastFOV               = 0.0f;
    private bool    m_ReturnToLastFOV       = false;
    private bool    m_PinchReturn           = false;
    private float   m_PinchReturnSpeed      = c_PinchReturnNormalSpeed;
	private bool    m_ZoomUpdate            = false;
	
	// linking
	private GameObject m_PivotLinkedTo		= null;
	private Vector3 m_LinkedToLastPos		= Vector3.zero;
	
	private Vector3 m_ScreenCenterPos       	= Vector3.zero;
	private float m_EllipseHalfAxisX        	= 0.0f;
	private float m_EllipseHalfAxisY        	= 0.0f;
	
	// action camera
	private bool  	m_InActionCamera      	= false;
	private bool  	m_DoCameraShake     	= false;
	private Vector3 m_BeforeActionCameraPosition;
	private Quaternion m_BeforeActionCameraRotation;
	private float 	m_BeforeActionCameraFOV = 0.0f;
	private Vector3 m_ActionShakeBasePosition;		// may be deprecated...
	
	// collisions
	private	bool 	c_CamRotInverted		= false;
	private float 	m_CollistionCheckLastTime			= 0f;
	private Vector3 m_LastPivotClampPosTested;
	private Vector3 m_LastCamClampPosTested;
	private List<RaycastHit> m_CollisionHits			= new List<RaycastHit>();
	private List<CCharacter> m_CharsInCollision 		= new List<CCharacter>();
	
	private List<CCameraCollider> m_ActiveCollisions	= new List<CCameraCollider>();
	private List<CCharacter> m_ActiveCharsCollisions 	= new List<CCharacter>();
	private List<CCharacter> m_IgnoreCharsCollisions	= new List<CCharacter>();
	
    ///////////////////////////////////////////////////////////////////
    // Function:   	 static constructor
    // Description:  initialize static data
	// Returns:      void
    ///////////////////////////////////////////////////////////////////
	static CCameraStrategy()
	{
		s_RotationIndents = new float[4];
		int iCtr = 0;
		// Enum.GetValues returns members sorted by value, so the array is always ascending: 65,
		// 155, 245, 335. The array size of 4 must match the member count of EInitialCameraRot.
		foreach (EInitialCameraRot deg in System.Enum.GetValues(typeof(EInitialCameraRot)))
		{
			s_RotationIndents[iCtr] = (int)deg;
			iCtr++;
		}
	}
    
    ///////////////////////////////////////////////////////////////////
    // Function:   	 Awake
    // Description:  create all stuff for our custom camera
	// Returns:      void
    ///////////////////////////////////////////////////////////////////
	private void Awake()
	{	
        // On non-playable levels everything below stays unset, including m_Camera.
        if (!CLevelInit.IsPlayableLvl())
        {
            return;
        }

		// go higher on desktop platforms
		if (Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer)
		{
			// m_MaxZoomDistance set here is replaced again by UpdateMaxZoomDist inside InitCam, so
			// only m_MaxFOV is kept from this branch.
			m_MaxFOV = m_MaxFOVHigh;
			m_MaxZoomDistance = m_MaxZoomDistanceHigh;
		}
		
		// init the pivot
		CLevelInit levelInit = GameObject.Find("_GeneralManager").GetComponent<CLevelInit>();
		m_PivotRotation = (int)levelInit.m_StrategyCameraInitialRotation;
		transform.Rotate(Vector3.up, m_PivotRotation, Space.Self);
		
		// references
		m_CameraBasic	= transform.Find("Camera").camera;
		m_CameraBasic.gameObject.SetActive(false);
		m_CameraEnh		= transform.Find("CameraEnh").camera;
		m_CameraEnh.gameObject.SetActive(false);
		
		// Must be found before SetCameraObjType, because InitCam reparents the ghost camera under
		// the active camera.
		m_GhostCamera	= transform.Find("GhostOverlayCamera").camera;
		
		// default camera
		SetCameraObjType(ECameraType.BASIC);
		
		m_LastFOV = m_Camera.fieldOfView;
		
		// basic stuff we need
		float fPos = (m_Camera.fieldOfView - m_MinFOV)/(m_MaxFOV - m_MinFOV) * m_MaxZoomDistance;
		// FOV and camera distance are tied by one linear mapping used throughout this class. On
		// desktop (FOV range 30–50, distance 13), FOV 40 means (40 - 30) / 20 * 13 = 6.5 units
		// back from the pivot.
		m_Camera.transform.Translate(fPos * Vector3.back, Space.Self);
		
		m_ScreenCenterPos = new Vector3(m_Camera.camera.pixelWidth / 2.0f, m_Camera.camera.pixelHeight / 2.0f, 0.0f);
		// The centre ellipse spans 80% of each half-screen. On a 1920×1080 screen the half-axes
		// are 768 and 432 pixels.
		m_EllipseHalfAxisX = m_Camera.camera.pixelWidth / 2.0f * 0.8f;
		m_EllipseHalfAxisY = m_Camera.camera.pixelHeight / 2.0f * 0.8f;
		
		m_PivotPosition = this.transform.position;
		
		// default mode should be set by level setup automatically (so that the doors visiblity calculations work in the first frame)
		m_CameraMode = ECameraStrategyMode.OUTDOOR;
		
		// camera angle relies on camera rotation which isnt initialized correctly here
		Transform listener = this.transform.Find("AudioListener");
		listener.rotation  = m_CameraBasic.transform.rotation;
	}

    ///////////////////////////////////////////////////////////////////

    // Swaps the active camera at runtime.
    // cameraBasic will be used by default
    private void InitCam(Camera cam)
    {
        Vector3 cameraLocalPosition = Vector3.zero;
        Quaternion cameraLocalRotation = Quaternion.identity;
        Vector3 ghostCameraLocalPosition = Vector3.zero;
        Quaternion ghostCameraLocalRotation = Quaternion.identity;
        float fov = 0f;
        
        // Init local transforms
        bool camAlreadyInitialized = m_Camera != null;
        if(camAlreadyInitialized)
        {
            fov = m_Camera.fieldOfView;

            cameraLocalPosition = m_Camera.transform.localPosition;
            cameraLocalRotation = m_Camera.transform.localRotation;
            ghostCameraLocalPosition = m_GhostCamera.transform.localPosition;
            ghostCameraLocalRotation = m_GhostCamera.transform.localRotation;
    
            // Local transforms and FOV are read before the old camera is deactivated and copied
            // onto the new one, so a swap keeps zoom and view.
            m_Camera.gameObject.SetActive(false);
        }
        
        // The zoom distance is refreshed before the new camera takes over, so the restored FOV and
        // position map with the current limits.
        UpdateMaxZoomDist();
        
        cam.gameObject.SetActive(true);
        
        m_Camera = cam;
        m_Camera.enabled = true;
        
        StoreListener();
        
        m_Transform = m_Camera.transform;

        if (camAlreadyInitialized)
        {
            // If the camera was already initialized - restore the local transforms
            m_Camera.transform.localPosition = cameraLocalPosition;
            m_Camera.transform.localRotation = cameraLocalRotation;
            m_Camera.fieldOfView = fov;
            
            m_GhostCamera.transform.parent = m_Camera.transform;
            m_GhostCamera.transform.localPosition = ghostCameraLocalPosition;
            m_GhostCamera.transform.localRotation = ghostCameraLocalRotation;
            m_GhostCamera.fieldOfView = fov;
        }
        else
        {
            // If the camera was NOT already initialized - NOW should be the moment to do so
            // We need some proper local transform after the initialization of the camera
            m_Camera.transform.localPosition = m_PositionFromPivot;
            m_Camera.transform.LookAt(transform);
            
            m_GhostCamera.transform.parent = m_Camera.transform;
            m_GhostCamera.transform.localPosition = Vector3.zero;
            m_GhostCamera.transform.localRotation = Quaternion.identity;
        }
        
        // refresh ghost overlay
        m_GhostCamera.enabled = false;
        // Toggling enabled forces the ghost overlay to pick up its new parent and FOV.
        m_GhostCamera.enabled = true;
    }

    ///////////////////////////////////////////////////////////////////

    // Update is called once per frame
	private void Update()
	{
		if (m_DynamicRotation)
		{
			// Exponential decay: at 60 fps about 83% of the speed remains each frame. From 3
			// degrees per frame it takes about 19 frames to fall below the 0.1 cutoff.
			m_LastDeltaAngle -= m_LastDeltaAngle * CRealtimeTiming.realTimeDelta * 10f;			// used to slow down the rotation
			m_PivotRotation += m_LastDeltaAngle;
			
			// The cutoff is 0.1 degrees per frame.
			if (Mathf.Abs(m_LastDeltaAngle) < c_CollisionCheckTimeDelayShort)
			{ m_DynamicRotation = false; }
		}
		
		// Order matters: linking moves the pivot first, then ClampPivotPos pushes it out of walls,
		// and only then is it written to the transform.
		UpdateLinking();
		
		ClampPivotPos();
		transform.position = m_PivotPosition;
		// The pivot rotation is rebuilt from yaw alone every frame. m_PivotRotation may grow past
		// 360 without harm.
		transform.rotation = Quaternion.Euler(m_PivotRotation * Vector3.up);
		
		// actionCam evades all this
		if (m_InActionCamera == false)
		{
			AddZoomUpdate();
			UpdatePinchPosition();
		}
		else
		{
            if (m_DoCameraShake)
            {
    			m_Camera.transform.position = m_ActionShakeBasePosition +
    				new Vector3(c_ActionShakeAmplitudeX * Mathf.Sin(2 * Mathf.PI * Time.time/c_ActionShakePeriodX),
    							c_ActionShakeAmplitudeY * Mathf.Sin(2 * Mathf.PI * Time.time/c_ActionShakePeriodY),
    							0.0f);
            }
		}
		
		// Runs after zoom and pinch updates so the collision pull-in uses this frame's
		// FOV-dependent distance.
		ClampCameraPos();
		
		// LookAt comes after ClampCameraPos so the camera faces the pivot from its final position.
		if (m_InActionCamera == false)
		{ m_Camera.transform.LookAt(transform); }
		
		// needs to be adapted to active cam (also ortho)
		m_GhostCamera.fieldOfView = m_Camera.fieldOfView;
	}

    ///////////////////////////////////////////////////////////////////

    void LateUpdate()
    {
        if ( ! CLevelInit.IsLevelReadyToRun() ) return;

        // Collision checks run in LateUpdate, after all of this frame's camera and character
        // movement.
        CheckForCollisions();
    }

    ///////////////////////////////////////////////////////////////////

    public void EnableDoF(bool enable)
    {
        DepthOfFieldScatter dofPostProcessScatter = m_Camera.GetComponent<DepthOfFieldScatter>();

        // So far the scatter is the only dynamically added postprocess effect, so we simply enable/disable it.
        if (dofPostProcessScatter)
        {
            dofPostProcessScatter.enabled = enable;
        }
    }

    ///////////////////////////////////////////////////////////////////

    public Camera GetCameraComponent()
	{ return m_Camera; }

    ///////////////////////////////////////////////////////////////////

    public Vector3 GetCameraPos()
	{ return m_Transform.position; }

    ///////////////////////////////////////////////////////////////////

    public Quaternion GetCameraRot()
	{ return m_Transform.rotation; }

    ///////////////////////////////////////////////////////////////////

    public void SetEnabled(bool state)
    { m_Camera.enabled = state; }

    ///////////////////////////////////////////////////////////////////

    public Vector3 GetForward()
	{ return m_Camera.transform.forward; }
	
	//-------
	// modes
	
	public void SwitchCameraMode(ECameraStrategyMode mode)
	{
		if (m_CameraMode == mode)
		{ return; }
		
		// stay indoor while the indoor mode is forced
		if (mode == ECameraStrategyMode.OUTDOOR && m_ForceIndoorCamMode)
		{ return; }
		
		// StopCoroutine by name only stops coroutines started by name, so this must stay paired
		// with the string StartCoroutine below.
		StopCoroutine("SwitchCameraModeCoroutine");
		StartCoroutine("SwitchCameraModeCoroutine", mode);
		
		// The mode is stored immediately. GetCameraMode reports the target mode while the
		// transition is still running.
		m_CameraMode = mode;
	}
	
	public ECameraStrategyMode GetCameraMode()
	{ return m_CameraMode; }
	
	public void RefreshGhostCam()
	{
		m_GhostCamera.gameObject.SetActive(false);
		m_GhostCamera.gameObject.SetActive(true);
	}
	
	///////////////////////////////////////////////////////////////////
	
	// Function:   	 RefreshCameraLocalPos
	// Description:  this function determines the position of camera according to the current zoom factor
	// Returns:      void
    ///////////////////////////////////////////////////////////////////
	private void RefreshCameraLocalPos()
	{
		float fDelta = m_Camera.fieldOfView - m_MinFOV;      
	    float fMaxDelta = m_MaxFOV  - m_MinFOV;     
	    float	fDist = fDelta/fMaxDelta * m_MaxZoomDistance ;     
	
		Vector3 newPos = m_PositionFromPivot;
		if (m_CameraMode == ECameraStrategyMode.INDOOR)
		{ newPos = m_PositionFromPivotIndoor; }
		
	    // The zoom distance is added along the direction of the pivot offset. A zero offset vector
	    // normalizes to zero and gets no zoom distance.
	    newPos += newPos.normalized * fDist;
	    m_Camera.transform.localPosition = newPos;
	}
	
    ///////////////////////////////////////////////////////////////////

	IEnumerator SwitchCameraModeCoroutine (ECameraStrategyMode mode)
	{
		float startTime = Time.time;
		
		Vector3 startPos = m_Camera.transform.localPosition;
		Vector3 endPos = m_PositionFromPivotIndoor;
	    // The zoom offset is captured once. FOV changes during the 0.5 s switch are not reflected
	    // until ClampCameraPos runs again afterwards.
	    float zoomDist = (m_Camera.fieldOfView - m_MinFOV)/(m_MaxFOV  - m_MinFOV) * m_MaxZoomDistance;
				
		if (mode == ECameraStrategyMode.OUTDOOR)
		{ endPos = m_PositionFromPivot; }
		
		endPos += endPos.normalized * zoomDist;
		
		// While set, ClampCameraPos returns early so it does not fight this interpolation.
		m_SwitchCameraMode = true;
		float phase;
		do
		{
			phase = Mathf.Clamp01((Time.time - startTime) / c_SwitchModeTime);

            m_Camera.transform.localPosition = startPos +
							 							 	(endPos - startPos) * phase;
															
			m_Camera.transform.LookAt(transform);
			yield return 0;
		}
		while (phase < 1.0f);
		m_SwitchCameraMode = false;
	}
	

	//--------------
	// public movements
	
    ///////////////////////////////////////////////////////////////////
    // Function:   	 SetPivotPos
    // Description:  remember that directly setting pos may conflict with interpolate movement
    // Returns:      void
    ///////////////////////////////////////////////////////////////////
	public void SetPivotPosition(Vector3 pos)
	{
		// Unlike SetPivotPositionDirectly, this also moves the transform at once.
		m_PivotPosition = this.transform.position = pos;
	}

    ///////////////////////////////////////////////////////////////////

	public void LinkPivotTo(GameObject linkTo)
	{
		m_PivotLinkedTo = linkTo;
		// Only the horizontal delta of the linked object is followed, from its position at link
		// time. Passing null unlinks.
		if (linkTo)
		{ m_LinkedToLastPos = linkTo.transform.position; m_LinkedToLastPos.y = 0.0f; }
	}
	
	///////////////////////////////////////////////////////////////////
	
	// Function:   	 Move - between two points - for hand-controls
	// Description:  move the camera according to the dragging delta
	// Returns:      void
    ///////////////////////////////////////////////////////////////////
	public void Move(Vector2 delta)
	{
		if (CControls.draggingInEffect)
		{ StopMoving(); }
		
		// The drag is taken in camera space and then flattened. Because the camera is pitched,
		// vertical drags lose their vertical part and move the pivot less than equal horizontal
		// drags.
		Vector3 factors = new Vector3(delta.x * m_CameraDragFactor.x,
								 		0.0f,
								 		delta.y * m_CameraDragFactor.y);
    
	    // The drag is negated so the scene follows the finger.
	    factors *= -1; // inverted camera drag
	    Vector3 dir = m_Camera.transform.TransformDirection(factors);
	    dir.y = 0.0f;
	    
	    m_PivotPosition += dir;
	}

    ///////////////////////////////////////////////////////////////////

    // Description:  move the camera to the target position
    public void Move(Vector3 targetPos, bool ignoreCollisions)
	{
		if (m_Moving)
		{ StopMoving(); }
		
		m_IgnoreAllCamCollisions = ignoreCollisions;
	    // Started by name so StopMoving can stop it. The coroutine runs up to its first yield
	    // inside this call, so m_Moving is already true on return.
	    StartCoroutine("MoveInterpolation", targetPos);
	
        // When set, FOV returns to m_LastFOV over the same duration as the move.
        if (m_ReturnToLastFOV)
        {
            m_ReturnToLastFOV = false;
            
            Vector3 startPos = m_PivotPosition;
		    float dist = (targetPos - startPos).magnitude;
		    
	        float duration = GetTimeForMove (dist);
	
	        StartCoroutine(ZoomInterpolation(m_LastFOV, duration, true));
        }
	}
	
	public bool IsMoving()
	{ return m_Moving; }
	
	///////////////////////////////////////////////////////////////////
	
	// Description:  move camera to target, including special cases when the target is already near to screen center
    //				  - may be called in a frequent manner, so this is doing all the checks
	public void CenterTo(Vector3 targetPos, bool ignoreCenterTest = false)
	{
		// While already moving, the move is always retargeted so frequent calls keep tracking.
		if (m_Moving)
		{ ignoreCenterTest = true; }
		
		if (ignoreCenterTest || IsPointNearScreenCenter(targetPos) == false)
		{ Move (targetPos, true); }
	}
	
	
	//-----------------
	// complex movements
	
    ///////////////////////////////////////////////////////////////////

    public void FocusOnShootAction(Vector3 shooterPos, Vector3 targetPos)
    {
        float dist = Vector3.Distance(shooterPos, targetPos);
        
        // Modes other than OUTDOOR and INDOOR keep 0 here, so they always use FocusOnTarget.
        float lowestDist = 0.0f;
        switch (m_CameraMode)
        {
            case ECameraStrategyMode.OUTDOOR:
                lowestDist = c_MinDistBetweenPointsOutdoor;
                break;
                
            case ECameraStrategyMode.INDOOR:
                lowestDist = c_MinDistBetweenPointsIndoor;
                break;
        }
        
        // Shooter and target closer than 15 units outdoors or 5 indoors are framed together.
        if (dist < lowestDist)
        {
            MoveBetweenTwoPoints(shooterPos, targetPos);
        }
        else
        {
            FocusOnTarget(targetPos);
        }
    }

    ///////////////////////////////////////////////////////////////////

    private void FocusOnTarget(Vector3 targetPos)
    {
		// want to focus shooter and enemy regarding to their sizes
        // = keep distances to each other on screen the same - zoom etc.
        float cMinTargetFOV = m_MinFOV + 0.3f * (m_MaxFOV - m_MinFOV);
		
        Vector3 startPos = m_PivotPosition;
        float dist = (targetPos - startPos).magnitude;
        float duration = GetTimeForMove (dist);
		
        // dont zoom in
        m_ReturnToLastFOV = false;
        // The flag is cleared before Move so this call does not start the return zoom. It is set
        // afterwards so the next Move restores m_LastFOV.
        Move(targetPos, false);

        // The target FOV is 30% up the range, for example 30 + 0.3 * 20 = 36 on desktop. It only
        // zooms in and never out.
        if (m_LastFOV > cMinTargetFOV)
        {
            StartCoroutine(ZoomInterpolation(cMinTargetFOV, duration, true));
        }

        m_ReturnToLastFOV = true;
    }

    ///////////////////////////////////////////////////////////////////
    
	// Function:   	 MoveBetweenTwoPoints
	// Description:  move the camera to and zoom so the two points are visible on screen
	// Returns:      void
    ///////////////////////////////////////////////////////////////////
    private void MoveBetweenTwoPoints(Vector3 p1, Vector3 p2)
    {
        if (IsPointInViewport(p1, false) && IsPointInViewport(p2, false))
        { return; } // no movement/zoom needed if both already in view
		
		// most-right point should be first = fits better
		if (m_Camera.transform.InverseTransformDirection(p2 - p1).y < 0.0f)
		{
			Vector3 tmp = p1;
			p1 = p2;
			p2 = tmp;
		}
		
		// determine zoom
		float dist = Vector3.Distance (p1, p2);
		
		if (dist > c_ZoomBetweenTwoPointsMaxDistance)
		{ dist = c_ZoomBetweenTwoPointsMaxDistance; }
		if (dist < c_ZoomBetweenTwoPointsMinDistance)
		{ dist = c_ZoomBetweenTwoPointsMinDistance; }
		
		// set a new "desired" FOV that should be as largest as possible so both points
		// would be still clearly visible
		float interpolator = (c_ZoomBetweenTwoPointsMaxDistance - dist)/
							(c_ZoomBetweenTwoPointsMaxDistance - c_ZoomBetweenTwoPointsMinDistance);
		// The FOV may reach 1.1 times the max, which is why ZoomInterpolation is passed the
		// override. On desktop, a distance of 15 gives 30 + (55 - 30) * 1 = 55, distance 3 gives
		// 30, and distance 9 gives 42.5.
		float reqFOV = m_MinFOV + (1.1f * m_MaxFOV - m_MinFOV) * (1.0f - interpolator);
		
		// dist in camera space between the two points
		Vector3 distCameraSpace = p1 - p2;
		Vector3 direction       = distCameraSpace.normalized;
		distCameraSpace			= m_Camera.transform.InverseTransformDirection(distCameraSpace);
		float heightDiff        = Mathf.Abs(distCameraSpace.y);			// view vector currently always parallel to cameras y vector
		
		// The camera-space vertical separation is clamped to 4–10 before it drives the offset
		// below.
		if (heightDiff > c_PointScreenDistMaxY)
		{ heightDiff = c_PointScreenDistMaxY; }
		
		if (heightDiff < c_PointScreenDistMinY)
		{ heightDiff = c_PointScreenDistMinY; }
		
		
		// interpolator = 0 equals max heights (10) between two points - min zoom
		// interpolator = 1 equals min heights (4) between two points - max zoom
		interpolator = (c_PointScreenDistMaxY - heightDiff)/(c_PointScreenDistMaxY - c_PointScreenDistMinY);
		
		// The midpoint is pushed toward p1, since direction is p1 - p2, by up to 3 units. A
		// separation of 10 gives the full 3, 4 gives 0, and 7 gives 1.5.
		Vector3 targetPos = p1 + (p2 - p1)/2.0f + (1.0f - interpolator) * c_MoveBetweenPointsOffset * direction;
		
		// performing our movements
        Vector3 startPos = m_PivotPosition;
		
        float dist2 		= (targetPos - startPos).magnitude;
        float duration 		= GetTimeForMove (dist2);
		
        // fov
        m_LastFOV = m_Camera.fieldOfView;
        // Same flag pattern as FocusOnTarget: the move itself does not restore the FOV, but the
        // following Move will.
        m_ReturnToLastFOV = false;
        Move(targetPos, false);

        StartCoroutine(ZoomInterpolation(reqFOV, duration, true));
        m_ReturnToLastFOV = true;
    }

    ///////////////////////////////////////////////////////////////////
    // Function:   	 Rotate
    // Description:  rotate camera by 90 degree and account for fingers
	//				 e.g. we dont want to rotate from 5 to 355 when the user swipes from 355 to 5
	// Returns:      void
    ///////////////////////////////////////////////////////////////////
	public void Rotate(int dir)
	{
		StartCoroutine("RotationInterpolation", dir);
	}

    ///////////////////////////////////////////////////////////////////

    public void StartFreeRotate()
	{
		m_DynamicRotation 		= false;
		m_TouchDeltaBufferCtr_Last = 0;
		m_TouchDeltaBufferCtr 	= 5;// start with a few empty samples
		m_TouchTimeCtr			= 0.1f;// start with some time for average filters
		
		m_TouchDeltaCtr.Set(0.0f, 0.0f);
		// Fills slots 0 through 5, six entries, with zero delta and 0.02 s each. The first
		// averages then divide by a non-trivial time and start near zero.
		for (int i = 0;i <= m_TouchDeltaBufferCtr;i++)
		{
			m_TouchBuffer_Pos[i].Set(0.0f, 0.0f);
			m_TouchBuffer_Time[i] = (m_TouchTimeCtr / m_TouchDeltaBufferCtr);
		}
	}
	
    ///////////////////////////////////////////////////////////////////

    public void FreeRotate(Vector2 touchDelta)
	{
		// delta time writing into buffer
		float deltaTime = CRealtimeTiming.realTimeDelta;

        // A long frame is capped at 0.05 s and its delta scaled down to match. For example, dt 0.1
        // halves touchDelta, so one hitch cannot dominate the average.
        if ( deltaTime > TOUCH_MAX_DELTA_TIME )
        {
            touchDelta *= TOUCH_MAX_DELTA_TIME / deltaTime;
            deltaTime = TOUCH_MAX_DELTA_TIME;
        }
		
		m_TouchBuffer_Pos   [m_TouchDeltaBufferCtr] = touchDelta;
		m_TouchBuffer_Time	[m_TouchDeltaBufferCtr] = deltaTime;
		m_TouchDeltaBufferCtr 	+= 1;
		if ( m_TouchDeltaBufferCtr >= TOUCHDELTABUFFER_MAXITEMS ) m_TouchDeltaBufferCtr = 0; // ring buffer
		
		// add current sample, increment circle if max reached
		m_TouchDeltaCtr += touchDelta * deltaTime;
		m_TouchTimeCtr += deltaTime;
		
		// remove oldest samples
		while (m_TouchTimeCtr >= TOUCHDELTABUFFER_MAXTIME || m_TouchDeltaBufferCtr == m_TouchDeltaBufferCtr_Last)
		{
			// The loop also pops when the write index has caught up with the read index, meaning
			// all 60 slots are full. Without that, the next write would overwrite a sample still
			// counted in the sums.
			m_TouchDeltaCtr -= m_TouchBuffer_Pos   [m_TouchDeltaBufferCtr_Last] * m_TouchBuffer_Time [ m_TouchDeltaBufferCtr_Last];
			m_TouchTimeCtr  -= m_TouchBuffer_Time  [m_TouchDeltaBufferCtr_Last];
			m_TouchDeltaBufferCtr_Last += 1;
			if ( m_TouchDeltaBufferCtr_Last >= TOUCHDELTABUFFER_MAXITEMS ) m_TouchDeltaBufferCtr_Last = 0; // ring buffer
		}
		
		// apply time averaged impulse
        m_LastDeltaAngle = (m_TouchDeltaCtr/m_TouchTimeCtr).x * (c_CamRotInverted ? 1 : -1);
		m_PivotRotation += m_LastDeltaAngle;
	}

    ///////////////////////////////////////////////////////////////////

    public void FinishFreeRotate()
	{
		m_DynamicRotation = true;
	}

    ///////////////////////////////////////////////////////////////////

    public void SetZoom(float val, bool instant = false, bool minmaxZoomOverride = false)
	{
	    if (!minmaxZoomOverride)
        {
            if (val < m_MinFOV)
            { val = m_MinFOV; }
            else if (val > m_MaxFOV)
            { val = m_MaxFOV; }
        }
        
	    // Without instant, only the target is stored. UpdatePinchPosition eases toward it when
	    // m_PinchReturn is set.
	    m_DesiredFOV = val;
	    
    	if (instant)
        {
            // Moves by the FOV change on the same mapping. On desktop, going from 40 to 45 moves
            // the camera 5 / 20 * 13 = 3.25 units back.
            float fDistance = (val - m_Camera.fieldOfView)/(m_MaxFOV  - m_MinFOV) * m_MaxZoomDistance;

            m_Camera.transform.Translate(fDistance * Vector3.back, Space.Self);

            m_Camera.fieldOfView = val;
            
            m_PinchReturn = false; // stop any running pinch return
        }
	}

    ///////////////////////////////////////////////////////////////////

    public void AddZoom(float val, bool withCrop)
	{
    	float startZoom = m_Camera.fieldOfView;
    	float zoom = m_Camera.fieldOfView;
	    // The first value is the FOV before the add. Without crop, a step beyond the limits
	    // applies only a fifth as rubber-banding. For example, FOV 44 with max 45 and val 1 (2
	    // after the factor) becomes 44.4.
	    val *= m_CameraZoomFactor;
	    
        if (withCrop)
        {
            if (zoom + val < m_MinFOV)
            { zoom = m_MinFOV; }
            else if (zoom + val > m_MaxFOV)
            { zoom = m_MaxFOV; }
            else
            { zoom += val; }
        }
        else
        {
            if (zoom + val < m_MinFOV)
            { zoom += val/5.0f; }
            else if (zoom + val > m_MaxFOV)
            { zoom += val/5.0f; }
            else
            { zoom += val; }
		}

        // Assigned, not accumulated, so only the last AddZoom before an Update takes effect.
        m_DesiredDeltaFOV = zoom - startZoom;

        m_PinchReturn = false; // stop any running pinch return
        m_ZoomUpdate = true;
    }

    ///////////////////////////////////////////////////////////////////

    // Function:   	 AddZoomUpdate
    // Description:  want changes synced with the strategy update loop
	// Returns:      void
    ///////////////////////////////////////////////////////////////////
    private void AddZoomUpdate()
    {
        if (!m_ZoomUpdate)
        {
            return;
        }

        // FOV and camera distance change together using the linear mapping, so they stay
        // consistent.
        m_Camera.fieldOfView += m_DesiredDeltaFOV;
        
        // refreh all camera objects etc
	    float fDistance = m_DesiredDeltaFOV/(m_MaxFOV  - m_MinFOV) * m_MaxZoomDistance;
        
	    m_Camera.transform.Translate(fDistance * Vector3.back, Space.Self);
	    
	    CGUIHUD.UpdateFloatingHUDSize();

        m_ZoomUpdate = false;
    }

    ///////////////////////////////////////////////////////////////////

    public void PinchRelease()
	{
        m_PinchReturnSpeed = c_PinchReturnNormalSpeed;
        
		// Only an out-of-range FOV left by rubber-band zoom is pulled back to the nearest limit.
		if (m_Camera.fieldOfView > m_MaxFOV)
		{
			m_PinchReturn = true;
			SetZoom (m_MaxFOV);
		}
		else if (m_Camera.fieldOfView < m_MinFOV)
		{
			m_PinchReturn = true;
			SetZoom (m_MinFOV);
		}
	}

    ///////////////////////////////////////////////////////////////////

    public float GetScreenDistanceFromCenter(Vector3 pos)
	{
		Vector3 posProjected = m_Camera.camera.WorldToScreenPoint(pos);
		posProjected.z = 0.0f;
		return (posProjected - m_ScreenCenterPos).magnitude;
	}

    ///////////////////////////////////////////////////////////////////

    // Function:   	 ModifyPositionForViewport
    // Description:  if a position isnt near screen center, move forwards on the connecting line until it is - also for terrain distortions
	// Returns:      Vector3
    ///////////////////////////////////////////////////////////////////
    public Vector3 ModifyPositionForViewport(Vector3 pos)
    {
		Vector3 ret = pos;
		
        if (!IsPointNearScreenCenter(pos))
        {
        	// add values to make a point center-near
        	Vector3 posProjected = m_Camera.camera.WorldToScreenPoint(pos);
        	posProjected.z = 0.0f;
        	Vector3 dist = posProjected - m_ScreenCenterPos;
        	
        	// The screen point is moved toward the centre by half the centre's y. On a 1080-pixel
        	// screen, a point 600 px out ends 600 - 270 = 330 px from the centre.
        	float factor = (dist.magnitude - m_ScreenCenterPos.y * 0.5f) / dist.magnitude;
        	
        	ret = m_ScreenCenterPos + (posProjected - m_ScreenCenterPos) * factor;
        	
        	// shoot back a ray for that position, then select its 3d position in the target z distance
        	Ray ray = m_Camera.camera.ScreenPointToRay(ret);
        	
        	// p = s + t * dir, solve t for local y in p and shoot back
        	float t = (pos.y - ray.origin.y)/ray.direction.y;
        	
        	// The ray is intersected with the horizontal plane at pos.y, so the result keeps the
        	// input height.
        	ret = ray.origin + ray.direction * t;
        }
        
        return ret;
    }

    ///////////////////////////////////////////////////////////////////
    
    // Function:   	 IsPointInViewport
    // Description:  may be innacurate because projection from 3d to screencoordinates
	// Returns:      bool
    ///////////////////////////////////////////////////////////////////
    public bool IsPointInViewport(Vector3 pos, bool addMore = false)
    {
    	Vector3 posProjected = m_Camera.WorldToScreenPoint(pos);

        float value_x = 0;
        float value_y = 0;

        if ( addMore )
        {
            // With addMore, the viewport is widened by 10% of the screen size on every side.
            const float t = CCameraStrategy.c_CollisionCheckTimeDelayShort;

            value_x = m_Camera.camera.pixelWidth * t;
            value_y = m_Camera.camera.pixelHeight * t;
        }

        return ! (posProjected.x < -value_x || posProjected.x > m_Camera.camera.pixelWidth + value_x || posProjected.y < -value_y || posProjected.y > m_Camera.camera.pixelHeight + value_y);
    }

    ///////////////////////////////////////////////////////////////////

    public bool IsPointNearScreenCenter(Vector3 pos)
    {
    	Vector2 posProjected = m_Camera.WorldToScreenPoint(pos);

        float valueX = (posProjected.x - m_ScreenCenterPos.x) * (posProjected.x - m_ScreenCenterPos.x)/(m_EllipseHalfAxisX * m_EllipseHalfAxisX);
        float valueY = (posProjected.y - m_ScreenCenterPos.y) * (posProjected.y - m_ScreenCenterPos.y)/(m_EllipseHalfAxisY * m_EllipseHalfAxisY);
        
        // Standard ellipse test: a point on the edge of the 80% ellipse gives exactly 1 and counts
        // as near.
        return valueX + valueY <= 1.0f;
    }

    ///////////////////////////////////////////////////////////////////

    // Function:   	 UpdateLinking
    // Description:  assume linking only on horiontal movements: y = 0
	// Returns:      void
    ///////////////////////////////////////////////////////////////////
	private void UpdateLinking()
	{
		// no movements from action cam are allowed through this
		if (m_PivotLinkedTo == null || m_InActionCamera == true)
		{ return; }
		
        	Vector3 actPos = m_PivotLinkedTo.transform.position;
        	actPos.y = 0.0f;
        	m_PivotPosition = m_PivotPosition + (actPos - m_LinkedToLastPos);
        	m_LinkedToLastPos = actPos;
	}
	
    ///////////////////////////////////////////////////////////////////
    
    // Function:   	 GetTimeForMove
    // Description:  adapt speed according to moving distance
	// Returns:      float
    ///////////////////////////////////////////////////////////////////
	private float GetTimeForMove(float dist)
	{
		// Below 4 units the speed is 5, below 20 it is 10, otherwise 30. For example, distance 3
		// takes 0.6 s, 10 takes 1.0 s and 60 takes 2.0 s. Results under 0.5 s are raised to 0.5.
		float res;
        
		// calculate in preliminary times (not movement speeds)
		if (dist < 4.0f)
		{ res = dist/c_MoveSpeedShortDistance; }
		else if (dist < c_PinchReturnNormalSpeed)
		{ res = dist/c_MoveSpeedMiddleDistance; }
		else
		{ res = dist/c_MoveSpeedLongDistance; }
		
		if (res < 0.5f)
		{ res = 0.5f; }
		
		return res;
	}

    ///////////////////////////////////////////////////////////////////

    // Function:   	 ZoomInterpolation
    // Description:  dynamic zooming helper
	// Returns:      IEnumerator
    ///////////////////////////////////////////////////////////////////
    private IEnumerator ZoomInterpolation(float targetFOV, float time, bool maxZoomOverride)
    {
        float startFOV = m_Camera.fieldOfView;
        float startTime = Time.time;
        
        float phase;
        do
        {
            phase = Mathf.Clamp01(CMathHelper.InterpolateFactor(Time.time - startTime, time, CMathHelper.InterpolateType.EaseInOut));
            // SetZoom with instant also moves the camera, so each frame keeps the FOV-distance
            // mapping. This coroutine is started from an IEnumerator and cannot be stopped by
            // name, so overlapping runs each write the FOV every frame.
            SetZoom(startFOV + (targetFOV - startFOV) * ( phase ), true, maxZoomOverride);
            m_Interpolating = true;
            
            yield return 0;
        }
        while (phase < 1.0f);

        m_Interpolating = false;
    }

    ///////////////////////////////////////////////////////////////////

    // Function:   	 MoveInterpolation
    // Description:  dynamic movement helper
	// Returns:      IEnumerator
    ///////////////////////////////////////////////////////////////////
    private IEnumerator MoveInterpolation(Vector3 targetPos)
    {
        Vector3 startPos = m_PivotPosition;
		float dist = (targetPos - startPos).magnitude;
		
        float totalTime = GetTimeForMove (dist);

        float startTime = Time.time;
        float fLast = 0.0f;
		m_Moving = true;
        
        float f;
        do
        {
            // The pivot is advanced by the increment since the last frame, not set to a lerped
            // absolute position. Drags from Move(Vector2) and linking offsets made during the move
            // therefore add on top instead of being overwritten. The increments still sum to the
            // full (targetPos - startPos) once f reaches 1.
            f = Mathf.Clamp01(CMathHelper.InterpolateFactor(Time.time - startTime, totalTime, CMathHelper.InterpolateType.EaseInOut));

                // closure check, after closed we reached our final positions
            m_PivotPosition = m_PivotPosition + ((targetPos - startPos) * (f - fLast) );

            fLast = f;
            yield return 0;
        }
        while (f < 1.0f);
		
		m_Moving = false;
    }

    ///////////////////////////////////////////////////////////////////
    
    // Function:   	 FindRotationDelta
    // Description:  determine the angle offset to one of the available retval
	// Returns:      float
    ///////////////////////////////////////////////////////////////////
	private float FindRotationDelta (int dir, float actAngle)
	{
			float retVal = 0.0f;
			
			// Indents are tested in ascending order (65, 155, 245, 335) and the first match wins.
			// If none matches, 0 is returned and the rotation does not move.
			for (int iCtr = 0;iCtr < 4;iCtr++)
			{
				// exactly on rotation index
				if (actAngle >= s_RotationIndents[iCtr] - 5  &&
					actAngle <= s_RotationIndents[iCtr] + 5)
				{
					// Within ±5 degrees of an indent, the result snaps to the neighbouring indent.
					// For example, at 60 degrees with dir +1 the result is 65 - 60 + 90 = 95,
					// ending at 155.
					retVal = s_RotationIndents[iCtr] - actAngle + dir * 90;
					break;
				}
				// in-between rotation step
				else if ( actAngle > s_RotationIndents[iCtr] - 85 &&
						  actAngle < s_RotationIndents[iCtr] + 85 )
				{
					// Between indents, a turn lands on the next indent. Only past the ±45 mark
					// does it skip one. For example, at 100 degrees with dir +1, 100 is below 110,
					// so the result is 65 - 100 + 90 = 55, ending at 155.
					float minLeft  = s_RotationIndents[iCtr] - 45;
					float minRight = s_RotationIndents[iCtr] + 45;
					
					if (dir == -1)
					{ // left
						if (actAngle < minLeft)
						{ retVal = s_RotationIndents[iCtr] - actAngle + dir * 180; }
						else
						{ retVal = s_RotationIndents[iCtr] - actAngle + dir * 90; }
					}
					else
					{ // right
						if (actAngle > minRight)
						{ retVal = s_RotationIndents[iCtr] - actAngle + dir * 180; }
						else
						{ retVal = s_RotationIndents[iCtr] - actAngle + dir * 90; }
					}
					
					break;
				}
				// else continue loop
			}
			
			return retVal;
	}

    ///////////////////////////////////////////////////////////////////

    // Function:   	 RotationInterpolation
    // Description:  will rotate the camera by 90 degree steps
	//					and use the coordinate system of the base rot object
	// Returns:      IEnumerator
    ///////////////////////////////////////////////////////////////////
    private IEnumerator RotationInterpolation (int dir)
    {
        float startTime = Time.time;
        float fLast = 0.0f;
        
        float angleDiff = dir * 90;
        
        // m_Interpolating is shared with ZoomInterpolation. While any zoom or rotation runs, the
        // step is a plain ±90 degrees without snapping to an indent.
        if (m_Interpolating == false)
        { angleDiff = FindRotationDelta(dir, CMathHelper.BaseAngle(m_PivotRotation)); }

        float f;
        do
        {
			f = Mathf.Clamp01(CMathHelper.InterpolateFactor(Time.time - startTime, c_RotationTime, CMathHelper.InterpolateType.EaseInOut));
			
            // The angle is applied in increments for the same reason as in MoveInterpolation, so
            // free-rotation deltas made meanwhile are kept.
            m_PivotRotation += angleDiff * (f - fLast);
			fLast = f;

			m_Interpolating = true;
            yield return 0;
        }
        while (f < 1.0f);

        m_Interpolating = false;
    }

    ///////////////////////////////////////////////////////////////////

    // Function:   	 StopMoving
	// Returns:      void
    ///////////////////////////////////////////////////////////////////
    private void StopMoving()
    {
        // Also restores collision clamping that a Move with ignoreCollisions switched off.
        StopCoroutine("MoveInterpolation");
		m_IgnoreAllCamCollisions = false;
		m_Moving = false;
    }

    ///////////////////////////////////////////////////////////////////

    // Function:   	 UpdatePinchPosition
    // Description:  apply special return filter when pinch was relead until the normal position is reached
	// Returns:      void
    ///////////////////////////////////////////////////////////////////
	private void UpdatePinchPosition()
	{
		if (m_PinchReturn == false)
		{ return; }
		
    	float startZoom = m_Camera.fieldOfView;
		float zoomDiff = m_Camera.fieldOfView - m_DesiredFOV;
		// Decays the remaining gap by dt * 20 per frame, about a third per frame at 60 fps.
		zoomDiff -= zoomDiff * Time.deltaTime * m_PinchReturnSpeed;
		
		// The filter ends within 0.001 of the target or once the gap has crossed it, and the FOV
		// then lands exactly on the target.
		if ((m_Camera.fieldOfView > m_DesiredFOV && zoomDiff <= 0.001f) || (m_Camera.fieldOfView < m_DesiredFOV && zoomDiff >= -0.001f))
		{
			// stop filter
			zoomDiff = 0.0f;
			m_PinchReturn = false;
		}
		
		m_Camera.fieldOfView = m_DesiredFOV + zoomDiff;
		
		// update our camera until the zoom is reached
	   	 	float fDistance  = (m_Camera.fieldOfView - startZoom)/(m_MaxFOV  - m_MinFOV) * m_MaxZoomDistance;  
             // The camera is moved by this frame's FOV change so distance and FOV stay on the
             // shared mapping.
             m_Camera.transform.Translate(fDistance * Vector3.back, Space.Self); 
	}

    ///////////////////////////////////////////////////////////////////

    private void CheckForCollisions()
    {


        // reset collision vars
        m_CollisionHits.Clear();
        m_CharsInCollision.Clear();
        
		CCharacter actChar;
		// can currently only show collisions with characters
		CCharacter activeChar = CCharacterManager.GetActiveChar();
        
		// check self char vs. camera in charmode, because we dont use cachedHitResults
		if ( activeChar && !activeChar.GetHasHiddenRoof() )
		{ FindHitsForCharacter(activeChar, false); }
		
        // At this point only the active character's hits are in m_CollisionHits. The char-mode
        // calls below only report a bool and add no hits.
        UpdateCollisionVisuals();
        
        for (int iCtr = 0;iCtr < CCharacterManager.GetOperatorCount(); iCtr++)
        {
            actChar = CCharacterManager.GetOperatorsList()[iCtr];
            if (FindHitsForCharacter(actChar, true))
			{
				m_CharsInCollision.Add(actChar);
			}
            
			// check all CurMovement/Visible List
			// but only those already marked as seen during this turn
            foreach (System.Collections.Generic.KeyValuePair<CCharacter, TCharacterVisGlobal> playerVis in CCharacterManager.GetPlayerGlobalVisibility())
            {
                if (playerVis.Key == null || playerVis.Key.GetCurrState() == ECharStates.DEAD)
                { continue; }

                // Characters already found in collision are not raycast again for further
                // operators.
                if (m_CharsInCollision.Contains (playerVis.Key))
                { continue; }

                // list was cleaned already if dead or moved behind wall so there cant be faulty hits - double check for visliststate removals from disabled collider
                if (playerVis.Value.SeenByEnemies.Contains(actChar))
                {
                    // Only characters the operator has seen during the current turn can turn into
                    // ghosts.
                    if (playerVis.Value.LastTurnSeen == CTurnManager.GetCurrentTurn() && FindHitsForCharacter(playerVis.Key, true))
                    { m_CharsInCollision.Add(playerVis.Key); }
                }
            }
        }
        
        UpdateCollisionsCharMode();
    }

    ///////////////////////////////////////////////////////////////////

    private bool FindHitsForCharacter(CCharacter chr, bool forCharMode)
    {
    	if (chr == null)
        {
			Debug.Log ("invalid call for char " + chr);
			return false;
		}
		
		// The ray aims 1 unit above the character's origin.
		Vector3 target = chr.transform.position + 1.0f * Vector3.up;
	    
		    // dont collide with chars/objects which are currently invisibile
		    if (!IsPointInViewport(target, true))
		    { return false; }
	    
		// if in char mode, all collide
			// all operators are seen per per default
			// all enemies which i see are seen
			// so, matching sum is collisions with all objects in front of us
		CPhysicalLayers.EPhysicalLayers layer = CPhysicalLayers.EPhysicalLayers.PL_CAMERA_LINEOFSIGHT;
		if (forCharMode)
		{ layer = CPhysicalLayers.EPhysicalLayers.PL_COVER_GENERATOR; }
	    
	    	Vector3 dist = target - m_Camera.transform.position;
	    	RaycastHit[] hits = CTools.RaycastAll(m_Camera.transform.position, dist, dist.magnitude, CPhysicalLayers.LayerToUInt(layer));
	    
	    if (hits.Length == 0)
	    { return false; }

        // In char mode any hit counts, so the hit details are not kept.
        if ( forCharMode == true )
        { return true; }
	    else
	    {
	    	int actCtr = 0;
	    	while (hits.Length > actCtr)
	    	{
		    	bool alreadyAdded = false;
		    	// Hits are de-duplicated by game object across all calls in a frame.
		    	for (int i = 0; i < m_CollisionHits.Count; i++)
		    	{
		    		if (m_CollisionHits[i].collider.gameObject == hits[actCtr].collider.gameObject)
		    		{ alreadyAdded = true; break; }
		    	}
		    	
		    	if (alreadyAdded == false)
		    	{ m_CollisionHits.Add(hits[actCtr]); }
		    	
		    	actCtr++;
	    	}
	    }

        return true;
    }

    ///////////////////////////////////////////////////////////////////

    // Function:   	 UpdateCollisionVisuals
	// Returns:      void
    ///////////////////////////////////////////////////////////////////
    private void UpdateCollisionVisuals ()
	{
		// check which collisions are outdated
		for (int iCtr = m_ActiveCollisions.Count - 1;iCtr >= 0;iCtr--)
		{
			int foundIdx = -1;
			for (int i = 0; i < m_CollisionHits.Count; i ++)
			{
				CCameraCollider cc = m_CollisionHits[i].collider.gameObject.GetComponent<CCameraCollider>();
				if (cc != null && m_ActiveCollisions[iCtr] == cc)
				{
					foundIdx = iCtr;
					break;
				}
			}
			// Colliders no longer hit are hidden. Those still hit are shown again below, which
			// restarts ShowCollider(true) every frame.
			if (foundIdx == -1)
			{
				StartCoroutine(m_ActiveCollisions[iCtr].ShowCollider (false));
				m_ActiveCollisions.RemoveAt(iCtr);
			}
		}
		
		m_ActiveCollisions.Clear ();
		
		// highlights collisions
		for (int iCtr = 0;iCtr < m_CollisionHits.Count; iCtr++)
		{
			CCameraCollider cc = m_CollisionHits[iCtr].collider.gameObject.GetComponent<CCameraCollider>();
    		if (cc != null)
    		{
    			StartCoroutine(cc.ShowCollider(true));
				m_ActiveCollisions.Add(cc);
    		}
		}
	}


    ///////////////////////////////////////////////////////////////////

    // in-char mode
    // check whether we have a ghost-collision with a visible character
    // which is not near the target point
    // also ignore enemy/friendly collisions if we are moving with a enemy/friendly
	private void UpdateCollisionsCharMode()
	{
		// check which collisions are outdated
		for (int iCtr = m_ActiveCharsCollisions.Count - 1; iCtr >= 0;iCtr--)
		{
			int foundIdx = -1;
            
			for (int i = 0; i < m_CharsInCollision.Count; i ++)
			{
                CCharacter chr = m_CharsInCollision[i];
				
                if (m_ActiveCharsCollisions[iCtr] == chr)
				{ foundIdx = iCtr; break; }
			}
            
			// Characters no longer in collision get their forced visual mode reset.
			if (foundIdx == -1)
			{ // remove ghost mode
                m_ActiveCharsCollisions[iCtr].ResetForcedVisMode();
                m_ActiveCharsCollisions.RemoveAt(iCtr);
			}
		}
		
		m_ActiveCharsCollisions.Clear();

		// highlights collisions
		for (int iCtr = 0;iCtr < m_CharsInCollision.Count; iCtr++)
		{
            // Every current collision is forced to GHOST. The ignore-list loop runs after this so
            // its forced NORMAL wins.
            CCharacter chr = m_CharsInCollision[iCtr];
             
			// enforce ghost mode
            // do not set per state because state will change on its new movements
            chr.SetCharacterVisualMode(ECharVisualMode.GHOST, true);
			m_ActiveCharsCollisions.Add(chr);
		}
		
		// start to ignore collisions with these characters
		foreach (CCharacter chr in m_IgnoreCharsCollisions)
		{ chr.SetCharacterVisualMode(ECharVisualMode.NORMAL, true); }
	}
	
    ///////////////////////////////////////////////////////////////////

    public void AddCharToColisionIgnoreList (CCharacter chr)
	{ m_IgnoreCharsCollisions.Add(chr); }
	
    ///////////////////////////////////////////////////////////////////

    public void RemoveCharFromCollisionIgnoreList (CCharacter chr)
	{
		m_IgnoreCharsCollisions.Remove(chr);
		// Resetting lets the next frame's collision pass decide the character's mode again.
		chr.ResetForcedVisMode();
	}
	
    ///////////////////////////////////////////////////////////////////

    public void ToggleDesaturation(bool enable)
	{
		m_Camera.gameObject.GetComponent<ColorCorrectionCurves>().enabled = enable;
	}
	
    ///////////////////////////////////////////////////////////////////

    private void StoreListener()
	{
		// Relies on the scene object being named "_StrategyCamera".
		GameObject pObj = GameObject.Find("_StrategyCamera/AudioListener");
		if (pObj)
		{ m_Listener = pObj.GetComponent<AudioListener>(); }
	}
	
    ///////////////////////////////////////////////////////////////////

    public AudioListener GetListener()
	{
		if (m_Listener == null)
		{ StoreListener(); }
		return m_Listener;
	}

    ///////////////////////////////////////////////////////////////////

    // Function:   	 CanGoToActionCamera
    // Description:  returns true if target camera has similar view to this camera
	// Returns:      bool
    ///////////////////////////////////////////////////////////////////
	public bool CanGoToActionCamera(Camera targetCamera)
	{
		Quaternion rotCurr = m_Camera.transform.rotation;
		Quaternion rotDest = targetCamera.transform.rotation;

		// Only yaw is compared. DeltaAngle wraps, so 350 and 10 differ by 20.
		float angle = Mathf.DeltaAngle(rotCurr.eulerAngles.y, rotDest.eulerAngles.y);

        // should have less or equal 120° difference otherwise should fading transition should be used
		if (Mathf.Abs (angle) > 120)
		{ return false; }
		
		return true;
	}

    ///////////////////////////////////////////////////////////////////

    public IEnumerator InterpolateToActionCamera(Camera targetCamera, Vector3 targetPos)
	{
		// Input stays disabled until InterpolateBackFromActionCamera re-enables it.
		CInput.EnableNGUIButtons(false, false);
		CInput.EnableSceneTouchControls(false, false);

        // Enable skybox
		CLevelInit.EnableSkybox(true);

        Vector3 startPos = m_Camera.transform.position;
		Vector3 endPos = targetCamera.transform.position;
		Quaternion startRot = m_Camera.transform.rotation;
		Quaternion endRot = Quaternion.LookRotation(targetPos - targetCamera.transform.position);

		float startFOV = m_Camera.fieldOfView;
		float endFOV = targetCamera.fieldOfView;
		
		// Set before the transition so Update stops linking, zoom updates, clamping and LookAt
		// from fighting it.
		m_InActionCamera = true;
		m_DoCameraShake = false;
		
		// local vars
		float startTime = Time.time;
		while (Time.time - startTime < c_InterpolateToActCamTime)
		{
			// The duration literal 1.0 matches the loop's c_InterpolateToActCamTime. Both must
			// change together.
			float factor = CMathHelper.InterpolateFactor(Time.time - startTime, 1.0f, CMathHelper.InterpolateType.EaseInOut);
			
			m_Camera.transform.position = startPos + (endPos - startPos) * factor;
			m_Camera.transform.rotation = Quaternion.Slerp(startRot, endRot, factor);
			m_Camera.fieldOfView = startFOV + (endFOV - startFOV) * factor;
		
			yield return 0;
		}
		
		// Snaps to the exact end values, since the loop can stop with a factor just below 1.
		m_Camera.transform.position = endPos;
		m_Camera.transform.rotation = endRot;
		m_Camera.fieldOfView = endFOV;
		
		// The shake oscillates around this position. The 4 s and 3 s periods repeat together only
		// every 12 s.
		m_ActionShakeBasePosition = targetCamera.transform.position;
		
		m_DoCameraShake = true;

		// The pre-transition view is stored only after the transition finishes, for the way back.
		m_BeforeActionCameraPosition = startPos;
		m_BeforeActionCameraRotation = startRot;
		m_BeforeActionCameraFOV = startFOV;

        yield return new WaitForSeconds(0.3f);
	}

    ///////////////////////////////////////////////////////////////////

    public IEnumerator InterpolateBackFromActionCamera()
	{
		// Does nothing unless an action camera transition has started.
		if (m_InActionCamera == false)
		{ yield break; }

        Vector3 startPos = m_Camera.transform.position;
		Vector3 endPos = m_BeforeActionCameraPosition;
		Quaternion startRot = m_Camera.transform.rotation;
		Quaternion endRot = m_BeforeActionCameraRotation;

		float startFOV = m_Camera.fieldOfView;
		float endFOV = m_BeforeActionCameraFOV;

        m_DoCameraShake = false;

        // local vars
		float startTime = Time.time;
		while (Time.time - startTime < c_InterpolateFromActCamTime)
		{
			float factor = CMathHelper.InterpolateFactor(Time.time - startTime, 1.0f, CMathHelper.InterpolateType.EaseInOut);
			
			m_Camera.transform.position = startPos + (endPos - startPos) * factor;
			m_Camera.transform.rotation = Quaternion.Slerp(startRot, endRot, factor);
			m_Camera.fieldOfView = startFOV + (endFOV - startFOV) * factor;
		
			yield return 0;
		}
		
		m_Camera.transform.position = endPos;
		m_Camera.transform.rotation = endRot;
		m_Camera.fieldOfView = endFOV;
		
		// Cleared only after the camera is back, so normal Update handling resumes from the
		// restored view.
		m_InActionCamera = false;
		
		// Disable skybox
        CLevelInit.EnableSkybox(false);
		
		// enable the controls again, they were disabled by InterpolateToActionCamera
        CInput.EnableNGUIButtons(true, false);
        CInput.EnableSceneTouchControls(true, false);
	}
	
	public bool IsInActionCamera()
	{ return m_InActionCamera; }

    ///////////////////////////////////////////////////////////////////
    // Function:   	 SetCameraObjType
    // Description:  update both cameras for camera changes during runtime
	// Returns:      void
    ///////////////////////////////////////////////////////////////////
	public void SetCameraObjType(ECameraType type)
	{
		if (m_CameraObjType == type) return;
		
		if (type == ECameraType.BASIC)
		{ InitCam(m_CameraBasic); }
		else
		{ InitCam(m_CameraEnh); }
	}

    ///////////////////////////////////////////////////////////////////

    public void UpdateMaxZoomDist()
	{
		// Go back to closer zoom distance as this is increasing the performance
		// Note that the camera might be in two different states - zoomed in and zoomed out
		// Such zooming is based on field of view so if we do not want to zoom we need to update the field of view here
		// and to compensate this in the camera zoom function by updating the forward Z position.
		if(CTools.PlayedOnComputer() && Application.platform != RuntimePlatform.PS3)
		{
			this.m_MaxZoomDistance           = this.m_MaxZoomDistanceHigh;
			this.m_MaxZoomDistance           = this.m_MaxZoomDistanceHigh;
		}
		else
		{
			this.m_MaxZoomDistance           = this.m_MaxZoomDistanceLow;
			this.m_MaxZoomDistance           = this.m_MaxZoomDistanceLow;
		}
	}

    ///////////////////////////////////////////////////////////////////

    // Function:   	 ClampPivotPos
    // Description:  pushes pivot away from near walls
	// Returns:      void
    ///////////////////////////////////////////////////////////////////
    private void ClampPivotPos()
    {
        if (m_IgnoreAllCamCollisions)
        { return; }

		// The overlap sphere is only a cheap early-out. The actual push uses four world-axis rays
		// of the same length.
		float sphereRadius = 3.0f;
		Collider[] cols = CTools.OverlapSphere(m_PivotPosition, sphereRadius, CPhysicalLayers.LayerToUInt(CPhysicalLayers.EPhysicalLayers.PL_CAMERA_COLLISION));
		
		if (cols.Length == 0)
		{ return; /* early exit */ }

		// push camera away in 4 "main" directions
		RaycastHit hit;
		Vector3[] Vectors = new Vector3[4]{Vector3.forward, Vector3.back, Vector3.left, Vector3.right};
		for (int i = 0;i < Vectors.Length; i++)
		{
			if (CTools.Raycast(m_PivotPosition, Vectors[i], out hit, sphereRadius, CPhysicalLayers.LayerToUInt(CPhysicalLayers.EPhysicalLayers.PL_CAMERA_COLLISION)))
			{
				float ydist = sphereRadius - hit.distance;

                // The pivot is pushed back by its penetration into the 3-unit radius. For example,
                // a wall hit at 1 unit pushes it 2 units the opposite way.
                m_PivotPosition +=  - ydist * Vectors[i];
			}
		}
	}

    ///////////////////////////////////////////////////////////////////

    // Function:   	 ClampCameraPos
    // Description:  close gap of line of sight
	// Returns:      void
    ///////////////////////////////////////////////////////////////////
    private void ClampCameraPos()
	{
		if (m_InActionCamera || m_SwitchCameraMode)
		{ return; }

		// The position from the previous frame is remembered. The camera then moves toward the
		// recomputed target at most 10 units per second, at 60 fps about 0.17 per frame.
		Vector3 curLocalPos = m_Transform.localPosition;

			// camera position depends on zoom, so adapt the camera first
			RefreshCameraLocalPos();
			
			RaycastHit hit;

			Vector3 camPos = m_Camera.transform.position;
			Vector3 vec    = camPos - m_PivotPosition;

			if (CTools.Raycast(m_PivotPosition, vec, out hit, vec.magnitude, CPhysicalLayers.LayerToUInt(CPhysicalLayers.EPhysicalLayers.PL_CAMERA_COLLISION)))
		    {
		    	Vector3 closestPointLocal = transform.InverseTransformPoint(hit.point);
				// The camera keeps its current local height and only moves in to the hit point
				// horizontally.
				closestPointLocal.y = m_Camera.transform.localPosition.y;
		        m_Camera.transform.localPosition = closestPointLocal;
		    }
	    
	    // terrain deformations - no raycast tests, smooth approach
	    Vector3 intermediateNewPos = m_Camera.transform.localPosition;
		float distance = Vector3.Distance (intermediateNewPos, curLocalPos);
		Vector3 normal = (intermediateNewPos - curLocalPos).normalized;
		
		float gradient = 10f; // stage two interpolation, close gap of more than 10 qm each second
		float frameRelatedDistance = Mathf.Min(distance, gradient * Time.deltaTime);
		
		// The blocked or unblocked target is reached gradually, so the camera lags behind sudden
		// zoom or wall changes instead of jumping.
		m_Camera.transform.localPosition = curLocalPos + normal * frameRelatedDistance;
	}

    ///////////////////////////////////////////////////////////////////
    
	public void SetPivotPositionDirectly(Vector3 pos, bool correctInvalid = false)
	{
		// Only the stored pivot changes. The transform follows in the next Update.
		m_PivotPosition = pos;
		if (correctInvalid)
		{ ClampCameraPos(); }
	}
	
	public Vector3 GetPivotPosition()
	{ return m_PivotPosition; }
	
	public void SetPivotRotationDirectly(float angle)
	{ m_PivotRotation = angle; }
	
	public float GetPivotRotation()
	{ return m_PivotRotation; }
	
	public void EnableForceIndoorCamType(bool enable)
	{ m_ForceIndoorCamMode = enable; }


}
