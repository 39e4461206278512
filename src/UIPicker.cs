using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Picks one of a few options with previous/next arrows; Value is the index of the shown option.
/// </summary>
public class UIPicker : MonoBehaviour
{
    public TMP_Text label;
    /// <summary>
    /// Localization keys of the options, in order.
    /// </summary>
    public List<string> options;
    public UnityEvent onValueChanged = new UnityEvent();

    [SerializeField] private int value;

    public int Value { get => value; set { this.value = value; Refresh(); } }

    private void OnEnable()
    {
        Refresh();
    }

    public void OnNext()
    {
        value = (value + 1) % options.Count;
        Refresh();
        onValueChanged.Invoke();
    }

    public void OnPrevious()
    {
        value = (value - 1 + options.Count) % options.Count;
        Refresh();
        onValueChanged.Invoke();
    }

    private void Refresh()
    {
        label.SetText(GameManager.Localization.GetLocalizedValue(options[value]));
    }
}
