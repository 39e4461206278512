/*
 * Tracks who is in the lobby and moves their world creatures while the room is open. EnterLobby
 * subscribes to the connection's join, update and leave events and seeds the room from the local
 * player, the server's lobby list and held chat history; LeaveLobby unsubscribes, destroys every
 * creature and empties both dictionaries. Between the two, Update drives each creature and its
 * navigation every frame, server moves arrive through OnMoveCharacter, and chat text is routed by
 * Dispatch to the chat, emoji or animation listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torvono.Stage;
using UnityEngine;

/// <summary>
/// The lobby room: its users, the world creature each one walks with, their moves and their chat.
/// Creatures are keyed by their user's id.
/// </summary>
public class RoomManager : MonoBehaviour
{
    public static Action<UserMetadata> JoinedWorldChatRoom;
    public static Action<UserMetadata> LeftWorldChatRoom;
    public static Action<IncomingChatMessageWrapper, bool> NewChatMessage;
    public static Action<IncomingChatMessageWrapper, bool> NewEmojiMessage;
    public static Action<IncomingChatMessageWrapper, bool> ShowAnimation;

    public WorldCreatureController creaturePrefab;

    private readonly Dictionary<string, UserMetadata> _users = new Dictionary<string, UserMetadata>();
    private readonly Dictionary<string, WorldCreatureController> _creatures = new Dictionary<string, WorldCreatureController>();
    private bool _inLobby;

    /// <summary>
    /// Fills the room with the local player and the users the server listed, then plays the chat
    /// kept while away from the lobby.
    /// </summary>
    public void EnterLobby()
    {
        // Entering twice would subscribe the handlers a second time and run each event twice, so a
        // repeated call does nothing until LeaveLobby.
        if (_inLobby)
        {
            return;
        }

        _inLobby = true;

        ConnectionManager.OnPlayerJoinLobby += AddUser;
        ConnectionManager.OnPlayerUpdated += UpdateUser;
        ConnectionManager.OnPlayerLeaveLobby += RemoveUser;

        // The local player goes in first; SpawnCreature hands that creature to the navigation
        // controller, and AddUser skips the same id if the lobby list repeats it.
        AddUser(GameManager.Data.userMeta);

        if (CrossSceneData.lobbyContract != null && CrossSceneData.lobbyContract.items != null)
        {
            foreach (UserMetadata user in CrossSceneData.lobbyContract.items)
            {
                AddUser(user);
            }
        }

        if (CrossSceneData.chatMesssages != null && CrossSceneData.chatMesssages.items != null)
        {
            foreach (ChatMessage message in CrossSceneData.chatMesssages.items)
            {
                // History is replayed with fromHistory set so listeners can tell it from live
                // messages.
                Dispatch(message.playerId, message.message, true);
            }
        }

        // Cleared after playing so a later EnterLobby does not replay the same history.
        CrossSceneData.chatMesssages = null;
    }

    public void LeaveLobby()
    {
        if (!_inLobby)
        {
            return;
        }

        _inLobby = false;

        ConnectionManager.OnPlayerJoinLobby -= AddUser;
        ConnectionManager.OnPlayerUpdated -= UpdateUser;
        ConnectionManager.OnPlayerLeaveLobby -= RemoveUser;

        foreach (WorldCreatureController creature in _creatures.Values)
        {
            if (creature != null)
            {
                Destroy(creature.gameObject);
            }
        }

        _creatures.Clear();
        _users.Clear();
    }

    private void Update()
    {
        if (!_inLobby)
        {
            return;
        }

        // Iterates over a copy, so the dictionary may change during a creature's update without
        // breaking the loop; destroyed creatures compare equal to null and are skipped.
        foreach (WorldCreatureController creature in _creatures.Values.ToList())
        {
            if (creature == null)
            {
                continue;
            }

            creature.OnUpdate();
            creature.navMeshBehaviour.OnUpdate();
        }
    }

    private void AddUser(UserMetadata user)
    {
        // Duplicate ids are ignored, keeping one user and one creature per id.
        if (user == null || _users.ContainsKey(user.id))
        {
            return;
        }

        _users.Add(user.id, user);
        SpawnCreature(user);

        JoinedWorldChatRoom?.Invoke(user);
    }

    private void UpdateUser(UserMetadata user)
    {
        if (!_users.TryGetValue(user.id, out UserMetadata known))
        {
            return;
        }

        string previousCreature = known.creature != null ? known.creature.id : null;

        known.name = user.name;
        known.creature = user.creature;

        // Only a new creature id rebuilds the body; a name change alone updates the stored data.
        if (user.creature != null && user.creature.id != previousCreature)
        {
            RespawnCreature(known);
        }
    }

    private void RemoveUser(string userId)
    {
        if (!_users.TryGetValue(userId, out UserMetadata user))
        {
            return;
        }

        // Listeners are told before the entry is removed.
        LeftWorldChatRoom?.Invoke(user);

        if (_creatures.TryGetValue(userId, out WorldCreatureController creature) && creature != null)
        {
            Destroy(creature.gameObject);
        }

        _creatures.Remove(userId);
        _users.Remove(userId);
    }

    private void SpawnCreature(UserMetadata user)
    {
        // A user without a creature stays in the room with no world creature; RespawnCreature
        // spawns one once a creature is set.
        if (user.creature == null)
        {
            return;
        }

        WorldCreatureController creature = Instantiate(creaturePrefab);
        creature.name = user.name;
        creature.transform.position = new Vector3(user.x, user.y, user.z);

        bool isLocal = user.id == GameManager.Data.userMeta.id;
        creature.InitLobby(isLocal, user);
        creature.Init(user.creature, -1);

        // Indexer assignment replaces any earlier entry for the id rather than throwing.
        _creatures[user.id] = creature;

        if (isLocal)
        {
            MainManager.Instance.navigationManager.SetController(creature);
        }
    }

    /// <summary>
    /// Gives the user's world creature the body of its current creature, in place, so its name
    /// plate and the camera stay on it.
    /// </summary>
    public void RespawnCreature(UserMetadata user)
    {
        // Outside the lobby there are no creatures to change, so the call is ignored.
        if (!_inLobby)
        {
            return;
        }

        WorldCreatureController creature = GetCreatureById(user.id);

        if (creature != null)
        {
            creature.Replace(user.creature);
        }
        else
        {
            SpawnCreature(user);
        }
    }

    public WorldCreatureController GetCreatureById(string id)
    {
        if (id != null && _creatures.TryGetValue(id, out WorldCreatureController creature) && creature != null)
        {
            return creature;
        }

        return null;
    }

    /// <summary>
    /// Moves arrive scaled by 100.
    /// </summary>
    public void OnMoveCharacter(string id, float x, float y, float z)
    {
        WorldCreatureController creature = GetCreatureById(id);

        if (creature == null)
        {
            return;
        }

        // For example, a move of (250, 0, -1200) places the creature at (2.5, 0, -12); the
        // position is also stored on its user data.
        Vector3 position = new Vector3(x, y, z) / 100f;
        creature.User.x = position.x;
        creature.User.y = position.y;
        creature.User.z = position.z;
        creature.navMeshBehaviour.OnForceWalk(position);
    }

    public void NewMessageReceived(string userId, string message)
    {
        Dispatch(userId, message, false);
    }

    /// <summary>
    /// A message with no sender id is a system message; emoji and animation commands go to their
    /// own listeners.
    /// </summary>
    private void Dispatch(string userId, string message, bool fromHistory)
    {
        // An id not in the room leaves the sender null while the message still counts as from a
        // user.
        UserMetadata sender = null;

        if (!string.IsNullOrEmpty(userId))
        {
            _users.TryGetValue(userId, out sender);
        }

        IncomingChatMessageWrapper msg = new IncomingChatMessageWrapper()
        {
            message = message,
            isSystemMessage = string.IsNullOrEmpty(userId),
            color = "DC143C",
            sender = sender
        };

        // The emoji tag is tested first, so a message matching both tags counts as emoji.
        if (message.StartsWith(EmojiController.emojiTag))
        {
            NewEmojiMessage?.Invoke(msg, fromHistory);
        }
        else if (message.StartsWith(EmojiController.animationTag))
        {
            ShowAnimation?.Invoke(msg, fromHistory);
        }
        else
        {
            NewChatMessage?.Invoke(msg, fromHistory);
        }
    }
}
