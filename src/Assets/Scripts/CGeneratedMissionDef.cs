using UnityEngine;
using System.Collections.Generic;

// One generated mission of a level (under _Gameplay/_GeneratedMissions/MissionDefs): its child objects are its
// gameplay (objectives, trigger zones); its enemies are the spawn group m_SpawnGroupName.
public class CGeneratedMissionDef : MonoBehaviour
{
    public EGeneratedMissionType m_MissionType = EGeneratedMissionType.SEARCH_AND_DESTROY;
    public CTriggerZone m_MoveZone = null;          // HOLD_POSITION: the operators stay inside this zone
    public string m_SpawnGroupName = string.Empty;

    private const string c_GenMissionCondPrefix = "GenMission_";

    private static CGeneratedMissionDef s_CurrMission = null;

    //-------------------------------------------------------------------------
    public EGeneratedMissionType GetMissionType()
    {
        return m_MissionType;
    }

    public static void ResetStaticVars()
    {
        s_CurrMission = null;
    }

    // a mission def of the level of the given type (RANDOM: of any type)
    public static CGeneratedMissionDef GetRandomAvailableGenMission(EGeneratedMissionType type)
    {
        List<CGeneratedMissionDef> found = new List<CGeneratedMissionDef>();
        CGeneratedMissionDef[] defs = FindObjectsOfType(typeof(CGeneratedMissionDef)) as CGeneratedMissionDef[];
        foreach (CGeneratedMissionDef def in defs)
        {
            if (type == EGeneratedMissionType.RANDOM || def.m_MissionType == type)
            {
                found.Add(def);
            }
        }
        return found.Count > 0 ? found[Random.Range(0, found.Count)] : null;
    }

    // the level's own mission scripting and the other mission defs are switched off
    public static void ClearGameplayFolder(CGeneratedMissionDef keep)
    {
        s_CurrMission = keep;

        GameObject gameplay = GameObject.Find("_Gameplay");
        if (gameplay)
        {
            foreach (Transform child in gameplay.transform)
            {
                if (child.name != "_GeneratedMissions")
                {
                    child.gameObject.SetActive(false);
                }
            }
        }

        CGeneratedMissionDef[] defs = FindObjectsOfType(typeof(CGeneratedMissionDef)) as CGeneratedMissionDef[];
        foreach (CGeneratedMissionDef def in defs)
        {
            if (def != keep)
            {
                def.gameObject.SetActive(false);
            }
        }
    }

    // objectives and trigger zones of the mission are active on the condition "GenMission_<type>"
    public static void InitGeneratedMissionObjectives(EGeneratedMissionType type)
    {
        CConditions.Set(c_GenMissionCondPrefix + type, true);
    }

    public static void InitGameplayObjects(CGeneratedMissionDef def)
    {
        def.gameObject.SetActive(true);
        foreach (Transform child in def.transform)
        {
            child.gameObject.SetActive(true);
        }
    }

    // the level runs: the mission's enemies come and the player is told the task
    public static void InitMission(CGeneratedMissionDef def)
    {
        if (def == null)
        {
            def = s_CurrMission;
        }
        if (def && !string.IsNullOrEmpty(def.m_SpawnGroupName))
        {
            CCharacterSpawner.SpawnCharGroup(def.m_SpawnGroupName, 0);
        }
        CGUIHUD.DisplayObjectiveLabel(CGUIDatapad.GetGeneratedMissionObjText());
    }
}
