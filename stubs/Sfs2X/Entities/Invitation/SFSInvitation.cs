// Replacement for the SmartFox 2X client API (Sfs2X): an invitation received from the server (built by the
// network half for the INVITATION event), written for this project's callers.
using Sfs2X.Entities.Data;

namespace Sfs2X.Entities.Invitation
{
    public class SFSInvitation : Invitation
    {
        private readonly User inviter;
        private readonly User invitee;
        private readonly int secondsForAnswer;
        private readonly ISFSObject parameters;

        public SFSInvitation(User inviter, User invitee)
            : this(inviter, invitee, 15, null)
        {
        }

        public SFSInvitation(User inviter, User invitee, int secondsForAnswer, ISFSObject parameters)
        {
            this.inviter = inviter;
            this.invitee = invitee;
            this.secondsForAnswer = secondsForAnswer;
            this.parameters = parameters ?? new SFSObject();
        }

        public int Id { get; set; }

        public User Inviter
        {
            get { return inviter; }
        }

        public User Invitee
        {
            get { return invitee; }
        }

        public int SecondsForAnswer
        {
            get { return secondsForAnswer; }
        }

        public ISFSObject Params
        {
            get { return parameters; }
        }

        public override string ToString()
        {
            return "[Invitation: " + Id + ", from: " + (inviter == null ? "?" : inviter.Name) + "]";
        }
    }
}
