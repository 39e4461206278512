/*
 * Paired teleport that, when activated, sends the creature's nav agent to one unit above the other
 * side's spawn point.
 */
using UnityEngine;
using UnityEngine.AI;

public class Teleport : ActivatableObject
{
	public Teleport otherSide;
	public GameObject spawnPoint;

	public override void OnActivated(WorldCreatureController controller)
	{
		base.OnActivated(controller);

		// The paired pad is marked as ignored before the creature lands on it.
		controller.SetIgnoreObject(otherSide);

		var agent = controller.GetComponent<NavMeshAgent>();

		agent.SetDestination(otherSide.spawnPoint.transform.position + new Vector3(0,1,0));
		agent.Warp(otherSide.spawnPoint.transform.position + new Vector3(0, 1, 0));
	}
}
