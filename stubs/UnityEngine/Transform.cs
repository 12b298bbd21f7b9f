// Stand-in for Unity 4's UnityEngine.Transform (a stand-in, not the engine's code): the hierarchy and the local
// position, rotation and scale of an object; world values are worked out through the parents (and kept until a local
// value or a parent changes anywhere). Setting `parent` keeps the world position, rotation and scale, as in Unity 4.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the hierarchy and local pose; world values come from UpdateWorld, which multiplies
    /// through the parent chain and caches until the shared version counter moves, and a parent
    /// change also notifies the engine so the subtree's enable and disable messages follow the new
    /// activity.
    /// </summary>
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        static int s_Version;           // bumped by every change of a local value or a parent: older world values are stale
        int m_WorldVersion = -1;
        Matrix4x4 m_LocalToWorld;
        Quaternion m_WorldRotation;
        Vector3 m_WorldScale;
        Vector3 m_LocalPosition;
        Quaternion m_LocalRotation = Quaternion.identity;
        Vector3 m_LocalScale = Vector3.one;

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; s_Version++; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; s_Version++; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; s_Version++; } }

        void UpdateWorld()
        {
            if (m_WorldVersion == s_Version)
            {
                return;
            }
            Matrix4x4 local = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
            if (m_Parent == null)
            {
                m_LocalToWorld = local;
                m_WorldRotation = m_LocalRotation;
                m_WorldScale = m_LocalScale;
            }
            else
            {
                m_Parent.UpdateWorld();
                m_LocalToWorld = m_Parent.m_LocalToWorld * local;
                m_WorldRotation = m_Parent.m_WorldRotation * m_LocalRotation;
                m_WorldScale = Vector3.Scale(m_Parent.m_WorldScale, m_LocalScale);
            }
            m_WorldVersion = s_Version;
        }

        //---------------------------------------------------------------------------------------------------------
        // Hierarchy
        public Transform parent
        {
            get { return m_Parent; }
            set
            {
                if (value == m_Parent)
                {
                    return;
                }
                for (Transform t = value; t != null; t = t.m_Parent)
                {
                    if (t == this)
                    {
                        return;
                    }
                }
                Vector3 worldPosition = position, worldScale = lossyScale;
                Quaternion worldRotation = rotation;
                bool wasActive = m_GameObject.activeInHierarchy;
                if (m_Parent != null)
                {
                    m_Parent.m_Children.Remove(this);
                }
                m_Parent = value;
                s_Version++;
                if (value != null)
                {
                    value.m_Children.Add(this);
                }
                position = worldPosition;
                rotation = worldRotation;
                localScale = value == null ? worldScale : Divide(worldScale, value.lossyScale);
                StandIn.Engine.ActiveChanged(m_GameObject, wasActive);
            }
        }

        public int childCount { get { return m_Children.Count; } }

        public Transform GetChild(int index) { return m_Children[index]; }

        public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

        // A child by name, or a descendant by path "a/b/c"; inactive ones too.
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                t = t.m_Children.Find(child => child.m_GameObject.name == part);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        public Transform FindChild(string name) { return Find(name); }

        //---------------------------------------------------------------------------------------------------------
        // World values
        public Vector3 position
        {
            get { UpdateWorld(); return new Vector3(m_LocalToWorld.m03, m_LocalToWorld.m13, m_LocalToWorld.m23); }
            set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { UpdateWorld(); return m_WorldRotation; }
            set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { UpdateWorld(); return m_WorldScale; }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        /// <summary>
        /// Built from world position, rotation and lossyScale, so under a rotated, non-uniformly
        /// scaled parent it drops the skew that Unity keeps, since Unity's matrix is the product of
        /// the parents' matrices; TransformPoint here uses that product.
        /// </summary>
        public Matrix4x4 localToWorldMatrix { get { return Matrix4x4.TRS(position, rotation, lossyScale); } }

        public Vector3 TransformPoint(Vector3 point)
        {
            UpdateWorld();
            Matrix4x4 m = m_LocalToWorld;
            return new Vector3(m.m00 * point.x + m.m01 * point.y + m.m02 * point.z + m.m03,
                m.m10 * point.x + m.m11 * point.y + m.m12 * point.z + m.m13,
                m.m20 * point.x + m.m21 * point.y + m.m22 * point.z + m.m23);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 inParent = m_Parent == null ? point : m_Parent.InverseTransformPoint(point);
            return Divide(Quaternion.Inverse(localRotation) * (inParent - localPosition), localScale);
        }

        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

        public Vector3 InverseTransformDirection(Vector3 direction) { return Quaternion.Inverse(rotation) * direction; }

        static Vector3 Divide(Vector3 v, Vector3 scale)
        {
            return new Vector3(scale.x == 0f ? 0f : v.x / scale.x, scale.y == 0f ? 0f : v.y / scale.y, scale.z == 0f ? 0f : v.z / scale.z);
        }

        //---------------------------------------------------------------------------------------------------------
        // Moving
        public void LookAt(Transform target) { LookAt(target.position); }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 direction = worldPosition - position;
            if (direction.sqrMagnitude > 1e-12f)
            {
                rotation = Quaternion.LookRotation(direction);
            }
        }

        public void Rotate(Vector3 eulerAngles, Space relativeTo = Space.Self) { Rotate(Quaternion.Euler(eulerAngles), relativeTo); }

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self) { Rotate(Quaternion.Euler(xAngle, yAngle, zAngle), relativeTo); }

        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self) { Rotate(Quaternion.AngleAxis(angle, axis), relativeTo); }

        void Rotate(Quaternion turn, Space relativeTo)
        {
            if (relativeTo == Space.Self)
            {
                localRotation = localRotation * turn;
            }
            else
            {
                rotation = turn * rotation;
            }
        }

        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
        {
            position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
        }
    }
}
