// Stand-in for the SmartFox 2X game server: the card tables' seat variable and the room commands of the banker
// games (Shan Koe Mee, Pokdeng, Samgong): getTableInfo, the moves (bets, draws, passes, showdowns) relayed to the
// table with the sender's ids, and the reserved exit. The first player at an empty table keeps the bank until a
// pushed changeDealer moves it; state changes, deals, turns and results are pushed by tests or the console.
using System.Collections.Generic;
using Servers.Game;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

namespace Servers
{
    public partial class GameServer
    {
        /// <summary>The groups whose tables give each player the user variable playerInfo.</summary>
        private static readonly string[] CardGroups = { "9k", "9k2", "shankoemee", "pokdeng", "samgong" };

        /// <summary>The banker games' moves, relayed to the table as data{playerId, userId} (a bet adds amount).</summary>
        private static readonly string[] BankerMoves =
        {
            "playerDealMoreCard", "playerDoNotDealMoreCard", "dealerChoseUserToShowDown", "dealerChoseShowDown",
            "playerInTurnToDealMoreCard", "playerInTurnToPassTurn"
        };

        /// <summary>The quick bets (small, medium, big) a card player is offered, in stakes of its table.</summary>
        private static readonly long[] QuickBetStakes = { 1, 2, 5 };

        /// <summary>Per banker table: the player id of its banker.</summary>
        private readonly Dictionary<int, int> dealers = new Dictionary<int, int>();
        /// <summary>Per banker table: the users who reserved their exit, while a hand runs.</summary>
        private readonly Dictionary<int, List<GameClient>> reservedExits = new Dictionary<int, List<GameClient>>();

        partial void RegisterBankerCommands()
        {
            extensions["getTableInfo"] = TableInfo;
            extensions["playerBet"] = (user, p, room) => RelayMove(user, room, "playerBet", "amount", p.GetLong("amount"));
            foreach (string move in BankerMoves)
            {
                extensions[move] = (user, p, room) => RelayMove(user, room, move);
            }
            extensions["userRequestExitRoom"] = ReserveExit;
            extensions["userCancelRequestExitRoom"] = (user, p, room) =>
            {
                List<GameClient> reserved;
                if (room != null && reservedExits.TryGetValue(room.Id, out reserved))
                {
                    reserved.Remove(user);
                }
                return null;
            };
        }

        /// <summary>A player who sits at a card table gets playerInfo {moneyIngame (its money), isPlayer, isPlaying
        /// (false until a hand starts), isDealer, shanQuickBet (a bet up to its money, and the quick bets of
        /// QuickBetStakes that its money covers)}; the first at an empty banker table becomes its banker.</summary>
        partial void TableJoined(GameClient user, GameRoom room, int playerId)
        {
            if (playerId <= 0 || System.Array.IndexOf(CardGroups, room.GroupId) < 0)
            {
                return;
            }
            int dealer;
            if (!dealers.TryGetValue(room.Id, out dealer) || !room.Users.Exists(u => room.PlayerIdOf(u) == dealer))
            {
                dealer = playerId;
                dealers[room.Id] = dealer;
            }
            SFSArray sizes = new SFSArray();
            foreach (long stakes in QuickBetStakes)
            {
                if (StakeOf(room) * stakes <= user.Account.Money)
                {
                    sizes.AddLong(StakeOf(room) * stakes);
                }
            }
            SetUserVariables(user, new SFSUserVariable("playerInfo", Wire.Obj("moneyIngame", user.Account.Money,
                "isPlayer", true, "isPlaying", false, "isDealer", dealer == playerId,
                "shanQuickBet", Wire.Obj("shanVolumeToBet", user.Account.Money, "shanArrQuickBetSize", sizes))));
        }

