// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest: file:// URLs and local paths are read from disk; any other URL fails, as there is no network here.
// The setting LocalFolders.json (beside the program) points a web address at a local folder (relative to the program's
// folder): a URL under that address reads the file under the folder, so the icon server is stubs/IconServer.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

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
        private static Dictionary<string, string> s_LocalFolders;

        // The URL read from its local folder when the setting names its address, else the URL itself.
        private static string Local(string url)
        {
            string setting = Path.Combine(AppContext.BaseDirectory, "LocalFolders.json");
            s_LocalFolders ??= File.Exists(setting)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(setting))
                : new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> folder in s_LocalFolders)
            {
                if (url != null && url.StartsWith(folder.Key + "/"))
                {
                    return Path.Combine(AppContext.BaseDirectory, folder.Value, url.Substring(folder.Key.Length + 1));
                }
            }
            return url;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation(this);
            string path = null;
            string url = Local(this.url);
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
