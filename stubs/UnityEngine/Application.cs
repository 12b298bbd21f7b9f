// Stand-in for Unity 4's UnityEngine.Application, Time and Screen (a stand-in, not the engine's code).
// The player is a desktop one (WindowsPlayer); LoadLevel takes effect at the end of the frame; time advances a
// fixed 1/30 s a frame (times timeScale); the screen is 1280 x 720.
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer, WindowsPlayer, OSXWebPlayer, WindowsWebPlayer, WindowsEditor, IPhonePlayer, PS3, Android, LinuxPlayer,
        MetroPlayerX86, MetroPlayerX64, MetroPlayerARM
    }

    public enum SystemLanguage { Czech, English, French, German, Italian, Russian, Spanish }

    public sealed class Application
    {
        static bool s_QuitCancelled;

        public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
        public static bool isEditor { get { return false; } }
        // false while a scene is built: what the scene file holds was made in the editor, not in play
        public static bool isPlaying { get { return Engine.s_LoadList == null; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static int targetFrameRate { get; set; } = -1;
        public static string loadedLevelName { get { return Engine.s_LoadedLevelName; } }

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(Engine.PersistentDataPath);
                return Engine.PersistentDataPath;
            }
        }

        public static bool CanStreamedLevelBeLoaded(string levelName) { return Engine.HasScene(levelName); }

        // At the end of the frame every object not kept by DontDestroyOnLoad is destroyed and the scene is built.
        public static void LoadLevel(string name)
        {
            if (Engine.HasScene(name))
            {
                Engine.s_PendingLevel = name;
            }
            else
            {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
            }
        }

        // Sends OnApplicationQuit to the active behaviours; unless one calls CancelQuit, the run ends.
        public static void Quit()
        {
            s_QuitCancelled = false;
            foreach (MonoBehaviour b in Engine.AllActiveComponents<MonoBehaviour>())
            {
                Engine.Call(b, "OnApplicationQuit");
            }
            Engine.QuitRequested = !s_QuitCancelled;
        }

        public static void CancelQuit() { s_QuitCancelled = true; }
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url + " (no browser here)"); }
        public static void CaptureScreenshot(string filename) { }
    }

    //-------------------------------------------------------------------------------------------------------------
    public sealed class Time
    {
        internal static double s_Time, s_RealTime, s_LevelLoadTime;
        internal static float s_DeltaTime = (float)Engine.c_Step;
        internal static int s_FrameCount;

        public static float time { get { return (float)s_Time; } }
        public static float deltaTime { get { return s_DeltaTime; } }
        public static float realtimeSinceStartup { get { return (float)s_RealTime; } }
        public static float timeSinceLevelLoad { get { return (float)(s_Time - s_LevelLoadTime); } }
        public static int frameCount { get { return s_FrameCount; } }
        public static float timeScale { get; set; } = 1f;

        internal static void NextFrame()
        {
            s_FrameCount++;
            s_DeltaTime = (float)(Engine.c_Step * timeScale);
            s_Time += s_DeltaTime;
            s_RealTime += Engine.c_Step;
        }

        internal static void Reset()
        {
            s_Time = s_RealTime = s_LevelLoadTime = 0.0;
            s_DeltaTime = (float)Engine.c_Step;
            s_FrameCount = 0;
            timeScale = 1f;
        }
    }

    //-------------------------------------------------------------------------------------------------------------
    public enum ScreenOrientation { LandscapeLeft, LandscapeRight }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public sealed class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static float dpi { get { return 96f; } }
        public static bool showCursor { get; set; } = true;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }

        internal static void Reset()
        {
            SetResolution(1280, 720, true);
        }
    }
}
