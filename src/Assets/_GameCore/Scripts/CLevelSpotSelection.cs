using UnityEngine;

// The purpose of this class is to visualize the current selection of a level spot
// depending on the following criteria:
// - the player input type (currently only throws, but then could also be artillery targeting etc.)
// - is the selected position valid, or is it blocked by obstacles

public class CLevelSpotSelection : MonoBehaviour, IOnDemandUpdate
{
    public enum ESpotSelType
    {
        GRENADE_THROW            // Used for throwing grenades
    }

    
    private static CLevelSpotSelection  s_Instance; 
    
    private ESpotSelType                m_CurrLevelSpotType;         // type to select (grenades, other items, moving, etc.)
    private Material                    m_ValidSpotMat;
    private Material                    m_InvalidSpotMat;

    private bool                        m_LevelSpotSelActive;        // is selection mode currently active?
    private bool                        m_CurrSpotPosIsValid = true; // does the current spot selection allow for valid selection of an action (e.g. no other object in the way)

    private Vector3                     m_CurrSpotPos;               // _current_ position of spot selection gizmo
    private GameObject                  m_ShowGizmo;                 // which selection gizmo is chosen depends on the type
    private GameObject                  m_ShowGizmoRadius;
    private Transform                   m_GizmoTransform;
    private Transform                   m_ActiveCharTransform;

    private Vector2                     m_TouchSpotInLvlVirtPos;
    private bool                        m_ResetVirtTouchOnNextPosUpdate = false;
    private float                       m_CurrDistance;
    private int                         m_Parameter;                // this is a storage space to store information accompanying the selection (e.g. which weapon is actually thrown)

    private static CTriggerZone         s_InsideTriggetZone;
    private static CTriggerZone         s_PrevInsideTriggerZone;

    private Transform                   m_ActiveCamTransform;

    // Draw throw tragectory:
    private CGrenadeTrajectory          m_GrenadeTrajectory;    

    #region unity_function
    
    void Awake()
    {
        // Every static method goes through this instance, so none of them may run before Awake.
        s_Instance = this;   
        
        m_ShowGizmo = (GameObject)Instantiate(Resources.Load("Prefabs/VisualEffects/SpotSelectionGizmo"));
        m_ShowGizmoRadius = (GameObject)Instantiate(Resources.Load("Prefabs/VisualEffects/RadiusSpereGizmo"));
        m_InvalidSpotMat = (Material)Instantiate(Resources.Load("Materials/RadiusSphereGizmoInvalid"));
        m_ValidSpotMat = (Material)Instantiate(Resources.Load("Materials/RadiusSphereGizmoValid"));
        m_ShowGizmo.name = "LevelSpotSelectionGizmo";
        m_GizmoTransform = m_ShowGizmo.transform;
        
        m_ShowGizmoRadius.transform.parent = m_GizmoTransform;
        m_ShowGizmoRadius.transform.localPosition = Vector3.zero;
        float radius = CAreaDamage.GetBaseExplosionRadius(CAreaDamage.EExplosionType.FRAG_GRENADE);
        // The sphere is kept slightly smaller than the blast and is twice as tall. A radius of 3
        // gives 5.85 x 11.7 x 5.85.
        float diameter = radius*2 - 0.15f;
        m_ShowGizmoRadius.transform.localScale = new Vector3(diameter, diameter*2, diameter);

        m_ShowGizmo.SetActive(false);
        m_ShowGizmoRadius.SetActive(false);

        // Per-frame work runs through UpdateOnDemand once Activate registers it with the camera
        // manager, not through this component being enabled.
        enabled = false;

        m_GrenadeTrajectory = CGrenadeTrajectory.GetInstance();

        ShowGizmos(false);
        // The radius gizmo starts with the invalid look until a spot passes the checks.
        m_ShowGizmoRadius.renderer.material = m_InvalidSpotMat;
    }  

    /// <summary>
    /// These zone references are static, so they are cleared here separately from any instance
    /// state.
    /// </summary>
    public static void ResetStaticVars()
    {
        s_InsideTriggetZone = null;
        s_PrevInsideTriggerZone = null;
    }
    #endregion

    #region functions

    public void UpdateOnDemand()
    {
        Camera camera = CCameraManager.GetStrategyCamera().GetCameraComponent();
        Vector3 screenPos = CCameraManager.GetStrategyCamera().GetCameraComponent().WorldToScreenPoint(s_Instance.m_CurrSpotPos + Vector3.up*0.5f);
        // Unity screen y grows upward from the bottom edge; this turns it into an offset below the
        // top edge. With a height of 1080 and y = 300 the result is -780.
        screenPos.y = -CTools.GetScreenHeight(camera) + screenPos.y;
        CGUIPlacementGhostLabel.GetPlacementGhostLblTransform().localPosition = new Vector3(screenPos.x, screenPos.y, screenPos.z);
        // A distance of 4.26 and a max of 12 gives "4.3m / 12.0m".
        CGUIPlacementGhostLabel.GetPlacementGHostLbl().text = "" + m_CurrDistance.ToString("F1") + "m / " + CGrenade.GetBasicMaxThrowDistance(CCharacterManager.GetActiveChar()).ToString("F1") + "m";
    }

