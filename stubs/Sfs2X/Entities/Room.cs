// Replacement for the SmartFox 2X client API (Sfs2X): the Room interface, written for this project's callers.
using System.Collections.Generic;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Entities
{
    /// <summary>
    /// Unlike the Sfs2X Room interface, this one lacks members such as Properties, RoomManager,
    /// AddUser and RemoveUser.
    /// </summary>
    public interface Room
    {
        int Id { get; }
        string Name { get; set; }
        string GroupId { get; }
        bool IsGame { get; set; }
        bool IsHidden { get; set; }
        bool IsJoined { get; set; }
        bool IsPasswordProtected { get; set; }
        int MaxUsers { get; set; }
        int MaxSpectators { get; set; }
        int UserCount { get; set; }
        int SpectatorCount { get; set; }
        List<User> UserList { get; }
        List<User> PlayerList { get; }
        List<User> SpectatorList { get; }
        User GetUserById(int id);
        User GetUserByName(string name);
        bool ContainsUser(User user);
        RoomVariable GetVariable(string name);
        List<RoomVariable> GetVariables();
        bool ContainsVariable(string name);
        void SetVariable(RoomVariable roomVariable);
    }
}
