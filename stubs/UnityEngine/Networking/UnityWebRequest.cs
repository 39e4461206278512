// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest: file:// URLs and local paths are read from disk; any other URL fails, as there is no network here.
using System;
using System.IO;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError
        }

        internal UnityWebRequest(string url, DownloadHandler downloadHandler)
        {
            this.url = url;
            this.downloadHandler = downloadHandler;
        }

        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; }
        public string error { get; private set; }

        // The request completes at once: the operation handed back is already done.
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation(this);
            string path = null;
            if (Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
            {
                if (uri.IsFile) path = uri.LocalPath;
            }
            else if (!string.IsNullOrEmpty(url))
            {
                path = url;
            }

            if (path == null)
            {
                Fail(Result.ConnectionError, "Cannot resolve destination host");
            }
            else if (!File.Exists(path))
            {
                Fail(Result.ConnectionError, "Cannot connect to destination host");
            }
            else
            {
                downloadHandler?.Receive(File.ReadAllBytes(path));
                result = Result.Success;
            }

            operation.Finish();
            return operation;
        }

        private void Fail(Result failure, string message)
        {
            result = failure;
            error = message;
        }
    }
}
