/*
 * Popup controller that adds nothing to PopupController's behaviour.
 */
using UnityEngine;
using static ConnectionManager;

public class UIControllerTeamInventory : PopupController
{

}
