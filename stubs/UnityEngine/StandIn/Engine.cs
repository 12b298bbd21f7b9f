// Stand-in for the Unity 4 player loop (a stand-in, not the engine's code): the part of the engine that the console
// player and the tests drive. It keeps the scene's objects, runs the lifecycle messages in Unity's order, the
// coroutines, end-of-frame destroys and level loads.
//
// Public API (namespace UnityEngine.StandIn, static class Engine):
//   string PersistentDataPath { get; set; }      Application.persistentDataPath; PlayerPrefs live in a file there
//   string ResourcesRoot { get; set; }           folder whose files Resources.Load returns as TextAssets (src/Resources)
//   bool QuitRequested { get; set; }             set by Application.Quit (unless an OnApplicationQuit calls CancelQuit)
//   bool DevelopmentBuild { get; set; }          Debug.isDebugBuild: false (a release build) unless a test sets it; Reset clears it
//   List<Exception> Exceptions { get; }          exceptions thrown by game code the engine called; like Unity, the
//                                                engine prints them ("Type: message" on stdout, the stack on stderr) and goes on
//   NavMeshTriangulation NavMesh { get; set; }   the scene's baked navigation mesh (NavMesh.CalculateTriangulation)
//   event Action FrameEnd                        raised once a frame, after every component's Internal_Frame
//   void RegisterScene(string name, Action build)            build makes the scene's objects; Awake/OnEnable run after it
//   void RegisterPrefab(string resourcePath, Func<GameObject> build)   Resources.Load(path) gives the template, built once
//   void Start(string firstScene)                loads the first scene now (Awake/OnEnable); Start runs in the first Frame
//   void Frame()                                 one frame of 1/30 s: input, Start, FixedUpdate, Update, coroutines,
//                                                LateUpdate, Internal_Frame, FrameEnd, destroys, level load
//   void RunSeconds(float seconds)               Frame() for that many seconds of unscaled time (stops on QuitRequested)
//   void Reset()                                 drops scenes, prefabs, objects (they then compare equal to null), time,
//                                                input, loaded resources and the in-memory PlayerPrefs (FrameEnd handlers stay)
//   List<T> AllActiveComponents<T>() where T : Component     components of the active objects of the scene
//   void PressKey(KeyCode key)                   the key is down (GetKeyDown, GetKey) during the next frame, up the frame after
//   void SetMouse(Vector2 position, bool leftDown)    mouse position and left button from the next frame on
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
    public static class Engine
    {
        internal const double c_Step = 1.0 / 30.0;

        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Func<GameObject>> s_PrefabBuilders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
        static readonly List<KeyValuePair<Object, double>> s_DestroyQueue = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> s_Methods = new Dictionary<(Type, string, bool), MethodInfo>();
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();     // the scene's objects, in creation order
        internal static readonly List<GameObject> s_Templates = new List<GameObject>();   // prefab templates and their children
        internal static List<GameObject> s_LoadList;     // objects made while a scene builds
        internal static int s_BuildingPrefab;            // > 0: new objects belong to a prefab template
        internal static int s_Defer;                     // > 0: Awake/OnEnable wait (scene build, Instantiate)
        internal static string s_PendingLevel;
        internal static string s_LoadedLevelName = "";
        internal static int s_Structure;                 // bumped when objects or components come, go, or change activity

        public static string PersistentDataPath { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "UnityStandIn");
        public static string ResourcesRoot { get; set; }
        public static bool QuitRequested { get; set; }
        public static bool DevelopmentBuild { get; set; }
        public static List<Exception> Exceptions { get; } = new List<Exception>();
        public static NavMeshTriangulation NavMesh { get; set; } = new NavMeshTriangulation { vertices = new Vector3[0], indices = new int[0] };
        public static event Action FrameEnd;

        //---------------------------------------------------------------------------------------------------------
        public static void RegisterScene(string name, Action build)
        {
            s_Scenes[name] = build;
        }

        public static void RegisterPrefab(string resourcePath, Func<GameObject> build)
        {
            s_PrefabBuilders[resourcePath] = build;
            s_Prefabs.Remove(resourcePath);
        }

        public static void Start(string firstScene)
        {
            if (!s_Scenes.ContainsKey(firstScene))
            {
                throw new ArgumentException("No scene registered as " + firstScene);
            }
            LoadNow(firstScene);
        }

        public static void RunSeconds(float seconds)
        {
            for (int i = (int)Math.Round(seconds / c_Step); i > 0 && !QuitRequested; i--)
            {
                Frame();
            }
        }

        public static void PressKey(KeyCode key) { Input.s_PendingKeys.Add(key); }

        public static void SetMouse(Vector2 position, bool leftDown)
        {
            Input.s_PendingMouse = position;
            Input.s_PendingLeft = leftDown;
        }

        public static List<T> AllActiveComponents<T>() where T : Component
        {
            List<T> result = new List<T>();
            foreach (GameObject go in s_Objects)
            {
                if (go.activeInHierarchy)
                {
                    foreach (Component c in go.m_Components)
                    {
                        if (c is T t)
                        {
                            result.Add(t);
                        }
                    }
                }
            }
            return result;
        }

        public static void Reset()
        {
            foreach (GameObject go in s_Objects) { Forget(go); }
            foreach (GameObject go in s_Templates) { Forget(go); }
            s_Scenes.Clear();
            s_PrefabBuilders.Clear();
            s_Prefabs.Clear();
            s_Objects.Clear();
            s_Templates.Clear();
            s_DestroyQueue.Clear();
            Coroutine.s_All.Clear();
            s_LoadList = null;
            s_BuildingPrefab = 0;
            s_Defer = 0;
            s_PendingLevel = null;
            s_LoadedLevelName = "";
            QuitRequested = false;
            DevelopmentBuild = false;
            Exceptions.Clear();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Resources.s_Loaded.Clear();
            PlayerPrefs.s_Values = null;
        }

        static void Forget(GameObject go)
        {
            go.m_Destroyed = true;
            foreach (Component c in go.m_Components) { c.m_Destroyed = true; }
        }

        //---------------------------------------------------------------------------------------------------------
        public static void Frame()
        {
            Time.NextFrame();
            Input.NextFrame();
            List<MonoBehaviour> behaviours = AllActiveComponents<MonoBehaviour>();
            foreach (MonoBehaviour b in behaviours)
            {
                if (Runs(b) && !b.m_Started)
                {
                    b.m_Started = true;
                    if (Call(b, "Start") is IEnumerator routine)
                    {
                        b.StartCoroutine(routine);
                    }
                }
            }
            CallAll(behaviours, "FixedUpdate");
            Coroutine.RunPhase(true);
            CallAll(behaviours, "Update");
            Coroutine.RunPhase(false);
            CallAll(behaviours, "LateUpdate");
            foreach (Component c in AllActiveComponents<Component>())
            {
                if (!c.m_Destroyed && (!(c is Behaviour b) || b.enabled))
                {
                    try { c.Internal_Frame(); }
                    catch (Exception e) { Report(e); }
                }
            }
            try { FrameEnd?.Invoke(); }
            catch (Exception e) { Report(e); }
            for (int i = 0; i < s_DestroyQueue.Count;)
            {
                KeyValuePair<Object, double> entry = s_DestroyQueue[i];
                if (entry.Value <= Time.s_Time + 1e-6)
                {
                    s_DestroyQueue.RemoveAt(i);
                    DestroyNow(entry.Key);
                }
                else
                {
                    i++;
                }
            }
            if (s_PendingLevel != null)
            {
                LoadNow(s_PendingLevel);
            }
        }

        static bool Runs(MonoBehaviour b)
        {
            return !b.m_Destroyed && b.m_Awoken && b.enabled && b.m_GameObject.activeInHierarchy;
        }

        static void CallAll(List<MonoBehaviour> behaviours, string message)
        {
            foreach (MonoBehaviour b in behaviours)
            {
                if (b.m_Started && Runs(b))
                {
                    Call(b, message);
                }
            }
        }

        //---------------------------------------------------------------------------------------------------------
        // Scenes and prefabs
        internal static bool HasScene(string name) { return s_Scenes.ContainsKey(name); }

        static void LoadNow(string name)
        {
            s_PendingLevel = null;
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.transform.m_Parent == null && !go.m_DontDestroy)
                {
                    DestroyNow(go);
                }
            }
            s_LoadedLevelName = name;
            Time.s_LevelLoadTime = Time.s_Time;
            List<GameObject> loaded = s_LoadList = new List<GameObject>();
            s_Defer++;
            try { s_Scenes[name](); }
            finally { s_Defer--; s_LoadList = null; }
            foreach (GameObject go in loaded)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c is MonoBehaviour b && go.activeInHierarchy)
                    {
                        Awaken(b);
                    }
                }
            }
        }

        internal static GameObject GetPrefab(string path)
        {
            if (!s_Prefabs.TryGetValue(path, out GameObject template) && s_PrefabBuilders.TryGetValue(path, out Func<GameObject> build))
            {
                s_BuildingPrefab++;
                try { template = build(); }
                finally { s_BuildingPrefab--; }
                s_Prefabs[path] = template;
            }
            return template;
        }

        internal static void AddObject(GameObject go)
        {
            s_Structure++;
            if (s_BuildingPrefab > 0)
            {
                go.m_IsTemplate = true;
                s_Templates.Add(go);
                return;
            }
            s_Objects.Add(go);
            s_LoadList?.Add(go);
        }

        //---------------------------------------------------------------------------------------------------------
        // Lifecycle
        internal static void Awaken(MonoBehaviour b)
        {
            if (b.m_Destroyed)
            {
                return;
            }
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled && !b.m_OnEnableCalled && !b.m_Destroyed && b.m_GameObject.activeInHierarchy)
            {
                b.m_OnEnableCalled = true;
                Call(b, "OnEnable");
            }
        }

        internal static void SwitchOff(MonoBehaviour b)
        {
            if (b.m_OnEnableCalled)
            {
                b.m_OnEnableCalled = false;
                Call(b, "OnDisable");
            }
        }

        // go's activeInHierarchy was 'wasActive' before a SetActive or a parent change.
        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            s_Structure++;
            if (s_Defer > 0 || wasActive == go.activeInHierarchy)
            {
                return;
            }
            foreach (GameObject g in Subtree(go))
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (c is MonoBehaviour b)
                    {
                        if (wasActive)
                        {
                            SwitchOff(b);
                            Coroutine.StopAll(b);
                        }
                        else if (g.activeInHierarchy)
                        {
                            Awaken(b);
                        }
                    }
                }
            }
        }

        internal static void EnabledChanged(MonoBehaviour b)
        {
            if (s_Defer > 0 || !b.m_Awoken || b.m_Destroyed || !b.m_GameObject.activeInHierarchy)
            {
                return;
            }
            if (b.enabled)
            {
                Awaken(b);
            }
            else
            {
                SwitchOff(b);
            }
        }

        internal static List<GameObject> Subtree(GameObject root)
        {
            List<GameObject> list = new List<GameObject> { root };
            for (int i = 0; i < list.Count; i++)
            {
                foreach (Transform child in list[i].transform.m_Children)
                {
                    list.Add(child.m_GameObject);
                }
            }
            return list;
        }

        //---------------------------------------------------------------------------------------------------------
        // Destroy
        internal static void QueueDestroy(Object obj, float delay)
        {
            s_DestroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            s_Structure++;
            if (obj is GameObject go)
            {
                if (go.m_Destroyed || go.m_Dying)
                {
                    return;
                }
                go.m_Dying = true;
                List<GameObject> all = Subtree(go);
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        if (c is MonoBehaviour b)
                        {
                            SwitchOff(b);
                            Coroutine.StopAll(b);
                            if (b.m_Awoken && !b.m_Destroyed)
                            {
                                Call(b, "OnDestroy");
                            }
                        }
                    }
                }
                Transform parent = go.transform.m_Parent;
                if (parent != null)
                {
                    parent.m_Children.Remove(go.transform);
                    go.transform.m_Parent = null;
                }
                foreach (GameObject g in all) { Forget(g); }
                (go.m_IsTemplate ? s_Templates : s_Objects).RemoveAll(g => g.m_Destroyed);
            }
            else if (obj is Component c)
            {
                if (c.m_Destroyed || c is Transform)
                {
                    return;
                }
                if (c is MonoBehaviour b)
                {
                    SwitchOff(b);
                    Coroutine.StopAll(b);
                    if (b.m_Awoken)
                    {
                        Call(b, "OnDestroy");
                    }
                }
                c.m_Destroyed = true;
                c.m_GameObject.m_Components.Remove(c);
            }
            else if (!ReferenceEquals(obj, null))
            {
                obj.m_Destroyed = true;
            }
        }

        //---------------------------------------------------------------------------------------------------------
        // Messages by name
        // A method of that name declared by the type or a base (private too), preferring 1 parameter when
        // there is an argument and none when there is not; null when there is none.
        internal static MethodInfo FindMethod(Type type, string name, bool withArgument)
        {
            (Type, string, bool) key = (type, name, withArgument);
            if (s_Methods.TryGetValue(key, out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int count = m.GetParameters().Length;
                    if (m.Name == name && count <= 1 && (found == null || count == (withArgument ? 1 : 0)))
                    {
                        found = m;
                    }
                }
            }
            s_Methods[key] = found;
            return found;
        }

        internal static object Call(MonoBehaviour b, string message)
        {
            MethodInfo m = FindMethod(b.GetType(), message, false);
            return m == null ? null : Invoke(b, m, null);
        }

        internal static object Invoke(MonoBehaviour b, MethodInfo m, object argument)
        {
            try
            {
                return m.Invoke(b, m.GetParameters().Length == 1 ? new object[] { argument } : null);
            }
            catch (Exception e)
            {
                Report(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
                return null;
            }
        }

        // Sends to every MonoBehaviour of an active object; false when none has the method.
        internal static bool Send(GameObject go, string name, object argument)
        {
            bool found = false;
            if (go.activeInHierarchy)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    MethodInfo m = c is MonoBehaviour b ? FindMethod(b.GetType(), name, argument != null) : null;
                    if (m != null)
                    {
                        found = true;
                        Invoke((MonoBehaviour)c, m, argument);
                    }
                }
            }
            return found;
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Console.Out.WriteLine(e.GetType().Name + ": " + e.Message);
            Console.Error.WriteLine(e.ToString());
        }
    }
}
