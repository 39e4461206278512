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
        for (int i = 0; i < points.positionCount - 1; i++)
        {
            pts.Add(points.GetPosition(i) + points.transform.position);
            pts.Add(points.GetPosition(i) + points.transform.position);
            pts.Add(points.GetPosition(i + 1) + points.transform.position);
            pts.Add(points.GetPosition(i + 1) + points.transform.position);
        }

        WorldCreatureController wcc = controller;
        wcc.GetComponent<NavMeshAgent>().enabled = false;
        wcc.GetComponent<WorldCreatureController>().isUsedByWorldObject = true;

        LeanTween.move(wcc.gameObject, pts.ToArray(), 2f).setOnComplete(() =>
        {
            NavMeshAgent agent = wcc.GetComponent<NavMeshAgent>();
            Vector3 lastPoint = points.GetPosition(points.positionCount - 1);
            agent.enabled = true;
            agent.SetDestination(lastPoint + points.transform.position + new Vector3(0, 1, 0));
            agent.Warp(lastPoint + points.transform.position + new Vector3(0, 1, 0));
            wcc.GetComponent<WorldCreatureController>().isUsedByWorldObject = false;
        });
    }
}
