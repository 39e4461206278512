using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Clickable button with a title. A button made non-interactable is dimmed and, when clicked,
/// shows the reason it was given instead of raising onClick.
/// </summary>
public class UIButton : MonoBehaviour, IPointerClickHandler
{
    public TMP_Text Title;
    public CanvasGroup canvasGroup;
    public UnityEvent onClick = new UnityEvent();

    private bool _interactable = true;
    private string _disabledReason;

    /// <summary>
    /// value is the alpha the button shows while not interactable; text is the reason shown when
    /// it is clicked in that state.
    /// </summary>
    public void SetInteractionState(bool interactable, float value = 0.5f, string text = null)
    {
        _interactable = interactable;
        _disabledReason = text;
        canvasGroup.alpha = interactable ? 1f : value;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!_interactable)
        {
            if (!string.IsNullOrEmpty(_disabledReason))
            {
                GameManager.CommonUI.GetTooltip<UIBasicInfoTooltip>().Initialize(_disabledReason).Open();
            }
            return;
        }

        onClick.Invoke();
    }
}
