// Replacement for the SmartFox 2X client API (Sfs2X): the client object — event listeners and the event queue
// that ProcessEvents drains, the client-side model (me, rooms, users, buddies) and the connection calls, written
// for this project's callers. The network work sits behind the seam in SmartFox.Network.cs.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.ExceptionServices;
using System.Xml.Linq;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Managers;
using Sfs2X.Logging;
using Sfs2X.Requests;
using Sfs2X.Util;

namespace Sfs2X
{
    public partial class SmartFox
    {
        private readonly object listenersLock = new object();
        private readonly Dictionary<string, List<EventListenerDelegate>> listeners = new Dictionary<string, List<EventListenerDelegate>>();

        // items are BaseEvent (dispatched to listeners) or Action (run, e.g. a server message applied to the model)
        private readonly ConcurrentQueue<object> queue = new ConcurrentQueue<object>();

        private readonly object connectionLock = new object();
        private volatile ISFSTransport transport;

        private readonly List<Room> rooms = new List<Room>();
        private readonly List<string> roomGroups = new List<string>();
        private readonly Dictionary<int, User> usersById = new Dictionary<int, User>();
        private readonly SFSBuddyManager buddyManager = new SFSBuddyManager();
        private User mySelf;

        private bool lagMonitorEnabled;
        private double lagMonitorIntervalSeconds = 4;
        private int lagMonitorQueueSize = 10;
        private long lastLagPingTimestamp;
        private long pingSentTimestamp;
        private readonly Queue<double> lagSamples = new Queue<double>();

        public SmartFox()
            : this(false)
        {
        }

        public SmartFox(bool debug)
        {
            Debug = debug;
            ThreadSafeMode = true;
            Config = new ConfigData();
        }

        /// <summary>Prints the client's own debug lines on the console.</summary>
        public bool Debug { get; set; }

        /// <summary>True: events wait in a queue until ProcessEvents. False: they are dispatched at once, on the
        /// thread that raises them.</summary>
        public bool ThreadSafeMode { get; set; }

        public ConfigData Config { get; private set; }

        public bool IsConnected
        {
            get
            {
                ISFSTransport current = transport;
                return current != null && current.IsConnected;
            }
        }

        /// <summary>Zone of the current login (set by the network half on LOGIN).</summary>
        public string CurrentZone { get; internal set; }

        // ---- listeners ------------------------------------------------------------------------------------

        public void AddEventListener(string eventType, EventListenerDelegate listener)
        {
            if (eventType == null || listener == null)
            {
                return;
            }
            lock (listenersLock)
            {
                List<EventListenerDelegate> list;
                if (!listeners.TryGetValue(eventType, out list))
                {
                    list = new List<EventListenerDelegate>();
                    listeners[eventType] = list;
                }
                if (!list.Contains(listener))
                {
                    list.Add(listener);
                }
            }
        }

        public void RemoveEventListener(string eventType, EventListenerDelegate listener)
        {
            if (eventType == null || listener == null)
            {
                return;
            }
            lock (listenersLock)
            {
                List<EventListenerDelegate> list;
                if (listeners.TryGetValue(eventType, out list))
                {
                    list.Remove(listener);
                }
            }
        }

        public void RemoveAllEventListeners()
        {
            lock (listenersLock)
            {
                listeners.Clear();
            }
        }

        // ---- event queue ----------------------------------------------------------------------------------

        /// <summary>Queues an event for the next ProcessEvents (dispatches it at once when ThreadSafeMode is off).
        /// Safe from any thread.</summary>
        public void DispatchEvent(BaseEvent evt)
        {
            if (evt == null)
            {
                return;
            }
            if (ThreadSafeMode)
            {
                queue.Enqueue(evt);
            }
            else
            {
                FireEvent(evt);
            }
        }

        /// <summary>Network half: queues work (typically "apply this server message to the model and FireEvent
        /// its events") to run in ProcessEvents, in order with the queued events. Runs at once when ThreadSafeMode
        /// is off. Safe from any thread.</summary>
        internal void EnqueueAction(Action work)
        {
            if (work == null)
            {
                return;
            }
            if (ThreadSafeMode)
            {
                queue.Enqueue(work);
            }
            else
            {
                work();
            }
        }

