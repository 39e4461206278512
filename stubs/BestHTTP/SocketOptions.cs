// Stand-in for Best HTTP's BestHTTP.SocketIO3.SocketOptions: the options a SocketManager is made with.
using System;

namespace BestHTTP.SocketIO3
{
    public class SocketOptions
    {
        public bool AutoConnect { get; set; } = true;

        public Action<SocketManager, HTTPRequest> HTTPRequestCustomizationCallback { get; set; }

        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(20);
    }
}
