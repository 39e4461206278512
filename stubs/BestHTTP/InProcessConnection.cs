// Part of the stand-in for the online game server: the server's end of one client's socket.io connection.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace BestHTTP.SocketIO3.InProcess
{
    public sealed class InProcessConnection
    {
        private readonly SocketManager _client;

        internal InProcessConnection(SocketManager client, string id, Dictionary<string, string> headers)
        {
            _client = client;
            Id = id;
            Headers = new Dictionary<string, string>(headers);
        }

        public string Id { get; }

        /// <summary>The headers of the opening request (device-id, wallet, version).</summary>
        public IReadOnlyDictionary<string, string> Headers { get; }

        public bool IsOpen { get; internal set; }

        /// <summary>Sends an event to this client's root socket; it arrives on a later frame.</summary>
        public void Emit(string eventName, params object[] args)
        {
            var tokens = new JToken[args.Length];
            for (int i = 0; i < args.Length; i++)
                tokens[i] = Socket.ToToken(args[i]);
            InProcessGameServer.Instance.Post(() =>
            {
                if (IsOpen)
                    _client.Deliver(eventName, tokens);
            });
        }
    }
}
