// Replacement for the SmartFox 2X client API (Sfs2X): a call to a server extension command, written for this
// project's callers.
using Sfs2X.Entities;
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests
{
    public class ExtensionRequest : BaseRequest
    {
        public const string TYPE = "extension";
        public const string KEY_CMD = "cmd";
        public const string KEY_PARAMS = "params";
        /// <summary>Target room id; NO_ROOM (-1) for the zone extension.</summary>
        public const string KEY_ROOM = "roomId";
        public const string KEY_UDP = "useUDP";

        public ExtensionRequest(string extCmd, ISFSObject parameters)
            : this(extCmd, parameters, null, false)
        {
        }

        public ExtensionRequest(string extCmd, ISFSObject parameters, Room room)
            : this(extCmd, parameters, room, false)
        {
        }

        public ExtensionRequest(string extCmd, ISFSObject parameters, Room room, bool useUDP)
            : base(TYPE)
        {
            Data.PutUtfString(KEY_CMD, extCmd);
            Data.PutSFSObject(KEY_PARAMS, AsSFSObject(parameters) ?? new SFSObject());
            Data.PutInt(KEY_ROOM, RoomIdOf(room));
            if (useUDP)
            {
                Data.PutBool(KEY_UDP, true);
            }
        }
    }
}
