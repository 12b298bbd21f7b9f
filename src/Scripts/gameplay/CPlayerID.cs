using UnityEngine;
using uScript;
using System.Xml.Serialization;
using System.Xml.XPath;

public class CPlayerID: MonoBehaviour
{
    /// <summary>
    /// Nothing in this class assigns it, so every caller gets "DefaultPlayer".
    /// </summary>
    private static string s_PlayerName = "DefaultPlayer";
    // Here to later allow easier change
    public static string GetPlayerName()
    {
        return s_PlayerName;
    }
}
