// Replacement for the SmartFox 2X client API (Sfs2X): the buddy list manager interface, written for this
// project's callers.
using System.Collections.Generic;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Entities.Managers
{
    public interface IBuddyManager
    {
        bool Inited { get; }
        List<Buddy> BuddyList { get; }
        List<Buddy> OnlineBuddies { get; }
        bool ContainsBuddy(string name);
        Buddy GetBuddyById(int id);
        Buddy GetBuddyByName(string name);
        List<BuddyVariable> MyVariables { get; }
        BuddyVariable GetMyVariable(string varName);
        bool MyOnlineState { get; }
    }
}
