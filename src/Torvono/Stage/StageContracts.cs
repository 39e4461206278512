/*
 * Plain data shapes for messages: a full player profile with its config and completed dungeons,
 * lobby and chat lists, movement, currency, inventory, name, creature and mission updates, and an
 * acknowledgement base. The classes hold only public fields that a serializer fills or reads by
 * field name, and their only logic is one ToString.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Torvono.Stage
{
    /// <summary>
    /// Has no members; the other types sit beside it in the namespace and are not nested in it.
    /// </summary>
    public class StageContracts
    {
    }

    [Serializable]
    public class ProfileContract
    {
        public string id;
        public string name;
        public string lobbyCreatureId;
        public int energy;
        public long energyRefreshTime;
        public int primaryCurrency;
        public int secondaryCurrency;
        public List<CreatureMetadata> creatures;
        public int x, y, z;
        public List<Item> inventory;
        public List<DungeonCompletionData> completedDungeons;
        public ProfileConfig config;

        /// <summary>
        /// Shows only id, name, lobbyCreatureId and the coordinates, with a leading space, e.g. "
        /// abc : Ann : c1 1 2 3"; energy, currencies and lists are left out.
        /// </summary>
        public override string ToString()
        {
            return string.Format(" {0} : {1} : {2} {3} {4} {5}", id, name, lobbyCreatureId, x, y, z);
        }
    }

    [Serializable]
    public class ProfileConfig
    {
        /// <summary>
        /// Renaming these upper-case fields changes the key that a field-name serializer reads or
        /// writes.
        /// </summary>
        public int MAX_ENERGY;
        public int ENERGY_PER_DUNGEON;
    }

    [Serializable]
    public class DungeonCompletionData
    {
        public int difficultyIndex;
        public int dungeonIndex;
    }

    public class LobbyContract
    {
        public List<UserMetadata> items;
    }

    /// <summary>
    /// Adds no members, so it carries exactly the fields of UserMetadata.
    /// </summary>
    public class ConnectedContract : UserMetadata
    {
    }

    public class DisconnectedContract
    {
        /// <summary>
        /// The annotation marks id as possibly null, so readers should check it before use.
        /// </summary>
        [CanBeNull]
        public string id;
    }

    public class ChatMessagesContract
    {
        public List<ChatMessage> items;
    }

    public class ChatMessage
    {
        public string playerId;
        public string message;
    }

    public class OnMoveContract
    {
        public int x, y, z;
    }

    public class MovedContract
    {
        public string id;
        public float x, y, z;
    }

    public class UpdateProfileSecondaryCurrencyContract
    {
        public int secondaryCurrency;
    }

    public class UpdateProfilePrimaryContract
    {
        public int primaryCurrency;
    }

    public class AddInventoryItemContract
    {
        public string itemId;
        public int amount;
    }

    /// <summary>
    /// Pairs the ok flag from AcknowledgementBase with the resulting item.
    /// </summary>
    public class AddInventoryItemContractAcknowledgement : AcknowledgementBase
    {
        public Item item;
    }

    public class AcknowledgementBase
    {
        public bool ok;
    }

    public class UpdateProfileNameContract
    {
        public string name;
    }

    public class UpdateProfileActiveCreatureContract
    {
        public string lobbyCreatureId;
    }

    public class CompleteMissionContract
    {
        public int difficultyIndex;
        public int dungeonIndex;
    }

    public class UpdateCreatureContract
    {
        public string id;
        public int experience;
        public int level;
        public int evolution;
    }
}
