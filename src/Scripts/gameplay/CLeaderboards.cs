/*
 * Maps each mission-time leaderboard enum value to the identifier used by the active game service,
 * then submits times or scores through CGameServicesAbstraction. A static constructor fills three
 * lookup tables, one each for Google Play, Steam and iOS Game Center, once before the class is
 * first used. ReportTime and ReportScore ask CGameServicesAbstraction which service is running and
 * pick the matching table. They fall back to the enum name when the service is none of the three.
 */
using UnityEngine;
using System.Collections.Generic;
using uScript;
using System.Xml.Serialization;
using System.Xml.XPath;

/// <summary>
/// For Manual Sending to the leaderboards
/// </summary>
public class CLeaderboards: MonoBehaviour
{
    /// <summary>
    /// Each table holds the same ten keys, campaigns 1 and 2 with missions 1 to 5; an enum value
    /// outside those ten makes the lookup in ReportTime or ReportScore throw KeyNotFoundException.
    /// </summary>
    private static Dictionary<ELeaderboardName,string> s_GooglePlayTranslationIds;
    private static Dictionary<ELeaderboardName,string> s_IOSGCTranslationIds;
    private static Dictionary<ELeaderboardName,string> s_SteamTranslationIds;

    /// <summary>
    /// Runs once, before the first static member access, so CLevelInit.androidBundleId must already
    /// hold its final value by then; a later change to it does not switch the Google Play table.
    /// </summary>
    static CLeaderboards()
    {
        s_GooglePlayTranslationIds = new Dictionary<ELeaderboardName, string> ();
        // Two Google Play id sets exist, chosen by comparing the Android bundle id with one fixed
        // value: an exact match loads the A-series ids, and anything else, including null, loads
        // the B-series.
        if ( CLevelInit.androidBundleId == "com.telvirix.at" )
        {
            s_GooglePlayTranslationIds.Add ( ELeaderboardName.MISSIONTIME_C1_L1, "GPGS_LEADERBOARD_ID_A01" );
            s_GooglePlayTranslationIds.Add ( ELeaderboardName.MISSIONTIME_C1_L2, "GPGS_LEADERBOARD_ID_A02" );
            s_GooglePlayTranslationIds.Add ( ELeaderboardName.MISSIONTIME_C1_L3, "GPGS_LEADERBOARD_ID_A03" );
            s_GooglePlayTranslationIds.Add ( ELeaderboardName.MISSIONTIME_C1_L4, "GPGS_LEADERBOARD_ID_A04" );
            s_GooglePlayTranslationIds.Add ( ELeaderboardName.MISSIONTIME_C1_L5, "GPGS_LEADERBOARD_ID_A05" );
            s_GooglePlayTranslationIds.Add ( ELeaderboardName.MISSIONTIME_C2_L1, "GPGS_LEADERBOARD_ID_A06" );
            s_GooglePlayTranslationIds.Add ( ELeaderboardName.MISSIONTIME_C2_L2, "GPGS_LEADERBOARD_ID_A07" );
            s_GooglePlayTranslationIds.Add ( ELeaderboardName.MISSIONTIME_C2_L3, "GPGS_LEADERBOARD_ID_A08" );
            s_GooglePlayTranslationIds.Add ( ELeaderboardName.MISSIONTIME_C2_L4, "GPGS_LEADERBOARD_ID_A09" );
            s_GooglePlayTranslationIds.Add ( ELeaderboardName.MISSIONTIME_C2_L5, "GPGS_LEADERBOARD_ID_A10" );
        }
        else
        {
            s_GooglePlayTranslationIds.Add ( ELeaderboardName.MISSIONTIME_C1_L1, "GPGS_LEADERBOARD_ID_B01" );
            s_GooglePlayTranslationIds.Add ( ELeaderboardName.MISSIONTIME_C1_L2, "GPGS_LEADERBOARD_ID_B02" );
            s_GooglePlayTranslationIds.Add ( ELeaderboardName.MISSIONTIME_C1_L3, "GPGS_LEADERBOARD_ID_B03" );
            s_GooglePlayTranslationIds.Add ( ELeaderboardName.MISSIONTIME_C1_L4, "GPGS_LEADERBOARD_ID_B04" );
            s_GooglePlayTranslationIds.Add ( ELeaderboardName.MISSIONTIME_C1_L5, "GPGS_LEADERBOARD_ID_B05" );
            s_GooglePlayTranslationIds.Add ( ELeaderboardName.MISSIONTIME_C2_L1, "GPGS_LEADERBOARD_ID_B06" );
            s_GooglePlayTranslationIds.Add ( ELeaderboardName.MISSIONTIME_C2_L2, "GPGS_LEADERBOARD_ID_B07" );
            s_GooglePlayTranslationIds.Add ( ELeaderboardName.MISSIONTIME_C2_L3, "GPGS_LEADERBOARD_ID_B08" );
            s_GooglePlayTranslationIds.Add ( ELeaderboardName.MISSIONTIME_C2_L4, "GPGS_LEADERBOARD_ID_B09" );
            s_GooglePlayTranslationIds.Add ( ELeaderboardName.MISSIONTIME_C2_L5, "GPGS_LEADERBOARD_ID_B10" );
        }

        s_SteamTranslationIds = new Dictionary<ELeaderboardName, string> ();
        // Steam ids here are readable titles rather than codes, and the string is passed on
        // exactly as written, so any edit changes the id submitted.
        s_SteamTranslationIds.Add ( ELeaderboardName.MISSIONTIME_C1_L1, "Time: Campaign I - Mission I" );
        s_SteamTranslationIds.Add ( ELeaderboardName.MISSIONTIME_C1_L2, "Time: Campaign I - Mission II" );
        s_SteamTranslationIds.Add ( ELeaderboardName.MISSIONTIME_C1_L3, "Time: Campaign I - Mission III" );
        s_SteamTranslationIds.Add ( ELeaderboardName.MISSIONTIME_C1_L4, "Time: Campaign I - Mission IV" );
        s_SteamTranslationIds.Add ( ELeaderboardName.MISSIONTIME_C1_L5, "Time: Campaign I - Mission V" );
        s_SteamTranslationIds.Add ( ELeaderboardName.MISSIONTIME_C2_L1, "Time: Campaign II - Mission I" );
        s_SteamTranslationIds.Add ( ELeaderboardName.MISSIONTIME_C2_L2, "Time: Campaign II - Mission II" );
        s_SteamTranslationIds.Add ( ELeaderboardName.MISSIONTIME_C2_L3, "Time: Campaign II - Mission III" );
        s_SteamTranslationIds.Add ( ELeaderboardName.MISSIONTIME_C2_L4, "Time: Campaign II - Mission IV" );
        s_SteamTranslationIds.Add ( ELeaderboardName.MISSIONTIME_C2_L5, "Time: Campaign II - Mission V" );


        s_IOSGCTranslationIds = new Dictionary<ELeaderboardName, string> ();
        // The iOS ids equal the enum names, so they match the ToString fallback used for services
        // without a table.
        s_IOSGCTranslationIds.Add ( ELeaderboardName.MISSIONTIME_C1_L1, "MISSIONTIME_C1_L1" );
        s_IOSGCTranslationIds.Add ( ELeaderboardName.MISSIONTIME_C1_L2, "MISSIONTIME_C1_L2" );
        s_IOSGCTranslationIds.Add ( ELeaderboardName.MISSIONTIME_C1_L3, "MISSIONTIME_C1_L3" );
        s_IOSGCTranslationIds.Add ( ELeaderboardName.MISSIONTIME_C1_L4, "MISSIONTIME_C1_L4" );
        s_IOSGCTranslationIds.Add ( ELeaderboardName.MISSIONTIME_C1_L5, "MISSIONTIME_C1_L5" );
        s_IOSGCTranslationIds.Add ( ELeaderboardName.MISSIONTIME_C2_L1, "MISSIONTIME_C2_L1" );
        s_IOSGCTranslationIds.Add ( ELeaderboardName.MISSIONTIME_C2_L2, "MISSIONTIME_C2_L2" );
        s_IOSGCTranslationIds.Add ( ELeaderboardName.MISSIONTIME_C2_L3, "MISSIONTIME_C2_L3" );
        s_IOSGCTranslationIds.Add ( ELeaderboardName.MISSIONTIME_C2_L4, "MISSIONTIME_C2_L4" );
        s_IOSGCTranslationIds.Add ( ELeaderboardName.MISSIONTIME_C2_L5, "MISSIONTIME_C2_L5" );

    }

