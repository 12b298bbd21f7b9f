using UnityEngine;
using System.Collections;


/// <summary>
/// Controls the shooting particle effects on surface hit.
/// </summary>
public class CEffectBulletHit : MonoBehaviour
{

    public enum EHitType
    {
        BODY_HIT    = 0,
        DIRT_HIT    = 1
    };


    private GameObject m_Emitter = null;
    public  Vector3 m_rot;
    private AudioSource m_AudioSource;

    /// <summary>
    /// Creates a holder object at pos that plays the effect after delay and then destroys itself.
    /// </summary>
    public static void CreateBulletHitEffect( Vector3 pos, Vector3 dir, EHitType hitType, float delay = 0 )
    {
        GameObject baseEmpty    = new GameObject( "BulletHitPoint" );
        baseEmpty.transform.position = pos;

        if ( hitType == EHitType.BODY_HIT )
        {
            pos -= dir.normalized * 0.15f; // push so we fix visibility glare :)
        }

        CEffectBulletHit script = baseEmpty.AddComponent< CEffectBulletHit >();
        script.InitCor( pos, dir, hitType, delay );
    }

    //--------------------
    // Private
    //--------------------
    
    private void InitCor( Vector3 pos, Vector3 dir, EHitType hitType, float delay = 0 )
    {
        StartCoroutine( Init( pos, dir, hitType, delay ) );
    }

    /// <summary>
    /// Instantiates a hit surface Fx (dirt or body blood) and plays a hit sound.
    /// </summary>
    /// <param name="hitPos">The hit position.</param>
    /// <param name="direction">The direction of the shot.</param>
    /// <param name="type">The kind of surface hit.</param>
    /// <param name="delay">Seconds to wait before showing the effect.</param>
    private IEnumerator Init( Vector3 hitPos, Vector3 direction, EHitType type, float delay = 0 ) 
    {
        // A delay of zero or less shows the effect in the same frame.
        if ( delay > 0.0f ) {
            yield return new WaitForSeconds( delay );
        }

        if ( type == EHitType.BODY_HIT ) 
        {
            m_Emitter = Instantiate( Resources.Load( "Prefabs/Particles/HitBlood" ) ) as GameObject;
        }
        else 
        {
            m_Emitter = Instantiate( Resources.Load( "Prefabs/Particles/HitDust" ) ) as GameObject;
        }

        m_Emitter.transform.parent = transform;
        m_Emitter.transform.localPosition = Vector3.zero;
        // The particle up axis is turned to point back along the shot.
        m_Emitter.transform.rotation    = Quaternion.FromToRotation( Vector3.up, -direction );

        // play sound if sounds are enabled
        if ( CGameSounds.AreSoundsEnabled() ) 
        {
            m_AudioSource           = gameObject.AddComponent< AudioSource >();
            // The same clip plays for body and dirt hits.
            AudioClip aud_clip      = (AudioClip) Resources.Load( "Sounds/hit_earth_01" );
            m_AudioSource.clip      = aud_clip;
            m_AudioSource.Play();
        }

        yield return 0;

        StartCoroutine( KillMe() );
    }
    
    /// <summary>
    /// Emission stops 0.25 s after the effect appears. Existing particles get 2 s more before the
    /// emitter and holder are destroyed, about 2.25 s in all.
    /// </summary>
    private IEnumerator KillMe()
    {
        yield return new WaitForSeconds( 0.25f );
        // stop refilling the emitter
        if ( m_Emitter != null ) 
        {
            m_Emitter.gameObject.GetComponent<ParticleEmitter>().emit = false;
        }

        yield return new WaitForSeconds( 2.0f );

        // kill the emitter
        Destroy( m_Emitter );
        // kill us
        Destroy( gameObject );
    }
}
