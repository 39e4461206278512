/// <summary>
/// Base for clickable world objects. OnInteract toggles whether the creature is affected by this
/// object, and only for carts, by calling AddAffect or RemoveAffect, which subclasses extend.
/// Long-range interaction does nothing by default.
/// </summary>
public class InteractableObject : WorldObject
{
    public bool IsAlwaysInRange = false;

    /// <summary>
    /// Only Cart instances take the ride toggle; every other object ignores the base interaction.
    /// </summary>
    public bool isAffectable => this is Cart;

    public virtual void OnInteract(WorldCreatureController controller)
    {
        if (isAffectable)
        {
            if (controller == null) return;

            // Interacting again with the object the creature is already affected by releases it.
            if (controller.AffectedBy == this)
                RemoveAffect(controller);
            else
                AddAffect(controller);
        }
    }

    public virtual void OnInteractLongRange(WorldCreatureController controller)
    {
        
    }

    public virtual void RemoveAffect(WorldCreatureController controller)
    {
        controller.SetAffectObj(null);
    }

    public virtual void AddAffect(WorldCreatureController target)
    {
        target.SetAffectObj(this);
    }
}
