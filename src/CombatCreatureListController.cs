/*
 * Spawns combat creature views from metadata, lays them out on a world tile and keeps their target
 * highlighting in step with combat events. Handlers are subscribed in OnEnable and removed in
 * OnDisable. Add instantiates creatures and faces them by team. Order spreads one batch in a row
 * centred on its team spawn, with an optional depth curve. Target selection highlights the
 * creatures an action may hit, and init, turn start and animation phase clear all highlights.
 * OnActionInvoked resolves the final targets for the invoker. WaitForModels holds a callback until
 * every living creature is ready.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using Torvono;
using System.Linq;
using Torvono.Combat;

public class CombatCreatureListController : MonoBehaviour
{
    public CombatCreatureController CombatCreaturePrefab;
    public Transform CombatCreatureParent;
    public List<CombatCreatureController> CombatCreatures { get => combatCreatures; }
    /// <summary>
    /// Every creature added since the last Reset, in spawn order; Add and Order create the list if
    /// it is null.
    /// </summary>
    [SerializeField]
    private List<CombatCreatureController> combatCreatures;
    public float friendlyGap = 4f;

    private void OnEnable()
    {
        CombatManager.ActionInvoked += OnActionInvoked;
        CombatManager.CombatInit += OnInit;
        CombatActionManager.OnTargetSelectionStarted += OnTargetSelectionStarted;
        CombatActionManager.OnTargetDeselected += OnTargetDeselected;
        CombatManager.TurnInputStarted += OnTurnInputStarted;
        CombatManager.AnimationPhaseStarted += OnAnimationPhaseStarted;
    }

    private void OnDisable()
    {
        CombatManager.ActionInvoked -= OnActionInvoked;
        CombatManager.CombatInit -= OnInit;
        CombatActionManager.OnTargetSelectionStarted -= OnTargetSelectionStarted;
        CombatActionManager.OnTargetDeselected -= OnTargetDeselected;
        CombatManager.TurnInputStarted -= OnTurnInputStarted;
        CombatManager.AnimationPhaseStarted -= OnAnimationPhaseStarted;
    }

    /// <summary>
    /// Combat init, turn input start and the animation phase all clear highlighting through the
    /// same deselect pass.
    /// </summary>
    private void OnInit()
    {
        OnTargetDeselected();
    }

    public void OnTurnInputStarted(string turn)
    {
        OnTargetDeselected();
    }

    public void OnAnimationPhaseStarted()
    {
        OnTargetDeselected();
    }

    /// <summary>
    /// Only empties the list; the spawned creature objects stay in the scene.
    /// </summary>
    public void Reset()
    {
        if (combatCreatures == null)
        {
            combatCreatures = new List<CombatCreatureController>();
            return;
        }

        combatCreatures.Clear();
    }

    public List<CombatCreatureController> Add(List<CreatureMetadata> creatures)
    {
        List<CombatCreatureController> newCreatures = new List<CombatCreatureController>();
        if (combatCreatures == null)
        {
            combatCreatures = new List<CombatCreatureController>();
        }

        for (int i = 0; i < creatures.Count; i++)
        {
            // Each creature is parented under CombatCreatureParent. TeamA keeps zero rotation and
            // any other team is turned 180 degrees around Y, so the sides face each other.
            CombatCreatureController combatCreature = Instantiate(CombatCreaturePrefab, CombatCreatureParent);

            Vector3 angle = CombatManager.GetCreatureById(creatures[i].id).Team == TeamType.TeamA ? Vector3.zero : new Vector3(0, 180, 0);
            combatCreature.transform.localEulerAngles = angle;
            // The index passed is the position within this call's batch, not within the whole
            // list.
            combatCreature.Init(creatures[i], i);

            combatCreatures.Add(combatCreature);
            newCreatures.Add(combatCreature);
        }

        // Only this call's creatures are returned, while combatCreatures keeps all of them.
        return newCreatures;
    }

    public void Order(List<CombatCreatureController> creatures, WorldTile tile, bool isDungeon = false, AnimationCurve positionCurve = null)
    {
        if (combatCreatures == null)
        {
            combatCreatures = new List<CombatCreatureController>();
        }

        for (int i = 0; i < creatures.Count; i++)
        {
            // At most one TeamB boss is taken out: it goes to the boss spawn and is removed from
            // the caller's own list, and break stops the loop so the shifted indices are never
            // read.
            if (creatures[i].MetaData.isBoss && creatures[i].GameData.Team == TeamType.TeamB)
            {
                creatures[i].transform.position = tile.positions.TeamBBossSpawn.position;
                creatures.Remove(creatures[i]);
                break;
            }
        }

        // If the boss was the only creature passed, there is no row to lay out.
        if (creatures.Count <= 0)
        {
            return;
        }

        // The row is centred on the spawn of the first remaining creature's team.
        Vector3 start = creatures[0].Data.Team == TeamType.TeamA ? tile.positions.TeamASpawn.position : tile.positions.TeamBSpawn.position;

        // With friendlyGap 4, three creatures give count 2 and gap 4, and four creatures give
        // count 4 and gap 5.
        bool isOdd = creatures.Count % 2 != 0;
        int count = (creatures.Count - 1) + (isOdd ? 0 : 1);
        float gap = isOdd ? friendlyGap : friendlyGap + 1;

        // Worked offsets from start: three creatures give x = -4, 0, 4, and four give x = -10 +
        // 2.5 = -7.5, then -2.5, 2.5, 7.5, which is symmetric.
        Vector3 pos = start - new Vector3(count * gap / 2, 0, 0) + new Vector3(isOdd ? 0 : gap / 2, 0, 0);

        for (int i = 0; i < creatures.Count; i++)
        {
            Vector3 finalPos = pos + new Vector3(gap * i, 0, 0);
            
            float z = 0;
            //if we only have 1 creature, its in the middle
            if (creatures.Count == 1)
            {
                z = 0.5f;
            }
            else //otherwise we should find its relative position to draw our curve
            {
                // t runs from 0 for the first creature to 1 for the last; three creatures give 0,
                // 0.5 and 1. Without a curve, z stays 0.
                float t = (1f / (creatures.Count - 1)) * i;
                //we need the pos positions to be relative to our start and end positions, 
                //so our curve doesnt need to move along the stage. 
                if (positionCurve != null)
                {
                    z = positionCurve.Evaluate(t);
                }
            }

            // The curve value sets depth within 0 to count * 1.5; three creatures allow up to 3,
            // so a value of 0.5 adds 1.5. A single creature has count 0, so it gets no depth
            // offset.
            finalPos.z += Mathf.Lerp(0, (count) * 1.5f, z);
            creatures[i].transform.position = finalPos;

            // Stores the vector from the creature's final position back to its team spawn.
            creatures[i].OffsetPosition = start - finalPos;
        }
    }

    /// <summary>
    /// Linear search by metadata id that returns the first match, or null if there is none.
    /// </summary>
    public CombatCreatureController GetCombatCreatureById(string id)
    {
        for (int i = 0; i < combatCreatures.Count; i++)
        {
            if (combatCreatures[i].MetaData.id == id)
            {
                return combatCreatures[i];
            }
        }

        return null;
    }

    public void OnTargetSelectionStarted(ContractUserActionInput input)
    {
        // The invoker's ability comes from its metadata; it is read only in the non-basic branch.
        CreatureGameData invoker = CombatManager.GetCreatureById(input.invokerId);
        CombatAction ability = invoker.Metadata.AbilityData;

        List<CombatCreatureController> selectableTargets = new List<CombatCreatureController>();

        //basic attacks dont have an action with isbasic defined so lets just manually deal with strings here
        string actionId = (input.actionId);

        // Basic attacks, with id "direct_attack" or empty, may pick any living enemy that is not
        // stealthed.
        if (actionId == "direct_attack" || actionId == "")
        {
            selectableTargets = CombatCreatures.FindAll
            (
                find => find.Data.Team == SandboxLogic.OppositeTeam(invoker.Team)
                && find.Data.IsAlive
                && !find.Data.HasEffect(EffectType.Stealth)
            );
        }
        else
        {
            // Target picks living, non-stealthed creatures of the chosen team. Self picks only the
            // invoker. All picks every living creature of the team, stealthed ones included. Any
            // other type selects nothing.
            switch (ability.TargetType)
            {
                case TargetType.Target:

                    TeamType target = (ability.TargetTeam == TeamType.Friends) ? invoker.Team : SandboxLogic.OppositeTeam(invoker.Team);

                    selectableTargets = CombatCreatures.FindAll
                    (
                        find => find.Data.Team == target 
                        && find.Data.IsAlive
                        && !find.Data.HasEffect(EffectType.Stealth)
                    ); 
                    break;

                case TargetType.Self:
                    selectableTargets = CombatCreatures.FindAll(find => find.Data.Id == input.invokerId);
                    break;

                case TargetType.All:
                    TeamType team = (ability.TargetTeam == TeamType.Friends) ? invoker.Team : SandboxLogic.OppositeTeam(invoker.Team);

                    selectableTargets = CombatCreatures.FindAll
                    (
                        find => find.Data.Team == team 
                        && find.Data.IsAlive
                    );
                    break;

                default:
                    selectableTargets = new List<CombatCreatureController>();
                    break;
            }
        }

        // All creatures are deselected first, so highlights from an earlier selection don't
        // linger.
        for (int i = 0; i < CombatCreatures.Count; i++)
        {
            CombatCreatures[i].Deselect();
        }

        for (int i = 0; i < selectableTargets.Count; i++)
        {
            selectableTargets[i].Select(invoker);
        }
    }

    public void OnTargetDeselected()
    {
        for (int i = 0; i < CombatCreatures.Count; i++)
        {
            // Null entries from destroyed controllers are skipped.
            if (CombatCreatures[i] != null) { CombatCreatures[i].Deselect(); }
        }
    }

    private void OnActionInvoked(CombatManager.ActionPassData action)
    {
        // Unlike selection, the resolved targets here are not filtered by alive or stealth status.
        CombatCreatureController invoker = GetCombatCreatureById(action.inputData.invokerId);
        List<CombatCreatureController> targets = null;

        switch (action.combatActions.TargetType)
        {
            case TargetType.All:
                TeamType allTarget = (action.combatActions.TargetTeam == TeamType.Friends) ? invoker.Data.Team : SandboxLogic.OppositeTeam(invoker.Data.Team);
                targets = CombatCreatures.FindAll(find => find.Data.Team == allTarget);
            break;

            case TargetType.Self:
                targets = CombatCreatures.FindAll(find => find.Data.Id == invoker.Data.Id);
            break;

            case TargetType.Target:
                TeamType target = (action.combatActions.TargetTeam == TeamType.Friends) ? invoker.Data.Team : SandboxLogic.OppositeTeam(invoker.Data.Team);
                // A single-target action narrows the chosen team down to the creature with the
                // input's targetId.
                targets = CombatCreatures.FindAll(find => find.Data.Team == target && find.Data.Id == action.inputData.targetId);
            break;

            default:
                targets = new List<CombatCreatureController>();
            break;
        }

        invoker.OnActionInvokedForInvoker(action, targets);
    }

    /// <summary>
    /// Polls every frame, skipping null and dead creatures; the callback runs once all living
    /// creatures report ready, or at once if there are none.
    /// </summary>
    public IEnumerator WaitForModels(Action callback)
    {
        yield return new WaitUntil(() 
            => 
            {
                for (int i = 0; i < CombatCreatures.Count; i++)
                {
                    if (CombatCreatures[i] == null)
                    {
                        continue;
                    }

                    if (!CombatCreatures[i].Data.IsAlive)
                    {
                        continue;
                    }

                    if (!CombatCreatures[i].CreatureIsReady)
                    {
                        return false;
                    }
                }
                return true;
            }
        );

        callback.Invoke();
    }
}
