// Stand-in for the online game server at the other end of the socket.io connection; it lives in this process and
// carries each event across on the next engine frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BestHTTP.SocketIO3.InProcess
{
    public sealed partial class InProcessGameServer
    {
        public static InProcessGameServer Instance { get; } = new InProcessGameServer();

        // The server's answers (InProcessGameServerRules.cs): one handler per event name a client emits.
        private readonly Dictionary<string, Action<InProcessConnection, InProcessPacket>> _handlers =
            new Dictionary<string, Action<InProcessConnection, InProcessPacket>>();

        private readonly List<InProcessConnection> _connections = new List<InProcessConnection>();
        private readonly List<Action> _inFlight = new List<Action>();
        private int _lastId;

        private InProcessGameServer()
        {
            EngineLoop.FrameTick += DeliverInFlight;
            ServeGame();
        }

        internal InProcessConnection Open(SocketManager client, Dictionary<string, string> headers)
        {
            _lastId++;
            var connection = new InProcessConnection(client, "sid-" + _lastId, headers);
            Post(() =>
            {
                connection.IsOpen = true;
                _connections.Add(connection);
                client.Handshake(connection);
            });
            return connection;
        }

        internal void Receive(InProcessConnection from, InProcessPacket packet)
        {
            if (!_connections.Contains(from))
                return;
            if (_handlers.TryGetValue(packet.EventName, out Action<InProcessConnection, InProcessPacket> handler))
            {
                Log(from, packet);
                handler(from, packet);
            }
        }

        internal void Close(InProcessConnection connection)
        {
            _connections.Remove(connection);
            Left(connection);
        }

        internal void Post(Action delivery)
        {
            _inFlight.Add(delivery);
        }

        private void DeliverInFlight()
        {
            // What is posted while delivering goes on the next frame.
            for (int count = _inFlight.Count; count > 0; count--)
            {
                Action delivery = _inFlight[0];
                _inFlight.RemoveAt(0);
                delivery();
            }
        }
    }
}
