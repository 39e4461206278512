/*
 * Builds and drives the row of world tiles used in combat. Tiles come from a pool by id through
 * TileReferences and are laid end to end along z: each new tile is centered half its MapSize past
 * the end of the previous one, and its MapEnd becomes the next start. AddDungeonLevel lays out the
 * first stage's tile on stage 0 and the following stage's tile while one remains.
 * MoveFromStageToStage animates gates, creatures, camera and light from one tile to the next, and
 * the tile left behind goes back to the pool when the stage move ends. CreateMultiplayerWorld
 * instead builds a single forest tile.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Torvono.Combat;

public class WorldTileManager : MonoBehaviour
{
    /// <summary>
    /// The first tile is placed from this point: the multiplayer tile sits on it and dungeon layout
    /// restarts from it on stage 0.
    /// </summary>
    public Vector3 startingPosition;

    /// <summary>
    /// Maps tile ids to pool ids; lookups scan the list and take the first match.
    /// </summary>
    public List<WorldTileReference> TileReferences;
    /// <summary>
    /// Tiles in stage order, so stage n's tile sits at index n; stage handling here indexes by that
    /// rule.
    /// </summary>
    public List<WorldTile> Tiles;

    public AnimationCurve positionCurve;
    public AnimationCurve movementCurve;
    /// <summary>
    /// Where the next dungeon tile is laid; reset on stage 0 and moved to each added tile's MapEnd.
    /// </summary>
    private Vector3 endPosition;

    [System.Serializable]
    public class WorldTileReference
    {
        public string tileId;
        public string poolingId;
    }

    /// <summary>
    /// Subscribing only while enabled keeps a disabled manager from returning tiles on stage moves.
    /// </summary>
    private void OnEnable()
    {
        CombatManager.MoveToNextStageEnded += MoveToNextStageEnded;
    }

    private void OnDisable()
    {
        CombatManager.MoveToNextStageEnded -= MoveToNextStageEnded;
    }

    private void MoveToNextStageEnded()
    {
        if (CombatManager.Instance.Stage > 0)
        {
            // After moving to stage s, the tile at s-1 has been left behind and goes back to the
            // pool; for example Stage 2 returns Tiles[1]. The list entry is kept, so indices still
            // match stages.
            int index = CombatManager.Instance.Stage - 1;

            if (Tiles.Count > index && Tiles[index] != null)
            {
                Pooling.ReturnObject(Tiles[index].gameObject);
            }
        }
    }

    /// <summary>
    /// Fetches one instance of every referenced tile, which also runs GetTile's resets, parks it
    /// far from the play area and gives it back to the pool 0.25 seconds later.
    /// </summary>
    public void EnsureTiles()
    {
        foreach (WorldTileReference tile in TileReferences)
        {
            WorldTile wt = GetTile(tile.tileId);
            wt.transform.position = new Vector3(99999, 99999, 99999);
            LeanTween.delayedCall(0.25f, () =>
            {
                Pooling.ReturnObject(wt.gameObject);
            });
        }
    }

    /// <summary>
    /// The index is a stage number; an index outside the list throws ArgumentOutOfRangeException.
    /// </summary>
    public WorldTile GetTile(int tile)
    {
        return Tiles[tile];
    }

    public void OpenLastGates(float delay)
    {
        // The tile is chosen now from CombatManager's LastTile, and its gates open only after
        // delay seconds.
        WorldTile wt = Tiles[CombatManager.Instance.LastTile];

        LeanTween.delayedCall(delay, () =>
        {
            wt.OpenGates();
        });
    }

    public WorldTileReference GetTileReference(string tileId)
    {
        for (int i = 0; i < TileReferences.Count; i++)
        {
            if(TileReferences[i].tileId == tileId)
            {
                return TileReferences[i];
            }
        }

        // Null means no reference has that id; GetTile(string) passes this on as a null tile.
        return null;
    }

    public WorldTile GetTile(string id)
    {
        WorldTileReference tileReference = GetTileReference(id);
        if (tileReference == null)
        {
            return null;
        }

        // Pooled tiles can come back after earlier use, so enter and leave objects are reset, the
        // gate animator's Open trigger is cleared and Rebind returns that animator to its default
        // state.
        WorldTile wt = Pooling.GetObject(tileReference.poolingId).GetComponent<WorldTile>();
        wt.ResetOnEnterObjects();
        wt.ResetOnLeaveObjects();
        wt.Gates.ResetTrigger("Open");
        wt.Gates.Rebind();
        
        return wt;
    }

    public void SetCameraPositionInstant(WorldTile tile, GameCamera cam, bool hasBoss, bool introAnimation = false)
    {
        // Boss stages use the tile's separate boss camera anchor.
        Transform mainTransform = hasBoss ? tile.positions.CameraBossPosition.transform : tile.positions.CameraPosition.transform;
        cam.SetCameraPositionAndRotation(mainTransform.position, mainTransform.localEulerAngles, hasBoss, true);

        //intro animation
        if(introAnimation)
        {
            // This local endPosition hides the field of the same name; the field is not changed
            // here.
            Vector3 endPosition = cam.transform.localPosition;
            Vector3 startPosition = endPosition;

            // The camera jumps 10 units back along local z and eases forward over 2.5 seconds: a
            // final local z of 5 starts at -5.
            startPosition -= new Vector3(0, 0, 10);
            cam.transform.localPosition = startPosition;

            LeanTween.moveLocal(cam.gameObject, endPosition, 2.5f).setEaseOutSine();
        }
    }

    public void SetLight(WorldTile tile, float delay, Camera cam, Light sunlight, bool instant = false, bool ignoreSounds = false)
    {
        // Instant mode applies field of view, sun intensity and ambient colors at once. Unless
        // ignoreSounds is set it plays the intro clip, passes null to PlayBackgroundMusic, starts
        // the tile's ambience and starts its background loop after introDelay seconds.
        if(instant)
        {
            cam.fieldOfView = tile.settings.fieldOfView;
            sunlight.intensity = tile.settings.directionalLightIntensity;

            tile.settings.SetRenderColors();

            if(!ignoreSounds)
            {
                tile.settings.introClip?.Play();

                GameManager.Audio.PlayBackgroundMusic(null);
                GameManager.Audio.PlayAmbience(tile.settings.ambienceLoop, true);

                LeanTween.delayedCall(tile.settings.introDelay, () =>
                {
                    GameManager.Audio.PlayBackgroundMusic(tile.settings.backgroundLoop, true);
                });
            }

            return;
        }

        // Start values are captured now, so the tween moves from the values at call time even if
        // they change during the delay.
        float startFieldOfView = cam.fieldOfView;
        int endFieldOfView = tile.settings.fieldOfView;

        float startSunlight = sunlight.intensity;
        float endSunlight = tile.settings.directionalLightIntensity;

        Color sky = RenderSettings.ambientSkyColor;
        Color eq = RenderSettings.ambientEquatorColor;
        Color gr = RenderSettings.ambientGroundColor;

        // Tweens f from 0 to 1 over one second after delay, lerping every value toward the tile's:
        // a field of view going from 60 to 40 is 50 at f = 0.5.
        LeanTween.value(gameObject, (f) =>
        {
            cam.fieldOfView = Mathf.Lerp(startFieldOfView, endFieldOfView, f);
            sunlight.intensity = Mathf.Lerp(startSunlight, endSunlight, f);

            RenderSettings.ambientSkyColor = Color.Lerp(sky, tile.settings.SkyColorHdr, f);
            RenderSettings.ambientEquatorColor = Color.Lerp(eq, tile.settings.EquatorColorHdr, f);
            RenderSettings.ambientGroundColor = Color.Lerp(gr, tile.settings.GrounColorHdr, f);

        }, 0, 1, 1).setDelay(delay);
    }

    /// <summary>
    /// Moves the party from Tiles[stage - 1] to Tiles[stage], so stage must be at least 1 and Tiles
    /// must already hold the next tile. Returns the camera finish time plus the creatures' final
    /// move: with these values 4 + 2 + 1 = 7 seconds.
    /// </summary>
    public float MoveFromStageToStage(int stage, GameCamera gameCamera, bool containsBoss)
    {
        WorldTile tile = Tiles[stage - 1];

        // Timeline in seconds from the call: gates open at 0, enter and leave objects and the walk
        // off the old tile start at 0.33, the light changes from 1, and creatures walk onto the
        // new tile from 5 (4 + 2 - 1).
        float offsetDelay = 0;
        float delayForTileEvent = 0;
        float delayToMoveTiles = 0.33f;
        float cameraMoveDuration = 2;
        float delayCamera = 4;
        float delayLight = 1;
        float delayToMoveCreatures = 1;
        float durationToMoveCreatures = .5f;
        float durationToMoveCreatureToStartPosition = 1;


        // Only living team A creatures with a body take part; ToList fixes that set before any
        // delayed step runs.
        var creatures = CombatManager.Instance.combatCreatureListController.CombatCreatures
                           .Where(find => find.Data.Team == TeamType.TeamA && find.Data.IsAlive && find.Body != null)
                           .ToList();

        LeanTween.delayedCall(offsetDelay + delayForTileEvent, () =>
        {
            tile.OpenGates();
        });

        void OnMovementComplete()
        {

        }

        //OPEN ON ENTER OBJECTS
        Tiles[stage].OpenOnEnterObjects(offsetDelay + delayToMoveTiles);

        //OPEN ON LEAVE
        Tiles[stage - 1].OpenOnLeaveObjects(offsetDelay + delayToMoveTiles);

        float cameraMoveStart = offsetDelay + delayCamera;
        float cameraMoveFinish = cameraMoveStart + cameraMoveDuration;

        //MOVE CREATURES
        foreach (CombatCreatureController characterCtrl in creatures)
        {
            // Each creature walks 20 units forward in z from where it stands, over 0.5 seconds.
            Vector3 target = characterCtrl.transform.position;
            Vector3 moveAway = target;
            moveAway.z += 20;

            MoveCharacterToTarget(characterCtrl, target, moveAway, durationToMoveCreatures, offsetDelay + delayToMoveTiles, LeanTweenType.easeInOutSine, OnMovementComplete);
        }

        // Camera anchor on the new tile, the boss variant when containsBoss is set.
        Transform targetPosition = containsBoss ? Tiles[stage].positions.CameraBossPosition : Tiles[stage].positions.CameraPosition;

        //CAMERA
        gameCamera.SetCameraPositionAndRotation(targetPosition.position, targetPosition.localEulerAngles, containsBoss, false, cameraMoveDuration, offsetDelay + delayCamera - 1);

        //LIGHT
        SetLight(Tiles[stage], offsetDelay + delayLight, CombatManager.Instance.mainCamera.camera, CombatManager.Instance.SunLight);

        // ADD CREATURES TO STAGE
        foreach (CombatCreatureController characterCtrl in creatures)
        {
            // Each creature's final spot is team A's spawn point on the new tile minus its
            // OffsetPosition; it enters from 20 units back in z.
            Vector3 target = Tiles[stage].positions.TeamASpawn.transform.position - characterCtrl.OffsetPosition;
            Vector3 moveAway = target;
            moveAway.z -= 20;

            MoveCharacterToTarget(characterCtrl, moveAway, target, durationToMoveCreatureToStartPosition, offsetDelay + delayCamera + cameraMoveDuration - delayToMoveCreatures, LeanTweenType.easeOutCirc, () =>
            {
                // Once in place the status bar is shown again and the animator is rebound before
                // idle is triggered, so the move animation does not carry over.
                characterCtrl.Statusbar.ToggleVisibility(true);
                characterCtrl.Body.Animator.Rebind();
                characterCtrl.Body.TriggerAnimation(BodyBehaviour.AnimationType.Idle);
            });
        }

        return cameraMoveFinish + durationToMoveCreatureToStartPosition;
    }

    /// <summary>
    /// After delay, snaps the creature to from, plays its move animation and tweens it to to with
    /// the given ease.
    /// </summary>
    private void MoveCharacterToTarget(CombatCreatureController ctrl, Vector3 from, Vector3 to, float time, float delay, LeanTweenType easeType, System.Action OnComplete)
    {
        LeanTween.delayedCall(delay, () =>
        {
            ctrl.transform.position = from;
            ctrl.Body.TriggerAnimation(BodyBehaviour.AnimationType.Move);

            // Canceling first stops any tween still running on the creature, such as the walk off
            // the old tile, before the new move starts.
            LeanTween.cancel(ctrl.gameObject);
            LeanTween.move(ctrl.gameObject, to, time).setEase(easeType).setOnComplete(OnComplete);
        });
    }

    /// <summary>
    /// Replaces all tiles with one pooled forest tile at startingPosition. When a combat manager
    /// exists, light and camera are applied at once without the intro move.
    /// </summary>
    public void CreateMultiplayerWorld()
    {
        ClearTiles();

        WorldTile singleTile = GetTile("forest");
        singleTile.transform.SetParent(transform);

        // ClearTiles returns early when Tiles is null, so the list may still need creating here.
        if(Tiles == null)
        {
            Tiles = new List<WorldTile>();
        }

        singleTile.transform.position = startingPosition;
        Tiles.Add(singleTile);


        if (CombatManager.Instance != null)
        {
            SetLight(singleTile, 0, CombatManager.Instance.mainCamera.camera, CombatManager.Instance.SunLight, true);
            SetCameraPositionInstant(singleTile, CombatManager.Instance.mainCamera, false);
        }
    }


    public void AddDungeonLevel(bool isBoss,int stage, bool isInfinity, DungeonConfig dungeon, ContractInitData initData)
    {
        int currentStage = stage;
        int futureStage = stage + 1;

        bool first = currentStage == 0;

        // t is the stage's fraction of the DungeonsList count, clamped to 0..1: stage 3 with 8
        // entries gives 0.375, which picks forest over desert. A count of 0 gives t = 0.
        float t = Mathf.InverseLerp(0, dungeon.DungeonsList.Count, stage);

        if (Tiles == null)
        {
            Tiles = new List<WorldTile>();
        }

        if (first)
        {
            // Stage 0 restarts layout at startingPosition and applies light and camera at once
            // with the intro move.
            endPosition = startingPosition;

            // A tile counts as a boss tile when isBoss is set or it is the last tile: with
            // TotalTiles 5 that is stage 4.
            bool isCurrentBoss = isBoss || (currentStage == dungeon.DungeonsList[initData.dungeonDungeonIndex].TotalTiles - 1);

            WorldTile tile = GetTileInstance(initData.dungeonDungeonIndex, currentStage, isCurrentBoss, t);

            InitializeTile(tile);

            tile.settings.SetRenderColors();
            SetLight(tile, 0, CombatManager.Instance.mainCamera.camera, CombatManager.Instance.SunLight, true);
            SetCameraPositionInstant(tile, CombatManager.Instance.mainCamera, isBoss, true);
        }

        // The following stage's tile is built ahead of time so MoveFromStageToStage finds it; with
        // TotalTiles 5, stage 4 adds none.
        if (futureStage < (dungeon.DungeonsList[initData.dungeonDungeonIndex].TotalTiles))
        {
            bool isFutureBoss = isBoss || (futureStage == dungeon.DungeonsList[initData.dungeonDungeonIndex].TotalTiles - 1);
            WorldTile tile = GetTileInstance(initData.dungeonDungeonIndex, futureStage, isFutureBoss, t);

            InitializeTile(tile);
        }
    }

    private void InitializeTile(WorldTile tile)
    {
        tile.transform.SetParent(transform);

        // Centers the tile half its MapSize past endPosition, then moves endPosition to its
        // MapEnd: from z 0 with MapSize 40 the tile sits at z 20, and if MapEnd is at z 40 the
        // next tile is placed from there.
        tile.transform.position = endPosition + new Vector3(0, 0, (tile.MapSize / 2));
        endPosition = tile.positions.MapEnd.transform.position;
        tile.Initialize();

        // Appending here keeps list order equal to stage order, which the stage indexing relies
        // on.
        Tiles.Add(tile);
    }

    /// <summary>
    /// Uses the stage's predefined tileVisual when it has one. Otherwise boss tiles use cave, and
    /// other tiles use forest when t is below 0.5 and desert from 0.5 up. Stages past the
    /// predefined list use the same fallback, and an unknown visual id yields null.
    /// </summary>
    private WorldTile GetTileInstance(int dungeonIndex, int stageIndex, bool isBoss, float t)
    {
        WorldTile selectedInstance = null;
        DungeonInfo dungeon = Database.Sandbox.ActiveDungeon.config.DungeonsList[dungeonIndex];

        if (stageIndex < dungeon.predefinedTiles.Count)
        {
            string tileVisual = dungeon.predefinedTiles[stageIndex].tileVisual;

            if (!string.IsNullOrEmpty(tileVisual))
            {
                selectedInstance = GetTile(tileVisual);
            }
            else
            {
                if (isBoss)
                {
                    selectedInstance = GetTile("cave");
                }
                else
                {
                    selectedInstance = t < 0.5f ? GetTile("forest") : GetTile("desert");
                }
            }
        }
        else
        {
            if (isBoss)
            {
                selectedInstance = GetTile("cave");
            }
            else
            {
                selectedInstance = t < 0.5f ? GetTile("forest") : GetTile("desert");
            }
        }

        return selectedInstance;
    }

    /// <summary>
    /// Destroys tile objects rather than returning them to the pool; outside play mode
    /// DestroyImmediate is used because Destroy is not allowed there.
    /// </summary>
    public void ClearTiles()
    {
        if (Tiles == null)
        {
            return;
        }
        
        foreach (WorldTile tile in Tiles)
        {
            if (Application.isPlaying)
            {
                if (tile != null)
                {
                    Destroy(tile.gameObject);
                }
            }
            else
            {
                if (tile != null)
                {
                    DestroyImmediate(tile.gameObject);
                }
            }
        }

        // The list is emptied after destroying so later stage indices start again at 0.
        Tiles.Clear();
    }
}
