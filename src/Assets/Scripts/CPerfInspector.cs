using UnityEngine;

// Watches the frame rate of a running level and warns in the log when it stays below c_MinFPS over a sample period.
public class CPerfInspector : MonoBehaviour
{
    private const float c_SampleTime = 5.0f;
    private const float c_MinFPS = 15.0f;

    private float   m_SampleStartTime;
    private int     m_SampleStartFrame;

    //-------------------------------------------------------------------
    void Start()
    {
        m_SampleStartTime = Time.realtimeSinceStartup;
        m_SampleStartFrame = Time.frameCount;
    }

    //-------------------------------------------------------------------
    void Update()
    {
        float elapsed = Time.realtimeSinceStartup - m_SampleStartTime;

        if (elapsed < c_SampleTime)
        {
            return;
        }

        float fps = (Time.frameCount - m_SampleStartFrame) / elapsed;
        if (fps < c_MinFPS)
        {
            Debug.LogWarning("CPerfInspector: low frame rate " + fps.ToString("F1") + " fps in " + Application.loadedLevelName);
        }

        m_SampleStartTime = Time.realtimeSinceStartup;
        m_SampleStartFrame = Time.frameCount;
    }
}
