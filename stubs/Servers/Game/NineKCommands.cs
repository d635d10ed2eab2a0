// Stand-in for the SmartFox 2X game server: the table commands of 9K and 9K2 (follow, raise, cancel from the
// table; tip from the zone, for the user's game table), relayed to the table with the sender's ids. A bet is taken
// from the sender's playerInfo.moneyIngame; a call is what the client's own slider minimum is (the circle's highest
// stake less the sender's, at most its money). Deals, turns, circles and results are pushed by tests or the console.
using System.Collections.Generic;
using Servers.Game;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

namespace Servers
{
    public partial class GameServer
    {
        /// <summary>The pushes after which a 9K table's betting circle starts afresh.</summary>
        private static readonly string[] NineKCircleEnds = { "start", "endCircle", "finish" };

        /// <summary>Per 9K table: what each player id has put in during the current betting circle.</summary>
        private readonly Dictionary<int, Dictionary<int, long>> nineKCircles = new Dictionary<int, Dictionary<int, long>>();

        partial void RegisterNineKCommands()
        {
            extensions["follow"] = (user, p, room) => NineKBet(user, room, "follow", -1);
            extensions["raise"] = (user, p, room) => NineKBet(user, room, "raise", p.GetLong("money"));
            extensions["cancel"] = (user, p, room) => RelayMove(user, room, "cancel");
            extensions["tip"] = NineKTip;
        }

        /// <summary>follow {} / raise {money} (room-scoped) → the same command to the table: data{playerId, userId,
        /// raiseMoney}; the money is taken from the sender's moneyIngame. A follow puts in the circle's highest stake
        /// less the sender's, at most its money.</summary>
        private SFSObject NineKBet(GameClient user, GameRoom room, string cmd, long money)
        {
            if (room == null || !room.Users.Contains(user))
            {
                return Denied(ErrorLobbyRefused, "Not at a table");
            }
            Dictionary<int, long> circle;
            if (!nineKCircles.TryGetValue(room.Id, out circle))
            {
                circle = new Dictionary<int, long>();
                nineKCircles[room.Id] = circle;
            }
            int playerId = room.PlayerIdOf(user);
            long mine;
            circle.TryGetValue(playerId, out mine);
            long moneyIngame = MoneyIngame(user);
            if (money < 0)
            {
                long highest = 0;
                foreach (long stake in circle.Values)
                {
                    highest = System.Math.Max(highest, stake);
                }
                money = highest - mine;
            }
            money = System.Math.Max(0, System.Math.Min(money, moneyIngame));
            circle[playerId] = mine + money;
            SetPlayerInfo(user, "moneyIngame", moneyIngame - money);
            return RelayMove(user, room, cmd, "raiseMoney", money);
        }

        /// <summary>tip {} (zone-level) → tip data{playerId, userId, money} to the user's game table: the table's
        /// stake (moneyReq, the one amount the client's chips know), taken from the sender's moneyIngame.</summary>
        private SFSObject NineKTip(GameClient user, SFSObject p, GameRoom room)
        {
            GameRoom table = user.Rooms.Find(r => r.IsGame);
            if (table == null)
            {
                return Denied(ErrorLobbyRefused, "Not at a table");
            }
            long money = System.Math.Min(StakeOf(table), MoneyIngame(user));
            SetPlayerInfo(user, "moneyIngame", MoneyIngame(user) - money);
            return RelayMove(user, table, "tip", "money", money);
        }

        /// <summary>Sees each push to a room: start, endCircle and finish close a 9K table's betting circle.</summary>
        private void NineKRoomPushed(string cmd, GameRoom room)
        {
            if (System.Array.IndexOf(NineKCircleEnds, cmd) >= 0)
            {
                nineKCircles.Remove(room.Id);
            }
        }

        private static long MoneyIngame(GameClient user)
        {
            SFSUserVariable info;
            return user.Vars.TryGetValue("playerInfo", out info) ? info.GetSFSObjectValue().GetLong("moneyIngame") : 0;
        }
    }
}
