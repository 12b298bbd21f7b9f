// Stand-in for Unity 4's UnityEngine.GameObject (a stand-in, not the engine's code): a named, tagged object of the
// scene with a Transform and components; Find by name or "a/b/c" path among active objects; SetActive with the
// Awake/OnEnable/OnDisable messages; SendMessage/BroadcastMessage by method name.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public enum PrimitiveType { Cube, Capsule }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_IsTemplate;     // part of a prefab template: outside the scene, never active
        internal bool m_DontDestroy;
        internal bool m_Dying;
        readonly Transform m_Transform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            m_Transform = (Transform)Attach(typeof(Transform));
            Engine.AddObject(this);
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            // Gives only a named object with a Transform, while Unity's primitive also gets a
            // mesh, a renderer and a collider.
            return new GameObject(type.ToString());
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted here, while Unity throws when the tag is not defined in its tag
        /// manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// There is no range check here, while Unity accepts only layers 0 to 31 and reports an
        /// error for others.
        /// </summary>
        public int layer { get; set; }

        public bool activeInHierarchy
        {
            get
            {
                return m_ActiveSelf && !m_Destroyed && !m_IsTemplate
                    && (m_Transform.m_Parent == null || m_Transform.m_Parent.m_GameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf != value)
            {
                bool wasActive = activeInHierarchy;
                m_ActiveSelf = value;
                Engine.ActiveChanged(this, wasActive);
            }
        }

        //---------------------------------------------------------------------------------------------------------
        // Finding objects
        // "name", or a path "a/b/c" (each name the parent of the next; "/a/b": a is a root).
        public static GameObject Find(string name)
        {
            string[] parts = name.TrimStart('/').Split('/');
            foreach (GameObject go in Engine.s_Objects)
            {
                if (go.name == parts[parts.Length - 1] && go.activeInHierarchy)
                {
                    Transform t = go.m_Transform;
                    int i = parts.Length - 1;
                    for (; i >= 0 && t != null && t.m_GameObject.name == parts[i]; i--)
                    {
                        t = t.m_Parent;
                    }
                    if (i < 0 && (t == null || !name.StartsWith("/")))
                    {
                        return go;
                    }
                }
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag nobody uses gives an empty array here, while Unity throws for a tag that is
            // not defined.
            return Engine.s_Objects.FindAll(go => go.tag == tag && go.activeInHierarchy).ToArray();
        }

        //---------------------------------------------------------------------------------------------------------
        // Components
        internal Component Attach(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            Engine.s_Structure++;
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            T c = (T)Attach(typeof(T));
            if (c is MonoBehaviour b && Engine.s_Defer == 0 && activeInHierarchy)
            {
                Engine.Awaken(b);
            }
            return c;
        }

        public Component GetComponent(Type type)
        {
            return m_Components.Find(c => type.IsInstanceOfType(c));
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component c in m_Components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return null;
        }

        public T[] GetComponents<T>() where T : Component
        {
            List<T> found = new List<T>();
            foreach (Component c in m_Components)
            {
                if (c is T t)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
        {
            List<T> found = new List<T>();
            foreach (GameObject go in Engine.Subtree(this))
            {
                bool active = true;
                for (Transform t = go.m_Transform; t != m_Transform.m_Parent && active; t = t.m_Parent)
                {
                    active = t.m_GameObject.m_ActiveSelf;
                }
                if (includeInactive || active)
                {
                    found.AddRange(go.GetComponents<T>());
                }
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            T[] found = GetComponentsInChildren<T>();
            return found.Length > 0 ? found[0] : null;
        }

        // The Unity 4 shortcuts: the component of that type, or null.
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

        //---------------------------------------------------------------------------------------------------------
        // Messages: every MonoBehaviour of the object (disabled ones too) whose class has the method, private too.
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Engine.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool found = false;
            foreach (GameObject go in Engine.Subtree(this))
            {
                found |= Engine.Send(go, methodName, parameter);
            }
            if (!found && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
            }
        }
    }
}
