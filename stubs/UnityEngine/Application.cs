// Stand-in for Unity's Application class (paths, version, platform, OpenURL), with the host's settings in UnityHost.AppSettings.
using System;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Application
    {
        // Created if missing; without a trailing separator, as Unity reports paths.
        public static string persistentDataPath
        {
            get
            {
                string path = UnityHost.AppSettings.PersistentDataPath;
                if (string.IsNullOrEmpty(path))
                {
                    path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                }
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "Game");
                }
                path = Path.TrimEndingDirectorySeparator(Path.GetFullPath(path));
                Directory.CreateDirectory(path);
                return path;
            }
        }

        // A Linux player keeps its data next to the executable, in "<executable name>_Data".
        public static string dataPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, (Assembly.GetEntryAssembly()?.GetName().Name ?? "Game") + "_Data"); }
        }

        public static string version
        {
            get { return UnityHost.AppSettings.Version; }
        }

        public static string identifier
        {
            get { return UnityHost.AppSettings.Identifier; }
        }

        public static RuntimePlatform platform
        {
            get { return UnityHost.AppSettings.Platform; }
        }

        public static void OpenURL(string url)
        {
            UnityHost.Engine.Print("Application.OpenURL: " + url);
        }
    }
}

namespace UnityHost
{
    // Host-side settings read by UnityEngine.Application (and through it by PlayerPrefs).
    public static class AppSettings
    {
        // Null: UNITY_PERSISTENT_DATA_PATH if set, else ~/.config/unity3d/Game. PlayerPrefs follow a change.
        public static string PersistentDataPath;

        public static string Version = "1.0";

        public static string Identifier = "com.example.cardgame";

        // The player the scripts run in; only a test may set another (the store hands purchases on by platform).
        public static UnityEngine.RuntimePlatform Platform = UnityEngine.RuntimePlatform.LinuxPlayer;
    }
}
