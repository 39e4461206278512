/*
 * Runs the dungeon selection scene. Opening it swaps the main camera rig and UI for the dungeon
 * view, slides the dungeon camera in and spawns up to three team creature models at fixed scene
 * positions. OnStartDungeonAnimations spins and lifts those models with a portal effect chosen
 * from the selected dungeon and asks the connection to start the fight 1.5 seconds later.
 * OnMoveCharactersToPortal flies the models into the portal and destroys them. OnClose restores
 * the main view, resets the portal colors and destroys any models left. The items list is filled
 * on open and read by every later step.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class ControllerDungeonSelect : PopupController
{
    public CreatureController ControllerPrefab;

    /// <summary>
    /// Spawned creature models, in team order; OnClose destroys them and clears the list.
    /// </summary>
    private List<CreatureController> items;

    /// <summary>
    /// Used by OnReadyToPlay; this class never assigns these fields itself.
    /// </summary>
    [HideInInspector] public int selectedBracket;
    [HideInInspector] public int selectedDungeon;

    public override void OnOpen(PopupController previous = null, int layer = 0)
    {
        base.OnOpen(previous, layer);

        SpritesDatabase.IdToTexture cursor = Database.Sprites.cursorTextures.GetTextureById("Default",true);
        // The hotspot is the texture size scaled by the entry's offset: a 32x32 cursor with offset
        // (0.5, 0.5) gets hotspot (16, 16).
        Cursor.SetCursor(cursor.texture, new Vector2(cursor.texture.width * cursor.offset.x, cursor.texture.height * cursor.offset.y), CursorMode.Auto);

        Camera dungeonCamera = MainManager.Instance.DungeonCamera;

        // The dungeon view replaces the main camera rig and both UI content roots; OnClose
        // switches them back.
        MainManager.Instance.DungeonView.gameObject.SetActive(true);
        MainManager.Instance.MainCamera.transform.parent.gameObject.SetActive(false);
        UIMain.Instance.Content.gameObject.SetActive(false);
        UIMain.Instance.DynamicContent.gameObject.SetActive(false);

        // The camera starts one unit to the right of its resting position and eases back into
        // place over 1.5 seconds.
        dungeonCamera.transform.localPosition = MainManager.Instance.originalPosOfDungeonCamera + new Vector3(1, 0, 0);
        LeanTween.moveLocal(dungeonCamera.gameObject, MainManager.Instance.originalPosOfDungeonCamera, 1.5f).setEaseOutSine();

        // Created on first open and reused afterwards.
        if (items == null)
        {
            items = new List<CreatureController>();
        }

        for (int i = 0; i < GameManager.Data.CurrentTeamCreatures.Count; i++)
        {
            // At most three models are shown; team entries past index 2 are ignored.
            if (i >= 3)
            {
                break;
            }

            string data = GameManager.Data.CurrentTeamCreatures[i];
            // Team entries are creature ids; an id with no matching creature is skipped, which
            // leaves that slot's dungeon position empty because positions are indexed by slot.
            CreatureMetadata creature = GameManager.Data.creatures.FirstOrDefault(find => find.id == data);

            if (creature != null)
            {
                Vector3 pos = MainManager.Instance.dungeonPositions[i].transform.position;
                CreatureController ctrl = Instantiate(ControllerPrefab);
              
                ctrl.transform.eulerAngles = new Vector3(0, -90, 0);
               
                // OnLoadedModel receives the loaded model and moves it onto layer 10.
                ctrl.AddLoadedCallback(OnLoadedModel);
                ctrl.Init(creature,0);
              
                ctrl.transform.position = pos;

                items.Add(ctrl);
            }
        }

        MainManager.Instance.dungeonsPortal.OnHoverExit(false);
        GameManager.Audio.PlayBackgroundMusic(BackgroundMusicType.DungeonViewBackground);
    }

    public void OnStartDungeonAnimations()
    {
        // The dungeon index comes from the view's current selection rather than the
        // selectedDungeon field.
        int select = ViewInstance<ViewDungeonSelect>().SelectedDungeon;
        DungeonInfo dungeon = Database.Sandbox.ActiveDungeon.config.DungeonsList[select];

        // Choosing the effect key: a dungeon with a boss always uses "dungeon", otherwise the
        // first tile's visual, and "default" when that is null or empty.
        bool containsBoss = dungeon.ContainsBoss();
        string type = dungeon.FirstTileVisual();

        if (containsBoss)
        {
            type = "dungeon";
        }

        if (string.IsNullOrEmpty(type))
        {
            type = "default";
        }

        for (int i = 0; i < items.Count; i++)
        {
            GameObject animTarget = items[i].gameObject;

            // The key must exist in DungeonSpinFxes; the effect is parented to the model 1.2 units
            // above its origin so it moves with it.
            GameObject dungeonStartGO = Instantiate(Database.Prefabs.DungeonSpinFxes[type]);
            dungeonStartGO.transform.SetParent(animTarget.transform);
            dungeonStartGO.transform.localPosition = new Vector3(0, 1.2f, 0);

            // A loop count of -1 repeats the half-second full turn indefinitely, until the
            // object's tweens are canceled or it is destroyed.
            LeanTween.rotateAround(animTarget, Vector3.up, 360, 0.5f).setLoopCount(-1);
            LeanTween.move(animTarget, animTarget.transform.position + new Vector3(0, 1, 0), 1f);

            // The fly sound plays once per model.
            Database.Audio.DungeonPlayFly.Play();
        }

        MainManager.Instance.dungeonsPortal.OnHoverEnter(false);

        LeanTween.delayedCall(1.5f, () =>
        {
            OnReadyToPlay();
        });
    }

    public void OnReadyToPlay()
    {
        // The bracket and dungeon come from the public fields, and the third argument is always 0.
        GameManager.Connection.FightDungeon(selectedBracket, selectedDungeon,0);
    }

    public void OnMoveCharactersToPortal()
    {
        for (int i = 0; i < items.Count; i++)
        {
            GameObject animTarget = items[i].gameObject;

            // Models leave one after another, each 0.1 seconds after the previous, so three models
            // start at 0, 0.1 and 0.2 seconds. On completion the endless spin is canceled and the
            // model destroyed, while its reference stays in items.
            LeanTween.move(animTarget, MainManager.Instance.dungeonAnimationTarget.transform.position, 1f).setEaseInBack().setDelay(0.1f * i).setOnComplete(() =>
            {
                LeanTween.cancel(animTarget);
                Destroy(animTarget);
            });
        }
    }

    private void OnLoadedModel(GameObject model)
    {
        // Only the model and its direct children are moved to layer 10; deeper descendants keep
        // their own layer.
        model.layer = 10;

        int count = model.transform.childCount;

        for (int i = 0; i < count; i++)
        {
            model.transform.GetChild(i).gameObject.layer = 10;
        }
    }

    public override void OnClose()
    {
        base.OnClose();
        // Each singleton is checked separately, so the remaining cleanup still runs when one of
        // them no longer exists.
        if (MainManager.Instance != null)
        {
            MainManager.Instance.DungeonView.gameObject.SetActive(false);
            MainManager.Instance.MainCamera.transform.parent.gameObject.SetActive(true);
            MainManager.Instance.dungeonsPortal.OnHoverExit(false);

            // Portal particle gradients and the portal light are reset to their "default" entries.
            for (int i = 0; i < MainManager.Instance.dungeonsPortal.items.Count; i++)
            {
                var col = MainManager.Instance.dungeonsPortal.items[i].colorOverLifetime;
                col.color = Database.Colors.PortalParticles.GetGradient("default");
            }

            MainManager.Instance.dungeonsPortal.PointLightPortal.color = Database.Colors.PortalPointLights.GetColor("default");
        }

        if (UIMain.Instance != null)
        {
            UIMain.Instance.Content.gameObject.SetActive(true);
            UIMain.Instance.DynamicContent.gameObject.SetActive(true);
            UIMain.Instance.Init();
        }


        // Models already destroyed by OnMoveCharactersToPortal compare equal to null under Unity's
        // object comparison and are skipped.
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i] != null && items[i].gameObject != null)
            {
                Destroy(items[i].gameObject);
            }
        }

        items.Clear();
    }
}
