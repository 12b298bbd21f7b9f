// Stand-in for Unity 4's navigation (not the engine's code): NavMesh, NavMeshAgent, NavMeshPath, NavMeshHit.
// Every point is walkable, a path is the straight line from start to end, and an agent walks that line at its speed,
// one step a frame, on the ground it stands on (the levels are flat: a destination takes the agent's height).
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public enum ObstacleAvoidanceType { NoObstacleAvoidance, LowQualityObstacleAvoidance, MedQualityObstacleAvoidance, GoodQualityObstacleAvoidance, HighQualityObstacleAvoidance }

    public sealed class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
    }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public float distance { get; set; }
        public bool hit { get; set; }
    }

    public struct NavMeshTriangulation
    {
        public Vector3[] vertices;
        public int[] indices;
    }

    //---------------------------------------------------------------------------------------------

    public sealed class NavMesh
    {
        public const int AllAreas = -1;

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int passableMask, NavMeshPath path)
        {
            path.corners = new Vector3[] { sourcePosition, targetPosition };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }

        // The point itself is on the mesh.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int allowedMask)
        {
            hit = new NavMeshHit();
            hit.position = sourcePosition;
            hit.hit = true;
            return true;
        }

        // Nothing blocks a straight line on the mesh.
        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int passableMask)
        {
            hit = new NavMeshHit();
            hit.position = targetPosition;
            hit.distance = Vector3.Distance(sourcePosition, targetPosition);
            return false;
        }

        // The mesh the scene was baked with (Engine.NavMesh), which paths do not follow.
        public static NavMeshTriangulation CalculateTriangulation()
        {
            return Engine.NavMesh;
        }
    }

    //---------------------------------------------------------------------------------------------

    public sealed class NavMeshAgent : Behaviour
    {
        // Where it goes and how far it got: play state, which a copy made by Instantiate does not take over.
        [System.NonSerialized] Vector3 m_Destination;
        [System.NonSerialized] Vector3 m_Position;      // the agent; the transform follows it while updatePosition is on
        [System.NonSerialized] bool m_PathPending;
        [System.NonSerialized] Vector3 m_Velocity;
        [System.NonSerialized] bool m_HasPath;
        [System.NonSerialized] bool m_Stopped;

        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;
        public float acceleration { get; set; } = 8f;
        public float radius { get; set; } = 0.5f;
        public float baseOffset { get; set; }
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public ObstacleAvoidanceType obstacleAvoidanceType { get; set; } = ObstacleAvoidanceType.HighQualityObstacleAvoidance;

        // As in Unity, a new destination's path is worked out by the next frame.
        public bool pathPending { get { return m_PathPending; } }
        public Vector3 velocity { get { return m_Velocity; } }

        public Vector3 destination
        {
            get { return m_HasPath ? m_Destination : transform.position; }
            set { SetDestination(value); }
        }

        public float remainingDistance
        {
            get { return m_HasPath ? Vector3.Distance(AgentPosition, m_Destination) : 0f; }
        }

        Vector3 AgentPosition { get { return updatePosition || !m_HasPath ? transform.position : m_Position; } }

        // A new destination also ends a Stop().
        public bool SetDestination(Vector3 target)
        {
            m_PathPending = true;
            m_Position = AgentPosition;
            m_Destination = new Vector3(target.x, m_Position.y, target.z);
            m_HasPath = true;
            m_Stopped = false;
            return true;
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            return NavMesh.CalculatePath(transform.position, targetPosition, NavMesh.AllAreas, path);
        }

        public void Stop() { Stop(false); }
        public void Stop(bool stopUpdates) { m_Stopped = true; m_Velocity = Vector3.zero; }
        public void Resume() { m_Stopped = false; }

        // Once a frame: one step of speed * deltaTime along the straight path, turning toward the way it goes.
        internal override void Internal_Frame()
        {
            m_PathPending = false;
            m_Velocity = Vector3.zero;
            if (!m_HasPath || m_Stopped || Time.deltaTime <= 0f)
            {
                return;
            }
            Vector3 from = AgentPosition;
            Vector3 to = Vector3.MoveTowards(from, m_Destination, speed * Time.deltaTime);
            m_Position = to;
            m_Velocity = (to - from) / Time.deltaTime;
            if (updatePosition)
            {
                transform.position = to;
            }
            Vector3 flat = new Vector3(to.x - from.x, 0f, to.z - from.z);
            if (updateRotation && flat.sqrMagnitude > 1e-10f)
            {
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), angularSpeed * Time.deltaTime);
            }
        }
    }
}
