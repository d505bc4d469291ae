// Stand-in for the Unity engine: NavMeshAgent.
namespace UnityEngine.AI
{
    /// <summary>
    /// Stands in for the baked navmesh too: the agent walks straight at its destination on the
    /// ground, keeping its height, and halts within stoppingDistance.
    /// </summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public bool autoBraking = true;
        public float baseOffset;
        public Vector3 destination { get; private set; }
        public Vector3 velocity { get; private set; }
        bool hasDestination;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            hasDestination = true;
            return true;
        }

        internal void Move()
        {
            Vector3 position = transform.position;
            var toTarget = new Vector3(destination.x - position.x, 0, destination.z - position.z);
            float step = Mathf.Min(speed * Time.deltaTime, toTarget.magnitude - stoppingDistance);
            velocity = Vector3.zero;
            if (!hasDestination || step <= 0) return;
            Vector3 move = toTarget.normalized * step;
            transform.position = position + move;
            velocity = move / Time.deltaTime;
        }
    }
}
