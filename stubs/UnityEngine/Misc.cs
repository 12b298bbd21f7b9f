// Stand-in for Unity 4's UnityEngine.Debug, the attributes, and the settings holders SystemInfo, QualitySettings,
// RenderSettings, Cursor, GUI and Gizmos (a stand-in, not the engine's code). Debug.Log* write the line to standard
// output; the holders keep what is set and draw nothing. Also the empty UnityEditor namespace.
using System;

namespace UnityEngine
{
    public sealed class Debug
    {
        public static bool isDebugBuild { get { return StandIn.Engine.DevelopmentBuild; } }

        public static void Log(object message) { Console.Out.WriteLine(message); }
        public static void LogWarning(object message) { Console.Out.WriteLine(message); }
        /// <summary>
        /// Warnings and errors are written to standard output as plain lines, with no level mark
        /// and no stack trace, unlike Unity's log.
        /// </summary>
        public static void LogError(object message) { Console.Out.WriteLine(message); }
        public static void ClearDeveloperConsole() { }
        public static void Break() { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
    }

    public sealed class HideInInspector : Attribute { }

    public sealed class ExecuteInEditMode : Attribute { }

    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    //-------------------------------------------------------------------------------------------------------------
    public enum DeviceType { Desktop }

    public sealed class SystemInfo
    {
        public static string deviceModel { get { return "PC"; } }
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }
        public static string deviceUniqueIdentifier { get { return "stand-in-device"; } }
        public static string graphicsDeviceName { get { return "Stand-in graphics"; } }
        public static int graphicsDeviceID { get { return 0; } }
    }

    public sealed class QualitySettings
    {
        static int s_Level;

        public static int vSyncCount { get; set; }
        public static int GetQualityLevel() { return s_Level; }
        public static void SetQualityLevel(int index) { s_Level = index; }
    }

    public sealed class RenderSettings
    {
        public static bool fog { get; set; }
        public static Material skybox { get; set; }
    }

    public enum CursorMode { Auto }

    public sealed class Cursor
    {
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }

    public sealed class GUI
    {
        /// <summary>
        /// Never reports a click here, while Unity returns true on the frame the button is clicked.
        /// </summary>
        public static bool Button(Rect position, string text) { return false; }
    }

    public sealed class Gizmos
    {
        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
    }
}

namespace UnityEditor
{
}
