// Stand-in for Unity's legacy WWW download class (a real GET, yieldable, with texture and asset-bundle results) and WWWForm.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly string requestUrl;
        private readonly Task<WebResult> request;
        private AssetBundle bundle;

        public WWW(string url)
        {
            requestUrl = url;
            request = Web.Get(url);
        }

        public override bool keepWaiting
        {
            get { return !request.IsCompleted; }
        }

        // Null while running and on success; the network error, or "<code> <reason>" for an HTTP error.
        public string error
        {
            get
            {
                if (!request.IsCompleted)
                {
                    return null;
                }
                WebResult r = request.Result;
                return r.networkError ?? (r.code >= 400 ? r.status : null);
            }
        }

        public string text
        {
            get { return Result == null ? string.Empty : Result.text; }
        }

        public byte[] bytes
        {
            get { return Result == null ? new byte[0] : Result.data; }
        }

        // A new texture on every call, as in Unity: 2x2 while running, null after a network error, else the downloaded image's size (2x2 if it is none).
        public Texture2D texture
        {
            get
            {
                if (request.IsCompleted && request.Result.networkError != null)
                {
                    return null;
                }
                Texture2D tex = new Texture2D(2, 2);
                tex.LoadImage(bytes);
                return tex;
            }
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && Result != null)
                {
                    bundle = AssetBundle.FromBytes(Result.data, requestUrl);
                }
                return bundle;
            }
        }

        // The completed result, or null while running or after a network error.
        private WebResult Result
        {
            get { return request.IsCompleted && request.Result.networkError == null ? request.Result : null; }
        }

        // A plain download: the stand-in keeps no cache.
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url);
        }

        public void Dispose()
        {
        }
    }

    public class WWWForm
    {
        private readonly string boundary = Guid.NewGuid().ToString("N");
        private readonly MemoryStream parts = new MemoryStream();

        public void AddBinaryData(string fieldName, byte[] contents, string fileName)
        {
            Write("--" + boundary + "\r\nContent-Type: application/octet-stream\r\nContent-disposition: form-data; name=\""
                + fieldName + "\"; filename=\"" + fileName + "\"\r\n\r\n");
            parts.Write(contents, 0, contents.Length);
            Write("\r\n");
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> result = new Dictionary<string, string>();
                result["Content-Type"] = parts.Length > 0 ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded";
                return result;
            }
        }

        // The body: multipart/form-data once a file was added, else empty.
        public byte[] data
        {
            get
            {
                if (parts.Length == 0)
                {
                    return new byte[0];
                }
                MemoryStream body = new MemoryStream();
                parts.WriteTo(body);
                byte[] end = Encoding.ASCII.GetBytes("--" + boundary + "--\r\n");
                body.Write(end, 0, end.Length);
                return body.ToArray();
            }
        }

        private void Write(string s)
        {
            byte[] b = Encoding.UTF8.GetBytes(s);
            parts.Write(b, 0, b.Length);
        }
    }
}
