// Stand-in for the Amazon GameCircle Unity plug-in (AGS*).
// A stand-in written from the game's call sites: it logs each call; the service is never ready (not signed in),
// so requests are answered through their "failed" events.
#pragma warning disable 0067 // the "succeeded"/"ready" events are never raised: the service is never available
using System;
using System.Collections.Generic;
using UnityEngine;

public class AGSAchievement
{
    public string id;
    public float progress;
}

public class AGSLeaderboard
{
}

public class AGSPlayer
{
    public string alias;
}

public static class AGSClient
{
    internal const string c_NotAvailable = "GameCircle is not available";

    public static event Action ServiceReadyEvent;
    public static event Action<string> ServiceNotReadyEvent;

    public static void Init(bool supportsLeaderboards, bool supportsAchievements, bool supportsWhispersync)
    {
        Log("AGSClient.Init");
        if (ServiceNotReadyEvent != null)
        {
            ServiceNotReadyEvent(c_NotAvailable);
        }
    }

    /// <summary>
    /// Fixed at false here, so callers that check readiness never go on. The real client reports
    /// true once its service has connected.
    /// </summary>
    public static bool IsServiceReady()
    {
        return false;
    }

    internal static void Log(string call)
    {
        Debug.Log(call + ": " + c_NotAvailable);
    }
}

public static class AGSPlayerClient
{
    public static event Action<AGSPlayer> PlayerReceivedEvent;
    public static event Action<string> PlayerFailedEvent;

    public static void RequestLocalPlayer()
    {
        AGSClient.Log("AGSPlayerClient.RequestLocalPlayer");
        if (PlayerFailedEvent != null)
        {
            PlayerFailedEvent(AGSClient.c_NotAvailable);
        }
    }
}

public static class AGSAchievementsClient
{
    public static event Action<List<AGSAchievement>> RequestAchievementsSucceededEvent;
    public static event Action<string> RequestAchievementsFailedEvent;
    public static event Action<string> UpdateAchievementSucceededEvent;
    public static event Action<string, string> UpdateAchievementFailedEvent;

    public static void RequestAchievements()
    {
        AGSClient.Log("AGSAchievementsClient.RequestAchievements");
        if (RequestAchievementsFailedEvent != null)
        {
            RequestAchievementsFailedEvent(AGSClient.c_NotAvailable);
        }
    }

    public static void UpdateAchievementProgress(string achievementId, float progress)
    {
        AGSClient.Log("AGSAchievementsClient.UpdateAchievementProgress(" + achievementId + ", " + progress + ")");
        if (UpdateAchievementFailedEvent != null)
        {
            UpdateAchievementFailedEvent(achievementId, AGSClient.c_NotAvailable);
        }
    }

    public static void ShowAchievementsOverlay()
    {
        AGSClient.Log("AGSAchievementsClient.ShowAchievementsOverlay");
    }
}

public static class AGSLeaderboardsClient
{
    public static event Action<List<AGSLeaderboard>> RequestLeaderboardsSucceededEvent;
    public static event Action<string> RequestLeaderboardsFailedEvent;
    public static event Action<string> SubmitScoreSucceededEvent;
    public static event Action<string, string> SubmitScoreFailedEvent;

    public static void RequestLeaderboards()
    {
        AGSClient.Log("AGSLeaderboardsClient.RequestLeaderboards");
        if (RequestLeaderboardsFailedEvent != null)
        {
            RequestLeaderboardsFailedEvent(AGSClient.c_NotAvailable);
        }
    }

    public static void SubmitScore(string leaderboardId, long score)
    {
        AGSClient.Log("AGSLeaderboardsClient.SubmitScore(" + leaderboardId + ", " + score + ")");
        if (SubmitScoreFailedEvent != null)
        {
            SubmitScoreFailedEvent(leaderboardId, AGSClient.c_NotAvailable);
        }
    }

    public static void ShowLeaderboardsOverlay()
    {
        AGSClient.Log("AGSLeaderboardsClient.ShowLeaderboardsOverlay");
    }
}
