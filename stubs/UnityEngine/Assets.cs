// Stand-in for Unity's asset types (Texture, Texture2D with PNG encode/decode, Sprite, AudioClip, Font, Material, AssetBundle), Caching, Resources and the Android Java bridge.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text.Json;

namespace UnityEngine
{
    public class Texture : Object
    {
        private int textureWidth;
        private int textureHeight;

        protected Texture()
        {
        }

        public virtual int width
        {
            get { return textureWidth; }
            set { textureWidth = value; }
        }

        public virtual int height
        {
            get { return textureHeight; }
            set { textureHeight = value; }
        }
    }

    public class Texture2D : Texture
    {
        // RGBA, 4 bytes a pixel, rows from the bottom up as in Unity; null while every pixel is still blank (0,0,0,0).
        private byte[] pixels;
        private TextureFormat textureFormat;

        // A blank 2x2 texture, for placeholders made by reflection (UnityHost.Engine); Unity has no such constructor.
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
            base.width = width;
            base.height = height;
            this.textureFormat = textureFormat;
        }

        public TextureFormat format
        {
            get { return textureFormat; }
        }

        // Changing the size drops the pixels.
        public override int width
        {
            get { return base.width; }
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentException("Texture width must be positive");
                }
                base.width = value;
                pixels = null;
            }
        }

        public override int height
        {
            get { return base.height; }
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentException("Texture height must be positive");
                }
                base.height = value;
                pixels = null;
            }
        }

        // Loads a PNG (decoded) or a JPEG (size only, pixels left black); the texture takes the image's size.
        // Returns false, leaving the texture unchanged, for anything else.
        public bool LoadImage(byte[] data)
        {
            return LoadImage(data, false);
        }

        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length == 0)
            {
                return false;
            }
            int w;
            int h;
            byte[] topDown;
            if (PngCodec.TryDecode(data, out w, out h, out topDown))
            {
                base.width = w;
                base.height = h;
                textureFormat = TextureFormat.RGBA32;
                pixels = FlipRows(topDown, w, h);
                return true;
            }
            if (JpegHeader.TryReadSize(data, out w, out h))
            {
                base.width = w;
                base.height = h;
                textureFormat = TextureFormat.RGB24;
                pixels = new byte[w * h * 4];
                for (int i = 3; i < pixels.Length; i += 4)
                {
                    pixels[i] = 255;
                }
                return true;
            }
            return false;
        }

        // A PNG of the texture's pixels: RGB for RGB24 textures, RGBA otherwise.
        public byte[] EncodeToPNG()
        {
            int w = width;
            int h = height;
            byte[] source = pixels;
            if (source == null)
            {
                source = new byte[w * h * 4];
            }
            return PngCodec.Encode(FlipRows(source, w, h), w, h, textureFormat != TextureFormat.RGB24);
        }

        // Copies from the screen. Nothing is rendered in the stand-in, so the screen is black: the area read becomes opaque black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            int w = width;
            int h = height;
            int readWidth = (int)Math.Round(source.width);
            int readHeight = (int)Math.Round(source.height);
            int x0 = Math.Max(destX, 0);
            int y0 = Math.Max(destY, 0);
            int x1 = Math.Min(destX + readWidth, w);
            int y1 = Math.Min(destY + readHeight, h);
            if (x0 >= x1 || y0 >= y1)
            {
                return;
            }
            if (pixels == null)
            {
                pixels = new byte[w * h * 4];
            }
            for (int y = y0; y < y1; y++)
            {
                int row = y * w * 4;
                for (int x = x0; x < x1; x++)
                {
                    int at = row + x * 4;
                    pixels[at] = 0;
                    pixels[at + 1] = 0;
                    pixels[at + 2] = 0;
                    pixels[at + 3] = 255;
                }
            }
        }

        // Uploads to the GPU in Unity; the stand-in has no GPU and its pixels are already where they are read from.
        public void Apply()
        {
        }

        public Color32 GetPixel32(int x, int y)
        {
            int w = width;
            int h = height;
            x = Math.Clamp(x, 0, w - 1);
            y = Math.Clamp(y, 0, h - 1);
            if (pixels == null)
            {
                return new Color32(0, 0, 0, 0);
            }
            int at = (y * w + x) * 4;
            return new Color32(pixels[at], pixels[at + 1], pixels[at + 2], pixels[at + 3]);
        }

        private static byte[] FlipRows(byte[] source, int w, int h)
        {
            int stride = w * 4;
            byte[] result = new byte[source.Length];
            for (int y = 0; y < h; y++)
            {
                Buffer.BlockCopy(source, y * stride, result, (h - 1 - y) * stride, stride);
            }
            return result;
        }
    }

    public class Sprite : Object
    {
        private Texture2D spriteTexture;
        private Rect spriteRect;
        private Vector2 spritePivot;
        private float spritePixelsPerUnit;

        // A blank sprite over a blank 2x2 texture, for placeholders made by reflection; Sprite.Create replaces all of it.
        internal Sprite()
        {
            spriteTexture = new Texture2D(2, 2);
            spriteRect = new Rect(0f, 0f, 2f, 2f);
            spritePivot = new Vector2(1f, 1f);
            spritePixelsPerUnit = 100f;
        }

        public Texture2D texture
        {
            get { return spriteTexture; }
        }

        public Rect rect
        {
            get { return spriteRect; }
        }

        // In pixels from the rect's bottom-left corner, as in Unity.
        public Vector2 pivot
        {
            get { return spritePivot; }
        }

        public float pixelsPerUnit
        {
            get { return spritePixelsPerUnit; }
        }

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
            Sprite sprite = new Sprite();
            sprite.spriteTexture = texture;
            sprite.spriteRect = rect;
            sprite.spritePivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            sprite.spritePixelsPerUnit = pixelsPerUnit;
            return sprite;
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
        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }
    }

    public class Material : Object
    {
        internal Material()
        {
        }
    }

    // The stand-in's bundle format is JSON: {"name": "<bundle name>" (optional), "assets": {"<asset name>": "<kind>", ...}};
    // a kind is a UnityEngine type name such as "Texture2D", or {"kind": "Texture2D", "width": 64, "height": 64}.
    public class AssetBundle : Object
    {
        private static readonly Dictionary<string, AssetBundle> loadedBundles = new Dictionary<string, AssetBundle>(StringComparer.OrdinalIgnoreCase);

        private readonly Dictionary<string, AssetEntry> assets = new Dictionary<string, AssetEntry>(StringComparer.OrdinalIgnoreCase);
        private readonly List<Object> loadedAssets = new List<Object>();

        private sealed class AssetEntry
        {
            internal string key;
            internal string kind;
            internal int width;
            internal int height;
            internal Dictionary<Type, Object> loaded = new Dictionary<Type, Object>();
        }

        private AssetBundle()
        {
        }

        // Builds a bundle from downloaded bytes; logs Unity's error and gives null for bytes that are no bundle
        // or for a bundle whose name is already loaded.
        internal static AssetBundle FromBytes(byte[] data, string bundleName, string source)
        {
            AssetBundle bundle = new AssetBundle();
            string declaredName = null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(data ?? new byte[0]))
                {
                    JsonElement root = doc.RootElement;
                    JsonElement list;
                    if (root.ValueKind != JsonValueKind.Object || !root.TryGetProperty("assets", out list) || list.ValueKind != JsonValueKind.Object)
                    {
                        throw new JsonException("no assets object");
                    }
                    JsonElement nameElement;
                    if (root.TryGetProperty("name", out nameElement) && nameElement.ValueKind == JsonValueKind.String)
                    {
                        declaredName = nameElement.GetString();
                    }
                    foreach (JsonProperty p in list.EnumerateObject())
                    {
                        AssetEntry entry = new AssetEntry { key = p.Name, kind = string.Empty };
                        if (p.Value.ValueKind == JsonValueKind.String)
                        {
                            entry.kind = p.Value.GetString();
                        }
                        else if (p.Value.ValueKind == JsonValueKind.Object)
                        {
                            JsonElement e;
                            if (p.Value.TryGetProperty("kind", out e) && e.ValueKind == JsonValueKind.String)
                            {
                                entry.kind = e.GetString();
                            }
                            int n;
                            if (p.Value.TryGetProperty("width", out e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out n) && n > 0)
                            {
                                entry.width = n;
                            }
                            if (p.Value.TryGetProperty("height", out e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out n) && n > 0)
                            {
                                entry.height = n;
                            }
                        }
                        bundle.assets[p.Name] = entry;
                    }
                }
            }
            catch (JsonException)
            {
                Debug.LogError("The AssetBundle '" + source + "' can't be loaded because it was not built with the right version or build target.");
                return null;
            }
            bundle.name = string.IsNullOrEmpty(declaredName) ? (bundleName ?? string.Empty) : declaredName;
            lock (loadedBundles)
            {
                AssetBundle other;
                if (loadedBundles.TryGetValue(bundle.name, out other) && other != null)
                {
                    Debug.LogError("The AssetBundle '" + source + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                    return null;
                }
                loadedBundles[bundle.name] = bundle;
            }
            return bundle;
        }

        public bool Contains(string name)
        {
            return Find(name) != null;
        }

        // A blank asset of the kind the bundle lists (the same object on every load); null when the name is absent or the kind is no T.
        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name, typeof(T)) as T;
        }

        public Object LoadAsset(string name, Type type)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            if (name.Length == 0)
            {
                throw new ArgumentException("The input asset name cannot be empty.");
            }
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            AssetEntry entry = Find(name);
            if (entry == null)
            {
                return null;
            }
            Type kindType = UnityHost.BlankAssets.ResolveKind(entry.kind);
            Type make;
            if (kindType != null)
            {
                if (!type.IsAssignableFrom(kindType))
                {
                    return null;
                }
                make = kindType;
            }
            else
            {
                make = type;
            }
            Object asset;
            if (entry.loaded.TryGetValue(make, out asset) && asset != null)
            {
                return asset;
            }
            asset = UnityHost.BlankAssets.Create(make, AssetName(entry.key), entry.width, entry.height);
            if (asset != null)
            {
                entry.loaded[make] = asset;
                loadedAssets.Add(asset);
            }
            return asset;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            lock (loadedBundles)
            {
                AssetBundle registered;
                if (loadedBundles.TryGetValue(name, out registered) && ReferenceEquals(registered, this))
                {
                    loadedBundles.Remove(name);
                }
            }
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in loadedAssets)
                {
                    asset.destroyed = true;
                }
            }
            loadedAssets.Clear();
            destroyed = true;
        }

        // Unity finds an asset by its path or by its file name, with or without extension, ignoring case.
        private AssetEntry Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            AssetEntry entry;
            if (assets.TryGetValue(name, out entry))
            {
                return entry;
            }
            foreach (AssetEntry candidate in assets.Values)
            {
                string file = AssetFileName(candidate.key);
                if (string.Equals(file, name, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase))
                {
                    return candidate;
                }
            }
            return null;
        }

        private static string AssetFileName(string key)
        {
            int slash = key.LastIndexOf('/');
            return slash >= 0 ? key.Substring(slash + 1) : key;
        }

        private static string AssetName(string key)
        {
            return Path.GetFileNameWithoutExtension(AssetFileName(key));
        }
    }

    public static class Caching
    {
        // The stand-in's cache (persistentDataPath/UnityCache, used by WWW.LoadFromCacheOrDownload) is a plain folder, ready at once.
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
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            return null;
        }
    }

    // The Java bridge exists on Android only; the stand-in runs as a Linux player, where Unity cannot reach Java.
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            throw new PlatformNotSupportedException("AndroidJavaObject is only available on Android");
        }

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

    // PNG reading (all standard colour types, bit depths and interlacing) and writing (8-bit RGB or RGBA).
    internal static class PngCodec
    {
        private static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        private const int MaxSide = 16384;

        internal static byte[] Encode(byte[] rgbaTopDown, int w, int h, bool alpha)
        {
            int channels = alpha ? 4 : 3;
            int stride = w * channels;
            byte[] raw = new byte[(stride + 1) * h];
            for (int y = 0; y < h; y++)
            {
                int o = y * (stride + 1);
                raw[o] = 0;
                int src = y * w * 4;
                for (int x = 0; x < w; x++)
                {
                    int d = o + 1 + x * channels;
                    int s = src + x * 4;
                    raw[d] = rgbaTopDown[s];
                    raw[d + 1] = rgbaTopDown[s + 1];
                    raw[d + 2] = rgbaTopDown[s + 2];
                    if (alpha)
                    {
                        raw[d + 3] = rgbaTopDown[s + 3];
                    }
                }
            }
            MemoryStream compressed = new MemoryStream();
            using (ZLibStream z = new ZLibStream(compressed, CompressionLevel.Optimal, true))
            {
                z.Write(raw, 0, raw.Length);
            }
            MemoryStream png = new MemoryStream();
            png.Write(Signature, 0, Signature.Length);
            byte[] ihdr = new byte[13];
            WriteBigEndian(ihdr, 0, (uint)w);
            WriteBigEndian(ihdr, 4, (uint)h);
            ihdr[8] = 8;
            ihdr[9] = (byte)(alpha ? 6 : 2);
            ihdr[10] = 0;
            ihdr[11] = 0;
            ihdr[12] = 0;
            WriteChunk(png, "IHDR", ihdr);
            WriteChunk(png, "IDAT", compressed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        internal static bool TryDecode(byte[] data, out int width, out int height, out byte[] rgba)
        {
            width = 0;
            height = 0;
            rgba = null;
            if (data.Length < Signature.Length + 25)
            {
                return false;
            }
            for (int i = 0; i < Signature.Length; i++)
            {
                if (data[i] != Signature[i])
                {
                    return false;
                }
            }
            int pos = Signature.Length;
            int w = 0;
            int h = 0;
            int bitDepth = 0;
            int colorType = -1;
            int interlace = 0;
            byte[] palette = null;
            byte[] trns = null;
            MemoryStream idat = new MemoryStream();
            bool sawHeader = false;
            bool sawEnd = false;
            while (pos + 12 <= data.Length)
            {
                uint length = ReadBigEndian(data, pos);
                if (length > (uint)(data.Length - pos - 12))
                {
                    return false;
                }
                int len = (int)length;
                string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
                uint crc = ReadBigEndian(data, pos + 8 + len);
                if (Crc32.Compute(data, pos + 4, len + 4) != crc)
                {
                    return false;
                }
                int body = pos + 8;
                if (!sawHeader && type != "IHDR")
                {
                    return false;
                }
                switch (type)
                {
                    case "IHDR":
                        if (len != 13)
                        {
                            return false;
                        }
                        w = (int)Math.Min(ReadBigEndian(data, body), int.MaxValue);
                        h = (int)Math.Min(ReadBigEndian(data, body + 4), int.MaxValue);
                        bitDepth = data[body + 8];
                        colorType = data[body + 9];
                        if (data[body + 10] != 0 || data[body + 11] != 0)
                        {
                            return false;
                        }
                        interlace = data[body + 12];
                        sawHeader = true;
                        break;
                    case "PLTE":
                        palette = new byte[len];
                        Buffer.BlockCopy(data, body, palette, 0, len);
                        break;
                    case "tRNS":
                        trns = new byte[len];
                        Buffer.BlockCopy(data, body, trns, 0, len);
                        break;
                    case "IDAT":
                        idat.Write(data, body, len);
                        break;
                    case "IEND":
                        sawEnd = true;
                        break;
                }
                pos += 12 + len;
                if (sawEnd)
                {
                    break;
                }
            }
            if (!sawHeader || !sawEnd || w <= 0 || h <= 0 || w > MaxSide || h > MaxSide || interlace > 1)
            {
                return false;
            }
            int channels = Channels(colorType, bitDepth);
            if (channels == 0 || (colorType == 3 && palette == null))
            {
                return false;
            }
            byte[] raw;
            try
            {
                MemoryStream output = new MemoryStream();
                idat.Position = 0;
                using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
                {
                    z.CopyTo(output);
                }
                raw = output.ToArray();
            }
            catch (InvalidDataException)
            {
                return false;
            }
            byte[] result = new byte[w * h * 4];
            int bitsPerPixel = channels * bitDepth;
            int bpp = Math.Max(1, bitsPerPixel / 8);
            int offset = 0;
            int[][] passes = interlace == 1
                ? new int[][]
                {
                    new int[] { 0, 0, 8, 8 }, new int[] { 4, 0, 8, 8 }, new int[] { 0, 4, 4, 8 }, new int[] { 2, 0, 4, 4 },
                    new int[] { 0, 2, 2, 4 }, new int[] { 1, 0, 2, 2 }, new int[] { 0, 1, 1, 2 }
                }
                : new int[][] { new int[] { 0, 0, 1, 1 } };
            foreach (int[] pass in passes)
            {
                int passWidth = (w - pass[0] + pass[2] - 1) / pass[2];
                int passHeight = (h - pass[1] + pass[3] - 1) / pass[3];
                if (passWidth <= 0 || passHeight <= 0)
                {
                    continue;
                }
                int stride = (int)(((long)passWidth * bitsPerPixel + 7) / 8);
                byte[] previous = new byte[stride];
                byte[] current = new byte[stride];
                for (int row = 0; row < passHeight; row++)
                {
                    if (offset + 1 + stride > raw.Length)
                    {
                        return false;
                    }
                    int filter = raw[offset];
                    Buffer.BlockCopy(raw, offset + 1, current, 0, stride);
                    offset += 1 + stride;
                    if (!Unfilter(filter, current, previous, bpp))
                    {
                        return false;
                    }
                    int y = pass[1] + row * pass[3];
                    for (int col = 0; col < passWidth; col++)
                    {
                        int x = pass[0] + col * pass[2];
                        WritePixel(current, col, colorType, bitDepth, palette, trns, result, (y * w + x) * 4);
                    }
                    byte[] swap = previous;
                    previous = current;
                    current = swap;
                }
            }
            width = w;
            height = h;
            rgba = result;
            return true;
        }

        private static int Channels(int colorType, int bitDepth)
        {
            switch (colorType)
            {
                case 0:
                    return bitDepth == 1 || bitDepth == 2 || bitDepth == 4 || bitDepth == 8 || bitDepth == 16 ? 1 : 0;
                case 3:
                    return bitDepth == 1 || bitDepth == 2 || bitDepth == 4 || bitDepth == 8 ? 1 : 0;
                case 2:
                    return bitDepth == 8 || bitDepth == 16 ? 3 : 0;
                case 4:
                    return bitDepth == 8 || bitDepth == 16 ? 2 : 0;
                case 6:
                    return bitDepth == 8 || bitDepth == 16 ? 4 : 0;
                default:
                    return 0;
            }
        }

        private static bool Unfilter(int filter, byte[] line, byte[] prior, int bpp)
        {
            int n = line.Length;
            switch (filter)
            {
                case 0:
                    return true;
                case 1:
                    for (int i = bpp; i < n; i++)
                    {
                        line[i] = (byte)(line[i] + line[i - bpp]);
                    }
                    return true;
                case 2:
                    for (int i = 0; i < n; i++)
                    {
                        line[i] = (byte)(line[i] + prior[i]);
                    }
                    return true;
                case 3:
                    for (int i = 0; i < n; i++)
                    {
                        int left = i >= bpp ? line[i - bpp] : 0;
                        line[i] = (byte)(line[i] + ((left + prior[i]) >> 1));
                    }
                    return true;
                case 4:
                    for (int i = 0; i < n; i++)
                    {
                        int a = i >= bpp ? line[i - bpp] : 0;
                        int b = prior[i];
                        int c = i >= bpp ? prior[i - bpp] : 0;
                        int p = a + b - c;
                        int pa = Math.Abs(p - a);
                        int pb = Math.Abs(p - b);
                        int pc = Math.Abs(p - c);
                        int predictor = pa <= pb && pa <= pc ? a : (pb <= pc ? b : c);
                        line[i] = (byte)(line[i] + predictor);
                    }
                    return true;
                default:
                    return false;
            }
        }

        // The sample'th value of a line, for samples of 1, 2, 4, 8 or 16 bits.
        private static int Sample(byte[] line, int index, int bitDepth)
        {
            switch (bitDepth)
            {
                case 16:
                    return (line[index * 2] << 8) | line[index * 2 + 1];
                case 8:
                    return line[index];
                default:
                    int bit = index * bitDepth;
                    int shift = 8 - bitDepth - (bit & 7);
                    return (line[bit >> 3] >> shift) & ((1 << bitDepth) - 1);
            }
        }

        private static byte To8(int value, int bitDepth)
        {
            if (bitDepth == 16)
            {
                return (byte)(value >> 8);
            }
            if (bitDepth == 8)
            {
                return (byte)value;
            }
            return (byte)(value * 255 / ((1 << bitDepth) - 1));
        }

        private static void WritePixel(byte[] line, int col, int colorType, int bitDepth, byte[] palette, byte[] trns, byte[] dest, int at)
        {
            switch (colorType)
            {
                case 0:
                {
                    int g = Sample(line, col, bitDepth);
                    byte v = To8(g, bitDepth);
                    dest[at] = v;
                    dest[at + 1] = v;
                    dest[at + 2] = v;
                    dest[at + 3] = trns != null && trns.Length >= 2 && ((trns[0] << 8) | trns[1]) == g ? (byte)0 : (byte)255;
                    break;
                }
                case 2:
                {
                    int r = Sample(line, col * 3, bitDepth);
                    int g = Sample(line, col * 3 + 1, bitDepth);
                    int b = Sample(line, col * 3 + 2, bitDepth);
                    dest[at] = To8(r, bitDepth);
                    dest[at + 1] = To8(g, bitDepth);
                    dest[at + 2] = To8(b, bitDepth);
                    bool transparent = trns != null && trns.Length >= 6
                        && ((trns[0] << 8) | trns[1]) == r && ((trns[2] << 8) | trns[3]) == g && ((trns[4] << 8) | trns[5]) == b;
                    dest[at + 3] = transparent ? (byte)0 : (byte)255;
                    break;
                }
                case 3:
                {
                    int i = Sample(line, col, bitDepth);
                    if (i * 3 + 2 < palette.Length)
                    {
                        dest[at] = palette[i * 3];
                        dest[at + 1] = palette[i * 3 + 1];
                        dest[at + 2] = palette[i * 3 + 2];
                    }
                    dest[at + 3] = trns != null && i < trns.Length ? trns[i] : (byte)255;
                    break;
                }
                case 4:
                {
                    byte v = To8(Sample(line, col * 2, bitDepth), bitDepth);
                    dest[at] = v;
                    dest[at + 1] = v;
                    dest[at + 2] = v;
                    dest[at + 3] = To8(Sample(line, col * 2 + 1, bitDepth), bitDepth);
                    break;
                }
                default:
                {
                    dest[at] = To8(Sample(line, col * 4, bitDepth), bitDepth);
                    dest[at + 1] = To8(Sample(line, col * 4 + 1, bitDepth), bitDepth);
                    dest[at + 2] = To8(Sample(line, col * 4 + 2, bitDepth), bitDepth);
                    dest[at + 3] = To8(Sample(line, col * 4 + 3, bitDepth), bitDepth);
                    break;
                }
            }
        }

        private static void WriteChunk(Stream s, string type, byte[] body)
        {
            byte[] head = new byte[8];
            WriteBigEndian(head, 0, (uint)body.Length);
            for (int i = 0; i < 4; i++)
            {
                head[4 + i] = (byte)type[i];
            }
            s.Write(head, 0, 8);
            s.Write(body, 0, body.Length);
            uint crc = Crc32.Update(Crc32.Update(0xFFFFFFFFu, head, 4, 4), body, 0, body.Length) ^ 0xFFFFFFFFu;
            byte[] tail = new byte[4];
            WriteBigEndian(tail, 0, crc);
            s.Write(tail, 0, 4);
        }

        private static uint ReadBigEndian(byte[] b, int at)
        {
            return ((uint)b[at] << 24) | ((uint)b[at + 1] << 16) | ((uint)b[at + 2] << 8) | b[at + 3];
        }

        private static void WriteBigEndian(byte[] b, int at, uint value)
        {
            b[at] = (byte)(value >> 24);
            b[at + 1] = (byte)(value >> 16);
            b[at + 2] = (byte)(value >> 8);
            b[at + 3] = (byte)value;
        }
    }

    // CRC-32 (ISO 3309, the one PNG uses).
    internal static class Crc32
    {
        private static readonly uint[] Table = BuildTable();

        private static uint[] BuildTable()
        {
            uint[] table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                }
                table[n] = c;
            }
            return table;
        }

        internal static uint Update(uint crc, byte[] data, int offset, int count)
        {
            for (int i = offset; i < offset + count; i++)
            {
                crc = Table[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            }
            return crc;
        }

        internal static uint Compute(byte[] data, int offset, int count)
        {
            return Update(0xFFFFFFFFu, data, offset, count) ^ 0xFFFFFFFFu;
        }
    }

    // The size of a JPEG image, read from its start-of-frame marker.
    internal static class JpegHeader
    {
        internal static bool TryReadSize(byte[] data, out int width, out int height)
        {
            width = 0;
            height = 0;
            if (data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8)
            {
                return false;
            }
            int pos = 2;
            while (pos + 4 <= data.Length)
            {
                if (data[pos] != 0xFF)
                {
                    return false;
                }
                int marker = data[pos + 1];
                if (marker == 0xFF)
                {
                    pos++;
                    continue;
                }
                if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7))
                {
                    pos += 2;
                    continue;
                }
                if (marker == 0xD9 || marker == 0xDA)
                {
                    return false;
                }
                int length = (data[pos + 2] << 8) | data[pos + 3];
                if (length < 2 || pos + 2 + length > data.Length)
                {
                    return false;
                }
                bool startOfFrame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                if (startOfFrame)
                {
                    if (length < 7)
                    {
                        return false;
                    }
                    height = (data[pos + 5] << 8) | data[pos + 6];
                    width = (data[pos + 7] << 8) | data[pos + 8];
                    return width > 0 && height > 0;
                }
                pos += 2 + length;
            }
            return false;
        }
    }
}

