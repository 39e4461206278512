/*
 * Declares what a game server connection must provide, with a nested enum naming the server
 * targets and the context types passed to Connect and FindMatch. Results come back through
 * callbacks: Connect takes connected and error actions, FindMatch and CancelMatch take success and
 * fail actions, and AddInventoryItem takes an acknowledgement handler. SaveManager.Save compares
 * the connection's TargetServer with Offline and writes the local save only in that case.
 */
using System;
using System.Collections.Generic;
using Torvono.Stage;

namespace Torvono
{
    /// <summary>
    /// A game server the client plays through: the offline sandbox or an online stage server.
    /// </summary>
    public interface ICombatServer
    {
        public enum CombatServerEnum
        {
            Offline,
            Stage,
            Localhost,
            Prod,
            /// <summary>
            /// Public shares Prod's underlying value, so the two name the same target and compare
            /// equal.
            /// </summary>
            Public = Prod
        }

        public class ConnectionContext
        {
            public string deviceId;
        }

        [Serializable]
        public class PlayContext
        {
            public string name;
            public string userId;
            public string target;
            public bool isDungeon;
            public int bracketIndex;
            /// <summary>
            /// bracketIndex and dungeonIndex are the same pair SaveData keeps for completed
            /// dungeons.
            /// </summary>
            public int dungeonIndex;
        }

        List<UserMetadata> LobbyUsers { get; }
        bool IsConnected { get; }

        bool Connect(Action onConnected, Action<ErrorData> onError, ConnectionContext connectionContext);
        void Disconnect();
        void FindMatch(Action onSuccess, Action onFail, PlayContext playContext);
        void CancelMatch(Action onSuccess, Action onFail);
        void OnMessageReceived(string key, string json);
        void SendMessageToClient(string key, ContractBase contract);
        void SendMessageToClient(string key, string json);
        string GetServerName();
        void SendChatMessage(string userId, string message);
        void SendPosition(int x, int y, int z);
        void SendUpdatePrimaryProfile(int amount);
        void SendUpdateSecondaryProfile(int amount);
        void UseEnergy();
        void ChangeUsername(string username);
        void ChangeActiveCreature(string creatureId);
        void AddInventoryItem(string id, int amount, Action<AddInventoryItemContractAcknowledgement> response);
        void CompleteDungeon(int bracketIndex, int dungeonIndex);
        void UpdateCreature(string id, int exp, int level, int evo);
    }
}
