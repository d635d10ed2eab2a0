// Replacement for the SmartFox 2X client API (Sfs2X): the shared body of the variable classes — a name, a
// value normalised to its variable type, and the [name, type, value] SFSArray wire form — written for this project.
using System;
using System.Globalization;
using Sfs2X.Entities.Data;

namespace Sfs2X.Entities.Variables
{
    /// <summary>
    /// Sfs2X accepts only bool, int, double, string, SFSObject and SFSArray values and throws on
    /// any other type. Here, other integer widths, float and decimal are converted into INT or
    /// DOUBLE. The bool, int and double getters also convert between numbers and bools and fall
    /// back to false or 0. Sfs2X instead casts and throws when the type does not match.
    /// </summary>
    public abstract class BaseVariable : Variable
    {
        private readonly string name;
        private readonly VariableType type;
        private readonly object val;

        /// <summary>Value stored as given: null, bool, int (byte/short/int and longs that fit), double (float,
        /// double, decimal, longs that do not fit in an int), string, SFSObject, SFSArray.</summary>
        protected BaseVariable(string name, object value)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Sfs2X: a variable needs a name");
            }
            this.name = name;
            this.type = TypeOf(value);
            this.val = Normalize(type, value);
        }

        /// <summary>Value converted to the given type (numbers converted between INT and DOUBLE).</summary>
        protected BaseVariable(string name, object value, VariableType type)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Sfs2X: a variable needs a name");
            }
            this.name = name;
            this.type = value == null ? VariableType.NULL : type;
            this.val = Normalize(this.type, value);
        }

        public string Name
        {
            get { return name; }
        }

        public VariableType Type
        {
            get { return type; }
        }

        public object Value
        {
            get { return val; }
        }

        public bool IsNull()
        {
            return type == VariableType.NULL;
        }

        public bool GetBoolValue()
        {
            switch (val)
            {
                case bool b: return b;
                case int i: return i != 0;
                case double d: return d != 0;
                default: return false;
            }
        }

        public int GetIntValue()
        {
            switch (val)
            {
                case int i: return i;
                case double d: return (int)SFSDataConvert.ToInt64(d, name);
                case bool b: return b ? 1 : 0;
                default: return 0;
            }
        }

        public double GetDoubleValue()
        {
            switch (val)
            {
                case int i: return i;
                case double d: return d;
                case bool b: return b ? 1 : 0;
                default: return 0;
            }
        }

        public string GetStringValue()
        {
            switch (val)
            {
                case null: return null;
                case string s: return s;
                default: return SFSDataConvert.Describe(val);
            }
        }

        public ISFSObject GetSFSObjectValue()
        {
            return val as ISFSObject;
        }

        public ISFSArray GetSFSArrayValue()
        {
            return val as ISFSArray;
        }

        /// <summary>Wire form: an SFSArray [name (utf), type (int), value (typed)].</summary>
        public ISFSArray ToSFSArray()
        {
            SFSArray arr = new SFSArray();
            arr.AddUtfString(name);
            arr.AddInt((int)type);
            switch (type)
            {
                case VariableType.BOOL: arr.AddBool((bool)val); break;
                case VariableType.INT: arr.AddInt((int)val); break;
                case VariableType.DOUBLE: arr.AddDouble((double)val); break;
                case VariableType.STRING: arr.AddUtfString((string)val); break;
                case VariableType.OBJECT: arr.AddSFSObject((ISFSObject)val); break;
                case VariableType.ARRAY: arr.AddSFSArray((ISFSArray)val); break;
                default: arr.AddNull(); break;
            }
            return arr;
        }

        /// <summary>Reads the [name, type, value] wire form back into (name, value, type).</summary>
        protected static void ReadSFSArray(ISFSArray arr, out string name, out object value, out VariableType type)
        {
            if (arr == null || arr.Size() < 2)
            {
                throw new ArgumentException("Sfs2X: a variable's wire form is [name, type, value]");
            }
            name = arr.GetUtfString(0);
            type = (VariableType)arr.GetInt(1);
            value = arr.Size() > 2 ? arr.GetElementAt(2) : null;
        }

        public static VariableType TypeOf(object value)
        {
            switch (value)
            {
                case null: return VariableType.NULL;
                case bool _: return VariableType.BOOL;
                case byte _:
                case sbyte _:
                case short _:
                case ushort _:
                case int _: return VariableType.INT;
                case uint ui: return ui <= int.MaxValue ? VariableType.INT : VariableType.DOUBLE;
                case long l: return l >= int.MinValue && l <= int.MaxValue ? VariableType.INT : VariableType.DOUBLE;
                case ulong ul: return ul <= int.MaxValue ? VariableType.INT : VariableType.DOUBLE;
                case float _:
                case double _:
                case decimal _: return VariableType.DOUBLE;
                case string _: return VariableType.STRING;
                case ISFSObject _: return VariableType.OBJECT;
                case ISFSArray _: return VariableType.ARRAY;
                default:
                    throw new ArgumentException("Sfs2X: a variable cannot hold a " + value.GetType().FullName);
            }
        }

        private static object Normalize(VariableType type, object value)
        {
            if (value == null)
            {
                return null;
            }
            switch (type)
            {
                case VariableType.NULL: return null;
                case VariableType.BOOL:
                    if (value is bool)
                    {
                        return value;
                    }
                    return SFSDataConvert.ToDouble(value, "bool variable") != 0;
                case VariableType.INT:
                    if (value is bool flag)
                    {
                        return flag ? 1 : 0;
                    }
                    return unchecked((int)SFSDataConvert.ToInt64(value, "int variable"));
                case VariableType.DOUBLE:
                    return SFSDataConvert.ToDouble(value, "double variable");
                case VariableType.STRING:
                    return value as string ?? Convert.ToString(value, CultureInfo.InvariantCulture);
                case VariableType.OBJECT:
                    return SFSDataConvert.ToSFSObject(value, "object variable");
                case VariableType.ARRAY:
                    return SFSDataConvert.ToSFSArray(value, "array variable");
                default:
                    throw new ArgumentException("Sfs2X: unknown variable type " + type);
            }
        }

        public override string ToString()
        {
            return "[" + GetType().Name + ": " + name + ", type: " + type + ", value: " + SFSDataConvert.Describe(val) + "]";
        }
    }
}
