using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Serves as a management point for all of the game's camera Components.
/// Manages Post-Render and Pre-Render operations so that no Script manages them on their own.
/// Provides access to the (Pseudo-)Main Camera, provides conversion functions, main camera fading, etc.
///
/// This script handles different cameras, if there are more than the planned main camera and event camera.
/// Cameras should only be switch via this Manager.
/// </summary>
public class CCameraManager : MonoBehaviour
{
    #region MEMBERS
    public const float MAX_CAMERA_RANGE = 45.0f;
    /// <summary>
    /// The range check compares squared distances, so out-of-range pairs are rejected without a
    /// square root. Example: 50 units gives 2500, which is above 2025.
    /// </summary>
    private const float MAX_CAMERA_RANGE_SQR = MAX_CAMERA_RANGE * MAX_CAMERA_RANGE;

    #region STATIC VARIABLES
    private static CCameraStrategy s_CameraStrategy = null; // init in Awake, determined by the level

    private static CCharActionCameras s_LastActionCameras = null; // saved for flybye check upon interpolate back!
    private static Camera s_LastSwitchedActionCamera = null; // automatically set if coming from action camera

    private static List<IOnDemandUpdate> m_UpdateAfter = new List<IOnDemandUpdate>();

    private static bool s_CamVertRotEnabled = true; // default on
    private static bool s_TempCamVertRotEnabled = true; // default on

    private static CCameraGame s_CameraScript = null;
    private static CCharCameraPivot s_ActCameraPivotScript = null;

    public static bool s_CameraStrategySmoothRotation = false; // So that it doesn't rotate smoothly around the ops during automatic free flight

    private static bool s_ActionCameraInterpolationBroke = false;

    public static float s_CameraInitDistance = 0.5f;

    private static bool s_MapCameraActive = false;

    public static List<GameObject> s_ObjectsHiddenFromMapCam = new List<GameObject>();

    private static CCameraManager s_Instance;

    private static Dictionary<GameObject, CCameraGame> s_CamerasDict = new Dictionary<GameObject, CCameraGame>();

    private static bool s_CamFocusListCorActive = false;
    private static bool s_CameraIsFocusing = false;

    /// <summary>
    /// Not cleared by ResetStaticVars, so the chosen probability carries across levels.
    /// </summary>
    private static EActionCamProb s_ActionCamProb = EActionCamProb.HIGH;

    // Strategy Camera focus on Char list
    private Queue<CCharacter> m_CharToFocusOnList = new Queue<CCharacter>();
    #endregion

    #endregion

    #region EXT_FUNCTIONS

    // Called before Start()
    void Awake()
    {
        // The static focus-list helpers reach the coroutine methods through this instance.
        s_Instance = this;

        {
            // Destroy existing main camera
            GameObject mainCam = GameObject.Find("Main Camera");

            if (mainCam)
            {
                // Destroying the scene's default camera leaves only the cameras this manager
                // creates.
                Destroy(mainCam);
            }
        }

        // Default is true
        s_CamVertRotEnabled = true;

        // The vertical rotation flag is reset on every load, while the temporary flag is restored
        // from prefs.
        s_TempCamVertRotEnabled = CTools.RestoreBool("Prefs_TempVertCamRotEnabled", true);

        if (CLevelInit.IsPlayableLvl())
        {
            GameObject cameraPrefab = null;

            GameObject levelManager = GameObject.Find("_GeneralManager");
            GameObject customStrategyCamera = null;

            if (levelManager)
            {
                CLevelInit initScript = levelManager.GetComponent<CLevelInit>();

                customStrategyCamera = initScript.m_SpecialStrategyCam;
            }

            // Priority: the level's own strategy camera first, then the PC prefab, then the
            // default prefab.
            if (customStrategyCamera)
            {
                cameraPrefab = Instantiate(customStrategyCamera) as GameObject;
            }
            else
            {
                if (CTools.PlayedOnComputer())
                {
                    cameraPrefab = Instantiate(Resources.Load("Prefabs/Cameras/CameraStrategy_PC")) as GameObject;
                }
                else
                {
                    cameraPrefab = Instantiate(Resources.Load("Prefabs/Cameras/CameraStrategy")) as GameObject;
                }
            }

            // s_CameraStrategy is only assigned in playable levels; the strategy helpers below
            // need it.
            cameraPrefab.name = "_StrategyCamera";
            s_CameraStrategy = cameraPrefab.GetComponent<CCameraStrategy>();
        }
    }

