// Replacement for the SmartFox 2X client API (Sfs2X): the User interface, written for this project's callers.
using System.Collections.Generic;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Entities
{
    public interface User
    {
        int Id { get; }
        string Name { get; }
        bool IsItMe { get; }
        /// <summary>Player id in the client's last joined room: &gt; 0 player, -1 spectator, 0 none.</summary>
        int PlayerId { get; }
        bool IsPlayer { get; }
        bool IsSpectator { get; }
        int GetPlayerId(Room room);
        bool IsPlayerInRoom(Room room);
        bool IsSpectatorInRoom(Room room);
        bool IsJoinedInRoom(Room room);
        UserVariable GetVariable(string name);
        List<UserVariable> GetVariables();
        bool ContainsVariable(string name);
        void SetVariable(UserVariable userVariable);
    }
}
