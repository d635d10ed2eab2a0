// Replacement for the SmartFox 2X client API (Sfs2X): SFSArray, a typed list container (each element keeps its
// value and its SFS data type; enumerating gives the raw values), written for this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

namespace Sfs2X.Entities.Data
{
    public class SFSArray : ISFSArray
    {
        private readonly List<SFSDataWrapper> dataHolder = new List<SFSDataWrapper>();

        public SFSArray()
        {
        }

        public static SFSArray NewInstance()
        {
            return new SFSArray();
        }

        // ---- JSON -----------------------------------------------------------------------------------------

        /// <summary>Builds an SFSArray from a plain JSON array (numbers typed as in SFSObject.NewFromJsonData).</summary>
        public static SFSArray NewFromJsonData(string jsonStr)
        {
            JsonDocument document;
            JsonElement root = SFSJsonCodec.Parse(jsonStr, out document);
            using (document)
            {
                return SFSJsonCodec.ReadPlainArray(root);
            }
        }

        public static SFSArray NewFromJsonData(JsonElement element)
        {
            return SFSJsonCodec.ReadPlainArray(element);
        }

        /// <summary>Builds an SFSArray from its typed wire form (see ToTypedJson).</summary>
        public static SFSArray NewFromTypedJson(string json)
        {
            JsonDocument document;
            JsonElement root = SFSJsonCodec.Parse(json, out document);
            using (document)
            {
                return SFSJsonCodec.ReadTypedArray(root);
            }
        }

        public static SFSArray NewFromTypedJson(JsonElement element)
        {
            return SFSJsonCodec.ReadTypedArray(element);
        }

        public string ToJson()
        {
            return SFSJsonCodec.Write(w => SFSJsonCodec.WritePlainArray(w, this));
        }

        public void WriteJson(Utf8JsonWriter writer)
        {
            SFSJsonCodec.WritePlainArray(writer, this);
        }

        /// <summary>Typed wire form: a JSON array of <c>["tag", value]</c> pairs, e.g. <c>[["int",1],["utf","a"]]</c>.</summary>
        public string ToTypedJson()
        {
            return SFSJsonCodec.Write(w => SFSJsonCodec.WriteTypedArray(w, this));
        }

        public void WriteTypedJson(Utf8JsonWriter writer)
        {
            SFSJsonCodec.WriteTypedArray(writer, this);
        }

        // ---- elements -------------------------------------------------------------------------------------

        public int Size()
        {
            return dataHolder.Count;
        }

