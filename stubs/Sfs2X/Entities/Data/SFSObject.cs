// Replacement for the SmartFox 2X client API (Sfs2X): SFSObject, a typed key/value container (each entry keeps
// its value and its SFS data type; any numeric getter reads any stored number), written for this project's callers.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

namespace Sfs2X.Entities.Data
{
    /// <summary>
    /// Unlike the Sfs2X SFSObject, this stub has no binary form: it offers no ToBinary,
    /// NewFromBinaryData or GetHexDump, and ToTypedJson with NewFromTypedJson carry the typed wire
    /// form instead.
    /// </summary>
    public class SFSObject : ISFSObject
    {
        private readonly Dictionary<string, SFSDataWrapper> dataHolder = new Dictionary<string, SFSDataWrapper>();
        private readonly List<string> keyOrder = new List<string>();

        public SFSObject()
        {
        }

        public static SFSObject NewInstance()
        {
            return new SFSObject();
        }

        // ---- JSON -----------------------------------------------------------------------------------------

        /// <summary>Builds an SFSObject from plain JSON: integers → INT if they fit, else LONG; other numbers →
        /// DOUBLE; strings → UTF_STRING; true/false → BOOL; null → NULL; objects → SFS_OBJECT; arrays → SFS_ARRAY.</summary>
        public static SFSObject NewFromJsonData(string jsonStr)
        {
            JsonDocument document;
            JsonElement root = SFSJsonCodec.Parse(jsonStr, out document);
            using (document)
            {
                return SFSJsonCodec.ReadPlainObject(root);
            }
        }

        public static SFSObject NewFromJsonData(JsonElement element)
        {
            return SFSJsonCodec.ReadPlainObject(element);
        }

        /// <summary>Builds an SFSObject from its typed wire form (see ToTypedJson).</summary>
        public static SFSObject NewFromTypedJson(string json)
        {
            JsonDocument document;
            JsonElement root = SFSJsonCodec.Parse(json, out document);
            using (document)
            {
                return SFSJsonCodec.ReadTypedObject(root);
            }
        }

        public static SFSObject NewFromTypedJson(JsonElement element)
        {
            return SFSJsonCodec.ReadTypedObject(element);
        }

        /// <summary>Plain JSON: objects as JSON objects, arrays as JSON arrays, numbers as numbers.</summary>
        public string ToJson()
        {
            return SFSJsonCodec.Write(w => SFSJsonCodec.WritePlainObject(w, this));
        }

        public void WriteJson(Utf8JsonWriter writer)
        {
            SFSJsonCodec.WritePlainObject(writer, this);
        }

        /// <summary>Typed wire form, one line: a JSON object whose members are <c>["tag", value]</c> pairs, e.g.
        /// <c>{"n":["int",5],"id":["long",7],"s":["utf","x"],"o":["obj",{...}],"a":["arr",[["int",1]]]}</c>.</summary>
        public string ToTypedJson()
        {
            return SFSJsonCodec.Write(w => SFSJsonCodec.WriteTypedObject(w, this));
        }

        public void WriteTypedJson(Utf8JsonWriter writer)
        {
            SFSJsonCodec.WriteTypedObject(writer, this);
        }

        // ---- entries --------------------------------------------------------------------------------------

        public bool ContainsKey(string key)
        {
            return key != null && dataHolder.ContainsKey(key);
        }

        public string[] GetKeys()
        {
            return keyOrder.ToArray();
        }

        public int Size()
        {
            return keyOrder.Count;
        }

        public void RemoveElement(string key)
        {
            if (key != null && dataHolder.Remove(key))
            {
                keyOrder.Remove(key);
            }
        }

        public bool IsNull(string key)
        {
            SFSDataWrapper wrapper = GetData(key);
            return wrapper == null || wrapper.Type == SFSDataType.NULL || wrapper.Data == null;
        }

