// Stand-in for Unity's UnityEngine.Networking.UnityWebRequestTexture: a request whose body is decoded into a Texture2D.
namespace UnityEngine.Networking
{
    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, new DownloadHandlerTexture());
    }
}
