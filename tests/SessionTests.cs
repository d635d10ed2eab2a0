/*
 * Covers the session outside a table: logging out from the settings, linking the account to an
 * email, losing the connection, reconnecting, the ping watchdog, and OneSignal setup at start.
 * Each test logs in or restarts through Harness and then checks the scene, the server requests and
 * the stored preferences.
 */
using System.Linq;
using Sfs2X.Requests;
using UnityEngine;
using UnityHost;
using Xunit;

namespace Tests
{
    public class SessionTests
    {
        [Fact]
        public void LogoutFromTheSettingsEndsTheSessionAndReturnsToLogin()
        {
            Harness.LoginAsGuest();
            Engine.Find<ListGameManager>().onClickSetting();
            Engine.Find<SettingController>().OnButtonLogoutClicked();
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "LoginScene"));
            Assert.True(Harness.Received("logout"));
            Assert.True(Harness.Requested("/logout/"));
            // After logout the stored session is an empty string.
            Assert.Equal(string.Empty, PlayerPrefs.GetString("SELRILIA.LoginSession"));
        }

        [Fact]
        public void LinkingTheAccountToAnEmailProtectsIt()
        {
            Harness.LoginAsGuest();
            Engine.Find<ListGameManager>().onClickSetting();
            Engine.Find<SettingController>().onClickLinkAccountEmail();
            LinkAccountController link = Engine.Find<LinkAccountController>();
            link.tx_email_register.text = "guest@example.com";
            link.tx_pass_register.text = "pw";
            // the service can't be reached: the panel comes back with the failure
            Harness.Web.Stop();
            link.OnRegisterClicked();
            Assert.True(Harness.RunUntil(() => link.txMsg.text == TextDefined.TEXT_MSG_REGISTER_FAIL));
            Assert.True(link.gameObject.activeSelf);
            Harness.Web.Start();
            link.OnRegisterClicked();
            Assert.True(Harness.RunUntil(() => link.txMsg.text == TextDefined.TEXT_MSG_REGISTER_DONE));
            Assert.NotNull(Servers.Accounts.Find(a => a.Email == "guest@example.com" && a.Name == PlayerPrefs.GetString("SELRILIA.LoginName")));
        }

        [Fact]
        public void ALostConnectionGoesBackToLogin()
        {
            Harness.LoginAsGuest();
            // Single assumes exactly one logged-in user and throws otherwise.
            Harness.Game.Drop(Harness.Game.LoggedInUsers.Single());
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "LoginScene"));
        }

        [Fact]
        public void RetryShowsTheWaitingOverlayAndResumeHidesIt()
        {
            Harness.ToLogin();
            // Set before logging in, so the dropped user can reconnect within 5 s instead of being
            // sent to login.
            Harness.Game.ReconnectionSeconds = 5;
            Engine.Find<LoginManager>().OnPlayNowBtnClicked();
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "ListGameScene"));
            Harness.RunUntil(() => false, 0.3);
            Harness.Game.Drop(Harness.Game.LoggedInUsers.Single());
            // The waiting overlay must appear while the client reconnects and go away once it
            // resumes, and the scene must stay on the game list. On failure, the message is the
            // whole log.
            Assert.True(Harness.RunUntil(() => Harness.Shows("WaitingPrefab(Clone)")));
            Assert.True(Harness.RunUntil(() => !Harness.Shows("WaitingPrefab(Clone)")));
            Assert.True("ListGameScene" == Engine.ActiveSceneName, string.Join("\n", Harness.Log));
        }

        [Fact]
        public void WithoutPingsForThirtySecondsTheWatchdogGoesBackToLogin()
        {
            Harness.LoginAsGuest();
            // After this single ping the client gets no more, and its watchdog is expected to
            // return to login and log the time-out line.
            ServerConnection.Instance.sfs.Send(new PingPongRequest());
            Assert.True(Harness.RunUntil(() => Harness.Received("pingPong")));
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "LoginScene"));
            Assert.Contains(Harness.Log, l => l.Contains("count down ping pong time out"));
        }

        [Fact]
        public void OneSignalIsInitialisedWithItsHandler()
        {
            // Stops the servers and starts the app again, then waits 0.2 s for OneSignal to
            // initialise and log its line.
            Harness.StopServers();
            Harness.Start();
            Harness.RunUntil(() => false, 0.2);
            Assert.Contains(Harness.Log, l => l.StartsWith("OneSignal initialised"));
            Assert.Equal(OneSignal.OSInFocusDisplayOption.Notification, OneSignal.inFocusDisplayType);
        }
    }
}
