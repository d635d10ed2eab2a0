// Replacement for the SmartFox 2X client API (Sfs2X): a chat message to everyone in a room (by default the last
// joined one), written for this project's callers.
using Sfs2X.Entities;
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests
{
    public class PublicMessageRequest : BaseRequest
    {
        public const string TYPE = "publicMessage";
        public const string KEY_MESSAGE = "message";
        public const string KEY_PARAMS = "params";
        public const string KEY_ROOM_ID = "roomId";

        public PublicMessageRequest(string message)
            : this(message, null, null)
        {
        }

        public PublicMessageRequest(string message, ISFSObject parameters)
            : this(message, parameters, null)
        {
        }

        public PublicMessageRequest(string message, ISFSObject parameters, Room targetRoom)
            : base(TYPE)
        {
            Data.PutUtfString(KEY_MESSAGE, message);
            if (parameters != null)
            {
                Data.PutSFSObject(KEY_PARAMS, AsSFSObject(parameters));
            }
            Data.PutInt(KEY_ROOM_ID, RoomIdOf(targetRoom));
        }

        public override void Prepare(SmartFox sfs)
        {
            DefaultToLastJoinedRoom(sfs, KEY_ROOM_ID);
        }
    }
}
