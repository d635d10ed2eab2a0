// Replacement for the SmartFox 2X client API (Sfs2X): asking the server for the buddy list, written for this
// project's callers.
namespace Sfs2X.Requests.Buddylist
{
    public class InitBuddyListRequest : BaseRequest
    {
        public const string TYPE = "initBuddyList";

        public InitBuddyListRequest()
            : base(TYPE)
        {
        }
    }
}
