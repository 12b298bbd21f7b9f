using UnityEngine;
using System.Collections;


/// <summary>   Controls explosion fx destruction when particle instance finishes. </summary>
public class CEffectExplosion : MonoBehaviour 
{
    private ParticleSystem      m_ParticleSystem;
    private GameObject          m_ExplosionParticle;


    // Private methods.

    private IEnumerator Start() {

        // The particle object is a child, so destroying this object at the end removes it too.
        m_ExplosionParticle = Instantiate( Resources.Load( "Prefabs/Particles/Explosion" ) ) as GameObject;
        m_ExplosionParticle.transform.parent = transform;
        m_ExplosionParticle.transform.localPosition = Vector3.zero;
        
        // play sound if sounds are enabled
        if ( CGameSounds.AreSoundsEnabled() ) 
        {
            AudioSource aud_source      = gameObject.AddComponent< AudioSource >();
            AudioClip a_clip            = (AudioClip) Resources.Load( "Sounds/grenade_new1" );
            aud_source.volume          *= 0.6f; // a bit quieter than usual fx
            aud_source.clip             = a_clip;
            aud_source.Play();
        }

        //Injecting a shooting event
        CEventTrigger.InitShootingAwareEvenTriggers(this.transform.position);

        m_ParticleSystem            = m_ExplosionParticle.GetComponent< ParticleSystem >();

        // The holder lives for the particle system's duration; the sound and particles end with
        // it.
        yield return new WaitForSeconds( m_ParticleSystem.duration );

        Destroy( m_ParticleSystem );
        Destroy( gameObject );
    }
}
