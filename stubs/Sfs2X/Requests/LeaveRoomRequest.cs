// Replacement for the SmartFox 2X client API (Sfs2X): leaving a room (by default the last joined one),
// written for this project's callers.
using Sfs2X.Entities;

namespace Sfs2X.Requests
{
    public class LeaveRoomRequest : BaseRequest
    {
        public const string TYPE = "leaveRoom";
        public const string KEY_ROOM_ID = "roomId";

        public LeaveRoomRequest()
            : this(null)
        {
        }

        public LeaveRoomRequest(Room theRoom)
            : base(TYPE)
        {
            Data.PutInt(KEY_ROOM_ID, RoomIdOf(theRoom));
        }

        public override void Prepare(SmartFox sfs)
        {
            DefaultToLastJoinedRoom(sfs, KEY_ROOM_ID);
        }
    }
}
