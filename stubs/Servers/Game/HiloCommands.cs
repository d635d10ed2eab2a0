// Stand-in for the SmartFox 2X game server: the room commands of Hilo and Bau Cua (getRoomStatus, getHistory,
// sendBetInfo, allInBet, todrawBetInfo, doubleBet, requestExitRoom) and the in-game getUsersSuggest. Bets are
// relayed to the room with the sender's ids and kept in its bettingInfo user variable; rounds (startGame,
// finishGame) are pushed by tests or the console, and the status and history come from what was pushed.
using System;
using System.Collections.Generic;
using Servers.Game;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

namespace Servers
{
    public partial class GameServer
    {
        /// <summary>The max_bet that getRoomStatus gives: how many bets a player may place in a round.</summary>
        public int DiceMaxBet { get; set; } = 20;

        /// <summary>Per room: the pushed rolls (cdices of each finishGame), oldest first.</summary>
        private readonly Dictionary<int, List<int[]>> diceHistory = new Dictionary<int, List<int[]>>();
        /// <summary>Per room: when the betting of the pushed startGame ends, while a round runs.</summary>
        private readonly Dictionary<int, DateTime> roundEnds = new Dictionary<int, DateTime>();

        partial void RegisterHiloCommands()
        {
            extensions["getRoomStatus"] = GetRoomStatus;
            extensions["getHistory"] = (user, p, room) => Wire.Ok(Wire.Obj("history", History(room)));
            extensions["sendBetInfo"] = (user, p, room) =>
                Bet(user, room, "sendBetInfo", p.GetLong("money"), p.GetInt("door"), p.GetInt("count"));
            extensions["allInBet"] = (user, p, room) =>
                Bet(user, room, "allInBet", user.Account.Money, p.GetInt("door"), 1);
            extensions["todrawBetInfo"] = WithdrawBets;
            extensions["doubleBet"] = DoubleBets;
            extensions["requestExitRoom"] = RequestExitRoom;
            extensions["getUsersSuggest"] = GetUsersSuggest;
        }

        /// <summary>Watches what is pushed to a game room: startGame {data.time} opens a round (and empties the
        /// players' bets), finishGame {data.cdices} ends it and goes into the history.</summary>
        partial void RoomPushed(string cmd, SFSObject parameters, GameRoom room)
        {
            ISFSObject data = parameters.ContainsKey("data") ? parameters.GetSFSObject("data") : null;
            if (cmd == "startGame" && data != null)
            {
                roundEnds[room.Id] = DateTime.UtcNow.AddMilliseconds(data.GetInt("time"));
                foreach (GameClient user in room.Users)
                {
                    SetUserVariables(user, new SFSUserVariable("bettingInfo", new SFSArray()));
                }
            }
            else if (cmd == "finishGame" && data != null && data.ContainsKey("cdices"))
            {
                roundEnds.Remove(room.Id);
                ISFSArray dices = data.GetSFSArray("cdices");
                int[] roll = new int[dices.Size()];
                for (int i = 0; i < roll.Length; i++)
                {
                    roll[i] = dices.GetInt(i);
                }
                List<int[]> list;
                if (!diceHistory.TryGetValue(room.Id, out list))
                {
                    list = new List<int[]>();
                    diceHistory[room.Id] = list;
                }
                list.Add(roll);
            }
        }

        /// <summary>getRoomStatus {} → data{isStart, max_bet, ccTimeBetting}: a round runs from a pushed startGame
        /// until its time is up or a finishGame is pushed; ccTimeBetting is the seconds left of it.</summary>
        private SFSObject GetRoomStatus(GameClient user, SFSObject p, GameRoom room)
        {
            if (!user.Vars.ContainsKey("bettingInfo"))
            {
                SetUserVariables(user, new SFSUserVariable("bettingInfo", new SFSArray()));
            }
            DateTime end;
            int left = room != null && roundEnds.TryGetValue(room.Id, out end) ? (int)Math.Ceiling((end - DateTime.UtcNow).TotalSeconds) : 0;
            return Wire.Ok(Wire.Obj("isStart", left > 0, "max_bet", DiceMaxBet, "ccTimeBetting", Math.Max(left, 0)));
        }

        private SFSArray History(GameRoom room)
        {
            SFSArray history = new SFSArray();
            List<int[]> list;
            if (room != null && diceHistory.TryGetValue(room.Id, out list))
            {
                foreach (int[] roll in list)
                {
                    SFSArray dices = new SFSArray();
                    foreach (int face in roll)
                    {
                        dices.AddInt(face);
                    }
                    history.AddSFSArray(dices);
                }
            }
            return history;
        }

