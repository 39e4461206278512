/*
 * A base tooltip that places its content rectangle at a screen position, shows the shared close
 * button when asked, and tracks an open flag that OnClose clears; Close hands off to UICommon's
 * CloseLastTooltip.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class UITooltip : MonoBehaviour
{
    protected RectTransform content;
    private bool _isOpen = false;
    public bool IsOpen => _isOpen;

    private void Awake()
    {
        // A basic info tooltip positions its first child; every other tooltip positions itself.
        if (this is UIBasicInfoTooltip uiBasicInfoTooltip)
        {
            content = transform.GetChild(0).GetComponent<RectTransform>();
        }
        else
        {
            content = GetComponent<RectTransform>();
        }
    }

    public virtual void Open()
    {
        this.Open(GlobalInputManager.GetScreenPosition());
    }
    
    public virtual void Open(Vector3 customPosition, bool hasCloseButton = true, bool centerPivot = false)
    {
        _isOpen = true;
        var parentRect = UICommon.Instance.transform.GetChild(0).GetComponent<RectTransform>();
        gameObject.SetActive(true);
        content.anchorMin = Vector2.zero;
        content.anchorMax = Vector2.zero;
        // Dividing by the canvas scale turns screen units into canvas units. The pivot is then set
        // to the relative position, so a point at (800, 200) in a 1600×900 rect gives a pivot of
        // (0.5, 0.22), and near the right edge the content extends to the left.
        var value = customPosition / parentRect.localScale.x;
        if (centerPivot)
            content.pivot = new Vector2(0.5f, 0.5f);
        else
            content.pivot = value / parentRect.rect.size;
        content.anchoredPosition = value;
        if (hasCloseButton)
        {
            UICommon.Instance.TooltipCloseButton.gameObject.SetActive(true);
        }

        // Moving to the last sibling draws the tooltip above the other tooltips.
        transform.SetAsLastSibling();
    }

    public virtual void OnClose()
    {
        _isOpen = false;
    }

    public virtual void Close()
    {
        UICommon.Instance.CloseLastTooltip();
    }
}