        /// <summary>Dispatches an event now, on the calling thread, to a copy of the listeners of its type. Every
        /// listener is called; the first exception one throws is rethrown afterwards.</summary>
        internal void FireEvent(BaseEvent evt)
        {
            EventListenerDelegate[] targets;
            lock (listenersLock)
            {
                List<EventListenerDelegate> list;
                if (evt == null || evt.Type == null || !listeners.TryGetValue(evt.Type, out list) || list.Count == 0)
                {
                    return;
                }
                targets = list.ToArray();
            }
            if (evt.Target == null)
            {
                evt.Target = this;
            }
            ExceptionDispatchInfo firstError = null;
            foreach (EventListenerDelegate target in targets)
            {
                try
                {
                    target(evt);
                }
                catch (Exception e)
                {
                    if (firstError == null)
                    {
                        firstError = ExceptionDispatchInfo.Capture(e);
                    }
                }
            }
            if (firstError != null)
            {
                firstError.Throw();
            }
        }

        /// <summary>Runs, on the caller's thread, every event and action queued before the call. Every item is
        /// handled even when a listener throws; the first exception is rethrown at the end.</summary>
        public void ProcessEvents()
        {
            ExceptionDispatchInfo firstError = null;
            try
            {
                CheckLagMonitor();
            }
            catch (Exception e)
            {
                firstError = ExceptionDispatchInfo.Capture(e);
            }
            int pending = queue.Count;
            for (int i = 0; i < pending; i++)
            {
                object item;
                if (!queue.TryDequeue(out item))
                {
                    break;
                }
                try
                {
                    Action work = item as Action;
                    if (work != null)
                    {
                        work();
                    }
                    else
                    {
                        FireEvent((BaseEvent)item);
                    }
                }
                catch (Exception e)
                {
                    if (firstError == null)
                    {
                        firstError = ExceptionDispatchInfo.Capture(e);
                    }
                }
            }
            if (firstError != null)
            {
                firstError.Throw();
            }
        }

        private static Dictionary<string, object> Args(params object[] keysAndValues)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
            {
                args[(string)keysAndValues[i]] = keysAndValues[i + 1];
            }
            return args;
        }

        internal void Log(LogLevel level, string message)
        {
            if (Debug)
            {
                Console.WriteLine("[Sfs2X " + level + "] " + message);
            }
        }

        // ---- connection -----------------------------------------------------------------------------------

        public void Connect()
        {
            Connect(Config);
        }

        public void Connect(string host, int port)
        {
            ConfigData cfg = Config != null ? Config.Clone() : new ConfigData();
            cfg.Host = host;
            cfg.Port = port;
            Connect(cfg);
        }

        /// <summary>Connects to cfg.Host:cfg.Port; the outcome arrives as a CONNECTION event (Params "success",
        /// and "errorMessage" on failure).</summary>
        public void Connect(ConfigData cfg)
        {
            if (cfg == null)
            {
                throw new ArgumentNullException(nameof(cfg));
            }
            if (string.IsNullOrEmpty(cfg.Host))
            {
                throw new ArgumentException("Sfs2X: invalid connection host");
            }
            if (cfg.Port <= 0 || cfg.Port > 65535)
            {
                throw new ArgumentException("Sfs2X: invalid connection port " + cfg.Port);
            }
            Config = cfg;
            if (cfg.Debug)
            {
                Debug = true;
            }
            ISFSTransport created;
            lock (connectionLock)
            {
                if (transport != null)
                {
                    Log(LogLevel.WARN, "Connect ignored: already connected or connecting");
                    return;
                }
                created = CreateTransport();
                transport = created;
            }
            if (created == null)
            {
                DispatchEvent(new SFSEvent(SFSEvent.CONNECTION, Args(
                    "success", false,
                    "errorMessage", "Sfs2X: no network transport available to connect to " + cfg.Host + ":" + cfg.Port)));
                return;
            }
            Log(LogLevel.INFO, "Connecting to " + cfg.Host + ":" + cfg.Port);
            try
            {
                created.Connect(cfg.Host, cfg.Port);
            }
            catch (Exception e)
            {
                OnTransportConnectFailed(created, e.Message);
            }
        }

        /// <summary>Closes the connection; a CONNECTION_LOST event with reason MANUAL follows.</summary>
        public void Disconnect()
        {
            CloseTransport(ClientDisconnectionReason.MANUAL);
        }

