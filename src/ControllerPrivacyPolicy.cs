/*
 * Popup controller that hands the acceptance callback to its privacy policy view.
 */
using System;
using UnityEngine;

public class ControllerPrivacyPolicy : PopupController
{
    public void Initialize(Action accepted)
    {
        (view as ViewPrivacyPolicy).Initialize(accepted);
    }

   
}