namespace UnityHost
{
    // Blank assets, for what a scene or a bundle would have provided: art that nobody drew.
    public static class BlankAssets
    {
        // A blank asset of the given type named name: a 2x2 transparent Texture2D (the same for Texture), a Sprite over
        // such a texture, or a new AudioClip / Font / Material / other asset type. Null for GameObjects and components.
        public static UnityEngine.Object Create(Type type, string name)
        {
            return Create(type, name, 0, 0);
        }

        internal static UnityEngine.Object Create(Type type, string name, int width, int height)
        {
            if (type == null || !typeof(UnityEngine.Object).IsAssignableFrom(type))
            {
                return null;
            }
            if (typeof(UnityEngine.GameObject).IsAssignableFrom(type) || typeof(UnityEngine.Component).IsAssignableFrom(type))
            {
                return null;
            }
            int w = width > 0 ? width : 2;
            int h = height > 0 ? height : 2;
            UnityEngine.Object asset;
            if (type.IsAssignableFrom(typeof(UnityEngine.Texture2D)))
            {
                asset = new UnityEngine.Texture2D(w, h);
            }
            else if (type == typeof(UnityEngine.Sprite))
            {
                UnityEngine.Texture2D texture = new UnityEngine.Texture2D(w, h);
                texture.name = name ?? string.Empty;
                asset = UnityEngine.Sprite.Create(texture, new UnityEngine.Rect(0f, 0f, w, h), new UnityEngine.Vector2(0.5f, 0.5f));
            }
            else if (type.IsAbstract)
            {
                return null;
            }
            else
            {
                try
                {
                    asset = (UnityEngine.Object)Activator.CreateInstance(type, true);
                }
                catch (MissingMethodException)
                {
                    return null;
                }
            }
            asset.name = name ?? string.Empty;
            return asset;
        }

        // The UnityEngine type an asset kind names ("Texture2D", "UnityEngine.AudioClip"); null when it names none.
        internal static Type ResolveKind(string kind)
        {
            if (string.IsNullOrEmpty(kind))
            {
                return null;
            }
            System.Reflection.Assembly engine = typeof(UnityEngine.Object).Assembly;
            Type t = engine.GetType(kind.Contains(".") ? kind : "UnityEngine." + kind);
            if (t != null && typeof(UnityEngine.Object).IsAssignableFrom(t))
            {
                return t;
            }
            return null;
        }
    }
}
