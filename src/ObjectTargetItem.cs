using UnityEngine;

/// <summary>
/// A place on screen or in the world that flying rewards can be sent to, found by its id. A
/// dynamic target is listed only while enabled; otherwise from its first frame until destroyed.
/// </summary>
public class ObjectTargetItem : MonoBehaviour
{
    public bool DynamicRegister = true;
    public string Id;
    public JobTargetCamera targetCamera;

    private bool _started;

    private void Start()
    {
        _started = true;
        ObjectTargetRegistry.Instance.Register(this);
    }

    private void OnEnable()
    {
        if (_started && DynamicRegister)
        {
            ObjectTargetRegistry.Instance.Register(this);
        }
    }

    private void OnDisable()
    {
        if (DynamicRegister)
        {
            ObjectTargetRegistry.Instance.Unregister(this);
        }
    }

    private void OnDestroy()
    {
        ObjectTargetRegistry.Instance.Unregister(this);
    }
}
