/*
 * Tracks per-level gameplay statistics in one static list of CStatEntry records and turns them
 * into XP totals, restorable values and coloured text columns for display. PopulateStatsList must
 * run first: it clears the list and creates one entry per tracked stat. Before that, lookups by
 * internal name return null, so chained calls would throw. AdjValue is the write path: it stores a
 * value, grants XP and recomputes operator accuracy when shots or hits change. The Get...Column
 * methods walk the list in the same order with the same filter, so their lines stay aligned row
 * for row.
 */
using UnityEngine;
using System.Collections.Generic;
using uScript;
using System.Xml.Serialization;
using System;
using System.Xml.XPath;

/// <summary>
/// Should be static or inline monoone/uscript class
/// Currently just a static class
/// Handles seeder and manual stat gathering/storing
/// </summary>

public class CStatEntry
{
    /// <summary>
    /// Key used by every CStats lookup, produced by CStats.GetStatInternalName.
    /// </summary>
    string m_NameInternal;
    /// <summary>
    /// Text id resolved through CText in GetName, not shown directly.
    /// </summary>
    string m_NamePublic;
    /// <summary>
    /// Selects which one of the four value fields is live; the other three keep their defaults (0,
    /// 0, null, false).
    /// </summary>
    EGameStatValType m_StatValType;
    EGameStatType m_StatType;
    int m_ValueInt;
    float m_ValueFloat;
    string m_ValueString;
    bool m_ValueBool;
    int m_IterCount;
    string m_SpecString;
    /// <summary>
    /// When false, the entry is left out of every formatted column but still counts for XP and
    /// lookups.
    /// </summary>
    bool m_Show;
    EStats m_Stat;

    public CStatEntry()
    {
    }

    /// <summary>
    /// Sets only identity, names and types; the values stay at their defaults until something
    /// stores them.
    /// </summary>
    public void Init( EStats stat,
        string name_internal,
        string name_public,
        EGameStatType stat_type,
        EGameStatValType type,
        bool store_in_temp,
        string list_color = "[ffffff]",
        string spec_string = "",
        bool show = true )
    {
        m_StatValType = type;
        m_NameInternal = name_internal;
        m_NamePublic = name_public;
        m_SpecString = spec_string;
        m_StatType = stat_type;
        m_Show = show;
        m_Stat = stat;
    }

    public EGameStatValType GetStatValType()
    {
        return m_StatValType;
    }

    public string GetIntName()
    {
        return m_NameInternal;
    }

    public int GetIntVal()
    {
        return m_ValueInt;
    }

    public EStats GetStat()
    {
        return m_Stat;
    }

    public float GetFloatVal()
    {
        return m_ValueFloat;
    }

    public string GetListColor()
    {
        return "[000000]";
    }

    public string GetSpecString()
    {
        return m_SpecString;
    }

    public bool CanBeShown()
    {
        return m_Show;
    }

    /// <summary>
    /// Routes to the one store method matching the entry's value type and ignores the other three
    /// value arguments; add_val adds to the current value, except for BOOL, which is always
    /// overwritten.
    /// </summary>
    public void StoreValue( int int_val, float float_val, string str_val, bool bool_val, bool add_val = false )
    {
        switch ( m_StatValType )
        {
            case EGameStatValType.INT:
                StoreInt( int_val, add_val );
                break;
            case EGameStatValType.FLOAT:
                StoreFloat( float_val, add_val );
                break;
            case EGameStatValType.STRING:
                StoreString( str_val, add_val );
                break;
            case EGameStatValType.BOOL:
                StoreBool( bool_val );
                break;
        }
    }

    public void StoreInt( int int_val, bool add_val )
    {
        m_ValueInt = add_val ? m_ValueInt + int_val : int_val;
    }

    public void StoreFloat( float int_float, bool add_val )
    {
        m_ValueFloat = add_val ? m_ValueFloat + int_float : int_float;
    }

    public void StoreString( string int_str, bool add_val )
    {
        // Concatenating onto a null string treats null as empty, so the first add stores just
        // int_str.
        m_ValueString = add_val ? m_ValueString + int_str : int_str; ;
    }

    public void StoreBool( bool int_bool )
    {
        m_ValueBool = int_bool;
    }

    public string GetName()
    {
        // Resolved through CText on each call rather than cached.
        return CText.GetText ( m_NamePublic );
    }

    public EGameStatType GetStatType()
    {
        return m_StatType;
    }

