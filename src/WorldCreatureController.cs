/*
 * World creature that moves with a NavMesh agent and activates an ActivatableObject after standing
 * inside its trigger long enough. Trigger enter records the pending object. OnUpdate, called from
 * outside, counts acceptTime down and fires the activation. The ignore slot suppresses one object
 * until the creature leaves its trigger. The class also holds lobby ownership and the world object
 * currently affecting the creature.
 */
using UnityEngine;


public class WorldCreatureController : CreatureController
{
    public NavMeshAgentBehaviour navMeshBehaviour;
    public GameObject executor;
    public GameObject homeCreature;

    public bool IsLocalCreature { get => _isLocalCreature; }
    public WorldObject AffectedBy { get => affectedBy; }
    public UserMetadata User { get; private set; }

    [SerializeField]
    private WorldObject affectedBy;
    [SerializeField]
    private bool isCollided;
    [SerializeField]
    private float timer;
    [SerializeField]
    private ActivatableObject _object;
    [SerializeField]
    private ActivatableObject _ignore;
    [SerializeField]
    private Vector3 lastPos;
    [SerializeField]
    private bool _isLocalCreature;
    [SerializeField]
    public bool isUsedByWorldObject;

    public override void Init(CreatureMetadata data, int statusbarIndex)
    {
        base.Init(data, statusbarIndex);

        SetExecutorParticleSize(data, executor);

        TorvonoData torvonoData = Database.Characters.GetCharacter(data.visual);
        // Agent speed comes from the character data for the creature's visual.
        navMeshBehaviour.Agent.speed = torvonoData.Speed;
    }

    public void SetAffectObj(WorldObject ob)
    {
        // Null hides the space clicker, a Cart on non-mobile platforms shows it, and any other
        // object leaves it as it is.
        if (ob == null)
        {
            UIMain.Instance.spaceClicker.SetActive(false);
        }
        else if (ob is Cart && !Application.isMobilePlatform)
        {
            UIMain.Instance.spaceClicker.SetActive(true);
        }

        affectedBy = ob;
    }

    public void OnUpdate()
    {
        if (isCollided)
        {
            // Nothing counts down while the pending object is the ignored one.
            if (_ignore != _object)
            {
                // Any change in the creature's position restarts the countdown, so activation
                // needs acceptTime of standing still. Because lastPos starts at the object's
                // position, the first update usually restarts it.
                if (lastPos != transform.position)
                {
                    lastPos = transform.position;
                    timer = ActivatableObject.acceptTime;
                }

                timer -= Time.deltaTime;

                if (timer <= 0f)
                {
                    // The flag is cleared before activation, so one trigger entry fires at most
                    // once.
                    isCollided = false;
                    _object.OnActivated(this);
                }
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        ActivatableObject ob = other.gameObject.GetComponent<ActivatableObject>();

        // The ignored object is skipped until the creature leaves its trigger once; a collider
        // without an activatable object leaves the pending one in place.
        if (ob == null || ob == _ignore)
        {
            return;
        }

        _object = ob;

        if (_object != null)
        {
            isCollided = true;
            timer = ActivatableObject.acceptTime;
            lastPos = _object.transform.position;

            _object.OnTriggerEntered();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        ActivatableObject ob = other.gameObject.GetComponent<ActivatableObject>();

        // Leaving the ignored object's trigger lifts the ignore, so the next entry counts.
        if (ob == _ignore)
        {
            _ignore = null;
            return;
        }

        if (ob != null)
        {
            ob.OnTriggerExited();
        }

        // Leaving any collider, activatable or not, drops the pending object.
        _object = null;
        isCollided = false;
    }

    public void ToggleExecutor(bool toggle)
    {
        executor.SetActive(toggle);
    }

    public void InitLobby(bool isOwnedByLocalUser, UserMetadata user)
    {
        _isLocalCreature = isOwnedByLocalUser;
        User = user;

        if (isOwnedByLocalUser)
        {
            // Only the local user's creature is moved to layer 7.
            gameObject.layer = 7;
        }
    }

    public void SetIgnoreObject(ActivatableObject ob)
    {
        _ignore = ob;
    }

    /// <summary>
    /// Logs the agent's path status as an error whenever a NavMeshAgent is present.
    /// </summary>
    public void CheckAgentStatus()
    {
        var agent = GetComponent<UnityEngine.AI.NavMeshAgent>();
        if (agent)
        {
            Debug.LogError(agent.pathStatus.ToString());
        }
    }
}
