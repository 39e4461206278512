// Stand-in for Best HTTP's MsgPackParser: the parser a manager is told to use; the in-process connection carries JSON tokens instead.
namespace BestHTTP.SocketIO3.Parsers
{
    public class MsgPackParser
    {
    }
}
