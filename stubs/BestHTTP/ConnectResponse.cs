// Stand-in for Best HTTP's socket.io ConnectResponse: what the Connect event carries.
namespace BestHTTP.SocketIO3.Events
{
    public class ConnectResponse
    {
        public string sid;
    }
}
