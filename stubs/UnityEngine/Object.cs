// Stand-in for Unity 4's UnityEngine.Object (a stand-in, not the engine's code): the base of every engine object.
// A destroyed object compares equal to null and converts to false. Instantiate deep-copies a GameObject hierarchy:
// new objects and components, fields copied, references into the copied hierarchy re-pointed to the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_Destroyed;
        string m_Name = "";

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static implicit operator bool(Object obj)
        {
            return !ReferenceEquals(obj, null) && !obj.m_Destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aAlive = a, bAlive = b;
            return aAlive && bAlive ? ReferenceEquals(a, b) : aAlive == bAlive;
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        //---------------------------------------------------------------------------------------------------------
        public static void Destroy(Object obj, float t = 0f)
        {
            if (!ReferenceEquals(obj, null))
            {
                Engine.QueueDestroy(obj, t);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!ReferenceEquals(obj, null))
            {
                Engine.DestroyNow(obj);
            }
        }

        // Only root objects are kept by a level load.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.m_DontDestroy = true;
            }
        }

        // Active objects of the loaded scene (and their components) of that type, as an array of that type.
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Engine.s_Objects)
            {
                if (go.activeInHierarchy)
                {
                    if (type.IsInstanceOfType(go))
                    {
                        found.Add(go);
                    }
                    foreach (Component c in go.m_Components)
                    {
                        if (type.IsInstanceOfType(c))
                        {
                            found.Add(c);
                        }
                    }
                }
            }
            return ToArray(found, type);
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] found = FindObjectsOfType(type);
            return found.Length > 0 ? found[0] : null;
        }

        internal static Object[] ToArray(List<Object> list, Type type)
        {
            Array array = Array.CreateInstance(type, list.Count);
            for (int i = 0; i < list.Count; i++)
            {
                array.SetValue(list[i], i);
            }
            return (Object[])array;
        }

        //---------------------------------------------------------------------------------------------------------
        public static Object Instantiate(Object original)
        {
            return Clone(original, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Clone(original, true, position, rotation);
        }

        static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // A Material or other object outside a GameObject is copied member by member here,
                // so its reference fields, such as a Material's colour, float and texture tables,
                // stay shared with the original; Unity's Instantiate instead gives a separate copy
                // whose later changes leave the original alone.
                Object copy = (Object)original.MemberwiseClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root;
            Engine.s_Defer++;
            try
            {
                root = CloneTree(source, null, map);
                foreach (KeyValuePair<Object, Object> pair in map)
                {
                    if (pair.Key is Component && !(pair.Key is Transform))
                    {
                        CopyFields(pair.Key, pair.Value, map);
                    }
                }
                root.name = source.name + "(Clone)";
                if (place)
                {
                    root.transform.position = position;
                    root.transform.rotation = rotation;
                }
            }
            finally
            {
                Engine.s_Defer--;
            }
            Engine.ActiveChanged(root, false);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name);
            go.tag = source.tag;
            go.layer = source.layer;
            go.m_ActiveSelf = source.m_ActiveSelf;
            Transform from = source.transform, to = go.transform;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            if (parent != null)
            {
                to.m_Parent = parent;
                parent.m_Children.Add(to);
            }
            map[source] = go;
            map[from] = to;
            foreach (Component c in source.m_Components)
            {
                if (!(c is Transform))
                {
                    Component copy = go.Attach(c.GetType());
                    if (c is Behaviour b)
                    {
                        ((Behaviour)copy).m_Enabled = b.m_Enabled;
                    }
                    map[c] = copy;
                }
            }
            foreach (Transform child in from.m_Children)
            {
                CloneTree(child.m_GameObject, to, map);
            }
            return go;
        }

        // Copies the fields the component types declare (the engine's own bookkeeping in Component, Behaviour and
        // MonoBehaviour excepted): values and strings as they are, Object references re-pointed into the copy, arrays
        // and List<> as new ones. Any other reference (a dictionary, a game class) stays as the copy's constructor
        // made it, or is shared with the original when the constructor left it null. Delegates are not copied.
        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        f.SetValue(to, CopyValue(f.GetValue(from), f.GetValue(to), map));
                    }
                }
            }
        }

        static object CopyValue(object value, object current, Dictionary<Object, Object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return value;
            }
            if (value is Object obj)
            {
                return map.TryGetValue(obj, out Object copy) ? copy : obj;
            }
            if (value is Array array && array.Rank == 1)
            {
                Array result = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    result.SetValue(CopyValue(array.GetValue(i), null, map), i);
                }
                return result;
            }
            if (value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList result = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in (IList)value)
                {
                    result.Add(CopyValue(item, null, map));
                }
                return result;
            }
            return current ?? value;
        }
    }
}