    public static void ResetStaticVars()
    {
        s_Instance = null;
        s_CamerasDict.Clear();

        s_CameraScript = null;
        s_ActCameraPivotScript = null;

        s_MapCameraActive = false;

        s_CamFocusListCorActive = false;
        s_CameraIsFocusing = false;

        m_UpdateAfter.Clear();

        s_ObjectsHiddenFromMapCam.Clear();
    }

    void LateUpdate()
    {
        UpdateAfter();
    }
    #endregion

    #region FUNCTIONALITY

    /// <summary>
    /// Functions to reflect the OnDemandUpdate behaviour (for Actions when images have been initialised).
    /// </summary>
    public static void AddUpdateAfter(IOnDemandUpdate item)
    {
        // Duplicates are ignored, so each item is updated at most once per LateUpdate.
        if (m_UpdateAfter.Contains(item))
        {
            return;
        }

        m_UpdateAfter.Add(item);
    }

    public static void RemoveUpdateAfter(IOnDemandUpdate item)
    {
        m_UpdateAfter.Remove(item);
    }

    /// <summary>
    /// No more pre-render functions, this class now executes OnDemandUpdates last.
    /// Updates all objects in the list on LateUpdate.
    /// </summary>
    private static void UpdateAfter()
    {
        // The list must not change while this loop runs. An UpdateOnDemand that adds or removes
        // items throws InvalidOperationException.
        foreach (IOnDemandUpdate item in m_UpdateAfter)
        {
            item.UpdateOnDemand();
        }
    }

    public static void AddPostProcess(GameObject go)
    {
    }

    /// <summary>
    /// Creates a camera for a specific parent! Uses GameCamera prefab
    /// Getter functions must be created when the camera is needed
    /// </summary>
    public static CCameraGame CreateCamera(GameObject parent)
    {
        // New rigs start with camera and AudioListener disabled; only SetActCamera turns one on.
        GameObject cameraRig = Instantiate(Resources.Load("Prefabs/Cameras/GameCamera")) as GameObject;

        CCameraGame cameraRigScript = cameraRig.GetComponent<CCameraGame>();

        cameraRigScript.SetParent(parent);

        cameraRigScript.GetCamera().enabled = false;

        cameraRig.GetComponent<AudioListener>().enabled = false;

        AddPostProcess(cameraRig);

        // Dictionary.Add throws if the parent already has a rig, so each parent gets exactly one
        // camera.
        s_CamerasDict.Add(parent, cameraRigScript);

        return cameraRigScript;
    }

