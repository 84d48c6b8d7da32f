// Stand-in for the Unity engine (UnityEngine.Application): a phone-like app environment with a data folder on disk.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string version = "1.0";
        public static string LastOpenedUrl;
        public static bool QuitRequested;
        public static int targetFrameRate = -1;
        /// <summary>
        /// Platform, system language and reachability are settable fields fixed at start; Unity
        /// reports them from the device running the player.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static string persistentDataPath
        {
            get
            {
                var p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "DriftRacing");
                Directory.CreateDirectory(p);
                return p;
            }
        }

        public static void OpenURL(string url) { LastOpenedUrl = url; Debug.Log("OpenURL: " + url); }
        public static void Quit() { QuitRequested = true; Debug.Log("Application.Quit"); }
    }
}