    /// <summary>
    /// Builds the text form of the live value: INT as plain digits, FLOAT with two decimals (75
    /// becomes "75.00"), BOOL as C#'s "True" or "False". With useAdvFormating, the time-played
    /// entry alone is formatted by CTools.SecondsToFormatedTimeString instead.
    /// </summary>
    public string GetStringVal( bool useAdvFormating = false )
    {
        string result_str = string.Empty;
        switch ( m_StatValType )
        {
            case EGameStatValType.INT:
                result_str += m_ValueInt;
                break;
            case EGameStatValType.FLOAT:
                // The entry recognises itself as time played by comparing its internal name, not
                // its EStats value.
                if ( useAdvFormating && m_NameInternal == CStats.GetStatInternalName ( EStats.TIME_PLAYED ) )
                {
                    result_str += CTools.SecondsToFormatedTimeString ( m_ValueFloat );
                }
                else
                {
                    result_str += m_ValueFloat.ToString ( "F2" );
                }
                break;
            case EGameStatValType.STRING:
                result_str += m_ValueString;
                break;
            case EGameStatValType.BOOL:
                result_str += m_ValueBool;
                break;
        }
        return result_str;
    }

    public string GetNameAndVal()
    {
        string combString = string.Empty;
        combString += GetName() + ": " + GetStringVal ( false );
        return combString;
    }
}

public class CStats: MonoBehaviour
{
    /// <summary>
    /// Shared by all callers and filled only by InitStat; insertion order is the row order of the
    /// formatted columns.
    /// </summary>
    public static List<CStatEntry> s_GameStatsList = new List<CStatEntry>();
    static string m_StatLineHexColorOne = "[545454]";
    static string m_StatLineHexColorTwo = "[808080]";

    public static void ClearList()
    {
        s_GameStatsList.Clear();
    }

    /// <summary>
    /// Maps each tracked stat to the string key stored in its entry; any other EStats value gets an
    /// empty string, for which GetStatEntry finds no entry and returns null.
    /// </summary>
    public static string GetStatInternalName( EStats stat )
    {
        switch ( stat )
        {
            case EStats.TURNS_PLAYED: return "Stat_Turns_Total";
            case EStats.TIME_PLAYED: return "Stat_Time_Played";
            case EStats.OPERATORS_ROUNDS_FIRED: return "Stat_Operator_Rounds_Fired";
            case EStats.OPERATORS_TIMES_FIRED: return "Stat_Operator_Times_Fired";
            case EStats.OPERATORS_TIMES_HIT: return "Stat_Operator_Times_Hit";
            case EStats.TERRORISTS_ROUNDS_FIRED: return "Stat_Terrorist_Rounds_Fired";
            case EStats.TERRORISTS_TIMES_FIRED: return "Stat_Terrorist_Times_Fired";
            case EStats.TERRORISTS_TIMES_HIT: return "Stat_Terrorist_Times_Hit";
            case EStats.OPERATORS_ACCURACY: return "Stat_Operator_Accuracy";
            case EStats.TERRORISTS_ACCURACY: return "Stat_Terrorist_Accuracy";
            case EStats.OPERATORS_TIMES_INCAPACITATED: return "Stat_Operator_Incap";

            case EStats.OPERATORS_ENEMIES_KILLED_TOTAL: return "Stat_Operator_Total_Enms_Killed";
            case EStats.OPERATORS_ENEMIES_KILLED_SHOT: return "Stat_Operator_Enms_Killed_Shot";
            case EStats.OPERATORS_ENEMIES_KILLED_GRENADE: return "Stat_Operator_Enms_Killed_Grenade";
            case EStats.OPERATORS_ENEMIES_KILLED_MINE: return "Stat_Operator_Enms_Killed_Mine";
            case EStats.OPERATORS_ENEMIES_KILLED_KNIFE: return "Stat_Operator_Enms_Killed_Knife";
            case EStats.CREDITS_FOUND: return "Stat_Operator_CreditsFound";
        }
        return string.Empty;
    }