    /// <summary>
    /// Checks whether the parent's camera is within MAX_CAMERA_RANGE of the active camera and in line of sight
    /// Could also be used with the GetAllWithTag("TeamPlayer")-Objects
    /// </summary>
    public static bool CheckCameraRange(GameObject parent)
    {
        if (s_CameraScript)
        {
            // The parent must have a rig from CreateCamera, or the indexer throws
            // KeyNotFoundException. Without an active camera the result is always false.
            CCameraGame targetCameraScript = s_CamerasDict[parent];

            targetCameraScript.UpdatePosition();
            Vector3 primaryCamPos = s_CameraScript.GetPosition();
            Vector3 secondaryCamPos = targetCameraScript.GetPosition();
            Vector3 difference = (secondaryCamPos - primaryCamPos);
            float distSqrd = difference.sqrMagnitude;

            if (distSqrd > MAX_CAMERA_RANGE_SQR)
            {
                return false;
            }

            RaycastHit rayHit;

            float distance = Mathf.Sqrt(distSqrd);

            const float SEARCH_LIGHT_SPHERE_CAST_RADIUS = 0.15f;

            // Any hit on the line-of-sight layer along the line between the two cameras counts as
            // blocked. The cheaper range test runs first.
            if (CTools.SphereCast(primaryCamPos, SEARCH_LIGHT_SPHERE_CAST_RADIUS, difference, out rayHit, distance, CPhysicalLayers.LayerToUInt(CPhysicalLayers.EPhysicalLayers.PL_CAMERA_LINEOFSIGHT)))
            {
                return false;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Updates the position of the specific camera rig
    /// </summary>
    public static void UpdateCamera(GameObject parent)
    {
        if (s_CameraScript)
        {
            // Requires a rig from CreateCamera, like CheckCameraRange.
            CCameraGame targetCameraScript = s_CamerasDict[parent];
            targetCameraScript.UpdateFrom(s_CameraScript);
        }
    }

    /// <summary>
    /// Sets the currently active camera.
    /// </summary>
    public static void SetActCamera(GameObject parent, bool instant)
    {
        // Reset the current /and/ newly set active camera
        if (s_CameraScript)
        {
            // The outgoing camera drops its collisions and desaturation before it is replaced.
            s_CameraScript.ReleaseActiveCollisions();
            s_CameraScript.EnableDesaturation(false);
        }

        CCameraGame lastCameraScript = s_CameraScript;

        s_CameraScript = s_CamerasDict[parent];

        // Reset ALL off
        foreach (KeyValuePair<GameObject, CCameraGame> iter in s_CamerasDict)
        {
            // Everything is switched off before the new camera is enabled, so exactly one camera
            // and one AudioListener stay active.
            iter.Value.GetCamera().enabled = false;
            iter.Value.GetComponent<AudioListener>().enabled = false;
        }

        GameObject camRig = s_CameraScript.gameObject;

        // Set New 

        // Enable the camera
        s_CameraScript.GetCamera().enabled = true;
        camRig.GetComponent<AudioListener>().enabled = true;

        CGUIGame.ResetCamera();

        // Link it to the pivot
        s_ActCameraPivotScript = parent.gameObject.GetComponent<CCharCameraPivot>();

        // Coming from another camera and not instant: interpolate from it
        if (lastCameraScript && !instant)
        {
            // Set Camera Interpolate speed
            s_CameraScript.InterpolateFrom(lastCameraScript);
        }
        else // No interpolation, initialise if not done yet
        {
            // Set Camera Init Distance (look at desc)
            if (!s_CameraScript.InitCamPosAndRotSet())
            {
                s_CameraScript.SetInitCamPosAndRot();
            }
        }

        // Update
        UpdatePivot();
    }

    /// <summary>
    /// Shifts the camera that is currently lined up with the favorite pivot to new targetPos and targetRot.
    /// This shifting is nec. when the player covers and then for instance walks to the left corner
    /// </summary>
    public static void ShiftActCameraByEnvelope(CCoverEnvelope coverEnv)
    {
        if (coverEnv == null)
        {
            // -1 shifts to the left corner and 1 to the right, always away from the envelope's
            // forward. Anything else recentres to 0.
            s_ActCameraPivotScript.ShiftPivot(0, Vector3.zero);
        }
        else if (coverEnv.GetEnvelopeType() == ECoverEnvelopeType.CET_LEFTCORNER_STAND)
        {
            s_ActCameraPivotScript.ShiftPivot(-1, -coverEnv.transform.forward);
        }
        else if (coverEnv.GetEnvelopeType() == ECoverEnvelopeType.CET_RIGHTCORNER_STAND)
        {
            s_ActCameraPivotScript.ShiftPivot(1, -coverEnv.transform.forward);
        }
        else
        {
            // Center shift back to 0 when getting out of corners (really do this every time or overshoots!)
            s_ActCameraPivotScript.ShiftPivot(0, Vector3.zero);
        }
    }

    public static void AddCharToFocusOn(CCharacter character)
    {
        if (s_Instance.m_CharToFocusOnList.Contains(character))
        {
            return;
        }

        s_Instance.m_CharToFocusOnList.Enqueue(character);

        // A coroutine starts only when the queue goes from empty to one entry; later entries are
        // consumed by the running loop.
        if (s_Instance.m_CharToFocusOnList.Count == 1)
        {
            s_Instance.StartCamFocusListCoroutine();
        }
    }

    public static void StopCamFocusListCor()
    {
        s_Instance.StopCamFocusListCoroutine();
    }

    private void StopCamFocusListCoroutine()
    {
        SetCameraIsFocusing(false);

        // StopCoroutine with a name only stops coroutines started by that same name. That is why
        // StartCoroutine below also passes the string.
        StopCoroutine("CamFocusListCoroutine");
        s_CamFocusListCorActive = false;
    }

    private void StartCamFocusListCoroutine()
    {
        // Any running instance is stopped first, so at most one focus loop runs.
        StopCamFocusListCoroutine();

        // If so start
        StartCoroutine("CamFocusListCoroutine");

        s_CamFocusListCorActive = true;
    }

    private IEnumerator CamFocusListCoroutine()
    {
        SetCameraIsFocusing(true);

        CCharacter focus_char = null;

        while (s_CameraStrategy.IsMoving())
        {
            yield return new WaitForSeconds(0.1f);
        }

        while (true)
        {
            // The strategy camera must settle before each step. The text for a character is shown
            // on the pass after centering on it, once the movement has finished.
            while (s_CameraStrategy.IsMoving())
            {
                yield return new WaitForSeconds(0.1f);
            }

            // Start fly out text
            if (focus_char != null)
            {
                StartCoroutine(RevealSpottedEnemy(focus_char));
                yield return new WaitForSeconds(0.2f);
                CGUIFlyOutText.CreateFlyOutText(focus_char, CText.GetText("ACTION_ENEMY_SPOTTED"), CGUIFlyOutText.EFlyOutTextType.INFO_TEXT, 1.0f);
            }

            // Move to the next one
            if (m_CharToFocusOnList.Count == 0)
            {
                break;
            }

            focus_char = m_CharToFocusOnList.Dequeue();

            // Move to this enemy if he's visible
            if (CCharacterManager.GetActiveChar().GetAIComponent().GetSenses().CanSeeEnemy(focus_char))
            {
                s_CameraStrategy.CenterTo(focus_char.transform.position, false);
                yield return new WaitForSeconds(0.1f);
            }
            else
            {
                // Ignore this enemy, just go to next one
                focus_char = null;
            }
        }

        // All enemies flying out, wait on ally again
        yield return new WaitForSeconds(2.0f);

        s_CameraStrategy.CenterTo(CCharacterManager.GetActiveCharGO().transform.position, false);

        s_CamFocusListCorActive = false;

        SetCameraIsFocusing(false);

        // If no AP are left, end the turn
        if (!CCharData.HasAnyOperatorSpareAP())
        {
            // Ends the turn automatically when no operator has AP left.
            CTurnManager.EndTurn(false, 0f);
        }

        if (CTurnManager.IsTurnModeActive())
        {
            // The do-while waits at least 0.1 s before interrupt mode is switched off, even if the
            // camera is not moving.
            do
            {
                yield return new WaitForSeconds(0.1f);
            }
            while (s_CameraStrategy.IsMoving());

            CTurnManager.EnableInterruptMode(false);
        }
    }

    // Hack to make spotted enemies shine
    private IEnumerator RevealSpottedEnemy(CCharacter chr)
    {
        // The highlight lasts 2 s, independent of the focus loop.
        chr.GetSelectionRevealer().isActive = true;

        yield return new WaitForSeconds(2.0f);

        chr.GetSelectionRevealer().isActive = false;
    }

    public static Camera GetMapCamera()
    {
        return CCameraMap.GetCamera();
    }

    public static void SetMapCameraClearFlags(CameraClearFlags flags)
    {
        // Requires the map camera to exist, because CCameraMap.GetCamera returns null without it.
        CCameraMap.GetCamera().clearFlags = flags;
    }

    private void EnableMapCameraCor(bool state)
    {
        if (state)
        {
            // Entering the map fades to black over 0.3 s; leaving it fades back over 0.5 s.
            CCameraFade.FadeToBlack(0.3f);
        }
        else
        {
            CCameraFade.FadeFromBlack(0.5f);
        }

        CGUIDatapad.ToggleGUI(state);

        if (state)
        {
            CGUIIngameMenu.CloseIngameMenu(false);
        }
        else
        {
            // On leaving the map, the in-game menu is reopened only if the datapad was not active
            // at level start.
            if (!CGUIDatapad.GetIsActivatedAtLvlStart())
            {
                CGUIIngameMenu.OpenIngameMenu(false);
            }
        }
    }

    public static void HideMapCamIgnoredObjects(bool state)
    {
        if (state)
        {
            ParticleSystem[] psArr = CObjectList.GetParticleSystems();

            foreach (ParticleSystem ps in psArr)
            {
                // Destroyed particle systems compare equal to null in Unity and are skipped.
                if (ps)
                {
                    // Remembered so the restore branch re-activates exactly what was hidden here.
                    s_ObjectsHiddenFromMapCam.Add(ps.gameObject);

                    ps.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            foreach (GameObject go in s_ObjectsHiddenFromMapCam)
            {
                go.SetActive(true);
            }

            s_ObjectsHiddenFromMapCam.Clear();
        }
    }

    public static void RemoveFromObjectHiddeFromMapCamList(GameObject go)
    {
        // Objects removed from the list are not re-activated on restore.
        if (s_ObjectsHiddenFromMapCam.Contains(go))
        {
            s_ObjectsHiddenFromMapCam.Remove(go);
        }
    }

    public static void SetActiveCamDesaturation(bool state)
    {
        s_CameraScript.EnableDesaturation(state);
    }

    public static GameObject GetActCamera()
    {
        // Returns the strategy camera's object, not the rig of s_CameraScript.
        return GetStrategyCamera().gameObject;
    }

    public static CCameraGame GetActCameraScript()
    {
        return s_CameraScript;
    }

    /// <summary>
    /// In case pinching with the fingers is aborted
    /// </summary>
    public static void StrategyCameraPinchRelease()
    {
        // Pinch release is ignored while the map camera is active.
        if (!s_MapCameraActive)
        {
            s_CameraStrategy.PinchRelease();
        }
    }

    public static void SetActCameraDistanceInst(float distance)
    {
        s_CameraScript.SetDistance(distance, true);
    }

    public static void AddActCameraDistance(float distance)
    {
        s_CameraScript.AddDistance(distance);
    }

    /// <summary>
    /// Rotates the camera and returns the applied delta value.
    /// </summary>
    public static float RotateActCamera(Vector2 v)
    {
        float deltaValue;

        // The returned value is the rotation actually applied, which can differ from the input.
        deltaValue = s_CameraScript.Rotate(v);

        return deltaValue;
    }

    public static void DragReleased()
    {
    }

    public static void ToggleCamVertRotEnabled()
    {
        // Disabled feature now
    }

    public static bool IsCamVertRotEnabled()
    {
        return s_CamVertRotEnabled;
    }

    public static void ToggleTempCamVertRotEnabled()
    {
        // Disabled feature now
    }

    public static bool IsTempCamVertRotEnabled()
    {
        return s_TempCamVertRotEnabled;
    }

    public static void CycleActCameraPredefPos()
    {
        s_CameraScript.CycleCamPredefPos();
    }

    public static void SetActCameraPredefPos(ECamPredefPosition predef_pos, bool instant = false)
    {
        s_CameraScript.SetCamPredefPos(predef_pos, instant);
    }

    public static ECamPredefPosition GetActCameraPredefPos()
    {
        return s_CameraScript.GetCamPredefPos();
    }

    public static Quaternion GetActCameraPivotRot()
    {
        return s_CameraScript.GetPivotRotation();
    }

    public static void UpdatePivot()
    {
        s_ActCameraPivotScript.UpdateOnDemand();
    }

    public static void InheritParentRotation(bool state)
    {
        s_ActCameraPivotScript.InheritParentRotation(state);
    }

    public static bool DoesInheritParentRotation()
    {
        return s_ActCameraPivotScript.DoesInheritParentRotation();
    }

    public static void InheritParentPosition(bool state)
    {
        s_ActCameraPivotScript.InheritParentPosition(state);
    }

    public static bool DoesInheritParentPosition()
    {
        return s_ActCameraPivotScript.DoesInheritParentPosition();
    }

    public static CCharCameraPivot GetActCameraPivotScript()
    {
        return s_ActCameraPivotScript;
    }

    public static void SetFPSLimit(bool state)
    {
        if (state)
        {
            // Set FPS limit to 30 (so the game on desktop runs on 30 fps) - only works on desktop (not mobile devices)
            Application.targetFrameRate = 30;
            // Also include vSync for desktop Linux/Mac/Windows
            QualitySettings.vSyncCount = 2;
        }
        else
        {
            QualitySettings.vSyncCount = 0;
            // -1 restores the platform default frame rate.
            Application.targetFrameRate = -1;
        }

        CTools.StoreBool(state, "Prefs_FPSLimit");
    }

    public static bool IsMapCameraActive()
    {
        return s_MapCameraActive;
    }

    public static void SetMapCameraActive(bool enable)
    {
        s_MapCameraActive = enable;
    }

    public static ECameraHitPosition GetCameraHit(Vector3 shootingPos)
    {
        int offset = 0;
        int sign = 1;
        GameObject cam = CCameraManager.GetActCamera();

        Vector3 camPos = cam.transform.position;
        Vector3 camForw = cam.transform.forward;

        // Only the ground plane (x, z) counts; height is ignored.
        Vector2 vHitPos = new Vector2(shootingPos.x, shootingPos.z);
        Vector2 vCamPos = new Vector2(camPos.x, camPos.z);
        Vector2 vCamForw = new Vector2(camForw.x, camForw.z);

        vCamForw = vCamForw.normalized;

        // A shot from the camera's own position normalizes to zero, which gives a cross product of
        // 0 and returns TOP.
        Vector2 vHitDir = (vHitPos - vCamPos).normalized;

        // The sign of this 2D cross product tells which side of the view direction the hit lies
        // on.
        float crossVector = vCamForw.x * vHitDir.y - vHitDir.x * vCamForw.y;

        if (crossVector == 0)
        {
            return ECameraHitPosition.TOP;
        }

        if (crossVector > 0)
        {
            sign = -1;
        }

        // Sectors are 45 degrees wide (MAX_CAMERA_RANGE), with the first centred on the view
        // direction.
        float angle = Vector2.Angle(vCamForw, vHitDir) - 22.5f; // Heavy use of MAX_CAMERA_RANGE!!

        if (angle < 0)
        {
            offset = 0;
        }
        else
        {
            offset = Mathf.FloorToInt(angle / MAX_CAMERA_RANGE) + 1;
        }

        // Example: an angle of 100 gives 77.5, offset 2, and with sign -1 the result is (-2 + 8) %
        // 8 = 6.
        ECameraHitPosition pos = (ECameraHitPosition)((sign * offset + 8) % 8);
        return pos;
    }

    public static bool IsCamFocusingOnListedEnms()
    {
        return s_CamFocusListCorActive;
    }

    public static void ActivateStrategyCamera(bool setPos, Vector3 startPos)
    {
        if (setPos)
        {
            s_CameraStrategy.SetPivotPosition(startPos); // nec. when restoring a savegame
        }

        s_CameraStrategy.SetEnabled(true);
    }

    public static CCameraStrategy GetStrategyCamera()
    {
        return s_CameraStrategy;
    }

    public static Camera GetStrategyCamCamComp()
    {
        return s_CameraStrategy.GetCameraComponent();
    }

    public static Vector3 GetStrategyCamPos()
    {
        return s_CameraStrategy.GetCameraPos();
    }

    public static Quaternion GetStrategyCamRot()
    {
        return s_CameraStrategy.GetCameraRot();
    }

    public static void MoveStrategyCamera(Vector2 delta)
    {
        // Dragging by hand cancels the enemy focus list and unlinks the pivot from any target.
        if (s_CamFocusListCorActive)
        {
            StopCamFocusListCor();
        }

        s_CameraStrategy.LinkPivotTo(null);
        s_CameraStrategy.Move(delta);
    }

    public static void MoveStrategyCamera(Vector3 targetPos)
    {
        // RE: Dragging touchpad with 2 fingers -> Fix issue that the dragging stutters at first when moving the strategy camera around
        CInput.ResetDynamicDrag();

        s_CameraStrategy.Move(targetPos, false);
    }

    public static void FreeRotateStrategyCamera(Vector2 touchDelta)
    {
        s_CameraStrategy.FreeRotate(touchDelta);
    }

    public static void RotateStrategyCamera(int dir)
    {
        s_CameraStrategy.Rotate(dir);
    }

    public static void ZoomStrategyCamera(float delta, bool withCrop)
    {
        CCharDestGhost.ResetVirtTouchOnNextPosUpdate();
        CLevelSpotSelection.ResetVirtTouchOnNextPosUpdate();

        s_CameraStrategy.AddZoom(delta, withCrop);
    }

    public static bool ShouldShowActionCam(CCharacter chr, Vector3 targetPos, EActionCameraType actionCameraType, ECharType attackerCharType, string param, bool doesKill)
    {
        CCharActionCameras actionCameraScript = chr.GetActionGamerasComponent();
        Camera choosenCamera = actionCameraScript.ChooseCameraByActionType(actionCameraType, targetPos, param);

        // Without a fitting camera the answer is false, whatever the probability.
        if (!choosenCamera)
        {
            return false;
        }

        float camWeight = 1.0f; // Base val

        switch (GetActionCamProb())
        {
            case EActionCamProb.HIGH:
                camWeight = 1.0f;
                break;

            case EActionCamProb.LOW:
                camWeight = 0.3f;
                break;

            case EActionCamProb.NEVER:
                camWeight = 0.0f;
                break;
        }

        if (doesKill)
        {
            const float increment = 1.5f;

            // A kill multiplies the weight by 2.5. HIGH then always passes, LOW becomes 0.75, and
            // NEVER stays 0, which Random.value never falls below.
            camWeight *= (1.0f + increment);
        }

        return (Random.value < camWeight);
    }

    public static bool IsInActionCamera()
    {
        return (s_LastSwitchedActionCamera != null);
    }

    public static CMoveSmoother GetLastActionCameraSmoother()
    {
        if (s_LastSwitchedActionCamera == null)
        {
            return null;
        }

        CMoveSmoother moveSmoother = s_LastSwitchedActionCamera.GetComponent<CMoveSmoother>();

        return moveSmoother;
    }

    public static IEnumerator SwitchToActionCameraWithWait(CCharacter chr, EActionCameraType actionCameraType, Vector3 targetPos, string param, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        SwitchToActionCamera(chr, actionCameraType, targetPos, param);
    }

    public static void SwitchToActionCamera(CCharacter chr, EActionCameraType actionCameraType, Vector3 targetPos, string param)
    {
        // If we just shifted from one action camera to another because an object was shifting the object,
        // then we dont want to shift the camera back but interpolate to the newly chosen one
        if (s_LastSwitchedActionCamera != null)
        {
            // The previous action camera is shut down first, so only one is ever active.
            SwitchBackFromActionCamera();
        }

        s_LastSwitchedActionCamera = chr.GetActionGamerasComponent().ChooseCameraByActionType(actionCameraType, targetPos, param);
        GetStrategyCamera().gameObject.SetActive(false);

        // RUN cameras also need their parent object active.
        if (actionCameraType == EActionCameraType.RUN)
        {
            s_LastSwitchedActionCamera.transform.parent.gameObject.SetActive(true);
        }

        s_LastSwitchedActionCamera.gameObject.SetActive(true);
        s_LastSwitchedActionCamera.enabled = true;

        chr.ResetForcedVisMode();
    }

    public static void SwitchBackFromActionCamera()
    {
        if (s_LastSwitchedActionCamera == null)
        {
            return;
        }

        CMoveSmoother cms = s_LastSwitchedActionCamera.GetComponent<CMoveSmoother>();

        if (cms != null)
        {
            cms.Deinit();
        }

        s_LastSwitchedActionCamera.gameObject.SetActive(false);
        s_LastSwitchedActionCamera.enabled = false;
        GetStrategyCamera().gameObject.SetActive(true);

        // After the strategy camera is reactivated, the ghost cam and floating names are
        // refreshed.
        GetStrategyCamera().RefreshGhostCam();
        CCharFloatName.RefreshCam();

        s_LastSwitchedActionCamera = null;
    }

    // Broke if close and far dont match
    public static bool WasActionCameraInterpolationBroke()
    {
        return s_ActionCameraInterpolationBroke;
    }

    /// <summary>
    /// Starts Coroutine to freeze player and enemy and interpolates the strategy camera to an action
    /// camera position that gets chosen by the particular action type.
    /// </summary>
    public static IEnumerator InterpolateToActionCamera(CCharacter chr, EActionCameraType actionCameraType, Vector3 targetPos, string param)
    {
        // Callers check WasActionCameraInterpolationBroke after this finishes. Depth of field
        // stays off even on the broken paths until InterpolateBackFromActionCamera.
        s_ActionCameraInterpolationBroke = false;
        s_LastActionCameras = chr.GetActionGamerasComponent();
        s_LastActionCameras.gameObject.SetActive(true);

        Camera targetCamera = s_LastActionCameras.ChooseCameraByActionType(actionCameraType, targetPos, param);

        s_CameraStrategy.EnableDoF(false);

        if (!targetCamera)
        {
            s_ActionCameraInterpolationBroke = true;
            yield break;
        }

        if (!s_CameraStrategy.CanGoToActionCamera(targetCamera))
        {
            s_ActionCameraInterpolationBroke = true;
            yield break;
        }

        // The interpolation runs on the manager, so it continues after this coroutine returns 0.4
        // s later.
        s_Instance.StartCoroutine(s_CameraStrategy.InterpolateToActionCamera(targetCamera, targetPos));

        // Wait for half of default interpolation lerp time so we start our action at least at 80% travel
        yield return new WaitForSeconds(0.4f);
    }

    public static IEnumerator InterpolateBackFromActionCamera()
    {
        s_CameraStrategy.EnableDoF(true);

        if (s_CameraStrategy.IsInActionCamera())
        {
            // Waits for the interpolation to finish before the action camera set is deactivated.
            yield return s_Instance.StartCoroutine(s_CameraStrategy.InterpolateBackFromActionCamera());
        }

        if (s_LastActionCameras != null)
        {
            s_LastActionCameras.gameObject.SetActive(false);
        }
    }

    // /////////////// THE MAP-ONLY OVERHEAD CAMERA ///////////////

    /// <summary>
    /// Creates the overhead camera.
    /// </summary>
    public static void CreateMapCamera()
    {
        if (CLevelInit.IsEnhGFXModeEnabled())
        {
            // Only PC has a separate enhanced prefab; other platforms use the same map camera in
            // both modes.
            if (CTools.PlayedOnComputer())
            {
                CTools.CreateGOFromRes("Prefabs/LevelEssentials/MapCameraEnh_PC", "_Map Camera Enh");
            }
            else
            {
                CTools.CreateGOFromRes("Prefabs/LevelEssentials/MapCamera", "_Map Camera");
            }
        }
        else
        {
            if (CTools.PlayedOnComputer())
            {
                CTools.CreateGOFromRes("Prefabs/LevelEssentials/MapCamera_PC", "_Map Camera");
            }
            else
            {
                CTools.CreateGOFromRes("Prefabs/LevelEssentials/MapCamera", "_Map Camera");
            }
        }
    }

    // /////////////// FOCUS CAMERA ///////////////

    public static void SetCameraIsFocusing(bool enable)
    {
        s_CameraIsFocusing = enable;
    }

    public static bool IsCameraFocusing()
    {
        return s_CameraIsFocusing;
    }

    // /////////////// ACTION CAM PROBABILITY ///////////////

    public static EActionCamProb GetActionCamProb()
    {
        return s_ActionCamProb;
    }

    public static void ChangeActionCamProb()
    {
        // Cycles HIGH, LOW, NEVER, then back to HIGH, and stores the result per player.
        switch (s_ActionCamProb)
        {
            case EActionCamProb.HIGH:
                s_ActionCamProb = EActionCamProb.LOW;
                break;

            case EActionCamProb.LOW:
                s_ActionCamProb = EActionCamProb.NEVER;
                break;

            case EActionCamProb.NEVER:
                s_ActionCamProb = EActionCamProb.HIGH;
                break;
        }

        CTools.StoreString(s_ActionCamProb.ToString(), "Prefs_ActCamProb", CPlayerID.GetPlayerName());
    }

    public static void SetActCamProb(string name)
    {
        // Unknown names leave the value unchanged, yet the name is still stored.
        switch (name)
        {
            case "LOW":
                s_ActionCamProb = EActionCamProb.LOW;
                break;

            case "NEVER":
                s_ActionCamProb = EActionCamProb.NEVER;
                break;

            case "HIGH":
                s_ActionCamProb = EActionCamProb.HIGH;
                break;
        }

        CTools.StoreString(name, "Prefs_ActCamProb", CPlayerID.GetPlayerName());
    }
    #endregion
}
