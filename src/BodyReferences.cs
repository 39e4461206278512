/*
 * Holds transform anchors for abilities, hits, attacks and a selfie camera, plus a model size read
 * from the parent body's main mesh.
 */
using UnityEngine;

public class BodyReferences : MonoBehaviour
{
    [field: SerializeField] public Transform Ability1Spawn { get; private set; }

    [field: SerializeField] public Transform Ability1LookAtPoint { get; private set; }
    [field: SerializeField] public Transform OnHitPoint { get; private set; }

    [field: SerializeField] public Transform SelfieCamera { get; private set; }

    public Vector3 modelBounds;

    public Transform attackPoint;

    /// <summary>
    /// Leaves modelBounds unchanged when there is no parent BodyBehaviour or main mesh;
    /// Renderer.bounds gives the world-space box size.
    /// </summary>
    public void FindBounds()
    {
        var body = GetComponentInParent<BodyBehaviour>();

        if (body != null)
        {
            if (body.mainMesh != null)
                modelBounds = GetComponentInParent<BodyBehaviour>().mainMesh.bounds.size;
        }
    }
}