    /// <summary>
    /// Clearing first makes repeated calls reset every stat to its default instead of adding
    /// duplicate entries. Entries with show false, the [internal] ones and the terrorist counters,
    /// stay out of the displayed columns.
    /// </summary>
    public static void PopulateStatsList()
    {
        ClearList();
        InitStat ( EStats.TIME_PLAYED, "STATS_TIME_PLAYED", EGameStatType.LEVEL, EGameStatValType.FLOAT, false, m_StatLineHexColorOne, string.Empty, true );
        InitStat ( EStats.TURNS_PLAYED, "STATS_TURNS_PLAYED", EGameStatType.LEVEL, EGameStatValType.INT, false, m_StatLineHexColorTwo, string.Empty, true );

        InitStat ( EStats.OPERATORS_ROUNDS_FIRED, "[internal]", EGameStatType.LEVEL, EGameStatValType.INT, false, m_StatLineHexColorOne, string.Empty, false );
        InitStat ( EStats.TERRORISTS_ROUNDS_FIRED, "[internal]", EGameStatType.LEVEL, EGameStatValType.INT, false, m_StatLineHexColorOne, string.Empty, false );

        InitStat ( EStats.OPERATORS_TIMES_FIRED, "STATS_TIMES_FIRED", EGameStatType.LEVEL, EGameStatValType.INT, false, m_StatLineHexColorTwo, string.Empty, true );
        InitStat ( EStats.OPERATORS_TIMES_HIT, "STATS_TIMES_HIT", EGameStatType.LEVEL, EGameStatValType.INT, false, m_StatLineHexColorOne, string.Empty, true );
        // Accuracy is a FLOAT entry with "%" appended in the value column; AdjValue writes it as a
        // whole percentage.
        InitStat ( EStats.OPERATORS_ACCURACY, "STATS_ACCURACY", EGameStatType.LEVEL, EGameStatValType.FLOAT, false, m_StatLineHexColorTwo, "%", true );

        InitStat ( EStats.TERRORISTS_TIMES_FIRED, "Times fired (terrorists)", EGameStatType.LEVEL, EGameStatValType.INT, false, m_StatLineHexColorOne, string.Empty, false );
        InitStat ( EStats.TERRORISTS_TIMES_HIT, "Times hit (terrorists)", EGameStatType.LEVEL, EGameStatValType.INT, false, m_StatLineHexColorTwo, string.Empty, false );
        InitStat ( EStats.TERRORISTS_ACCURACY, "Accuracy (terrorists)", EGameStatType.LEVEL, EGameStatValType.FLOAT, false, m_StatLineHexColorOne, string.Empty, false );

        InitStat ( EStats.OPERATORS_TIMES_INCAPACITATED, "STATS_INCAPACITATED", EGameStatType.LEVEL, EGameStatValType.INT, false, m_StatLineHexColorTwo, string.Empty, true );

        InitStat ( EStats.OPERATORS_ENEMIES_KILLED_TOTAL, "STATS_ENM_KILLED", EGameStatType.LEVEL, EGameStatValType.INT, false, m_StatLineHexColorOne, string.Empty, true );
        InitStat ( EStats.OPERATORS_ENEMIES_KILLED_SHOT, "STATS_ENM_KILLED_SHOT", EGameStatType.LEVEL, EGameStatValType.INT, false, m_StatLineHexColorTwo, string.Empty, true );
        InitStat ( EStats.OPERATORS_ENEMIES_KILLED_GRENADE, "STATS_ENM_KILLED_GRENADE", EGameStatType.LEVEL, EGameStatValType.INT, false, m_StatLineHexColorOne, string.Empty, true );
        InitStat ( EStats.OPERATORS_ENEMIES_KILLED_MINE, "STATS_ENM_KILLED_MINE", EGameStatType.LEVEL, EGameStatValType.INT, false, m_StatLineHexColorTwo, string.Empty, true );
        InitStat ( EStats.OPERATORS_ENEMIES_KILLED_KNIFE, "STATS_ENM_KILLED_KNIFE", EGameStatType.LEVEL, EGameStatValType.INT, false, m_StatLineHexColorOne, string.Empty, true );
        InitStat ( EStats.CREDITS_FOUND, "[internal]", EGameStatType.LEVEL, EGameStatValType.INT, false, m_StatLineHexColorOne, string.Empty, false );
    }

    /// <summary>
    /// Derives the internal key from the EStats value, so each stat should be initialised once; a
    /// second entry with the same key is never reached by GetStatEntry, which returns the first
    /// match.
    /// </summary>
    public static void InitStat( EStats stat,
        string public_name,
        EGameStatType type,
        EGameStatValType val_type,
        bool store_in_temp,
        string list_color = "[ffffff]",
        string spec_string = "",
        bool show = true )
    {
        string internal_name = GetStatInternalName ( stat );

        CStatEntry entry = new CStatEntry();
        entry.Init ( stat, internal_name, public_name, type, val_type, store_in_temp, list_color, spec_string, show );
        s_GameStatsList.Add ( entry );
    }

