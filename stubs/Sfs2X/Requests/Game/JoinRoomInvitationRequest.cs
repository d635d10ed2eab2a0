// Replacement for the SmartFox 2X client API (Sfs2X): inviting users to join a room, written for this
// project's callers.
using System.Collections.Generic;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests.Game
{
    public class JoinRoomInvitationRequest : BaseRequest
    {
        public const string TYPE = "joinRoomInvitation";
        public const string KEY_ROOM_ID = "roomId";
        public const string KEY_INVITED_USERS = "invitedUsers";
        public const string KEY_PARAMS = "params";
        public const string KEY_EXPIRY_SECONDS = "expirySeconds";
        public const string KEY_AS_SPECTATOR = "asSpectator";

        public JoinRoomInvitationRequest(Room targetRoom, List<string> invitedUserNames)
            : this(targetRoom, invitedUserNames, null, 30, false)
        {
        }

        public JoinRoomInvitationRequest(Room targetRoom, List<string> invitedUserNames, ISFSObject parameters)
            : this(targetRoom, invitedUserNames, parameters, 30, false)
        {
        }

        public JoinRoomInvitationRequest(Room targetRoom, List<string> invitedUserNames, ISFSObject parameters,
            int expirySeconds, bool asSpectator)
            : base(TYPE)
        {
            // A null room or user list is sent as NO_ROOM or an empty array, while SmartFox 2X
            // rejects a request with no target room or no invitees in validation.
            Data.PutInt(KEY_ROOM_ID, RoomIdOf(targetRoom));
            Data.PutUtfStringArray(KEY_INVITED_USERS, invitedUserNames == null ? new string[0] : invitedUserNames.ToArray());
            Data.PutSFSObject(KEY_PARAMS, AsSFSObject(parameters) ?? new SFSObject());
            Data.PutInt(KEY_EXPIRY_SECONDS, expirySeconds);
            Data.PutBool(KEY_AS_SPECTATOR, asSpectator);
        }
    }
}
