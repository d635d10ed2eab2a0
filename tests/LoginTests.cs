/*
 * Tests the login scene from start to finish through the Harness host. Each test calls the
 * client's UI handlers directly, steps frames with Harness.RunUntil until the active scene, the
 * log or the fake server's record of requests matches, then checks the server's list of logged-in
 * users or PlayerPrefs. Login state carries over between runs through the saved name and session
 * keys in PlayerPrefs, and the restart tests depend on them. Server behaviour is set up by
 * changing Servers.Accounts or Harness.Game before the client acts.
 */
using System.Linq;
using UnityEngine;
using UnityHost;
using Xunit;

namespace Tests
{
    public class LoginTests
    {
        /// <summary>
        /// Fetched on every access, so it resolves to whichever LoginController the current scene
        /// holds, even after a scene load.
        /// </summary>
        private static LoginController Form
        {
            get { return Engine.Find<LoginController>(); }
        }

        [Fact]
        public void ASavedSessionLogsInByItselfOnTheNextStart()
        {
            Harness.LoginAsGuest();
            // Read right after the guest login, so the last assertion can show that the restart
            // logs back into this same account and does not create a new guest.
            string name = PlayerPrefs.GetString("SELRILIA.LoginName");
            Harness.Start(true);
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "ListGameScene"));
            Assert.Contains(name, Harness.Game.LoggedInUsers);
        }

        [Fact]
        public void ASessionTheServerDoesNotKnowIsClearedAndTheFormShows()
        {
            Harness.StartOnline();
            // Planted after the online start. The test expects the client to read these keys when
            // it reaches the login scene and to send them in its login request.
            PlayerPrefs.SetString("SELRILIA.LoginName", "Guest1");
            PlayerPrefs.SetString("SELRILIA.LoginSession", "unknown");
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "LoginScene" && Harness.Received("login")));
            // The server rejects the unknown session. The client is expected to wipe the saved
            // session key in response, after which the login form is visible.
            Assert.True(Harness.RunUntil(() => PlayerPrefs.GetString("SELRILIA.LoginSession") == string.Empty));
            Assert.True(Form._baseForm.activeSelf);
            Assert.Equal("LoginScene", Engine.ActiveSceneName);
        }

        [Fact]
        public void PlayNowCreatesAGuestAndEntersTheLobby()
        {
            Harness.LoginAsGuest();
            Assert.True(Harness.Requested("/login-now/"));
            // Single() also proves that exactly one user is logged in on the server.
            Assert.StartsWith("Guest", Harness.Game.LoggedInUsers.Single());
        }

        [Fact]
        public void EmailLoginDoesNothingWhenEmptyAndRefusesAWrongPassword()
        {
            Harness.ToLogin();
            // The account exists on the server before any input, so both the wrong and the right
            // password attempts below target it.
            Servers.Account account = Servers.Accounts.Create("Player");
            account.Email = "a@example.com";
            account.Password = "secret";
            Engine.Find<LoginManager>().OnLoginEmailClicked();
            // A condition that is never true just runs 0.3 seconds of frames, which gives any
            // request from the empty-form click time to go out before the check that none did.
            Harness.RunUntil(() => false, 0.3);
            Assert.False(Harness.Requested("/login-sdk/"));
            Form.inputEmailLoginForm.text = "a@example.com";
            Form.inputPasswordLoginForm.text = "wrong";
            Engine.Find<LoginManager>().OnLoginEmailClicked();
            // The wrong password must produce the failure popup before the correct password is
            // tried on the same form.
            Assert.True(Harness.RunUntil(() => Harness.Shows("Login Failure")));
            Form.inputPasswordLoginForm.text = "secret";
            Engine.Find<LoginManager>().OnLoginEmailClicked();
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "ListGameScene"));
            Assert.Contains(account.Name, Harness.Game.LoggedInUsers);
        }

        [Fact]
        public void ARegisteredEmailCanLogIn()
        {
            Harness.ToLogin();
            Form.inputEmailRegisterForm.text = "new@example.com";
            Form.inputPasswordRegisterForm.text = "pw1";
            Engine.Find<LoginManager>().OnRegisterClicked();
            Assert.True(Harness.RunUntil(() => Harness.Shows("successfully registered")));
            Form.inputEmailLoginForm.text = "new@example.com";
            Form.inputPasswordLoginForm.text = "pw1";
            Engine.Find<LoginManager>().OnLoginEmailClicked();
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "ListGameScene"));
        }

        [Fact]
        public void FacebookSignsInThroughTheSignInStandInAndAgainToTheSameAccountAfterARestart()
        {
            Harness.ToLogin();
            Engine.Find<LoginManager>().OnFacebookBtnClicked();
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "ListGameScene"));
            Assert.True(Harness.Requested("/login-fb/"));
            string name = Harness.Game.LoggedInUsers.Single();
            // Logs out through the lobby's settings panel. The client should return to the login
            // scene.
            Engine.Find<ListGameManager>().onClickSetting();
            Engine.Find<SettingController>().OnButtonLogoutClicked();
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "LoginScene"));
            Harness.Start(true);
            // Waits for the socket to be connected again, so the second sign-in has a live
            // connection to go through.
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "LoginScene" && ServerConnection.Instance.sfs != null && ServerConnection.Instance.sfs.IsConnected));
            Engine.Find<LoginManager>().OnFacebookBtnClicked();
            Assert.True(Harness.RunUntil(() => Engine.ActiveSceneName == "ListGameScene"));
            // The second sign-in after the restart must reach the same account name that the first
            // one created.
            Assert.Equal(name, Harness.Game.LoggedInUsers.Single());
        }

        [Fact]
        public void ThePolicyButtonOpensThePolicyPage()
        {
            Harness.ToLogin();
            Form.onClickPolicy();
            // Opening a URL is only observed through the host's log line.
            Assert.True(Harness.RunUntil(() => Harness.Log.Any(l => l.Contains("OpenURL: http://site.example/policy/privacy_policy.html"))));
        }

        [Fact]
        public void PreloadAsksForBuddiesConfigProfileTopVipAndGamesThenOpensTheLobby()
        {
            Harness.LoginAsGuest();
            Assert.True(Harness.Received("initBuddyList"));
            Assert.True(Harness.Received("extension getProfiler"));
            Assert.True(Harness.Received("extension topVip"));
            Assert.True(Harness.Received("extension getListGame"));
            Assert.True(Harness.Requested("json_user_config.json"));
            // Eight is the number of games in the fake server's list.
            Assert.Equal(8, LobbyManager.Instance.Games.Count);
            Assert.NotNull(LobbyManager.Instance.UserProfile);
        }

        [Fact]
        public void AProfileOrGameListReplyWithAnErrorShowsTheConnectionPopup()
        {
            foreach (string cmd in new[] { "getProfiler", "getListGame" })
            {
                // Each pass starts again from the login scene, so the second command is tested on
                // a fresh login.
                Harness.ToLogin();
                // the server answers the request with an error instead of the data
                ((System.Collections.IDictionary)typeof(Servers.GameServer).GetField("extensions", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Harness.Game)).Remove(cmd);
                Engine.Find<LoginManager>().OnPlayNowBtnClicked();
                Assert.True(Harness.RunUntil(() => Harness.Received("extension " + cmd)));
                // Pushes an error reply for the command to the single logged-in user, in place of
                // the data it removed.
                Harness.Game.Push(cmd, Harness.Obj("err_code", 1, "err_msg", "failed"), Harness.Game.LoggedInUsers.Single());
                Assert.True(Harness.RunUntil(() => Harness.Shows("Can't Connect to the Internet")), cmd);
                // The client stays on the preload scene and does not go on to the lobby. The cmd
                // argument above names the failing command in the assertion message.
                Assert.Equal("PreloadScene", Engine.ActiveSceneName);
            }
        }
    }
}
