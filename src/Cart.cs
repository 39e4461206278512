/*
 * Rideable cart. The inherited OnInteract toggles the ride by calling AddAffect or RemoveAffect.
 * Riding parents the creature to the seat, turns off its navmesh movement and enables the cart
 * booster input; leaving undoes each step. Boost forwards to the path follower.
 */
using PathCreation.Examples;
using UnityEngine;

public class Cart : InteractableObject
{
    public Transform creaturePosition;
    public PathFollower pathFollower;

    public override void OnHoverEnter(bool isInRange)
    {
        base.OnHoverEnter(isInRange);
    }

    public override void OnHoverExit(bool isInRange)
    {
        base.OnHoverExit(isInRange);
    }

    protected override HoveringController.CursorIconType GetCursorType()
    {
        return HoveringController.CursorIconType.Enter;
    }

    public override void RemoveAffect(WorldCreatureController controller)
    {
        base.RemoveAffect(controller);

        // Keeps the world position when unparenting, so the creature stays where the cart left it.
        controller.transform.SetParent(null, true);

        controller.SetAffectObj(null);
        // The agent is re-enabled before its behaviour so navmesh movement can resume.
        controller.navMeshBehaviour.Agent.enabled = true;
        controller.navMeshBehaviour.enabled = true;
        InputHandler.torvonoActions.TorvonoActionMap.CartBooster.Disable();
    }

    public override void AddAffect(WorldCreatureController target)
    {
        base.AddAffect(target);

        target.transform.SetParent(creaturePosition);
        target.transform.localPosition = Vector3.zero;
        // Navmesh movement is switched off while seated; the agent would otherwise keep steering
        // the transform away from the parented seat.
        target.navMeshBehaviour.Agent.enabled = false;
        target.navMeshBehaviour.enabled = false;
        InputHandler.torvonoActions.TorvonoActionMap.CartBooster.Enable();
    }

    public void Boost()
    {
        pathFollower.Boost();
    }
}
