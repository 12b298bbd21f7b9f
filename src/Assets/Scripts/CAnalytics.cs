/*
 * Sends each event at once as a GameAnalytics design event whose name joins colon-separated parts;
 * a session start puts the service name in as the third part.
 */
using UnityEngine;

// The game's analytics events, handed on to GameAnalytics as design events "Analytics:<event>[:<param>:<value>]".
public class CAnalytics
{
    //-------------------------------------------------------------------
    public static void StartSession(EAnalyticsService service)
    {
        GA.API.Design.NewEvent("Analytics:SessionStarted:" + service);
    }

    //-------------------------------------------------------------------
    public static void LogEvent(EAnalyticsEvent analyticsEvent, string paramName, string paramValue)
    {
        string eventName = "Analytics:" + analyticsEvent;

        // A null or empty paramName drops the pair, and paramValue with it; e.g. LogEvent(X,
        // "Level", "3") sends "Analytics:X:Level:3".
        if (!string.IsNullOrEmpty(paramName))
        {
            eventName += ":" + paramName + ":" + paramValue;
        }
        GA.API.Design.NewEvent(eventName);
    }
}
