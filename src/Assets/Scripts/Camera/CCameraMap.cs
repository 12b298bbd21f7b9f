using UnityEngine;

/// <summary>
/// Overhead camera for tactical overview
/// </summary>
public class CCameraMap : MonoBehaviour {

    #region MEMBERS
    public static CCameraMap s_Instance = null;

    private Vector2 m_MovementMax;
    private Vector2 m_MovementMin;

    private float m_DefaultHeight = 35;
    #endregion

    #region EXT_FUNCTIONS

    // Awake is called before start, hence variables are initialized in start

    //Called before Start()
    private void Awake()
    {
    }

    void Start()
    {
        // In levels that are not playable the object destroys itself before registering, so
        // s_Instance keeps its previous value.
        if (!CLevelInit.IsPlayableLvl())
        {
            Destroy(gameObject);

            return;
        }

        s_Instance = this;

        CLevelInit.GetOvrhdCamLevelValues(out m_MovementMax, out m_MovementMin);

        // unrealistic: move init camera to most fitting start pos (player pivot)
        transform.position = CLevelInit.GetInitMapCamPos();

        // Fix initial viewport	
        if (CTools.PlayedOnComputer())
        {
            // The viewport covers the left 70% of the screen. The PC layout is 60% high starting
            // at 19%; the other layout is 80% high starting at 10%.
            camera.rect = new Rect(0.0f, 0.19f, 0.7f, 0.6f);
        }
        else
        {
            camera.rect = new Rect(0.0f, 0.1f, 0.7f, 0.8f);
        }
    }

    public static void DestroyCam()
    {
        Destroy(s_Instance.gameObject);
    }

    public static void ResetStaticVars()
    {
        s_Instance = null;
    }

    public static void Toggle(bool enable)
    {
        s_Instance.gameObject.camera.enabled = enable;
    }

    /// <summary>
    /// Bounds are read again on every call, so later changes to them take effect at once. The drag
    /// is scaled by height over the default 35, multiplied by 0.25 and inverted. Example: a drag of
    /// (10, 0) moves x by -2.5 at height 35 and by about -3.2 at height 45.
    /// </summary>
    public static void MoveCam(Vector3 delta_drag)
    {
        // For level with more detail (smaller than actual ShadowRanger maps)
        CLevelInit.GetOvrhdCamLevelValues(out s_Instance.m_MovementMax, out s_Instance.m_MovementMin);

        // Modify related to height
        delta_drag *= ((float)s_Instance.gameObject.transform.position.y / s_Instance.m_DefaultHeight);

        Vector3 globalMovement = Vector3.zero;

        // Make movement
        globalMovement = s_Instance.gameObject.transform.position + new Vector3(-delta_drag.x * 0.25f, 0, -delta_drag.y * 0.25f);

        // Clamp bounds
        if (globalMovement.x > s_Instance.m_MovementMax.x)
        {
            globalMovement.x = s_Instance.m_MovementMax.x;
        }
        else if (globalMovement.x < s_Instance.m_MovementMin.x)
        {
            globalMovement.x = s_Instance.m_MovementMin.x;
        }

        // The bounds are Vector2, so their y component limits world z.
        if (globalMovement.z > s_Instance.m_MovementMax.y)
        {
            globalMovement.z = s_Instance.m_MovementMax.y;
        }
        else if (globalMovement.z < s_Instance.m_MovementMin.y)
        {
            globalMovement.z = s_Instance.m_MovementMin.y;
        }

        // Height is kept as it was; only ElevateCam changes it.
        globalMovement.y = s_Instance.gameObject.transform.position.y;
        // Apply position
        s_Instance.gameObject.transform.position = globalMovement;
    }
    #endregion

    #region FUNCTIONALITY

    public static void FadeCameraContrastStat(bool fade_in)
    {
    }

    public static Camera GetCamera()
    {
        if (s_Instance == null)
        {
            return null;
        }

        return s_Instance.gameObject.camera;
    }

    // Might cause aliasing if changed along the game
    public static void ElevateCam(float dist)
    {
        // Easier calculation
        // We want shape of movement to have no rounded zoom but instead a linear one
        // that is in relation to the relative distance of the camera (multiply by factor)
        dist *= 15;

        // Height is clamped to 25..45. Example: dist 0.5 at height 35 gives 35 + 0.5 * 15 = 42.5.
        float height = 0;

        height = s_Instance.gameObject.transform.position.y;

        height += dist;

        if (height < 25)
            height = 25;
        if (height > 45)
            height = 45;

        s_Instance.gameObject.transform.position = new Vector3(s_Instance.gameObject.transform.position.x, height, s_Instance.gameObject.transform.position.z);
    }
    #endregion
}
