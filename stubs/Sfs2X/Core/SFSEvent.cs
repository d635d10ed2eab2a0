// Replacement for the SmartFox 2X client API (Sfs2X): the client's event types, written for this project's callers.
using System.Collections.Generic;

namespace Sfs2X.Core
{
    public class SFSEvent : BaseEvent
    {
        public static readonly string CONFIG_LOAD_FAILURE = "configLoadFailure";
        public static readonly string CONFIG_LOAD_SUCCESS = "configLoadSuccess";
        public static readonly string CONNECTION = "connection";
        public static readonly string CONNECTION_LOST = "connectionLost";
        public static readonly string CONNECTION_RESUME = "connectionResume";
        public static readonly string CONNECTION_RETRY = "connectionRetry";
        public static readonly string EXTENSION_RESPONSE = "extensionResponse";
        public static readonly string INVITATION = "invitation";
        public static readonly string LOGIN = "login";
        public static readonly string LOGIN_ERROR = "loginError";
        public static readonly string LOGOUT = "logout";
        public static readonly string PING_PONG = "pingPong";
        public static readonly string PUBLIC_MESSAGE = "publicMessage";
        public static readonly string ROOM_ADD = "roomAdd";
        public static readonly string ROOM_CREATION_ERROR = "roomCreationError";
        public static readonly string ROOM_GROUP_SUBSCRIBE = "roomGroupSubscribe";
        public static readonly string ROOM_GROUP_SUBSCRIBE_ERROR = "roomGroupSubscribeError";
        public static readonly string ROOM_JOIN = "roomJoin";
        public static readonly string ROOM_JOIN_ERROR = "roomJoinError";
        public static readonly string ROOM_REMOVE = "roomRemove";
        public static readonly string ROOM_VARIABLES_UPDATE = "roomVariablesUpdate";
        public static readonly string USER_COUNT_CHANGE = "userCountChange";
        public static readonly string USER_ENTER_ROOM = "userEnterRoom";
        public static readonly string USER_EXIT_ROOM = "userExitRoom";
        public static readonly string USER_VARIABLES_UPDATE = "userVariablesUpdate";

        public SFSEvent(string type)
            : base(type)
        {
        }

        public SFSEvent(string type, IDictionary<string, object> args)
            : base(type, args)
        {
        }
    }
}
