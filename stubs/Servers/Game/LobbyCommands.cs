// Stand-in for the SmartFox 2X game server: the extension commands of the new lobby, its room list, the mail, the
// free chips for a rewarded video and the shop (getListPayment, getTransId, payment, paymentios, getSafeFromFriend,
// receiveSafe, getTotalVideoAdsRemain, finishedVideoAds, autoJR, getListTableBet, autoJRWithTableBet, changeName,
// changeAvartar), and the mail that tests (SendMail) or the console ("mail") put in an inbox.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;
using Servers.Game;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

namespace Servers
{
    public partial class GameServer
    {
        /// <summary>err_code of autoJR and autoJRWithTableBet when the money is under ten times the stake (the
        /// client's ERROR_CODE_NOT_ENOUGH_MONEY).</summary>
        public const int ErrorNotEnoughMoney = 20;

        /// <summary>err_code of every other refusal of these commands; err_msg says why.</summary>
        public const int ErrorLobbyRefused = 1;

        /// <summary>Rewarded videos an account may watch, and the chips each one gives.</summary>
        public const int VideoAdsPerAccount = 5;
        public const long VideoAdReward = 2000;

        /// <summary>What a name change costs once the free one is used.</summary>
        public const long RenameCost = 1000;

        /// <summary>The stake tiers of the room list, smallest first (the ten the client has chip sprites for).</summary>
        private static readonly long[] TableBets = { 100, 500, 1000, 5000, 10000, 50000, 100000, 500000, 1000000, 5000000 };

        /// <summary>Seats of a table by game group; the other games have five.</summary>
        private static readonly Dictionary<string, int> TableSeats = new Dictionary<string, int>
        {
            { "hilo", 20 }, { "baucua", 20 }, { "tienlen", 4 }
        };

        /// <summary>The shop's packages; a package's title is its index (the client picks the row's look by it).</summary>
        private static readonly ShopPackage[] Packages =
        {
            new ShopPackage("chips_1", 20000, 200000, 0, 0.99),
            new ShopPackage("chips_2", 50000, 550000, 500000, 1.99),
            new ShopPackage("chips_3", 100000, 1200000, 1000000, 3.99),
            new ShopPackage("chips_4", 200000, 2500000, 2000000, 7.99),
            new ShopPackage("chips_5", 500000, 6500000, 5000000, 19.99),
            new ShopPackage("chips_6", 1000000, 14000000, 10000000, 39.99)
        };

        private readonly Dictionary<int, List<Mail>> mails = new Dictionary<int, List<Mail>>();
        /// <summary>Purchases started with getTransId and not paid yet: transId → (account id, product id).</summary>
        private readonly Dictionary<string, KeyValuePair<int, string>> shopTransactions = new Dictionary<string, KeyValuePair<int, string>>();
        private readonly Dictionary<int, int> videoAdsLeft = new Dictionary<int, int>();
        private int nextMailId;
        private int nextTransId;

        private sealed class ShopPackage
        {
            public readonly string Id;
            public readonly long Price;
            public readonly long Chips;
            public readonly long OldChips;
            public readonly double Usd;

            public ShopPackage(string id, long price, long chips, long oldChips, double usd)
            {
                Id = id;
                Price = price;
                Chips = chips;
                OldChips = oldChips;
                Usd = usd;
            }
        }

        private sealed class Mail
        {
            public int SafeId;
            public string From;
            public string Time;
            public string Note;
            public long Money;
        }

