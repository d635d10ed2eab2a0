// Stand-in for the game's web login and config service: an HTTP proxy on 127.0.0.1 that answers every host the client names, serving the login endpoints and the config files of data/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;

namespace Servers
{
    /// <summary>
    /// A small HTTP/1.1 server that takes proxy-style requests ("GET http://host/path HTTP/1.1") as well as
    /// plain ones, and answers each by its path, whatever the host: the login endpoints of LoginConfig,
    /// the files of the data folder by file name (404 for a config file that it lacks), and 200 with a small
    /// body for anything else. One request per connection (Connection: close).
    /// </summary>
    public class WebServer
    {
        public static readonly string DefaultDataFolder = Path.Combine(AppContext.BaseDirectory, "data");

        // The error codes of the login replies; the client only tells zero from non-zero.
        private const int ErrorSignature = 1;
        private const int ErrorWrongLogin = 2;
        private const int ErrorEmailTaken = 3;
        private const int ErrorNoAccount = 4;

        // The salts the client puts into its signatures, as they stand in its code.
        private const string DeviceSalt = "DEVICE_SIG_SALT_PLACEHOLDER";
        private const string LoginSecret = "LOGIN_SIG_SECRET_PLACEHOLDER";
        private const string LinkSigSalt = "SIG_SALT_PLACEHOLDER";
        private const string LinkTotalSalt = "TOTAL_SIG_SALT_PLACEHOLDER";
        private const string LogoutSecret = "<LOGOUT_SIGN_SECRET>";
        private const string AppId = "100";

        // Plain JSON text: quotes inside strings as \", no \uXXXX for HTML-sensitive characters.
        private static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        // Check-and-create of accounts (a device, a token, an e-mail) runs under this lock.
        private static readonly object accountLock = new object();

        /// <summary>The absolute URL of every request received, in order; lock it to read it while the server runs.</summary>
        public readonly List<string> Requests = new List<string>();

        private readonly int port;
        private readonly string dataFolder;
        private TcpListener listener;
        private volatile bool running;

        public WebServer(int port, string dataFolder)
        {
            this.port = port;
            this.dataFolder = Path.GetFullPath(dataFolder);
        }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            running = true;
            Thread accept = new Thread(AcceptLoop);
            accept.IsBackground = true;
            accept.Name = "WebServer " + port;
            accept.Start();
        }

        public void Stop()
        {
            running = false;
            if (listener != null)
            {
                listener.Stop();
            }
        }

        private void AcceptLoop()
        {
            TcpListener l = listener;
            while (running)
            {
                TcpClient client;
                try
                {
                    client = l.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    break;
                }
                catch (ObjectDisposedException)
                {
                    break;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    client.ReceiveTimeout = 10000;
                    client.SendTimeout = 10000;
                    NetworkStream stream = client.GetStream();
                    Response response = HandleConnection(stream);
                    if (response != null)
                    {
                        Write(stream, response);
                    }
                }
                catch (IOException)
                {
                }
                catch (SocketException)
                {
                }
            }
        }

