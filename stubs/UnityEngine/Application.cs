// Stand-in for Unity's Application class (paths, version, platform, OpenURL, Quit), with the host's settings in UnityHost.AppSettings.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static event Action quitting;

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
                    string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                    if (string.IsNullOrEmpty(home))
                    {
                        home = Path.GetTempPath();
                    }
                    path = Path.Combine(home, ".config", "unity3d", "Game");
                }
                path = UnityPath(Path.GetFullPath(path));
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string dataPath
        {
            get
            {
                string path = UnityHost.AppSettings.DataPath;
                if (string.IsNullOrEmpty(path))
                {
                    // A Linux player keeps its data next to the executable, in "<executable name>_Data".
                    System.Reflection.Assembly entry = System.Reflection.Assembly.GetEntryAssembly();
                    string exeName = entry != null ? entry.GetName().Name : Path.GetFileNameWithoutExtension(Environment.ProcessPath ?? "Game");
                    path = Path.Combine(AppContext.BaseDirectory, exeName + "_Data");
                }
                return UnityPath(Path.GetFullPath(path));
            }
        }

        public static string version
        {
            get { return UnityHost.AppSettings.Version ?? string.Empty; }
        }

        public static string identifier
        {
            get { return UnityHost.AppSettings.Identifier ?? string.Empty; }
        }

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static void OpenURL(string url)
        {
            UnityHost.Engine.Print("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            if (UnityHost.AppSettings.QuitRequested)
            {
                return;
            }
            UnityHost.AppSettings.QuitRequested = true;
            UnityHost.Engine.Print("Application.Quit");
            Action handlers = quitting;
            if (handlers != null)
            {
                handlers();
            }
        }

        // Unity reports paths with forward slashes and no trailing separator.
        private static string UnityPath(string path)
        {
            path = path.Replace('\\', '/');
            if (path.Length > 1 && path.EndsWith("/", StringComparison.Ordinal))
            {
                path = path.TrimEnd('/');
                if (path.Length == 0)
                {
                    path = "/";
                }
            }
            return path;
        }
    }
}

namespace UnityHost
{
    // Host-side settings read by UnityEngine.Application (and through it by PlayerPrefs and the download cache).
    public static class AppSettings
    {
        // Null: UNITY_PERSISTENT_DATA_PATH if set, else ~/.config/unity3d/Game. PlayerPrefs follow a change.
        public static string PersistentDataPath;

        // Null: "<executable name>_Data" next to the executable.
        public static string DataPath;

        public static string Version = "1.0";

        public static string Identifier = "com.example.cardgame";

        // Set by Application.Quit(); the host decides when to stop its loop. Set it back to false to allow another Quit.
        public static bool QuitRequested;

        // Drops the PlayerPrefs held in memory, so that the next access reads the file again.
        public static void Reload()
        {
            UnityEngine.PlayerPrefs.ReloadFromDisk();
        }
    }
}
