// Stand-in for the SmartFox 2X game server: the extension commands of the old lobby and room browser (suggestPivot,
// createRoom, joinRoom, autoJLR), of the buddies (findUserById, addBuddy, acceptBuddy, cancleReqBuddy, removeBuddy,
// and the notiReqBuddy push), of the safe (getSafeFromMyself, sendToMyself, takeOutMoney) and of the gifts (daily
// login gift, timed free chips, gift code).
using System;
using System.Collections.Generic;
using Servers.Game;
using Sfs2X.Entities.Data;

namespace Servers
{
    public partial class GameServer
    {
        /// <summary>joinRoom's err_code when the money is under ten times the table's stake (the client's own rule
        /// for greying a table out).</summary>
        public const int ErrorNotEnoughMoneyToJoin = 19;

        /// <summary>err_code of every other refusal of these commands; it has no error_ translation, so the client
        /// shows err_msg, which says why.</summary>
        public const int ErrorRefused = 2;

        /// <summary>Chips the timed free-chip gift gives, and the seconds until the next one.</summary>
        public const int FreeChipMoney = 5000;
        public const int FreeChipSeconds = 2 * 60 * 60;

        /// <summary>Days of the daily login gift; day N gives N thousand chips. The stand-in's day never turns, so
        /// every account is on its first day and takes that day's gift once.</summary>
        public const int DailyGiftDays = 7;
        private const int DailyGiftToday = 1;

        /// <summary>The stakes a table is created with, smallest first.</summary>
        private static readonly int[] Pivots = { 100, 500, 1000, 5000, 10000, 50000, 100000, 500000, 1000000 };

        /// <summary>The packages the safe takes chips in, smallest first.</summary>
        private static readonly long[] SafePackages = { 1000, 10000, 100000, 1000000, 10000000, 100000000, 1000000000 };

        /// <summary>Gift codes and the chips each one sends to the inbox (once per account).</summary>
        public readonly Dictionary<string, long> GiftCodes = new Dictionary<string, long> { { "WELCOME", 10000 } };

        private readonly Dictionary<int, List<long>> safes = new Dictionary<int, List<long>>();
        private readonly HashSet<int> dailyGiftTaken = new HashSet<int>();
        private readonly Dictionary<int, DateTime> nextFreeChips = new Dictionary<int, DateTime>();
        private readonly HashSet<string> usedGiftCodes = new HashSet<string>();

        partial void RegisterOldLobbyCommands()
        {
            extensions["suggestPivot"] = SuggestPivot;
            extensions["createRoom"] = CreateTable;
            extensions["joinRoom"] = JoinTable;
            extensions["autoJLR"] = JoinLastRoom;
            extensions["findUserById"] = FindUserById;
            extensions["addBuddy"] = AskBuddy;
            extensions["acceptBuddy"] = AcceptBuddy;
            extensions["cancleReqBuddy"] = DenyBuddy;
            extensions["removeBuddy"] = RemoveBuddies;
            extensions["getSafeFromMyself"] = GetSafe;
            extensions["sendToMyself"] = PutInSafe;
            extensions["takeOutMoney"] = TakeOutOfSafe;
            extensions["getRecvChipDailyInfo"] = GetDailyGift;
            extensions["recvChipDaily"] = TakeDailyGift;
            extensions["getIntermissionInfo"] = GetFreeChips;
            extensions["recvChipByIntermission"] = TakeFreeChips;
            extensions["receiveGiftCode"] = ReceiveGiftCode;
        }

        // ---- tables ---------------------------------------------------------------------------------------

        /// <summary>suggestPivot {} → data.pivots: the stakes the user's money can sit at (ten times the stake).</summary>
        private static SFSObject SuggestPivot(GameClient user, SFSObject p, GameRoom room)
        {
            SFSArray pivots = new SFSArray();
            foreach (int pivot in Pivots)
            {
                if (Covers(user.Account.Money, pivot))
                {
                    pivots.AddInt(pivot);
                }
            }
            return Wire.Ok(Wire.Obj("pivots", pivots));
        }

