// Stand-in for Best HTTP's BestHTTP.SocketIO3.Socket: one namespace of a socket.io connection, whose other end is the in-process game server.
using System;
using System.Collections.Generic;
using BestHTTP.SocketIO3.Events;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace BestHTTP.SocketIO3
{
    public class Socket
    {
        private readonly SocketManager _manager;
        private readonly Dictionary<string, List<Action<JToken[]>>> _callbacks = new Dictionary<string, List<Action<JToken[]>>>();
        private Action<JToken[]> _acknowledgement;

        internal readonly string Namespace;

        internal Socket(SocketManager manager, string nsp)
        {
            _manager = manager;
            Namespace = nsp;
        }

        public bool IsOpen { get; private set; }

        public string Id { get; private set; }

        public void On<T>(string eventName, Action<T> callback) => Subscribe(eventName, args => callback(FirstAs<T>(args)));

        public void On<T>(SocketIOEventTypes type, Action<T> callback) => On<T>(EventName(type), callback);

        public void On(SocketIOEventTypes type, Action callback) => Subscribe(EventName(type), args => callback());

        /// <summary>The next Emit asks the server to acknowledge it; the callback gets the server's answer.</summary>
        public Socket ExpectAcknowledgement<T>(Action<T> callback)
        {
            _acknowledgement = args => callback(FirstAs<T>(args));
            return this;
        }

        /// <summary>Sends an event to the server; nothing is sent while the socket is not open.</summary>
        public Socket Emit(string eventName, params object[] args)
        {
            Action<JToken[]> acknowledgement = _acknowledgement;
            _acknowledgement = null;
            var tokens = new JToken[args.Length];
            for (int i = 0; i < args.Length; i++)
                tokens[i] = ToToken(args[i]);
            if (IsOpen)
                _manager.Send(this, eventName, tokens, acknowledgement);
            return this;
        }

        public void Disconnect()
        {
            if (!IsOpen)
                return;
            IsOpen = false;
            _manager.Closed(this);
            Dispatch(EventName(SocketIOEventTypes.Disconnect), Array.Empty<JToken>());
        }

        internal void Opened(string sid)
        {
            IsOpen = true;
            // Each namespace socket takes the connection's id here, whereas socket.io gives each
            // namespace socket its own id.
            Id = sid;
            Dispatch(EventName(SocketIOEventTypes.Connect), new JToken[] { new JObject { ["sid"] = sid } });
        }

        internal void Dispatch(string eventName, JToken[] args)
        {
            if (!_callbacks.TryGetValue(eventName, out List<Action<JToken[]>> callbacks))
                return;
            foreach (Action<JToken[]> callback in callbacks.ToArray())
            {
                try
                {
                    callback(args);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal static JToken ToToken(object value) => value == null ? JValue.CreateNull() : JToken.FromObject(value);

        internal static string EventName(SocketIOEventTypes type)
        {
            switch (type)
            {
                case SocketIOEventTypes.Connect: return "connect";
                case SocketIOEventTypes.Disconnect: return "disconnect";
                default: return "connect_error";
            }
        }

        private void Subscribe(string eventName, Action<JToken[]> callback)
        {
            if (!_callbacks.TryGetValue(eventName, out List<Action<JToken[]>> callbacks))
                _callbacks[eventName] = callbacks = new List<Action<JToken[]>>();
            callbacks.Add(callback);
        }

        private static T FirstAs<T>(JToken[] args) => args.Length > 0 ? args[0].ToObject<T>(Reader) : default;

        // A class with no parameterless constructor is made without running one, as the game's serializers do.
        private static readonly JsonSerializer Reader = new JsonSerializer { ContractResolver = new NoConstructorResolver() };

        private class NoConstructorResolver : DefaultContractResolver
        {
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if (objectType.GetConstructor(Type.EmptyTypes) == null)
                    contract.DefaultCreator = () => UnitySerializer.Create(objectType);
                return contract;
            }
        }
    }
}