    /// <summary>
    /// Starts from the enum name, then replaces it with the table entry for the current service;
    /// the time in milliseconds is passed on unchanged. Example: MISSIONTIME_C1_L2 on Steam becomes
    /// "Time: Campaign I - Mission II", and on Google Play with the matching bundle id becomes
    /// "GPGS_LEADERBOARD_ID_A02".
    /// </summary>
    public static void ReportTime( ELeaderboardName leaderboardName, long timeInMiliseconds )
    {
        // Kept when the service is not ANDROID, STEAM or IOS, so other services receive the raw
        // enum name.
        string translatedId = leaderboardName.ToString();
        switch ( CGameServicesAbstraction.GetServicesName() )
        {
        case EGameServicesName.ANDROID:
            translatedId = s_GooglePlayTranslationIds[leaderboardName];
            break;
        case EGameServicesName.STEAM:
            translatedId = s_SteamTranslationIds[leaderboardName];
            break;
        case EGameServicesName.IOS:
            translatedId = s_IOSGCTranslationIds[leaderboardName];
            break;
        }
        CGameServicesAbstraction.SubmitLeaderboardTime ( translatedId, timeInMiliseconds );
    }

    /// <summary>
    /// Same id translation as ReportTime, but the value goes to SubmitLeaderboardScore instead of
    /// SubmitLeaderboardTime.
    /// </summary>
    public static void ReportScore( ELeaderboardName leaderboardName, long score )
    {
        string translatedId = leaderboardName.ToString();
        switch ( CGameServicesAbstraction.GetServicesName() )
        {
        case EGameServicesName.ANDROID:
            translatedId = s_GooglePlayTranslationIds[leaderboardName];
            break;
        case EGameServicesName.STEAM:
            translatedId = s_SteamTranslationIds[leaderboardName];
            break;
        case EGameServicesName.IOS:
            translatedId = s_IOSGCTranslationIds[leaderboardName];
            break;
        }

        CGameServicesAbstraction.SubmitLeaderboardScore ( translatedId, score );
    }
}
