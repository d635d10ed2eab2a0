// Replacement for the SmartFox 2X client API (Sfs2X): the event object handed to listeners (its type and its
// named parameters), written for this project's callers.
using System.Collections.Generic;
using System.Text;

namespace Sfs2X.Core
{
    public delegate void EventListenerDelegate(BaseEvent evt);

    public class BaseEvent
    {
        public BaseEvent(string type)
            : this(type, null)
        {
        }

        public BaseEvent(string type, IDictionary<string, object> args)
        {
            Type = type;
            Params = args ?? new Dictionary<string, object>();
        }

        public string Type { get; set; }

        public IDictionary<string, object> Params { get; set; }

        public object Target { get; set; }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Type).Append(" {");
            bool first = true;
            foreach (KeyValuePair<string, object> pair in Params)
            {
                sb.Append(first ? " " : ", ").Append(pair.Key).Append(": ").Append(pair.Value);
                first = false;
            }
            return sb.Append(" }").ToString();
        }
    }
}
