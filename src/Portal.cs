/*
 * Portal that closes all popups and opens the dungeon select or multiplayer popup on normal or
 * long-range interaction, chosen by portalTarget. When increaseParticleSpeed is set, hover enter
 * stores each particle system's simulation speed and doubles it, and hover exit puts the stored
 * values back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class Portal : InteractableObject
{
    public string portalTarget;
    public bool increaseParticleSpeed;
    public List<ParticleSystem> items;
    public Light PointLightPortal;
    public List<GameObject> visuals;

    /// <summary>
    /// Speeds saved at hover enter, indexed the same as items.
    /// </summary>
    float[] originalSpeeed;

    private bool isModified = false;

    public override void OnHoverEnter(bool isInRange)
    {
        base.OnHoverEnter(isInRange);
        if (!increaseParticleSpeed)
            return;

        isModified = true;
        // Allocated again on every hover enter, so it matches the current item count.
        originalSpeeed = new float[items.Count];
        for (int i = 0; i < items.Count; i++)
        {
            ParticleSystem.MainModule main = items[i].main;
            originalSpeeed[i] = main.simulationSpeed;
            // E.g. a speed of 1.5 becomes 3.0 while hovered.
            main.simulationSpeed = originalSpeeed[i] * 2.0f;
        }
    }

    protected override HoveringController.CursorIconType GetCursorType()
    {
        return HoveringController.CursorIconType.Speak;
    }

    public override void OnHoverExit(bool isInRange)
    {
        base.OnHoverExit(isInRange);

        if (!increaseParticleSpeed)
            return;

        // Prevents restoring before any hover enter has saved speeds.
        if (!isModified)
            return;

        for (int i = 0; i < items.Count; i++)
        {
            ParticleSystem.MainModule main = items[i].main;
            main.simulationSpeed = originalSpeeed[i];
        }
    }

    public override void OnInteract(WorldCreatureController controller)
    {
        // The base call does nothing here, because portals are not carts.
        base.OnInteract(controller);

        // Any portalTarget other than these two opens nothing.
        switch (portalTarget)
        {
            case "dungeon":
                GameManager.PopupCloseAll();
                GameManager.PopupOpen<ControllerDungeonSelect>();
                break;

            case "multiplayer":
                GameManager.PopupCloseAll();
                GameManager.PopupOpen<ControllerMultiplayer>();
                break;
        }
    }

    public override void OnInteractLongRange(WorldCreatureController controller)
    {
        base.OnInteractLongRange(controller);

        switch (portalTarget)
        {
            case "dungeon":
                GameManager.PopupCloseAll();
                GameManager.PopupOpen<ControllerDungeonSelect>();
                break;

            case "multiplayer":
                GameManager.PopupCloseAll();
                GameManager.PopupOpen<ControllerMultiplayer>();
                break;
        }
    }
}
