// Stand-in for Unity's UnityEngine.AI.NavMeshAgent: walks its transform straight toward its destination at its
// speed each frame (the whole world counts as walkable, so every path is complete).
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        [SerializeField] private float m_Speed = 3.5f;

        private bool m_HasPath;
        private Vector3 m_Destination;

        public float speed
        {
            get => m_Speed;
            set => m_Speed = value;
        }

        public Vector3 destination => m_Destination;

        public float remainingDistance => m_HasPath ? Vector3.Distance(transform.position, m_Destination) : 0f;

        /// <summary>
        /// Always PathComplete in this stub, whereas Unity reports PathPartial or PathInvalid when
        /// the destination cannot be fully reached.
        /// </summary>
        public NavMeshPathStatus pathStatus => NavMeshPathStatus.PathComplete;

        public bool SetDestination(Vector3 target)
        {
            if (!enabled || !gameObject.activeInHierarchy)
            {
                return false;
            }
            m_Destination = target;
            m_HasPath = true;
            return true;
        }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            return true;
        }

        private void Update()
        {
            if (!m_HasPath)
            {
                return;
            }
            Vector3 position = transform.position;
            float distance = Vector3.Distance(position, m_Destination);
            float step = m_Speed * Time.deltaTime;
            if (distance <= step)
            {
                transform.position = m_Destination;
                m_HasPath = false;
            }
            else
            {
                // Moves in a straight line at full speed, while Unity's agent accelerates and
                // steers around obstacles.
                transform.position = position + (m_Destination - position) * (step / distance);
            }
        }

        private void OnDisable()
        {
            m_HasPath = false;
        }
    }
}
