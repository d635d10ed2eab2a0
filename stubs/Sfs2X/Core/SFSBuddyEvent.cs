// Replacement for the SmartFox 2X client API (Sfs2X): the buddy list event types, written for this project's callers.
using System.Collections.Generic;

namespace Sfs2X.Core
{
    public class SFSBuddyEvent : BaseEvent
    {
        public static readonly string BUDDY_ADD = "buddyAdd";
        public static readonly string BUDDY_ERROR = "buddyError";
        public static readonly string BUDDY_LIST_INIT = "buddyListInit";
        public static readonly string BUDDY_MESSAGE = "buddyMessage";
        public static readonly string BUDDY_ONLINE_STATE_UPDATE = "buddyOnlineStateUpdate";
        public static readonly string BUDDY_REMOVE = "buddyRemove";

        public SFSBuddyEvent(string type)
            : base(type)
        {
        }

        public SFSBuddyEvent(string type, IDictionary<string, object> args)
            : base(type, args)
        {
        }
    }
}
