/*
 * Collects static helpers shared across the game: platform and screen queries, per-player
 * PlayerPrefs storage, navmesh path measurement, NGUI sprite and label edits, scene-wide toggles
 * and debug tools. The physics wrappers call Unity's RaycastAll, SphereCastAll or OverlapSphere
 * and keep only colliders whose GameObject carries a CPhysicalLayers component that passes
 * TestLayers for the given mask, so objects without that component are invisible to them. Some
 * answers come from statics that must be filled first: StoreScreenAspect before GetScreenAspect,
 * SetInitValues before IsDeviceShield, SetInvertScreenFlag before ShouldInvertScreen.
 * CheckForNameDupes resets and then fills the name list and counters that CheckNameDupe shares.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;
using Ionic.Zlib;

/// <summary>
/// Its public members are static; deriving from MonoBehaviour lets them call the inherited Object
/// statics FindObjectsOfType and Instantiate without qualification.
/// </summary>
public class CTools : MonoBehaviour
{
    /// <summary>
    /// Screen shape buckets chosen by StoreScreenAspect from the width/height ratio; ASPECT_16_9 is
    /// the catch-all for any ratio outside the two narrower ranges.
    /// </summary>
    public enum EScreenAspect
    {
        ASPECT_16_9,
        ASPECT_4_3,
        ASPECT_3_2
    }

    /// <summary>
    /// Duplicate and fixed counts for one CheckForNameDupes pass; both are zeroed at the start of
    /// each pass and read by its summary log.
    /// </summary>
    static int s_DupeCount = 0;
    static int s_DupesFixed = 0;
    /// <summary>
    /// Incremented on each IsPathCloseToEnemy call.
    /// </summary>
    static int times_run;
    static bool m_AssertRays = false;
    /// <summary>
    /// Last screenshot number tried by TakeScreenshot; it keeps rising across calls, so a later
    /// screenshot starts its search after the previous number.
    /// </summary>
    static int s_ScreenshotCount = 0;
    /// <summary>
    /// Names already seen during the current duplicate check, shared by every component type
    /// checked in that pass.
    /// </summary>
    static List<string> s_DupeCheckList = new List<string>();

    /// <summary>
    /// Both sizes come straight from Screen in pixels; the camera argument is not read.
    /// </summary>
    public static float GetScreenWidth(Camera camera)
    {
        return Screen.width;
    }

    public static float GetScreenHeight(Camera camera)
    {
        return Screen.height;
    }

    /// <summary>
    /// Set by StoreScreenAspect; until that runs it holds the enum default, ASPECT_16_9.
    /// </summary>
    static EScreenAspect s_ScreenAspect;

    public static EScreenAspect GetScreenAspect()
    {
        return s_ScreenAspect;
    }

    /// <summary>
    /// Multiplier for the GUI orthographic size, read from the cached aspect, so StoreScreenAspect
    /// must have run first.
    /// </summary>
    public static float GetGUIOrtographicsSizeByPlatformAndAspect()
    {
        float newOrthoAspectMultiplier = 1f;
        // Desktop, web and editor play get 1.25 whatever the aspect; on other platforms 3:2 gets
        // 1.12, 4:3 gets 1.25 and 16:9 keeps 1.
        if (PlayedOnComputer())
        {
            newOrthoAspectMultiplier = 1.25f;
        }
        else
        {
            switch (GetScreenAspect())
            {
                case EScreenAspect.ASPECT_3_2:
                    newOrthoAspectMultiplier = 1.12f;
                    break;
                case EScreenAspect.ASPECT_4_3:
                    newOrthoAspectMultiplier = 1.25f;
                    break;
            }
        }
        return newOrthoAspectMultiplier;
    }

    /// <summary>
    /// Flips orientation at once when ScreenNeedsInversion matches; InvertScreen decides which
    /// landscape state is swapped.
    /// </summary>
    public static void InvertScreenModeCheck()
    {
        if (ScreenNeedsInversion())
        {
            InvertScreen();
        }
    }

    /// <summary>
    /// Caches the model-string test so ShouldInvertScreen answers without redoing it;
    /// ShouldInvertScreen reads false until this has been called.
    /// </summary>
    public static void SetInvertScreenFlag()
    {
        s_ShouldInvertScreen = ScreenNeedsInversion();
    }

    static bool s_ShouldInvertScreen = false;

    public static bool ShouldInvertScreen()
    {
        return s_ShouldInvertScreen;
    }

    /// <summary>
    /// True only when the uppercased model string contains one of two vendor markers and none of
    /// four excluded model codes.
    /// </summary>
    public static bool ScreenNeedsInversion()
    {
        if (SystemInfo.deviceModel.ToUpper().Contains("KINDLE") || SystemInfo.deviceModel.ToUpper().Contains("AMAZON"))
        {
            // A model that carries a vendor marker and any one of these codes returns false.
            if (SystemInfo.deviceModel.ToUpper().Contains("KFOT") || SystemInfo.deviceModel.ToUpper().Contains("KFTT") || SystemInfo.deviceModel.ToUpper().Contains("KFJWI") || SystemInfo.deviceModel.ToUpper().Contains("KFJWA"))
            {
                return false;
            }
          return true;            
        }
      return false;
    }

    /// <summary>
    /// Same two markers as ScreenNeedsInversion, without its model-code exclusions.
    /// </summary>
    public static bool IsAmazonDevice()
    {
        return SystemInfo.deviceModel.ToUpper().Contains("KINDLE") || SystemInfo.deviceModel.ToUpper().Contains("AMAZON");
    }

    /// <summary>
    /// True when the model contains the second marker but not the first, so a model containing both
    /// markers is not treated as a streaming box.
    /// </summary>
    public static bool IsAmazonStreamingBox()
    {        
        return SystemInfo.deviceModel.ToUpper().Contains("AMAZON") && !SystemInfo.deviceModel.ToUpper().Contains("KINDLE");
    }

    /// <summary>
    /// Swaps landscape sides only when the physical device orientation and the current screen
    /// orientation agree; if they differ, or the device is portrait, face up or similar, nothing
    /// changes. Example: device LandscapeLeft and screen LandscapeLeft gives LandscapeRight.
    /// </summary>
    public static void InvertScreen()
    {
        if(Input.deviceOrientation == DeviceOrientation.LandscapeLeft &&
           Screen.orientation == ScreenOrientation.LandscapeLeft)
        {            
            Screen.orientation = ScreenOrientation.LandscapeRight;
        }
        else
            if(Input.deviceOrientation == DeviceOrientation.LandscapeRight &&
               Screen.orientation == ScreenOrientation.LandscapeRight)
            {
                Screen.orientation = ScreenOrientation.LandscapeLeft;
            }

    }

    /// <summary>
    /// Buckets width/height into three aspects. Example: 1024x768 is 1.333, inside (1.3, 1.4), so
    /// ASPECT_4_3; 960x640 is 1.5, inside [1.4, 1.55), so ASPECT_3_2; 1920x1080 is 1.778 and falls
    /// through to ASPECT_16_9. Portrait sizes give a ratio below 1 and also land on ASPECT_16_9.
    /// </summary>
    public static void StoreScreenAspect()
    {
        float aspect = ((float)Screen.width / (float)Screen.height);
        if (aspect > 1.3f && aspect < 1.4f)
        {
            s_ScreenAspect = EScreenAspect.ASPECT_4_3;
        }
        else if (aspect >= 1.4f && aspect < 1.55f )
        {
            s_ScreenAspect = EScreenAspect.ASPECT_3_2;
        }
        else
        {
            s_ScreenAspect = EScreenAspect.ASPECT_16_9;
        }
    }

    public static bool IsMobilePlatform()
    {
        return (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer );
    }

    public static bool IsDeviceAllowed()
    {
        return true;
    }

    /// <summary>
    /// Treats the build as a demo when neither the plain nor the _PC variant of the first campaign
    /// scene can be loaded, matching the naming DefaultSceneSuffix produces.
    /// </summary>
    public static bool IsDemo()
    {
        return (!Application.CanStreamedLevelBeLoaded("Scene_1_1") && !Application.CanStreamedLevelBeLoaded("Scene_1_1_PC"));
    }

    /// <summary>
    /// Reads the bundle id from a TextAsset named BundleId in Resources; when the asset is absent
    /// it logs and returns a fixed fallback. The text comes back exactly as stored, so any trailing
    /// newline in the asset stays in the result.
    /// </summary>
    public static string GetStoredBundleId()
    {
        TextAsset bundleId = (TextAsset)Resources.Load("BundleId", typeof(TextAsset));
        if (bundleId == null)
        {
            Debug.Log("ERROR: bundle id file not found!");
            return "com.telvirix.at";
        }
        return bundleId.text;
    }

    /// <summary>
    /// Same lookup for a BuildNum asset, but a missing asset yields an empty string and nothing is
    /// logged.
    /// </summary>
    public static string GetVersionNumFromFile()
    {
        TextAsset buildNum = (TextAsset)Resources.Load("BuildNum", typeof(TextAsset));
        if (buildNum == null)
        {
            return string.Empty;
        }
        return buildNum.text;
    }

    /// <summary>
    /// True when a gamepad is connected, when gamepads are not allowed, or on any listed desktop,
    /// web or Windows Store ARM platform; other combinations, such as a phone with gamepads allowed
    /// but none connected, get false.
    /// </summary>
    public static bool AllowButtonFocus()
    {
        if (CGamepadControls.IsGamepadConnected()
            || !CGamepadControls.s_GamepadAllowed
            || Application.platform == RuntimePlatform.MetroPlayerARM
            || Application.platform == RuntimePlatform.WindowsPlayer
            || Application.platform == RuntimePlatform.LinuxPlayer
            || Application.platform == RuntimePlatform.OSXPlayer
            || Application.platform == RuntimePlatform.OSXWebPlayer
            || Application.platform == RuntimePlatform.WindowsWebPlayer
            )
        {            
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Desktop-style builds load scenes carrying a _PC suffix; every other platform uses the bare
    /// scene name.
    /// </summary>
    public static string DefaultSceneSuffix()
    {
        if (PlayedOnComputer())
        {
            return "_PC";
        }
        else
        {
            return string.Empty;
        }
    }

    #region CPlayerPrefs
    /// <summary>
    /// Counts standalone desktop players, the two web players, one console platform and the editor
    /// as a computer, so editor play always takes the desktop branch of callers such as
    /// DefaultSceneSuffix.
    /// </summary>
    public static bool PlayedOnComputer()      
    {
        return
            Application.platform == RuntimePlatform.WindowsPlayer
            || Application.platform == RuntimePlatform.LinuxPlayer
            || Application.platform == RuntimePlatform.OSXPlayer
            || Application.platform == RuntimePlatform.PS3
            || Application.platform == RuntimePlatform.OSXWebPlayer
            || Application.platform == RuntimePlatform.WindowsWebPlayer
            || Application.isEditor;
    }

    /// <summary>
    /// Thin pass-throughs to PlayerPrefs with the key used as given, unlike the Store and Restore
    /// pairs below, which prefix the player name.
    /// </summary>
    public static int GetPlayerPrefsInt(string prefsName, int defaultValue = 0)
    {
        return PlayerPrefs.GetInt(prefsName, defaultValue);
    }

    public static void SetPlayerPrefsInt(string prefsName, int value)
    {
        PlayerPrefs.SetInt(prefsName, value);
    }

    public static string GetPlayerPrefsString(string prefsName, string defaultValue = "")
    {
        return PlayerPrefs.GetString(prefsName, defaultValue);
    }

    public static void SetPlayerPrefsString(string prefsName, string value)
    {
        PlayerPrefs.SetString(prefsName, value);
    }
    #endregion

    /// <summary>
    /// Desktop and editor pass first, then the cached flag from SetInitValues, then a fresh check
    /// of the model and graphics device strings for three markers; anything else returns false.
    /// </summary>
    public static bool IsDeviceGoodForEnhGFX()
    {
        if (PlayedOnComputer())
        {
            return true;
        }

        if (IsDeviceShield())
        {
            return true;
        }

        if (SystemInfo.deviceModel.ToUpper().Contains("DALMORE")
        || SystemInfo.deviceModel.ToUpper().Contains("SHIELD")
        || SystemInfo.deviceModel.ToUpper().Contains("TEGRA 4")
        || SystemInfo.graphicsDeviceName.ToUpper().Contains("TEGRA 4"))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Disables every loaded MonoBehaviour on an active object, including any instance of this
    /// class; the truthiness test skips entries Unity already reports as destroyed.
    /// </summary>
    public static void DisableAllScripts()
    {
        UnityEngine.Object[] allScripts = FindObjectsOfType(typeof(MonoBehaviour));
        foreach (System.Object script in allScripts)
        {
            MonoBehaviour m = (MonoBehaviour)script;
            if (m)
                m.enabled = false;
        }
    }

    /// <summary>
    /// Filled by SetInitValues and read by IsDeviceShield; it stays false until SetInitValues runs.
    /// </summary>
    static bool s_IsDeviceShield = false;

    public static void SetInitValues()
    {
        s_IsDeviceShield = SystemInfo.deviceModel.ToUpper().Contains("SHIELD");
    }

    public static bool IsDeviceShield()
    {
        return s_IsDeviceShield;
    }

    /// <summary>
    /// Builds an internal level label; the initial Lvl_Unknown is always replaced by one of the
    /// branches below.
    /// </summary>
    public static string GetInternLevelName()
    {
        string lvl_name = "Lvl_Unknown";

        // The bootcamp scene splits into a tutorial label and an XP label by the level mode from
        // CTransLevelData.
        if (Application.loadedLevelName.Contains("Scene_0_0"))
        {
            if (CTransLevelData.GetLevelMode() == CTransLevelData.ELevelMode.BASIC_TUTORIAL)
            {
                lvl_name = "Lvl_BootCamp_Tutorial";
            }
            else
            {
                lvl_name = "Lvl_BootCamp_GetXP";
            }
        }
        else
        {
            // Every other scene uses the current indices, e.g. campaign 2 and level 5 give
            // Lvl_2_5.
            lvl_name = "Lvl_" + CLevelInit.GetCurrCampaignIdx() + "_" + CLevelInit.GetCurrLevelIdx();
        }

        return lvl_name;
    }

    /// <summary>
    /// Logs shader and object name for every enabled renderer; Resources.FindObjectsOfTypeAll also
    /// returns inactive objects, so hidden scene objects are listed too.
    /// </summary>
    public static void ShowAllMaterials()
    {
        UnityEngine.Object[] objs = Resources.FindObjectsOfTypeAll(typeof(GameObject));
        foreach (System.Object obj in objs)
        {
            GameObject go = (GameObject)obj;
            if (go.renderer && go.renderer.enabled)
            {
                // Reading renderer.material gives each renderer its own material instance.
                string shader_name = go.renderer.material.shader.name;

                // Shaders whose name contains Unlit_Static are skipped.
                if (shader_name.Contains("Unlit_Static"))
                {
                    continue;
                }
                else
                {
                    Debug.Log(("" + shader_name + " -  " + go.name));
                }
            }
        }
    }

    /// <summary>
    /// Samples the navmesh within 0.45 units, or 0.25 with strict_rules, and accepts the point only
    /// when the nearest navmesh position lies closer than that radius; area mask -1 allows every
    /// area.
    /// </summary>
    public static bool IsPointOnNavMesh(Vector3 pos, bool strict_rules = false)
    {
        float max_dist = 0.45f;
        if (strict_rules)
            max_dist = 0.25f;

            NavMeshHit hit = new NavMeshHit();
            NavMesh.SamplePosition(pos, out hit, max_dist, -1);
            if (Vector3.Distance(hit.position, pos) < max_dist)
                return true;
            else
                return false;
    }

    /// <summary>
    /// Finds the point reached after walking distance units along the navmesh path from startPoint
    /// to endPoint, returning false when no path exists, it has under two corners, or it is shorter
    /// than distance.
    /// </summary>
    public static bool GetPointOnPathAtDistance(Vector3 startPoint, Vector3 endPoint, float distance, out Vector3 resPoint)
    {
        resPoint = Vector3.zero;
        NavMeshPath path = new NavMeshPath();

        if (!NavMesh.CalculatePath(startPoint, endPoint, -1, path))
            return false;

        if (path.corners.Length < 2)
            return false;

        // First pass measures the whole path so too-short requests fail before any walking.
        float dist = 0f;
        for (int i = 0; i < path.corners.Length - 1; i++)
            dist += (path.corners[i + 1] - path.corners[i]).magnitude;

        if (dist < distance)
            return false;

        float distStep = 0f;

        // Result before the walk below picks the exact point.
        resPoint = path.corners[1];
        for (int i = 0; i < path.corners.Length - 1; i++)
        {
            float tileDist = (path.corners[i + 1] - path.corners[i]).magnitude;
            // Example: corners (0,0,0), (3,0,0), (3,0,4) and distance 5; the first segment adds 3,
            // which is under 5, then the second has length 4 and 3 + 4 >= 5, so the result is
            // (3,0,0) plus 2 units along +z, which is (3,0,2).
            if (distStep + tileDist >= distance)
            {
                float distSegment = distance - distStep;
                Vector3 vecSegment = (path.corners[i + 1] - path.corners[i]).normalized;

                resPoint = path.corners[i] + vecSegment * distSegment;

                break;
            }
            else
            {
                distStep += tileDist;
            }
        }

        return true;
    }

    /// <summary>
    /// Samples within max_dist + 0.5, compares the horizontal distance only, and returns the
    /// navmesh hit when it is under max_dist; failure of either step gives Vector3.zero.
    /// </summary>
    public static Vector3 GetClosestNavMeshPoint(Vector3 origin, float max_dist = 5f)
    {
        NavMeshHit hit = new NavMeshHit();
        bool sampled = NavMesh.SamplePosition(origin, out hit, max_dist + 0.5f, -1);

        if (!sampled)
            return Vector3.zero;;

        // Copying the hit height into origin drops the vertical gap, e.g. origin (1,10,0) and hit
        // (1,0,0) measure 0 apart and the hit is returned.
        origin.y = hit.position.y;

        if (Vector3.Distance(origin, hit.position) < max_dist)
            return hit.position;

        return Vector3.zero;
    }

    /// <summary>
    /// A spot is free when no collider in the radius belongs to a GameObject with CCharacter, apart
    /// from the up to two ignored objects.
    /// </summary>
    public static bool IsSpotCharFree(Vector3 pos, GameObject ignore_char, float radius = 1.0f, GameObject ignore_char2 = null)
    {
        Collider[] check_colliders;
        // Uses the CPhysicalLayers-filtered OverlapSphere below, so a character collider whose
        // object lacks CPhysicalLayers does not block the spot.
        check_colliders = OverlapSphere(pos, radius);

        foreach (Collider col in check_colliders)
        {
            // Only a CCharacter on the collider's own GameObject counts; one on a parent does not.
            if (col.gameObject.GetComponent<CCharacter>() != null && col.gameObject != ignore_char && col.gameObject != ignore_char2)
            {
                return false;
            }
        }

        return true;
    }
    
    /// <summary>
    /// Returns the vector from the second-to-last to the last corner, so its length is that final
    /// segment's length, not 1; Vector3.zero means no path or an incomplete one.
    /// </summary>
    public static Vector3 GetPathLastFragmentDirection(Vector3 pathStartPos, Vector3 pathEndPos)
    {
        NavMeshPath path = new NavMeshPath();
        
        if (!NavMesh.CalculatePath(pathStartPos, pathEndPos, -1, path))
        {
            return Vector3.zero;
        }
        
        //Restrict the position (for now) to complete paths only
        if(path.status != NavMeshPathStatus.PathComplete)
        {
            return Vector3.zero;
        }
        
        Vector3 pathPosPrev = path.corners[path.corners.Length - 2];
        Vector3 pathPosLast = path.corners[path.corners.Length - 1];

        return pathPosLast - pathPosPrev;
    }

    /// <summary>
    /// Sums the segment lengths of a complete path; partial or invalid paths give -1, which callers
    /// can tell apart from a zero-length route.
    /// </summary>
    public static float GetPathDistance(NavMeshPath path)
    {
        //check paths status
        if (path.status != NavMeshPathStatus.PathComplete)
        {
            return -1.0f;
        }

        float dist = 0f;
        for (int i = 0; i < path.corners.Length - 1; i++)
            dist += (path.corners[i + 1] - path.corners[i]).magnitude;

        return dist;
    }

    /// <summary>
    /// Returns -1 both when CalculatePath fails and, through the overload, when the path is not
    /// complete.
    /// </summary>
    public static float GetPathDistance(Vector3 startPoint, Vector3 endPoint)
    {

        NavMeshPath path = new NavMeshPath();

        if (!NavMesh.CalculatePath(startPoint, endPoint, -1, path))
            return -1.0f;

        return GetPathDistance(path);
    }

    /// <summary>
    /// Measures the navmesh path from attacker to target and allows the kill when the squared
    /// length is under CCharacterManager's squared activation distance.
    /// </summary>
    public static bool CanStealthKill(CCharacter attacker, CCharacter target)
    {
        ////USE NAVMESH
        NavMeshPath path = new NavMeshPath();

        if (!NavMesh.CalculatePath(attacker.gameObject.transform.position, target.gameObject.transform.position, -1, path))
            return false;

        float magnitude = 0f;
        Vector3 prev_pos = Vector3.zero;
        foreach (Vector3 pos in path.corners)
        {            
            // Vector3.zero marks that no previous corner exists yet, so the first corner adds
            // nothing.
            if (prev_pos != Vector3.zero)
            {                
                magnitude += (prev_pos - pos).magnitude;
            }
            prev_pos = pos;
        }

        // Squaring the length lets it be compared directly with the squared threshold.
        if (magnitude * magnitude < CCharacterManager.GetActivateStKillSqrDist())
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Sums segment lengths from the first corner up to and including corner lastCornerIndex; the
    /// default -1 never matches an index, so the whole path is measured. Unlike GetPathDistance it
    /// does not check the path status.
    /// </summary>
    public static float GetPathLength(NavMeshPath path, int lastCornerIndex = -1)
    {
        Vector3 vecPrev = Vector3.zero;

        float dist = 0f;
        int i = 0;
        foreach (Vector3 vec in path.corners)
        {
            if (vecPrev != Vector3.zero)
            {
                dist += (vecPrev - vec).magnitude;
            }

            vecPrev = vec;
            // Example: lastCornerIndex 1 stops after adding corner0 to corner1, giving just that
            // segment.
            if (lastCornerIndex == i)
                break;
            ++i;
        }

        return dist;
    }

    // changes recursively a layer of an object
    public static void SetLayerRecursively(GameObject obj, int newLayer)
    {
        // A null root ends the call without changing anything; recursion depth equals hierarchy
        // depth.
        if (null == obj)
        {
            return;
        }

        obj.layer = newLayer;

        foreach (Transform child in obj.transform)
        {
            if (null == child)
            {
                continue;
            }
            SetLayerRecursively(child.gameObject, newLayer);
        }
    }

    /// <summary>
    /// Uses the target's own position as the kill spot and accepts it only when no character other
    /// than target and attacker overlaps a 0.5 radius there; can_get_there reports the outcome and
    /// Vector3.zero marks failure.
    /// </summary>
    public static Vector3 GetStealthKillPos(CCharacter target_char, out bool can_get_there, CCharacter attacker)
    {
        can_get_there = false;

        if (target_char == null)
           return Vector3.zero;

        Vector3 test_pos = target_char.gameObject.transform.position;

        // attacker is dereferenced here, so it must not be null.
        if(!IsSpotCharFree(test_pos, target_char.gameObject, 0.5f, attacker.gameObject))
            return Vector3.zero;

        can_get_there = true;
        return test_pos;
    }

    /// <summary>
    /// Instantiates the Resources prefab at path, or makes an empty GameObject when path is empty,
    /// and names it go_name; a new object is made every call, even if one with that name already
    /// exists.
    /// </summary>
    public static GameObject CreateGOFromRes(string path, string go_name, string parent_name = "")
    {
        GameObject new_go = GameObject.Find(go_name);

        if (path != string.Empty)
        {
            new_go = Instantiate(Resources.Load(path)) as GameObject;
        }
        else
        {
            new_go = new GameObject(string.Empty);
        }
        if (new_go == null)
        {
            Debug.LogError(" Could not instantiate " + path);
        }
        new_go.name = go_name;

        // A missing parent is created empty at the scene root through this same method, so later
        // calls with the same parent_name find and share it.
        if (parent_name != string.Empty)
        {
            GameObject parent_object = GameObject.Find(parent_name);
            if (parent_object == null) // create parent if its not available
            {
                parent_object = CreateGOFromRes(string.Empty, parent_name, string.Empty);
            }

            if (parent_object != null)
            {
                new_go.transform.parent = parent_object.transform;
            }
        }

        return new_go;
    }

    /// <summary>
    /// A null agent falls back to the active character's NavMeshAgent; only a complete path counts,
    /// so a partial path ending short of pos gives false.
    /// </summary>
    public static bool CanGetToPos(NavMeshAgent agent, Vector3 pos)
    {
        if (agent == null)
            agent = CCharacterManager.GetActiveChar().GetMovementComponent().GetNavmeshAgent();

        NavMeshPath path = new NavMeshPath();

        agent.CalculatePath(pos, path);

        return (path.status == NavMeshPathStatus.PathComplete);
    }

    /// <summary>
    /// Tries up to 100 random points around start_pos and returns the first one the agent can fully
    /// reach.
    /// </summary>
    public static Vector3 GetRandomReachablePos(NavMeshAgent agent, Vector3 start_pos, float min_dist, float max_dist)
    {
        Vector3 rm_first = Vector3.zero;

        for (int i = 0; i < 100; i++)
        {
            // A point in the unit disc scaled by a length between min_dist and max_dist, so the
            // actual offset can be shorter than min_dist.
            Vector2 randomPoint = UnityEngine.Random.insideUnitCircle * UnityEngine.Random.Range(min_dist, max_dist);
            Vector3 RandOffset = new Vector3(randomPoint.x, 0.0f, randomPoint.y);

            Vector3 wp_pos = start_pos + RandOffset;

            if (CanGetToPos(agent, wp_pos))
                return wp_pos;

            // Overwritten each failed try, so after 100 failures the result is the navmesh point
            // nearest the last candidate, within the default 5 units, or Vector3.zero.
            rm_first = GetClosestNavMeshPoint(wp_pos);
        }

        return rm_first;
    }
    #region storing data

    /// <summary>
    /// Keys are per player as &lt;user&gt;_&lt;var_name&gt;, with the user taken from CPlayerID
    /// when none is given; e.g. player P1 and var Volume use key P1_Volume.
    /// </summary>
    public static void StoreString(string str, string var_name, string user_name = "")
    {
        if (string.IsNullOrEmpty(user_name))
            user_name = CPlayerID.GetPlayerName();
        var_name = user_name + "_" + var_name;
        PlayerPrefs.SetString(var_name, str);
    }

    /// <summary>
    /// The same user_name, or none, must be passed as at store time to reach the same key;
    /// default_value comes back when the key is absent.
    /// </summary>
    public static string RestoreString(string var_name, string default_value, string user_name = "")
    {
        if (string.IsNullOrEmpty(user_name))
            user_name = CPlayerID.GetPlayerName();
        var_name = user_name + "_" + var_name;
        return PlayerPrefs.GetString(var_name, default_value);
    }

    public static void StoreInt(int num, string var_name, string user_name = "")
    {
        if (string.IsNullOrEmpty(user_name))
            user_name = CPlayerID.GetPlayerName();
        var_name = user_name + "_" + var_name;
        PlayerPrefs.SetInt(var_name, num);
    }

    public static int RestoreInt(string var_name, int default_value, string user_name = "")
    {
        if (string.IsNullOrEmpty(user_name))
            user_name = CPlayerID.GetPlayerName();
        var_name = user_name + "_" + var_name;
        return PlayerPrefs.GetInt(var_name, default_value);
    }

    public static void StoreFloat(float num, string var_name, string user_name = "")
    {
        if (string.IsNullOrEmpty(user_name))
            user_name = CPlayerID.GetPlayerName();
        var_name = user_name + "_" + var_name;
        PlayerPrefs.SetFloat(var_name, num);
    }

    public static float RestoreFloat(string var_name, float default_value, string user_name = "")
    {
        if (string.IsNullOrEmpty(user_name))
            user_name = CPlayerID.GetPlayerName();
        var_name = user_name + "_" + var_name;
        return PlayerPrefs.GetFloat(var_name, default_value);
    }

    /// <summary>
    /// Bools are stored as int 1 or 0 under the same prefixed key scheme.
    /// </summary>
    public static void StoreBool(bool var_state, string var_name, string user_name = "")
    {
        if (string.IsNullOrEmpty(user_name))
            user_name = CPlayerID.GetPlayerName();
        var_name = user_name + "_" + var_name;
        if (var_state) PlayerPrefs.SetInt(var_name, 1);
        else PlayerPrefs.SetInt(var_name, 0);
    }

    /// <summary>
    /// The default goes to PlayerPrefs as 1 or 0, and only a stored 1 reads as true, so any other
    /// stored integer such as 2 reads as false.
    /// </summary>
    public static bool RestoreBool(string var_name, bool default_value, string user_name = "")
    {
        if (string.IsNullOrEmpty(user_name))
            user_name = CPlayerID.GetPlayerName();
        var_name = user_name + "_" + var_name;
        int var_state = default_value ? 1 : 0;
        int rest_state = PlayerPrefs.GetInt(var_name, var_state);
        if (rest_state == 1) return true;
        return false;
    }
    #endregion

    /// <summary>
    /// Returns the lowest index from 1 to 999 with no active object named name plus index, e.g.
    /// with Enemy1 and Enemy2 present, name Enemy gives 3; -1 when all 999 are taken.
    /// </summary>
    public static int GetFreeCharIdx(string name)
    {
        GameObject hang_go = null;
        for (int idx = 1; idx < 1000; ++idx)
        {
            // GameObject.Find sees only active objects, so an inactive holder of a name does not
            // block that index.
            hang_go = GameObject.Find(name + idx);
            if (hang_go == null)
            {
                return idx;
            }
        }

        return -1;
    }

    public static void ChangeButtonIconTexture(GameObject go, string new_tex_name)
    {
        // Expects a direct child named Icon; without one Find returns null and reading gameObject
        // throws.
        GameObject icon_go = go.transform.Find("Icon").gameObject;
        ChangeSpriteTexture(icon_go, new_tex_name);
    }

    /// <summary>
    /// Looks on the object, then its direct children in order, for a UISprite, and if none is found
    /// repeats the search for UISlicedSprite; returns false when go is null or neither is found
    /// that deep.
    /// </summary>
    public static bool ChangeSpriteTexture(GameObject go, string new_tex_name)
    {
        if (go == null)
        {
            return false;
        }

        UISprite spr = go.GetComponent<UISprite>();
        if (spr == null)
        {
            foreach (Transform trans in go.transform)
            {
                spr = trans.gameObject.GetComponent<UISprite>();
                if (spr != null)
                    break;
            }
        }

        if (spr != null)
        {
            // An empty name maps to the empty_tile sprite instead of clearing the name.
            if (new_tex_name == string.Empty)
            {
                spr.spriteName = "empty_tile";
            }
            else
            {
                spr.spriteName = new_tex_name;
            }
            return true;
        }
        

        UISlicedSprite ssprite = go.GetComponent<UISlicedSprite>();
        if (ssprite == null)
        {
            foreach (Transform trans in go.transform)
            {
                ssprite = trans.gameObject.GetComponent<UISlicedSprite>();
                if (ssprite != null)
                    break;
            }
        }

        if (ssprite != null)
        {
            if (new_tex_name == string.Empty)
            {
                ssprite.spriteName = "empty_tile";
            }
            else
            {
                ssprite.spriteName = new_tex_name;
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Checks the button itself, then its direct children in order, returning the first UILabel;
    /// deeper descendants are not searched.
    /// </summary>
    public static UILabel FindLabel(GameObject button)
    {
        if (!button)
            return null;

        UILabel lab = button.GetComponent<UILabel>();
        if (lab == null)
        {
            foreach (Transform trans in button.transform)
            {
                lab = trans.gameObject.GetComponent<UILabel>();
                if (lab != null)
                    break;
            }
        }
        return lab;
    }

    /// <summary>
    /// Color and effect are set before the text; when no label is found it returns false and
    /// changes nothing.
    /// </summary>
    public static bool SetButtonLabel(GameObject button, string text, Color new_color, UILabel.Effect effect)
    {
        UILabel lab = FindLabel(button);
        if (lab == null)
        {
            return false;
        }
        lab.color = new_color;
        lab.effectStyle = effect;
        lab.text = text;
        return true;
    }

    /// <summary>
    /// Searches two levels deep in hierarchy order and returns the first object whose name contains
    /// name_str.
    /// </summary>
    public static GameObject GetGOContainText(GameObject parent_go, string name_str, bool include_inactive = false)
    {
        // The parent itself matches whatever its active state.
        if (parent_go.name.Contains(name_str))
            return parent_go;

        foreach (Transform child in parent_go.transform)
        {
            if (child.name.Contains(name_str))
            {
                // An inactive match is passed over unless include_inactive is set, and the search
                // continues with that child's own children.
                if (child.gameObject.activeInHierarchy || include_inactive)
                    return child.gameObject;
            }
            foreach (Transform second_child in child)
            {
                if (second_child.name.Contains(name_str))
                {
                    if (second_child.gameObject.activeInHierarchy || include_inactive)
                        return second_child.gameObject;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Builds an NGUI color tag from the RGB channels, alpha ignored; each channel is scaled to
    /// 0..255 and truncated, e.g. (1, 0.5, 0) gives 255, 127, 0 and the tag [FF7F00].
    /// </summary>
    public static string GetColorStringForColor(Color color)
    {
        string return_str = "[";
        return_str += ((int)(color.r * 255)).ToString("X2");
        return_str += ((int)(color.g * 255)).ToString("X2");
        return_str += ((int)(color.b * 255)).ToString("X2");
        return_str += "]";

        return return_str;
    }

    /// <summary>
    /// Scales the object that holds the UISprite, the object itself or the first direct child with
    /// one; nothing changes if neither has it. size sets x and y, z stays 1.
    /// </summary>
    public static void ScaleNGUIBitmap(GameObject image_go, Vector2 size)
    {
        UISprite sprite = image_go.GetComponent<UISprite>();
        if (sprite == null)
        {
            foreach (Transform trans in image_go.transform)
            {
                sprite = trans.gameObject.GetComponent<UISprite>();
                if (sprite != null)
                {
                    trans.localScale = new Vector3(size.x, size.y, 1f);
                    break;
                }
            }
        }
        else
        {
            image_go.transform.localScale = new Vector3(size.x, size.y, 1f);
        }
    }

    /// <summary>
    /// Walks up the parents until one has CCharacter or the root is reached, returning that
    /// component or null.
    /// </summary>
    public static CCharacter GetGOParentCharacter(GameObject go)
    {
        while (go.GetComponent<CCharacter>() == null && go.transform.parent != null)
        {
            go = go.transform.parent.gameObject;
        }
        return go.GetComponent<CCharacter>();
    }

    /// <summary>
    /// Turns off colliders of characters near and along a shot so later casts can reach hit zones.
    /// </summary>
    public static void EnableHitZoneCollidersAlongRay(Vector3 origin, Vector3 direction, float dist, CCharacter ignore_char)
    {
        CCharacter hit_char;
        // When anything overlaps a 0.1 sphere at origin, every character other than ignore_char
        // within 2 units (squared distance under 4) is toggled first.
        if (Physics.CheckSphere(origin, 0.1f))
        {
            CCharacter[] allCharacters = FindObjectsOfType(typeof(CCharacter)) as CCharacter[];
            foreach (CCharacter iCharacter in allCharacters)
            {
                if (iCharacter != ignore_char && Vector3.SqrMagnitude(iCharacter.GetTransform().position - origin) < 4f)
                {
                    CCharacterManager.ToggleCharColliders(iCharacter, false, true);
                }
            }
        }

        // Then each character whose own collider lies on the ray is toggled; hits on child
        // colliders without their own CCharacter are not counted.
        RaycastHit[] hits = Physics.RaycastAll(origin, direction, dist);
        for (int i = 0; i < hits.Length; i++)
        {
            hit_char = hits[i].collider.gameObject.GetComponent<CCharacter>();
            if (hit_char != null && hit_char != ignore_char)
            {
                CCharacterManager.ToggleCharColliders(hit_char, false, true);
            }
        }
    }

    /// <summary>
    /// Linecast straight down 10 units; hit_pos stays zero when nothing is within that range.
    /// </summary>
    public static bool GetFirstContactBelow(Vector3 pos, out Vector3 hit_pos)
    {
        hit_pos = Vector3.zero;
        RaycastHit hit;
        // Calls Unity physics directly, so colliders without CPhysicalLayers count here unlike the
        // wrappers below.
        bool found = Physics.Linecast(pos, pos + Vector3.down * 10f, out hit);
        if (found)
        {
            hit_pos = hit.point;
        }
        return found;
    }

    /// <summary>
    /// Yes/no test: true at the first hit, in RaycastAll's order, that has CPhysicalLayers, is
    /// neither ignore_go nor a body part of it, and passes the mask.
    /// </summary>
    public static bool Raycast(Vector3 origin, Vector3 direction, float distance = float.PositiveInfinity, uint layerMask = uint.MaxValue, GameObject ignore_go = null)
    {
        RaycastHit[] hits = Physics.RaycastAll(origin, direction, distance);
        if (hits.Length == 0)
        {
            return false;
        }

        for (int i = 0; i < hits.Length; i++)
        {
            GameObject hit_go = hits[i].collider.gameObject;
            CPhysicalLayers layers = hit_go.GetComponent<CPhysicalLayers>();
            if (!layers)
                continue;

            if (hit_go == ignore_go)
                continue;

            CBodyPartCollider body_part = hit_go.GetComponent<CBodyPartCollider>();
            // Body-part colliders are skipped when their owning character is ignore_go, so a
            // shooter's own limbs never stop its ray.
            if (body_part != null && body_part.GetParentChar().gameObject == ignore_go)
                continue;

            if (layers.TestLayers(layerMask))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Checks every hit and returns the nearest passing one in hitInfo, since RaycastAll's order is
    /// not by distance.
    /// </summary>
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = float.PositiveInfinity, uint layerMask = uint.MaxValue, GameObject ignore_go = null, string ignore_tag = "")
    {
        bool found = false;
        float closest_dist = float.MaxValue;
        hitInfo = new RaycastHit();

        RaycastHit[] hits = Physics.RaycastAll(origin, direction, distance);
        if (hits.Length == 0)
        {
            return false;
        }

        for (int i = 0; i < hits.Length; i++)
        {
            GameObject hit_go = hits[i].collider.gameObject;
            if (hit_go == ignore_go)
                continue;

            CBodyPartCollider body_part = hit_go.GetComponent<CBodyPartCollider>();
            if (body_part != null)
            {
                if (body_part.GetParentChar().gameObject == ignore_go)
                    continue;

                // Body parts are also dropped when their owning character's tag equals ignore_tag;
                // an empty ignore_tag turns this off.
                if (ignore_tag != string.Empty && body_part.GetParentChar().gameObject.tag == ignore_tag)
                    continue;
            }

            CPhysicalLayers layers = hit_go.GetComponent<CPhysicalLayers>();
            if (!layers)
                continue;

            if (layers.TestLayers(layerMask))
            {
                found = true;
                // Keeps the smallest distance seen so far; hitInfo stays default when found ends
                // false.
                if (hits[i].distance < closest_dist)
                {
                    closest_dist = hits[i].distance;
                    hitInfo = hits[i];
                }
            }
        }

        return found;
    }

    /// <summary>
    /// Ray form of the yes/no test, with no ignore options.
    /// </summary>
    public static bool Raycast(Ray ray, float distance = float.PositiveInfinity, uint layerMask = uint.MaxValue)
    {
        RaycastHit[] hits = Physics.RaycastAll(ray, distance);
        if (hits.Length == 0)
        {
            return false;
        }

        for (int i = 0; i < hits.Length; i++)
        {
            CPhysicalLayers layers = hits[i].collider.gameObject.GetComponent<CPhysicalLayers>();
            if (!layers)
                continue;

            if (layers.TestLayers(layerMask))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Ray form returning the nearest passing hit.
    /// </summary>
    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = float.PositiveInfinity, uint layerMask = uint.MaxValue)
    {
        bool found = false;
        float closest_dist = float.MaxValue;
        hitInfo = new RaycastHit();

        RaycastHit[] hits = Physics.RaycastAll(ray, distance);
        if (hits.Length == 0)
        {
            return false;
        }

        for (int i = 0; i < hits.Length; i++)
        {
            CPhysicalLayers layers = hits[i].collider.gameObject.GetComponent<CPhysicalLayers>();
            if (!layers)
                continue;

            if (layers.TestLayers(layerMask))
            {
                found = true;
                if (hits[i].distance < closest_dist)
                {
                    closest_dist = hits[i].distance;
                    hitInfo = hits[i];
                }
            }
        }

        return found;
    }

    /// <summary>
    /// Filtered copy of Physics.RaycastAll keeping hits with CPhysicalLayers that pass the mask, in
    /// the order Physics.RaycastAll gives.
    /// </summary>
    public static RaycastHit[] RaycastAll(Ray ray, float distance = float.PositiveInfinity, uint layerMask = uint.MaxValue)
    {
        List<RaycastHit> result = new List<RaycastHit>();
        RaycastHit[] hits = Physics.RaycastAll(ray, distance);

        for (int i = 0; i < hits.Length; i++)
        {
            CPhysicalLayers layers = hits[i].collider.gameObject.GetComponent<CPhysicalLayers>();
            if (!layers)
                continue;

            if (layers.TestLayers(layerMask))
                result.Add(hits[i]);
        }

        return result.ToArray();
    }

    public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = float.PositiveInfinity, uint layerMask = uint.MaxValue)
    {
        List<RaycastHit> result = new List<RaycastHit>();
        RaycastHit[] hits = Physics.RaycastAll(origin, direction, distance);

        for (int i = 0; i < hits.Length; i++)
        {
            CPhysicalLayers layers = hits[i].collider.gameObject.GetComponent<CPhysicalLayers>();
            if (!layers)
                continue;

            if (layers.TestLayers(layerMask))
                result.Add(hits[i]);
        }

        return result.ToArray();
    }

    /// <summary>
    /// Yes/no sphere sweep using the same CPhysicalLayers filter.
    /// </summary>
    public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, float distance = float.PositiveInfinity, uint layerMask = uint.MaxValue)
    {
        RaycastHit[] hits = Physics.SphereCastAll(origin, radius, direction, distance);
        if (hits.Length == 0)
        {
            return false;
        }

        for (int i = 0; i < hits.Length; i++)
        {
            CPhysicalLayers layers = hits[i].collider.gameObject.GetComponent<CPhysicalLayers>();
            if (!layers)
                continue;

            if (layers.TestLayers(layerMask))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Builds a slash-separated path from the top down to obj from at most 10 names, the object and
    /// up to nine ancestors; deeper ancestors are dropped, so the path then starts below the real
    /// root.
    /// </summary>
    public static string GetObjectScenePath(GameObject obj)
    {
        string[] names = new string[10];
        GameObject curr_go = obj;

        for (int i = 0; i < 10; i++)
        {
            names[i] = curr_go.name;
            Transform parent = curr_go.transform.parent;
            if (parent)
                curr_go = parent.gameObject;
            else
                break;
        }

        string path = string.Empty;
        bool add_separator = false;
        // Walks the array backwards so the topmost kept ancestor comes first, e.g. Root, Level,
        // Enemy1 gives Root/Level/Enemy1; null or empty slots add no separator.
        for (int i = 9; i >= 0; i--)
        {
            if (!string.IsNullOrEmpty(names[i]))
            {
                if (add_separator)
                    path += "/";
                add_separator = true;
                path += names[i];
            }
        }

        return path;
    }

    /// <summary>
    /// Sphere sweep returning the nearest passing hit in hitInfo.
    /// </summary>
    public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance = float.PositiveInfinity, uint layerMask = uint.MaxValue)
    {
        bool found = false;
        float closest_dist = float.MaxValue;
        hitInfo = new RaycastHit();

        RaycastHit[] hits = Physics.SphereCastAll(origin, radius, direction, distance);
        if (hits.Length == 0)
        {
            return false;
        }

        for (int i = 0; i < hits.Length; i++)
        {
            CPhysicalLayers layers = hits[i].collider.gameObject.GetComponent<CPhysicalLayers>();
            if (!layers)
                continue;

            if (layers.TestLayers(layerMask))
            {
                found = true;
                if (hits[i].distance < closest_dist)
                {
                    closest_dist = hits[i].distance;
                    hitInfo = hits[i];
                }
            }
        }

        return found;
    }

    /// <summary>
    /// Ray form of the yes/no sphere sweep.
    /// </summary>
    public static bool SphereCast(Ray ray, float radius, float distance = float.PositiveInfinity, uint layerMask = uint.MaxValue)
    {
        RaycastHit[] hits = Physics.SphereCastAll(ray, radius, distance);
        if (hits.Length == 0)
        {
            return false;
        }

        for (int i = 0; i < hits.Length; i++)
        {
            CPhysicalLayers layers = hits[i].collider.gameObject.GetComponent<CPhysicalLayers>();
            if (!layers)
                continue;

            if (layers.TestLayers(layerMask))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Ray form of the sphere sweep with the nearest passing hit.
    /// </summary>
    public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float distance = float.PositiveInfinity, uint layerMask = uint.MaxValue)
    {
        bool found = false;
        float closest_dist = float.MaxValue;
        hitInfo = new RaycastHit();

        RaycastHit[] hits = Physics.SphereCastAll(ray, radius, distance);
        if (hits.Length == 0)
        {
            return false;
        }

        for (int i = 0; i < hits.Length; i++)
        {
            CPhysicalLayers layers = hits[i].collider.gameObject.GetComponent<CPhysicalLayers>();
            if (!layers)
                continue;

            if (layers.TestLayers(layerMask))
            {
                found = true;
                if (hits[i].distance < closest_dist)
                {
                    closest_dist = hits[i].distance;
                    hitInfo = hits[i];
                }
            }
        }

        return found;
    }

    /// <summary>
    /// Filtered copy of Physics.SphereCastAll, kept in the order Unity returns.
    /// </summary>
    public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float distance = float.PositiveInfinity, uint layerMask = uint.MaxValue)
    {
        List<RaycastHit> result = new List<RaycastHit>();
        RaycastHit[] hits = Physics.SphereCastAll(origin, radius, direction, distance);

        for (int i = 0; i < hits.Length; i++)
        {
            CPhysicalLayers layers = hits[i].collider.gameObject.GetComponent<CPhysicalLayers>();
            if (!layers)
                continue;

            if (layers.TestLayers(layerMask))
                result.Add(hits[i]);
        }

        return result.ToArray();
    }

    /// <summary>
    /// Ray form of the filtered sphere sweep list.
    /// </summary>
    public static RaycastHit[] SphereCastAll(Ray ray, float radius, float distance = float.PositiveInfinity, uint layerMask = uint.MaxValue)
    {
        List<RaycastHit> result = new List<RaycastHit>();
        RaycastHit[] hits = Physics.SphereCastAll(ray, radius, distance);

        for (int i = 0; i < hits.Length; i++)
        {
            CPhysicalLayers layers = hits[i].collider.gameObject.GetComponent<CPhysicalLayers>();
            if (!layers)
                continue;

            if (layers.TestLayers(layerMask))
                result.Add(hits[i]);
        }

        return result.ToArray();
    }

    /// <summary>
    /// Filtered copy of Physics.OverlapSphere; IsSpotCharFree relies on it.
    /// </summary>
    public static Collider[] OverlapSphere(Vector3 position, float radius, uint layerMask = uint.MaxValue)
    {
        List<Collider> result = new List<Collider>();
        Collider[] colliders = Physics.OverlapSphere(position, radius);

        for (int i = 0; i < colliders.Length; i++)
        {
            CPhysicalLayers layers = colliders[i].gameObject.GetComponent<CPhysicalLayers>();
            if (!layers)
                continue;

            if (layers.TestLayers(layerMask))
                result.Add(colliders[i]);
        }

        return result.ToArray();
    }

    /// <summary>
    /// Same filter as OverlapSphere, but stops at the first collider that passes.
    /// </summary>
    public static bool CheckSphere(Vector3 position, float radius, uint layerMask = uint.MaxValue)
    {
        Collider[] colliders = Physics.OverlapSphere(position, radius);

        for (int i = 0; i < colliders.Length; i++)
        {
            CPhysicalLayers layers = colliders[i].gameObject.GetComponent<CPhysicalLayers>();
            if (!layers)
                continue;

            if (layers.TestLayers(layerMask))
                return true;
        }

        return false;
    }

    public static bool Linecast(Vector3 start, Vector3 end, uint layerMask = uint.MaxValue)
    {
        return false;
    }

    public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, uint layerMask = uint.MaxValue)
    {
        hitInfo = new RaycastHit();
        return false;
    }

    public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float distance = float.PositiveInfinity, uint layerMask = uint.MaxValue)
    {
        return false;
    }

    public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float distance = float.PositiveInfinity, uint layerMask = uint.MaxValue)
    {
        hitInfo = new RaycastHit();
        return false;
    }

    public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float distance = float.PositiveInfinity, uint layermask = uint.MaxValue)
    {
        List<RaycastHit> result = new List<RaycastHit>();
        return result.ToArray();
    }

    public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, uint layermask = uint.MaxValue)
    {
        return false;
    }

    public static bool IsPathCloseToEnemy(Vector3 init_pos, Vector3 dest_pos, CCharacter character)
    {
        times_run++;

        CCharacter enemy = null;
        if (enemy == null)
            return false;

        NavMeshPath path = new NavMeshPath();
        bool path_found = NavMesh.CalculatePath(init_pos, dest_pos, -1, path);

        Vector3 enemy_pos = enemy.gameObject.transform.position;
        float init_sqr_dist = (init_pos - enemy_pos).sqrMagnitude;
        bool is_close = false;

        if (path_found)
        {
            for (int i = 0; i < path.corners.Length - 1; i++)
            {
                Vector3 mid_pos = Vector3.Lerp(path.corners[i], path.corners[i + 1], 0.5f);
                float sqr_dist = (mid_pos - enemy_pos).sqrMagnitude;
                // A segment midpoint counts as close when it is nearer the enemy than the start is
                // and within 4 units (squared distance under 16).
                if (sqr_dist < init_sqr_dist && sqr_dist < 16f)
                {
                    is_close = true;
                    break;
                }
            }
        }

        return is_close;
    }

    /// <summary>
    /// Same rotation as RotateTowardsPos, aimed at the strategy camera's position.
    /// </summary>
    void RotateTowardsCamera(GameObject go)
    {
        Camera cam = CCameraManager.GetStrategyCamera().GetCameraComponent();
        Vector3 targetDir = cam.transform.position - go.transform.position;
        Vector3 relativeDir = go.transform.InverseTransformDirection(targetDir);
        relativeDir.z = 0.0f;
        relativeDir.Normalize();
        relativeDir = go.transform.TransformDirection(relativeDir);
        Quaternion quatRot = Quaternion.FromToRotation(go.transform.up, relativeDir);
        float angle;
        Vector3 axis;
        quatRot.ToAngleAxis(out angle, out axis);
        axis = go.transform.InverseTransformDirection(axis);
        go.transform.Rotate(axis, angle, Space.Self);
    }

    /// <summary>
    /// Case-insensitive substring match over active GameObjects; show == 1 activates, any other
    /// value deactivates.
    /// </summary>
    public static void ToggleGOsContStr(int show, string namePart)
    {
        namePart = namePart.ToLower();
        // FindObjectsOfType returns only active objects, so this can hide matches but cannot bring
        // back ones it already hid.
        GameObject[] allObjects = FindObjectsOfType(typeof(GameObject)) as GameObject[];
        foreach (GameObject go in allObjects)
        {
            if (go.name.ToLower().Contains(namePart))
            {
                go.SetActive(show == 1);
            }
        }
    }

    /// <summary>
    /// Objects stay active and only renderers change, so a later call can show a renderer hidden by
    /// an earlier one.
    /// </summary>
    public static void ToggleGORendererContStr(int show, string namePart)
    {
        namePart = namePart.ToLower();
        GameObject[] allObjects = FindObjectsOfType(typeof(GameObject)) as GameObject[];
        foreach (GameObject go in allObjects)
        {
            if (go.renderer && go.name.ToLower().Contains(namePart))
            {
                go.renderer.enabled = show == 1;
            }
        }
    }

    /// <summary>
    /// Exact match of the lowercased material name, not a substring match like the two methods
    /// above.
    /// </summary>
    public static void ToggleGORendererWMat(int show, string matName)
    {
        matName = matName.ToLower();
        GameObject[] allObjects = FindObjectsOfType(typeof(GameObject)) as GameObject[];
        foreach (GameObject go in allObjects)
        {
            if (go.renderer && go.renderer.material.name.ToLower() == matName)
            {
                go.renderer.enabled = show == 1;
            }
        }
    }

    /// <summary>
    /// True when any AudioListener on an active object is enabled.
    /// </summary>
    public static bool ActiveListenerExists()
    {
        AudioListener[] listeners = FindObjectsOfType(typeof(AudioListener)) as AudioListener[];
        foreach (AudioListener listener in listeners)
        {
            if (listener.enabled)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Outside development builds it returns null and creates nothing; with pause it also stops the
    /// editor via Debug.Break.
    /// </summary>
    public static GameObject CreateDebugDummy(Vector3 pos, bool pause = false)
    {
        if (!Debug.isDebugBuild)
        {
            return null;
        }

        GameObject dummy = new GameObject("!_DebugDummy");
        dummy.transform.position = pos;

        if (pause)
        {
            Debug.Break();
        }

        return dummy;
    }

    /// <summary>
    /// Example: 3725.9 seconds gives minutes 62 and seconds 5, then hours 1 and minutes 2, so 1h 2m
    /// 5s; hours and minutes are left out when zero, seconds always appear, and fractions are
    /// truncated.
    /// </summary>
    public static string SecondsToFormatedTimeString(float secs)
    {
        int minutes = (int)(secs / 60f);
        int seconds = (int)(secs % 60f);
        int hours = minutes / 60;
        minutes %= 60;

        string time_str = string.Empty;
        if (hours > 0)
        {
            time_str = time_str + hours + "h ";
        }
        if (minutes > 0)
        {
            time_str = time_str + minutes + "m ";
        }
        time_str = time_str + seconds + "s";

        return time_str;
    }

    /// <summary>
    /// Names the file from the launch count in PlayerPrefs, the current turn, and the campaign and
    /// level indices joined without a separator, then a counter.
    /// </summary>
    public static void TakeScreenshot()
    {
        string dir = Application.persistentDataPath + "/";
        string info = "_" + PlayerPrefs.GetInt("AT_GameStartedTimes", 1) + "_" + CTurnManager.GetCurrentTurn().ToString() + "_" + CLevelInit.GetCurrCampaignIdx().ToString() + CLevelInit.GetCurrLevelIdx().ToString() + "_";
        string file_name;

        do
        {
            s_ScreenshotCount++;
            file_name = dir + "screenshot_g" + info + s_ScreenshotCount + ".png";
        }
        while (File.Exists(file_name));

        Application.CaptureScreenshot(file_name);
        Debug.Log("SCREENSHOT saved as: " + file_name);
    }

    /// <summary>
    /// Scale relative to a 960-pixel-wide reference, e.g. 1920 pixels wide gives 2.
    /// </summary>
    public static float GetPopButtonSizeFactor()
    {
        return Screen.width / 960f;
    }

    /// <summary>
    /// Reshapes stick input for the gamepad; the unchanged input is written first so every early
    /// return hands back the raw values.
    /// </summary>
    public static void GetGamepadFactor(float inputValX, float inputValY, float middleVal, float maxFactor, out float outputValX, out float outputValY)
    {
        Vector2 input = new Vector2(inputValX, inputValY);
        outputValX = input.x;
        outputValY = input.y;

        float magnitude = input.magnitude;
        // Magnitudes up to 0.2 are a dead zone; the rest is remapped to 0..1, e.g. 0.6 becomes
        // 0.5.
        if (magnitude <= 0.2f)
        {
            return;
        }

        magnitude = (magnitude - 0.2f) / 0.8f;
        // Below middleVal the raw input is also returned unchanged.
        if (magnitude < middleVal)
        {
            return;
        }

        // Above 0.85 the direction is normalized and magnitude treated as 1, so full deflection
        // always reaches maxFactor.
        if (magnitude > 0.85f)
        {
            input.Normalize();
            magnitude = 1f;
        }

        // Parabola from middleVal at magnitude middleVal up to maxFactor at magnitude 1. Example:
        // middleVal 0.5, maxFactor 2 gives curve 1.5 / 0.25 = 6; raw (0.9,0) remaps to 0.875,
        // becomes (1,0) with factor 6*0.25+0.5 = 2, output (2,0); raw (0.6,0) remaps to 0.5,
        // factor 0.5, output (0.3,0).
        float curve = (maxFactor - middleVal) / ((1f - middleVal) * (1f - middleVal));
        float factor = curve * (magnitude - middleVal) * (magnitude - middleVal) + middleVal;
        input *= factor;

        outputValX = input.x;
        outputValY = input.y;
    }

    /// <summary>
    /// Turns trans about its local z axis so its up vector points at pos projected onto its local
    /// x-y plane.
    /// </summary>
    public static void RotateTowardsPos(Transform trans, Vector3 pos)
    {
        Vector3 targetDir = pos - trans.position;
        var relativeDir = trans.InverseTransformDirection(targetDir);
        // Zeroing the local z removes the part of the direction along the forward axis, so the
        // turn stays in-plane.
        relativeDir.z = 0.0f;
        relativeDir.Normalize();
        relativeDir = trans.TransformDirection(relativeDir);
        Quaternion quatRot = Quaternion.FromToRotation(trans.up, relativeDir);
        float angle;
        Vector3 axis;
        quatRot.ToAngleAxis(out angle, out axis);
        // ToAngleAxis gives a world axis; it is moved into local space because Rotate runs in
        // Space.Self.
        axis = trans.InverseTransformDirection(axis);
        trans.Rotate(axis, angle, Space.Self);
    }

    /// <summary>
    /// Gathers names from objects carrying any of seven component types into one shared list, so a
    /// name used by two different types is also reported.
    /// </summary>
    public static void CheckForNameDupes(bool autoRename = false, bool logInConsole = false)
    {
        s_DupeCount = 0;
        s_DupesFixed = 0;
        int helpCounter = 0;
        s_DupeCheckList.Clear();

        CCharacter[] allCharacters = FindObjectsOfType(typeof(CCharacter)) as CCharacter[];
        foreach (CCharacter iCharacter in allCharacters)
        {
            // helpCounter restarts at 1 for each type and serves only as the rename suffix.
            ++helpCounter;
            CheckNameDupe(iCharacter.gameObject, helpCounter, autoRename);
        }
        helpCounter = 0;
        CLootBox[] allLootBoxes = FindObjectsOfType(typeof(CLootBox)) as CLootBox[];
        foreach (CLootBox iLootBox in allLootBoxes)
        {
            ++helpCounter;
            CheckNameDupe(iLootBox.gameObject, helpCounter, autoRename);
        }
        helpCounter = 0;
        CCoverEnvelope[] allCoverEnvelopes = FindObjectsOfType(typeof(CCoverEnvelope)) as CCoverEnvelope[];
        foreach (CCoverEnvelope iCoverEnvelope in allCoverEnvelopes)
        {
            ++helpCounter;
            CheckNameDupe(iCoverEnvelope.gameObject, helpCounter, autoRename);
        }
        helpCounter = 0;
        CKillTrigger[] allKillTriggers = FindObjectsOfType(typeof(CKillTrigger)) as CKillTrigger[];
        foreach (CKillTrigger iTrigger in allKillTriggers)
        {
            ++helpCounter;
            CheckNameDupe(iTrigger.gameObject, helpCounter, autoRename);
        }
        helpCounter = 0;
        CTriggerZone[] allZoneTriggers = FindObjectsOfType(typeof(CTriggerZone)) as CTriggerZone[];
        foreach (CTriggerZone iTrigger in allZoneTriggers)
        {
            ++helpCounter;
            CheckNameDupe(iTrigger.gameObject, helpCounter, autoRename);
        }
        helpCounter = 0;
        CMissionObjective[] allAreas = FindObjectsOfType(typeof(CMissionObjective)) as CMissionObjective[];
        foreach (CMissionObjective iArea in allAreas)
        {
            ++helpCounter;
            CheckNameDupe(iArea.gameObject, helpCounter, autoRename);
        }
        helpCounter = 0;

        CSpecialBehaviourTarget[] allSBtargets = FindObjectsOfType(typeof(CSpecialBehaviourTarget)) as CSpecialBehaviourTarget[];
        foreach (CSpecialBehaviourTarget iSBtarget in allSBtargets)
        {
            ++helpCounter;
            CheckNameDupe(iSBtarget.gameObject, helpCounter, autoRename);
        }

        // Logs the summary only when at least one duplicate was found.
        if (s_DupeCount > 0)
        {
            Debug.Log("Dupes found: " + s_DupeCount + " / fixed: " + s_DupesFixed + " Processed -  CCharacter:" + allCharacters.Length + " CKillTrigger: " + allKillTriggers.Length + " CTriggerZone: " + allZoneTriggers.Length + " CMissionObjective: " + allAreas.Length + " CSpecialBehaviourTarget: " + allSBtargets.Length);
        }
    }

    /// <summary>
    /// A name already in the list is a duplicate; without rename it logs an error and keeps the
    /// name.
    /// </summary>
    public static void CheckNameDupe(GameObject go, int counter, bool rename = false)
    {
        string original_name = go.name;
        if (s_DupeCheckList.Contains(go.name))
        {
            s_DupeCount++;
            
            if (!rename)
            {
                Debug.LogError("Found critical name duplicity: " + go.name + " Fix IMMEDIATELY!");
            }
            else
            {
                // Example: a second Guard with counter 2 becomes Guard_uq2; while that still
                // collides, an underscore and a random number in 1..99999 are appended.
                go.name = go.name + "_uq" + counter;

                while (s_DupeCheckList.Contains(go.name))
                {
                    go.name += "_" + UnityEngine.Random.Range(1, 100000);
                }

                s_DupesFixed++;

                Debug.LogWarning("Duplicity renamed " + original_name + "->" + go.name + " please SAVE THE SCENE!");
            }
        }
        // The final name is added either way, so later objects compare against renamed names.
        s_DupeCheckList.Add(go.name);
    }

    /// <summary>
    /// Casts head to head and reports true when any collider on the line passes
    /// CPhysicalLayers.TestLayers with the fixed mask 512.
    /// </summary>
    public static bool IsSmokeBetweenChars(CCharacter shooter, CCharacter target)
    {
        Vector3 shooter_pos = shooter.GetHeadBonePosition();
        Vector3 target_pos = target.GetHeadBonePosition();
        
        Vector3 shoot_direction = target_pos - shooter_pos;

        float shoot_distance = Vector3.Magnitude(shoot_direction);

        return Raycast(shooter_pos, shoot_direction.normalized, shoot_distance, 512u, null);        

    }

    /// <summary>
    /// Debug report: logs every UISprite and UISlicedSprite whose atlas name differs from
    /// ignoredAtlas and every UILabel whose bitmap font differs from ignoredFont, with parent and
    /// grandparent to locate it; each entry is expected to have an atlas or font and two parent
    /// levels.
    /// </summary>
    public static void CheckUsedAtlasesAndFonts(string ignoredAtlas, string ignoredFont)
    {
        UISprite[] sprts = FindObjectsOfType(typeof(UISprite)) as UISprite[];
        foreach (UISprite sp in sprts)
        {
            if (sp.atlas.name != ignoredAtlas)
            {
                Debug.Log("sprite " + sp + " atlas " + sp.atlas + " par:" + sp.transform.parent + "/" + sp.transform.parent.transform.parent);
            }
        }
        UISlicedSprite[] sSprites = FindObjectsOfType(typeof(UISlicedSprite)) as UISlicedSprite[];
        foreach (UISprite sp in sSprites)
        {
            if (sp.atlas.name != ignoredAtlas)
            {
                Debug.Log("sliced sprite " + sp + " atlas " + sp.atlas + " par:" + sp.transform.parent + "/" + sp.transform.parent.transform.parent);
            }
        }
        UILabel[] labels = FindObjectsOfType(typeof(UILabel)) as UILabel[];
        foreach (UILabel lb in labels)
        {
            if (lb.bitmapFont.name != ignoredFont)
            {
                Debug.Log("label " + lb + " atlas " + lb.bitmapFont + " par:" + lb.transform.parent + "/" + lb.transform.parent.transform.parent);
            }
        }
    }
}
