// Stand-in for Unity 4's colliders, rigid bodies and joints (not the engine's code). Colliders know their shape in
// world space (from their transform's position, rotation and lossy scale) for the Physics queries; Rigidbody and the
// joints only keep what is set (there is no simulation).
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        static Collider()
        {
            Engine.FrameEnd += Physics.Internal_UpdateTriggers;
        }

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        // The rigidbody on this object or the nearest parent that has one.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.GetComponent<Rigidbody>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        // The world-space axis-aligned box around the collider.
        public abstract Bounds bounds { get; }

        // The point of the collider nearest to p (p itself when p is inside).
        internal abstract Vector3 Internal_ClosestPoint(Vector3 p);

        // First distance t >= 0 at which origin + direction * t (direction of length 1) touches the collider grown by radius.
        internal abstract bool Internal_Sweep(Vector3 origin, Vector3 direction, float radius, out float distance, out Vector3 normal);

        // Two convex shapes overlap when alternating projections onto them meet.
        internal bool Internal_Overlaps(Collider other)
        {
            Vector3 p = other.bounds.center;
            for (int i = 0; i < 24; i++)
            {
                Vector3 onThis = Internal_ClosestPoint(p);
                p = other.Internal_ClosestPoint(onThis);
                if ((p - onThis).sqrMagnitude < 1e-8f)
                {
                    return true;
                }
            }
            return false;
        }

        //-----------------------------------------------------------------------------------------

        internal Vector3 Internal_ToWorld(Vector3 local)
        {
            return transform.position + transform.rotation * Vector3.Scale(transform.lossyScale, local);
        }

        internal Vector3 Internal_ToLocal(Vector3 world, bool isDirection)
        {
            Vector3 scale = transform.lossyScale;
            Vector3 v = Quaternion.Inverse(transform.rotation) * (isDirection ? world : world - transform.position);
            return new Vector3(Divide(v.x, scale.x), Divide(v.y, scale.y), Divide(v.z, scale.z));
        }

        static float Divide(float a, float b) { return b == 0f ? 0f : a / b; }

        internal float Internal_MaxScale(int skipAxis)
        {
            Vector3 scale = transform.lossyScale;
            float result = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (i != skipAxis) result = Math.Max(result, Math.Abs(scale[i]));
            }
            return result;
        }

        internal static bool RaySphere(Vector3 origin, Vector3 direction, Vector3 center, float radius, out float distance, out Vector3 normal)
        {
            Vector3 m = origin - center;
            float b = Vector3.Dot(m, direction), c = m.sqrMagnitude - radius * radius;
            float discriminant = b * b - c;
            distance = 0f;
            normal = Vector3.zero;
            if ((c > 0f && b > 0f) || discriminant < 0f)
            {
                return false;
            }
            distance = Math.Max(0f, -b - (float)Math.Sqrt(discriminant));
            normal = (origin + direction * distance - center).normalized;
            return true;
        }
    }

    //---------------------------------------------------------------------------------------------

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        Vector3 WorldCenter { get { return Internal_ToWorld(center); } }
        float WorldRadius { get { return radius * Internal_MaxScale(-1); } }

        public override Bounds bounds { get { return new Bounds(WorldCenter, Vector3.one * (2f * WorldRadius)); } }

        internal override Vector3 Internal_ClosestPoint(Vector3 p)
        {
            Vector3 offset = p - WorldCenter;
            return offset.magnitude <= WorldRadius ? p : WorldCenter + offset.normalized * WorldRadius;
        }

        internal override bool Internal_Sweep(Vector3 origin, Vector3 direction, float sweepRadius, out float distance, out Vector3 normal)
        {
            return RaySphere(origin, direction, WorldCenter, WorldRadius + sweepRadius, out distance, out normal);
        }
    }

    //---------------------------------------------------------------------------------------------

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;   // axis of the capsule: 0 = x, 1 = y, 2 = z

        float WorldRadius { get { return radius * Internal_MaxScale(direction); } }

        // Ends of the capsule's inner segment, in world space.
        void Segment(out Vector3 start, out Vector3 end)
        {
            Vector3 axis = Vector3.zero;
            axis[direction] = 1f;
            float halfLength = Math.Max(0f, height * Math.Abs(transform.lossyScale[direction]) * 0.5f - WorldRadius);
            Vector3 middle = Internal_ToWorld(center), offset = transform.rotation * axis * halfLength;
            start = middle - offset;
            end = middle + offset;
        }

        public override Bounds bounds
        {
            get
            {
                Vector3 start, end;
                Segment(out start, out end);
                Bounds result = new Bounds(start, Vector3.one * (2f * WorldRadius));
                result.Encapsulate(end + Vector3.one * WorldRadius);
                result.Encapsulate(end - Vector3.one * WorldRadius);
                return result;
            }
        }

        internal override Vector3 Internal_ClosestPoint(Vector3 p)
        {
            Vector3 start, end;
            Segment(out start, out end);
            Vector3 axis = end - start;
            float t = axis.sqrMagnitude > 0f ? Mathf.Clamp01(Vector3.Dot(p - start, axis) / axis.sqrMagnitude) : 0f;
            Vector3 onSegment = start + axis * t, offset = p - onSegment;
            return offset.magnitude <= WorldRadius ? p : onSegment + offset.normalized * WorldRadius;
        }

        internal override bool Internal_Sweep(Vector3 origin, Vector3 rayDirection, float sweepRadius, out float distance, out Vector3 normal)
        {
            Vector3 start, end;
            Segment(out start, out end);
            float r = WorldRadius + sweepRadius;
            bool found = false;
            distance = float.MaxValue;
            normal = Vector3.zero;
            float t;
            Vector3 n;
            // The capsule is the union of its two end spheres and the cylinder between them: the first entry wins.
            if (RaySphere(origin, rayDirection, start, r, out t, out n) && t < distance) { found = true; distance = t; normal = n; }
            if (RaySphere(origin, rayDirection, end, r, out t, out n) && t < distance) { found = true; distance = t; normal = n; }
            Vector3 axis = end - start;
            float length = axis.magnitude;
            if (length > 1e-6f)
            {
                Vector3 unitAxis = axis / length, m = origin - start;
                Vector3 dPerp = rayDirection - unitAxis * Vector3.Dot(rayDirection, unitAxis), mPerp = m - unitAxis * Vector3.Dot(m, unitAxis);
                float a = dPerp.sqrMagnitude, b = Vector3.Dot(mPerp, dPerp), c = mPerp.sqrMagnitude - r * r;
                float discriminant = b * b - a * c;
                if (a > 1e-12f && discriminant >= 0f)
                {
                    t = (-b - (float)Math.Sqrt(discriminant)) / a;
                    float along = Vector3.Dot(m + rayDirection * t, unitAxis);
                    if (t >= 0f && t < distance && along >= 0f && along <= length)
                    {
                        found = true;
                        distance = t;
                        normal = (origin + rayDirection * t - (start + unitAxis * along)).normalized;
                    }
                }
            }
            return found;
        }
    }

    //---------------------------------------------------------------------------------------------

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 half = size * 0.5f;
                Bounds result = new Bounds(Internal_ToWorld(center), Vector3.zero);
                for (int corner = 0; corner < 8; corner++)
                {
                    Vector3 sign = new Vector3((corner & 1) != 0 ? 1f : -1f, (corner & 2) != 0 ? 1f : -1f, (corner & 4) != 0 ? 1f : -1f);
                    result.Encapsulate(Internal_ToWorld(center + Vector3.Scale(half, sign)));
                }
                return result;
            }
        }

        internal override Vector3 Internal_ClosestPoint(Vector3 p)
        {
            Vector3 local = Internal_ToLocal(p, false), half = size * 0.5f;
            for (int i = 0; i < 3; i++)
            {
                float extent = Math.Abs(half[i]);
                local[i] = Mathf.Clamp(local[i], center[i] - extent, center[i] + extent);
            }
            return Internal_ToWorld(local);
        }

        // Slab test in the box's own space (the ray keeps its parameter there); a sweep grows the box by the radius.
        internal override bool Internal_Sweep(Vector3 origin, Vector3 direction, float sweepRadius, out float distance, out Vector3 normal)
        {
            Vector3 localOrigin = Internal_ToLocal(origin, false), localDirection = Internal_ToLocal(direction, true), scale = transform.lossyScale;
            float enter = float.MinValue, exit = float.MaxValue;
            int hitAxis = 0;
            float hitSign = 0f;
            distance = 0f;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                float extent = Math.Abs(size[i] * 0.5f) + (scale[i] != 0f ? sweepRadius / Math.Abs(scale[i]) : 0f);
                float low = center[i] - extent, high = center[i] + extent;
                if (Math.Abs(localDirection[i]) < 1e-12f)
                {
                    if (localOrigin[i] < low || localOrigin[i] > high) return false;
                    continue;
                }
                float t1 = (low - localOrigin[i]) / localDirection[i], t2 = (high - localOrigin[i]) / localDirection[i];
                float sign = -1f;
                if (t1 > t2)
                {
                    float swap = t1; t1 = t2; t2 = swap;
                    sign = 1f;
                }
                if (t1 > enter) { enter = t1; hitAxis = i; hitSign = sign; }
                exit = Math.Min(exit, t2);
            }
            if (enter > exit || exit < 0f)
            {
                return false;
            }
            Vector3 localNormal = Vector3.zero;
            localNormal[hitAxis] = hitSign / (scale[hitAxis] != 0f ? scale[hitAxis] : 1f);
            distance = Math.Max(0f, enter);
            normal = (transform.rotation * localNormal).normalized;
            return true;
        }
    }

    //---------------------------------------------------------------------------------------------

    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        /// <summary>
        /// Only stored. In Unity a non-kinematic body is moved by its velocity, and pulled down
        /// when useGravity is set, at each physics step. Here nothing reads it, so the transform
        /// never moves by it.
        /// </summary>
        public Vector3 velocity { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }

        // No simulation: nothing moves the body.
        public void AddForceAtPosition(Vector3 force, Vector3 position) { }
    }

    //---------------------------------------------------------------------------------------------

    public struct SoftJointLimit
    {
        /// <summary>
        /// Holds only limit. Unity's SoftJointLimit also carries spring, damper and bounciness.
        /// </summary>
        public float limit;
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public Vector3 anchor { get; set; }
        public Vector3 axis { get; set; } = Vector3.right;
        /// <summary>
        /// Kept only as set. In Unity a joint breaks and is removed once the force on it passes
        /// breakForce or the torque passes breakTorque, and a CharacterJoint holds its body within
        /// its twist and swing limits. Nothing here checks these values.
        /// </summary>
        public float breakForce { get; set; } = Mathf.Infinity;
        public float breakTorque { get; set; } = Mathf.Infinity;
    }

    public class CharacterJoint : Joint
    {
        public Vector3 swingAxis { get; set; } = Vector3.up;
        public SoftJointLimit lowTwistLimit { get; set; }
        public SoftJointLimit highTwistLimit { get; set; }
        public SoftJointLimit swing1Limit { get; set; }
        public SoftJointLimit swing2Limit { get; set; }
    }
}
