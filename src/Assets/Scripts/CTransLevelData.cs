/*
 * Stores what the next level load should be in a single component that survives scene loads. Every
 * setter goes through GetInstance, which creates a _TransLevelData object if none exists. Its
 * Awake registers the instance, and a second copy destroys itself. Getters never create the
 * object. With no instance they return a neutral value: -1, NOT_DEF, RANDOM, false or an empty
 * string.
 */
using UnityEngine;
using System.Collections;

// What the loader loads next (campaign, mission, level mode, generated mission, saved game); survives scene loads.
public class CTransLevelData : MonoBehaviour
{
    public enum ELevelMode
    {
        NOT_DEF,
        BASIC_TUTORIAL,
        EXP_ZONES
    }

    public static CTransLevelData s_Instance = null;

    /// <summary>
    /// -1 means no campaign or level is chosen, and it is also what the getters return with no
    /// instance.
    /// </summary>
    private int m_CampToLoadIdx = -1;
    private int m_LevelToLoadIdx = -1;
    private ELevelMode m_LevelMode = ELevelMode.NOT_DEF;
    private bool m_IsGeneratedMission = false;
    private EGeneratedMissionType m_GeneratedMissionType = EGeneratedMissionType.RANDOM;
    private bool m_LoadSavedGameOnInit = false;
    private string m_CutsceneToStartAtLvlLoad = string.Empty;
    private string m_ConditionToSetOnLoad = string.Empty;

    //-------------------------------------------------------------------------
    void Awake()
    {
        // Unity's object test treats a destroyed instance as missing, so a new component can take
        // over. Any other live copy is removed so the static state has one owner.
        if (s_Instance && s_Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        s_Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private static CTransLevelData GetInstance()
    {
        if (!s_Instance)
        {
            // AddComponent runs Awake at once, which sets s_Instance, so the return below already
            // sees the new component.
            new GameObject("_TransLevelData").AddComponent<CTransLevelData>();
        }
        return s_Instance;
    }

    //-------------------------------------------------------------------------
    public static void SetLevelToLoadIdx(int camp_idx, int lvl_idx)
    {
        CTransLevelData data = GetInstance();
        data.m_CampToLoadIdx = camp_idx;
        data.m_LevelToLoadIdx = lvl_idx;

        // back to the menu: the next mission is chosen anew
        if (camp_idx == -1 || lvl_idx == -1)
        {
            // Only the flag is cleared. The stored generated mission type keeps its last value
            // until SetGeneratedMissionType runs again.
            data.m_IsGeneratedMission = false;
        }
    }

    public static int GetCampToLoadIdx()
    {
        // Read-only access: with no instance yet this reports "nothing chosen" instead of creating
        // the object.
        return s_Instance ? s_Instance.m_CampToLoadIdx : -1;
    }

    public static int GetLevelToLoadIdx()
    {
        return s_Instance ? s_Instance.m_LevelToLoadIdx : -1;
    }

    public static void SetLevelMode(ELevelMode mode)
    {
        GetInstance().m_LevelMode = mode;
    }

    public static ELevelMode GetLevelMode()
    {
        return s_Instance ? s_Instance.m_LevelMode : ELevelMode.NOT_DEF;
    }

    public static void SetGeneratedMissionType(EGeneratedMissionType type)
    {
        CTransLevelData data = GetInstance();
        data.m_GeneratedMissionType = type;
        // Choosing a type is what marks the next load as generated. A later SetLevelToLoadIdx with
        // a -1 index clears the mark again.
        data.m_IsGeneratedMission = true;
    }

    public static EGeneratedMissionType GetGeneratedMissionType()
    {
        return s_Instance ? s_Instance.m_GeneratedMissionType : EGeneratedMissionType.RANDOM;
    }

    public static bool IsGeneratedMission()
    {
        return s_Instance && s_Instance.m_IsGeneratedMission;
    }

    public static void SetLoadSavedGameOnInit(bool load)
    {
        GetInstance().m_LoadSavedGameOnInit = load;
    }

    public static bool ShouldLoadeSavedGameOnInit()
    {
        return s_Instance && s_Instance.m_LoadSavedGameOnInit;
    }

    public static void SetCutsceneToStartAtLvlLoad(string cutscene)
    {
        GetInstance().m_CutsceneToStartAtLvlLoad = cutscene;
    }

    public static string GetCutsceneToStartAtLvlLoad()
    {
        return s_Instance ? s_Instance.m_CutsceneToStartAtLvlLoad : string.Empty;
    }

    public static string GetConditionToSetOnLoad()
    {
        return s_Instance ? s_Instance.m_ConditionToSetOnLoad : string.Empty;
    }
}
