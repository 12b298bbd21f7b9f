// Stand-in for the Prime31 Play Game Services plug-in (PlayGameServices, GPGManager, GPGPlayerInfo).
// A stand-in written from the game's call sites: it logs each call and answers "not signed in";
// there is no cloud state and sign-in never succeeds.
#pragma warning disable 0067 // sign-in never succeeds, so its event is never raised
using System;
using UnityEngine;

public class GPGPlayerInfo
{
    public string name;
}

public static class GPGManager
{
    public static event Action<string> authenticationSucceededEvent;
}

public static class PlayGameServices
{
    private static void Log(string call)
    {
        Debug.Log("PlayGameServices." + call + ": not signed in");
    }

    public static void init(string clientId, bool requestAppStateScope, bool fetchMetadataAfterAuthentication, bool pauseUnityWhileShowingFullScreenViews)
    {
        Log("init(" + clientId + ")");
    }

    public static void authenticate() { Log("authenticate"); }
    public static void signOut() { Log("signOut"); }
    public static bool isSignedIn() { return false; }
    /// <summary>
    /// Here the player info is new and its name is null, unlike the plug-in, which reports the
    /// signed-in player.
    /// </summary>
    public static GPGPlayerInfo getLocalPlayerInfo() { Log("getLocalPlayerInfo"); return new GPGPlayerInfo(); }
    public static void submitScore(string leaderboardId, long score) { Log("submitScore(" + leaderboardId + ", " + score + ")"); }
    public static void incrementAchievement(string achievementId, int numSteps) { Log("incrementAchievement(" + achievementId + ", " + numSteps + ")"); }
    public static void unlockAchievement(string achievementId, bool showsCompletionNotification) { Log("unlockAchievement(" + achievementId + ")"); }
    public static void showAchievements() { Log("showAchievements"); }
    public static void showLeaderboards() { Log("showLeaderboards"); }
    public static void loadCloudDataForKey(int key, bool useRemoteDataForConflictResolution) { Log("loadCloudDataForKey(" + key + ")"); }
    /// <summary>
    /// Here the result is always an empty string, unlike the plug-in, which gives the state data
    /// loaded for the key.
    /// </summary>
    public static string stateDataForKey(int key) { Log("stateDataForKey(" + key + ")"); return string.Empty; }
    public static void setStateData(string data, int key) { Log("setStateData(" + key + ")"); }
}
