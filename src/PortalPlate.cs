/*
 * Plate that hides its visual on enable and, when activated, opens the opponents or multiplayer
 * popup according to portalTarget, without closing other popups.
 */
using UnityEngine;

public class PortalPlate : ActivatableObject
{
	public GameObject visual;

	public string portalTarget;

    void OnEnable()
    {
		visual.gameObject.SetActive(false);
    }

	protected override HoveringController.CursorIconType GetCursorType()
	{
		return HoveringController.CursorIconType.Enter;
	}

	public override void OnActivated(WorldCreatureController controller)
	{
		base.OnActivated(controller);

		// Unknown targets do nothing.
		switch (portalTarget)
        {
			case "dungeon":
				GameManager.PopupOpen<ControllerOpponents>();
				break;

			case "multiplayer":
				GameManager.PopupOpen<ControllerMultiplayer>();
				break;
		}
	}
}