        /// <summary>createRoom {money, maxUser?, isFast} → a game room of the user's game group with that stake, which
        /// the user joins (ROOM_JOIN); it goes away when its last user leaves. Five seats unless maxUser says.</summary>
        private SFSObject CreateTable(GameClient user, SFSObject p, GameRoom room)
        {
            string groupId = GameGroupOf(user);
            int stake = p.GetInt("money");
            if (groupId == null)
            {
                return Denied(ErrorRefused, "Choose a game first");
            }
            if (Array.IndexOf(Pivots, stake) < 0)
            {
                return Denied(ErrorRefused, "No table can be created with the stake " + stake);
            }
            if (!Covers(user.Account.Money, stake))
            {
                return Denied(ErrorNotEnoughMoneyToJoin, "Not enough money for the stake " + stake);
            }
            int maxUsers = p.ContainsKey("maxUser") ? p.GetInt("maxUser") : 5;
            int id = CreateRoom(groupId, null, true, maxUsers, Wire.Obj("moneyReq", stake, "isFast", p.GetBool("isFast")), true);
            JoinRoom(user, rooms.Find(r => r.Id == id), false, LastJoinedRoomId(user));
            return Wire.Ok(Wire.Obj("roomId", id));
        }

        /// <summary>joinRoom {roomId} → the user joins the game room (ROOM_JOIN); 19 when the money is under ten times
        /// its stake.</summary>
        private SFSObject JoinTable(GameClient user, SFSObject p, GameRoom room)
        {
            int roomId = p.GetInt("roomId");
            GameRoom table = rooms.Find(r => r.Id == roomId && r.IsGame);
            if (table == null)
            {
                return Denied(ErrorRefused, "Table " + roomId + " not found");
            }
            if (!Covers(user.Account.Money, StakeOf(table)))
            {
                return Denied(ErrorNotEnoughMoneyToJoin, "Not enough money to join table " + roomId);
            }
            if (table.UserCount >= table.MaxUsers)
            {
                return Denied(ErrorRefused, "Table " + roomId + " is full");
            }
            JoinRoom(user, table, false, LastJoinedRoomId(user));
            return Wire.Ok(Wire.Obj("roomId", roomId));
        }

        /// <summary>autoJLR {} → the user joins again the game room its last session was in (the login's
        /// is_last_joined_room).</summary>
        private SFSObject JoinLastRoom(GameClient user, SFSObject p, GameRoom room)
        {
            GameRoom last = LastGameRoom(user.Account);
            if (last == null)
            {
                return Denied(ErrorRefused, "No table to go back to");
            }
            lastGameRooms.Remove(user.Account.UserId);
            JoinRoom(user, last, false, -1);
            return Wire.Ok(Wire.Obj("roomId", last.Id));
        }

        // ---- buddies --------------------------------------------------------------------------------------

        /// <summary>findUserById {userId} → data.listReqFriend: that user, or none.</summary>
        private static SFSObject FindUserById(GameClient user, SFSObject p, GameRoom room)
        {
            SFSArray found = new SFSArray();
            Account a = AccountById(p.GetInt("userId"));
            if (a != null)
            {
                found.AddSFSObject(Wire.Friend(a));
            }
            return Wire.Ok(Wire.Obj("listReqFriend", found));
        }

        /// <summary>addBuddy {userId} → a buddy request to that user (notiReqBuddy to it when online); err_msg says
        /// what happened, as the client shows it.</summary>
        private SFSObject AskBuddy(GameClient user, SFSObject p, GameRoom room)
        {
            Account target = AccountById(p.GetInt("userId"));
            int me = user.Account.UserId;
            if (target == null)
            {
                return Denied(ErrorRefused, "User " + p.GetInt("userId") + " not found");
            }
            if (target == user.Account)
            {
                return Denied(ErrorRefused, "You cannot add yourself");
            }
            if (ListOf(buddies, me).Contains(target.UserId))
            {
                return Denied(ErrorRefused, target.FullName + " is already your friend");
            }
            List<int> asked = ListOf(buddyRequests, target.UserId);
            if (!asked.Contains(me))
            {
                asked.Add(me);
            }
            GameClient online = clients.Find(x => x.LoggedIn && x.Account == target);
            if (online != null)
            {
                PushTo(new List<GameClient> { online }, "notiReqBuddy", Wire.Ok(Wire.Friend(user.Account)), -1);
            }
            return Wire.Reply(0, "A friend request was sent to " + target.FullName, null);
        }

