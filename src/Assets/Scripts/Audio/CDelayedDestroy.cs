using UnityEngine;
using System.Collections;

// Destroys its game object once the given time (a one-shot sound's length) has passed.
public class CDelayedDestroy : MonoBehaviour
{
    //-------------------------------------------------------------------
    public void Init(float delay)
    {
        StartCoroutine(DestroyDelayed(delay));
    }

    //-------------------------------------------------------------------
    IEnumerator DestroyDelayed(float delay)
    {
        yield return new WaitForSeconds(delay);
        Destroy(gameObject);
    }
}
