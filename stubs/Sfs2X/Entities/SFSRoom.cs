// Replacement for the SmartFox 2X client API (Sfs2X): a room of the client-side model, filled by the network
// half from what the server says, written for this project's callers.
using System;
using System.Collections.Generic;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Entities
{
    /// <summary>
    /// Keeps a room's users and variables in memory. In a non-game room, SpectatorCount returns
    /// whatever count was last set; Sfs2X returns 0 there.
    /// </summary>
    public class SFSRoom : Room
    {
        private readonly int id;
        private string name;
        private string groupId;
        private readonly List<User> users = new List<User>();
        private readonly Dictionary<string, RoomVariable> variables = new Dictionary<string, RoomVariable>();
        private int userCount;
        private int specCount;

        public SFSRoom(int id, string name)
            : this(id, name, "default")
        {
        }

        public SFSRoom(int id, string name, string groupId)
        {
            this.id = id;
            this.name = name;
            this.groupId = groupId ?? "default";
        }

        public int Id
        {
            get { return id; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string GroupId
        {
            get { return groupId; }
            set { groupId = value ?? "default"; }
        }

        public bool IsGame { get; set; }
        public bool IsHidden { get; set; }
        public bool IsPasswordProtected { get; set; }
        public int MaxUsers { get; set; }
        public int MaxSpectators { get; set; }

        /// <summary>True while the client is inside this room (the network half sets it on join / leave).</summary>
        public bool IsJoined { get; set; }

        /// <summary>Joined room: counted from the local user list (players only in a game room).
        /// Other rooms: the count the server last sent.</summary>
        public int UserCount
        {
            get
            {
                if (!IsJoined)
                {
                    return userCount;
                }
                return IsGame ? PlayerList.Count : users.Count;
            }
            set { userCount = value; }
        }

        public int SpectatorCount
        {
            get
            {
                if (!IsJoined || !IsGame)
                {
                    return specCount;
                }
                return SpectatorList.Count;
            }
            set { specCount = value; }
        }

        public int Capacity
        {
            get { return MaxUsers + MaxSpectators; }
        }

        // ---- users ----------------------------------------------------------------------------------------

        public List<User> UserList
        {
            get { return new List<User>(users); }
        }

        /// <summary>The users that are players here (their player id in this room is &gt; 0).</summary>
        public List<User> PlayerList
        {
            get
            {
                List<User> players = new List<User>();
                foreach (User user in users)
                {
                    if (user.IsPlayerInRoom(this))
                    {
                        players.Add(user);
                    }
                }
                return players;
            }
        }

        public List<User> SpectatorList
        {
            get
            {
                List<User> spectators = new List<User>();
                foreach (User user in users)
                {
                    if (user.IsSpectatorInRoom(this))
                    {
                        spectators.Add(user);
                    }
                }
                return spectators;
            }
        }

        public User GetUserById(int id)
        {
            foreach (User user in users)
            {
                if (user.Id == id)
                {
                    return user;
                }
            }
            return null;
        }

        public User GetUserByName(string name)
        {
            foreach (User user in users)
            {
                if (user.Name == name)
                {
                    return user;
                }
            }
            return null;
        }

        public bool ContainsUser(User user)
        {
            return user != null && GetUserById(user.Id) != null;
        }

        /// <summary>Adds the user to the room (replacing an entry with the same id).</summary>
        public void AddUser(User user)
        {
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }
            int index = users.FindIndex(u => u.Id == user.Id);
            if (index >= 0)
            {
                users[index] = user;
            }
            else
            {
                users.Add(user);
            }
        }

        public void RemoveUser(User user)
        {
            if (user != null)
            {
                users.RemoveAll(u => u.Id == user.Id);
            }
        }

        public void ClearUsers()
        {
            users.Clear();
        }

        // ---- variables ------------------------------------------------------------------------------------

        public RoomVariable GetVariable(string name)
        {
            RoomVariable variable;
            if (name != null && variables.TryGetValue(name, out variable))
            {
                return variable;
            }
            return null;
        }

        public List<RoomVariable> GetVariables()
        {
            return new List<RoomVariable>(variables.Values);
        }

        public bool ContainsVariable(string name)
        {
            return name != null && variables.ContainsKey(name);
        }

        /// <summary>Sets the variable; a variable whose value is null removes it.</summary>
        public void SetVariable(RoomVariable roomVariable)
        {
            if (roomVariable == null)
            {
                return;
            }
            if (roomVariable.IsNull())
            {
                variables.Remove(roomVariable.Name);
            }
            else
            {
                variables[roomVariable.Name] = roomVariable;
            }
        }

        public void SetVariables(IEnumerable<RoomVariable> roomVariables)
        {
            foreach (RoomVariable roomVariable in roomVariables)
            {
                SetVariable(roomVariable);
            }
        }

        public void RemoveVariable(string name)
        {
            if (name != null)
            {
                variables.Remove(name);
            }
        }

        public override string ToString()
        {
            return "[Room: " + name + ", Id: " + id + ", GroupId: " + groupId + "]";
        }
    }
}