    // PURPOSE: Updates the virtual touch position by the provided DELTA (usually by the move vector from the gamepad)
    //          and then updates the level spot selection with the new virtual position
    public static void UpdatePosGamePad(Vector2 delta)
    {
        // The delta is scaled here and again below, so the total factor is 1.5 * 1.5 = 2.25. A
        // stick delta of (1, 0) moves the virtual screen position by 2.25 pixels.
        delta *= 1.5f;

        if (s_Instance.m_ResetVirtTouchOnNextPosUpdate)
        {
            // The reset has to come before the delta is added, so this delta moves on from the
            // gizmo's current screen position.
            ResetVirtTouchPos();
        }

        s_Instance.m_TouchSpotInLvlVirtPos += delta * 1.5f;
        UpdatePos(s_Instance.m_TouchSpotInLvlVirtPos);
    }

    // PURPOSE: Updates the current level spot selection with the provided screen position (i.e. touch input screen position)
    public static void UpdatePos(Vector2 touch_pos)
    {
        if (!s_Instance.m_ActiveCamTransform)
            s_Instance.m_ActiveCamTransform = CCameraManager.GetActCamera().transform;

        RaycastHit hit = new RaycastHit();
        CLevelTapSolver.GetClosestTappedLevelObject(out hit, touch_pos, uint.MaxValue, s_Instance.m_ActiveCamTransform.position);

        s_Instance.m_CurrDistance = Vector3.Distance(hit.point, s_Instance.m_ActiveCharTransform.position);

        if (hit.collider != null)           
        {
            // "show" gizmo if not currently shown (it is hidden by default)
            if (!s_Instance.m_CurrSpotPosIsValid)
            {
                ShowGizmos(true);                                
            }        

            // 1st: Trajectory 
            Vector3 startPos = CCharacterManager.GetActiveChar().GetMovementComponent().GetGrenadeStartPos();
            bool show_traj = s_Instance.m_GrenadeTrajectory.UpdateTrajectory(startPos, hit.point);
            
            // 2nd: Check distances
            bool is_valid = show_traj && 
                            s_Instance.m_CurrDistance > CGrenade.GetBasicMinThrowDistance(CCharacterManager.GetActiveChar()) &&
                            s_Instance.m_CurrDistance < CGrenade.GetBasicMaxThrowDistance(CCharacterManager.GetActiveChar());

            // 3rd: Evaluate validness
            if (is_valid)
            {
                s_Instance.m_CurrSpotPosIsValid = true;
                s_Instance.m_ShowGizmoRadius.renderer.material = s_Instance.m_ValidSpotMat;
            }
            else
            {
                s_Instance.m_CurrSpotPosIsValid = false;
                s_Instance.m_ShowGizmoRadius.renderer.material = s_Instance.m_InvalidSpotMat;
            }

            // 4th: Update position
            s_Instance.m_CurrSpotPos = hit.point;
            s_Instance.m_GizmoTransform.position = s_Instance.m_CurrSpotPos;
        }
        else // spot not hit, thus not valid (e.g. because not on walkable surface etc.)
        {
            // "hide" gizmo if currently shown (it is hidden by default)
            if (s_Instance.m_CurrSpotPosIsValid)
            {
                ShowGizmos(false);
            }

            s_Instance.m_CurrSpotPosIsValid = false;
        }

        IsNearTiggerZone(hit.point, 0.0f, out s_InsideTriggetZone);

        // The previous zone is told it was left before the new zone is told it was entered, so
        // each enter is paired with one leave.
        if (s_InsideTriggetZone && (s_PrevInsideTriggerZone != s_InsideTriggetZone))
        {
            if (s_PrevInsideTriggerZone)
                s_PrevInsideTriggerZone.GhostDestLeftZone();
            s_InsideTriggetZone.GhostDestEnteredZone();
        }
        else if (s_PrevInsideTriggerZone && (!s_InsideTriggetZone))
        {
            s_PrevInsideTriggerZone.GhostDestLeftZone();
        }
        
        // This is kept for the next call, so enter and leave fire only on a change of zone.
        s_PrevInsideTriggerZone = s_InsideTriggetZone;
    }

    //! Checks if there is a trigger zone near the current position
    private static bool IsNearTiggerZone(Vector3 origin, float radius, out CTriggerZone zone)
    {
        // With radius 0 only colliders at the point itself are found. The first collider with a
        // CTriggerZone wins.
        Collider[] hitColliders = Physics.OverlapSphere(origin, radius);
        zone = null;
        foreach (Collider collider in hitColliders)
        {
            if (collider.GetComponent<CTriggerZone>())
            {
                zone = collider.GetComponent<CTriggerZone>();
                return true;
            }
        }
        return false;
    }

