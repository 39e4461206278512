// Part of the stand-in for the online game server: what it answers. Profiles are kept by device id for the life of
// the process; the lobby is the signed-in connections; chat and moves are relayed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace BestHTTP.SocketIO3.InProcess
{
    public sealed partial class InProcessGameServer
    {
        private const int MaxEnergy = 10;
        private const int EnergyPerDungeon = 1;
        private const int StartingSecondaryCurrency = 500;
        private const int AttributeSlots = 4;
        // Tenths of a unit a second: the usual speed of 7.
        private const int StarterSpeed = 70;

        private readonly Dictionary<string, JObject> _profilesByDevice = new Dictionary<string, JObject>();
        private readonly Dictionary<InProcessConnection, JObject> _signedIn = new Dictionary<InProcessConnection, JObject>();

        private void ServeGame()
        {
            _handlers["AUTHORIZE"] = Authorize;
            _handlers["CHAT_MESSAGE"] = (from, packet) => Serve(from, profile => EmitTo(_signedIn.Keys, "CHAT_MESSAGE", packet.Args[0]));
            _handlers["ON_MOVE"] = (from, packet) => Serve(from, profile => Move(from, profile, (JObject)packet.Args[0]));
            _handlers["UPDATE_PROFILE"] = (from, packet) => Serve(from, profile => UpdateProfile(from, profile, (JObject)packet.Args[0]));
            _handlers["UPDATE_CREATURE"] = (from, packet) => Serve(from, profile => UpdateCreature(from, profile, (JObject)packet.Args[0]));
            _handlers["DECREASE_ENERGY"] = (from, packet) => Serve(from, profile =>
                profile["energy"] = Math.Max(0, (int)profile["energy"] - EnergyPerDungeon));
            _handlers["COMPLETED_DUNGEON"] = (from, packet) => Serve(from, profile => CompleteDungeon(profile, (JObject)packet.Args[0]));
            _handlers["ADD_INVENTORY_ITEM"] = (from, packet) => Serve(from, profile => AddInventoryItem(profile, packet));
        }

        // Only a signed-in connection is served.
        private void Serve(InProcessConnection from, Action<JObject> action)
        {
            if (_signedIn.TryGetValue(from, out JObject profile))
                action(profile);
        }

        private static void Log(InProcessConnection from, InProcessPacket packet) =>
            Debug.Log($"[game server] {packet.EventName} from {from.Id} {string.Join(" ", packet.Args.Select(arg => arg.ToString(Formatting.None)))}");

        /// <summary>The device's profile (a new device gets a new one), then the lobby; the others hear of the newcomer.</summary>
        private void Authorize(InProcessConnection from, InProcessPacket packet)
        {
            string deviceId = (string)packet.Args[0]["deviceId"];
            bool known = _profilesByDevice.TryGetValue(deviceId, out JObject profile);
            if (!known)
                _profilesByDevice[deviceId] = profile = NewProfile();
            Debug.Log($"[game server] {(known ? "known" : "new")} profile {profile["id"]} for device {deviceId}: {profile["name"]}, "
                + $"energy {profile["energy"]}, at {profile["x"]} {profile["y"]} {profile["z"]}, dungeons {profile["completedDungeons"].ToString(Formatting.None)}");

            List<InProcessConnection> others = _signedIn.Keys.ToList();
            _signedIn[from] = profile;
            from.Emit("PROFILE", profile);
            from.Emit("LOBBY", new JObject { ["items"] = new JArray(others.Select(other => LobbyUser(_signedIn[other]))) });
            EmitTo(others, "PLAYER_CONNECTED", LobbyUser(profile));
        }

        private void Left(InProcessConnection connection)
        {
            if (_signedIn.Remove(connection, out JObject profile))
                EmitTo(_signedIn.Keys, "PLAYER_DISCONNECTED", new JObject { ["id"] = profile["id"] });
        }

        private void Move(InProcessConnection from, JObject profile, JObject move)
        {
            profile["x"] = move["x"];
            profile["y"] = move["y"];
            profile["z"] = move["z"];
            // Moves go out in hundredths of a unit.
            EmitToOthers(from, "MOVED", new JObject { ["id"] = profile["id"], ["x"] = (float)move["x"] * 100, ["y"] = (float)move["y"] * 100, ["z"] = (float)move["z"] * 100 });
        }

        /// <summary>Name and currencies as sent; the lobby creature only if the profile owns it.</summary>
        private void UpdateProfile(InProcessConnection from, JObject profile, JObject update)
        {
            foreach (JProperty change in update.Properties())
            {
                if (change.Name == "name" || change.Name == "primaryCurrency" || change.Name == "secondaryCurrency"
                    || change.Name == "lobbyCreatureId" && Creature(profile, (string)change.Value) != null)
                    profile[change.Name] = change.Value;
            }
            if (update["name"] != null || update["lobbyCreatureId"] != null)
                EmitToOthers(from, "PLAYER_UPDATED", LobbyUser(profile));
        }

        private void UpdateCreature(InProcessConnection from, JObject profile, JObject update)
        {
            JObject creature = Creature(profile, (string)update["id"]);
            if (creature == null)
                return;
            creature["experience"] = update["experience"];
            creature["level"] = update["level"];
            creature["evolution"] = update["evolution"];
            if ((string)profile["lobbyCreatureId"] == (string)creature["id"])
                EmitToOthers(from, "PLAYER_UPDATED", LobbyUser(profile));
        }

        private static void CompleteDungeon(JObject profile, JObject completion)
        {
            var completed = (JArray)profile["completedDungeons"];
            if (!completed.Any(done => JToken.DeepEquals(done, completion)))
                completed.Add(completion);
        }

        private static void AddInventoryItem(JObject profile, InProcessPacket packet)
        {
            var item = new JObject { ["itemId"] = packet.Args[0]["itemId"], ["uniqueId"] = Guid.NewGuid().ToString(), ["amount"] = packet.Args[0]["amount"] };
            ((JArray)profile["inventory"]).Add(item);
            packet.Acknowledge(new JObject { ["ok"] = true, ["item"] = item });
        }

        /// <summary>
        /// A new profile with one starting creature, drawn from the distributable creatures of the server's file bucket,
        /// with its speed and attributes of the stats the database names.
        /// </summary>
        private static JObject NewProfile()
        {
            JObject[] starters = Directory.GetFiles(Path.Combine(Resources.AssetRoot, "Balance", "zees"), "*.json")
                .Select(file => JObject.Parse(File.ReadAllText(file)))
                .Where(zee => (bool)zee["distributable"]).ToArray();
            JObject starter = starters[UnityEngine.Random.Range(0, starters.Length)];
            var stats = (JArray)JObject.Parse(File.ReadAllText(Path.Combine(Resources.AssetRoot, "Databases", "Characters.json")))["availableStats"];
            var creature = new JObject
            {
                ["id"] = Guid.NewGuid().ToString(), ["name"] = starter["id"], ["type"] = starter["type"], ["visual"] = starter["id"],
                ["level"] = 1, ["evolution"] = 1, ["experience"] = 0, ["stats"] = new JObject { ["speed"] = StarterSpeed },
                ["attributes"] = new JArray(Enumerable.Range(0, AttributeSlots).Select(slot => new JObject { ["stat"] = stats[UnityEngine.Random.Range(0, stats.Count)], ["rarity"] = 0 }))
            };
            return new JObject
            {
                ["id"] = Guid.NewGuid().ToString(), ["name"] = "Player " + UnityEngine.Random.Range(1000, 10000),
                ["lobbyCreatureId"] = creature["id"], ["energy"] = MaxEnergy, ["energyRefreshTime"] = 0,
                ["primaryCurrency"] = 0, ["secondaryCurrency"] = StartingSecondaryCurrency, ["creatures"] = new JArray(creature),
                ["x"] = 0, ["y"] = 0, ["z"] = 0, ["inventory"] = new JArray(), ["completedDungeons"] = new JArray(),
                ["config"] = new JObject { ["MAX_ENERGY"] = MaxEnergy, ["ENERGY_PER_DUNGEON"] = EnergyPerDungeon }
            };
        }

        private static JObject Creature(JObject profile, string id) =>
            profile["creatures"].Cast<JObject>().FirstOrDefault(creature => (string)creature["id"] == id);

        /// <summary>The user as the lobby shows it: name, position and lobby creature.</summary>
        private static JObject LobbyUser(JObject profile) => new JObject
        {
            ["id"] = profile["id"], ["name"] = profile["name"], ["x"] = profile["x"], ["y"] = profile["y"], ["z"] = profile["z"],
            ["creature"] = Creature(profile, (string)profile["lobbyCreatureId"])
        };

        private void EmitToOthers(InProcessConnection from, string eventName, JToken payload) =>
            EmitTo(_signedIn.Keys.Where(connection => connection != from), eventName, payload);

        private static void EmitTo(IEnumerable<InProcessConnection> connections, string eventName, JToken payload)
        {
            foreach (InProcessConnection connection in connections.ToList())
                connection.Emit(eventName, payload);
        }
    }
}
