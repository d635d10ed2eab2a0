// Stand-in for the game's account store, shared by the web stand-in (which issues sessions) and the
// game-server stand-in (which accepts a login only with a session the web stand-in issued).
using System;
using System.Collections.Generic;

namespace Servers
{
    public class Account
    {
        public int UserId;
        public string Name;
        public string Email;
        public string Password;
        public string DeviceId;
        public string FacebookToken;
        public string FullName;
        public string Avatar = string.Empty;
        public int AvatarType;
        public long Money = Accounts.StartMoney;
        public long SafeMoney;
        public int Vip;
        public long VipPoint;
        public long NextPoint = 100;
        public bool IsFreeUpdateName = true;
        public int RewardsNumber;
        public int InboxNumber;
        public string CountryCode = "MM";
        public int Vap;
        public bool IsMau;
        public string Session;
    }

    public static class Accounts
    {
        /** The plain sum of money a new account starts with. */
        public const long StartMoney = 100000;

        private static readonly List<Account> all = new List<Account>();
        private static int nextId = 1000;

        public static Account Create(string name)
        {
            lock (all)
            {
                Account a = new Account();
                a.UserId = ++nextId;
                a.Name = name + a.UserId;
                a.FullName = a.Name;
                all.Add(a);
                return a;
            }
        }

        public static Account Find(Func<Account, bool> match)
        {
            lock (all)
            {
                return all.Find(a => match(a));
            }
        }

        /** Gives the account a new session, the key its next game-server login must bring. */
        public static string NewSession(Account a)
        {
            lock (all)
            {
                a.Session = Guid.NewGuid().ToString("N");
                return a.Session;
            }
        }

        public static Account BySession(string name, string session)
        {
            return string.IsNullOrEmpty(session) ? null : Find(a => a.Session == session && a.Name == name);
        }

        public static void Clear()
        {
            lock (all)
            {
                all.Clear();
            }
        }
    }
}
