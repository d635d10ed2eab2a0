// Stand-in for the SmartFox 2X game server: a room of the stand-in — its group, room variables, users and the
// player ids it gives them (1..MaxUsers in a game room, -1 for a spectator).
using System.Collections.Generic;
using Sfs2X.Entities.Variables;

namespace Servers.Game
{
    internal sealed class GameRoom
    {
        public int Id;
        public string Name;
        public string GroupId;
        public bool IsGame;
        public int MaxUsers;
        public int MaxSpectators;
        /// <summary>The room goes away when its last user leaves.</summary>
        public bool RemoveWhenEmpty;
        public readonly Dictionary<string, SFSRoomVariable> Vars = new Dictionary<string, SFSRoomVariable>();
        public readonly List<GameClient> Users = new List<GameClient>();
        private readonly Dictionary<GameClient, int> playerIds = new Dictionary<GameClient, int>();

        public int SpectatorCount
        {
            get
            {
                int count = 0;
                foreach (int id in playerIds.Values)
                {
                    if (id < 0)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        public int UserCount
        {
            get { return Users.Count - SpectatorCount; }
        }

        public int PlayerIdOf(GameClient user)
        {
            int id;
            return playerIds.TryGetValue(user, out id) ? id : 0;
        }

        /// <summary>Seats the user: the lowest free player id, -1 as a spectator, 0 in a non-game room. False when
        /// there is no room for it.</summary>
        public bool Seat(GameClient user, bool asSpectator, out int playerId)
        {
            playerId = 0;
            if (!IsGame)
            {
                if (Users.Count >= MaxUsers)
                {
                    return false;
                }
            }
            else if (asSpectator)
            {
                if (SpectatorCount >= MaxSpectators)
                {
                    return false;
                }
                playerId = -1;
            }
            else
            {
                List<int> taken = new List<int>(playerIds.Values);
                for (int id = 1; id <= MaxUsers && playerId == 0; id++)
                {
                    if (!taken.Contains(id))
                    {
                        playerId = id;
                    }
                }
                if (playerId == 0)
                {
                    return false;
                }
            }
            Users.Add(user);
            playerIds[user] = playerId;
            return true;
        }

        public void Remove(GameClient user)
        {
            Users.Remove(user);
            playerIds.Remove(user);
        }

        public void SetVariable(SFSRoomVariable variable)
        {
            if (variable.IsNull())
            {
                Vars.Remove(variable.Name);
            }
            else
            {
                Vars[variable.Name] = variable;
            }
        }
    }
}