        /// <summary>A new array with the user's bets of the round (bettingInfo).</summary>
        private static SFSArray BetsOf(GameClient user)
        {
            SFSArray copy = new SFSArray();
            SFSUserVariable bets;
            if (user.Vars.TryGetValue("bettingInfo", out bets) && bets.Value is SFSArray)
            {
                SFSArray kept = (SFSArray)bets.Value;
                for (int i = 0; i < kept.Size(); i++)
                {
                    copy.AddSFSObject(kept.GetSFSObject(i));
                }
            }
            return copy;
        }

        /// <summary>A bet: the stake leaves the money, the bet joins bettingInfo, then data{userId, money, door,
        /// count} goes to the whole room (the sender included).</summary>
        private SFSObject Bet(GameClient user, GameRoom room, string cmd, long money, int door, int count)
        {
            if (room == null)
            {
                return null;
            }
            SFSObject bet = Wire.Obj("userId", user.Account.UserId, "door", door, "money", money, "count", count);
            SFSArray bets = BetsOf(user);
            bets.AddSFSObject(bet);
            SetUserVariables(user, new SFSUserVariable("money", (double)(user.Account.Money - money * count), VariableType.DOUBLE),
                new SFSUserVariable("bettingInfo", bets));
            Push(cmd, Wire.Ok(bet), room.Id);
            return null;
        }

        /// <summary>todrawBetInfo {}: the bets of the round go back to the money and data{userId} goes to the room.</summary>
        private SFSObject WithdrawBets(GameClient user, SFSObject p, GameRoom room)
        {
            if (room == null)
            {
                return null;
            }
            long back = 0;
            SFSArray bets = BetsOf(user);
            for (int i = 0; i < bets.Size(); i++)
            {
                ISFSObject bet = bets.GetSFSObject(i);
                back += bet.GetLong("money") * bet.GetInt("count");
            }
            SetUserVariables(user, new SFSUserVariable("money", (double)(user.Account.Money + back), VariableType.DOUBLE),
                new SFSUserVariable("bettingInfo", new SFSArray()));
            Push("todrawBetInfo", Wire.Ok(Wire.Obj("userId", user.Account.UserId)), room.Id);
            return null;
        }

        /// <summary>doubleBet {}: each bet of the round is placed once more; data.betingInfo (the added bets) goes
        /// to the room.</summary>
        private SFSObject DoubleBets(GameClient user, SFSObject p, GameRoom room)
        {
            if (room == null)
            {
                return null;
            }
            SFSArray added = BetsOf(user);
            SFSArray bets = BetsOf(user);
            long stake = 0;
            for (int i = 0; i < added.Size(); i++)
            {
                ISFSObject bet = added.GetSFSObject(i);
                stake += bet.GetLong("money") * bet.GetInt("count");
                bets.AddSFSObject(bet);
            }
            SetUserVariables(user, new SFSUserVariable("money", (double)(user.Account.Money - stake), VariableType.DOUBLE),
                new SFSUserVariable("bettingInfo", bets));
            Push("doubleBet", Wire.Ok(Wire.Obj("betingInfo", added)), room.Id);
            return null;
        }

        /// <summary>requestExitRoom {} → data{lobby 0, reason 0} (back to the game list), and the user leaves the
        /// room.</summary>
        private SFSObject RequestExitRoom(GameClient user, SFSObject p, GameRoom room)
        {
            user.Send("extension", Wire.Obj("cmd", "requestExitRoom", "params", Wire.Ok(Wire.Obj("lobby", 0, "reason", 0)),
                "roomId", room == null ? -1 : room.Id));
            if (room != null)
            {
                LeaveRoom(user, room, true);
            }
            return null;
        }

        /// <summary>getUsersSuggest {money} → data.users[{money, accountName, fullName, userId, vip}]: the other
        /// logged-in users who are not at the asker's table.</summary>
        private SFSObject GetUsersSuggest(GameClient user, SFSObject p, GameRoom room)
        {
            SFSArray users = new SFSArray();
            foreach (GameClient c in clients)
            {
                if (c.LoggedIn && c != user && !c.Rooms.Exists(r => r.IsGame && user.Rooms.Contains(r)))
                {
                    Account a = c.Account;
                    users.AddSFSObject(Wire.Obj("money", a.Money, "accountName", a.Name, "fullName", a.FullName ?? a.Name,
                        "userId", a.UserId, "vip", a.Vip));
                }
            }
            return Wire.Ok(Wire.Obj("users", users));
        }
    }
}
