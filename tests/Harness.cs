// Test host: starts the scene map from a clean engine, with a fresh data folder and every web request
// sent through a proxy on this machine, and steps frames until the scripts have done their part.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using UnityHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class Harness
    {
        public const int WebPort = 18080;
        public static readonly List<string> Log = new List<string>();

        static Harness()
        {
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + WebPort);
            Engine.LineLogged += line =>
            {
                lock (Log)
                {
                    Log.Add(line);
                }
            };
        }

        public static void Start()
        {
            Engine.Reset();
            lock (Log)
            {
                Log.Clear();
            }
            AppSettings.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Player.SceneMap.Register();
            Engine.LoadScene(Player.SceneMap.FirstScene);
        }

        /// <summary>Steps frames of 1/60 s until the condition holds or the wall-clock time runs out.</summary>
        public static bool RunUntil(Func<bool> condition, double seconds = 10)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            while (DateTime.UtcNow < end)
            {
                if (condition())
                {
                    return true;
                }
                Engine.Step(1f / 60f);
                Thread.Sleep(1);
            }
            return condition();
        }

        public static bool Shows(string text)
        {
            return Engine.Show(text).Count > 0;
        }
    }
}
