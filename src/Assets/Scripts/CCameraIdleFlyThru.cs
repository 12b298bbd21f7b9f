using UnityEngine;
using System.Collections;

/// <summary>
/// Idle Flythru Camera
///
/// You can check if the other level cam is active by checking if, in the similar factory as this, an instance exists
/// </summary>
public class CCameraIdleFlyThru : MonoBehaviour 
{
    public GameObject m_UIFadeRootObj;
    public UISprite m_BlackSprite;
    public GameObject m_LogoBis;
    public GameObject m_LogoAT;
    public GameObject m_Text;
    public GameObject m_Camera;
    public GameObject Dust1;
    public GameObject Dust2;
    /// <summary>
    /// Holds the most recently started instance only.
    /// </summary>
    private static CCameraIdleFlyThru s_Instance;

    private Camera m_OrigCamera;
    private bool m_IsActive = false;

	// Use this for initialization
	private void Start () 
    {
        // Set before the early return, so IdleFlyThruCamPresent is true even without a strategy
        // camera.
        s_Instance = this;
        if (!CCameraManager.GetStrategyCamera())
            return;

        m_OrigCamera = CCameraManager.GetStrategyCamera().GetCameraComponent();

        // set animation to play
        animation.Play("Camera_Scene_1_1_LoopAnim");
        // Speed 0 holds the loop paused until a fade-in sets it to 1.
        animation["Camera_Scene_1_1_LoopAnim"].speed = 0f;
        m_UIFadeRootObj.SetActive(false);
        // Deactivated after setup. InitFade reactivates the object before starting the coroutine,
        // since Unity cannot start coroutines on inactive objects.
        gameObject.SetActive(false);

        m_LogoBis.SetActive(false);
        m_LogoAT.SetActive(false);
        m_Text.SetActive(false);
	}

    public static void ResetStaticVars()
    {
        s_Instance = null;
    }

    public static bool IdleFlyThruCamPresent()
    {
        return (s_Instance != null);
    }

    public static void EnableCam(bool enable)
    {
    }

    private void InitFade(bool fadeIn)
    {
        // Stops a fade that may still be running so two fades never animate the sprite at once.
        StopAllCoroutines();
        m_UIFadeRootObj.SetActive(true);
        gameObject.SetActive(true);
        // start this manually
        StartCoroutine(Fade(fadeIn));
    }

    private IEnumerator Fade(bool fadeIn)
    {
        // Fade-in covers over 1 s and uncovers over 5 s; fade-out takes 0.5 s for each part.
        float time1 = fadeIn ? 1f : 0.5f; // ugly hack for time properties
        float time2 = fadeIn ? 5f : 0.5f; // ugly hack for time properties

        // Set at the start, so IsActive reports the target state throughout the transition.
        s_Instance.m_IsActive = fadeIn;

        // switch cameras already for draw order of UI
        if (fadeIn)
        {
            gameObject.camera.enabled = false;
            m_Camera.SetActive(true);
        }

        m_UIFadeRootObj.SetActive(true);
        gameObject.SetActive(true);
            
        // start from minimum
        if (fadeIn)
        {
            // Only fade-in restarts from transparent; fade-out continues from the sprite's current
            // alpha.
            m_BlackSprite.color = new Color(0, 0, 0, 0);
        }

        // fade-in part
        for (float i = m_BlackSprite.color.a; i < 1f; i += Time.deltaTime / time1)
        {
            m_BlackSprite.color = new Color(1, 1, 1, i);
            yield return 0;
        }

        // switch cameras on/off
        camera.enabled = fadeIn;
        m_OrigCamera.enabled = !fadeIn;

        s_Instance.Dust1.SetActive(!fadeIn);
        s_Instance.Dust2.SetActive(!fadeIn);
        s_Instance.m_LogoBis.SetActive(fadeIn);
        s_Instance.m_LogoAT.SetActive(fadeIn);
        s_Instance.m_Text.SetActive(fadeIn);

        CLevelInit.EnableSkybox(fadeIn);

        animation["Camera_Scene_1_1_LoopAnim"].speed = fadeIn ? 1f : 0f;

        // lay low (mainly due to double designed floating level ui items)
        CCharFloatName.EnableFloatingItems(!fadeIn);
        CGUIHUD.SetActive(!fadeIn);

        if (!fadeIn)
            CCharFloatName.RefreshCam();

        // fade-out part
        for (float i = m_BlackSprite.color.a; i > 0f; i -= Time.deltaTime / time2)
        {
            m_BlackSprite.color = new Color(1, 1, 1, i);
            yield return 0;
        }
    }

    public static bool IsActive()
    {
        if (!s_Instance)
            return (false);
        return s_Instance.m_IsActive;
    }

    public static float GetIdleTimeToStart()
    {
        return (60);
    }
}
