// Replacement for the SmartFox 2X client API (Sfs2X): the conversions behind the typed getters of SFSObject /
// SFSArray (any numeric getter reads any stored number), written for this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Sfs2X.Entities.Data
{
    internal static class SFSDataConvert
    {
        // ---- wrapping values ------------------------------------------------------------------------------

        public static SFSDataWrapper Wrap(object value)
        {
            switch (value)
            {
                case null: return new SFSDataWrapper(SFSDataType.NULL, null);
                case SFSDataWrapper wrapper: return wrapper;
                case bool b: return new SFSDataWrapper(SFSDataType.BOOL, b);
                case byte by: return new SFSDataWrapper(SFSDataType.BYTE, by);
                case sbyte sb: return new SFSDataWrapper(SFSDataType.BYTE, unchecked((byte)sb));
                case short s: return new SFSDataWrapper(SFSDataType.SHORT, s);
                case ushort us: return new SFSDataWrapper(SFSDataType.INT, (int)us);
                case int i: return new SFSDataWrapper(SFSDataType.INT, i);
                case uint ui: return new SFSDataWrapper(SFSDataType.LONG, (long)ui);
                case long l: return new SFSDataWrapper(SFSDataType.LONG, l);
                case ulong ul: return new SFSDataWrapper(SFSDataType.LONG, unchecked((long)ul));
                case float f: return new SFSDataWrapper(SFSDataType.FLOAT, f);
                case double d: return new SFSDataWrapper(SFSDataType.DOUBLE, d);
                case decimal m: return new SFSDataWrapper(SFSDataType.DOUBLE, (double)m);
                case string str: return new SFSDataWrapper(SFSDataType.UTF_STRING, str);
                case char c: return new SFSDataWrapper(SFSDataType.UTF_STRING, c.ToString());
                case bool[] ba: return new SFSDataWrapper(SFSDataType.BOOL_ARRAY, ba);
                case byte[] bya: return new SFSDataWrapper(SFSDataType.BYTE_ARRAY, bya);
                case short[] sa: return new SFSDataWrapper(SFSDataType.SHORT_ARRAY, sa);
                case int[] ia: return new SFSDataWrapper(SFSDataType.INT_ARRAY, ia);
                case long[] la: return new SFSDataWrapper(SFSDataType.LONG_ARRAY, la);
                case float[] fa: return new SFSDataWrapper(SFSDataType.FLOAT_ARRAY, fa);
                case double[] da: return new SFSDataWrapper(SFSDataType.DOUBLE_ARRAY, da);
                case string[] stra: return new SFSDataWrapper(SFSDataType.UTF_STRING_ARRAY, stra);
                case ISFSObject obj: return new SFSDataWrapper(SFSDataType.SFS_OBJECT, obj);
                case ISFSArray arr: return new SFSDataWrapper(SFSDataType.SFS_ARRAY, arr);
                case IEnumerable<string> strings: return new SFSDataWrapper(SFSDataType.UTF_STRING_ARRAY, new List<string>(strings).ToArray());
                default:
                    throw new ArgumentException("Sfs2X: a value of type " + value.GetType().FullName + " cannot be stored in an SFSObject/SFSArray");
            }
        }

        public static bool IsReferenceType(SFSDataType type)
        {
            return type == SFSDataType.NULL || type >= SFSDataType.UTF_STRING;
        }

        /// <summary>Brings a value to the CLR type that stands for its SFS type (INT → int, SFS_OBJECT → SFSObject...).</summary>
        public static object Coerce(SFSDataType type, object data)
        {
            if (data == null)
            {
                if (IsReferenceType(type))
                {
                    return null;
                }
                throw new ArgumentException("Sfs2X: a " + type + " entry cannot hold null");
            }
            string what = type.ToString();
            switch (type)
            {
                case SFSDataType.NULL: return null;
                case SFSDataType.BOOL: return ToBool(data, what);
                case SFSDataType.BYTE: return unchecked((byte)ToInt64(data, what));
                case SFSDataType.SHORT: return unchecked((short)ToInt64(data, what));
                case SFSDataType.INT: return unchecked((int)ToInt64(data, what));
                case SFSDataType.LONG: return ToInt64(data, what);
                case SFSDataType.FLOAT: return (float)ToDouble(data, what);
                case SFSDataType.DOUBLE: return ToDouble(data, what);
                case SFSDataType.UTF_STRING: return ToUtfString(data, what);
                case SFSDataType.BOOL_ARRAY: return ToBoolArray(data, what);
                case SFSDataType.BYTE_ARRAY: return ToByteArray(data, what);
                case SFSDataType.SHORT_ARRAY: return ToShortArray(data, what);
                case SFSDataType.INT_ARRAY: return ToIntArray(data, what);
                case SFSDataType.LONG_ARRAY: return ToLongArray(data, what);
                case SFSDataType.FLOAT_ARRAY: return ToFloatArray(data, what);
                case SFSDataType.DOUBLE_ARRAY: return ToDoubleArray(data, what);
                case SFSDataType.UTF_STRING_ARRAY: return ToUtfStringArray(data, what);
                case SFSDataType.SFS_OBJECT: return ToSFSObject(data, what);
                case SFSDataType.SFS_ARRAY: return ToSFSArray(data, what);
                default: throw new ArgumentException("Sfs2X: unknown data type " + type);
            }
        }

        // ---- scalar conversions ---------------------------------------------------------------------------

        public static bool IsNumber(object data)
        {
            return data is byte || data is sbyte || data is short || data is ushort || data is int || data is uint
                || data is long || data is ulong || data is float || data is double || data is decimal;
        }

        /// <summary>
        /// A null stored by PutNull or AddNull reads as 0 through every numeric getter, and ToBool
        /// likewise gives false. Sfs2X's cast of a stored null to a value type throws instead.
        /// </summary>
        public static long ToInt64(object data, string what)
        {
            switch (data)
            {
                case null: return 0;
                case byte by: return by;
                case sbyte sb: return sb;
                case short s: return s;
                case ushort us: return us;
                case int i: return i;
                case uint ui: return ui;
                case long l: return l;
                case ulong ul: return unchecked((long)ul);
                case float f: return DoubleToInt64(f);
                case double d: return DoubleToInt64(d);
                case decimal m: return (long)m;
                default: throw Mismatch(data, what);
            }
        }

        private static long DoubleToInt64(double d)
        {
            if (double.IsNaN(d))
            {
                return 0;
            }
            if (d >= long.MaxValue)
            {
                return long.MaxValue;
            }
            if (d <= long.MinValue)
            {
                return long.MinValue;
            }
            return (long)d;
        }

        public static double ToDouble(object data, string what)
        {
            switch (data)
            {
                case null: return 0;
                case float f: return f;
                case double d: return d;
                case decimal m: return (double)m;
                default:
                    if (IsNumber(data))
                    {
                        return ToInt64(data, what);
                    }
                    throw Mismatch(data, what);
            }
        }

        public static bool ToBool(object data, string what)
        {
            switch (data)
            {
                case null: return false;
                case bool b: return b;
                default: throw Mismatch(data, what);
            }
        }

        public static string ToUtfString(object data, string what)
        {
            switch (data)
            {
                case null: return null;
                case string s: return s;
                default: throw Mismatch(data, what);
            }
        }

        public static SFSObject ToSFSObject(object data, string what)
        {
            switch (data)
            {
                case null: return null;
                case SFSObject obj: return obj;
                case ISFSObject other:
                    SFSObject copy = new SFSObject();
                    foreach (string key in other.GetKeys())
                    {
                        copy.Put(key, other.GetData(key));
                    }
                    return copy;
                default: throw Mismatch(data, what);
            }
        }

        public static SFSArray ToSFSArray(object data, string what)
        {
            switch (data)
            {
                case null: return null;
                case SFSArray arr: return arr;
                case ISFSArray other:
                    SFSArray copy = new SFSArray();
                    for (int i = 0; i < other.Size(); i++)
                    {
                        copy.Add(other.GetWrappedElementAt(i));
                    }
                    return copy;
                case string _: throw Mismatch(data, what);
                case Array plain:
                    // a typed array (int[], string[]...) read as an SFSArray: one entry per element
                    SFSArray wrapped = new SFSArray();
                    foreach (object element in plain)
                    {
                        wrapped.Add(Wrap(element));
                    }
                    return wrapped;
                default: throw Mismatch(data, what);
            }
        }

        // ---- array conversions ----------------------------------------------------------------------------

        private static T[] ToArray<T>(object data, string what, Func<object, string, T> convert)
        {
            switch (data)
            {
                case null: return null;
                case T[] same: return same;
                case ISFSArray arr:
                    T[] fromSfs = new T[arr.Size()];
                    for (int i = 0; i < fromSfs.Length; i++)
                    {
                        fromSfs[i] = convert(arr.GetElementAt(i), what);
                    }
                    return fromSfs;
                case string _: throw Mismatch(data, what);
                case Array plain:
                    T[] fromArray = new T[plain.Length];
                    for (int i = 0; i < fromArray.Length; i++)
                    {
                        fromArray[i] = convert(plain.GetValue(i), what);
                    }
                    return fromArray;
                default: throw Mismatch(data, what);
            }
        }

        public static bool[] ToBoolArray(object data, string what)
        {
            return ToArray(data, what, ToBool);
        }

        public static byte[] ToByteArray(object data, string what)
        {
            return ToArray(data, what, (o, w) => unchecked((byte)ToInt64(o, w)));
        }

        public static short[] ToShortArray(object data, string what)
        {
            return ToArray(data, what, (o, w) => unchecked((short)ToInt64(o, w)));
        }

        public static int[] ToIntArray(object data, string what)
        {
            return ToArray(data, what, (o, w) => unchecked((int)ToInt64(o, w)));
        }

        public static long[] ToLongArray(object data, string what)
        {
            return ToArray(data, what, ToInt64);
        }

        public static float[] ToFloatArray(object data, string what)
        {
            return ToArray(data, what, (o, w) => (float)ToDouble(o, w));
        }

        public static double[] ToDoubleArray(object data, string what)
        {
            return ToArray(data, what, ToDouble);
        }

        public static string[] ToUtfStringArray(object data, string what)
        {
            return ToArray(data, what, ToUtfString);
        }

        // ---- messages -------------------------------------------------------------------------------------

        private static InvalidCastException Mismatch(object data, string what)
        {
            return new InvalidCastException("Sfs2X: " + what + " holds a " + data.GetType().Name + " (" + Describe(data)
                + "), which this getter cannot read");
        }

        public static string Describe(object data)
        {
            switch (data)
            {
                case null: return "null";
                case string s: return s;
                case bool b: return b ? "true" : "false";
                case float f: return f.ToString("R", CultureInfo.InvariantCulture);
                case double d: return d.ToString("R", CultureInfo.InvariantCulture);
                case IFormattable number: return number.ToString(null, CultureInfo.InvariantCulture);
                case SFSObject obj: return obj.ToJson();
                case SFSArray arr: return arr.ToJson();
                case Array plain:
                    StringBuilder sb = new StringBuilder("[");
                    bool first = true;
                    foreach (object element in plain)
                    {
                        if (!first)
                        {
                            sb.Append(", ");
                        }
                        first = false;
                        sb.Append(Describe(element));
                    }
                    return sb.Append(']').ToString();
                default: return data.ToString();
            }
        }
    }
}
