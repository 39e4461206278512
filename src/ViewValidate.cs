using UnityEngine.UI;
using UnityEngine;
using TMPro;

/// <summary>
/// A confirm dialog. The answer goes to the ControllerValidate that owns this view.
/// </summary>
public class ViewValidate : PopupView
{
    public UIButton closeButton;

    public TMP_Text validationTitle;
    public TMP_Text validationText;
    public TMP_Text positiveText;
    public TMP_Text negativeText;

    public Image graphics;

    /// <summary>
    /// The arguments are set as text directly, so callers pass already-localized strings despite
    /// the "_key" names.
    /// </summary>
    public void Initialize(string validate_title_key, string validate_key, string positive_key, string negative_key, bool disableCloseButton = false, bool useGraphics = true)
    {
        validationTitle.SetText(validate_title_key);
        validationText.SetText(validate_key);
        positiveText.SetText(positive_key);
        negativeText.SetText(negative_key);
        closeButton.gameObject.SetActive(!disableCloseButton);

        graphics.gameObject.SetActive(useGraphics);
    }

    public void OnPositive()
    {
        controller.As<ControllerValidate>().OnPositive();
    }

    public void OnNegative()
    {
        controller.As<ControllerValidate>().OnNegative();
    }
}
