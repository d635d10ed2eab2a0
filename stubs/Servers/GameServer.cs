// Stand-in for the SmartFox 2X game server: a plain TCP server on 127.0.0.1 speaking the JSON-line protocol of
// stubs/Sfs2X (login with a web-issued session, or as a guest in SFS2X_Connect's zone, rooms per game group,
// user and room variables, public and buddy messages, invitations, ping-pong, extension commands from a table),
// driven from its console or from tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Servers.Game;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

namespace Servers
{
    public partial class GameServer
    {
        public const int DefaultPort = 9933;

        /// <summary>The zones a login may name: the game's, and the one of the test client SFS2X_Connect.</summary>
        private static readonly string[] Zones = { "ProjectG", "tienlen" };

        /// <summary>Every request received, oldest first: "&lt;type&gt;" or "extension &lt;cmd&gt; &lt;params json&gt;".
        /// Lock it to read.</summary>
        public readonly List<string> Received = new List<string>();

        private readonly object gate = new object();
        private readonly int port;
        private readonly List<GameClient> clients = new List<GameClient>();
        private readonly List<GameRoom> rooms = new List<GameRoom>();
        private readonly Dictionary<int, List<int>> buddies = new Dictionary<int, List<int>>();
        private readonly Dictionary<int, List<int>> buddyRequests = new Dictionary<int, List<int>>();
        /// <summary>Per account, the game room its last session ended in (the login's is_last_joined_room).</summary>
        private readonly Dictionary<int, int> lastGameRooms = new Dictionary<int, int>();
        private TcpListener listener;
        private int nextUserId;
        private int nextRoomId;
        private int nextInvitationId;

        public GameServer(int port)
        {
            this.port = port;
            CreateRoom("default", "lobby", false, 1000, null, false);
            RegisterStartupCommands();
            RegisterLobbyCommands();
            RegisterOldLobbyCommands();
            RegisterHiloCommands();
            RegisterTienLenCommands();
            RegisterNineKCommands();
            RegisterBankerCommands();
        }

        /// <summary>9K's and 9K2's table commands (Game/NineKCommands.cs).</summary>
        partial void RegisterNineKCommands();

        /// <summary>The banker games' table commands (Game/BankerCommands.cs).</summary>
        partial void RegisterBankerCommands();

        /// <summary>Sees each player who sits at a game table (Game/BankerCommands.cs gives card players playerInfo).</summary>
        partial void TableJoined(GameClient user, GameRoom room, int playerId);

        /// <summary>Sees each extension response pushed to a room (Game/BankerCommands.cs keeps the banker tables and 9K's circles).</summary>
        partial void BankerRoomPushed(string cmd, SFSObject parameters, GameRoom room);

        /// <summary>TienLen's table command, ready (Game/TienLenCommands.cs).</summary>
        partial void RegisterTienLenCommands();

        /// <summary>The new lobby's, room list's, mail's and shop's commands (Game/LobbyCommands.cs).</summary>
        partial void RegisterLobbyCommands();

        /// <summary>The old lobby's, room browser's, safe's, buddies' and gifts' commands (Game/OldLobbyCommands.cs).</summary>
        partial void RegisterOldLobbyCommands();

        /// <summary>Hilo's and Bau Cua's room commands and the in-game getUsersSuggest (Game/HiloCommands.cs).</summary>
        partial void RegisterHiloCommands();

        /// <summary>Sees each extension response pushed to a room (Game/HiloCommands.cs keeps the rounds).</summary>
        partial void RoomPushed(string cmd, SFSObject parameters, GameRoom room);

        /// <summary>Seconds a logged-in session whose socket dropped is held for the client to resume it
        /// (CONNECTION_RETRY / CONNECTION_RESUME on the client). 0: the client loses the connection at once.</summary>
        public int ReconnectionSeconds { get; set; }

