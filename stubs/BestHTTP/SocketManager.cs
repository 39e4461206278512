// Stand-in for Best HTTP's BestHTTP.SocketIO3.SocketManager: a socket.io connection; every server address reaches the in-process game server, no network is used.
using System;
using System.Collections.Generic;
using BestHTTP.SocketIO3.InProcess;
using BestHTTP.SocketIO3.Parsers;
using Newtonsoft.Json.Linq;

namespace BestHTTP.SocketIO3
{
    public class SocketManager
    {
        private readonly Dictionary<string, Socket> _sockets = new Dictionary<string, Socket>();
        private InProcessConnection _connection;

        public SocketManager(Uri uri, SocketOptions options)
        {
            Uri = uri;
            Options = options;
            Socket = GetSocket("/");
            if (options.AutoConnect)
                Open();
        }

        public Uri Uri { get; }

        public SocketOptions Options { get; }

        public MsgPackParser Parser { get; set; }

        /// <summary>The socket of the root namespace "/".</summary>
        public Socket Socket { get; }

        public Socket GetSocket(string nsp)
        {
            if (!_sockets.TryGetValue(nsp, out Socket socket))
            {
                socket = new Socket(this, nsp);
                _sockets[nsp] = socket;
                // Here a socket made after the connection is open gets that connection's id and
                // opens at once, with no handshake. In socket.io, each namespace socket joins
                // through its own connect exchange with the server and gets its own id.
                if (_connection != null && _connection.IsOpen)
                    socket.Opened(_connection.Id);
            }
            return socket;
        }

        /// <summary>Sends the opening request to the server; the sockets connect on a later frame.</summary>
        public void Open()
        {
            if (_connection != null)
                return;
            var request = new HTTPRequest();
            Options.HTTPRequestCustomizationCallback?.Invoke(this, request);
            _connection = InProcessGameServer.Instance.Open(this, request.Headers);
        }

        internal void Handshake(InProcessConnection connection)
        {
            foreach (Socket socket in new List<Socket>(_sockets.Values))
                socket.Opened(connection.Id);
        }

        internal void Send(Socket socket, string eventName, JToken[] args, Action<JToken[]> acknowledgement)
        {
            if (_connection == null || !_connection.IsOpen)
                return;
            var packet = new InProcessPacket(socket.Namespace, eventName, args, acknowledgement);
            InProcessConnection connection = _connection;
            InProcessGameServer.Instance.Post(() => InProcessGameServer.Instance.Receive(connection, packet));
        }

        internal void Deliver(string eventName, JToken[] args)
        {
            // Every server event goes to the root socket only, so sockets of other namespaces
            // never receive events in this stub, unlike socket.io, where the server addresses
            // events to a namespace.
            if (Socket.IsOpen)
                Socket.Dispatch(eventName, args);
        }

        internal void Closed(Socket socket)
        {
            if (socket != Socket || _connection == null)
                return;
            InProcessConnection connection = _connection;
            connection.IsOpen = false;
            InProcessGameServer.Instance.Post(() => InProcessGameServer.Instance.Close(connection));
        }
    }
}
