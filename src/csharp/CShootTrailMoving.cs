/*
 * CreateShootTrail builds a GameObject holding this component and a two-point LineRenderer. Each
 * Update advances the travelled distance by speed × deltaTime, moves the head along the normalized
 * direction and draws the line from up to 1.5 units behind the head. At the full distance the
 * object snaps to the end, spawns the dirt hit if the shot hits the level, and destroys itself.
 */
using UnityEngine;

// The visible trail of one shot: a short streak flying from the muzzle along the shot at the bullet speed;
// a shot that hits the level raises dust where it ends.
public class CShootTrailMoving : MonoBehaviour
{
    private const float c_StreakLength = 1.5f;

    private LineRenderer    m_Line;
    private Vector3         m_Origin;
    private Vector3         m_Direction;
    private float           m_Distance;
    private float           m_Speed;
    private bool            m_HitsLevel;
    private float           m_Travelled = 0.0f;

    //-------------------------------------------------------------------
    public static void CreateShootTrail(Vector3 origin, Vector3 direction, float distance, float speed, bool hitsLevel)
    {
        GameObject go = new GameObject("ShootTrail");
        go.transform.position = origin;
        go.transform.rotation = Quaternion.LookRotation(direction);

        CShootTrailMoving trail = go.AddComponent<CShootTrailMoving>();
        trail.m_Origin = origin;
        trail.m_Direction = direction.normalized;
        trail.m_Distance = distance;
        trail.m_Speed = speed;
        trail.m_HitsLevel = hitsLevel;
        trail.m_Line = go.AddComponent<LineRenderer>();
        trail.m_Line.SetVertexCount(2);
        trail.m_Line.SetWidth(0.04f, 0.01f);
    }

    //-------------------------------------------------------------------
    void Update()
    {
        // A speed of zero or less jumps straight to the end, so the trail finishes on its first
        // frame.
        m_Travelled = m_Speed > 0.0f ? m_Travelled + m_Speed * Time.deltaTime : m_Distance;

        if (m_Travelled < m_Distance)
        {
            transform.position = m_Origin + m_Direction * m_Travelled;
            // The tail is clamped at the origin, e.g. at 1.0 travelled the streak spans 0 to 1.0,
            // and at 4.0 it spans 2.5 to 4.0.
            m_Line.SetPosition(0, m_Origin + m_Direction * Mathf.Max(0.0f, m_Travelled - c_StreakLength));
            m_Line.SetPosition(1, transform.position);
            return;
        }

        transform.position = m_Origin + m_Direction * m_Distance;
        if (m_HitsLevel)
        {
            CEffectBulletHit.CreateBulletHitEffect(transform.position, m_Direction, CEffectBulletHit.EHitType.DIRT_HIT);
        }
        Destroy(gameObject);
    }
}
