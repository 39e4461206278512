/*
 * When Launch is called, spawns the item's effect prefab at the creature given to Setup, plus the
 * item's offset; it does nothing when no prefab is set.
 */
using UnityEngine;

public class TorvonoVfxReferenceSystem : MonoBehaviour
{
    public TorvonoVfxSystem.TorvonoVfxSequenceItem item;

    private Vector3 _position;
    private CombatCreatureController _ctrl;
    
    public void Setup(CombatCreatureController ctrl)
    {
        _ctrl = ctrl;
    }

    public void Launch()
    {
        if (item.effectPrefab == null)
            return;

        Instantiate(item.effectPrefab, _ctrl.transform.position + item.positionOffset, Quaternion.identity);
    }
}