        public int Count
        {
            get { return dataHolder.Count; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public object SyncRoot
        {
            get { return this; }
        }

        public bool Contains(object obj)
        {
            foreach (SFSDataWrapper wrapper in dataHolder)
            {
                if (Equals(wrapper.Data, obj))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>The raw element (numbers as stored, SFSObject / SFSArray instances for nested data).</summary>
        public object GetElementAt(int index)
        {
            return dataHolder[index].Data;
        }

        public SFSDataWrapper GetWrappedElementAt(int index)
        {
            return dataHolder[index];
        }

        public object RemoveElementAt(int index)
        {
            object removed = dataHolder[index].Data;
            dataHolder.RemoveAt(index);
            return removed;
        }

        public bool IsNull(int index)
        {
            if (index < 0 || index >= dataHolder.Count)
            {
                return true;
            }
            SFSDataWrapper wrapper = dataHolder[index];
            return wrapper.Type == SFSDataType.NULL || wrapper.Data == null;
        }

        public void Add(SFSDataWrapper wrappedObject)
        {
            dataHolder.Add(wrappedObject ?? new SFSDataWrapper(SFSDataType.NULL, null));
        }

        private void AddTyped(SFSDataType type, object val)
        {
            dataHolder.Add(new SFSDataWrapper(type, val));
        }

        public void CopyTo(Array array, int index)
        {
            foreach (SFSDataWrapper wrapper in dataHolder)
            {
                array.SetValue(wrapper.Data, index++);
            }
        }

        public IEnumerator GetEnumerator()
        {
            foreach (SFSDataWrapper wrapper in dataHolder)
            {
                yield return wrapper.Data;
            }
        }

        // ---- getters --------------------------------------------------------------------------------------

        private object Raw(int index)
        {
            return dataHolder[index].Data;
        }

        private static string At(int index)
        {
            return "element " + index;
        }

        /// <summary>
        /// Reading an index past the end throws here, from the list indexer, while Sfs2X returns
        /// the type's default value. A stored number of another SFS type is converted rather than
        /// rejected: a long 300 read by GetByte keeps its low 8 bits and gives 44. Sfs2X instead
        /// casts the stored object straight to the asked type, which throws InvalidCastException
        /// when the types differ.
        /// </summary>
        public bool GetBool(int index) { return SFSDataConvert.ToBool(Raw(index), At(index)); }
        public byte GetByte(int index) { return unchecked((byte)SFSDataConvert.ToInt64(Raw(index), At(index))); }
        public short GetShort(int index) { return unchecked((short)SFSDataConvert.ToInt64(Raw(index), At(index))); }
        public int GetInt(int index) { return unchecked((int)SFSDataConvert.ToInt64(Raw(index), At(index))); }
        public long GetLong(int index) { return SFSDataConvert.ToInt64(Raw(index), At(index)); }
        public float GetFloat(int index) { return (float)SFSDataConvert.ToDouble(Raw(index), At(index)); }
        public double GetDouble(int index) { return SFSDataConvert.ToDouble(Raw(index), At(index)); }
        public string GetUtfString(int index) { return SFSDataConvert.ToUtfString(Raw(index), At(index)); }
        public bool[] GetBoolArray(int index) { return SFSDataConvert.ToBoolArray(Raw(index), At(index)); }
        public byte[] GetByteArray(int index) { return SFSDataConvert.ToByteArray(Raw(index), At(index)); }
        public short[] GetShortArray(int index) { return SFSDataConvert.ToShortArray(Raw(index), At(index)); }
        public int[] GetIntArray(int index) { return SFSDataConvert.ToIntArray(Raw(index), At(index)); }
        public long[] GetLongArray(int index) { return SFSDataConvert.ToLongArray(Raw(index), At(index)); }
        public float[] GetFloatArray(int index) { return SFSDataConvert.ToFloatArray(Raw(index), At(index)); }
        public double[] GetDoubleArray(int index) { return SFSDataConvert.ToDoubleArray(Raw(index), At(index)); }
        public string[] GetUtfStringArray(int index) { return SFSDataConvert.ToUtfStringArray(Raw(index), At(index)); }
        public ISFSArray GetSFSArray(int index) { return SFSDataConvert.ToSFSArray(Raw(index), At(index)); }
        public ISFSObject GetSFSObject(int index) { return SFSDataConvert.ToSFSObject(Raw(index), At(index)); }

        // ---- adders ---------------------------------------------------------------------------------------

        public void AddNull() { AddTyped(SFSDataType.NULL, null); }
        public void AddBool(bool val) { AddTyped(SFSDataType.BOOL, val); }
        public void AddByte(byte val) { AddTyped(SFSDataType.BYTE, val); }
        public void AddShort(short val) { AddTyped(SFSDataType.SHORT, val); }
        public void AddInt(int val) { AddTyped(SFSDataType.INT, val); }
        public void AddLong(long val) { AddTyped(SFSDataType.LONG, val); }
        public void AddFloat(float val) { AddTyped(SFSDataType.FLOAT, val); }
        public void AddDouble(double val) { AddTyped(SFSDataType.DOUBLE, val); }
        public void AddUtfString(string val) { AddTyped(SFSDataType.UTF_STRING, val); }
        public void AddBoolArray(bool[] val) { AddTyped(SFSDataType.BOOL_ARRAY, val); }
        public void AddByteArray(byte[] val) { AddTyped(SFSDataType.BYTE_ARRAY, val); }
        public void AddShortArray(short[] val) { AddTyped(SFSDataType.SHORT_ARRAY, val); }
        public void AddIntArray(int[] val) { AddTyped(SFSDataType.INT_ARRAY, val); }
        public void AddLongArray(long[] val) { AddTyped(SFSDataType.LONG_ARRAY, val); }
        public void AddFloatArray(float[] val) { AddTyped(SFSDataType.FLOAT_ARRAY, val); }
        public void AddDoubleArray(double[] val) { AddTyped(SFSDataType.DOUBLE_ARRAY, val); }
        public void AddUtfStringArray(string[] val) { AddTyped(SFSDataType.UTF_STRING_ARRAY, val); }
        public void AddSFSArray(ISFSArray val) { AddTyped(SFSDataType.SFS_ARRAY, val); }
        public void AddSFSObject(ISFSObject val) { AddTyped(SFSDataType.SFS_OBJECT, val); }

        // ---- dumps ----------------------------------------------------------------------------------------

        public string GetDump()
        {
            return GetDump(true);
        }

        public string GetDump(bool format)
        {
            StringBuilder sb = new StringBuilder();
            DumpArray(sb, this, format, 0);
            return sb.ToString();
        }

        internal static void DumpArray(StringBuilder sb, SFSArray arr, bool format, int depth)
        {
            if (!format)
            {
                sb.Append('[');
            }
            bool first = true;
            for (int i = 0; i < arr.dataHolder.Count; i++)
            {
                SFSObject.DumpEntry(sb, i.ToString(), arr.dataHolder[i], format, depth, ref first);
            }
            if (!format)
            {
                sb.Append(']');
            }
        }

        public override string ToString()
        {
            return "[SFSArray, size: " + Size() + "] " + ToJson();
        }
    }
}
