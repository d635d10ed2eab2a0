// Stand-in for the SmartFox 2X game server: the buddy lists (kept per account), online states and buddy messages.
using System.Collections.Generic;
using Servers.Game;
using Sfs2X.Entities.Data;

namespace Servers
{
    public partial class GameServer
    {
        // ---- buddies --------------------------------------------------------------------------------------

        private static List<T> ListOf<T>(Dictionary<int, List<T>> lists, int accountId)
        {
            List<T> list;
            if (!lists.TryGetValue(accountId, out list))
            {
                list = new List<T>();
                lists[accountId] = list;
            }
            return list;
        }

        private static Account AccountById(int userId)
        {
            return Accounts.Find(a => a.UserId == userId);
        }

        /// <summary>
        /// A buddy counts as online here whenever it is logged in, unlike SmartFox 2X, where users
        /// also set their own buddy online state with a GoOnlineRequest.
        /// </summary>
        private bool IsOnline(int userId)
        {
            return clients.Exists(x => x.LoggedIn && x.Account.UserId == userId);
        }

        private void InitBuddyList(GameClient c)
        {
            c.BuddyListInited = true;
            SFSArray list = new SFSArray();
            foreach (int id in ListOf(buddies, c.Account.UserId))
            {
                Account buddy = AccountById(id);
                if (buddy != null)
                {
                    list.AddSFSObject(Wire.Buddy(buddy, IsOnline(id)));
                }
            }
            c.Send("buddyList", Wire.Obj("buddies", list));
        }

        private void NotifyBuddiesOnline(Account account, bool online)
        {
            foreach (GameClient user in clients)
            {
                if (user.LoggedIn && user.BuddyListInited && user.Account != account
                    && ListOf(buddies, user.Account.UserId).Contains(account.UserId))
                {
                    user.Send("buddyOnline", Wire.Obj("name", account.Name, "online", online));
                }
            }
        }

        private void BuddyMessage(GameClient c, SFSObject d)
        {
            string name = d.GetUtfString("buddyName");
            Account target = Accounts.Find(a => a.Name == name);
            if (target == null)
            {
                c.Send("buddyError", Wire.Error("No user " + name, 40));
                return;
            }
            string text = d.GetUtfString("message") ?? string.Empty;
            ISFSObject data = d.ContainsKey("params") ? d.GetSFSObject("params") : new SFSObject();
            GameClient receiver = FindUser(name);
            if (receiver != null)
            {
                receiver.Send("buddyMessage", Wire.Obj(
                    "buddy", Wire.Buddy(c.Account, true), "message", text, "isItMe", false, "data", data));
            }
            c.Send("buddyMessage", Wire.Obj(
                "buddy", Wire.Buddy(target, receiver != null), "message", text, "isItMe", true, "data", data));
        }

        private void RemoveBuddy(GameClient c, string name)
        {
            Account buddy = Accounts.Find(a => a.Name == name);
            if (buddy == null || !ListOf(buddies, c.Account.UserId).Remove(buddy.UserId))
            {
                c.Send("buddyError", Wire.Error(name + " is not in the buddy list", 41));
                return;
            }
            c.Send("buddyRemove", Wire.Obj("name", name));
        }

        /// <summary>Makes two accounts buddies of each other (BUDDY_ADD to each one online with its list).</summary>
        public bool MakeBuddies(string nameA, string nameB)
        {
            lock (gate)
            {
                Account a = Accounts.Find(x => x.Name == nameA);
                Account b = Accounts.Find(x => x.Name == nameB);
                if (a == null || b == null || a == b)
                {
                    return false;
                }
                AddBuddy(a, b);
                AddBuddy(b, a);
                return true;
            }
        }

        private void AddBuddy(Account owner, Account buddy)
        {
            List<int> list = ListOf(buddies, owner.UserId);
            if (list.Contains(buddy.UserId))
            {
                return;
            }
            list.Add(buddy.UserId);
            GameClient c = clients.Find(x => x.Account == owner);
            if (c != null && c.BuddyListInited)
            {
                c.Send("buddyAdd", Wire.Obj("buddy", Wire.Buddy(buddy, IsOnline(buddy.UserId))));
            }
        }
    }
}
