/*
 * Plays the attached particle system as a timed flash. Show restarts a coroutine that turns
 * emission on, waits the given seconds, then turns emission off and stops the system.
 */
using UnityEngine;
using System.Collections;
public class CWeaponFlash : MonoBehaviour
{
    private ParticleSystem m_ParticleSystem;

    // Use this for initialization
    void Start()
    {
        m_ParticleSystem = GetComponent<ParticleSystem>();
    }

    public void Show(float time)
    {
        // Cancelling the running coroutine first keeps an earlier call's timer from stopping a
        // flash that a later call has just started.
        StopAllCoroutines();
        StartCoroutine(ShowCor(time));
    }

    IEnumerator ShowCor(float time)
    {
        m_ParticleSystem.Play();
        m_ParticleSystem.enableEmission = true;
        yield return new WaitForSeconds(time);
        m_ParticleSystem.enableEmission = false;
        m_ParticleSystem.Stop();
    }

    string GetParentName()
    {
        GameObject g = gameObject;
        while (true)
        {
            g = g.transform.parent.gameObject;
            if (g.GetComponent<CCharacter>() != null)
                return g.name;
        }
    }
}
