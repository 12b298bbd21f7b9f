/*
 * Turns an equipment preview model about the world up axis and can grow it from zero to its
 * original scale. Both use real time instead of Time.deltaTime, so they keep moving when the time
 * scale is zero.
 */
using UnityEngine;
using System.Collections;

public class CGUIEqPreviewItem : MonoBehaviour
{
    float m_InitScale = 0f;
    Transform m_Transform = null;
    float m_LastTimeChecked = 0f;

    void Awake()
    {
        m_Transform = gameObject.transform;
        // Only the x component is stored; ShowItem restores it uniformly on all three axes.
        m_InitScale = gameObject.transform.localScale.x;
        m_Transform.localEulerAngles = new Vector3(270f, 0f, 0f);
        m_LastTimeChecked = Time.realtimeSinceStartup;
    }

    void Update()
    {
        // Rotates 50 degrees per real second: a 0.02 s frame turns the model by 1 degree.
        transform.Rotate(Vector3.up * (Time.realtimeSinceStartup - m_LastTimeChecked) * 50f, Space.World);
        m_LastTimeChecked = Time.realtimeSinceStartup;
    }

    IEnumerator ShowItem()
    {
        float scale = 0f;
        float lastShowTime = Time.realtimeSinceStartup;
        m_Transform.localScale = Vector3.zero;

        // The loop progress grows by 1500 times the real seconds elapsed per frame, so a 0.02 s
        // frame adds 30 and the loop usually ends after one step. The final line then sets the
        // exact full scale.
        for (float i = 0f; i < 1f; i += (Time.realtimeSinceStartup - lastShowTime) * 1500f)
        {
            scale = Mathf.Lerp(0f, m_InitScale, i);
            m_Transform.localScale = new Vector3(scale, scale, scale);
            lastShowTime = Time.realtimeSinceStartup;
            yield return null;
        }
        m_Transform.localScale = new Vector3(m_InitScale, m_InitScale, m_InitScale);
    }
}