        partial void RegisterLobbyCommands()
        {
            extensions["getListPayment"] = GetListPayment;
            extensions["getTransId"] = GetTransId;
            extensions["payment"] = (user, p, room) => Pay(user, p.GetUtfString("tranId"), p.GetUtfString("params"));
            extensions["paymentios"] = (user, p, room) => Pay(user, p.GetUtfString("tranId"), FromBase64(p.GetUtfString("transactionReceipt")));
            extensions["getSafeFromFriend"] = GetMail;
            extensions["receiveSafe"] = ReceiveMail;
            extensions["getTotalVideoAdsRemain"] = (user, p, room) =>
                Wire.Ok(Wire.Obj("money", VideoAdReward, "totalRemaining", (short)VideoAdsLeft(user.Account)));
            extensions["finishedVideoAds"] = FinishedVideoAd;
            extensions["autoJR"] = AutoJoin;
            extensions["getListTableBet"] = GetTableBets;
            extensions["autoJRWithTableBet"] = AutoJoinWithBet;
            extensions["changeName"] = ChangeName;
            extensions["changeAvartar"] = ChangeAvatar;
        }

        /// <summary>A refusal: {err_code, err_msg} and no data (the shop and the lobby then read nothing).</summary>
        private static SFSObject Denied(int code, string message)
        {
            return Wire.Obj("err_code", code, "err_msg", message);
        }

        /// <summary>The game group the user subscribed to last (its "default" group aside), or null.</summary>
        private static string GameGroupOf(GameClient user)
        {
            return user.Groups.FindLast(g => g != "default");
        }

        /// <summary>The stand-in's table rule: money must cover ten times a table's stake.</summary>
        private static bool Covers(long money, long stake)
        {
            return stake * 10 <= money;
        }

        /// <summary>Adds to the account's money and tells the user (USER_VARIABLES_UPDATE, money as a double).</summary>
        private void CreditMoney(GameClient user, long amount)
        {
            SetUserVariables(user, new SFSUserVariable("money", (double)(user.Account.Money + amount), VariableType.DOUBLE));
        }

        // ---- shop -----------------------------------------------------------------------------------------

        /// <summary>getListPayment {cateId} → data{cateId, pm[{itemidAndroid, itemidIos, title, amount, chip, oldchip,
        /// plus, usd, currency}]}.</summary>
        private static SFSObject GetListPayment(GameClient user, SFSObject p, GameRoom room)
        {
            SFSArray pm = new SFSArray();
            for (int i = 0; i < Packages.Length; i++)
            {
                ShopPackage x = Packages[i];
                pm.AddSFSObject(Wire.Obj("itemidAndroid", x.Id, "itemidIos", "ios_" + x.Id, "title", i.ToString(CultureInfo.InvariantCulture),
                    "amount", (double)x.Price, "chip", x.Chips, "oldchip", x.OldChips, "plus", x.Chips - x.OldChips,
                    "usd", x.Usd, "currency", "VND"));
            }
            return Wire.Ok(Wire.Obj("cateId", p.GetInt("cateId"), "pm", pm));
        }

        /// <summary>getTransId {productId} → data{transId, productId}: a purchase of that package is started.</summary>
        private SFSObject GetTransId(GameClient user, SFSObject p, GameRoom room)
        {
            string productId = p.GetUtfString("productId");
            if (Array.Find(Packages, x => x.Id == productId) == null)
            {
                return Denied(ErrorLobbyRefused, "No package " + productId);
            }
            string transId = "T" + (++nextTransId).ToString(CultureInfo.InvariantCulture);
            shopTransactions[transId] = new KeyValuePair<int, string>(user.Account.UserId, productId);
            return Wire.Ok(Wire.Obj("transId", transId, "productId", productId));
        }

        /// <summary>payment {params: the purchase JSON, tranId} / paymentios {transactionReceipt: it in base64, receipt,
        /// tranId} → data{money, moneyCurrent}: the package's chips, once per transaction, for a purchase of that
        /// package that the store marked paid (purchaseState 0).</summary>
        private SFSObject Pay(GameClient user, string transId, string purchase)
        {
            KeyValuePair<int, string> started;
            if (transId == null || !shopTransactions.TryGetValue(transId, out started) || started.Key != user.Account.UserId)
            {
                return Denied(ErrorLobbyRefused, "No purchase was started as " + transId);
            }
            if (!IsPaid(purchase, started.Value))
            {
                return Denied(ErrorLobbyRefused, "The store has no payment for " + started.Value);
            }
            shopTransactions.Remove(transId);
            long chips = Array.Find(Packages, x => x.Id == started.Value).Chips;
            CreditMoney(user, chips);
            return Wire.Ok(Wire.Obj("money", chips, "moneyCurrent", user.Account.Money));
        }

