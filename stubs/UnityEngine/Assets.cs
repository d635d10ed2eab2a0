// Stand-in for Unity's asset types (Texture, Texture2D with PNG size reading and blank PNG encoding, Sprite, AudioClip, Font, Material, AssetBundle), Caching, Resources and the Android Java bridge.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class Texture : Object
    {
        protected Texture()
        {
        }

        public int width { get; set; }

        public int height { get; set; }
    }

    // The stand-in keeps no pixels: every texture is blank.
    public class Texture2D : Texture
    {
        private static readonly byte[] PngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        private TextureFormat format;

        // A blank 2x2 texture, for blank assets made by reflection (AssetBundle.LoadAsset, UnityHost.Engine); Unity has no such constructor.
        private Texture2D() : this(2, 2)
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentException("Failed to create texture because of invalid parameters: " + width + "x" + height);
            }
            this.width = width;
            this.height = height;
            format = textureFormat;
        }

        // Takes the size of a PNG from its IHDR chunk; returns false, leaving the texture unchanged, for anything else.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || !data.AsSpan(0, 8).SequenceEqual(PngSignature) || Encoding.ASCII.GetString(data, 12, 4) != "IHDR")
            {
                return false;
            }
            int w = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16));
            int h = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20));
            if (w <= 0 || h <= 0)
            {
                return false;
            }
            width = w;
            height = h;
            format = TextureFormat.RGBA32;
            return true;
        }

        // A blank PNG of the texture's size: RGB for RGB24 textures, RGBA otherwise.
        public byte[] EncodeToPNG()
        {
            bool alpha = format != TextureFormat.RGB24;
            // Every row is a filter byte (0, none) and blank pixels.
            byte[] raw = new byte[(width * (alpha ? 4 : 3) + 1) * height];
            MemoryStream idat = new MemoryStream();
            using (ZLibStream z = new ZLibStream(idat, CompressionLevel.Optimal, true))
            {
                z.Write(raw, 0, raw.Length);
            }
            byte[] ihdr = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(ihdr, width);
            BinaryPrimitives.WriteInt32BigEndian(ihdr.AsSpan(4), height);
            ihdr[8] = 8;
            ihdr[9] = (byte)(alpha ? 6 : 2);
            MemoryStream png = new MemoryStream();
            png.Write(PngSignature, 0, PngSignature.Length);
            WriteChunk(png, "IHDR", ihdr);
            WriteChunk(png, "IDAT", idat.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        // Copies from the screen in Unity; the stand-in renders nothing and keeps no pixels.
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        // Uploads to the GPU in Unity; the stand-in has no GPU.
        public void Apply()
        {
        }

        // Length, type, body, and the CRC-32 (ISO 3309) of type and body.
        private static void WriteChunk(Stream png, string type, byte[] body)
        {
            byte[] chunk = new byte[body.Length + 12];
            BinaryPrimitives.WriteInt32BigEndian(chunk, body.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
            body.CopyTo(chunk, 8);
            uint crc = 0xFFFFFFFFu;
            for (int i = 4; i < body.Length + 8; i++)
            {
                crc ^= chunk[i];
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
                }
            }
            BinaryPrimitives.WriteUInt32BigEndian(chunk.AsSpan(body.Length + 8), ~crc);
            png.Write(chunk, 0, chunk.Length);
        }
    }

    public class Sprite : Object
    {
        // For placeholders made by reflection; Sprite.Create is the public way.
        internal Sprite()
        {
        }

        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (texture == null)
            {
                return null;
            }
            if (rect.x + rect.width > texture.width || rect.y + rect.height > texture.height)
            {
                throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "Could not create sprite ({0}, {1}, {2}, {3}) from a {4}x{5} texture.",
                    rect.x, rect.y, rect.width, rect.height, texture.width, texture.height));
            }
            if (pixelsPerUnit <= 0f)
            {
                throw new ArgumentException("pixelsPerUnit must be set to a positive non-zero value.");
            }
            return new Sprite { texture = texture };
        }
    }

    public class AudioClip : Object
    {
        internal AudioClip()
        {
        }
    }

    public class Font : Object
    {
    }

    public class Material : Object
    {
        internal Material()
        {
        }
    }

    // The stand-in's bundle format is JSON: {"assets": {"<asset name>": "<kind>", ...}}.
    public class AssetBundle : Object
    {
        private readonly HashSet<string> assets = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly List<Object> loadedAssets = new List<Object>();

        private AssetBundle()
        {
        }

        // Builds a bundle from downloaded bytes; logs Unity's error and gives null for bytes that are no bundle.
        internal static AssetBundle FromBytes(byte[] data, string source)
        {
            AssetBundle bundle = new AssetBundle();
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(data))
                {
                    foreach (JsonProperty p in doc.RootElement.GetProperty("assets").EnumerateObject())
                    {
                        bundle.assets.Add(p.Name);
                    }
                }
            }
            catch (Exception ex) when (ex is JsonException || ex is InvalidOperationException || ex is KeyNotFoundException)
            {
                Debug.LogError("The AssetBundle '" + source + "' can't be loaded because it was not built with the right version or build target.");
                return null;
            }
            return bundle;
        }

        public bool Contains(string name)
        {
            return assets.Contains(name);
        }

        // A new blank asset named name when the bundle lists it, else null.
        public T LoadAsset<T>(string name) where T : Object
        {
            if (!Contains(name))
            {
                return null;
            }
            T asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = name;
            loadedAssets.Add(asset);
            return asset;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in loadedAssets)
                {
                    asset.destroyed = true;
                }
            }
            destroyed = true;
        }
    }

    public static class Caching
    {
        // The stand-in keeps no cache, so it is ready at once.
        public static bool ready
        {
            get { return true; }
        }
    }

    public static class Resources
    {
        // The project ships no Resources folder, so every path is missing and Unity gives null.
        public static T Load<T>(string path) where T : Object
        {
            return null;
        }
    }

    // The Java bridge exists on Android only; the stand-in runs as a Linux player, where Unity cannot reach Java.
    public class AndroidJavaObject : IDisposable
    {
        internal AndroidJavaObject()
        {
        }

        public T Call<T>(string methodName, params object[] args)
        {
            throw new PlatformNotSupportedException("AndroidJavaObject is only available on Android");
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            throw new PlatformNotSupportedException("AndroidJavaObject is only available on Android");
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            throw new PlatformNotSupportedException("AndroidJavaClass is only available on Android");
        }
    }
}
