// Stand-in for Unity's navigation (UnityEngine.AI). No nav mesh is baked here: CalculatePath gives
// the straight two-corner path, SamplePosition the point itself, and a NavMeshAgent is never on a
// nav mesh, so the game's NavMeshAgentCustom moves its units itself.
namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public class NavMeshPath
    {
        public Vector3[] corners = new Vector3[0];
        public NavMeshPathStatus status = NavMeshPathStatus.PathInvalid;
        public void ClearCorners() { corners = new Vector3[0]; status = NavMeshPathStatus.PathInvalid; }
        /// <summary>
        /// A results array shorter than corners makes CopyTo throw here, while Unity fills as many
        /// as fit and returns that count.
        /// </summary>
        public int GetCornersNonAlloc(Vector3[] results) { corners.CopyTo(results, 0); return corners.Length; }
    }

    public struct NavMeshHit
    {
        public Vector3 position;
        public Vector3 normal;
        public float distance;
        public int mask;
        public bool hit;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        public static int GetAreaFromName(string areaName) { return areaName == "Walkable" ? 0 : areaName == "Not Walkable" ? 1 : areaName == "Jump" ? 2 : -1; }
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.corners = new[] { sourcePosition, targetPosition };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, hit = true, mask = areaMask };
            return true;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float angularSpeed = 120f;
        public float acceleration = 8f;
        public float stoppingDistance;
        public float radius = 0.5f;
        public float height = 2f;
        public int areaMask = -1;
        public bool isStopped { get; set; }
        public bool isOnNavMesh { get { return false; } }
        public bool hasPath { get { return false; } }
        public bool pathPending { get { return false; } }
        public Vector3 destination { get; set; }
        public Vector3 velocity { get; set; }
        public float remainingDistance { get { return Mathf.Infinity; } }
        public NavMeshPathStatus pathStatus { get { return NavMeshPathStatus.PathInvalid; } }
        public NavMeshPath path { get; set; } = new NavMeshPath();
        /// <summary>
        /// Only stores the destination and returns false; Unity's agent would plan a path and
        /// return true on success.
        /// </summary>
        public bool SetDestination(Vector3 target) { destination = target; return false; }
        public bool SetPath(NavMeshPath p) { path = p; return false; }
        public void ResetPath() { }
        public bool Warp(Vector3 newPosition) { transform.position = newPosition; return true; }
    }

    public class NavMeshObstacle : Behaviour
    {
        public bool carving;
        public Vector3 size = Vector3.one;
        public Vector3 center;
    }
}