        private static bool IsPaid(string purchase, string productId)
        {
            try
            {
                using (JsonDocument json = JsonDocument.Parse(purchase ?? string.Empty))
                {
                    JsonElement product;
                    JsonElement state;
                    return json.RootElement.ValueKind == JsonValueKind.Object
                        && json.RootElement.TryGetProperty("productId", out product) && product.ValueKind == JsonValueKind.String
                        && product.GetString() == productId
                        && json.RootElement.TryGetProperty("purchaseState", out state) && state.ValueKind == JsonValueKind.Number
                        && state.GetInt32() == 0;
                }
            }
            catch (JsonException)
            {
                return false;
            }
        }

        private static string FromBase64(string text)
        {
            try
            {
                return Encoding.UTF8.GetString(Convert.FromBase64String(text ?? string.Empty));
            }
            catch (FormatException)
            {
                return null;
            }
        }

        // ---- mail -----------------------------------------------------------------------------------------

        /// <summary>Puts a mail with chips in an account's inbox (the account by its name) and gives the account its
        /// new inbox count (the inboxNumber user variable when online). Returns the mail's safeId.</summary>
        public int SendMail(string userName, string fromUser, long money, string note)
        {
            lock (gate)
            {
                Account a = Accounts.Find(x => x.Name == userName);
                if (a == null)
                {
                    throw new ArgumentException("no account " + userName);
                }
                Mail mail = new Mail();
                mail.SafeId = ++nextMailId;
                mail.From = fromUser ?? string.Empty;
                mail.Time = DateTime.Now.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
                mail.Note = note ?? string.Empty;
                mail.Money = money;
                MailOf(a).Add(mail);
                UpdateInbox(a);
                return mail.SafeId;
            }
        }

        private List<Mail> MailOf(Account a)
        {
            List<Mail> box;
            if (!mails.TryGetValue(a.UserId, out box))
            {
                box = new List<Mail>();
                mails[a.UserId] = box;
            }
            return box;
        }

        private void UpdateInbox(Account a)
        {
            int count = MailOf(a).Count;
            GameClient online = clients.Find(x => x.LoggedIn && x.Account == a);
            if (online != null)
            {
                SetUserVariables(online, new SFSUserVariable("inboxNumber", count));
            }
            else
            {
                a.InboxNumber = count;
            }
        }

        /// <summary>getSafeFromFriend {} → data.listSafe[{safeId, fromUser, time, note, money}]: the mail not yet
        /// received.</summary>
        private SFSObject GetMail(GameClient user, SFSObject p, GameRoom room)
        {
            SFSArray list = new SFSArray();
            foreach (Mail mail in MailOf(user.Account))
            {
                list.AddSFSObject(Wire.Obj("safeId", mail.SafeId, "fromUser", mail.From, "time", mail.Time,
                    "note", mail.Note, "money", (double)mail.Money));
            }
            return Wire.Ok(Wire.Obj("listSafe", list));
        }

        /// <summary>receiveSafe {safeId} → data.moneySafe: the mail's chips go to the money and the mail goes.</summary>
        private SFSObject ReceiveMail(GameClient user, SFSObject p, GameRoom room)
        {
            int safeId = p.GetInt("safeId");
            Mail mail = MailOf(user.Account).Find(m => m.SafeId == safeId);
            if (mail == null)
            {
                return Denied(ErrorLobbyRefused, "No mail " + safeId);
            }
            MailOf(user.Account).Remove(mail);
            CreditMoney(user, mail.Money);
            UpdateInbox(user.Account);
            return Wire.Ok(Wire.Obj("moneySafe", mail.Money));
        }

