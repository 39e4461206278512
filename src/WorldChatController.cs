/*
 * Keeps one chat bubble item per user in the world chat room and places it above that user's
 * creature on screen. Room join and leave events create and destroy items. Chat and emoji messages
 * are routed to a user's item, which is created if missing, and player updates refresh an existing
 * item's metadata. FixedUpdate computes each bubble's target screen position. LateUpdate shows or
 * hides bubbles by distance and camera facing, then applies the stored position. The controllers
 * list is created in Awake and shared by all these handlers.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

public class WorldChatController : MonoBehaviour
{
    public Transform Parent;

    public WorldChatRoomItem roomItemPrefab;

    /// <summary>
    /// Every CreateController call overwrites this, so it holds the last sender handled.
    /// </summary>
    public UserMetadata Owner { get; private set; }
    public CreatureMetadata Creature { get; private set; }


    List<WorldChatRoomItem> controllers;

    /// <summary>
    /// Scratch screen position reused for each item inside FixedUpdate.
    /// </summary>
    Vector2 final;

    private void Awake()
    {
        controllers = new List<WorldChatRoomItem>();
    }

    private void OnEnable()
    {
        RoomManager.JoinedWorldChatRoom += OnJoinedWorldChatRoom;
        RoomManager.LeftWorldChatRoom += OnLeftWorldChatRoom;
        RoomManager.NewChatMessage += OnChatMessageAdded;
        RoomManager.NewEmojiMessage += OnEmojiMessageAdded;
        ConnectionManager.OnPlayerUpdated += OnPlayerUpdated;
    }

    private void OnDisable()
    {
        RoomManager.JoinedWorldChatRoom -= OnJoinedWorldChatRoom;
        RoomManager.LeftWorldChatRoom -= OnLeftWorldChatRoom;
        RoomManager.NewChatMessage -= OnChatMessageAdded;
        RoomManager.NewEmojiMessage -= OnEmojiMessageAdded;
        ConnectionManager.OnPlayerUpdated -= OnPlayerUpdated;
    }

    private void LateUpdate()
    {
        for (int i = 0; i < controllers.Count; i++)
        {
            WorldChatRoomItem ctrl = controllers[i];

            // With no navigation controller, distance can't be measured, so every bubble is
            // hidden.
            if (MainManager.Instance.navigationManager.Controller == null)
            {
                GameObject o = ctrl.Content.gameObject;

                if (o.activeSelf)
                {
                    o.SetActive(false);
                }

                continue;
            }

            if (ctrl == null || ctrl.WorldTransform == null)
            {
                continue;
            }

            // Bubbles are shown only when closer than 15 world units and in front of the camera;
            // the screen position is applied only to shown bubbles.
            bool inView = Vector3.Distance(ctrl.WorldTransform.position, MainManager.Instance.navigationManager.Controller.transform.position) < 15f && MainManager.Instance.MainCamera.WorldToScreenPoint(ctrl.WorldTransform.position).z > 0f;
            GameObject obj = ctrl.Content.gameObject;

            if (obj == null)
            {
                continue;
            }

            if (inView)
            {
                if (!obj.activeSelf)
                {
                    obj.SetActive(true);
                }
            }
            else
            {
                if (obj.activeSelf)
                {
                    obj.SetActive(false);
                }
            }

            // Only bubbles in view are moved, and each is set to the FinalPosition computed in
            // FixedUpdate.
            RectTransform rt = ctrl.Rect;

            if (ctrl == null)
            {
                continue;
            }

            if (inView)
            {
                if (!ctrl.FinalPosition.Equals(rt.anchoredPosition))
                {
                    rt.anchoredPosition = ctrl.FinalPosition;
                }
            }
        }
    }

    private void FixedUpdate()
    {
        BodyBehaviour body = null;
        WorldChatRoomItem ctrl = null;

        for (int i = 0; i < controllers.Count; i++)
        {
            ctrl = controllers[i];

            if (ctrl == null || ctrl.WorldTransform == null || ctrl.CreatureCtrl == null)
            {
                continue;
            }

            body = ctrl.CreatureCtrl.Body;

            if (body != null)
            {
                // The anchor sits 0.5 above the model bounds height, plus another 0.5 for flying
                // bodies; bounds y 2 on a flyer gives 3 units. Without a body it is a fixed 1.5.
                Vector3 pos = ctrl.WorldTransform.position + new Vector3(0, body.bodyReferences.modelBounds.y + 0.5f + (body.isFlying ? 0.5f : 0f), 0);
                // Dividing by the root canvas scale converts screen pixels to anchored units:
                // screen x 800 at scale 2 becomes 400.
                final = MainManager.Instance.MainCamera.WorldToScreenPoint(pos) / UIMain.Instance.RootRect.localScale.x;
            }
            else
            {
                final = MainManager.Instance.MainCamera.WorldToScreenPoint(controllers[i].WorldTransform.position + new Vector3(0, 1.5f, 0)) / UIMain.Instance.RootRect.localScale.x;
            }

            controllers[i].SetFinalPosition(final);
        }
    }

    private void OnJoinedWorldChatRoom(UserMetadata owner)
    {
        CreateController(owner);
    }

    private void OnLeftWorldChatRoom(UserMetadata owner)
    {
        // Every item with the leaving user's id is destroyed, then all such entries are removed
        // from the list.
        for (int i = 0; i < controllers.Count; i++)
        {
            if (controllers[i].User.id == owner.id)
            {
                Destroy(controllers[i].gameObject);
            }
        }
        controllers.RemoveAll(find => find.User.id == owner.id);
    }

    public WorldChatRoomItem CreateController(UserMetadata sender)
    {
        Owner = sender;

        // An existing item for the same user id is reused; otherwise a new one is bound to that
        // user's creature transform from RoomManager.
        WorldChatRoomItem existingRoomItem = controllers.FirstOrDefault(find => find != null && find.User != null && find.User.id == sender.id);

        if (existingRoomItem == null)
        {
            existingRoomItem = Instantiate(roomItemPrefab, Parent);

            existingRoomItem.Init(sender, GameManager.RoomManager.GetCreatureById(sender.id).transform);

            controllers.Add(existingRoomItem);
        }

        return existingRoomItem;
    }

    private void OnChatMessageAdded(IncomingChatMessageWrapper msg, bool fromHistory)
    {
        // System, sender-less, lobby-ignored and history messages get no bubble.
        if (msg.isSystemMessage || msg.sender == null || msg.ignoreLobby || fromHistory)
        {
            return;
        }

        // Messages starting with "/" never appear as bubbles.
        if (msg.message.StartsWith("/"))
        {
            return;
        }

        CreateController(msg.sender).AddMessage(msg.message);
    }

    private void OnEmojiMessageAdded(IncomingChatMessageWrapper msg, bool fromHistory)
    {
        if (msg.isSystemMessage || msg.sender == null || fromHistory)
        {
            return;
        }

        // Emoji messages skip the ignoreLobby check, and the emoji tag is stripped before showing.
        CreateController(msg.sender).ShowEmoji(msg.message.Replace(EmojiController.emojiTag, ""));
    }

    private void OnPlayerUpdated(UserMetadata newMeta)
    {
        // Only existing items are updated; a player update never creates one.
        WorldChatRoomItem existingItem = controllers.FirstOrDefault(find => find != null && find.User != null && find.User.id == newMeta.id);

        if (existingItem != null)
        {
            existingItem.ReplaceMeta(newMeta);
        }
    }
}