        /// <summary>The typed entry for a key, or null when the key is missing.</summary>
        public SFSDataWrapper GetData(string key)
        {
            SFSDataWrapper wrapper;
            if (key != null && dataHolder.TryGetValue(key, out wrapper))
            {
                return wrapper;
            }
            return null;
        }

        /// <summary>The raw stored value (numbers as stored), or null.</summary>
        public object GetValue(string key)
        {
            SFSDataWrapper wrapper = GetData(key);
            return wrapper == null ? null : wrapper.Data;
        }

        public void Put(string key, SFSDataWrapper val)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key), "Sfs2X: SFSObject keys cannot be null");
            }
            if (val == null)
            {
                val = new SFSDataWrapper(SFSDataType.NULL, null);
            }
            if (!dataHolder.ContainsKey(key))
            {
                keyOrder.Add(key);
            }
            dataHolder[key] = val;
        }

        private void PutTyped(string key, SFSDataType type, object val)
        {
            Put(key, new SFSDataWrapper(type, val));
        }

        private object Raw(string key)
        {
            return GetValue(key);
        }

        private static string At(string key)
        {
            return "key \"" + key + "\"";
        }

        // ---- getters --------------------------------------------------------------------------------------

        public bool GetBool(string key) { return SFSDataConvert.ToBool(Raw(key), At(key)); }
        public byte GetByte(string key) { return unchecked((byte)SFSDataConvert.ToInt64(Raw(key), At(key))); }
        public short GetShort(string key) { return unchecked((short)SFSDataConvert.ToInt64(Raw(key), At(key))); }
        public int GetInt(string key) { return unchecked((int)SFSDataConvert.ToInt64(Raw(key), At(key))); }
        public long GetLong(string key) { return SFSDataConvert.ToInt64(Raw(key), At(key)); }
        public float GetFloat(string key) { return (float)SFSDataConvert.ToDouble(Raw(key), At(key)); }
        public double GetDouble(string key) { return SFSDataConvert.ToDouble(Raw(key), At(key)); }
        public string GetUtfString(string key) { return SFSDataConvert.ToUtfString(Raw(key), At(key)); }
        public bool[] GetBoolArray(string key) { return SFSDataConvert.ToBoolArray(Raw(key), At(key)); }
        /// <summary>
        /// This returns a plain byte[], where the Sfs2X getter returns its ByteArray class.
        /// </summary>
        public byte[] GetByteArray(string key) { return SFSDataConvert.ToByteArray(Raw(key), At(key)); }
        public short[] GetShortArray(string key) { return SFSDataConvert.ToShortArray(Raw(key), At(key)); }
        public int[] GetIntArray(string key) { return SFSDataConvert.ToIntArray(Raw(key), At(key)); }
        public long[] GetLongArray(string key) { return SFSDataConvert.ToLongArray(Raw(key), At(key)); }
        public float[] GetFloatArray(string key) { return SFSDataConvert.ToFloatArray(Raw(key), At(key)); }
        public double[] GetDoubleArray(string key) { return SFSDataConvert.ToDoubleArray(Raw(key), At(key)); }
        public string[] GetUtfStringArray(string key) { return SFSDataConvert.ToUtfStringArray(Raw(key), At(key)); }
        public ISFSArray GetSFSArray(string key) { return SFSDataConvert.ToSFSArray(Raw(key), At(key)); }
        public ISFSObject GetSFSObject(string key) { return SFSDataConvert.ToSFSObject(Raw(key), At(key)); }

        // ---- putters --------------------------------------------------------------------------------------

        public void PutNull(string key) { PutTyped(key, SFSDataType.NULL, null); }
        public void PutBool(string key, bool val) { PutTyped(key, SFSDataType.BOOL, val); }
        public void PutByte(string key, byte val) { PutTyped(key, SFSDataType.BYTE, val); }
        public void PutShort(string key, short val) { PutTyped(key, SFSDataType.SHORT, val); }
        public void PutInt(string key, int val) { PutTyped(key, SFSDataType.INT, val); }
        public void PutLong(string key, long val) { PutTyped(key, SFSDataType.LONG, val); }
        public void PutFloat(string key, float val) { PutTyped(key, SFSDataType.FLOAT, val); }
        public void PutDouble(string key, double val) { PutTyped(key, SFSDataType.DOUBLE, val); }
        public void PutUtfString(string key, string val) { PutTyped(key, SFSDataType.UTF_STRING, val); }
        public void PutBoolArray(string key, bool[] val) { PutTyped(key, SFSDataType.BOOL_ARRAY, val); }
        /// <summary>
        /// This takes a plain byte[], where the Sfs2X putter takes its ByteArray class.
        /// </summary>
        public void PutByteArray(string key, byte[] val) { PutTyped(key, SFSDataType.BYTE_ARRAY, val); }
        public void PutShortArray(string key, short[] val) { PutTyped(key, SFSDataType.SHORT_ARRAY, val); }
        public void PutIntArray(string key, int[] val) { PutTyped(key, SFSDataType.INT_ARRAY, val); }
        public void PutLongArray(string key, long[] val) { PutTyped(key, SFSDataType.LONG_ARRAY, val); }
        public void PutFloatArray(string key, float[] val) { PutTyped(key, SFSDataType.FLOAT_ARRAY, val); }
        public void PutDoubleArray(string key, double[] val) { PutTyped(key, SFSDataType.DOUBLE_ARRAY, val); }
        public void PutUtfStringArray(string key, string[] val) { PutTyped(key, SFSDataType.UTF_STRING_ARRAY, val); }
        public void PutSFSArray(string key, ISFSArray val) { PutTyped(key, SFSDataType.SFS_ARRAY, val); }
        public void PutSFSObject(string key, ISFSObject val) { PutTyped(key, SFSDataType.SFS_OBJECT, val); }

        // ---- dumps ----------------------------------------------------------------------------------------

        public string GetDump()
        {
            return GetDump(true);
        }

        public string GetDump(bool format)
        {
            StringBuilder sb = new StringBuilder();
            DumpObject(sb, this, format, 0);
            return sb.ToString();
        }

        internal static void DumpObject(StringBuilder sb, SFSObject obj, bool format, int depth)
        {
            if (!format)
            {
                sb.Append('{');
            }
            bool first = true;
            foreach (string key in obj.keyOrder)
            {
                DumpEntry(sb, key, obj.dataHolder[key], format, depth, ref first);
            }
            if (!format)
            {
                sb.Append('}');
            }
        }

        internal static void DumpEntry(StringBuilder sb, string label, SFSDataWrapper wrapper, bool format, int depth, ref bool first)
        {
            if (format)
            {
                sb.Append(new string(' ', depth * 4));
            }
            else if (!first)
            {
                sb.Append("; ");
            }
            first = false;
            sb.Append('(').Append(wrapper.Type.ToString().ToLowerInvariant()).Append(") ").Append(label).Append(':');
            if (wrapper.Type == SFSDataType.SFS_OBJECT && wrapper.Data != null)
            {
                sb.Append(format ? "\n" : " ");
                DumpObject(sb, (SFSObject)wrapper.Data, format, depth + 1);
            }
            else if (wrapper.Type == SFSDataType.SFS_ARRAY && wrapper.Data != null)
            {
                sb.Append(format ? "\n" : " ");
                SFSArray.DumpArray(sb, (SFSArray)wrapper.Data, format, depth + 1);
            }
            else
            {
                sb.Append(' ').Append(SFSDataConvert.Describe(wrapper.Data));
                if (format)
                {
                    sb.Append('\n');
                }
            }
        }

        public override string ToString()
        {
            return "[SFSObject, size: " + Size() + "] " + ToJson();
        }
    }
}
