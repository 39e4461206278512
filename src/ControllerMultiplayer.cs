/*
 * Popup controller that adds nothing to PopupController; all behavior comes from the base class.
 */
using UnityEngine;

public class ControllerMultiplayer : PopupController
{
}
