// Stand-in for Best HTTP's BestHTTP.SocketIO3.Error: the payload of the socket's Error event.
namespace BestHTTP.SocketIO3
{
    public class Error
    {
        public string message;
    }
}
