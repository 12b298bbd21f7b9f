/*
 * Throw takes the start velocity and flight time from the shared CGrenadeTrajectory and records
 * the throw time. Update then places the grenade on a constant-gravity path each frame until the
 * flight time has passed, and calls Explode once. Explode spawns either a blast effect with area
 * damage and a notice to TERRORIST characters, or a timed smoke trigger sphere. It then destroys
 * the trail and the grenade. The static helpers give the minimum and maximum throw range.
 */
using UnityEngine;
using System.Collections;

// A thrown grenade (on the GrenadeModel prefab): flies its parabola to the target spot, then goes off.
public class CGrenade : MonoBehaviour
{
    private const float c_BaseMaxThrowDistance = 12.0f;
    private const float c_SmokeRadius = 3.0f;
    private const float c_SmokeLifeTime = 60.0f;

    private GameObject m_TrailGO = null;
    private Vector3 m_StartPos;
    private Vector3 m_StartVelocity;
    private float m_FlyTime = 0.0f;
    private float m_ThrowTime = 0.0f;
    private int m_GrenadeType = 0;   // 0 frag, 1 flashbang, 2 smoke (the ThrowGrenade event index)
    private bool m_Flying = false;

    // never closer than the blast radius
    public static float GetBasicMinThrowDistance(CCharacter thrower)
    {
        return CAreaDamage.GetBaseExplosionRadius(CAreaDamage.EExplosionType.FRAG_GRENADE);
    }

    public static float GetBasicMaxThrowDistance(CCharacter thrower)
    {
        int skill = thrower.GetSkillComponent().GetCharSkill(CCharSkills.ECharSkills.GRENADE);
        // Maximum range grows with the thrower's grenade skill: 12 plus the skill bonus, e.g. a
        // bonus of 3 gives 15.
        return c_BaseMaxThrowDistance + CCharSkills.GetGrenadeSkillDistanceAdd(skill);
    }

    public void SetTrailGO(GameObject trail)
    {
        m_TrailGO = trail;
    }

    public void Throw(Vector3 destination, int grenadeType)
    {
        m_GrenadeType = grenadeType;
        m_StartPos = transform.position;

        CGrenadeTrajectory trajectory = CGrenadeTrajectory.GetInstance();
        trajectory.Compute(m_StartPos, destination);
        m_StartVelocity = trajectory.GetStartVelocity();
        m_FlyTime = trajectory.GetFlyTime();
        m_ThrowTime = Time.time;
        m_Flying = true;
    }

    void Update()
    {
        if (!m_Flying)
        {
            return;
        }

        // Clamping t to the flight time puts the last frame exactly on the landing point, not past
        // it; e.g. with a flight of 1.2 s and a frame at 1.25 s, t is 1.2.
        float t = Mathf.Min(Time.time - m_ThrowTime, m_FlyTime);
        // Projectile formula p0 + v0·t + ½·g·t², using Unity's Physics.gravity.
        transform.position = m_StartPos + m_StartVelocity * t + 0.5f * Physics.gravity * t * t;

        if (t >= m_FlyTime)
        {
            // Cleared first so that no later Update runs Explode again.
            m_Flying = false;
            Explode();
        }
    }

    private void Explode()
    {
        Vector3 pos = transform.position;

        // Types 0 and 1 share the blast path and differ only in the explosion type passed to the
        // damage; any other value is handled as smoke.
        if (m_GrenadeType == 0 || m_GrenadeType == 1)
        {
            GameObject explosion = new GameObject("GrenadeExplosion");
            explosion.transform.position = pos;
            explosion.AddComponent<CEffectExplosion>();

            CAreaDamage.SimulateExplosion(pos, m_GrenadeType == 0 ? CAreaDamage.EExplosionType.FRAG_GRENADE : CAreaDamage.EExplosionType.FLASHBANG);
            CCharacterManager.NotifyCharactersAboutExplosion(ECharType.TERRORIST, pos);
        }
        else
        {
            // the smoke cloud: a shot through it has less chance to hit (CTools.IsSmokeBetweenChars, CCombatMath)
            GameObject smoke = new GameObject("SmokeZone");
            smoke.transform.position = pos;
            SphereCollider cloud = smoke.AddComponent<SphereCollider>();
            cloud.isTrigger = true;
            cloud.radius = c_SmokeRadius;
            smoke.AddComponent<CPhysicalLayers>().m_SmokeZone = true;
            // The cloud removes itself after c_SmokeLifeTime (60) seconds.
            Destroy(smoke, c_SmokeLifeTime);
        }

        if (m_TrailGO)
        {
            Destroy(m_TrailGO);
        }
        Destroy(gameObject);
    }
}
