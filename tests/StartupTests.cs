/*
 * Covers the start-up path from AwakeScene. With the servers stopped or a needed data file
 * missing, the cannot-connect popup (text containing "Internet") shows and the scene stays; with
 * full data the client reaches LoginScene with config, texts and sprites loaded. Further tests
 * cover a sprite that is no image, a forced update for an older version, the language bundle and
 * the maintenance countdown. DataWithout feeds StartOnline a fresh copy of the web data folder
 * minus one file.
 */
using System;
using System.IO;
using System.Linq;
using UnityHost;
using Xunit;

namespace Tests
{
    public class StartupTests
    {
        [Fact]
        public void AwakeSceneWithNoWebServiceShowsTheCannotConnectPopup()
        {
            Harness.StopServers();
            Harness.Start();
            Assert.Equal("AwakeScene", Engine.ActiveSceneName);
            // On failure, the message lists what Engine.Show(null) returns.
            Assert.True(Harness.RunUntil(() => Harness.Shows("Internet")), string.Join("\n", Engine.Show(null)));
            Assert.Equal("AwakeScene", Engine.ActiveSceneName);
        }

        [Fact]
        public void StartUpLoadsConfigTranslationsAndSpritesThenTheLoginScene()
        {
            Harness.StartOnline();
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "LoginScene"));
            Assert.Equal("127.0.0.1", ConfigClientManager.ClientConfig.host_smartfox);
            Assert.NotEmpty(TextLanguageManager.MapText);
            Assert.NotEmpty(TextureManager.MapTexture);
        }

        [Fact]
        public void AMissingSpriteListOrClientConfigShowsTheCannotConnectPopup()
        {
            // Each file is left out in its own start, and its name is the failure message, so a
            // failure tells which missing file went unnoticed.
            foreach (string file in new[] { "jsonListUrlSprite.json", "jsonConfigClient.json" })
            {
                Harness.StartOnline(DataWithout(file));
                Assert.True(Harness.RunUntil(() => Harness.Shows("Internet")), file);
                Assert.Equal("AwakeScene", Engine.ActiveSceneName);
            }
        }

        [Fact]
        public void ASpriteDownloadThatIsNoImageIsNotSaved()
        {
            Harness.StartOnline(DataWithout("blank.png"));
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "LoginScene"));
            // With blank.png left out the client still reaches login, but no logo.png may be
            // written under the persistent "en" folder.
            Assert.False(File.Exists(Path.Combine(AppSettings.PersistentDataPath, "en", "logo.png")));
        }

        // A copy of the web stand-in's data folder without the named file.
        private static string DataWithout(string file)
        {
            // The "N" format gives 32 hex digits without dashes, so each call gets its own new
            // folder.
            string folder = Path.Combine(Path.GetTempPath(), "game-data-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (string source in Directory.GetFiles(Servers.WebServer.DefaultDataFolder).Where(f => Path.GetFileName(f) != file))
            {
                File.Copy(source, Path.Combine(folder, Path.GetFileName(source)));
            }
            return folder;
        }

        [Fact]
        public void AnOlderAppVersionGetsTheForcedUpdatePopupAndTheStoreLink()
        {
            // Version is shared static state; the finally block puts back "1.0" so later tests are
            // not stopped by the update popup.
            AppSettings.Version = "0.9";
            try
            {
                Harness.StartOnline();
                Assert.True(Harness.RunUntil(() => Harness.Shows("you must update")));
                Assert.Equal("AwakeScene", Engine.ActiveSceneName);
                // Invoking the update callback must log a market link built from the app
                // identifier.
                Engine.Find<ResourceManager>().callBackUpdateClient();
                Assert.Contains(Harness.Log, l => l.Contains("market://details?id=" + AppSettings.Identifier));
            }
            finally
            {
                AppSettings.Version = "1.0";
            }
        }

        [Fact]
        public void TheLanguageBundleOfTheClientConfigIsDownloaded()
        {
            Harness.StartOnline();
            Assert.True(Harness.RunUntil(() => LoadAssetBundle.Instance != null && LoadAssetBundle.Instance.IsDownloadAssetBundleLang));
            // The downloaded bundle must contain the name the client config maps to
            // "event_fb_share_code".
            Assert.True(LoadAssetBundle.Instance.AssetBundleLang.Contains(ConfigClientManager.ClientConfig.mapDesToName["event_fb_share_code"]));
        }

        [Fact]
        public void TheMaintenanceSceneCountsDownThenGoesBackToTheStart()
        {
            Harness.StopServers();
            Harness.Start();
            // Set before the scene loads, so the countdown starts at 2 seconds, shown as
            // 00h:00m:02s, and at its end the client returns to AwakeScene.
            MaintenanceConstant.TimeCountDown = 2;
            Engine.LoadScene("maintenance");
            Assert.True(Harness.RunUntil(() => Harness.Shows("00h:00m:02s")));
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "AwakeScene"));
        }
    }
}
