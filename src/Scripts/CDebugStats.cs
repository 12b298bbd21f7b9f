using UnityEngine;

// Debug builds: a multi-finger tap shows or hides the frame rate label (CGUIFPSLabel).
public class CDebugStats
{
    private static CGUIFPSLabel s_FPSLabel = null;

    //-------------------------------------------------------------------
    public static void ToggleDebugStats()
    {
        if (!Debug.isDebugBuild)
        {
            return;
        }
        if (s_FPSLabel == null)
        {
            s_FPSLabel = Object.FindObjectOfType(typeof(CGUIFPSLabel)) as CGUIFPSLabel;
        }
        if (s_FPSLabel != null)
        {
            s_FPSLabel.gameObject.SetActive(!s_FPSLabel.gameObject.activeInHierarchy);
        }
    }
}
