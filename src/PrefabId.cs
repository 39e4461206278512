/*
 * Carries a runtime-assigned id and returns its object to the pool when its particles stop.
 */
using UnityEngine;

public class PrefabId : MonoBehaviour
{
    public string Id => prefabId;
    private string prefabId;

    public void AsignId(string id) => this.prefabId = id;

    public void OnParticleSystemStopped()
    {
        Pooling.ReturnObject(gameObject);
    }
}
