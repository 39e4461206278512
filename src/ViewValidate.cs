/*
 * Confirmation popup that fills its title, description and button labels and can hide the close
 * button or the graphic. Positive and negative clicks go to its ControllerValidate.
 */
using UnityEngine.UI;
using UnityEngine;
using TMPro;

public class ViewValidate : PopupView
{
    public UIButton closeButton;

    public TMP_Text validationTitle;
    public TMP_Text validationText;
    public TMP_Text positiveText;
    public TMP_Text negativeText;

    public Image graphics;

    /// <summary>
    /// The arguments are set as text directly, so callers pass already-localized strings.
    /// </summary>
    public void Initialize(string validate_title, string validate_descr, string positive_btn_text, string negative_btn_text, bool disableCloseButton = false, bool useGraphics = true)
    {
        validationTitle.SetText(validate_title);
        validationText.SetText(validate_descr);
        positiveText.SetText(positive_btn_text);
        negativeText.SetText(negative_btn_text);
        // disableCloseButton true hides the close button, so the popup can only be answered with
        // the two choices.
        closeButton.gameObject.SetActive(!disableCloseButton);

        graphics.gameObject.SetActive(useGraphics);
    }

    public void OnPositive()
    {
        // Forwards the click to the popup's controller, read as a ControllerValidate.
        controller.As<ControllerValidate>().OnPositive();
    }

    public void OnNegative()
    {
        controller.As<ControllerValidate>().OnNegative();
    }
}
