// Stand-in for the SmartFox 2X game server: one client of the stand-in — its socket (Connection) and its session
// (GameClient: the logged-in user, its user variables, rooms and subscribed groups).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

namespace Servers.Game
{
    /// <summary>A TCP connection; Owner is the session it carries (it changes when a session resumes on it).</summary>
    internal sealed class Connection
    {
        private readonly object writeLock = new object();
        private readonly TcpClient tcp;
        private readonly NetworkStream stream;

        public Connection(TcpClient tcp)
        {
            this.tcp = tcp;
            tcp.NoDelay = true;
            tcp.SendTimeout = 5000;
            stream = tcp.GetStream();
        }

        public GameClient Owner;

        public NetworkStream Stream
        {
            get { return stream; }
        }

        public void Send(string line)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(line);
            lock (writeLock)
            {
                try
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
                catch (Exception)
                {
                    // the reader thread sees the broken socket and ends the session
                    Close();
                }
            }
        }

        public void Close()
        {
            try
            {
                tcp.Close();
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>A session: before login only a connection; after it, a user. All state is read and changed under
    /// the server's lock.</summary>
    internal sealed class GameClient
    {
        public Connection Connection;
        public int Id;
        public Account Account;
        public string Zone;
        public string Token;
        /// <summary>Sent "disconnect": the socket's end is a manual one, not held for a reconnection.</summary>
        public bool Leaving;
        /// <summary>The socket dropped; the session waits ReconnectionSeconds for the client to resume it.</summary>
        public bool Suspended;
        public Timer Expiry;
        public bool BuddyListInited;
        public readonly List<string> Pending = new List<string>();
        public readonly Dictionary<string, SFSUserVariable> Vars = new Dictionary<string, SFSUserVariable>();
        public readonly List<GameRoom> Rooms = new List<GameRoom>();
        public readonly List<string> Groups = new List<string>();

        public GameClient(Connection connection)
        {
            Connection = connection;
            connection.Owner = this;
        }

        public string Name
        {
            get { return Account == null ? null : Account.Name; }
        }

        public bool LoggedIn
        {
            get { return Account != null; }
        }

        public void Send(string type, SFSObject data)
        {
            string line = Wire.Line(type, data);
            if (Connection != null)
            {
                Connection.Send(line);
            }
            else if (Suspended)
            {
                Pending.Add(line);
            }
        }

        /// <summary>Sets a user variable (a null value removes it) and keeps the account in step.</summary>
        public void SetVariable(SFSUserVariable variable)
        {
            if (variable.IsNull())
            {
                Vars.Remove(variable.Name);
            }
            else
            {
                Vars[variable.Name] = variable;
            }
            AccountVariables.Store(Account, variable);
        }

        public override string ToString()
        {
            return LoggedIn ? Name + "#" + Id : "(not logged in)";
        }
    }

    /// <summary>The user variables that UserDef names, read from and written back to the account.</summary>
    internal static class AccountVariables
    {
        public static List<SFSUserVariable> Of(Account a)
        {
            return new List<SFSUserVariable>
            {
                new SFSUserVariable("userId", a.UserId),
                new SFSUserVariable("avatar", a.Avatar ?? string.Empty),
                new SFSUserVariable("avatarType", a.AvatarType),
                new SFSUserVariable("vip", a.Vip),
                new SFSUserVariable("isFreeUpdateName", a.IsFreeUpdateName),
                new SFSUserVariable("fullName", a.FullName ?? a.Name),
                // the scripts read money as a double ((double)variable.Value)
                new SFSUserVariable("money", (double)a.Money, VariableType.DOUBLE),
                new SFSUserVariable("vipPoint", a.VipPoint),
                new SFSUserVariable("nextPoint", a.NextPoint),
                new SFSUserVariable("rewardsNumber", a.RewardsNumber),
                new SFSUserVariable("inboxNumber", a.InboxNumber),
                new SFSUserVariable("lastLoginDay", DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)),
                new SFSUserVariable("lastPayDay", string.Empty),
                new SFSUserVariable("userName", a.Name),
                new SFSUserVariable("amountPay", 0),
                new SFSUserVariable("countryCode", a.CountryCode ?? string.Empty),
                new SFSUserVariable("vAP", a.Vap),
                new SFSUserVariable("isMau", a.IsMau)
            };
        }

        /// <summary>A variable that mirrors an account field writes the field.</summary>
        public static void Store(Account a, Variable v)
        {
            if (a == null || v.IsNull())
            {
                return;
            }
            switch (v.Name)
            {
                case "avatar": a.Avatar = v.GetStringValue(); break;
                case "avatarType": a.AvatarType = v.GetIntValue(); break;
                case "vip": a.Vip = v.GetIntValue(); break;
                case "isFreeUpdateName": a.IsFreeUpdateName = v.GetBoolValue(); break;
                case "fullName": a.FullName = v.GetStringValue(); break;
                case "money": a.Money = (long)v.GetDoubleValue(); break;
                case "vipPoint": a.VipPoint = (long)v.GetDoubleValue(); break;
                case "nextPoint": a.NextPoint = (long)v.GetDoubleValue(); break;
                case "rewardsNumber": a.RewardsNumber = v.GetIntValue(); break;
                case "inboxNumber": a.InboxNumber = v.GetIntValue(); break;
                case "countryCode": a.CountryCode = v.GetStringValue(); break;
                case "vAP": a.Vap = v.GetIntValue(); break;
                case "isMau": a.IsMau = v.GetBoolValue(); break;
            }
        }
    }
}
