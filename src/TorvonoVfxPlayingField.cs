/*
 * Builds the preview battlefield. Regenerate swaps the current tile for a fresh copy of the
 * selected tile prefab, sets light and camera, and destroys the previous creatures. It then
 * creates new metadata for both teams and spawns them through Add. Add puts a team B boss on the
 * boss spawn and lays out the remaining creatures in a row centred on the team spawn, shifted
 * along z by the position curve. NextTile only moves the index, so the new tile appears on the
 * next Regenerate.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class TorvonoVfxPlayingField : MonoBehaviour
{
    public Light light;
    public Camera cam;
    public GameCamera cameraGame;
    public CombatCreatureController CombatCreaturePrefab;

    public Transform CombatCreatureParent
    {
        get
        {
            return transform;
        }
    }

    private List<CombatCreatureController> combatCreatures;

    public List<WorldTile> tiles;

    public List<CreatureMetadata> FriendlyCreatures;
    public List<CreatureMetadata> TargetCreatures;

    public List<CombatCreatureController> fcombatCreatures;
    public List<CombatCreatureController> ecombatCreatures;

    public WorldTile currentTile;
    public WorldTileManager mngr;

    /// <summary>
    /// Index into tiles, advanced by NextTile.
    /// </summary>
    private int currentTileIndex;

    public LocalizationManager locale;
    public float friendlyGap = 4;

    private void Awake()
    {
        LocalizationManager.Instance = locale;
    }

    public void NextTile()
    {
        // Wraps to the first tile after the last one.
        currentTileIndex++;
        if(currentTileIndex >= tiles.Count)
        {
            currentTileIndex = 0;
        }
    }

    public void Regenerate(int teamSizeA, int teamSizeB, string preferedCreature, bool addBoss)
    {
        // The new tile takes the old tile's position, so currentTile must already be set.
        Vector3 pos = currentTile.transform.position;
        var newTile = Instantiate(tiles[currentTileIndex]);
        newTile.transform.position = pos;
        Destroy(currentTile.gameObject);
        currentTile = newTile;
        mngr.SetLight(newTile, 0, cam, light, true, true);
        mngr.SetCameraPositionInstant(newTile, cameraGame, addBoss);

  

        if (FriendlyCreatures != null)
        {
            FriendlyCreatures.Clear();
        }
        else
        {
            FriendlyCreatures = new List<CreatureMetadata>();
        }

        if (TargetCreatures != null)
        {
            TargetCreatures.Clear();
        }
        else
        {
            TargetCreatures = new List<CreatureMetadata>();
        }

        // Removes the controllers spawned by the previous Regenerate; both lists are replaced
        // below.
        for (int i = 0; i < fcombatCreatures.Count; i++)
        {
            Destroy(fcombatCreatures[i].gameObject);
        }

        for (int i = 0; i < ecombatCreatures.Count; i++)
        {
            Destroy(ecombatCreatures[i].gameObject);
        }

        // Slot 1 (slot 0 in a team of one) is the previewed creature at evolution 1; the others get
        // a random evolution from 1 to 3 (Range excludes 4).
        for (int i = 0; i < teamSizeA; i++)
        {
            CreatureMetadata.CreatureBuildSettings s = new CreatureMetadata.CreatureBuildSettings
            {
                uniqueId = Guid.NewGuid().ToString(),
            };

            if(i == Mathf.Min(1, teamSizeA - 1))
            {
                s.prefferedCreatureId = preferedCreature;
                s.prefferedEvolution = 1;
            }
            else
            {
                s.prefferedEvolution = UnityEngine.Random.Range(1, 4);
            }

            CreatureMetadata m = new CreatureMetadata(s);

            FriendlyCreatures.Add(m);
        }

        for (int i = 0; i < teamSizeB; i++)
        {
            // With addBoss, enemy slot 0 is the fixed boss id; the other enemies get random
            // evolutions 1 to 3 and dungeon mobs are allowed.
            if (addBoss && i == 0)
            {
                CreatureMetadata boss = new CreatureMetadata(new CreatureMetadata.CreatureBuildSettings
                {
                    uniqueId = Guid.NewGuid().ToString(),
                    prefferedCreatureId = "grass_worm_boss",
                    onlyDistributables = false
                });

                TargetCreatures.Add(boss);
            }
            else
            {
                CreatureMetadata m = new CreatureMetadata(new CreatureMetadata.CreatureBuildSettings
                {
                    uniqueId = Guid.NewGuid().ToString(),
                    prefferedEvolution = UnityEngine.Random.Range(1, 4),
                    includeDungeonMobs = true
                });
                TargetCreatures.Add(m);
            }
        }

        fcombatCreatures = Add(FriendlyCreatures, currentTile, TeamType.TeamA, mngr.positionCurve);
        // Add removes the boss from TargetCreatures, so afterwards that list holds only the
        // non-boss enemies.
        ecombatCreatures = Add(TargetCreatures, currentTile, TeamType.TeamB, mngr.positionCurve);
    }

    /// <summary>
    /// Spawns a controller for each metadata entry and returns them, facing 180 degrees for team B.
    /// A team B boss goes to the boss spawn; the rest are spaced along x around the team spawn.
    /// </summary>
    public List<CombatCreatureController> Add(List<CreatureMetadata> creatures, WorldTile tile, TeamType team, AnimationCurve positionCurve)
    {
        List<CombatCreatureController> CombatCreaturesToReturn = new List<CombatCreatureController>();

        if (combatCreatures == null)
            combatCreatures = new List<CombatCreatureController>();

        for (int i = 0; i < creatures.Count; i++)
        {
            // Only the first boss is placed; the break right after the removal keeps the loop from
            // reading a shifted index.
            if (creatures[i].Body.isBoss && team == TeamType.TeamB)
            {
                CombatCreatureController creature = Instantiate(CombatCreaturePrefab, CombatCreatureParent);
                creature.transform.localEulerAngles = new Vector3(0, 180, 0);
                creature.transform.position = tile.positions.TeamBBossSpawn.position;
                creature.CustomInit(creatures[i], team, cameraGame.camera);
                combatCreatures.Add(creature);
                CombatCreaturesToReturn.Add(creature);
                creatures.Remove(creatures[i]);
                break;
            }
        }

        // A team made only of the boss needs no row layout.
        if (creatures.Count <= 0)
            return CombatCreaturesToReturn;

        bool isTeamA = team == TeamType.TeamA;
        Vector3 pos = team == TeamType.TeamA ? tile.positions.TeamASpawn.position : tile.positions.TeamBSpawn.position;
        Vector3 rot = isTeamA ? Vector3.zero : new Vector3(0, 180, 0);
        // Row layout: 3 creatures (odd) give offsetCount 2 and gap friendlyGap+1 = 5, so x offsets
        // -5, 0, 5. 2 creatures give offsetCount 2 and gap 4, so -2, 2. 4 creatures give -6, -2,
        // 2, 6.
        bool odd = (creatures.Count % 2 != 0);
        int offsetCount = ((creatures.Count - 1) + (odd ? 0 : 1));
        float gap = !odd ? friendlyGap : friendlyGap + 1;
        Vector3 firstPos = pos - new Vector3(offsetCount * gap / 2, 0, 0) + new Vector3(odd ? 0 : gap / 2, 0, 0);

        for(int i = 0; i < creatures.Count; i++)
        {
            CombatCreatureController t = Instantiate(CombatCreaturePrefab, CombatCreatureParent);
            t.transform.localEulerAngles = rot;
            var npos = firstPos + new Vector3(gap * i, 0, 0);

            float normalized = 0;

            // A lone creature gets 0.5, but offsetCount is 0, so its z shift is still 0.
            if (creatures.Count == 1)
            {
                normalized = 0.5f;
            }
            else
            {
                // Spreads the indices over 0..1; without a curve, normalized stays 0 and the row
                // has no z shift.
                float normalizedIndex = (1.0f / (creatures.Count - 1)) * i;

                if (positionCurve != null)
                {
                    normalized = positionCurve.Evaluate(normalizedIndex);
                }
            }

            // Adds up to offsetCount * 1.5 on world +z for both teams; with 3 creatures that is up
            // to 3 units.
            npos.z += Mathf.Lerp(0, offsetCount * 1.5f, normalized);

            t.transform.position = npos;

            t.CustomInit(creatures[i], team, cameraGame.camera);
            combatCreatures.Add(t);
            CombatCreaturesToReturn.Add(t);
        }
        
        return CombatCreaturesToReturn;
    }
}