        /// <summary>Drops the connection as a network failure would; a CONNECTION_LOST event with reason UNKNOWN
        /// follows.</summary>
        public void KillConnection()
        {
            CloseTransport(ClientDisconnectionReason.UNKNOWN);
        }

        private void CloseTransport(string reason)
        {
            ISFSTransport closing;
            bool wasConnected;
            lock (connectionLock)
            {
                closing = transport;
                if (closing == null)
                {
                    Log(LogLevel.INFO, "Disconnect ignored: not connected");
                    return;
                }
                wasConnected = closing.IsConnected;
                transport = null;
            }
            try
            {
                closing.Close();
            }
            catch (Exception e)
            {
                Log(LogLevel.WARN, "Error while closing the connection: " + e.Message);
            }
            if (wasConnected)
            {
                QueueConnectionLost(reason);
            }
        }

        /// <summary>Sends a request to the server; does nothing when not connected.</summary>
        public void Send(IRequest request)
        {
            if (request == null)
            {
                return;
            }
            ISFSTransport current = transport;
            if (current == null || !current.IsConnected)
            {
                Log(LogLevel.WARN, "Send ignored, not connected: " + request);
                return;
            }
            request.Prepare(this);
            if (request is PingPongRequest)
            {
                pingSentTimestamp = Stopwatch.GetTimestamp();
            }
            Log(LogLevel.DEBUG, "Send " + request);
            current.Send(request);
        }

        // ---- transport callbacks (network half) -----------------------------------------------------------

        /// <summary>Network half: the transport's connection is open (any thread).</summary>
        internal void OnTransportConnected(ISFSTransport source)
        {
            if (source != transport)
            {
                return;
            }
            DispatchEvent(new SFSEvent(SFSEvent.CONNECTION, Args("success", true)));
        }

        /// <summary>Network half: the transport could not connect (any thread).</summary>
        internal void OnTransportConnectFailed(ISFSTransport source, string errorMessage)
        {
            lock (connectionLock)
            {
                if (source != transport)
                {
                    return;
                }
                transport = null;
            }
            DispatchEvent(new SFSEvent(SFSEvent.CONNECTION, Args("success", false, "errorMessage", errorMessage ?? "connection failed")));
        }

        /// <summary>Network half: an open connection ended without Close (any thread). Queues the model reset and
        /// CONNECTION_LOST after everything already queued.</summary>
        internal void OnTransportClosed(ISFSTransport source, string reason)
        {
            lock (connectionLock)
            {
                if (source != transport)
                {
                    return;
                }
                transport = null;
            }
            QueueConnectionLost(reason ?? ClientDisconnectionReason.UNKNOWN);
        }

        /// <summary>Network half: the server answered a PingPongRequest (call on the ProcessEvents thread, e.g.
        /// inside an EnqueueAction). Fires PING_PONG with Params "lagValue" = mean round trip in ms over the
        /// lag monitor's last samples.</summary>
        internal void OnPingPongReply()
        {
            int lagValue = 0;
            if (pingSentTimestamp != 0)
            {
                double roundTripMs = (Stopwatch.GetTimestamp() - pingSentTimestamp) * 1000.0 / Stopwatch.Frequency;
                pingSentTimestamp = 0;
                lagSamples.Enqueue(roundTripMs);
                while (lagSamples.Count > Math.Max(1, lagMonitorQueueSize))
                {
                    lagSamples.Dequeue();
                }
                double sum = 0;
                foreach (double sample in lagSamples)
                {
                    sum += sample;
                }
                lagValue = (int)Math.Round(sum / lagSamples.Count);
            }
            FireEvent(new SFSEvent(SFSEvent.PING_PONG, Args("lagValue", lagValue)));
        }

        private void QueueConnectionLost(string reason)
        {
            EnqueueAction(() =>
            {
                ResetModel();
                FireEvent(new SFSEvent(SFSEvent.CONNECTION_LOST, Args("reason", reason)));
            });
        }

        // ---- lag monitor ----------------------------------------------------------------------------------

        public void EnableLagMonitor(bool enabled)
        {
            EnableLagMonitor(enabled, 4, 10);
        }

        public void EnableLagMonitor(bool enabled, int interval)
        {
            EnableLagMonitor(enabled, interval, 10);
        }

