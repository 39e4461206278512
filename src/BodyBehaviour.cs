/*
 * Sets up a creature body. Init swaps up to four attribute meshes using the creature's attribute
 * data, then caches the child Animator. The trigger and bool helpers drive that Animator by
 * parameter name, so they need Init to have run first.
 */
using UnityEngine;

public class BodyBehaviour : MonoBehaviour
{
    /// <summary>
    /// One renderer per attribute index; Init changes them only when the array holds at least four
    /// entries.
    /// </summary>
    public SkinnedMeshRenderer[] attributes = new SkinnedMeshRenderer[4];
    public BodyReferences bodyReferences;
    public bool isFlying;

    private Animator _animator;
    public SkinnedMeshRenderer mainMesh;

    public Animator Animator
    {
        get { return _animator; }
        set { _animator = value; }
    }

    public void Init(CreatureMetadata data, Body body, bool[] attributesMask = null)
    {
        // With fewer than four renderers assigned, the whole loop is skipped and every mesh stays
        // unchanged.
        if (attributes.Length >= 4)
        {
            for (var i = 0; i < 4; i++)
            {
                if (data.attributes != null && data.attributes.Length > i && data.attributes[i] != null)
                {
                    var attr = data.attributes[i];
                    if(attr != null)
                    {
                        // Position of the attribute's stat in the available stats list, e.g. a
                        // stat at position 2 gives index 2; a stat that isn't found keeps 0 and so
                        // uses the first mesh variant.
                        int index = 0;
                        for(int j = 0; j < Database.Characters.availableStats.Count; ++j)
                        {
                            if (Database.Characters.availableStats[j] == data.attributes[i].stat)
                            {
                                index = j;
                                break;
                            }
                        }

                        // A null mask shows all four attributes; a false entry keeps that slot's
                        // current mesh.
                        if (attributesMask == null || attributesMask[i])
                        {
                            attributes[i].sharedMesh = body.GetAttributeMesh(i, index, attr.rarity);
                        } // Otherwise, don't show the equipment
                    }
                }
            }
        }

        // Searched after the meshes, and inactive children are included.
        Animator = this.GetComponentInChildren<Animator>(true);
    }

    public void TriggerAnimation(AnimationType type)
    {
        // The enum member's name is the trigger parameter, e.g. AnimationType.Attack sets trigger
        // "Attack".
        Animator.SetTrigger(type.ToString());
    }

    public void TriggerAnimation(string unformattedAnimation)
    {
        // Only "attack" and "ability" map to triggers; any other string is ignored.
        switch (unformattedAnimation)
        {
            case "attack":
                TriggerAnimation(AnimationType.Attack);
                break;

            case "ability":
                TriggerAnimation(AnimationType.Ability);
                break;
        }
    }

    public void SetAnimationState(string name, bool state)
    {
        Animator.SetBool(name, state);
    }

    public enum AnimationType
    {
        Idle,
        Move,
        Attack,
        Hurt,
        Ability,
        Die
    }
}
