// Stand-in for Unity's legacy WWW download class (a real GET, yieldable, with texture and asset-bundle results) and WWWForm.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private const string CacheFolder = "UnityCache";

        private readonly string requestUrl;
        private readonly CancellationTokenSource abort = new CancellationTokenSource();
        private Task running;
        private volatile bool done;
        private WebOutcome outcome;
        private AssetBundle bundle;
        private bool disposed;

        public WWW(string url)
        {
            requestUrl = url;
            Begin(null, null);
        }

        // A WWW whose request is started (or answered from the cache) by LoadFromCacheOrDownload.
        private WWW(string url, bool fromCache)
        {
            requestUrl = url;
        }

        public string url
        {
            get { return requestUrl; }
        }

        public override bool keepWaiting
        {
            get { return !done; }
        }

        public bool isDone
        {
            get { return done; }
        }

        // Null while running and on success; the network error, or "<code> <reason>" for an HTTP error.
        public string error
        {
            get
            {
                if (!done)
                {
                    return null;
                }
                if (outcome.networkError)
                {
                    return outcome.error;
                }
                if (outcome.responseCode >= 400)
                {
                    return outcome.responseCode + " " + outcome.statusText;
                }
                return null;
            }
        }

        public string text
        {
            get
            {
                if (!WaitUntilDoneIfPossible() || outcome.networkError || outcome.data == null || outcome.data.Length == 0)
                {
                    return string.Empty;
                }
                return WebTransport.Decode(outcome.data, outcome.contentType);
            }
        }

        public byte[] bytes
        {
            get
            {
                if (!WaitUntilDoneIfPossible() || outcome.networkError || outcome.data == null)
                {
                    return new byte[0];
                }
                return outcome.data;
            }
        }

        // A new texture on every call, as in Unity: 2x2 while running, null after a network error, else the downloaded image (2x2 if it is none).
        public Texture2D texture
        {
            get
            {
                if (!WaitUntilDoneIfPossible())
                {
                    return new Texture2D(2, 2);
                }
                if (outcome.networkError)
                {
                    return null;
                }
                Texture2D tex = new Texture2D(2, 2);
                if (outcome.data != null)
                {
                    tex.LoadImage(outcome.data);
                }
                return tex;
            }
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null)
                {
                    if (!WaitUntilDoneIfPossible() || outcome.networkError)
                    {
                        return null;
                    }
                    bundle = AssetBundle.FromBytes(outcome.data, BundleName(requestUrl), requestUrl);
                }
                return bundle;
            }
        }

        // Downloads the bundle once per url and version: a copy is kept in persistentDataPath/UnityCache and served from there afterwards.
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            WWW www = new WWW(url, false);
            string key = CacheKey(url);
            string folder = Path.Combine(Application.persistentDataPath, CacheFolder);
            string file = Path.Combine(folder, key + "_" + version.ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (File.Exists(file))
            {
                try
                {
                    WebOutcome cached = new WebOutcome();
                    cached.data = File.ReadAllBytes(file);
                    www.outcome = cached;
                    www.done = true;
                    return www;
                }
                catch (IOException)
                {
                    // Unreadable copy: download again.
                }
            }
            www.Begin(folder, file);
            return www;
        }

        public void Dispose()
        {
            if (disposed)
            {
                return;
            }
            disposed = true;
            if (!done)
            {
                abort.Cancel();
            }
        }

        private void Begin(string cacheFolder, string cacheFile)
        {
            running = WebTransport.Start(requestUrl, abort.Token, delegate(WebOutcome result)
            {
                if (cacheFile != null && !result.networkError && result.responseCode < 400)
                {
                    StoreInCache(cacheFolder, cacheFile, result.data);
                }
                outcome = result;
                done = true;
            });
        }

        private static void StoreInCache(string folder, string file, byte[] data)
        {
            try
            {
                Directory.CreateDirectory(folder);
                string prefix = Path.GetFileName(file);
                prefix = prefix.Substring(0, prefix.LastIndexOf('_') + 1);
                foreach (string old in Directory.GetFiles(folder, prefix + "*"))
                {
                    File.Delete(old);
                }
                string temp = file + ".tmp";
                File.WriteAllBytes(temp, data ?? new byte[0]);
                File.Move(temp, file, true);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                UnityHost.Engine.Print("WWW: could not cache " + file + ": " + ex.Message);
            }
        }

        // Unity waits for local files; for a download still running it logs an error and gives an empty result.
        private bool WaitUntilDoneIfPossible()
        {
            if (done)
            {
                return true;
            }
            Uri uri = WebTransport.Normalize(requestUrl);
            if (uri != null && uri.IsFile && running != null)
            {
                running.Wait();
                return done;
            }
            Debug.LogError("You are trying to load data from a www stream which has not completed the download yet.\nYou need to yield the download or wait until isDone returns true.");
            return false;
        }

        private static string CacheKey(string url)
        {
            byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(url ?? string.Empty));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        private static string BundleName(string url)
        {
            Uri uri = WebTransport.Normalize(url);
            string path = uri != null ? uri.AbsolutePath : (url ?? string.Empty);
            int slash = path.LastIndexOf('/');
            return slash >= 0 ? path.Substring(slash + 1) : path;
        }
    }

    public class WWWForm
    {
        private readonly List<string> names = new List<string>();
        private readonly List<byte[]> values = new List<byte[]>();
        private readonly List<string> fileNames = new List<string>();
        private readonly List<string> types = new List<string>();
        private readonly string boundary;
        private bool containsFiles;

        public WWWForm()
        {
            const string chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
            char[] b = new char[40];
            for (int i = 0; i < b.Length; i++)
            {
                b[i] = chars[RandomNumberGenerator.GetInt32(chars.Length)];
            }
            boundary = new string(b);
        }

        public void AddField(string fieldName, string value)
        {
            AddField(fieldName, value, Encoding.UTF8);
        }

        public void AddField(string fieldName, string value, Encoding e)
        {
            names.Add(fieldName);
            values.Add(e.GetBytes(value ?? string.Empty));
            fileNames.Add(null);
            types.Add("text/plain; charset=\"" + e.WebName + "\"");
        }

        public void AddBinaryData(string fieldName, byte[] contents)
        {
            AddBinaryData(fieldName, contents, null, null);
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName)
        {
            AddBinaryData(fieldName, contents, fileName, null);
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            containsFiles = true;
            names.Add(fieldName);
            values.Add(contents ?? new byte[0]);
            fileNames.Add(fileName ?? fieldName + ".dat");
            types.Add(mimeType ?? "application/octet-stream");
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> result = new Dictionary<string, string>();
                if (containsFiles)
                {
                    result["Content-Type"] = "multipart/form-data; boundary=\"" + boundary + "\"";
                }
                else
                {
                    result["Content-Type"] = "application/x-www-form-urlencoded";
                }
                return result;
            }
        }

        // The body: multipart/form-data when a file was added, else name=value pairs URL-encoded.
        public byte[] data
        {
            get
            {
                MemoryStream body = new MemoryStream();
                if (containsFiles)
                {
                    for (int i = 0; i < names.Count; i++)
                    {
                        StringBuilder head = new StringBuilder();
                        head.Append("--").Append(boundary).Append("\r\n");
                        head.Append("Content-Type: ").Append(types[i]).Append("\r\n");
                        head.Append("Content-disposition: form-data; name=\"").Append(names[i]).Append('"');
                        if (fileNames[i] != null)
                        {
                            head.Append("; filename=\"").Append(fileNames[i]).Append('"');
                        }
                        head.Append("\r\n\r\n");
                        Write(body, Encoding.UTF8.GetBytes(head.ToString()));
                        Write(body, values[i]);
                        Write(body, Encoding.ASCII.GetBytes("\r\n"));
                    }
                    Write(body, Encoding.ASCII.GetBytes("--" + boundary + "--\r\n"));
                }
                else
                {
                    for (int i = 0; i < names.Count; i++)
                    {
                        if (i > 0)
                        {
                            body.WriteByte((byte)'&');
                        }
                        Write(body, Encoding.ASCII.GetBytes(WebTransport.Escape(names[i], Encoding.UTF8)));
                        body.WriteByte((byte)'=');
                        Write(body, Encoding.ASCII.GetBytes(EscapeBytes(values[i])));
                    }
                }
                return body.ToArray();
            }
        }

        private static string EscapeBytes(byte[] raw)
        {
            // The value bytes are already encoded; escape them byte by byte.
            return WebTransport.Escape(Encoding.Latin1.GetString(raw), Encoding.Latin1);
        }

        private static void Write(Stream s, byte[] b)
        {
            s.Write(b, 0, b.Length);
        }
    }
}
