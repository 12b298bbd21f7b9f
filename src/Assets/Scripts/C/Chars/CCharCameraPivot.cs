using UnityEngine;
using System.Collections;

/*
	Camera pivot is a focus point that always aims at the parent character's head bone, but can be anywhere on the body
	and has some advanced automatic focusing features.
*/

public class CCharCameraPivot : MonoBehaviour
{
    // Const -------------------------------------------------------------------
    private const float         c_ShiftDistance                     = 1.00f;                      // how much position is shifted on a shoulder
    private const float         c_ShiftTime                         = 0.50f;                      // time in seconds

    // Private -----------------------------------------------------------------
	private Transform			m_Transform;

    /// <summary>
    /// Used twice: as the initial local position in Awake, and as the look-from height above the
    /// parent in UpdateOnDemand.
    /// </summary>
    private Vector3             m_ParentPivotOffset                 = new Vector3(0, 1.80f, 0);     // play around with this value to set the Y height
    private Vector3             m_ParentHeadOffset                  = new Vector3(-0.4f, 0, 0);     // play around with this value to set the X and Z pos of the vertex

	private bool				m_InheritRotation					= true;
	private Transform			m_ParentBoneTransform				= null;
	private Transform			m_ParentTransform					= null;
    private CCharacter          m_ParentChar                        = null;
    private Vector3             m_LastBodyDelta                     = new Vector3(0,0,0);    // when character should be dead, we just keep last known body delta
	private bool  				m_CameraPivotInited					= false;
	private bool				m_InheritPosition					= true;		// should pivot inherit position from its parent?

    private int                 m_ShiftState                        = 0;
    private Vector3             m_ShiftVector                       = new Vector3(0.0f, 0.0f, 0.0f);
    private Vector3             m_ShiftPerpVector                   = new Vector3(0.0f, 0.0f, 0.0f);

	void Awake()
	{
		m_Transform						= transform;

		// needs to be routined because our parent isn't inited yet when we call this from awake
		StartCoroutine(SetParent(transform.parent.gameObject));

		m_Transform.localPosition = m_ParentPivotOffset;
	}

	/// <summary>
	/// Waits one fixed step so the parent is set up. The head bone is found by a path built from
	/// the parent's name under "_Characters/", so the parent must sit there under that exact name.
	/// </summary>
	private IEnumerator SetParent(GameObject new_parent)
	{
		yield return new WaitForFixedUpdate();

		transform.parent				= new_parent.transform;
        m_ParentTransform				= new_parent.transform;

		// locate the bone so I can track position of the bone
		string bone_path = "_Characters/" + new_parent.name + CCharacter.GetHeadPath();
		GameObject go = GameObject.Find(bone_path);

		m_ParentBoneTransform = go.transform;

        m_ParentChar = m_ParentTransform.gameObject.GetComponent<CCharacter>();
		m_CameraPivotInited = true;
	}

	public void UpdateOnDemand()
	{
        if (!m_InheritRotation)
           return;
    
        // Until SetParent has finished, the bone, parent and character references are still null.
        if (!m_CameraPivotInited)
           return;

        if (CCameraManager.GetActCameraScript() != null)
        {
            // if char isn't dead, do normal cam behavior
            Vector3 lookAtPos = m_ParentBoneTransform.position + Quaternion.Euler(0f, CCameraManager.GetActCameraScript().GetActRotation(), 0f) * m_ParentHeadOffset;

            if (m_ParentChar.GetCurrState() != ECharStates.DEAD && m_ParentChar.GetCurrState() != ECharStates.INCAPACITATED)
            {
                float t = CCameraManager.GetActCameraScript().GetCamDistance();

                Vector3 lookFromPos = m_ParentTransform.position + m_ParentPivotOffset;

                // t comes from the camera distance. With t = 0 the pivot sits on the head-side
                // look-at point, and with t = 1 it sits on the body point raised by
                // m_ParentPivotOffset. The shoulder shift is added on top.
                m_Transform.position = Vector3.Lerp(lookAtPos, lookFromPos, t) + m_ShiftVector;

                // Kept so the dead or incapacitated branch can keep the last offset from the head.
                m_LastBodyDelta = lookAtPos - m_Transform.position;
            }
            // if char is dead or incap, use last known delta so rotation isn't flat
            else
            {
                m_Transform.position = lookAtPos + m_LastBodyDelta + new Vector3(0,1,0) + m_ShiftVector;
            } // end if
        } // end if
    } // end method

    /// <summary>
    /// The pivot is re-parented only when both inherit flags are true. Turning either flag off
    /// detaches it, and it then stays at its world position.
    /// </summary>
    public void InheritParentRotation(bool state)
    {
        m_InheritRotation = state;
    
        // no longer a child of transform? null it
        if (state == false && m_Transform.parent != null)
            m_Transform.parent = null;
        // we are no longer own any of our own rotation, assign parent
        else if (m_InheritPosition == true && m_InheritRotation == true && m_Transform.parent == null)
            m_Transform.parent = m_ParentTransform;
    }

	public void InheritParentPosition(bool state)
	{
		m_InheritPosition = state;

		// no longer a child of transform? null it
		if (state == false && m_Transform.parent != null)
			m_Transform.parent = null;
		// we are no longer own any of our own rotation, assign parent
		else if (m_InheritPosition == true && m_InheritRotation == true && m_Transform.parent == null)
			m_Transform.parent = m_ParentTransform;
	}

	public bool DoesInheritParentPosition()
    {
		return m_InheritPosition;
    }

	public bool DoesInheritParentRotation()
	{
		return m_InheritRotation;
	}

    /// <summary>
    /// A direction of -1 or 1 shifts to one side; any other value eases back to no shift. The
    /// coroutine is started by name so StopCoroutine can cancel a shift that is still running.
    /// </summary>
    public void ShiftPivot(int direction, Vector3 envBackVector)
    {
        // already in
        if (m_ShiftState == direction)
            return;

        m_ShiftPerpVector = envBackVector;

        StopCoroutine("ShiftPivotLocal");
        StartCoroutine("ShiftPivotLocal", direction);
    }
    
    public IEnumerator ShiftPivotLocal(int direction)
    {
        // Starting from the current vector lets an interrupted shift carry on from where it was,
        // without a jump.
        Vector3 startShiftVector = m_ShiftVector;
        Vector3 endShiftVector = Vector3.zero;
        bool zeroShiftVector = false;
        
        m_ShiftState = direction;

        // relative to side and up axis
        if (direction == -1)
            endShiftVector = -Vector3.Cross(m_ShiftPerpVector, Vector3.up) * c_ShiftDistance;
        else if (direction == 1)
            endShiftVector = Vector3.Cross(m_ShiftPerpVector, Vector3.up) * c_ShiftDistance;
        else
        {
            zeroShiftVector = true;
        } // end if

        float startTime = Time.time;

        // interpolate over cam zoom time
        while ((Time.time - startTime) < c_ShiftTime)
        {
            // t runs from 0 to 1 over c_ShiftTime (0.5 s).
            float t = CMathHelper.InterpolateFactor(Time.time - startTime, c_ShiftTime, 2);

            if (zeroShiftVector)
                m_ShiftVector = startShiftVector * (1.0f - t);
            else
                m_ShiftVector = startShiftVector + ((endShiftVector - startShiftVector) * (t));
        
            yield return 0;
        } // end visible time
        
        // Snaps to the exact end value, because the last loop frame usually ends with t below 1.
        if (zeroShiftVector)
            m_ShiftVector = Vector3.zero;
        else
            m_ShiftVector = endShiftVector;
    }
};
