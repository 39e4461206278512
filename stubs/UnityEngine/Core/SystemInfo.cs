// Stand-in for Unity's UnityEngine.SystemInfo: a device id made once and kept in PlayerPrefs.
using System;

namespace UnityEngine
{
    public static class SystemInfo
    {
        private const string Key = "SystemInfo.deviceUniqueIdentifier";

        public static string deviceUniqueIdentifier
        {
            get
            {
                if (!PlayerPrefs.HasKey(Key))
                {
                    PlayerPrefs.SetString(Key, Guid.NewGuid().ToString("N"));
                    PlayerPrefs.Save();
                }
                return PlayerPrefs.GetString(Key);
            }
        }
    }
}
