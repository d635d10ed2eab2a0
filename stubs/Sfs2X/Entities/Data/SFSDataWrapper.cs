// Replacement for the SmartFox 2X client API (Sfs2X): one typed entry of an SFSObject / SFSArray (its value and
// its SFS data type), with its typed-JSON wire form, written for this project's callers.
using System;
using System.IO;
using System.Text;
using System.Text.Json;

namespace Sfs2X.Entities.Data
{
    public class SFSDataWrapper
    {
        private readonly SFSDataType type;
        private readonly object data;

        public SFSDataWrapper(SFSDataType type, object data)
        {
            this.type = type;
            this.data = SFSDataConvert.Coerce(type, data);
        }

        public SFSDataType Type
        {
            get { return type; }
        }

        public object Data
        {
            get { return data; }
        }

        /// <summary>Wraps a CLR value, choosing its SFS type from the value's own type (int → INT, long → LONG...).</summary>
        public static SFSDataWrapper FromValue(object value)
        {
            return SFSDataConvert.Wrap(value);
        }

        /// <summary>Typed wire form of one value: a JSON array <c>["typeTag", value]</c> (see SFSObject.ToTypedJson).</summary>
        public string ToTypedJson()
        {
            return SFSJsonCodec.Write(w => SFSJsonCodec.WriteTypedValue(w, this));
        }

        public void WriteTypedJson(Utf8JsonWriter writer)
        {
            SFSJsonCodec.WriteTypedValue(writer, this);
        }

        public static SFSDataWrapper NewFromTypedJson(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                return SFSJsonCodec.ReadTypedValue(doc.RootElement);
            }
        }

        public static SFSDataWrapper NewFromTypedJson(JsonElement element)
        {
            return SFSJsonCodec.ReadTypedValue(element);
        }

        /// <summary>The tag that the typed wire form uses for a type ("int", "utf", "obj"...).</summary>
        public static string TypeTag(SFSDataType type)
        {
            return SFSJsonCodec.TagOf(type);
        }

        public override string ToString()
        {
            return "(" + type + ") " + SFSDataConvert.Describe(data);
        }
    }
}
