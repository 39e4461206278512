// Stand-in for Best HTTP's SocketIOEventTypes: the socket's own events, besides the named ones.
namespace BestHTTP.SocketIO3.Events
{
    public enum SocketIOEventTypes
    {
        Connect,
        Disconnect,
        Error
    }
}
