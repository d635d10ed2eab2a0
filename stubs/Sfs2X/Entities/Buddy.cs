// Replacement for the SmartFox 2X client API (Sfs2X): the Buddy interface, written for this project's callers.
using System.Collections.Generic;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Entities
{
    public interface Buddy
    {
        int Id { get; set; }
        string Name { get; }
        bool IsOnline { get; }
        bool IsBlocked { get; }
        bool IsTemp { get; }
        BuddyVariable GetVariable(string varName);
        List<BuddyVariable> GetVariables();
        bool ContainsVariable(string varName);
    }
}