        /// <summary>Keeps what a banker table's pushes change: changeState {data.gameState} (the gameState room
        /// variable; state 0 puts every seated player in the hand), changeDealer {data.dealerId} (the banker's
        /// isDealer), clearGame (the hand is over: the reserved exits leave).</summary>
        partial void BankerRoomPushed(string cmd, SFSObject parameters, GameRoom room)
        {
            NineKRoomPushed(cmd, room);
            ISFSObject data = parameters.ContainsKey("data") ? parameters.GetSFSObject("data") : null;
            if (cmd == "changeState" && data != null)
            {
                int state = data.GetInt("gameState");
                SetRoomVariables(room, new SFSRoomVariable("gameState", state));
                if (state == 0)
                {
                    foreach (GameClient user in room.Users)
                    {
                        SetPlayerInfo(user, "isPlaying", room.PlayerIdOf(user) > 0);
                    }
                }
            }
            else if (cmd == "changeDealer" && data != null)
            {
                dealers[room.Id] = data.GetInt("dealerId");
                foreach (GameClient user in room.Users)
                {
                    SetPlayerInfo(user, "isDealer", room.PlayerIdOf(user) == dealers[room.Id]);
                }
            }
            else if (cmd == "clearGame")
            {
                List<GameClient> reserved;
                if (reservedExits.TryGetValue(room.Id, out reserved))
                {
                    reservedExits.Remove(room.Id);
                    foreach (GameClient user in reserved)
                    {
                        LeaveRoom(user, room, true);
                    }
                }
            }
        }

        /// <summary>Changes one entry of the user's playerInfo, if it has one, and broadcasts it.</summary>
        private void SetPlayerInfo(GameClient user, string key, object value)
        {
            SFSUserVariable info;
            if (user.Vars.TryGetValue("playerInfo", out info))
            {
                SFSObject changed = (SFSObject)info.GetSFSObjectValue();
                Wire.Put(changed, key, value);
                SetUserVariables(user, new SFSUserVariable("playerInfo", changed));
            }
        }

        /// <summary>getTableInfo {} → tableInfo {data{dealerPlayerId, gameState, bankAccount}} to the asker, from
        /// the table's banker and its gameState and moneyBank room variables.</summary>
        private SFSObject TableInfo(GameClient user, SFSObject p, GameRoom room)
        {
            if (room == null)
            {
                return Denied(ErrorLobbyRefused, "Not at a table");
            }
            int dealer;
            SFSRoomVariable state;
            SFSRoomVariable bank;
            dealers.TryGetValue(room.Id, out dealer);
            SFSObject info = Wire.Obj("dealerPlayerId", dealer,
                "gameState", room.Vars.TryGetValue("gameState", out state) ? state.GetIntValue() : 0,
                "bankAccount", room.Vars.TryGetValue("moneyBank", out bank) ? (long)bank.GetDoubleValue() : 0L);
            user.Send("extension", Wire.Obj("cmd", "tableInfo", "params", Wire.Ok(info), "roomId", room.Id));
            return null;
        }

        /// <summary>A move at a game table → the same command to the table: data{playerId, userId[, key: value]}
        /// of the sender.</summary>
        internal SFSObject RelayMove(GameClient user, GameRoom room, string cmd, string key = null, object value = null)
        {
            if (room == null || !room.Users.Contains(user))
            {
                return Denied(ErrorLobbyRefused, "Not at a table");
            }
            SFSObject data = Wire.Obj("playerId", room.PlayerIdOf(user), "userId", user.Id);
            if (key != null)
            {
                Wire.Put(data, key, value);
            }
            PushTo(new List<GameClient>(room.Users), cmd, Wire.Ok(data), room.Id);
            return null;
        }

        /// <summary>userRequestExitRoom {}: the user leaves at once when no hand runs (gameState unset or 8),
        /// else when the hand's clearGame is pushed; userCancelRequestExitRoom takes the reservation back.</summary>
        private SFSObject ReserveExit(GameClient user, SFSObject p, GameRoom room)
        {
            if (room == null || !room.Users.Contains(user))
            {
                return null;
            }
            SFSRoomVariable state;
            if (!room.Vars.TryGetValue("gameState", out state) || state.GetIntValue() == 8)
            {
                LeaveRoom(user, room, true);
                return null;
            }
            List<GameClient> reserved;
            if (!reservedExits.TryGetValue(room.Id, out reserved))
            {
                reserved = new List<GameClient>();
                reservedExits[room.Id] = reserved;
            }
            if (!reserved.Contains(user))
            {
                reserved.Add(user);
            }
            return null;
        }
    }
}