        /// <summary>While logged in, sends a PingPongRequest every interval seconds (from ProcessEvents).</summary>
        public void EnableLagMonitor(bool enabled, int interval, int queueSize)
        {
            lagMonitorEnabled = enabled;
            lagMonitorIntervalSeconds = Math.Max(1, interval);
            lagMonitorQueueSize = Math.Max(1, queueSize);
            lastLagPingTimestamp = Stopwatch.GetTimestamp();
            lagSamples.Clear();
        }

        private void CheckLagMonitor()
        {
            if (!lagMonitorEnabled || MySelf == null || !IsConnected)
            {
                return;
            }
            long now = Stopwatch.GetTimestamp();
            if ((now - lastLagPingTimestamp) >= lagMonitorIntervalSeconds * Stopwatch.Frequency)
            {
                lastLagPingTimestamp = now;
                Send(new PingPongRequest());
            }
        }

        // ---- external config ------------------------------------------------------------------------------

        public void LoadConfig(string filePath)
        {
            LoadConfig(filePath, false);
        }

        /// <summary>Reads an sfs-config XML file (&lt;SmartFoxConfig&gt; with ip, port, zone, and optionally udpIp,
        /// udpPort, httpPort, httpsPort, debug), sets Config and queues CONFIG_LOAD_SUCCESS (Params "config") or
        /// CONFIG_LOAD_FAILURE (Params "message").</summary>
        public void LoadConfig(string filePath, bool connectOnSuccess)
        {
            ConfigData cfg;
            try
            {
                cfg = ReadConfigFile(filePath);
            }
            catch (Exception e)
            {
                Log(LogLevel.ERROR, "Config load failed: " + e.Message);
                DispatchEvent(new SFSEvent(SFSEvent.CONFIG_LOAD_FAILURE, Args("message", e.Message)));
                return;
            }
            Config = cfg;
            if (cfg.Debug)
            {
                Debug = true;
            }
            DispatchEvent(new SFSEvent(SFSEvent.CONFIG_LOAD_SUCCESS, Args("config", cfg)));
            if (connectOnSuccess)
            {
                Connect(cfg);
            }
        }

