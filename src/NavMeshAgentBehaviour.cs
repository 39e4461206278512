/*
 * Drives a creature's walk and idle animation states from its NavMeshAgent and spawns footstep
 * effects for the surface it last entered. OnUpdate is not a Unity message and must be called each
 * frame by another component; it runs Move, counts down the footstep cooldown and, for creatures
 * other than the locally controlled one, switches to idle once the agent is within 0.1 of its
 * destination. PerformWalk sets that destination and marks walking, and trigger colliders tagged
 * Surface set the surface used for footsteps.
 */
using UnityEngine;
using UnityEngine.AI;

public class NavMeshAgentBehaviour : MonoBehaviour
{
    public enum WorldSurfaceType
    {
        None,
        Water,
        Sand,
        Grass,
        Wood,
        Concrete
    }

    public NavMeshAgent Agent { get; private set; }
    private WorldCreatureController creatureController;
    private bool isIdling, isWalking;
    private float timer;

    private BodyBehaviour.AnimationType last;

    private Vector3 latestPosition;

    /// <summary>
    /// Seconds until the next footstep may spawn; zero or below means ready.
    /// </summary>
    private float surfaceCooldown = -1f;

    private void Awake()
    {
        Agent = GetComponentInParent<NavMeshAgent>();
        creatureController = GetComponentInParent<WorldCreatureController>();

        lastSurface = WorldSurfaceType.Grass;
    }

    private WorldSurfaceType lastSurface = WorldSurfaceType.Grass;

    public void OnUpdate()
    {
        if (Agent != null)
        {
            Move();
        }

        if(surfaceCooldown > 0f)
        {
            surfaceCooldown -= Time.deltaTime;
        }

        // The creature under local navigation control returns before the arrival check, so this
        // path never switches it to idle.
        if (creatureController.IsLocalCreature && MainManager.Instance.navigationManager.Controller == creatureController)
        {
            return;
        }

        if (isWalking && Agent.remainingDistance <= 0.1f)
        {
            SetIdle();
        }

    }

    private void SetIdle()
    {
        isWalking = false;
        isIdling = true;
        // Arrival also snaps the agent to a fixed yaw of 135 degrees.
        Agent.transform.eulerAngles = new Vector3(0, 135, 0);

        if (creatureController.Body != null)
        {
            creatureController.Body.TriggerAnimation(BodyBehaviour.AnimationType.Idle);
        }
    }

    public void OnForceWalk(Vector3 position)
    {
        // Snaps the requested point onto the NavMesh within 10 units, using area mask 1.
        NavMesh.SamplePosition(position, out NavMeshHit hit, 10, 1);

        PerformWalk(creatureController, hit.position);
    }

    public void PerformWalk(WorldCreatureController controller, Vector3 targetPoint)
    {
        Agent.SetDestination(targetPoint + new Vector3(0, 1, 0));
        // Sets the walking flag on the given controller's behaviour, which may be a different
        // instance from this one.
        controller.navMeshBehaviour.isWalking = true;

        if (controller.Body != null)
        {
            controller.Body.TriggerAnimation(BodyBehaviour.AnimationType.Move);
        }
    }

    private void Move()
    {
        if (creatureController != null && creatureController.Body != null)
        {
            // Movement is detected against the position stored on the previous call; last makes
            // each animation trigger fire only once per change of state.
            if (latestPosition != transform.position && creatureController.AffectedBy == null)
            {
                if (last != BodyBehaviour.AnimationType.Move)
                {
                    creatureController.Body.Animator.SetTrigger(BodyBehaviour.AnimationType.Move.ToString());
                    last = BodyBehaviour.AnimationType.Move;
                }

                // Stored before the footstep checks, whose early returns would leave it stale.
                latestPosition = transform.position;

                if(lastSurface == WorldSurfaceType.None || surfaceCooldown > 0f || creatureController.Body.isFlying)
                {
                    return;
                }

                bool isControlled = creatureController == MainManager.Instance.navigationManager.Controller;

                // Integer Random.Range excludes its upper bound, giving 0 to 9; only a roll of 0
                // continues, so creatures not under control spawn a footstep on about one eligible
                // step in ten.
                if(!isControlled && UnityEngine.Random.Range(0, 10) > 0)
                {
                    return;
                }

                FootstepToId surfacePrefabToLook = GameManager.Database.prefabDatabase.GetFootstepPrefab(lastSurface);

                if(surfacePrefabToLook != null && !string.IsNullOrEmpty(surfacePrefabToLook.poolingId))
                {
                    GameObject poolObj = Pooling.GetObject(surfacePrefabToLook.poolingId);
                    poolObj.transform.position = transform.position;
                }

                if(surfacePrefabToLook != null)
                {
                    // The cooldown is the prefab's spawn offset but at least 0.02 seconds, so an
                    // offset of 0 still waits 0.02; without a prefab it waits 0.15.
                    surfaceCooldown = Mathf.Max(surfacePrefabToLook.spawnOffset, 0.02f);
                }
                else
                {
                    surfaceCooldown = 0.15f;
                }

                if(isControlled)
                {
                    Database.Audio.PlaySurfaceSound(lastSurface, transform.position);
                }
            }
            else if (last != BodyBehaviour.AnimationType.Idle)
            {
                creatureController.Body.Animator.SetTrigger(BodyBehaviour.AnimationType.Idle.ToString());
                last = BodyBehaviour.AnimationType.Idle;
            }
        }

        // Stored here too for the paths that do not move.
        latestPosition = transform.position;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Surface"))
        {
            Surface surface = other.gameObject.GetComponent<Surface>();

            if (surface != null)
            {
                // Leaving a trigger does not reset this, so the last entered surface stays in
                // effect.
                lastSurface = surface.surfaceType;
            }
        }
    }
    private void OnTriggerStay(Collider other)
    {
    }
    private void OnTriggerExit(Collider other)
    {

    }
}