        /// <summary>acceptBuddy {userId} → the two become buddies of each other (BUDDY_ADD).</summary>
        private SFSObject AcceptBuddy(GameClient user, SFSObject p, GameRoom room)
        {
            Account asker = AccountById(p.GetInt("userId"));
            if (asker == null || !ListOf(buddyRequests, user.Account.UserId).Remove(asker.UserId))
            {
                return Denied(ErrorRefused, "No friend request from " + p.GetInt("userId"));
            }
            MakeBuddies(user.Account.Name, asker.Name);
            return Wire.Ok(Wire.Obj("userId", asker.UserId));
        }

        /// <summary>cancleReqBuddy {userId} → the request from that user is dropped.</summary>
        private SFSObject DenyBuddy(GameClient user, SFSObject p, GameRoom room)
        {
            int asker = p.GetInt("userId");
            if (!ListOf(buddyRequests, user.Account.UserId).Remove(asker))
            {
                return Denied(ErrorRefused, "No friend request from " + asker);
            }
            return Wire.Ok(Wire.Obj("userId", asker));
        }

        /// <summary>removeBuddy {userId, name} → the two are no longer buddies (BUDDY_REMOVE to each one online).</summary>
        private SFSObject RemoveBuddies(GameClient user, SFSObject p, GameRoom room)
        {
            Account buddy = AccountById(p.GetInt("userId"));
            if (buddy == null || !ListOf(buddies, user.Account.UserId).Contains(buddy.UserId))
            {
                return Denied(ErrorRefused, p.GetUtfString("name") + " is not your friend");
            }
            RemoveBuddy(user, buddy.Name);
            GameClient other = clients.Find(x => x.LoggedIn && x.Account == buddy);
            if (other != null)
            {
                RemoveBuddy(other, user.Account.Name);
            }
            else
            {
                ListOf(buddies, buddy.UserId).Remove(user.Account.UserId);
            }
            return Wire.Ok(Wire.Obj("userId", buddy.UserId));
        }

        // ---- safe -----------------------------------------------------------------------------------------

        /// <summary>getSafeFromMyself {} → data.listSafe: one {money} per package in the safe; data.listSafePartition
        /// .partitionArray: the packages the user's money can put in.</summary>
        private SFSObject GetSafe(GameClient user, SFSObject p, GameRoom room)
        {
            SFSArray list = new SFSArray();
            foreach (long package in ListOf(safes, user.Account.UserId))
            {
                list.AddSFSObject(Wire.Obj("money", package));
            }
            List<long> partition = new List<long>();
            foreach (long package in SafePackages)
            {
                if (package <= user.Account.Money)
                {
                    partition.Add(package);
                }
            }
            SFSObject packages = new SFSObject();
            packages.PutLongArray("partitionArray", partition.ToArray());
            return Wire.Ok(Wire.Obj("listSafe", list, "listSafePartition", packages));
        }

        /// <summary>sendToMyself {amount, note} → one package of that amount moves from the money into the safe.</summary>
        private SFSObject PutInSafe(GameClient user, SFSObject p, GameRoom room)
        {
            long amount = p.GetLong("amount");
            if (Array.IndexOf(SafePackages, amount) < 0)
            {
                return Denied(ErrorRefused, "The safe takes no package of " + amount);
            }
            if (amount > user.Account.Money)
            {
                return Denied(ErrorRefused, "Not enough money");
            }
            ListOf(safes, user.Account.UserId).Add(amount);
            user.Account.SafeMoney += amount;
            CreditMoney(user, -amount);
            return Wire.Ok(Wire.Obj("amount", amount));
        }

