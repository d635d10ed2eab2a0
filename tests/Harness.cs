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
        public static Servers.GameServer Game;
        public static Servers.WebServer Web;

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

        /// <summary>Starts the game-server and web stand-ins afresh (the web one on the given data folder, else its
        /// own), then the first scene.</summary>
        public static void StartOnline(string dataFolder = null)
        {
            StopServers();
            Servers.Accounts.Clear();
            Game = new Servers.GameServer(Servers.GameServer.DefaultPort);
            Web = new Servers.WebServer(WebPort, dataFolder ?? Servers.WebServer.DefaultDataFolder);
            Game.Start();
            Web.Start();
            Start();
        }

        public static void StopServers()
        {
            if (Game != null)
            {
                Game.Stop();
                Web.Stop();
                Game = null;
                Web = null;
            }
        }

        /// <summary>Starts the first scene from a clean engine; keepData keeps the saved PlayerPrefs (a new start of the app).</summary>
        public static void Start(bool keepData = false)
        {
            Engine.Reset();
            lock (Log)
            {
                Log.Clear();
            }
            // A new start of the app: GUIManager's listeners (a static of the project) start empty again.
            typeof(GUIManager).GetField("m_sInstance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
            if (!keepData)
            {
                AppSettings.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            }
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

        /// <summary>Runs the start-up with both stand-ins until the login scene is connected to the game server.</summary>
        public static void ToLogin()
        {
            StartOnline();
            Assert.True(RunUntil(() => Engine.ActiveSceneName == "LoginScene" && ServerConnection.Instance.sfs != null && ServerConnection.Instance.sfs.IsConnected));
            RunUntil(() => false, 0.2);
        }

        /// <summary>Logs in with play now and waits for the new lobby.</summary>
        public static void LoginAsGuest()
        {
            ToLogin();
            Engine.Find<LoginManager>().OnPlayNowBtnClicked();
            Assert.True(RunUntil(() => Engine.ActiveSceneName == "ListGameScene"));
        }

        public static bool Received(string request)
        {
            lock (Game.Received)
            {
                return Game.Received.Exists(r => r.StartsWith(request, StringComparison.Ordinal));
            }
        }

        public static bool Requested(string url)
        {
            lock (Web.Requests)
            {
                return Web.Requests.Exists(r => r.Contains(url));
            }
        }

        public static bool Shows(string text)
        {
            return Engine.Show(text).Count > 0;
        }

        /// <summary>The account the scripts logged in with.</summary>
        public static Servers.Account Me
        {
            get { return Servers.Accounts.Find(a => a.Name == UnityEngine.PlayerPrefs.GetString("SELRILIA.LoginName")); }
        }

        /// <summary>Logs in with play now, then opens the old lobby as the game scenes' exits do.</summary>
        public static void ToOldLobby()
        {
            LoginAsGuest();
            Engine.LoadScene("HiloLobbyScene");
            RunUntil(() => false, 0.2);
        }

        /// <summary>Logs another user in with its own SmartFox client (events dispatched as they arrive).</summary>
        public static Sfs2X.SmartFox LoginOther(Servers.Account account)
        {
            Sfs2X.SmartFox other = new Sfs2X.SmartFox();
            other.ThreadSafeMode = false;
            bool loggedIn = false;
            other.AddEventListener(Sfs2X.Core.SFSEvent.LOGIN, e => loggedIn = true);
            other.AddEventListener(Sfs2X.Core.SFSEvent.CONNECTION, e =>
            {
                Sfs2X.Entities.Data.SFSObject session = new Sfs2X.Entities.Data.SFSObject();
                session.PutUtfString("session", Servers.Accounts.NewSession(account));
                other.Send(new Sfs2X.Requests.LoginRequest(account.Name, string.Empty, "ProjectG", session));
            });
            other.Connect("127.0.0.1", Servers.GameServer.DefaultPort);
            Assert.True(RunUntil(() => loggedIn));
            return other;
        }

        /// <summary>Another user, on its own client, takes a seat at a table of the game.</summary>
        public static Sfs2X.SmartFox SeatOther(Servers.Account account, string groupId)
        {
            Sfs2X.SmartFox other = LoginOther(account);
            other.Send(new Sfs2X.Requests.ExtensionRequest("subcribeGroup", Obj("groupId", groupId)));
            other.Send(new Sfs2X.Requests.ExtensionRequest("autoJR", new Sfs2X.Entities.Data.SFSObject()));
            Assert.True(RunUntil(() => other.LastJoinedRoom != null && other.LastJoinedRoom.IsGame));
            return other;
        }

        /// <summary>An SFSObject from alternating keys and values, typed as the server puts them; int[], long[] and
        /// SFSObject[] become arrays.</summary>
        public static Sfs2X.Entities.Data.SFSObject Obj(params object[] keysAndValues)
        {
            Sfs2X.Entities.Data.SFSObject obj = new Sfs2X.Entities.Data.SFSObject();
            for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
            {
                string key = (string)keysAndValues[i];
                switch (keysAndValues[i + 1])
                {
                    case bool b: obj.PutBool(key, b); break;
                    case int n: obj.PutInt(key, n); break;
                    case long n: obj.PutLong(key, n); break;
                    case double d: obj.PutDouble(key, d); break;
                    case string text: obj.PutUtfString(key, text); break;
                    case Sfs2X.Entities.Data.ISFSObject o: obj.PutSFSObject(key, o); break;
                    case Sfs2X.Entities.Data.ISFSArray a: obj.PutSFSArray(key, a); break;
                    case int[] values: obj.PutSFSArray(key, Ints(values)); break;
                    case long[] values: obj.PutSFSArray(key, Longs(values)); break;
                    case Sfs2X.Entities.Data.SFSObject[] items:
                        Sfs2X.Entities.Data.SFSArray array = new Sfs2X.Entities.Data.SFSArray();
                        foreach (Sfs2X.Entities.Data.SFSObject item in items)
                        {
                            array.AddSFSObject(item);
                        }
                        obj.PutSFSArray(key, array);
                        break;
                }
            }
            return obj;
        }

        /// <summary>What the game server pushes: {err_code 0, err_msg "", data}.</summary>
        public static Sfs2X.Entities.Data.SFSObject Reply(Sfs2X.Entities.Data.SFSObject data)
        {
            return Obj("err_code", 0, "err_msg", string.Empty, "data", data);
        }

        public static Sfs2X.Entities.Data.SFSArray Ints(params int[] values)
        {
            Sfs2X.Entities.Data.SFSArray array = new Sfs2X.Entities.Data.SFSArray();
            foreach (int v in values)
            {
                array.AddInt(v);
            }
            return array;
        }

        public static Sfs2X.Entities.Data.SFSArray Longs(params long[] values)
        {
            Sfs2X.Entities.Data.SFSArray array = new Sfs2X.Entities.Data.SFSArray();
            foreach (long v in values)
            {
                array.AddLong(v);
            }
            return array;
        }

        /// <summary>Cards as the banker games' pushes carry them: [{value}].</summary>
        public static Sfs2X.Entities.Data.SFSArray Cards(params int[] values)
        {
            Sfs2X.Entities.Data.SFSArray cards = new Sfs2X.Entities.Data.SFSArray();
            foreach (int v in values)
            {
                cards.AddSFSObject(Obj("value", v));
            }
            return cards;
        }
    }
}