        private static ConfigData ReadConfigFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentException("no config file path");
            }
            XElement root = XDocument.Load(filePath).Root;
            if (root == null)
            {
                throw new FormatException("empty config file " + filePath);
            }
            ConfigData cfg = new ConfigData();
            string host = ConfigValue(root, "ip") ?? ConfigValue(root, "host");
            string port = ConfigValue(root, "port");
            if (string.IsNullOrEmpty(host) || string.IsNullOrEmpty(port))
            {
                throw new FormatException("config file " + filePath + " needs <ip> and <port>");
            }
            cfg.Host = host;
            cfg.Port = ConfigInt(port, "port");
            cfg.UdpHost = ConfigValue(root, "udpIp") ?? host;
            string udpPort = ConfigValue(root, "udpPort");
            cfg.UdpPort = udpPort == null ? cfg.Port : ConfigInt(udpPort, "udpPort");
            cfg.Zone = ConfigValue(root, "zone");
            string httpPort = ConfigValue(root, "httpPort");
            if (httpPort != null)
            {
                cfg.HttpPort = ConfigInt(httpPort, "httpPort");
            }
            string httpsPort = ConfigValue(root, "httpsPort");
            if (httpsPort != null)
            {
                cfg.HttpsPort = ConfigInt(httpsPort, "httpsPort");
            }
            string debug = ConfigValue(root, "debug");
            cfg.Debug = debug != null && debug.Trim().Equals("true", StringComparison.OrdinalIgnoreCase);
            return cfg;
        }

        private static string ConfigValue(XElement root, string name)
        {
            foreach (XElement element in root.Elements())
            {
                if (string.Equals(element.Name.LocalName, name, StringComparison.OrdinalIgnoreCase))
                {
                    string text = element.Value.Trim();
                    return text.Length == 0 ? null : text;
                }
            }
            return null;
        }

        private static int ConfigInt(string text, string name)
        {
            int value;
            if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                throw new FormatException("config value <" + name + "> is not a number: " + text);
            }
            return value;
        }

        // ---- model: me, rooms, users, buddies -------------------------------------------------------------
        // Read on the ProcessEvents thread; the network half changes it from EnqueueAction work.

        public User MySelf
        {
            get { return mySelf; }
            set
            {
                mySelf = value;
                SFSUser user = value as SFSUser;
                if (user != null)
                {
                    user.owner = this;
                    user.IsItMe = true;
                }
            }
        }

        public Room LastJoinedRoom { get; set; }

        public IBuddyManager BuddyManager
        {
            get { return buddyManager; }
        }

        /// <summary>Network half: the buddy list to fill.</summary>
        internal SFSBuddyManager Buddies
        {
            get { return buddyManager; }
        }

        /// <summary>Every room the client knows (those of the subscribed groups and the joined ones).</summary>
        public List<Room> RoomList
        {
            get { return new List<Room>(rooms); }
        }

        public List<Room> JoinedRooms
        {
            get { return rooms.FindAll(r => r.IsJoined); }
        }

        /// <summary>The room groups the client is subscribed to.</summary>
        public List<string> RoomGroups
        {
            get { return new List<string>(roomGroups); }
        }

        public Room GetRoomById(int id)
        {
            return rooms.Find(r => r.Id == id);
        }

        public Room GetRoomByName(string name)
        {
            return name == null ? null : rooms.Find(r => r.Name == name);
        }

        public List<Room> GetRoomListFromGroup(string groupId)
        {
            return rooms.FindAll(r => r.GroupId == groupId);
        }

        /// <summary>Network half: adds a room, or replaces the known room with the same id.</summary>
        internal void AddRoom(Room room)
        {
            if (room == null)
            {
                return;
            }
            int index = rooms.FindIndex(r => r.Id == room.Id);
            if (index >= 0)
            {
                rooms[index] = room;
            }
            else
            {
                rooms.Add(room);
            }
        }

        /// <summary>Network half: forgets a room (and LastJoinedRoom when it was that room).</summary>
        internal void RemoveRoom(Room room)
        {
            if (room == null)
            {
                return;
            }
            rooms.RemoveAll(r => r.Id == room.Id);
            if (LastJoinedRoom != null && LastJoinedRoom.Id == room.Id)
            {
                LastJoinedRoom = null;
            }
        }

        internal bool ContainsRoomGroup(string groupId)
        {
            return roomGroups.Contains(groupId);
        }

        internal void AddRoomGroup(string groupId)
        {
            if (groupId != null && !roomGroups.Contains(groupId))
            {
                roomGroups.Add(groupId);
            }
        }

        /// <summary>Network half: unsubscribes a group and forgets its rooms that the client has not joined.</summary>
        internal void RemoveRoomGroup(string groupId)
        {
            roomGroups.Remove(groupId);
            rooms.RemoveAll(r => r.GroupId == groupId && !r.IsJoined);
        }

        internal List<User> UserList
        {
            get { return new List<User>(usersById.Values); }
        }

        internal User GetUserById(int id)
        {
            User user;
            if (usersById.TryGetValue(id, out user))
            {
                return user;
            }
            if (mySelf != null && mySelf.Id == id)
            {
                return mySelf;
            }
            return null;
        }

        internal User GetUserByName(string name)
        {
            if (name == null)
            {
                return null;
            }
            foreach (User user in usersById.Values)
            {
                if (user.Name == name)
                {
                    return user;
                }
            }
            return mySelf != null && mySelf.Name == name ? mySelf : null;
        }

        /// <summary>Network half: registers a user (its PlayerId then follows this client's LastJoinedRoom).</summary>
        internal void AddUser(User user)
        {
            if (user == null)
            {
                return;
            }
            SFSUser sfsUser = user as SFSUser;
            if (sfsUser != null)
            {
                sfsUser.owner = this;
            }
            usersById[user.Id] = user;
        }

        internal void RemoveUser(User user)
        {
            if (user != null)
            {
                usersById.Remove(user.Id);
            }
        }

        /// <summary>Forgets the whole model (on logout and when the connection ends).</summary>
        internal void ResetModel()
        {
            rooms.Clear();
            roomGroups.Clear();
            usersById.Clear();
            buddyManager.ClearAll();
            mySelf = null;
            LastJoinedRoom = null;
            CurrentZone = null;
            pingSentTimestamp = 0;
            lagSamples.Clear();
            lagMonitorEnabled = false;
        }
    }
}
