// Stand-in for Unity 4's physics queries (not the engine's code): UnityEngine.Physics, RaycastHit, LayerMask.
// Rays, sphere sweeps and overlaps are tested against the Box/Sphere/CapsuleColliders of active objects;
// OnTriggerEnter/OnTriggerExit are sent once a frame when a collider starts or stops overlapping a trigger.
// There is no simulation: bodies move only where scripts move them.
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public struct LayerMask
    {
        // The layers of the game's project (Unity's built-in ones first); a name not listed gives -1.
        static readonly string[] s_LayerNames =
        {
            "Default", "TransparentFX", "Ignore Raycast", null, "Water", null, null, null,
            "Character", "CoverEnvelope", "GUI Cam", "GUIDatapad", "GhostOverlay"
        };

        int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int mask) { LayerMask result = new LayerMask(); result.m_Mask = mask; return result; }

        public static int NameToLayer(string layerName)
        {
            return layerName == null ? -1 : System.Array.IndexOf(s_LayerNames, layerName);
        }
    }

    //---------------------------------------------------------------------------------------------

    public struct RaycastHit
    {
        internal Collider m_Collider;
        internal Vector3 m_Point;
        internal Vector3 m_Normal;
        internal float m_Distance;

        public Collider collider { get { return m_Collider; } }
        public Vector3 point { get { return m_Point; } set { m_Point = value; } }
        public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
        public float distance { get { return m_Distance; } set { m_Distance = value; } }
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
        public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
    }

    //---------------------------------------------------------------------------------------------

    public class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);   // every layer but "Ignore Raycast"
        public const int AllLayers = ~0;

        static HashSet<(Collider, Collider)> s_TriggerPairs = new HashSet<(Collider, Collider)>();

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return First(Cast(ray.origin, ray.direction, 0f, distance, layerMask), out hitInfo);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
        {
            return First(Cast(start, end - start, 0f, (end - start).magnitude, layerMask), out hitInfo);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            // Hits from RaycastAll and SphereCastAll come sorted nearest first here, while Unity
            // returns them in no guaranteed order.
            return Cast(origin, direction, 0f, distance, layerMask).ToArray();
        }

        public static RaycastHit[] RaycastAll(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(ray.origin, ray.direction, 0f, distance, layerMask).ToArray();
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, direction, radius, distance, layerMask).ToArray();
        }

        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(ray.origin, ray.direction, radius, distance, layerMask).ToArray();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            List<Collider> result = new List<Collider>();
            foreach (Collider collider in Colliders(layerMask))
            {
                // The sphere is tested against the collider's own shape through its closest point
                // to the centre, whereas Unity 4 documents OverlapSphere as checking only the
                // colliders' bounding volumes, so a sphere near the corner of a rotated box can be
                // reported there and not here.
                if ((collider.Internal_ClosestPoint(position) - position).sqrMagnitude <= radius * radius)
                {
                    result.Add(collider);
                }
            }
            return result.ToArray();
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
        {
            return OverlapSphere(position, radius, layerMask).Length > 0;
        }

        //-----------------------------------------------------------------------------------------

        // Enabled colliders of active objects whose layer is in the mask.
        static List<Collider> s_Active;
        static int s_ActiveStructure = -1;

        static IEnumerable<Collider> Colliders(int layerMask)
        {
            if (s_ActiveStructure != Engine.s_Structure || s_Active == null)
            {
                s_Active = Engine.AllActiveComponents<Collider>();
                s_ActiveStructure = Engine.s_Structure;
            }
            foreach (Collider collider in s_Active)
            {
                if (collider.enabled && (layerMask & (1 << collider.gameObject.layer)) != 0)
                {
                    yield return collider;
                }
            }
        }

        // Hits of a ray (radius 0) or sphere sweep, nearest first. A sweep that starts overlapping a collider hits it
        // at distance 0; a ray that starts inside a collider does not hit it.
        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            direction = direction.normalized;
            if (direction.sqrMagnitude == 0f)
            {
                return hits;
            }
            foreach (Collider collider in Colliders(layerMask))
            {
                RaycastHit hit = new RaycastHit();
                hit.m_Collider = collider;
                Vector3 closest = collider.Internal_ClosestPoint(origin);
                if ((closest - origin).sqrMagnitude <= radius * radius + 1e-10f)
                {
                    if (radius == 0f)
                    {
                        continue;
                    }
                    hit.m_Point = closest;
                    hit.m_Normal = -direction;
                }
                else if (collider.Internal_Sweep(origin, direction, radius, out hit.m_Distance, out hit.m_Normal) && hit.m_Distance <= maxDistance)
                {
                    hit.m_Point = origin + direction * hit.m_Distance - hit.m_Normal * radius;
                }
                else
                {
                    continue;
                }
                hits.Add(hit);
            }
            hits.Sort((a, b) => a.m_Distance.CompareTo(b.m_Distance));
            return hits;
        }

        static bool First(List<RaycastHit> hits, out RaycastHit hitInfo)
        {
            hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
            return hits.Count > 0;
        }

        //-----------------------------------------------------------------------------------------

        // Called at the end of every frame: a trigger and another collider, one of them on a rigidbody,
        // start or stop overlapping -> both objects get OnTriggerEnter / OnTriggerExit with the other collider.
        internal static void Internal_UpdateTriggers()
        {
            HashSet<Collider> colliders = new HashSet<Collider>(Colliders(AllLayers));
            HashSet<Collider> onBodies = new HashSet<Collider>();
            foreach (Collider collider in colliders)
            {
                if (collider.attachedRigidbody != null) onBodies.Add(collider);
            }
            HashSet<(Collider, Collider)> current = new HashSet<(Collider, Collider)>();
            foreach (Collider trigger in colliders)
            {
                if (!trigger.isTrigger)
                {
                    continue;
                }
                Bounds zone = trigger.bounds;
                foreach (Collider other in onBodies.Contains(trigger) ? colliders : onBodies)
                {
                    if (other.gameObject == trigger.gameObject || current.Contains((other, trigger)) || !BoundsTouch(zone, other.bounds) || !trigger.Internal_Overlaps(other))
                    {
                        continue;
                    }
                    // an overlap kept from an earlier frame keeps its order (two triggers meet from either side)
                    current.Add(s_TriggerPairs.Contains((other, trigger)) ? (other, trigger) : (trigger, other));
                }
            }
            foreach ((Collider, Collider) pair in current)
            {
                if (!s_TriggerPairs.Contains(pair))
                {
                    SendTriggerMessage("OnTriggerEnter", pair);
                }
            }
            foreach ((Collider, Collider) pair in s_TriggerPairs)
            {
                // A collider that was destroyed, deactivated or disabled leaves without a message.
                if (!current.Contains(pair) && colliders.Contains(pair.Item1) && colliders.Contains(pair.Item2))
                {
                    SendTriggerMessage("OnTriggerExit", pair);
                }
            }
            s_TriggerPairs = current;
        }

        static bool BoundsTouch(Bounds a, Bounds b)
        {
            Vector3 aMin = a.min, aMax = a.max, bMin = b.min, bMax = b.max;
            return aMin.x <= bMax.x && bMin.x <= aMax.x && aMin.y <= bMax.y && bMin.y <= aMax.y && aMin.z <= bMax.z && bMin.z <= aMax.z;
        }

        static void SendTriggerMessage(string message, (Collider, Collider) pair)
        {
            if (pair.Item1 && pair.Item2)
            {
                pair.Item1.gameObject.SendMessage(message, pair.Item2, SendMessageOptions.DontRequireReceiver);
            }
            if (pair.Item1 && pair.Item2)
            {
                pair.Item2.gameObject.SendMessage(message, pair.Item1, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
