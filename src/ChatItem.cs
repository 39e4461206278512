using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Chat line that, on tap, fetches a translation once and then toggles between original and
/// translated text.
/// </summary>
public class ChatItem : MonoBehaviour, IPointerClickHandler
{
    public TMP_Text content;

    private string _time;
    private string _sender;
    private string _message;
    private string _translatedMessage;

    private bool _isBusy;
    private bool _isShowingTranslation;

    public void Init(string time, string sender, string message)
    {
        _time = time;
        _sender = sender;
        _message = message;

        _isBusy = false;
        _isShowingTranslation = false;

        _translatedMessage = string.Empty;

        content.SetText($"[{time}] {sender}: {message}");
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Ignores taps while a translation is in flight.
        if (_isBusy)
        {
            return;
        }

        if (string.IsNullOrEmpty(_translatedMessage))
        {
            Translate();
            return;
        }

        SwitchTranslation();
    }

    /// <summary>
    /// async void: an exception from the translator is not awaited by any caller, so it is caught
    /// here. The dots show while it waits.
    /// </summary>
    private async void Translate()
    {
        _isBusy = true;

        content.SetText($"[{_time}] {_sender}: ...");

        try
        {
            _translatedMessage = await AWSTranslator.Translate(_message, LocalizationManager.Language);
        }
        catch (Exception e)
        {
            // A failed translation shows the original again; the next tap tries once more.
            Debug.LogException(e);
            _isBusy = false;
            content.SetText($"[{_time}] {_sender}: {_message}");
            return;
        }

        _isBusy = false;

        SwitchTranslation();
    }

    /// <summary>
    /// Flips state before rendering, so the first call after translating shows the translation.
    /// </summary>
    private void SwitchTranslation()
    {
        _isShowingTranslation = !_isShowingTranslation;

        if (_isShowingTranslation)
        {
            content.SetText($"[{_time}] {_sender}: {_translatedMessage}");
        }
        else
        {
            content.SetText($"[{_time}] {_sender}: {_message}");
        }
    }
}
