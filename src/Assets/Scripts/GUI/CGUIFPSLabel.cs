/*
 * Shows a rolling frame-rate and frame-time readout in debug builds. It averages the last 64 frame
 * durations kept in a ring buffer. The static getters return the latest figures from the instance
 * that Start registers.
 */
using UnityEngine;

public class CGUIFPSLabel : MonoBehaviour
{
	private const int NUM_SAMPLES = 64;

	int m_SampleCounter = 0;

    int m_Ms = 0;
    int m_Fps = 0;

    float m_SampleSum = 0;
    float[] m_Samples = new float[NUM_SAMPLES];

    static CGUIFPSLabel s_Instance = null;

    static public bool s_ShowItemDebugInfo = false;

    int m_GamesPlayed;
    UILabel m_Label;

    void Start()
    {
	    s_Instance = this;

	    // Outside debug builds the object is deactivated before the label is looked up, so Update
	    // never runs there.
	    if(!UnityEngine.Debug.isDebugBuild)
	    {
		    gameObject.SetActive(false);
		    return;
	    }
	    
        m_Label = CTools.FindLabel( gameObject );
    }

    public static void ResetStaticVars()
    {
        s_Instance = null;
    }

    public static void SetDebugText( string text )
    {
    }

    void Update()
    {
        // While time is frozen, for example by ToggleMissionEndPanel, the label is blanked and no
        // sample is taken.
        if ( Time.timeScale == 0 )
        {
            m_Label.text = string.Empty;
            return;
        }

        // Running sum: subtract the slot about to be overwritten, store the new delta, add it.
        // With 64 frames of 0.02 s the sum is 1.28, the average 0.02, giving 50 fps and 20 ms.
        // Until the buffer fills, the empty slots count as zero.
        m_SampleSum -= m_Samples[m_SampleCounter];
        m_Samples[m_SampleCounter++] = Time.deltaTime;
        m_SampleSum += Time.deltaTime;

        if ( m_SampleCounter >= NUM_SAMPLES )
            m_SampleCounter = 0;

        float avgTime = m_SampleSum / NUM_SAMPLES;

        m_Fps = (int)( 1.0f / avgTime );
        m_Ms = (int)(avgTime * 1000.0f);

        if (CTools.PlayedOnComputer())
	        m_Label.text = string.Empty + CLevelInit.gameVersion + "\n"
		        + "fps:" + m_Fps + "/" + m_Ms + "ms";
	    else
            m_Label.text = "fps:" + m_Fps + "/" + m_Ms + "ms" + "\n";
    }

    public static int GetCurrFPS()
    {
        return s_Instance.m_Fps;
    }

    public static int GetCurrMs()
    {
        return s_Instance.m_Ms;
    }

}
