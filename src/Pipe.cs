/*
 * Carries a creature along a pipe. Each line-renderer segment becomes part of a LeanTween bezier
 * path, and the creature's nav agent is off during the two-second move. On completion the agent is
 * re-enabled and warped one unit above the last point.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class Pipe : ActivatableObject
{
    public LineRenderer points;

    public override void OnActivated(WorldCreatureController controller)
    {
        base.OnActivated(controller);

        List<Vector3> pts = new List<Vector3>();
        // Each segment adds start, start, end, end, so every four-point bezier group is a straight
        // line; e.g. 3 points give 2 segments and 8 entries.
        for (int i = 0; i < points.positionCount - 1; i++)
        {
            // Points are local offsets added to the transform position, with no rotation or scale
            // applied.
            pts.Add(points.GetPosition(i) + points.transform.position);
            pts.Add(points.GetPosition(i) + points.transform.position);
            pts.Add(points.GetPosition(i + 1) + points.transform.position);
            pts.Add(points.GetPosition(i + 1) + points.transform.position);
        }

        // The agent is off so it doesn't fight the tween, and the flag marks the creature as busy
        // until completion.
        controller.GetComponent<NavMeshAgent>().enabled = false;
        controller.GetComponent<WorldCreatureController>().isUsedByWorldObject = true;

        LeanTween.move(controller.gameObject, pts.ToArray(), 2f).setOnComplete(() =>
        {
            NavMeshAgent agent = controller.GetComponent<NavMeshAgent>();
            Vector3 lastPoint = points.GetPosition(points.positionCount - 1);
            agent.enabled = true;
            // Both the destination and the warp use the last point raised one unit.
            agent.SetDestination(lastPoint + points.transform.position + new Vector3(0, 1, 0));
            agent.Warp(lastPoint + points.transform.position + new Vector3(0, 1, 0));
            controller.GetComponent<WorldCreatureController>().isUsedByWorldObject = false;
        });
    }
}
