using UnityEngine;
using System.Collections.Generic;

// On the level's real-time shadow objects (shadow casting lights, shadow projectors). They are shown only while shadows are
// enabled and the enhanced graphics mode is on; otherwise the characters' blob shadows stand in.
public class CShadows : MonoBehaviour
{
    private static List<CShadows> s_Objects = new List<CShadows>();
    private static bool s_Enabled = true;

    //-------------------------------------------------------------------
    void Awake()
    {
        s_Objects.Add(this);
        // Applies the current setting at once, so objects created after an EnableShadows call
        // still match it.
        gameObject.SetActive(ShadowsShown());
    }

    //-------------------------------------------------------------------
    void OnDestroy()
    {
        s_Objects.Remove(this);
    }

    //-------------------------------------------------------------------
    public static void EnableShadows(bool enable)
    {
        s_Enabled = enable;

        // Iterates over a copy, so the loop survives the list changing while objects are activated
        // or deactivated.
        foreach (CShadows obj in s_Objects.ToArray())
        {
            obj.gameObject.SetActive(ShadowsShown());
        }
    }

    //-------------------------------------------------------------------
    static bool ShadowsShown()
    {
        return s_Enabled && CLevelInit.IsEnhGFXModeEnabled();
    }
}
