// Stand-in for Best HTTP's BestHTTP.HTTPRequest: the socket's opening request, whose headers the in-process server reads.
using System.Collections.Generic;

namespace BestHTTP
{
    public class HTTPRequest
    {
        internal readonly Dictionary<string, string> Headers = new Dictionary<string, string>();

        public void AddHeader(string name, string value)
        {
            Headers[name] = value;
        }
    }
}