    // Show/hide gizmos
    public static void ShowGizmos(bool show)
    {
        s_Instance.m_ShowGizmo.SetActive(show);
        s_Instance.m_ShowGizmoRadius.SetActive(show);
        s_Instance.m_GrenadeTrajectory.Show(show);
    }

    // Activates operation mode (i.e. registers for event notifications etc.)
    public static void Activate(ESpotSelType type, int parameter)
    {
        s_Instance.m_Parameter = parameter;
        s_Instance.m_CurrLevelSpotType = type;
        // Starting invalid makes the first successful hit in UpdatePos show the gizmos.
        s_Instance.m_CurrSpotPosIsValid = false;
        s_Instance.m_LevelSpotSelActive = true;
        s_Instance.m_ActiveCharTransform = CCharacterManager.GetActiveCharGO().transform;
        Vector3 pos = CCameraManager.GetStrategyCamera().GetCameraComponent().WorldToScreenPoint(CCharacterManager.GetActiveCharGO().transform.position);
        // The gamepad's virtual position starts at the character's screen position; screen depth
        // is dropped.
        s_Instance.m_TouchSpotInLvlVirtPos = new Vector2(pos.x, pos.y);
        s_Instance.m_ShowGizmoRadius.renderer.material = s_Instance.m_InvalidSpotMat;        
        s_Instance.m_GizmoTransform.transform.position = CCharacterManager.GetActiveCharGO().transform.position;
        ShowGizmos(false);

        CGUIPlacementGhostLabel.GetPlacementGHostLbl().enabled = true;

        // register for perframe updates
        // although this could be done via events, it is seems most efficient to enforce the update
        // to happen "right after" the camera update (at which point all touch has been processed) and still before character update functions run
        // checks in the character update functions will abort if the spot sel mode is active
        CCameraManager.AddUpdateAfter(s_Instance);
    }

    public static void Deactivate(bool resetStoredAPCost = false)
    {
        // Deregistering comes first, so no further UpdateOnDemand runs while the mode is torn
        // down.
        CCameraManager.RemoveUpdateAfter(s_Instance);

        CGUIPlacementGhostLabel.GetPlacementGHostLbl().enabled = false;

        if (resetStoredAPCost) // in case the request was aborted
        {
            CCharData charData = CCharacterManager.GetActiveChar().GetCharDataComponent();
            // A stored cost of 0 drops the AP cost that was kept for the aborted action.
            charData.StoreCurrentActionAPCost(0);
        }

        // The entered zone gets its leave call before both references are cleared, so the next
        // Activate starts with no zone entered.
        if (s_InsideTriggetZone)
            s_InsideTriggetZone.GhostDestLeftZone();

        s_InsideTriggetZone = null;
        s_PrevInsideTriggerZone = null;

        s_Instance.m_CurrSpotPosIsValid = false;
        s_Instance.m_LevelSpotSelActive = false;
        ShowGizmos(false);
    }

    public static bool IsActive()
    {
        return s_Instance.m_LevelSpotSelActive;
    }

    public static ESpotSelType GetCurrType()
    {
        return s_Instance.m_CurrLevelSpotType;
    }

    public static Vector3 GetCurrPos()
    {
        return s_Instance.m_CurrSpotPos;
    }

    public static bool IsCurrPosValid()
    {
        return s_Instance.m_CurrSpotPosIsValid;
    }

    // Returns stored parameter for the ActionCost calculation
    public static int GetParameter()
    {
        return s_Instance.m_Parameter;
    }

    // PURPOSE: Assigns the current gizmo position to the virtual variable that is used to track the position with the gamepad
    //          This is used when the mode is entered and the gizmos have not been visible until this point, thus setting
    //          the virtual position to character position does not work.
    private static void ResetVirtTouchPos()
    {
        s_Instance.m_ResetVirtTouchOnNextPosUpdate = false;
        // The gizmo's current world position is used, so gamepad control resumes where the gizmo
        // stands instead of at the character.
        Vector3 screenPos = CCameraManager.GetStrategyCamera().GetCameraComponent().WorldToScreenPoint(s_Instance.m_ShowGizmoRadius.transform.position);
        s_Instance.m_TouchSpotInLvlVirtPos = new Vector2(screenPos.x, screenPos.y);
    }

    // PURPOSE: Used to mark that the next level spot selection update (via gamepad) should reset the virtual touch position. 
    //          This grants "continuity" of control between level spot selection modes.
    public static void ResetVirtTouchOnNextPosUpdate()
    {
        s_Instance.m_ResetVirtTouchOnNextPosUpdate = true;
    }

    #endregion
}
