// Stand-in for the GameAnalytics Unity SDK (GA.API.Design / GA.API.Quality).
// A stand-in written from the game's call sites: each event is logged, nothing is sent.
using UnityEngine;

public static class GA
{
    public static readonly GA_API API = new GA_API();
}

public class GA_API
{
    public readonly GA_Design Design = new GA_Design();
    public readonly GA_Quality Quality = new GA_Quality();
}

public class GA_Design
{
    public void NewEvent(string eventName) { Debug.Log("GA design event: " + eventName); }
    public void NewEvent(string eventName, Vector3 position) { Debug.Log("GA design event: " + eventName + " at " + position); }
    public void NewEvent(string eventName, float eventValue) { Debug.Log("GA design event: " + eventName + " = " + eventValue); }
}

public class GA_Quality
{
    public void NewEvent(string eventName, string message) { Debug.Log("GA quality event: " + eventName + " " + message); }
}
