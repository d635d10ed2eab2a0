// Replacement for the SmartFox 2X client API (Sfs2X): the Invitation interface, written for this project's callers.
using Sfs2X.Entities.Data;

namespace Sfs2X.Entities.Invitation
{
    public interface Invitation
    {
        int Id { get; set; }
        User Inviter { get; }
        User Invitee { get; }
        int SecondsForAnswer { get; }
        ISFSObject Params { get; }
    }
}
