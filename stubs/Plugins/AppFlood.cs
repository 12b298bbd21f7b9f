// Stand-in for the AppFlood ads SDK.
// A stand-in written from the game's call sites: it logs each call, shows no ad, is never connected,
// has no ad ready and no points to query or consume (no callback is sent).
using UnityEngine;

public static class AppFlood
{
    public const int AD_ALL = 1, AD_FULLSCREEN = 2;
    public const int LIST_ALL = 1;
    public const int BANNER_SMALL = 1, BANNER_MIDDLE = 2, BANNER_LARGE = 3;
    public const int BANNER_TOP = 1, BANNER_BOTTOM = 2;
    public const int PANEL_TOP = 1, PANEL_BOTTOM = 2;

    private static void Log(string call)
    {
        Debug.Log("AppFlood." + call + ": no ads here");
    }

    public static void Initialize(string appId, string secretKey, int adType) { Log("Initialize(" + adType + ")"); }
    public static void SetEventDelegate(string clickObject, string clickMethod, string closeObject, string closeMethod, string finishObject, string finishMethod) { Log("SetEventDelegate"); }
    public static void Destroy() { Log("Destroy"); }
    public static void ShowPanel(int panelType) { Log("ShowPanel(" + panelType + ")"); }
    public static void ShowFullScreen() { Log("ShowFullScreen"); }
    public static void ShowAFBannerView(int bannerSize, int bannerPosition) { Log("ShowAFBannerView(" + bannerSize + ", " + bannerPosition + ")"); }
    public static void Preload(int adType, int listType, string objectName, string methodName) { Log("Preload(" + adType + ")"); }
    public static bool IsConnected() { return false; }
    public static int GetAdType() { return 0; }
    public static void ConsumeAFPoint(int points, string objectName, string methodName) { Log("ConsumeAFPoint(" + points + ")"); }
    public static void QueryAFPoint(string objectName, string methodName) { Log("QueryAFPoint"); }
}