        /// <summary>takeOutMoney {packageMoney, count} → that many packages of that amount move back to the money.</summary>
        private SFSObject TakeOutOfSafe(GameClient user, SFSObject p, GameRoom room)
        {
            long package = p.GetLong("packageMoney");
            int count = p.GetInt("count");
            List<long> safe = ListOf(safes, user.Account.UserId);
            if (count <= 0 || safe.FindAll(m => m == package).Count < count)
            {
                return Denied(ErrorRefused, "The safe holds fewer than " + count + " packages of " + package);
            }
            for (int i = 0; i < count; i++)
            {
                safe.Remove(package);
            }
            user.Account.SafeMoney -= package * count;
            CreditMoney(user, package * count);
            return Wire.Ok(Wire.Obj("money", package * count));
        }

        // ---- gifts ----------------------------------------------------------------------------------------

        private static int DailyGiftChips(int day)
        {
            return day * 1000;
        }

        /// <summary>getRecvChipDailyInfo {} → data{today, ret[{numDay, chip, chipBonus, isRecv}]} for the seven days.</summary>
        private SFSObject GetDailyGift(GameClient user, SFSObject p, GameRoom room)
        {
            SFSArray days = new SFSArray();
            for (int day = 1; day <= DailyGiftDays; day++)
            {
                bool taken = day == DailyGiftToday && dailyGiftTaken.Contains(user.Account.UserId);
                days.AddSFSObject(Wire.Obj("numDay", day, "chip", DailyGiftChips(day), "chipBonus", 0, "isRecv", taken));
            }
            return Wire.Ok(Wire.Obj("today", DailyGiftToday, "ret", days));
        }

        /// <summary>recvChipDaily {} → today's chips, once: data{moneyRecv, curMoney}.</summary>
        private SFSObject TakeDailyGift(GameClient user, SFSObject p, GameRoom room)
        {
            if (!dailyGiftTaken.Add(user.Account.UserId))
            {
                return Denied(ErrorRefused, "You have already received today's gift");
            }
            long chips = DailyGiftChips(DailyGiftToday);
            CreditMoney(user, chips);
            return Wire.Ok(Wire.Obj("moneyRecv", chips, "curMoney", user.Account.Money));
        }

        /// <summary>Seconds until the account's next timed free chips (0: now).</summary>
        private int FreeChipCountdown(Account a)
        {
            DateTime next;
            return nextFreeChips.TryGetValue(a.UserId, out next) ? Math.Max(0, (int)Math.Ceiling((next - DateTime.UtcNow).TotalSeconds)) : 0;
        }

        /// <summary>getIntermissionInfo {} → data{money, active, countdown}.</summary>
        private SFSObject GetFreeChips(GameClient user, SFSObject p, GameRoom room)
        {
            return Wire.Ok(Wire.Obj("money", FreeChipMoney, "active", true, "countdown", FreeChipCountdown(user.Account)));
        }

        /// <summary>recvChipByIntermission {} → the free chips when the countdown is over: data.money.</summary>
        private SFSObject TakeFreeChips(GameClient user, SFSObject p, GameRoom room)
        {
            int countdown = FreeChipCountdown(user.Account);
            if (countdown > 0)
            {
                return Denied(ErrorRefused, "The next free chips come in " + TimeSpan.FromSeconds(countdown));
            }
            nextFreeChips[user.Account.UserId] = DateTime.UtcNow.AddSeconds(FreeChipSeconds);
            CreditMoney(user, FreeChipMoney);
            return Wire.Ok(Wire.Obj("money", FreeChipMoney));
        }

        /// <summary>receiveGiftCode {code} → a known code, once per account, sends its chips to the inbox.</summary>
        private SFSObject ReceiveGiftCode(GameClient user, SFSObject p, GameRoom room)
        {
            string code = p.GetUtfString("code") ?? string.Empty;
            long chips;
            if (!GiftCodes.TryGetValue(code, out chips))
            {
                return Denied(ErrorRefused, "The gift code " + code + " is not valid");
            }
            if (!usedGiftCodes.Add(user.Account.UserId + " " + code))
            {
                return Denied(ErrorRefused, "The gift code " + code + " has been used");
            }
            SendMail(user.Account.Name, "Gift code", chips, "Gift code " + code);
            return Wire.Ok(Wire.Obj("money", chips));
        }
    }
}
