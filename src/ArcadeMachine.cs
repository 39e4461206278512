/*
 * Arcade cabinet that shows the speak cursor and opens the arcade popup on both normal and
 * long-range interaction.
 */
using UnityEngine;

public class ArcadeMachine : InteractableObject
{
    protected override HoveringController.CursorIconType GetCursorType()
    {
        return HoveringController.CursorIconType.Speak;
    }
    
    public override void OnInteract(WorldCreatureController controller)
    {
        // The base call does nothing here, because only carts are affectable.
        base.OnInteract(controller);            
        GameManager.PopupOpen<ControllerArcadeMachine>();
    }
    
    public override void OnInteractLongRange(WorldCreatureController controller)
    {
        base.OnInteractLongRange(controller);           
        GameManager.PopupOpen<ControllerArcadeMachine>();
    }
}