    /// <summary>
    /// Writes the value (adding by default), then grants a fixed XP amount per call, not multiplied
    /// by int_val, and shows it as fly-out text over the active character. A change to operator
    /// shots or terrorist hits then recomputes accuracy.
    /// </summary>
    public static void AdjValue( EStats stat, int int_val, float float_val = 0f, string str_val = "", bool bool_val = false, bool add_val = true )
    {
        // Track Stat
        GetStatEntry ( GetStatInternalName ( stat ) ).StoreValue ( int_val, float_val, str_val, bool_val, add_val );
        float floatAccuracy = 0;

        // Add XP
        int xpToGain = CExperiencePoints.GetXPGain ( stat );
        if ( xpToGain > 0 )
        {
            CGUIFlyOutText.CreateFlyOutText ( CCharacterManager.GetActiveChar(), "+" + xpToGain + CText.GetText("EXPERIENCE_POINTS_ABBREV"), CGUIFlyOutText.EFlyOutTextType.INFO_TEXT, 1.0f );
            CExperiencePoints.Add ( xpToGain );
        }

        // On special operations
        // Set Accuracy
        // Operator shoots
        if ( stat == EStats.OPERATORS_TIMES_FIRED || stat == EStats.TERRORISTS_TIMES_HIT )
        {
            // Accuracy is terrorist hits divided by operator shots; for example, 3 hits after 4
            // shots gives 0.75.
            floatAccuracy = (float)GetStatEntry ( GetStatInternalName ( EStats.TERRORISTS_TIMES_HIT ) ).GetIntVal () / (float)GetStatEntry ( GetStatInternalName ( EStats.OPERATORS_TIMES_FIRED ) ).GetIntVal ();
            // The recursive call stores the percentage truncated to an int (75 in the example)
            // through the float argument, with add_val false so it overwrites. It stops after one
            // level because OPERATORS_ACCURACY triggers neither branch, though it still runs the
            // XP step for that stat.
            AdjValue ( EStats.OPERATORS_ACCURACY, 0, (int)( floatAccuracy * 100 ), string.Empty, false, false );
        }
    }