        /// <summary>The console's "mail &lt;user&gt; &lt;money&gt; &lt;from&gt; [note]".</summary>
        private string ConsoleMail(string args)
        {
            string[] words = args.Split((char[])null, 4, StringSplitOptions.RemoveEmptyEntries);
            long money;
            if (words.Length < 3 || !long.TryParse(words[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out money))
            {
                return "usage: mail <user> <money> <from> [note]";
            }
            int safeId = SendMail(words[0], words[2], money, words.Length > 3 ? words[3] : string.Empty);
            return "mail " + safeId + " sent to " + words[0];
        }

        // ---- free chips for a rewarded video --------------------------------------------------------------

        private int VideoAdsLeft(Account a)
        {
            int left;
            return videoAdsLeft.TryGetValue(a.UserId, out left) ? left : VideoAdsPerAccount;
        }

        /// <summary>finishedVideoAds {} → data{money, totalRemaining}: the reward, while videos remain.</summary>
        private SFSObject FinishedVideoAd(GameClient user, SFSObject p, GameRoom room)
        {
            int left = VideoAdsLeft(user.Account);
            if (left <= 0)
            {
                return Denied(ErrorLobbyRefused, "No more videos today");
            }
            videoAdsLeft[user.Account.UserId] = left - 1;
            CreditMoney(user, VideoAdReward);
            return Wire.Ok(Wire.Obj("money", VideoAdReward, "totalRemaining", (short)(left - 1)));
        }

        // ---- tables of the subscribed game ----------------------------------------------------------------

        private static long StakeOf(GameRoom table)
        {
            SFSRoomVariable stake;
            return table.Vars.TryGetValue("moneyReq", out stake) ? stake.GetIntValue() : 0;
        }

        /// <summary>A game table of the group at that stake with a free seat, or a new one.</summary>
        private GameRoom TableFor(string groupId, long stake)
        {
            GameRoom table = rooms.Find(r => r.GroupId == groupId && r.IsGame && StakeOf(r) == stake && r.UserCount < r.MaxUsers);
            if (table != null)
            {
                return table;
            }
            SFSObject vars = Wire.Obj("moneyReq", (int)stake);
            if (groupId == "tienlen")
            {
                // TienLen reads the stake as "money" and the state as a string
                vars.PutInt("money", (int)stake);
                vars.PutUtfString("gameState", "WAIT_USER");
            }
            int seats;
            if (!TableSeats.TryGetValue(groupId, out seats))
            {
                seats = 5;
            }
            int id = CreateRoom(groupId, null, true, seats, vars, true);
            return rooms.Find(r => r.Id == id);
        }

        /// <summary>Seats the user at the table (ROOM_JOIN) → data{groupId, roomId}.</summary>
        private SFSObject SeatAt(GameClient user, GameRoom table)
        {
            if (!JoinRoom(user, table, false, LastJoinedRoomId(user)))
            {
                return Denied(ErrorLobbyRefused, "Cannot join " + table.Name);
            }
            return Wire.Ok(Wire.Obj("groupId", table.GroupId, "roomId", table.Id));
        }

        /// <summary>autoJR {} → the user sits at a table of the game it subscribed to: the first one with a free seat
        /// whose stake its money covers ten times, else a new one at the smallest stake; 20 with data{groupId} when the
        /// money does not cover that.</summary>
        private SFSObject AutoJoin(GameClient user, SFSObject p, GameRoom room)
        {
            string groupId = GameGroupOf(user);
            long money = user.Account.Money;
            if (groupId == null)
            {
                return Denied(ErrorLobbyRefused, "Choose a game first");
            }
            if (!Covers(money, TableBets[0]))
            {
                return Wire.Reply(ErrorNotEnoughMoney, "Not enough money to play", Wire.Obj("groupId", groupId));
            }
            GameRoom table = rooms.Find(r => r.GroupId == groupId && r.IsGame && r.UserCount < r.MaxUsers && Covers(money, StakeOf(r)));
            return SeatAt(user, table ?? TableFor(groupId, TableBets[0]));
        }

        /// <summary>getListTableBet {} → data.listTableBetByRanking[{tableRank, ccu, tabletBet}]: each stake tier with
        /// the players at the subscribed game's tables of that stake.</summary>
        private SFSObject GetTableBets(GameClient user, SFSObject p, GameRoom room)
        {
            string groupId = GameGroupOf(user);
            SFSArray list = new SFSArray();
            for (int i = 0; i < TableBets.Length; i++)
            {
                int ccu = 0;
                foreach (GameRoom table in rooms.FindAll(r => r.GroupId == groupId && r.IsGame && StakeOf(r) == TableBets[i]))
                {
                    ccu += table.UserCount;
                }
                list.AddSFSObject(Wire.Obj("tableRank", i, "ccu", ccu, "tabletBet", TableBets[i]));
            }
            return Wire.Ok(Wire.Obj("listTableBetByRanking", list));
        }

        /// <summary>autoJRWithTableBet {tableBet} → the user sits at a table of that stake; 20 when its money is under
        /// ten times the stake.</summary>
        private SFSObject AutoJoinWithBet(GameClient user, SFSObject p, GameRoom room)
        {
            string groupId = GameGroupOf(user);
            long bet = p.GetLong("tableBet");
            if (groupId == null)
            {
                return Denied(ErrorLobbyRefused, "Choose a game first");
            }
            if (Array.IndexOf(TableBets, bet) < 0)
            {
                return Denied(ErrorLobbyRefused, "No tables with the stake " + bet);
            }
            if (!Covers(user.Account.Money, bet))
            {
                return Denied(ErrorNotEnoughMoney, "Not enough money for the stake " + bet);
            }
            return SeatAt(user, TableFor(groupId, bet));
        }

        // ---- profile --------------------------------------------------------------------------------------

        /// <summary>changeName {name} → data.name: the first change is free, each later one costs RenameCost.</summary>
        private SFSObject ChangeName(GameClient user, SFSObject p, GameRoom room)
        {
            string name = (p.GetUtfString("name") ?? string.Empty).Trim();
            Account a = user.Account;
            if (name.Length == 0)
            {
                return Denied(ErrorLobbyRefused, "The name cannot be empty");
            }
            List<SFSUserVariable> changed = new List<SFSUserVariable> { new SFSUserVariable("fullName", name) };
            if (a.IsFreeUpdateName)
            {
                changed.Add(new SFSUserVariable("isFreeUpdateName", false));
            }
            else if (a.Money < RenameCost)
            {
                return Denied(ErrorLobbyRefused, "A new name costs " + RenameCost + " chips");
            }
            else
            {
                changed.Add(new SFSUserVariable("money", (double)(a.Money - RenameCost), VariableType.DOUBLE));
            }
            SetUserVariables(user, changed.ToArray());
            return Wire.Ok(Wire.Obj("name", name));
        }

        /// <summary>changeAvartar {avatarType} → data{avatarType, avatar}: one of the built-in avatars.</summary>
        private SFSObject ChangeAvatar(GameClient user, SFSObject p, GameRoom room)
        {
            int avatarType = p.GetInt("avatarType");
            if (avatarType < 0)
            {
                return Denied(ErrorLobbyRefused, "No avatar " + avatarType);
            }
            SetUserVariables(user, new SFSUserVariable("avatarType", avatarType));
            return Wire.Ok(Wire.Obj("avatarType", avatarType, "avatar", user.Account.Avatar ?? string.Empty));
        }
    }
}
