/*
 * On activation, scrubs the gate animator's "Open" clip forward over one second by tween, then
 * posts a localized warning message a second later. Leaving the trigger cancels this object's
 * tweens and scrubs the clip back closed.
 */
using UnityEngine;

public class GateOpener : ActivatableObject
{
    public Animator Gate;
    
    public override void OnActivated(WorldCreatureController controller)
    {
        base.OnActivated(controller);

        Gate.speed = 1;
        Gate.speed = 0;
        Gate.SetTrigger("Open");
        Gate.speed = 0;
        
        // With speed at zero, the clip only advances through OnUpdated setting its normalized
        // time.
        LeanTween.value(gameObject, OnUpdated, 0, 1, 1);
        LeanTween.delayedCall(1, (o) =>
        {
            GameManager.AddSystemMessage(GameManager.Localization.GetLocalizedValue("cant_enter_dungeon"),
                SystemMessages.MessageType.warning);
        });
    }

    private void OnUpdated(float val)
    {
        Gate.Play("Open", 0, val);
    }

    public override void OnTriggerExited()
    {
        base.OnTriggerExited();
        
        Gate.speed = 0;
        LeanTween.cancel(gameObject);
        // Closing always runs from normalized time 1 down to 0 over one second.
        LeanTween.value(gameObject, OnUpdated, 1, 0, 1);
        
    }
    
    public override void OnTriggerEntered()
    {
        base.OnTriggerEntered();


    }
}
