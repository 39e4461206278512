/*
 * Root for hoverable world objects: CursorType forwards to the overridable GetCursorType, which
 * gives the default cursor unless overridden. The hover enter and exit hooks are empty by default
 * and receive whether the object is in range.
 */
using UnityEngine;

public class WorldObject : MonoBehaviour
{
    public HoveringController.CursorIconType CursorType
    {
        get
        {
            return GetCursorType();
        }
    }

    protected virtual HoveringController.CursorIconType GetCursorType()
    {
        return HoveringController.CursorIconType.Default;
    }

    public virtual void OnHoverEnter(bool isInRange)
    {
    }

    public virtual void OnHoverExit(bool isInRange)
    {
    }
}
