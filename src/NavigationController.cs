using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

/// <summary>
/// The player's hand in the lobby: the local creature it moves, the camera that follows it, what
/// the pointer hovers and what a world click walks to or interacts with.
/// </summary>
public class NavigationController : MonoBehaviour
{
    public static UnityEvent<string> ActiveWorldCreatureChanged = new UnityEvent<string>();

    public MainViewCameraController cameraController;
    public float interactionRange = 4f;
    public float rayDistance = 200f;

    public WorldCreatureController Controller { get; private set; }

    private RaycastHit[] _hits = new RaycastHit[0];
    private HoveringController hoveringController;

    private void Awake()
    {
        hoveringController = GetComponent<HoveringController>();
    }

    private void OnEnable()
    {
        GlobalInputManager.WorldClick += OnWorldClick;
        InputHandler.torvonoActions.TorvonoActionMap.CartBooster.performed += OnCartBooster;
    }

    private void OnDisable()
    {
        GlobalInputManager.WorldClick -= OnWorldClick;
        InputHandler.torvonoActions.TorvonoActionMap.CartBooster.performed -= OnCartBooster;
    }

    /// <summary>
    /// Takes control of the local player's creature and points the camera at it.
    /// </summary>
    public void SetController(WorldCreatureController controller)
    {
        Controller = controller;
        cameraController.AssignTarget(controller.transform);
        cameraController.ForceTargetPosition();
    }

    private void Update()
    {
        if (Controller == null)
        {
            return;
        }

        Camera cam = MainManager.Instance.MainCamera;
        int results = Raycast(cam);
        hoveringController.RayHoveringUpdate(_hits, cam, results);
    }

    private int Raycast(Camera cam)
    {
        Ray ray = cam.ScreenPointToRay(GlobalInputManager.GetScreenPosition());
        _hits = Physics.RaycastAll(ray, rayDistance);
        return _hits.Length;
    }

    public bool IsInInteractionRange(WorldObject obj)
    {
        if (Controller == null || obj == null)
        {
            return false;
        }

        if (obj is InteractableObject interactable && interactable.IsAlwaysInRange)
        {
            return true;
        }

        return Vector3.Distance(Controller.transform.position, obj.transform.position) <= interactionRange;
    }

    /// <summary>
    /// The nearest hit decides: an interactable object is used, anything else is walked to.
    /// </summary>
    private void OnWorldClick(InputAction.CallbackContext context)
    {
        if (Controller == null || GameManager.CommonUI.Popups.AnyPopupIsOpen)
        {
            return;
        }

        Camera cam = MainManager.Instance.MainCamera;
        int results = Raycast(cam);

        if (results == 0)
        {
            return;
        }

        Vector3 eye = cam.transform.position;
        RaycastHit nearest = _hits[0];

        for (int i = 1; i < results; i++)
        {
            if (Vector3.Distance(_hits[i].point, eye) < Vector3.Distance(nearest.point, eye))
            {
                nearest = _hits[i];
            }
        }

        InteractableObject interactable = nearest.transform.GetComponent<InteractableObject>();

        if (interactable != null)
        {
            if (IsInInteractionRange(interactable))
            {
                interactable.OnInteract(Controller);
            }
            else
            {
                interactable.OnInteractLongRange(Controller);
            }

            return;
        }

        if (Controller.AffectedBy != null)
        {
            return;
        }

        Controller.navMeshBehaviour.PerformWalk(Controller, nearest.point);
        GameManager.Connection.SendPosition(nearest.point);
    }

    private void OnCartBooster(InputAction.CallbackContext context)
    {
        if (Controller != null && Controller.AffectedBy is Cart cart)
        {
            cart.Boost();
        }
    }

    /// <summary>
    /// Makes the given creature the player's lobby creature: saved, told to the server, and shown
    /// in the world in place of the previous one.
    /// </summary>
    public void SelectActiveTorvono(string creatureId)
    {
        CreatureMetadata creature = GameManager.Data.GetCreatureById(creatureId);

        if (creature == null)
        {
            return;
        }

        GameManager.Data.selectedCreature = creatureId;
        GameManager.Data.userMeta.creature = creature;
        SaveManager.Save(GameManager.Data);

        GameManager.Connection.ChangeActiveCreature(creatureId);
        GameManager.RoomManager.RespawnCreature(GameManager.Data.userMeta);

        ActiveWorldCreatureChanged.Invoke(creatureId);
    }
}
