// Replacement for the SmartFox 2X client API (Sfs2X): joining a room by id, name or Room, written for this
// project's callers.
using System;
using Sfs2X.Entities;

namespace Sfs2X.Requests
{
    public class JoinRoomRequest : BaseRequest
    {
        public const string TYPE = "joinRoom";
        /// <summary>Room to join, by id (present when the id or a Room was given).</summary>
        public const string KEY_ROOM_ID = "roomId";
        /// <summary>Room to join, by name (present when a name was given).</summary>
        public const string KEY_ROOM_NAME = "roomName";
        public const string KEY_PASSWORD = "password";
        /// <summary>Room to leave when the join succeeds; NO_ROOM (-1) to leave none.</summary>
        public const string KEY_ROOM_TO_LEAVE = "roomIdToLeave";
        public const string KEY_AS_SPECTATOR = "asSpectator";

        private readonly bool leaveLastJoinedRoom;

        public JoinRoomRequest(object id)
            : this(id, null, null, false)
        {
        }

        public JoinRoomRequest(object id, string pass)
            : this(id, pass, null, false)
        {
        }

        public JoinRoomRequest(object id, string pass, int? roomIdToLeave)
            : this(id, pass, roomIdToLeave, false)
        {
        }

        /// <summary>roomIdToLeave null: leave the last joined room; a negative id: leave none.</summary>
        public JoinRoomRequest(object id, string pass, int? roomIdToLeave, bool asSpect)
            : base(TYPE)
        {
            switch (id)
            {
                case Room room:
                    Data.PutInt(KEY_ROOM_ID, room.Id);
                    break;
                case string name:
                    Data.PutUtfString(KEY_ROOM_NAME, name);
                    break;
                case int number:
                    Data.PutInt(KEY_ROOM_ID, number);
                    break;
                case long bigNumber:
                    Data.PutInt(KEY_ROOM_ID, (int)bigNumber);
                    break;
                case short shortNumber:
                    Data.PutInt(KEY_ROOM_ID, shortNumber);
                    break;
                default:
                    throw new ArgumentException("Sfs2X: JoinRoomRequest takes a room id, name or Room, not " + (id == null ? "null" : id.GetType().Name));
            }
            if (!string.IsNullOrEmpty(pass))
            {
                Data.PutUtfString(KEY_PASSWORD, pass);
            }
            leaveLastJoinedRoom = roomIdToLeave == null;
            Data.PutInt(KEY_ROOM_TO_LEAVE, roomIdToLeave == null || roomIdToLeave.Value < 0 ? NO_ROOM : roomIdToLeave.Value);
            Data.PutBool(KEY_AS_SPECTATOR, asSpect);
        }

        public override void Prepare(SmartFox sfs)
        {
            if (leaveLastJoinedRoom)
            {
                Data.PutInt(KEY_ROOM_TO_LEAVE, RoomIdOf(sfs == null ? null : sfs.LastJoinedRoom));
            }
        }
    }
}
