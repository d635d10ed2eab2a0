// Stand-in for the SmartFox 2X game server: the table of extension commands (cmd → handler) and the handlers of
// the start-up, login and preload flow (getProfiler, getListGame, topVip, getReqBuddy) and of room-group
// subscription (subcribeGroup, unSubcribeGroup). The other files here register the other commands.
using System.Collections.Generic;
using Servers.Game;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

namespace Servers.Game
{
    /// <summary>Answers one extension request of a logged-in user (room: the request's room, or null). Returns
    /// the reply params ({err_code, err_msg, data}, see Wire.Reply), or null to answer nothing. Runs under the
    /// server's lock.</summary>
    internal delegate SFSObject ExtensionHandler(GameClient user, SFSObject parameters, GameRoom room);
}

namespace Servers
{
    public partial class GameServer
    {
        /// <summary>The eight game groups, as getListGame lists them.</summary>
        public static readonly string[] GameGroups = { "hilo", "baucua", "9k", "9k2", "shankoemee", "pokdeng", "samgong", "tienlen" };

        private readonly Dictionary<string, ExtensionHandler> extensions = new Dictionary<string, ExtensionHandler>();

        private void RegisterStartupCommands()
        {
            extensions["getProfiler"] = GetProfiler;
            extensions["getListGame"] = GetListGame;
            extensions["topVip"] = TopVip;
            extensions["getReqBuddy"] = GetReqBuddy;
            extensions["subcribeGroup"] = (user, p, room) =>
            {
                string groupId = p.GetUtfString("groupId");
                SubscribeGroup(user, groupId);
                return Wire.Ok(Wire.Obj("groupId", groupId));
            };
            extensions["unSubcribeGroup"] = (user, p, room) =>
            {
                string groupId = p.GetUtfString("groupId");
                UnsubscribeGroup(user, groupId);
                return Wire.Ok(Wire.Obj("groupId", groupId));
            };
        }

        /// <summary>getProfiler {} → data: the UserDef keys, from the account.</summary>
        private static SFSObject GetProfiler(GameClient user, SFSObject p, GameRoom room)
        {
            Account a = user.Account;
            SFSObject data = new SFSObject();
            foreach (SFSUserVariable v in AccountVariables.Of(a))
            {
                Wire.Put(data, v.Name, v.Value);
            }
            data.PutLong("money", a.Money);
            data.PutLong("vipPoint", a.VipPoint);
            data.PutLong("nextPoint", a.NextPoint);
            data.PutLong("amountPay", 0);
            return Wire.Ok(data);
        }

        /// <summary>getListGame {} → data.games: the eight group ids.</summary>
        private static SFSObject GetListGame(GameClient user, SFSObject p, GameRoom room)
        {
            SFSArray games = new SFSArray();
            foreach (string id in GameGroups)
            {
                games.AddUtfString(id);
            }
            return Wire.Ok(Wire.Obj("games", games));
        }

        /// <summary>topVip {} → data.lVip: up to ten accounts, by VIP level then money.</summary>
        private static SFSObject TopVip(GameClient user, SFSObject p, GameRoom room)
        {
            List<Account> all = new List<Account>();
            // Accounts has no listing: a match that takes nothing visits them all
            Accounts.Find(a =>
            {
                all.Add(a);
                return false;
            });
            all.Sort((x, y) => x.Vip != y.Vip ? y.Vip.CompareTo(x.Vip) : y.Money.CompareTo(x.Money));
            SFSArray list = new SFSArray();
            for (int i = 0; i < all.Count && i < 10; i++)
            {
                Account a = all[i];
                list.AddSFSObject(Wire.Obj("avatarType", a.AvatarType, "avatar", a.Avatar ?? string.Empty,
                    "fullName", a.FullName ?? a.Name, "money", a.Money));
            }
            return Wire.Ok(Wire.Obj("lVip", list));
        }

        /// <summary>getReqBuddy {} → data.listReqFriend: who asked this user to be a buddy.</summary>
        private SFSObject GetReqBuddy(GameClient user, SFSObject p, GameRoom room)
        {
            SFSArray list = new SFSArray();
            foreach (int id in ListOf(buddyRequests, user.Account.UserId))
            {
                Account a = AccountById(id);
                if (a != null)
                {
                    list.AddSFSObject(Wire.Friend(a));
                }
            }
            return Wire.Ok(Wire.Obj("listReqFriend", list));
        }
    }
}