    /// <summary>
    /// Linear search by internal name; returns an empty string when the stat has no entry, unlike
    /// the Get...StatVal methods, which throw on a null entry.
    /// </summary>
    public static string GetStatValInString( EStats stat, bool useAdFormating = false )
    {
        int entriesCount = s_GameStatsList.Count;
        for ( int i = 0; i < entriesCount; i++ )
        {
            if ( s_GameStatsList[i].GetIntName () == GetStatInternalName ( stat ) )
            {
                return s_GameStatsList[i].GetStringVal ( useAdFormating );
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Only meaningful for INT entries; for other types the int field stays 0.
    /// </summary>
    public static int GetIntStatVal( string internal_name )
    {
        return GetStatEntry ( internal_name ).GetIntVal ();
    }

    public static int GetIntStatVal( EStats stat )
    {
        return GetStatEntry ( GetStatInternalName ( stat ) ).GetIntVal ();
    }

    public static float GetFloatStatVal( string internal_name )
    {
        return GetStatEntry ( internal_name ).GetFloatVal ();
    }

    public static int GetStatsCount()
    {
        return s_GameStatsList.Count;
    }

    /// <summary>
    /// idx must lie from 0 to GetStatsCount() - 1; List indexing throws ArgumentOutOfRangeException
    /// otherwise.
    /// </summary>
    public static string GetStatIntNameForIdx( int idx )
    {
        return s_GameStatsList[idx].GetIntName ();
    }

    public static string GetStatValStrForIdx( int idx )
    {
        return s_GameStatsList[idx].GetStringVal ();
    }

    /// <summary>
    /// Returns the first entry with this internal name, or null when none matches, as happens
    /// before PopulateStatsList has run.
    /// </summary>
    public static CStatEntry GetStatEntry( string internal_name )
    {
        for ( int i = 0; i < s_GameStatsList.Count; i++ )
        {
            if ( s_GameStatsList[i].GetIntName () == internal_name )
            {
                return s_GameStatsList[i];
            }
        }
        return null;    // Should never happen
    }

    public static void LogAllStats()
    {
        foreach ( CStatEntry entry in s_GameStatsList )
        {
            UnityEngine.Debug.Log ( entry.GetNameAndVal () );
        }
    }

    /// <summary>
    /// Each shown entry of the given type adds one line of colour tag, name and closing [-] tag;
    /// the value and XP columns use the same filter and order, so rows line up.
    /// </summary>
    public static string GetFormatedStatNameColumn( EGameStatType type )
    {
        string result_columnn = string.Empty;
        foreach ( CStatEntry entry in s_GameStatsList )
        {
            if ( entry.GetStatType () == type && entry.CanBeShown () )
            {
                result_columnn += entry.GetListColor () + entry.GetName () + "[-]\n";
            }
        }
        return result_columnn;
    }

    public static string GetFormatedStatValColumn( EGameStatType type )
    {
        string result_columnn = string.Empty;
        foreach ( CStatEntry entry in s_GameStatsList )
        {
            if ( entry.GetStatType () == type && entry.CanBeShown () )
            {
                // Advanced formatting is on here, so time played appears as formatted time and
                // accuracy gets its "%" suffix.
                result_columnn += entry.GetListColor () + entry.GetStringVal ( true ) + entry.GetSpecString () + "[-]\n";
            }

        }
        return result_columnn;
    }

    public static string GetFormatedStatGainColumn( EGameStatType type )
    {
        string result_columnn = string.Empty;
        foreach ( CStatEntry entry in s_GameStatsList )
        {
            if ( entry.GetStatType () == type && entry.CanBeShown () )
            {
                // XP per stat is the per-stat reward times the stat's int value; for example,
                // reward 10 and 3 kills give 30. Float entries such as time played yield 0 because
                // their int field stays 0.
                int xpGain = CExperiencePoints.GetXPGain ( entry.GetStat () ) * entry.GetIntVal ();
                if ( xpGain > 0 )
                {
                    result_columnn += "[dd5555](XP: " + xpGain + ")[-]\n";
                }
                else
                {
                    // An empty line keeps this column aligned with the name and value columns.
                    result_columnn += "\n";
                }
            }
        }
        return result_columnn;
    }

    /// <summary>
    /// Parses strVal according to the matching entry's type and overwrites its value. A failed int
    /// or float parse stores 0, a bool is true only for exactly "true" in lower case, and an
    /// unknown name changes nothing.
    /// </summary>
    public static void RestoreStatFromString( string internalName, string strVal )
    {
        foreach ( CStatEntry entry in s_GameStatsList )
        {
            if ( entry.GetIntName () == internalName )
            {
                switch ( entry.GetStatValType () )
                {
                    case EGameStatValType.BOOL:
                        entry.StoreBool ( strVal == "true" );
                        break;
                    case EGameStatValType.FLOAT:
                        float resFloat = 0;
                        float.TryParse ( strVal, out resFloat );
                        entry.StoreFloat ( resFloat, false );
                        break;
                    case EGameStatValType.INT:
                        int resInt = 0;
                        int.TryParse ( strVal, out resInt );
                        entry.StoreInt ( resInt, false );
                        break;
                    case EGameStatValType.STRING:
                        entry.StoreString ( strVal, false );
                        break;
                }
            }
        }
    }

    /// <summary>
    /// In a scene whose name contains "Scene_0_0" running in EXP_ZONES mode, only the temporary
    /// level XP counts. Elsewhere, XP is summed from every entry, shown or not, as in the gain
    /// column, plus completed-objective XP and temporary level XP.
    /// </summary>
    public static int GetXPAcquiredInLvl()
    {
        int xp = 0;
        if ( Application.loadedLevelName.Contains ( "Scene_0_0" ) && CTransLevelData.GetLevelMode() == CTransLevelData.ELevelMode.EXP_ZONES )
        {
            return CExperiencePoints.GetTempLevelXP();
        }
        else
        {
            foreach ( CStatEntry entry in s_GameStatsList )
            {
                xp += CExperiencePoints.GetXPGain ( entry.GetStat () ) * entry.GetIntVal ();
            }
            return xp + CExperiencePoints.GetXPForCompletedObjectives () + CExperiencePoints.GetTempLevelXP();
        }

    }

    /// <summary>
    /// Credits come straight from the CREDITS_FOUND counter, which is hidden from the columns.
    /// </summary>
    public static int GetCreditsAcquiredInLvl()
    {
        return GetStatEntry ( GetStatInternalName ( EStats.CREDITS_FOUND ) ).GetIntVal ();
    }
}
