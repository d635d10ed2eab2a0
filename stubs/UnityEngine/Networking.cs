// Stand-in for Unity's UnityEngine.Networking module (UnityWebRequest, its async operation and download handlers): real HTTP through one shared HttpClient.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private readonly string url;
        private Task<WebResult> request;

        private UnityWebRequest(string url)
        {
            this.url = url;
        }

        public DownloadHandler downloadHandler { get; set; }

        // Null until the request ends; then null on success, Unity's message otherwise.
        public string error
        {
            get
            {
                WebResult r = Result;
                return r == null ? null : r.networkError ?? (r.code >= 400 ? r.statusLine : null);
            }
        }

        public bool isNetworkError
        {
            get { return Result != null && Result.networkError != null; }
        }

        public bool isHttpError
        {
            get { return Result != null && Result.networkError == null && Result.code >= 400; }
        }

        private WebResult Result
        {
            get { return request != null && request.IsCompleted ? request.Result : null; }
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri) { downloadHandler = new DownloadHandler() };
        }

        // Unity's URL transcoder: UTF-8, space as '+', reserved and non-printable bytes as %XX.
        public static string EscapeURL(string s)
        {
            if (s == null)
            {
                return null;
            }
            StringBuilder sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(s))
            {
                if (b == (byte)' ')
                {
                    sb.Append('+');
                }
                else if (b < 32 || b > 126 || "@&;:<>=?\"'/\\!#%+$,{}|^[]`".IndexOf((char)b) >= 0)
                {
                    sb.Append('%').Append(b.ToString("X2"));
                }
                else
                {
                    sb.Append((char)b);
                }
            }
            return sb.ToString();
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // Unity throws InvalidOperationException when a request is sent a second time. Here
            // each call starts a new GET, and the download handler follows the newest one.
            request = Web.Get(url);
            if (downloadHandler != null)
            {
                downloadHandler.request = request;
            }
            return new UnityWebRequestAsyncOperation(request);
        }

        /// <summary>
        /// This is empty, while in Unity Dispose releases the request's native resources and, by
        /// default, its download handler. Here nothing is released, so error, text and the other
        /// properties still answer after Dispose.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private readonly Task request;

        internal UnityWebRequestAsyncOperation(Task request)
        {
            this.request = request;
        }

        public override bool isDone
        {
            get { return request.IsCompleted; }
        }
    }

    public class DownloadHandler : IDisposable
    {
        internal Task<WebResult> request;

        internal DownloadHandler()
        {
        }

        // The body decoded with the charset the server named (UTF-8 when it named none); "" while nothing arrived.
        public string text
        {
            get { return request != null && request.IsCompleted && request.Result.networkError == null ? request.Result.text : string.Empty; }
        }

        public void Dispose()
        {
        }
    }

    // What one GET ended with.
    internal sealed class WebResult
    {
        internal long code;
        internal byte[] data = new byte[0];
        internal string text = string.Empty;
        internal string status;
        internal string statusLine;
        internal string networkError;
    }

    // The transport shared by UnityWebRequest and WWW: one HttpClient (default handler, so http_proxy is honoured), requests run on the thread pool.
    internal static class Web
    {
        /// <summary>
        /// Every request gives up after 10 seconds and is then reported as "Request timeout"
        /// through Describe. Unity's UnityWebRequest has no timeout unless its timeout property is
        /// set.
        /// </summary>
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        // Runs the GET on the thread pool; the task completes (isDone) only once its result is whole.
        internal static Task<WebResult> Get(string url)
        {
            return Task.Run(() => Fetch(url));
        }

        private static async Task<WebResult> Fetch(string url)
        {
            WebResult r = new WebResult();
            try
            {
                // Unity puts http:// in front of a URL that names no scheme.
                if (url != null && !url.Contains("://"))
                {
                    url = "http://" + url;
                }
                using (HttpResponseMessage response = await client.GetAsync(url))
                {
                    r.code = (long)response.StatusCode;
                    r.data = await response.Content.ReadAsByteArrayAsync();
                    r.text = await response.Content.ReadAsStringAsync();
                    string reason = response.ReasonPhrase;
                    if (string.IsNullOrEmpty(reason))
                    {
                        reason = Regex.Replace(response.StatusCode.ToString(), "(?<=[a-z])(?=[A-Z])", " ");
                    }
                    r.status = r.code + " " + reason;
                    r.statusLine = "HTTP/" + response.Version + " " + r.status;
                }
            }
            catch (Exception ex)
            {
                r.networkError = Describe(ex);
            }
            return r;
        }

        private static string Describe(Exception ex)
        {
            if (ex is TaskCanceledException)
            {
                return "Request timeout";
            }
            if (ex is InvalidOperationException || ex is UriFormatException)
            {
                return "Malformed URL";
            }
            if (ex is NotSupportedException)
            {
                return "Unsupported Protocol";
            }
            if (ex is IOException)
            {
                return "Failed to receive data";
            }
            switch ((ex as HttpRequestException)?.HttpRequestError)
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
                default:
                    return "Generic/unknown HTTP error";
            }
        }
    }
}
