// Stand-in for Unity's UnityEngine.Application: the data folder (GAME_DATA_PATH, else ./PersistentData), a playing,
// non-mobile player; OpenURL and Quit only print.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = "PersistentData";
                path = Path.GetFullPath(path);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static bool isPlaying => true;

        public static bool isMobilePlatform => false;

        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);

        public static void Quit() => Console.WriteLine("Application.Quit");
    }
}