        /// <summary>The port listened on (the one given, or the one picked for 0) once started.</summary>
        public int Port
        {
            get { return listener == null ? port : ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        public IEnumerable<string> LoggedInUsers
        {
            get
            {
                lock (gate)
                {
                    return clients.FindAll(c => c.LoggedIn).ConvertAll(c => c.Name);
                }
            }
        }

        // ---- start, stop, connections ---------------------------------------------------------------------

        public void Start()
        {
            // Binds only to the loopback address and to the single given port (0 lets the system
            // pick a free one, which Port then reports); a SmartFox 2X server binds the addresses
            // and ports set in its configuration.
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Thread thread = new Thread(AcceptLoop);
            thread.IsBackground = true;
            thread.Name = "game server accept";
            thread.Start();
        }

        public void Stop()
        {
            lock (gate)
            {
                if (listener != null)
                {
                    listener.Stop();
                }
                foreach (GameClient c in clients)
                {
                    if (c.Expiry != null)
                    {
                        c.Expiry.Dispose();
                    }
                    if (c.Connection != null)
                    {
                        c.Connection.Close();
                    }
                }
                clients.Clear();
            }
        }

        private void AcceptLoop()
        {
            TcpListener current = listener;
            while (true)
            {
                TcpClient tcp;
                try
                {
                    tcp = current.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                Connection connection = new Connection(tcp);
                lock (gate)
                {
                    clients.Add(new GameClient(connection));
                }
                Thread reader = new Thread(() => ReadLoop(connection));
                reader.IsBackground = true;
                reader.Name = "game server client";
                reader.Start();
            }
        }

        private void ReadLoop(Connection connection)
        {
            try
            {
                StreamReader reader = new StreamReader(connection.Stream, new UTF8Encoding(false));
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Length == 0)
                    {
                        continue;
                    }
                    // Each request is one line of typed JSON; SmartFox 2X clients and servers
                    // exchange binary-encoded packets instead.
                    SFSObject message = SFSObject.NewFromTypedJson(line);
                    string type = message.GetUtfString("t");
                    SFSObject data = message.ContainsKey("d") ? (SFSObject)message.GetSFSObject("d") : new SFSObject();
                    lock (gate)
                    {
                        Handle(connection, type, data);
                    }
                }
            }
            catch (Exception e)
            {
                if (!(e is IOException) && !(e is ObjectDisposedException))
                {
                    System.Console.WriteLine("[game] connection dropped: " + e.Message);
                }
            }
            connection.Close();
            lock (gate)
            {
                ConnectionEnded(connection);
            }
        }

        private void ConnectionEnded(Connection connection)
        {
            GameClient c = connection.Owner;
            if (c == null || c.Connection != connection || !clients.Contains(c))
            {
                return;
            }
            c.Connection = null;
            if (c.LoggedIn && !c.Leaving && ReconnectionSeconds > 0)
            {
                c.Suspended = true;
                c.Expiry = new Timer(_ =>
                {
                    lock (gate)
                    {
                        if (c.Suspended)
                        {
                            RemoveClient(c);
                        }
                    }
                }, null, ReconnectionSeconds * 1000, Timeout.Infinite);
                return;
            }
            RemoveClient(c);
        }

        /// <summary>Takes a session out of the world: out of its rooms, offline for its buddies, forgotten.</summary>
        private void RemoveClient(GameClient c)
        {
            LeaveWorld(c);
            clients.Remove(c);
            if (c.Expiry != null)
            {
                c.Expiry.Dispose();
            }
        }

        private void LeaveWorld(GameClient c)
        {
            if (!c.LoggedIn)
            {
                return;
            }
            GameRoom game = c.Rooms.Find(r => r.IsGame);
            if (game != null)
            {
                lastGameRooms[c.Account.UserId] = game.Id;
            }
            foreach (GameRoom room in new List<GameRoom>(c.Rooms))
            {
                LeaveRoom(c, room, false);
            }
            Account account = c.Account;
            c.Account = null;
            c.Suspended = false;
            NotifyBuddiesOnline(account, false);
        }

        /// <summary>The game room the account's last session ended in, while it is still there.</summary>
        private GameRoom LastGameRoom(Account account)
        {
            int roomId;
            return lastGameRooms.TryGetValue(account.UserId, out roomId) ? rooms.Find(r => r.Id == roomId) : null;
        }

        private void Resume(Connection connection, SFSObject data)
        {
            string token = data.GetUtfString("tok");
            GameClient held = clients.Find(c => c.Suspended && c.Token != null && c.Token == token);
            GameClient fresh = connection.Owner;
            if (held == null || fresh.LoggedIn)
            {
                fresh.Send("reconnect", Wire.Obj("ok", false));
                connection.Close();
                return;
            }
            clients.Remove(fresh);
            held.Suspended = false;
            held.Expiry.Dispose();
            held.Expiry = null;
            held.Connection = connection;
            connection.Owner = held;
            held.Send("reconnect", Wire.Obj("ok", true));
            foreach (string line in held.Pending)
            {
                connection.Send(line);
            }
            held.Pending.Clear();
        }

        // ---- requests -------------------------------------------------------------------------------------

        private void Handle(Connection connection, string type, SFSObject d)
        {
            GameClient c = connection.Owner;
            if (type == "reconnect")
            {
                Resume(connection, d);
                return;
            }
            if (type == "disconnect")
            {
                c.Leaving = true;
                return;
            }
            lock (Received)
            {
                Received.Add(type == "extension"
                    ? "extension " + d.GetUtfString("cmd") + " " + (d.ContainsKey("params") ? d.GetSFSObject("params").ToJson() : "{}")
                    : type);
            }
            try
            {
                if (type == "login")
                {
                    Login(c, d);
                    return;
                }
                if (type == "pingPong")
                {
                    c.Send("pingPong", new SFSObject());
                    return;
                }
                if (!c.LoggedIn)
                {
                    System.Console.WriteLine("[game] " + type + " before login, ignored");
                    return;
                }
                switch (type)
                {
                    case "logout": Logout(c); break;
                    case "joinRoom": JoinRoomRequest(c, d); break;
                    case "leaveRoom":
                        {
                            GameRoom room = c.Rooms.Find(r => r.Id == d.GetInt("roomId"));
                            if (room != null)
                            {
                                LeaveRoom(c, room, true);
                            }
                            break;
                        }
                    case "publicMessage": PublicMessage(c, d); break;
                    case "extension": Extension(c, d); break;
                    case "initBuddyList": InitBuddyList(c); break;
                    case "buddyMessage": BuddyMessage(c, d); break;
                    case "removeBuddy": RemoveBuddy(c, d.GetUtfString("buddyName")); break;
                    case "joinRoomInvitation": Invite(c, d); break;
                    default:
                        System.Console.WriteLine("[game] unknown request " + type + " " + d.ToJson());
                        break;
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine("[game] " + type + " failed: " + e);
            }
        }

        private void Login(GameClient c, SFSObject d)
        {
            string zone = d.GetUtfString("zone");
            string userName = d.GetUtfString("userName");
            ISFSObject p = d.ContainsKey("params") ? d.GetSFSObject("params") : null;
            string session = p != null && p.ContainsKey("session") ? p.GetUtfString("session") : null;
            if (c.LoggedIn)
            {
                c.Send("loginError", Wire.Error("Already logged in", 6));
                return;
            }
            // Only the two names in Zones are accepted; a SmartFox 2X server takes its zones from
            // its configuration.
            if (Array.IndexOf(Zones, zone) < 0)
            {
                c.Send("loginError", Wire.Error("Zone " + zone + " does not exist", 2));
                return;
            }
            Account account = Accounts.BySession(userName, session) ?? TienLenGuest(zone, userName, session);
            if (account == null)
            {
                c.Send("loginError", Wire.Error("Login refused: no valid session for " + userName, 3));
                return;
            }
            GameClient previous = clients.Find(x => x.Account == account);
            if (previous != null)
            {
                // one session per account: the older one is kicked
                previous.Send("disconnect", Wire.Obj("reason", "kick"));
                if (previous.Connection != null)
                {
                    previous.Connection.Close();
                }
                RemoveClient(previous);
            }
            c.Account = account;
            c.Id = ++nextUserId;
            c.Zone = zone;
            c.Token = Guid.NewGuid().ToString("N");
            c.Leaving = false;
            c.BuddyListInited = false;
            c.Vars.Clear();
            foreach (SFSUserVariable variable in AccountVariables.Of(account))
            {
                c.Vars[variable.Name] = variable;
            }
            c.Groups.Clear();
            c.Groups.Add("default");
            SFSArray defaultRooms = new SFSArray();
            foreach (GameRoom room in rooms.FindAll(r => r.GroupId == "default"))
            {
                defaultRooms.AddSFSObject(Wire.Room(room, false));
            }
            // what LoginManager.OnLogin reads; is_last_joined_room: the game room the last session ended in is still there
            SFSObject data = Wire.Obj("err_code", 0, "err_msg", string.Empty, "is_last_joined_room", LastGameRoom(account) != null,
                "userId", account.UserId);
            c.Send("login", Wire.Obj(
                "zone", zone, "user", Wire.User(c, 0), "data", data, "rooms", defaultRooms,
                "rs", ReconnectionSeconds, "tok", c.Token));
            NotifyBuddiesOnline(account, true);
        }

        private void Logout(GameClient c)
        {
            string zone = c.Zone;
            LeaveWorld(c);
            c.Vars.Clear();
            c.Groups.Clear();
            c.BuddyListInited = false;
            c.Token = null;
            c.Send("logout", Wire.Obj("zone", zone));
        }

        private void Extension(GameClient c, SFSObject d)
        {
            string cmd = d.GetUtfString("cmd");
            SFSObject parameters = d.ContainsKey("params") ? (SFSObject)d.GetSFSObject("params") : new SFSObject();
            int roomId = d.ContainsKey("roomId") ? d.GetInt("roomId") : -1;
            ExtensionHandler handler;
            if (cmd == null || !extensions.TryGetValue(cmd, out handler))
            {
                System.Console.WriteLine("[game] no handler for extension " + cmd + " " + parameters.ToJson() + " from " + c);
                return;
            }
            GameRoom room = roomId < 0 ? null : rooms.Find(r => r.Id == roomId);
            SFSObject reply = handler(c, parameters, room);
            if (reply != null)
            {
                c.Send("extension", Wire.Obj("cmd", cmd, "params", reply, "roomId", roomId));
            }
        }

        private void PublicMessage(GameClient c, SFSObject d)
        {
            GameRoom room = c.Rooms.Find(r => r.Id == d.GetInt("roomId"));
            if (room == null)
            {
                return;
            }
            SFSObject message = Wire.Obj(
                "roomId", room.Id, "senderId", c.Id, "message", d.GetUtfString("message") ?? string.Empty,
                "data", d.ContainsKey("params") ? d.GetSFSObject("params") : new SFSObject());
            foreach (GameClient user in room.Users)
            {
                user.Send("publicMessage", message);
            }
        }

        private void Invite(GameClient c, SFSObject d)
        {
            string[] names = d.GetUtfStringArray("invitedUsers") ?? new string[0];
            foreach (string name in names)
            {
                GameClient invitee = FindUser(name);
                if (invitee != null)
                {
                    invitee.Send("invitation", Wire.Obj(
                        "id", ++nextInvitationId, "inviter", Wire.User(c, 0),
                        "seconds", d.ContainsKey("expirySeconds") ? d.GetInt("expirySeconds") : 30,
                        "params", d.ContainsKey("params") ? d.GetSFSObject("params") : new SFSObject()));
                }
            }
        }

        private GameClient FindUser(string name)
        {
            return name == null ? null : clients.Find(x => x.LoggedIn && x.Name == name);
        }

        // ---- pushes and variables (console and tests) -----------------------------------------------------

        /// <summary>Pushes an extension response to every logged-in user; returns how many got it.</summary>
        public int Push(string cmd, SFSObject parameters)
        {
            lock (gate)
            {
                return PushTo(clients.FindAll(c => c.LoggedIn), cmd, parameters, -1);
            }
        }

        /// <summary>Pushes an extension response to the users of a room.</summary>
        public int Push(string cmd, SFSObject parameters, int roomId)
        {
            lock (gate)
            {
                GameRoom room = rooms.Find(r => r.Id == roomId);
                if (room == null)
                {
                    throw new ArgumentException("no room " + roomId);
                }
                RoomPushed(cmd, parameters ?? new SFSObject(), room);
                BankerRoomPushed(cmd, parameters ?? new SFSObject(), room);
                return PushTo(new List<GameClient>(room.Users), cmd, parameters, roomId);
            }
        }

        /// <summary>Pushes an extension response to one user, by name.</summary>
        public int Push(string cmd, SFSObject parameters, string userName)
        {
            lock (gate)
            {
                GameClient user = FindUser(userName);
                if (user == null)
                {
                    throw new ArgumentException("no user " + userName + " logged in");
                }
                return PushTo(new List<GameClient> { user }, cmd, parameters, -1);
            }
        }

        private static int PushTo(List<GameClient> targets, string cmd, SFSObject parameters, int roomId)
        {
            SFSObject message = Wire.Obj("cmd", cmd, "params", parameters ?? new SFSObject(), "roomId", roomId);
            foreach (GameClient c in targets)
            {
                c.Send("extension", message);
            }
            return targets.Count;
        }

        /// <summary>Sets a user variable (null removes it) and sends USER_VARIABLES_UPDATE to the user and to
        /// everyone sharing a room with it. The value keeps its CLR type: a double for money.</summary>
        public void SetUserVariable(string userName, string name, object value)
        {
            lock (gate)
            {
                GameClient user = FindUser(userName);
                if (user == null)
                {
                    throw new ArgumentException("no user " + userName + " logged in");
                }
                SetUserVariables(user, new SFSUserVariable(name, value));
            }
        }

        /// <summary>Sets user variables and broadcasts them (for the extension handlers).</summary>
        internal void SetUserVariables(GameClient user, params SFSUserVariable[] variables)
        {
            foreach (SFSUserVariable variable in variables)
            {
                user.SetVariable(variable);
            }
            SFSObject update = Wire.Obj("userId", user.Id, "vars", Wire.Vars(variables));
            List<GameClient> told = new List<GameClient> { user };
            foreach (GameRoom room in user.Rooms)
            {
                foreach (GameClient other in room.Users)
                {
                    if (!told.Contains(other))
                    {
                        told.Add(other);
                    }
                }
            }
            foreach (GameClient c in told)
            {
                c.Send("userVars", update);
            }
        }

        /// <summary>Sets a room variable (null removes it) and sends ROOM_VARIABLES_UPDATE to the room's users and
        /// the group's subscribers.</summary>
        public void SetRoomVariable(int roomId, string name, object value)
        {
            lock (gate)
            {
                GameRoom room = rooms.Find(r => r.Id == roomId);
                if (room == null)
                {
                    throw new ArgumentException("no room " + roomId);
                }
                SetRoomVariables(room, new SFSRoomVariable(name, value));
            }
        }

        internal void SetRoomVariables(GameRoom room, params SFSRoomVariable[] variables)
        {
            foreach (SFSRoomVariable variable in variables)
            {
                room.SetVariable(variable);
            }
            SFSObject update = Wire.Obj("roomId", room.Id, "vars", Wire.Vars(variables));
            foreach (GameClient c in clients)
            {
                if (c.LoggedIn && (room.Users.Contains(c) || c.Groups.Contains(room.GroupId)))
                {
                    c.Send("roomVars", update);
                }
            }
        }

        /// <summary>Closes a user's socket as a network failure would (the session is held for
        /// ReconnectionSeconds, if any); false when no such user is connected.</summary>
        public bool Drop(string userName)
        {
            lock (gate)
            {
                GameClient user = FindUser(userName);
                if (user != null && user.Connection != null)
                {
                    user.Connection.Close();
                    return true;
                }
                return false;
            }
        }
    }
}
