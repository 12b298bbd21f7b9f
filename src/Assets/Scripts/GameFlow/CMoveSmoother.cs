using UnityEngine;

// On an action camera hung on a character rig: the camera follows the pose it has on the rig with a lag instead of rigidly.
public class CMoveSmoother : MonoBehaviour
{
    private const float c_FollowSpeed = 4.0f;

    private Transform   m_Rig;
    private Vector3     m_LocalPos;
    private Quaternion  m_LocalRot;
    private Vector3     m_Pos;
    private Quaternion  m_Rot;
    private bool        m_Inited = false;
    private bool        m_UpdateRotation = true;

    //-------------------------------------------------------------------
    void OnEnable()
    {
        m_Rig = transform.parent;
        m_LocalPos = transform.localPosition;
        m_LocalRot = transform.localRotation;
        m_Pos = transform.position;
        m_Rot = transform.rotation;
        m_UpdateRotation = true;
        m_Inited = true;
    }

    //-------------------------------------------------------------------
    void LateUpdate()
    {
        if (!m_Inited || m_Rig == null)
        {
            return;
        }

        float f = Mathf.Clamp01(Time.deltaTime * c_FollowSpeed);

        m_Pos = Vector3.Lerp(m_Pos, m_Rig.TransformPoint(m_LocalPos), f);
        if (m_UpdateRotation)
        {
            m_Rot = Quaternion.Slerp(m_Rot, m_Rig.rotation * m_LocalRot, f);
        }
        transform.position = m_Pos;
        transform.rotation = m_Rot;
    }

    //-------------------------------------------------------------------
    // false: the camera keeps its current direction (the run is over, only the position still follows)
    public void SetUpdateRotation(bool update)
    {
        m_UpdateRotation = update;
    }

    //-------------------------------------------------------------------
    // back to the pose on the rig, ready for the next use of the camera
    public void Deinit()
    {
        if (!m_Inited)
        {
            return;
        }
        transform.localPosition = m_LocalPos;
        transform.localRotation = m_LocalRot;
        m_Inited = false;
    }
}
