/*
 * The camera follows a pivot transform. UpdateOnDemand publishes the camera matrix to shaders,
 * then UpdatePosition turns the pivot to the stored yaw, places the camera on a parabola behind it
 * and blends from another camera if a handover is running. It then updates the list of colliders
 * that block the view or touch the camera, and UpdateRotation aims the camera at the pivot or
 * applies a pitch the user dragged, which later eases back. Distance is a normalized value: 0.1
 * means through the eyes, 0.3 means behind the character and 1 means maximum. Beyond the 0.3 to 1
 * band input meets friction, and a pinch release springs the distance back into the band.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The Lead class that implements the in game camera
/// </summary>
public class CCameraGame : MonoBehaviour 
{
    /// <summary>
    /// Upper pitch clamp used in Rotate; the lower clamp there is the literal -45.
    /// </summary>
    private const float m_RotationDispersionX = 45f;
    private const float INTERPOLATE_TIME = 0.8f;
    private const float INTERPOLATE_Y_BUMP = 0.5f;
    private const float DISTANCE_MAX = 1f;
    private const float DISTANCE_BEHIND_CHAR = 0.3f;
    private const float DISTANCE_FPS = 0.1f;
    /// <summary>
    /// Static, so RestoreSettings runs once for all instances, not once per camera.
    /// </summary>
    private static bool s_SettingsRestored = false;

    private bool m_ActRotationXDragging;
    private bool m_ActRotationXDragged;
    private bool m_ActRotationXGetBackFast;
    private float m_ActRotationXGetBackTime;
    private float m_ActRotationXDrag;

    private bool m_Interpolation;
    private float m_InterpolationTime;
    private Vector3 m_InterpolationPos;
    private Vector3 m_InterpolationLookAtPos;
    private float m_InterpolationBumpFactor;

    // position and rotation
    private bool m_InitPosRotSet = false; 

    // links to other components
    private Transform m_ThisTransform;
    private Transform m_ParentTransform; // follow parent transform
    private Camera m_Camera;
            
    private float m_ActDistance;
    public float m_MaxDistance = 2f;   
    public float m_MinDistance;
    public float m_MaxHeight = 2f;
    /// <summary>
    /// Negative means unset; Awake then takes the manager's initial distance.
    /// </summary>
    private float m_ForcedInitDistance = -1f;
    /// <summary>
    /// Target that UpdatePinchPosition eases m_ActDistance toward while m_PinchReturn is set.
    /// </summary>
    private float m_DesiredDistance;
    private float m_ActRotationX;
    private float m_ActRotationY;
    private Vector3 m_LookAtPos;

    // friction for pinches over maximum distance
    public float m_DistanceFriction = 5;
    private ECamPredefPosition m_CamPredefPosition = ECamPredefPosition.CPP_BEHIND_CHAR;

    // collision detection
    private List<CCameraCollider> m_ActiveCollisions = new List<CCameraCollider>();
    private bool m_InAreaHeadDisappearing = false;

    /// <summary>
    /// Set by CalculateCollisionSphere from the camera frustum and used both for the overlap test
    /// and the debug gizmo.
    /// </summary>
    private float m_CollisionSphereRadius; // depends on bypassed geometry
    private float m_CollisionReturningStartTime;
    private Vector3 m_CollisionCorrectedPosition;

    // debug visualization
    public bool m_DebugDraw = false;

    /// <summary>
    /// m_Camera must be cached before CalculateCollisionSphere, which reads its field of view,
    /// aspect and near plane. A forced init distance wins only if SetForcedInitDistance ran before
    /// Awake.
    /// </summary>
    private void Awake()
    {
        m_ThisTransform = transform;
        m_ParentTransform = transform.parent;
        m_Camera = camera;

        CalculateCollisionSphere();

        if (!s_SettingsRestored)
        {
            RestoreSettings();
        }
        if (m_ForcedInitDistance < 0)
            m_ActDistance = CCameraManager.s_CameraInitDistance;
        else
            m_ActDistance = m_ForcedInitDistance;
    }
          
    void Start()
    {
    }

    /// <summary>
    /// Sets follow parent transform.
    /// </summary>
    public void SetParent(GameObject parent)
    {
        // With a null argument the hierarchy parent is left as it is and only the follow target is
        // cleared.
        if (parent)
        {
            transform.parent = parent.transform;
            m_ParentTransform = parent.transform;
        }
        else
            m_ParentTransform = null;
    }

    /// <summary>
    /// While true, UpdatePinchPosition pulls the distance toward m_DesiredDistance each frame; any
    /// instant SetDistance or AddDistance clears it.
    /// </summary>
    private bool m_PinchReturn = false;

    private void RestoreSettings()
    {
        s_SettingsRestored = true;
    }

    /*------------------------------------------------------------------------------------------------
    
    PUBLIC SET FUNCTIONS

    ------------------------------------------------------------------------------------------------*/
    /// <summary>
    /// Calculates a position and rotation of the main camera
    /// </summary>
    public void UpdatePosition()
    {
        // Nothing moves until the level reports ready, so the pose stays wherever it was.
        if (!CLevelInit.IsLevelReadyToRun())
            return;

        // The pivot must be turned first because PositionCamera converts its local offset through
        // the pivot's rotation.
        RotatePivot();
        Vector3 vDestPos = PositionCamera();

        // Read after PositionCamera, which calls CCameraManager.UpdatePivot and so may have moved
        // the pivot.
        m_LookAtPos = m_ParentTransform.position;

        InterpolatePosition(ref vDestPos, ref m_LookAtPos);
        m_ThisTransform.position = vDestPos;

        // Runs last so the casts use this frame's final camera position.
        CheckForCollisions();  
    }

    /// <summary>
    /// Update when called
    /// </summary>
    public void UpdateOnDemand()
    {        
        // Taken before the position update, so shaders get the pose from the previous update.
        Matrix4x4 billboard_mat = m_Camera.cameraToWorldMatrix;
        Shader.SetGlobalMatrix("_MainCamBillboard", billboard_mat);
        
        UpdatePosition();
        UpdateRotation();
    }

    // Set the follower distance
    public void SetDistance(float distance, bool instant = false)
    {
        // Without instant only the target changes. m_ActDistance follows it in UpdatePinchPosition
        // only while m_PinchReturn is set.
        m_DesiredDistance = distance;
        if (instant) {
            m_ActDistance = distance;
            m_PinchReturn = false;
            CCameraManager.UpdatePivot();
        }
    }

    public float GetDistance()
    {
        return m_ActDistance;
    }

    // Add to the follower distance
    public void AddDistance(float distance)    
    {
        // if we are over the maximum, then we need to slow down the interaction
        if (m_ActDistance + distance > DISTANCE_MAX)
        {
            // Example with friction 5: distance 0.9 plus 0.2 would exceed 1, so it becomes 0.9 +
            // 0.04 = 0.94. From 0.35, a step of -0.1 would go under 0.3, so it becomes 0.35 - 0.06
            // = 0.29.
            m_ActDistance +=  distance / m_DistanceFriction;
        }     
        else if (m_ActDistance + distance < DISTANCE_BEHIND_CHAR)
        {
            m_ActDistance +=  distance / m_DistanceFriction * 3f;   // we are less flexible when we are so close to our fps character
        }     
        else
        {
            m_ActDistance += distance;
        }

        // Only a lower bound is enforced here; PinchRelease later pulls values outside 0.3 to 1
        // back into range.
        if (m_ActDistance < DISTANCE_FPS)                
            m_ActDistance = DISTANCE_FPS;

        m_PinchReturn = false;
        CCameraManager.UpdatePivot();    
    }

    /// <summary>
    /// Copies the pitch drag state and pitch only; yaw is set separately.
    /// </summary>
    private void CopyRotation(CCameraGame aSrc)
    {
        m_ActRotationXDragging = aSrc.m_ActRotationXDragging;
        m_ActRotationXDragged = aSrc.m_ActRotationXDragged;
        m_ActRotationXGetBackFast = aSrc.m_ActRotationXGetBackFast;
        m_ActRotationXGetBackTime = aSrc.m_ActRotationXGetBackTime;
        m_ActRotationXDrag = aSrc.m_ActRotationXDrag;
        m_ActRotationX = aSrc.m_ActRotationX;
    }

    private void UpdateRotation()
    {
        // The stored Euler pitch is used only while a drag is in effect and vertical rotation is
        // allowed; otherwise the camera simply looks at the pivot.
        if (m_ActRotationXDragged && CCameraManager.IsCamVertRotEnabled())
        {
            Quaternion quater;
            if (!m_ActRotationXDragging)
            {
                // After the drag ends, easing back starts once the get-back time has passed or a
                // fast return was requested.
                if (Time.timeSinceLevelLoad > m_ActRotationXGetBackTime || m_ActRotationXGetBackFast)
                {
                    if (CCameraManager.IsTempCamVertRotEnabled())
                    {
                        // LookAt is used only to find the pitch a plain look-at would have; the
                        // rotation is overwritten at the end of this branch.
                        m_ThisTransform.LookAt(m_LookAtPos);
                        float desired_x = m_ThisTransform.eulerAngles.x;

                        // DeltaAngle gives the shortest signed gap, so a stored -10 and a target
                        // of 350 read as zero apart.
                        float delta_angle = Mathf.DeltaAngle(m_ActRotationX, desired_x);
                        float change_speed = 5f;
                        if (m_ActRotationXGetBackFast)
                            change_speed = 30f;
                        // Each frame closes a deltaTime × speed share of the remaining gap; at 60
                        // fps, speed 5 closes about 8% and speed 30 half.
                        m_ActRotationX += delta_angle * Time.deltaTime * change_speed;

                        float delta_angle_next = Mathf.DeltaAngle(m_ActRotationX, desired_x);
                        // Snaps when both angles truncate to the same tenth of a degree, for
                        // example 12.34 and 12.38 both giving 123, or when the step overshot and
                        // the gap changed sign.
                        if ((int)(m_ActRotationX * 10f) == (int)(desired_x * 10f) || Mathf.Sign(delta_angle_next) != Mathf.Sign(delta_angle))
                        {
                            m_ActRotationXDragged = false;
                            m_ActRotationX = desired_x;
                        }
                    }                    
                }
            }
            // While the user is still dragging, or before the get-back time, the pitch is held at
            // m_ActRotationX.
            quater = Quaternion.Euler(m_ActRotationX, m_ActRotationY, 0f);
            m_ThisTransform.rotation = quater;
        }
        else
            m_ThisTransform.LookAt(m_LookAtPos);
    }

    /// <summary>
    /// Zero is already in the past, so the non-fast return begins on the next rotation update at
    /// speed 5; fast uses speed 30.
    /// </summary>
    public void RotationDragBack(bool fast)
    {
        if (!fast)
            m_ActRotationXGetBackTime = 0;
        else
            m_ActRotationXGetBackFast = true;

        m_ActRotationXDragging = false; // especially if user is still holding gun orientation button
    }

    public void DragReleased()
    {
        // CUserInput still moving the camera like this? release anyway
        if (m_ActRotationXDragging)
        {
            m_ActRotationXGetBackTime = 0;
            m_ActRotationXDragging = false;
        }
    }

    /// <summary>
    /// Returns 5 while the pitch is free and 0 while the user is dragging it. Yaw is applied either
    /// way.
    /// </summary>
    public float Rotate(Vector2 v)
    {
        float dispersion = 5f;
        m_ActRotationXGetBackTime = 0;

        // If I am not forcing the rotation, then add drag
        if (!m_ActRotationXDragging)
        {
            // Vertical input counts toward a pitch drag and horizontal input counts against it,
            // floored at 0. For example, four inputs of (1, 4) accumulate 3, 6, 9 and 12, and the
            // fourth starts a drag.
            m_ActRotationXDrag += Mathf.Abs(v.y);
            m_ActRotationXDrag -= Mathf.Abs(v.x); 

            if (m_ActRotationXDrag < 0f)
                m_ActRotationXDrag = 0f;
            else if (m_ActRotationXDrag > 10f)
            {
                m_ActRotationXDrag = 0f;
                m_ActRotationXDragging = true;
                m_ActRotationXDragged = true;
                // Seeds the drag from the current pitch; values above 180 are shifted down by 360,
                // so 350 becomes -10 and fits the -45 to 45 clamp.
                m_ActRotationX = CMathHelper.BaseAngle(m_ThisTransform.eulerAngles.x);

                if (m_ActRotationX > 180)
                    m_ActRotationX -= 360;
            }
        }
        else
        {
            m_ActRotationXGetBackFast = false; 
            // Upward input lowers the pitch at 2.5 input units per degree, so v.y = 5 turns it by
            // -2 degrees.
            m_ActRotationX -= (v.y / 2.5f);
        
            if (m_ActRotationX < -45f)
                m_ActRotationX = -45f;

            if (m_ActRotationX > m_RotationDispersionX)
                m_ActRotationX = m_RotationDispersionX;

            dispersion = 0; // return camera always when rotating X
        }

        // Yaw is not bounded or wrapped; Quaternion.AngleAxis and Euler accept any value.
        m_ActRotationY += v.x;

        return dispersion;
    }

    public void PinchRelease()
    {
        if (m_InAreaHeadDisappearing)
            return;

        // The flag is set before a non-instant SetDistance, which does not clear it, so the
        // spring-back runs in UpdatePinchPosition.
        if (GetDistance() > DISTANCE_MAX)
        {
            m_PinchReturn = true;
            SetDistance(DISTANCE_MAX);
        }
        else if (GetDistance() < DISTANCE_BEHIND_CHAR)
        {
            m_PinchReturn = true;
            SetDistance(DISTANCE_BEHIND_CHAR);
        }
    }
    
    // the user wants a predefined position
    public void SetCamPredefPos(ECamPredefPosition cam_predef_pos, bool instant = false)
    {
        m_CamPredefPosition = cam_predef_pos;
        // Other enum values are stored but leave the distance unchanged.
        switch (cam_predef_pos) {
        case ECamPredefPosition.CPP_MAX_DIST:
            SetDistance(DISTANCE_MAX, instant);
            break;
        case ECamPredefPosition.CPP_BEHIND_CHAR:
            SetDistance(DISTANCE_BEHIND_CHAR, instant);
            break;
        case ECamPredefPosition.CPP_THROUGH_EYES:
            SetDistance(DISTANCE_FPS, instant);
            break;
        }
    }

    public void CycleCamPredefPos()
    {
        // Cycles max, behind, through-eyes and back to max, always non-instant.
        switch (m_CamPredefPosition) {
        case ECamPredefPosition.CPP_MAX_DIST:
            SetCamPredefPos(ECamPredefPosition.CPP_BEHIND_CHAR);
            break;
        case ECamPredefPosition.CPP_BEHIND_CHAR:
            SetCamPredefPos(ECamPredefPosition.CPP_THROUGH_EYES);
            break;
        case ECamPredefPosition.CPP_THROUGH_EYES:
            SetCamPredefPos(ECamPredefPosition.CPP_MAX_DIST);
            break;
        }
    }

    public Camera GetCamera()
    {
        return m_Camera;
    }

    public Vector3 GetForward()
    {
        return m_ThisTransform.forward;
    }

    public float GetCamDistance()
    {
        return m_ActDistance;
    }

    public ECamPredefPosition GetCamPredefPos()
    {
        return m_CamPredefPosition;
    }

    public Quaternion GetPivotRotation()
    {
        return m_ParentTransform.rotation;
    }

    public void SetActRotation(float angle)
    {
        m_ActRotationY = angle;
    }

    public float GetActRotation()
    {
        return m_ActRotationY;
    }

    public Vector3 GetPosition()
    {
        return m_ThisTransform.position;
    }

    public Vector3 GetLookAtPosition()
    {
        return m_LookAtPos;
    }

    public void StopInterpolation()
    {
        m_Interpolation = false;
    }

    public void InterpolateFrom(CCameraGame src)
    {
        // Interpolation is turned off first so UpdatePosition yields this camera's own unblended
        // pose to measure against.
        m_Interpolation = false;
        // current position
        UpdatePosition();
        Vector3 toVector = src.GetPosition() - GetPosition();
        
        m_Interpolation = true;
        m_InterpolationPos = src.GetPosition();
        m_InterpolationLookAtPos = src.GetLookAtPosition();
        // The vertical arc scales with how far apart the cameras are, reaching full height at 4.5
        // units; 2.25 units apart gives 0.5, a peak lift of 0.25.
        m_InterpolationBumpFactor = Mathf.Min(toVector.magnitude / 4.5f, 1f);
        m_InterpolationTime = 0f;

        CopyRotation(src);
        // The source's pitch drag is taken over and then released so it eases back to a look-at
        // pitch.
        RotationDragBack(false);

        // The source stops blending so both cameras are not mid-handover at once.
        src.StopInterpolation();
    }

    private void InterpolatePosition(ref Vector3 aDestPos, ref Vector3 aDestLookAtPos)
    {
        if (m_Interpolation)
        {
            m_InterpolationTime += Time.deltaTime;
            // The blend lasts INTERPOLATE_TIME seconds; once the factor reaches 1 the flag drops
            // and the caller's positions pass through unchanged.
            float factor = CMathHelper.InterpolateFactor(m_InterpolationTime, INTERPOLATE_TIME, 3);
            
            if (factor < 1f)
            {
                // The sine is zero at both ends and peaks halfway, lifting position and look-at
                // together so the view direction keeps its shape.
                float bump = Mathf.Sin(factor * Mathf.PI) * INTERPOLATE_Y_BUMP * m_InterpolationBumpFactor;
                aDestPos = m_InterpolationPos + (aDestPos - m_InterpolationPos) * factor;
                aDestPos.y += bump;
                
                aDestLookAtPos = m_InterpolationLookAtPos + (aDestLookAtPos - m_InterpolationLookAtPos) * factor;
                aDestLookAtPos.y += bump;
            }
            else
                m_Interpolation = false;
        }
    }

    /*------------------------------------------------------------------------------------------------
    
    COLLISION DETECTION + RESPONSE FUNCTIONS

    ------------------------------------------------------------------------------------------------*/
    private void OnDrawGizmos()
    {
        if (m_DebugDraw)
        {
            Gizmos.color = new Color(1, 0, 0, 0.5f);
            Gizmos.DrawSphere(m_ThisTransform.position, m_CollisionSphereRadius);
        }
    }

    public void ReleaseActiveCollisions()
    {
        // Walks backward so RemoveAt does not skip the element that slides into the freed slot.
        for (int i = m_ActiveCollisions.Count - 1; i >= 0; i--)
        {
            m_ActiveCollisions[i].ShowCollider(false); // 'force hide' collided objects
            m_ActiveCollisions.RemoveAt(i);
        }
    }

    public bool IsInCollision()
    {
        return m_ActiveCollisions.Count > 0;
    }

    private void CheckForCollisions()
    {
        // find objects that are blocking the view of our char
        Vector3 vActDirection = m_ThisTransform.position - m_ParentTransform.position;
        // A sphere of radius 0.15 is swept from the pivot toward the camera for exactly their
        // distance, so only line-of-sight objects between them are hit.
        RaycastHit[] o_Hits = CTools.SphereCastAll(m_ParentTransform.position, 0.15f, vActDirection, vActDirection.magnitude, CPhysicalLayers.LayerToUInt(CPhysicalLayers.EPhysicalLayers.PL_CAMERA_LINEOFSIGHT));
        
        // find objects that are actually too close to our camera
        Collider[] o_Cols = CTools.OverlapSphere(m_ThisTransform.position, m_CollisionSphereRadius, CPhysicalLayers.LayerToUInt(CPhysicalLayers.EPhysicalLayers.PL_CAMERA_COLLISION));

        // deactivate old entries on the collision object-list
        for (int i = m_ActiveCollisions.Count - 1; i >= 0; i--)
        {
            // A listed collider is kept only if its CCameraCollider is among the sweep hits;
            // otherwise it is hidden and removed.
            int actRemoveIndex = -1;
            for (int h = 0; h < o_Hits.Length; h++)
            {
                CCameraCollider o_Coll = o_Hits[h].collider.gameObject.GetComponent<CCameraCollider>();
                if (o_Coll)
                {
                    if (m_ActiveCollisions[i] == o_Coll)
                    {
                        actRemoveIndex = i;
                        break;
                    }
                }
            }
            // can we find that entry in our collision hits?
            if (actRemoveIndex != -1)            
            {
                // hits are not enough, only take results that are influenced by our camera body too
                for (int c = 0; c < o_Cols.Length; c++)
                {
                    CCameraCollider o_Coll = o_Cols[c].gameObject.GetComponent<CCameraCollider>();
                    if (o_Coll)
                    {
                        if (m_ActiveCollisions[i] == o_Coll)
                        {
                            actRemoveIndex = i;
                            break;
                        }
                    }
                }
            }

            // if we couldn't find the object - disable collider and erase it from our list
            if (actRemoveIndex == -1)
            {
                m_ActiveCollisions[i].ShowCollider(false); // 'force hide' collided objects
                m_ActiveCollisions.RemoveAt(i);
            }
        }

        // The surviving entries are dropped without hiding and the list is rebuilt.
        // ShowCollider(true) is called again on every current hit each frame.
        m_ActiveCollisions.Clear();
        
        // activate physical layers on the found hits
        for (int x = 0; x < o_Hits.Length; x++)
        {
            // Sweep hits are added without a duplicate check; overlap results below are checked
            // against the list.
            CCameraCollider o_Coll = o_Hits[x].collider.gameObject.GetComponent<CCameraCollider>();
            if (o_Coll)
            {
                o_Coll.ShowCollider(true); // 'force show' collided objects
                m_ActiveCollisions.Add(o_Coll);
            }
        }

        // treat camera body collision objects independently
        for (int x = 0; x < o_Cols.Length; x++)
        {
            CCameraCollider o_Coll = o_Cols[x].gameObject.GetComponent<CCameraCollider>();
            if (o_Coll)
            {
                if (m_ActiveCollisions.Contains(o_Coll))
                    continue;
                o_Coll.ShowCollider(true); // 'force show' collided objects
                m_ActiveCollisions.Add(o_Coll);
            }
        }
    }

    /// <summary>
    /// Rotate the Pivot to match the look of our character.
    /// </summary>
    private void RotatePivot()
    {
        // get the heading from parent
        m_ParentTransform.rotation = Quaternion.AngleAxis(m_ActRotationY, Vector3.up);
    }
    
    // calculate the actual camera position angle starting from the pivot position
    private Vector3 PositionCamera()
    {
        // this is the vector of heading to the pivot
        Vector3 vParentToCamera;
        
        // Updates the pivot before its transform is read for the final point.
        CCameraManager.UpdatePivot();

        float fSquareDistance, fHeight;

        // The parabola is scaled so height equals m_MaxHeight at full distance. m_MaxDistance must
        // differ from m_MinDistance, or this divides by zero.
        float fA = m_MaxHeight / ((m_MaxDistance - m_MinDistance) * (m_MaxDistance - m_MinDistance));

        // check if we must return the camera back
        UpdatePinchPosition();

        // With the defaults of max 2, min 0 and height 2, fA is 0.5. Distance 1 gives 2 back and 2
        // up; 0.3 gives 0.6 back and 0.18 up.
        fSquareDistance = (m_MaxDistance - m_MinDistance) * m_ActDistance;  
        fHeight = fA * fSquareDistance * fSquareDistance; // calculate pos height
        fSquareDistance += m_MinDistance;

        // Local -Z is behind the pivot, so the camera sits behind and above it.
        vParentToCamera = new Vector3(0, fHeight, -fSquareDistance);

        return m_ParentTransform.TransformPoint(vParentToCamera);
    }

    public void UpdateFrom(CCameraGame src_cam)
    {
        float distance; 
        distance = src_cam.GetDistance();
        
        // The copied distance never goes under behind-character, so a through-eyes source does not
        // carry over.
        if (distance < DISTANCE_BEHIND_CHAR)
            distance = DISTANCE_BEHIND_CHAR;

        SetDistance(distance, true);
        SetActRotation(src_cam.GetActRotation());
        SetForcedInitDistance(distance);
    }

    private void UpdatePinchPosition()
    {
        if (!m_PinchReturn)
            return;
        
        // Each frame the gap shrinks by 20 × deltaTime of itself. At 60 fps, 1.3 toward 1 goes to
        // 1.2.
        float diff = m_ActDistance - m_DesiredDistance;
        diff -= diff * Time.deltaTime * 20f;

        // Ends within 0.001 of the target or when the gap crossed zero, which also catches frames
        // longer than 0.05 s.
        if ((m_ActDistance > m_DesiredDistance) && (diff <= 0.001f) || 
            (m_ActDistance < m_DesiredDistance) && (diff >= -0.001f))
        {
            diff = 0f;
            m_PinchReturn = false;
        }
        m_ActDistance = m_DesiredDistance + diff;
    }

    public void EnableDesaturation(bool state)
    {
    }

    private void CalculateCollisionSphere()
    {
        // Unity's fieldOfView is vertical; the horizontal angle is derived from the aspect ratio.
        float view_angle_rad = m_Camera.fieldOfView * Mathf.Deg2Rad;
        float horz_angle_rad = 2f * Mathf.Atan(Mathf.Tan(view_angle_rad / 2f) * m_Camera.aspect);
        float halfwidth_normalized = m_Camera.nearClipPlane / Mathf.Cos(horz_angle_rad / 2f);
        // The result is never smaller than the distance to a near-plane corner. With 60 degrees,
        // 16:9 and near 0.3 it gives about 0.50 against a corner distance of about 0.46.
        m_CollisionSphereRadius = halfwidth_normalized / Mathf.Cos(view_angle_rad / 2f);
    }

    public void SetForcedInitDistance(float dist)
    {
        m_ForcedInitDistance = dist;
    }
    public bool InitCamPosAndRotSet()
    {
        return m_InitPosRotSet;
    }

    public void SetInitCamPosAndRot()
    {
        // Runs once; later calls return until the flag is reset, which nothing shown does.
        if (m_InitPosRotSet)
            return;
        CCharacter character = CTools.GetGOParentCharacter(gameObject);
        SetDistance(character.GetInitCamDist(), true);
        // Through Rotate this adds the angle to the yaw, clears the get-back time and lowers the
        // drag accumulator by the angle's size.
        Rotate(new Vector2(character.GetInitCamHorAngle(), 0));    
        m_InitPosRotSet = true;
    }
}
