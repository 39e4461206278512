/*
 * Turns each frame's raycast hits into hover enter and exit calls on WorldObjects and into the
 * matching cursor icon. The caller supplies a hit buffer and the count of valid hits, and the hit
 * nearest the camera wins. Interaction range, from the NavigationController on the same object,
 * decides whether Cart and Portal cursors use the main or the alternative texture. SetCursorIcon
 * remembers the last type and visibility, so the cursor texture is replaced only when one of them
 * changes.
 */
using UnityEngine;

[RequireComponent(typeof(NavigationController))]
public class HoveringController : MonoBehaviour
{
    public enum CursorIconType
    {
        Unset, Default, Speak, Enter, 
    }

    NavigationController navigation;

    private void Awake()
    {
        navigation = GetComponent<NavigationController>();
    }

    WorldObject _lastHoverObj;

    public void RayHoveringUpdate(RaycastHit[] hits, Camera cam, int results)
    {
        Transform target = null;
        float distance = -1;
        int index = 0;

        // Only the first `results` buffer entries count; distance -1 means nothing has been found
        // yet, and afterwards the smallest distance to the camera is kept.
        foreach (RaycastHit hit in hits)
        {
            if (index < results)
            {
                index++;

                float hitDistance = Vector3.Distance(hit.point, cam.transform.position);

                if (distance.Equals(-1f) || distance > hitDistance)
                {                    
                    target = hit.transform;
                    distance = hitDistance;
                }  
            }
        }

        WorldObject obj = null;

        if (target != null) {if (target.transform != null) { obj = target.transform.GetComponent<WorldObject>(); } }

        // Without a WorldObject on the hit, inRange is false.
        bool inRange = obj != null ? navigation.IsInInteractionRange(obj) : false;

        if (target == null)
        {
            if (_lastHoverObj != null)
            {
                // With nothing hit, the previously hovered object gets its exit call with inRange
                // false.
                _lastHoverObj.OnHoverExit(inRange); _lastHoverObj = null;
            }

            SetCursorIcon(CursorIconType.Default);
        }
        else
        {

            // When the pointer moves between objects, the old one exits before the new one enters,
            // so at most one object is hovered.
            if (_lastHoverObj != null && _lastHoverObj != obj)
            {
                _lastHoverObj.OnHoverExit(inRange); _lastHoverObj = null;
            }

            if (obj != null && _lastHoverObj != obj)
            {
                obj.OnHoverEnter(inRange); _lastHoverObj = obj;
            }


            if (obj != null)
            {

                // For Cart and Portal the cursor's visible flag carries the range state, and
                // IsAlwaysInRange forces it to true.
                if (obj is Cart || obj is Portal)
                {
                    var interactable = (obj as InteractableObject);

                    if (interactable != null && interactable.IsAlwaysInRange)
                    {
                        inRange = true;
                    }

                    SetCursorIcon(obj.CursorType, inRange);
                }
                else
                {
                    // Other objects always use the main texture of their cursor type.
                    SetCursorIcon(obj.CursorType);
                }
            }
            else
            {
                SetCursorIcon(CursorIconType.Default);
            }
        }
    }

    /// <summary>
    /// Together with _lastVisibleState, this cached type lets repeated calls skip Cursor.SetCursor.
    /// </summary>
    CursorIconType _currentCursor;

    bool _lastVisibleState;

    /// <summary>
    /// The texture entry is looked up by the enum name. The hotspot is the offset taken as a
    /// fraction of the texture size, so (0.5, 0.5) on a 32x32 texture gives (16, 16).
    /// </summary>
    private void SetCursorIcon(CursorIconType type, bool visible = true)
    {
        if (_currentCursor != type || _lastVisibleState != visible)
        {
            SpritesDatabase.IdToTexture tuple = Database.Sprites.cursorTextures.GetTextureById(type.ToString(), visible);

            Texture2D toApply = visible ? tuple.texture : tuple.alternative;

            Cursor.SetCursor(toApply, new Vector2(tuple.offset.x * toApply.width, tuple.offset.y * toApply.height), CursorMode.Auto);
            _currentCursor = type;
            _lastVisibleState = visible;
        }
    }
}
