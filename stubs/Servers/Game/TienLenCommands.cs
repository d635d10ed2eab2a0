// Stand-in for the SmartFox 2X game server: TienLen's table command (ready, relayed to the table with the sender's
// ids) and the guest login of the zone "tienlen", where the test client SFS2X_Connect logs in with an empty name
// and no session. The deal, turns and results of TienLen are not invented: tests or the console push them.
using System.Collections.Generic;
using Servers.Game;
using Sfs2X.Entities.Data;

namespace Servers
{
    public partial class GameServer
    {
        /// <summary>The zone whose logins may be guests (an empty user name, no session): SFS2X_Connect's.</summary>
        private const string GuestZone = "tienlen";

        partial void RegisterTienLenCommands()
        {
            extensions["ready"] = TienLenReady;
        }

        /// <summary>ready {} (room-scoped) → to everyone at the table: ready {err_code, err_msg, data{userId,
        /// playerId}} of the sender. The client reads nothing of it.</summary>
        private SFSObject TienLenReady(GameClient user, SFSObject p, GameRoom room)
        {
            if (room == null || !room.Users.Contains(user))
            {
                return Denied(ErrorLobbyRefused, "Not at a table");
            }
            PushTo(new List<GameClient>(room.Users), "ready",
                Wire.Ok(Wire.Obj("userId", user.Id, "playerId", room.PlayerIdOf(user))), room.Id);
            return null;
        }

        /// <summary>A guest of the zone "tienlen" for a login with an empty name and no session, named as SmartFox
        /// names guests (Guest#&lt;user id&gt;); it is not kept in the account store. Null for any other login.</summary>
        private Account TienLenGuest(string zone, string userName, string session)
        {
            if (zone != GuestZone || !string.IsNullOrEmpty(userName) || !string.IsNullOrEmpty(session))
            {
                return null;
            }
            Account guest = new Account();
            guest.Name = "Guest#" + (nextUserId + 1);
            guest.FullName = guest.Name;
            return guest;
        }
    }
}
