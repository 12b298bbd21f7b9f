// Stand-in for the Fog of War plug-in (Tasharen FOWSystem/FOWRevealer, project-modified).
// A stand-in written from the game's call sites: it keeps what is set and draws no fog.
using UnityEngine;

public class FOWSystem : MonoBehaviour
{
    public enum LOSChecks { None, OnlyOnce, EveryUpdate }

    public static FOWSystem instance;

    private static bool s_EnabledByOptions;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    // Redraws the fog at once: there is no fog texture here.
    public void ForcedUpdate()
    {
    }

    public static bool GetEnabledByOptions()
    {
        return s_EnabledByOptions;
    }

    public static void SetEnabledByOptions(bool enable)
    {
        s_EnabledByOptions = enable;
    }

    public static void ToggleEnabledByOptions()
    {
        s_EnabledByOptions = !s_EnabledByOptions;
    }

    // Swaps the surfaces' shaders for the fogged ones: nothing is drawn here.
    public static void SwitchSurfaceShaders(bool fogged)
    {
    }
}

public class FOWRevealer : MonoBehaviour
{
    public bool isActive;
    public Vector2 range;
    public FOWSystem.LOSChecks lineOfSightCheck;
}
