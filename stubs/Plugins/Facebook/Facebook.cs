// Stand-in for the Facebook SDK for Unity (Facebook.Unity): signs in a local user, kept under
// Application.persistentDataPath; nothing leaves this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public interface IResult
    {
        string Error { get; }

        bool Cancelled { get; }

        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    public interface IShareResult : IResult
    {
        string PostId { get; }
    }

    public class AccessToken
    {
        public AccessToken(string tokenString, string userId, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            Permissions = new List<string>(permissions ?? new string[0]);
        }

        public static AccessToken CurrentAccessToken { get; set; }

        public string TokenString { get; private set; }

        public string UserId { get; private set; }

        public IEnumerable<string> Permissions { get; private set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// The stub's tokens carry no expiration time, so a user stays logged in here until LogOut,
        /// while the SDK's tokens do expire.
        /// </summary>
        public static bool IsLoggedIn
        {
            get { return IsInitialized && AccessToken.CurrentAccessToken != null; }
        }

        /// <summary>
        /// Marks the SDK ready and calls onInitComplete before returning, whereas the SDK
        /// initialises asynchronously and calls it later; onHideUnity and authResponse are ignored,
        /// so no hide or show callback ever arrives.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        /// <summary>Would log an app activation event; there is no analytics service here.</summary>
        public static void ActivateApp()
        {
        }

        /// <summary>Signs in the local user of this machine.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LoginResult result;
            if (!IsInitialized)
            {
                result = new LoginResult(null, "FB.Init() has not been called");
            }
            else
            {
                // The local user (its id, then its token) lasts across starts, so the web stand-in finds the same account.
                string path = Path.Combine(Application.persistentDataPath, "FacebookUser.txt");
                if (!File.Exists(path))
                {
                    File.WriteAllLines(path, new[] { RandomNumber(15), RandomHex(32) });
                }
                string[] user = File.ReadAllLines(path);
                // The token gets exactly the permissions that were asked for, with no login
                // dialog, whereas the SDK grants only what the user accepts in its dialog.
                AccessToken token = new AccessToken(user[1], user[0], permissions);
                AccessToken.CurrentAccessToken = token;
                result = new LoginResult(token, null);
            }
            if (callback != null)
            {
                callback(result);
            }
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>The Graph API needs the network, which this build does not use: every query answers with an error.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData)
        {
            if (callback != null)
            {
                callback(new GraphResult("Graph API is not available in this build"));
            }
        }

        /// <summary>Shares the link by printing it; a share needs a signed-in user.</summary>
        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            ShareResult result;
            if (!IsLoggedIn)
            {
                result = new ShareResult("Not logged in", contentURL);
            }
            else
            {
                UnityHost.Engine.Print("Facebook share: " + (contentURL != null ? contentURL.ToString() : "(no link)")
                    + (string.IsNullOrEmpty(contentTitle) ? string.Empty : " \"" + contentTitle + "\""));
                result = new ShareResult(null, contentURL);
            }
            if (callback != null)
            {
                callback(result);
            }
        }

        private static string RandomHex(int bytes)
        {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();
        }

        private static string RandomNumber(int digits)
        {
            char[] chars = new char[digits];
            chars[0] = (char)('1' + RandomNumberGenerator.GetInt32(9));
            for (int index = 1; index < digits; index++)
            {
                chars[index] = (char)('0' + RandomNumberGenerator.GetInt32(10));
            }
            return new string(chars);
        }

        private static string ErrorJson(string error)
        {
            return JsonSerializer.Serialize(new Dictionary<string, object> { { "error", error } });
        }

        private sealed class LoginResult : ILoginResult
        {
            public LoginResult(AccessToken token, string error)
            {
                AccessToken = token;
                Error = error;
                if (error != null)
                {
                    RawResult = ErrorJson(error);
                }
                else
                {
                    RawResult = JsonSerializer.Serialize(new Dictionary<string, object>
                    {
                        { "access_token", token.TokenString },
                        { "user_id", token.UserId },
                        { "permissions", string.Join(",", token.Permissions) }
                    });
                }
            }

            public AccessToken AccessToken { get; private set; }

            public string Error { get; private set; }

            public bool Cancelled
            {
                // There is no dialog to dismiss, so a login here is never reported as cancelled.
                get { return false; }
            }

            public string RawResult { get; private set; }
        }

        private sealed class GraphResult : IGraphResult
        {
            public GraphResult(string error)
            {
                Error = error;
                RawResult = ErrorJson(error);
            }

            public Texture2D Texture
            {
                get { return null; }
            }

            public string Error { get; private set; }

            public bool Cancelled
            {
                get { return false; }
            }

            public string RawResult { get; private set; }
        }

        private sealed class ShareResult : IShareResult
        {
            public ShareResult(string error, Uri link)
            {
                Error = error;
                RawResult = error != null
                    ? ErrorJson(error)
                    : JsonSerializer.Serialize(new Dictionary<string, object> { { "shared", link != null ? link.ToString() : null } });
            }

            // Nothing is posted anywhere, so there is no post id.
            public string PostId
            {
                get { return null; }
            }

            public string Error { get; private set; }

            public bool Cancelled
            {
                get { return false; }
            }

            public string RawResult { get; private set; }
        }
    }
}