        // Reads one request (request line, headers, a body if Content-Length says so) and answers it.
        private Response HandleConnection(NetworkStream stream)
        {
            string head = ReadHead(stream);
            if (head == null)
            {
                return null;
            }
            string[] lines = head.Split("\r\n");
            string[] requestLine = lines[0].Split(' ');
            if (requestLine.Length != 3 || !requestLine[2].StartsWith("HTTP/", StringComparison.Ordinal))
            {
                return Text(400, "Bad Request", "bad request");
            }
            Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 1; i < lines.Length; i++)
            {
                int colon = lines[i].IndexOf(':');
                if (colon > 0)
                {
                    headers[lines[i].Substring(0, colon).Trim()] = lines[i].Substring(colon + 1).Trim();
                }
            }
            string lengthText;
            int length;
            if (headers.TryGetValue("Content-Length", out lengthText) && int.TryParse(lengthText, out length) && length > 0)
            {
                ReadBody(stream, length);
            }
            string method = requestLine[0];
            string target = requestLine[1];
            string host;
            if (!target.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && target.StartsWith("/", StringComparison.Ordinal)
                && headers.TryGetValue("Host", out host))
            {
                target = "http://" + host + target;
            }
            Uri url;
            if (!Uri.TryCreate(target, UriKind.Absolute, out url))
            {
                return Text(400, "Bad Request", "bad request");
            }
            lock (Requests)
            {
                Requests.Add(url.AbsoluteUri);
            }
            if (method != "GET" && method != "POST" && method != "HEAD")
            {
                return Text(405, "Method Not Allowed", "method not allowed");
            }
            Response response = Route(url);
            response.HeadOnly = method == "HEAD";
            return response;
        }

        private Response Route(Uri url)
        {
            string path = url.AbsolutePath;
            Dictionary<string, string> query = ParseQuery(url.Query);
            switch (path.TrimEnd('/'))
            {
                case "/login-now":
                    return Json(LoginNow(query));
                case "/login-sdk":
                    return Json(LoginEmail(query));
                case "/login-fb":
                    return Json(LoginFacebook(query));
                case "/register":
                    return Json(Register(query));
                case "/logout":
                    return Json(Logout(query));
            }
            string fileName = Uri.UnescapeDataString(path.Substring(path.LastIndexOf('/') + 1));
            if (fileName.Length > 0 && fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && fileName != "." && fileName != "..")
            {
                string file = Path.Combine(dataFolder, fileName);
                if (File.Exists(file))
                {
                    return new Response(200, "OK", ContentType(fileName), File.ReadAllBytes(file));
                }
            }
            if (fileName.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
            {
                return Text(404, "Not Found", "not found");
            }
            string blank = Path.Combine(dataFolder, "blank.png");
            if (fileName.EndsWith(".png", StringComparison.OrdinalIgnoreCase) && File.Exists(blank))
            {
                return new Response(200, "OK", "image/png", File.ReadAllBytes(blank));
            }
            return Text(200, "OK", "ok");
        }

        // Play now: GET /login-now/?device_id=&timecurrent=&appid=100&sig=MD5(device_id+timecurrent+salt)[&playnow_id=].
        // An unknown or empty device gets a new account; an empty device id is generated here.
        private static Dictionary<string, object> LoginNow(Dictionary<string, string> q)
        {
            string deviceId = Get(q, "device_id");
            string time = Get(q, "timecurrent");
            if (Get(q, "appid") != AppId || Get(q, "sig") != Md5(deviceId + time + DeviceSalt))
            {
                return Error(ErrorSignature, "invalid signature");
            }
            Account account;
            lock (accountLock)
            {
                account = string.IsNullOrEmpty(deviceId) ? null : Accounts.Find(a => a.DeviceId == deviceId);
                if (account == null)
                {
                    account = Accounts.Create("Guest");
                    account.DeviceId = string.IsNullOrEmpty(deviceId) ? Guid.NewGuid().ToString("N") : deviceId;
                }
            }
            return Profile(account);
        }

        // E-mail login: GET /login-sdk/?appid=100&email=&pass=MD5(password+timecurrent)&total_sig=MD5("100"+email+pass+timecurrent+secret)&timecurrent=.
        private static Dictionary<string, object> LoginEmail(Dictionary<string, string> q)
        {
            string email = Get(q, "email");
            string pass = Get(q, "pass");
            string time = Get(q, "timecurrent");
            if (Get(q, "appid") != AppId || Get(q, "total_sig") != Md5(AppId + email + pass + time + LoginSecret))
            {
                return Error(ErrorSignature, "invalid signature");
            }
            Account account = FindByEmail(email);
            if (account == null || pass != Md5(account.Password + time))
            {
                return Error(ErrorWrongLogin, "wrong e-mail or password");
            }
            return Profile(account);
        }

        // Facebook: GET /login-fb/?token=&appid=100&sig=MD5(secret+appid+token) (values in the order of their sorted keys).
        // One account per token.
        private static Dictionary<string, object> LoginFacebook(Dictionary<string, string> q)
        {
            string token = Get(q, "token");
            string appId = Get(q, "appid");
            if (token.Length == 0 || appId != AppId || Get(q, "sig") != Md5(LoginSecret + appId + token))
            {
                return Error(ErrorSignature, "invalid signature");
            }
            Account account;
            lock (accountLock)
            {
                account = Accounts.Find(a => a.FacebookToken == token);
                if (account == null)
                {
                    account = Accounts.Create("Fb");
                    account.FacebookToken = token;
                }
            }
            return Profile(account);
        }

        // GET /register/?email=&password=&device_id=&sig=&time_first_login=&total_sig=, signed
        // sig=MD5(device_id+time+salt1), total_sig=MD5(device_id+email+password+time+sig+salt2). The login
        // screen signs with the device salt and the login secret and gets a new account; the lobby's link-account
        // panel signs with its own two salts and puts the e-mail and password on the account of its device.
        private static Dictionary<string, object> Register(Dictionary<string, string> q)
        {
            string email = Get(q, "email");
            string password = Get(q, "password");
            string deviceId = Get(q, "device_id");
            string time = Get(q, "time_first_login");
            string sig = Get(q, "sig");
            string totalSig = Get(q, "total_sig");
            bool register = sig == Md5(deviceId + time + DeviceSalt) && totalSig == Md5(deviceId + email + password + time + sig + LoginSecret);
            bool link = sig == Md5(deviceId + time + LinkSigSalt) && totalSig == Md5(deviceId + email + password + time + sig + LinkTotalSalt);
            if (!register && !link)
            {
                return Error(ErrorSignature, "invalid signature");
            }
            if (email.Length == 0 || password.Length == 0)
            {
                return Error(ErrorWrongLogin, "e-mail and password are required");
            }
            lock (accountLock)
            {
                if (FindByEmail(email) != null)
                {
                    return Error(ErrorEmailTaken, "this e-mail is already registered");
                }
                Account account;
                if (register)
                {
                    account = Accounts.Create("Player");
                }
                else
                {
                    account = string.IsNullOrEmpty(deviceId) ? null : Accounts.Find(a => a.DeviceId == deviceId);
                    if (account == null || !string.IsNullOrEmpty(account.Email))
                    {
                        return Error(ErrorNoAccount, "no account of this device to link");
                    }
                }
                account.Email = email;
                account.Password = password;
            }
            return Reply(0, "ok", string.Empty);
        }

        // GET /logout/?session=&timecurrent=&sig=MD5(session+timecurrent+secret): the session ends.
        private static Dictionary<string, object> Logout(Dictionary<string, string> q)
        {
            string session = Get(q, "session");
            if (Get(q, "sig") != Md5(session + Get(q, "timecurrent") + LogoutSecret))
            {
                return Error(ErrorSignature, "invalid signature");
            }
            Account account = session.Length == 0 ? null : Accounts.Find(a => a.Session == session);
            if (account == null)
            {
                return Error(ErrorNoAccount, "no such session");
            }
            account.Session = null;
            return Reply(0, "ok", string.Empty);
        }

        private static Account FindByEmail(string email)
        {
            return Accounts.Find(a => a.Email != null && string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase));
        }

        // A successful login: a new session, and the profile LoginManager reads, as a JSON string in data.
        private static Dictionary<string, object> Profile(Account account)
        {
            string session = Accounts.NewSession(account);
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            Dictionary<string, string> profile = new Dictionary<string, string>
            {
                { "expired", (now + (long)TimeSpan.FromDays(30).TotalMilliseconds).ToString() },
                { "session", session },
                { "name", account.Name },
                { "avatar", account.Avatar ?? string.Empty },
                { "userId", account.UserId.ToString() },
                { "email", account.Email ?? string.Empty },
                { "device_id", account.DeviceId ?? string.Empty },
                { "time_stamp", now.ToString() }
            };
            return Reply(0, "ok", JsonSerializer.Serialize(profile, jsonOptions));
        }

        private static Dictionary<string, object> Error(int code, string msg)
        {
            return Reply(code, msg, string.Empty);
        }

        // LoginResponseEntity: {errorCode, msg, data}.
        private static Dictionary<string, object> Reply(int errorCode, string msg, string data)
        {
            return new Dictionary<string, object> { { "errorCode", errorCode }, { "msg", msg }, { "data", data } };
        }

        // MD5 of the UTF-8 text as 32 lowercase hex digits, as the client's EncodeUtils.MD5Hash.
        private static string Md5(string text)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }

        private static string Get(Dictionary<string, string> query, string key)
        {
            string value;
            return query.TryGetValue(key, out value) ? value : string.Empty;
        }

        // name=value pairs, '+' read as a space (as UnityWebRequest.EscapeURL writes it); the first of a repeated name wins.
        private static Dictionary<string, string> ParseQuery(string query)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            foreach (string pair in query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string name = Decode(eq < 0 ? pair : pair.Substring(0, eq));
                string value = eq < 0 ? string.Empty : Decode(pair.Substring(eq + 1));
                if (!result.ContainsKey(name))
                {
                    result.Add(name, value);
                }
            }
            return result;
        }

        private static string Decode(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }

        private static string ContentType(string fileName)
        {
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".json":
                    return "application/json";
                case ".png":
                    return "image/png";
                default:
                    return "application/octet-stream";
            }
        }

        private static Response Json(Dictionary<string, object> body)
        {
            return new Response(200, "OK", "application/json", Encoding.UTF8.GetBytes(JsonSerializer.Serialize(body, jsonOptions)));
        }

        private static Response Text(int code, string reason, string body)
        {
            return new Response(code, reason, "text/plain", Encoding.UTF8.GetBytes(body));
        }

        // The head up to the blank line, or null if the connection ends first or the head is too long.
        private static string ReadHead(Stream stream)
        {
            List<byte> head = new List<byte>();
            while (head.Count < 65536)
            {
                int b = stream.ReadByte();
                if (b < 0)
                {
                    return null;
                }
                head.Add((byte)b);
                int n = head.Count;
                if (n >= 4 && head[n - 4] == '\r' && head[n - 3] == '\n' && head[n - 2] == '\r' && head[n - 1] == '\n')
                {
                    return Encoding.ASCII.GetString(head.ToArray(), 0, n - 4);
                }
            }
            return null;
        }

        private static void ReadBody(Stream stream, int length)
        {
            byte[] buffer = new byte[Math.Min(length, 8192)];
            int left = length;
            while (left > 0)
            {
                int n = stream.Read(buffer, 0, Math.Min(left, buffer.Length));
                if (n <= 0)
                {
                    return;
                }
                left -= n;
            }
        }

        private static void Write(Stream stream, Response response)
        {
            string head = "HTTP/1.1 " + response.Code + " " + response.Reason + "\r\n"
                + "Content-Type: " + response.ContentType + "\r\n"
                + "Content-Length: " + response.Body.Length + "\r\n"
                + "Connection: close\r\n\r\n";
            byte[] headBytes = Encoding.ASCII.GetBytes(head);
            stream.Write(headBytes, 0, headBytes.Length);
            if (!response.HeadOnly)
            {
                stream.Write(response.Body, 0, response.Body.Length);
            }
            stream.Flush();
        }

        private sealed class Response
        {
            public readonly int Code;
            public readonly string Reason;
            public readonly string ContentType;
            public readonly byte[] Body;
            public bool HeadOnly;

            public Response(int code, string reason, string contentType, byte[] body)
            {
                Code = code;
                Reason = reason;
                ContentType = contentType;
                Body = body;
            }
        }
    }
}
