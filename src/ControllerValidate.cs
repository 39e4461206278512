/*
 * Confirmation popup. Initialize fills the view's texts and options, stores one callback per
 * button and returns the controller so calls can be chained. OnPositive and OnNegative run their
 * callback if one is set, then go back unless keepPopup was requested. OnClose drops both
 * callbacks so they cannot fire once the popup has closed.
 */
using System;
using UnityEngine;

public class ControllerValidate : PopupController
{
    private Action _callbackNegative;
    private Action _callbackPositive;
    /// <summary>
    /// When true the buttons leave the popup open, so the same button can run its callback again.
    /// </summary>
    private bool _keepPopup;

    public ViewValidate ValidateView => view.As<ViewValidate>();

    public ControllerValidate Initialize(string validate_title, string validate_descr, string positive_btn_text, string negative_btn_text, System.Action callbackNegative, System.Action callbackPositive,bool keepPopup = false, bool disableCloseButton = false, bool useGraphics = true)
    {
        ValidateView.Initialize(validate_title, validate_descr, positive_btn_text, negative_btn_text, disableCloseButton,useGraphics);
        _keepPopup = keepPopup;
        _callbackNegative = callbackNegative;
        _callbackPositive = callbackPositive;
        return this;
    }

    public override void OnClose()
    {
        base.OnClose();
        _callbackNegative = null;
        _callbackPositive = null;
    }

    public void OnPositive()
    {
        if (_callbackPositive != null)
        {
            _callbackPositive();
        }
        if (!_keepPopup)
        {
            // The callback runs before going back, so it executes while this popup is still the
            // open one.
            OnBack();
        }
    }
    public void OnNegative()
    {
        if (_callbackNegative != null)
        {
            _callbackNegative();
        }
        if (!_keepPopup)
        {
            OnBack();
        }
    }
}
