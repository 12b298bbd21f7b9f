// Stand-in for Unity 4's UnityEngine.Resources, TextAsset and PlayerPrefs (a stand-in, not the engine's code).
// Resources.Load gives, in this order: the prefab template the player registered for the path; a TextAsset of the
// file Engine.ResourcesRoot/path (with any extension); otherwise a blank placeholder of the asked type (art is
// missing here). Without a type the placeholder's type follows the path's folder: Materials -> Material,
// Textures -> Texture2D, Sounds or Speech -> AudioClip, Prefabs -> an empty GameObject template; else null.
// A missing TextAsset is null. PlayerPrefs are written through to a file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class Resources
    {
        internal static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return Load(path, null);
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = path + "|" + systemTypeInstance;
            if (s_Loaded.TryGetValue(key, out Object found))
            {
                return found;
            }
            Type type = systemTypeInstance ?? typeof(Object);
            if (type.IsAssignableFrom(typeof(GameObject)))
            {
                found = Engine.GetPrefab(path);
            }
            if (found == null && type.IsAssignableFrom(typeof(TextAsset)))
            {
                found = TextAsset.FromFile(path);
            }
            if (found == null)
            {
                found = Placeholder(systemTypeInstance ?? TypeOfFolder(path), path);
            }
            if (found != null)
            {
                s_Loaded[key] = found;
            }
            return found;
        }

        static Type TypeOfFolder(string path)
        {
            return path.Contains("Materials/") ? typeof(Material)
                : path.Contains("Textures/") ? typeof(Texture2D)
                : path.Contains("Sounds/") || path.Contains("Speech/") ? typeof(AudioClip)
                : path.Contains("Prefabs/") ? typeof(GameObject)
                : null;
        }

        static Object Placeholder(Type type, string path)
        {
            if (type == null || type == typeof(TextAsset) || type.IsAbstract || !typeof(Object).IsAssignableFrom(type))
            {
                return null;
            }
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (type == typeof(GameObject))
            {
                Engine.s_BuildingPrefab++;
                try { return new GameObject(name); }
                finally { Engine.s_BuildingPrefab--; }
            }
            bool hasDefault = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
            Object placeholder = (Object)(hasDefault ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type));
            placeholder.name = name;
            return placeholder;
        }

        // Every object of that type: scene objects (inactive too), prefab templates, loaded resources.
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            List<Object> found = new List<Object>();
            List<GameObject> objects = new List<GameObject>(Engine.s_Objects);
            objects.AddRange(Engine.s_Templates);
            foreach (GameObject go in objects)
            {
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                found.AddRange(go.m_Components.FindAll(c => type.IsInstanceOfType(c)));
            }
            foreach (Object asset in s_Loaded.Values)
            {
                if (type.IsInstanceOfType(asset) && !(asset is GameObject) && !found.Contains(asset))
                {
                    found.Add(asset);
                }
            }
            return Object.ToArray(found, type);
        }
    }

    //-------------------------------------------------------------------------------------------------------------
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        TextAsset(byte[] bytes)
        {
            m_Bytes = bytes;
        }

        public byte[] bytes { get { return m_Bytes; } }

        public string text
        {
            get { return new StreamReader(new MemoryStream(m_Bytes), true).ReadToEnd(); }
        }

        internal static TextAsset FromFile(string path)
        {
            if (Engine.ResourcesRoot == null)
            {
                return null;
            }
            string file = Path.Combine(Engine.ResourcesRoot, path);
            string folder = Path.GetDirectoryName(file);
            // A path that names the file with its extension is found here as well, while Unity's
            // Resources.Load takes paths without extensions and gives null for one that includes
            // it.
            if (!File.Exists(file))
            {
                file = null;
                if (Directory.Exists(folder))
                {
                    string[] candidates = Directory.GetFiles(folder, Path.GetFileName(path) + ".*");
                    Array.Sort(candidates, StringComparer.Ordinal);
                    file = Array.Find(candidates, f => !f.EndsWith(".meta"));
                }
            }
            return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
        }
    }

    //-------------------------------------------------------------------------------------------------------------
    public sealed class PlayerPrefs
    {
        internal static Dictionary<string, string> s_Values;    // values kept as "i:12", "f:0.5", "s:text"

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return s_Values;
            }
        }

        static string Get(string key, string kind)
        {
            return Values.TryGetValue(key, out string value) && value.StartsWith(kind) ? value.Substring(2) : null;
        }

        static void Set(string key, string value)
        {
            if (value == null)
            {
                Values.Clear();
            }
            else
            {
                Values[key] = value;
            }
            File.WriteAllText(FilePath, JsonSerializer.Serialize(s_Values));
        }

        public static int GetInt(string key, int defaultValue)
        {
            string value = Get(key, "i:");
            return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            string value = Get(key, "f:");
            return value == null ? defaultValue : float.Parse(value, CultureInfo.InvariantCulture);
        }

        public static string GetString(string key, string defaultValue)
        {
            return Get(key, "s:") ?? defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, "f:" + value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "s:" + value); }
        public static void DeleteAll() { Set(null, null); }
    }
}
