// Stand-in for Unity's UnityEngine.Networking module (UnityWebRequest, its async operation and download handlers): real HTTP through one shared HttpClient.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";

        private readonly CancellationTokenSource abort = new CancellationTokenSource();
        private DownloadHandler handler;
        private bool sent;
        private bool disposed;
        private volatile bool done;
        private long code;
        private string errorText;
        private bool networkError;
        private UnityWebRequestAsyncOperation operation;

        public UnityWebRequest(string url)
        {
            this.url = url;
            method = kHttpVerbGET;
        }

        public string url { get; set; }

        public string method { get; set; }

        public DownloadHandler downloadHandler
        {
            get { return handler; }
            set
            {
                if (sent)
                {
                    throw new InvalidOperationException("Cannot modify a UnityWebRequest after it has been sent");
                }
                handler = value;
            }
        }

        public bool isDone
        {
            get { return done; }
        }

        // Null until the request ends; then null on success, Unity's message otherwise.
        public string error
        {
            get { return done ? errorText : null; }
        }

        public bool isNetworkError
        {
            get { return done && networkError; }
        }

        public bool isHttpError
        {
            get { return done && !networkError && code >= 400; }
        }

        public long responseCode
        {
            get { return done ? code : -1; }
        }

        public static UnityWebRequest Get(string uri)
        {
            UnityWebRequest request = new UnityWebRequest(uri);
            request.handler = new DownloadHandlerBuffer();
            return request;
        }

        // Unity's URL transcoder: UTF-8, space as '+', reserved and non-printable bytes as %XX.
        public static string EscapeURL(string s)
        {
            return WebTransport.Escape(s, Encoding.UTF8);
        }

        public static string EscapeURL(string s, Encoding e)
        {
            return WebTransport.Escape(s, e);
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (disposed)
            {
                throw new ObjectDisposedException("UnityWebRequest");
            }
            if (sent)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin sending the request again");
            }
            sent = true;
            operation = new UnityWebRequestAsyncOperation(this);
            if (!string.Equals(method, kHttpVerbGET, StringComparison.OrdinalIgnoreCase))
            {
                Finish(WebOutcome.Failure("Unsupported Protocol"));
                return operation;
            }
            DownloadHandler target = handler;
            string targetUrl = url;
            WebTransport.Start(targetUrl, abort.Token, delegate(WebOutcome outcome)
            {
                if (outcome.Succeeded && target != null)
                {
                    target.Receive(outcome.data, outcome.contentType);
                }
                Finish(outcome);
            });
            return operation;
        }

        public void Abort()
        {
            if (sent && !done)
            {
                abort.Cancel();
            }
        }

        public void Dispose()
        {
            if (disposed)
            {
                return;
            }
            disposed = true;
            Abort();
            if (handler != null)
            {
                handler.Dispose();
            }
        }

        private void Finish(WebOutcome outcome)
        {
            code = outcome.responseCode;
            networkError = outcome.networkError;
            errorText = outcome.networkError ? outcome.error : (outcome.responseCode >= 400 ? outcome.statusLine : null);
            done = true;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private readonly UnityWebRequest request;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            this.request = request;
        }

        public UnityWebRequest webRequest
        {
            get { return request; }
        }

        public override bool isDone
        {
            get { return request.isDone; }
        }
    }

    public class DownloadHandler : IDisposable
    {
        private volatile bool received;
        private byte[] bytes;
        private string contentType;

        internal DownloadHandler()
        {
        }

        public bool isDone
        {
            get { return received; }
        }

        public byte[] data
        {
            get { return received ? bytes : null; }
        }

        // The body decoded with the charset the server named (UTF-8 when it named none); "" while nothing arrived.
        public string text
        {
            get
            {
                byte[] b = data;
                if (b == null || b.Length == 0)
                {
                    return string.Empty;
                }
                return WebTransport.Decode(b, contentType);
            }
        }

        internal void Receive(byte[] body, string type)
        {
            bytes = body ?? new byte[0];
            contentType = type;
            received = true;
        }

        public virtual void Dispose()
        {
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public DownloadHandlerBuffer()
        {
        }
    }

    // What one request ended with.
    internal sealed class WebOutcome
    {
        internal long responseCode;
        internal byte[] data;
        internal string contentType;
        internal bool networkError;
        internal string error;
        internal string statusLine;
        internal string statusText;

        internal bool Succeeded
        {
            get { return !networkError; }
        }

        internal static WebOutcome Failure(string message)
        {
            return new WebOutcome { networkError = true, error = message, data = new byte[0] };
        }
    }

    // The transport shared by UnityWebRequest and WWW: one HttpClient (default handler, so http_proxy is honoured), requests run on the thread pool.
    internal static class WebTransport
    {
        internal static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(10);

        private const string Forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";
        private const string Hex = "0123456789ABCDEF";

        private static readonly HttpClient client = CreateClient();
        private static int pending;

        internal static int Pending
        {
            get { return Volatile.Read(ref pending); }
        }

        private static HttpClient CreateClient()
        {
            HttpClient c = new HttpClient();
            c.Timeout = Timeout.InfiniteTimeSpan;
            return c;
        }

        // Runs the GET on the thread pool and hands the outcome to the callback there; never blocks the caller.
        internal static Task Start(string url, CancellationToken abort, Action<WebOutcome> completed)
        {
            Interlocked.Increment(ref pending);
            return Task.Run(async delegate
            {
                WebOutcome outcome;
                try
                {
                    outcome = await Fetch(url, abort).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    outcome = WebOutcome.Failure("Generic/unknown HTTP error: " + ex.Message);
                }
                try
                {
                    completed(outcome);
                }
                finally
                {
                    Interlocked.Decrement(ref pending);
                }
            });
        }

        // Unity puts http:// in front of a URL that names no scheme.
        internal static Uri Normalize(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeFile))
            {
                return uri;
            }
            if (url.IndexOf("://", StringComparison.Ordinal) < 0 && Uri.TryCreate("http://" + url, UriKind.Absolute, out uri))
            {
                return uri;
            }
            return null;
        }

        private static async Task<WebOutcome> Fetch(string url, CancellationToken abort)
        {
            Uri uri = Normalize(url);
            if (uri == null)
            {
                return WebOutcome.Failure(url != null && url.IndexOf("://", StringComparison.Ordinal) > 0 ? "Unsupported Protocol" : "Malformed URL");
            }
            if (uri.IsFile)
            {
                return ReadFile(uri);
            }
            using (CancellationTokenSource timeout = new CancellationTokenSource(RequestTimeout))
            using (CancellationTokenSource linked = CancellationTokenSource.CreateLinkedTokenSource(abort, timeout.Token))
            {
                try
                {
                    using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, uri))
                    using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseContentRead, linked.Token).ConfigureAwait(false))
                    {
                        byte[] body = await response.Content.ReadAsByteArrayAsync(linked.Token).ConfigureAwait(false);
                        WebOutcome outcome = new WebOutcome();
                        outcome.responseCode = (long)response.StatusCode;
                        outcome.data = body;
                        outcome.contentType = response.Content.Headers.ContentType == null ? null : response.Content.Headers.ContentType.ToString();
                        outcome.statusText = Reason(response.StatusCode, response.ReasonPhrase);
                        outcome.statusLine = "HTTP/" + response.Version.Major + "." + response.Version.Minor + " " + outcome.responseCode + " " + outcome.statusText;
                        return outcome;
                    }
                }
                catch (OperationCanceledException)
                {
                    return WebOutcome.Failure(abort.IsCancellationRequested ? "Request aborted" : "Request timeout");
                }
                catch (HttpRequestException ex)
                {
                    return WebOutcome.Failure(Describe(ex));
                }
                catch (IOException)
                {
                    return WebOutcome.Failure("Failed to receive data");
                }
            }
        }

        private static WebOutcome ReadFile(Uri uri)
        {
            try
            {
                WebOutcome outcome = new WebOutcome();
                outcome.data = File.ReadAllBytes(uri.LocalPath);
                outcome.responseCode = 0;
                return outcome;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return WebOutcome.Failure("Cannot connect to destination host");
            }
        }

        private static string Describe(HttpRequestException ex)
        {
            switch (ex.HttpRequestError)
            {
                case HttpRequestError.NameResolutionError:
                    return "Cannot resolve destination host";
                case HttpRequestError.ConnectionError:
                case HttpRequestError.ProxyTunnelError:
                    return "Cannot connect to destination host";
                case HttpRequestError.SecureConnectionError:
                    return "Unable to complete SSL connection";
                case HttpRequestError.ResponseEnded:
                case HttpRequestError.InvalidResponse:
                    return "Failed to receive data";
                case HttpRequestError.ConfigurationLimitExceeded:
                    return "Redirect limit exceeded";
            }
            SocketException socket = ex.InnerException as SocketException;
            if (socket != null)
            {
                if (socket.SocketErrorCode == SocketError.HostNotFound || socket.SocketErrorCode == SocketError.TryAgain || socket.SocketErrorCode == SocketError.NoData)
                {
                    return "Cannot resolve destination host";
                }
                return "Cannot connect to destination host";
            }
            return "Generic/unknown HTTP error";
        }

        // The server's reason phrase, or the status name spelt out ("NotFound" gives "Not Found").
        internal static string Reason(HttpStatusCode status, string phrase)
        {
            if (!string.IsNullOrEmpty(phrase))
            {
                return phrase;
            }
            string name = status.ToString();
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                if (i > 0 && char.IsUpper(name[i]) && !char.IsUpper(name[i - 1]))
                {
                    sb.Append(' ');
                }
                sb.Append(name[i]);
            }
            return sb.ToString();
        }

        internal static string Decode(byte[] bytes, string contentType)
        {
            Encoding encoding = Encoding.UTF8;
            if (!string.IsNullOrEmpty(contentType))
            {
                int at = contentType.IndexOf("charset=", StringComparison.OrdinalIgnoreCase);
                if (at >= 0)
                {
                    string charset = contentType.Substring(at + 8).Trim().Trim('"', '\'');
                    int end = charset.IndexOfAny(new char[] { ';', ' ', '"' });
                    if (end >= 0)
                    {
                        charset = charset.Substring(0, end);
                    }
                    try
                    {
                        encoding = Encoding.GetEncoding(charset);
                    }
                    catch (ArgumentException)
                    {
                        encoding = Encoding.UTF8;
                    }
                }
            }
            string text = encoding.GetString(bytes);
            if (text.Length > 0 && text[0] == '\uFEFF')
            {
                text = text.Substring(1);
            }
            return text;
        }

        internal static string Escape(string s, Encoding e)
        {
            if (s == null)
            {
                return null;
            }
            if (s.Length == 0)
            {
                return string.Empty;
            }
            byte[] bytes = (e ?? Encoding.UTF8).GetBytes(s);
            StringBuilder sb = new StringBuilder(bytes.Length * 3);
            foreach (byte b in bytes)
            {
                if (b == (byte)' ')
                {
                    sb.Append('+');
                }
                else if (b < 32 || b > 126 || Forbidden.IndexOf((char)b) >= 0)
                {
                    sb.Append('%');
                    sb.Append(Hex[b >> 4]);
                    sb.Append(Hex[b & 15]);
                }
                else
                {
                    sb.Append((char)b);
                }
            }
            return sb.ToString();
        }
    }
}

namespace UnityHost
{
    // Host-side view of the web requests (UnityWebRequest and WWW) still running.
    public static class WebRequests
    {
        public static int Pending
        {
            get { return UnityEngine.Networking.WebTransport.Pending; }
        }
    }
}
