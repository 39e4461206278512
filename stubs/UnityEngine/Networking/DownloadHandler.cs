// Stand-in for Unity's UnityEngine.Networking.DownloadHandler and DownloadHandlerTexture: what a request does with the bytes it received.
using System;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal virtual void Receive(byte[] bytes)
        {
        }
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; private set; }

        internal override void Receive(byte[] bytes)
        {
            // LoadImage sizes the texture to the image.
            texture = new Texture2D(2, 2);
            texture.LoadImage(bytes);
        }

        // A request that did not succeed has no content: this throws with the request's error.
        public static Texture2D GetContent(UnityWebRequest www)
        {
            if (www.result == UnityWebRequest.Result.InProgress)
                throw new InvalidOperationException("The UnityWebRequest has not finished.");
            if (www.result != UnityWebRequest.Result.Success)
                throw new InvalidOperationException(www.error);
            return ((DownloadHandlerTexture)www.downloadHandler).texture;
        }
    }
}
