// Replacement for the SmartFox 2X client API (Sfs2X): removing a buddy from the buddy list, written for this
// project's callers.
namespace Sfs2X.Requests.Buddylist
{
    public class RemoveBuddyRequest : BaseRequest
    {
        public const string TYPE = "removeBuddy";
        public const string KEY_BUDDY_NAME = "buddyName";

        public RemoveBuddyRequest(string buddyName)
            : base(TYPE)
        {
            Data.PutUtfString(KEY_BUDDY_NAME, buddyName);
        }
    }
}
