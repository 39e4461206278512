using System.Linq;
using UnityEngine;

/// <summary>
/// Base of a scene's UI root: the root canvas rect and the tooltips under it.
/// </summary>
public class UIManager : MonoBehaviour
{
    [field: SerializeField]
    public RectTransform RootRect
    {
        get; private set;
    }

    private UITooltip[] _tooltips;

    protected virtual void Start()
    {
        // Inactive tooltips are included, since a closed tooltip is a disabled object.
        _tooltips = GetComponentsInChildren<UITooltip>(true);
    }

    public T GetTooltip<T>() where T : UITooltip
    {
        if (_tooltips == null)
        {
            _tooltips = GetComponentsInChildren<UITooltip>(true);
        }

        return _tooltips.OfType<T>().FirstOrDefault();
    }
}
