/*
 * Maps ids to target items through one shared instance; items register from Start or OnEnable and
 * unregister on disable or destroy, and lookups return null for unknown ids.
 */
using System.Collections.Generic;

/// <summary>
/// The registered ObjectTargetItems by id; the latest registration of an id wins.
/// </summary>
public class ObjectTargetRegistry
{
    public static ObjectTargetRegistry Instance { get; } = new ObjectTargetRegistry();

    private readonly Dictionary<string, ObjectTargetItem> _targets = new Dictionary<string, ObjectTargetItem>();

    public void Register(ObjectTargetItem item)
    {
        if (string.IsNullOrEmpty(item.Id))
        {
            return;
        }

        _targets[item.Id] = item;
    }

    public void Unregister(ObjectTargetItem item)
    {
        // Only the item currently held under the id is removed, so a stale item leaving cannot
        // drop a newer registration.
        if (item.Id != null && _targets.TryGetValue(item.Id, out ObjectTargetItem known) && known == item)
        {
            _targets.Remove(item.Id);
        }
    }

    public ObjectTargetItem GetTargetObjectById(string id)
    {
        if (_targets.TryGetValue(id, out ObjectTargetItem item) && item != null)
        {
            return item;
        }

        return null;
    }
}
