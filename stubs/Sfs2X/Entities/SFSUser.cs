// Replacement for the SmartFox 2X client API (Sfs2X): a user of the client-side model, filled by the network
// half from what the server says, written for this project's callers.
using System.Collections.Generic;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Entities
{
    /// <summary>
    /// Keeps a user's player ids, one per room, and the user's variables in dictionaries. PlayerId
    /// looks up the owner client's last joined room. A user with no owner falls back to the room of
    /// its last non-zero SetPlayerId, whereas Sfs2X always asks the client.
    /// </summary>
    public class SFSUser : User
    {
        private readonly int id;
        private readonly string name;
        private readonly Dictionary<int, int> playerIdByRoomId = new Dictionary<int, int>();
        private readonly Dictionary<string, UserVariable> variables = new Dictionary<string, UserVariable>();
        private Room lastPlayerIdRoom;

        /// <summary>The client whose LastJoinedRoom gives PlayerId; set by SmartFox when it registers the user.</summary>
        internal SmartFox owner;

        public SFSUser(int id, string name)
            : this(id, name, false)
        {
        }

        public SFSUser(int id, string name, bool isItMe)
        {
            this.id = id;
            this.name = name;
            IsItMe = isItMe;
        }

        public int Id
        {
            get { return id; }
        }

        public string Name
        {
            get { return name; }
        }

        public bool IsItMe { get; set; }

        public int PrivilegeId { get; set; }

        // ---- player ids -----------------------------------------------------------------------------------

        /// <summary>Player id in the client's last joined room (a user not registered with a client uses the
        /// room of its last SetPlayerId).</summary>
        public int PlayerId
        {
            get
            {
                Room room = owner != null ? owner.LastJoinedRoom : lastPlayerIdRoom;
                return room == null ? 0 : GetPlayerId(room);
            }
        }

        public bool IsPlayer
        {
            get { return PlayerId > 0; }
        }

        public bool IsSpectator
        {
            get { return PlayerId < 0; }
        }

        public int GetPlayerId(Room room)
        {
            int playerId;
            if (room != null && playerIdByRoomId.TryGetValue(room.Id, out playerId))
            {
                return playerId;
            }
            return 0;
        }

        /// <summary>&gt; 0: player id; -1: spectator; 0: neither (same as RemovePlayerId).</summary>
        public void SetPlayerId(int playerId, Room room)
        {
            if (room == null)
            {
                return;
            }
            if (playerId == 0)
            {
                RemovePlayerId(room);
                return;
            }
            playerIdByRoomId[room.Id] = playerId;
            lastPlayerIdRoom = room;
        }

        public void RemovePlayerId(Room room)
        {
            if (room != null)
            {
                playerIdByRoomId.Remove(room.Id);
            }
        }

        public bool IsPlayerInRoom(Room room)
        {
            return GetPlayerId(room) > 0;
        }

        public bool IsSpectatorInRoom(Room room)
        {
            return GetPlayerId(room) < 0;
        }

        public bool IsJoinedInRoom(Room room)
        {
            return room != null && room.ContainsUser(this);
        }

        // ---- variables ------------------------------------------------------------------------------------

        public UserVariable GetVariable(string name)
        {
            UserVariable variable;
            if (name != null && variables.TryGetValue(name, out variable))
            {
                return variable;
            }
            return null;
        }

        public List<UserVariable> GetVariables()
        {
            return new List<UserVariable>(variables.Values);
        }

        public bool ContainsVariable(string name)
        {
            return name != null && variables.ContainsKey(name);
        }

        /// <summary>Sets the variable; a variable whose value is null removes it.</summary>
        public void SetVariable(UserVariable userVariable)
        {
            if (userVariable == null)
            {
                return;
            }
            if (userVariable.IsNull())
            {
                variables.Remove(userVariable.Name);
            }
            else
            {
                variables[userVariable.Name] = userVariable;
            }
        }

        public void SetVariables(IEnumerable<UserVariable> userVariables)
        {
            foreach (UserVariable userVariable in userVariables)
            {
                SetVariable(userVariable);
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
            return "[User: " + name + ", Id: " + id + ", isMe: " + IsItMe + "]";
        }
    }
}
