// Part of the stand-in for the online game server: one event a client emitted, as the server receives it.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace BestHTTP.SocketIO3.InProcess
{
    public sealed class InProcessPacket
    {
        private Action<JToken[]> _acknowledgement;

        internal InProcessPacket(string nsp, string eventName, JToken[] args, Action<JToken[]> acknowledgement)
        {
            Namespace = nsp;
            EventName = eventName;
            Args = args;
            _acknowledgement = acknowledgement;
        }

        public string Namespace { get; }

        public string EventName { get; }

        /// <summary>The emitted values as JSON, as they crossed the connection.</summary>
        public IReadOnlyList<JToken> Args { get; }

        public bool ExpectsAcknowledgement => _acknowledgement != null;

        /// <summary>Answers the client's acknowledgement callback, on a later frame; only the first answer counts.</summary>
        public void Acknowledge(params object[] args)
        {
            Action<JToken[]> acknowledgement = _acknowledgement;
            if (acknowledgement == null)
                return;
            _acknowledgement = null;
            var tokens = new JToken[args.Length];
            for (int i = 0; i < args.Length; i++)
                tokens[i] = Socket.ToToken(args[i]);
            InProcessGameServer.Instance.Post(() =>
            {
                try
                {
                    acknowledgement(tokens);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            });
        }
    }
}
