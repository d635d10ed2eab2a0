// Replacement for the SmartFox 2X client API (Sfs2X): a chat message to a buddy, written for this project's callers.
using Sfs2X.Entities;
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests.Buddylist
{
    public class BuddyMessageRequest : BaseRequest
    {
        public const string TYPE = "buddyMessage";
        public const string KEY_MESSAGE = "message";
        public const string KEY_BUDDY_NAME = "buddyName";
        public const string KEY_BUDDY_ID = "buddyId";
        public const string KEY_PARAMS = "params";

        public BuddyMessageRequest(string message, Buddy targetBuddy)
            : this(message, targetBuddy, null)
        {
        }

        public BuddyMessageRequest(string message, Buddy targetBuddy, ISFSObject parameters)
            : base(TYPE)
        {
            Data.PutUtfString(KEY_MESSAGE, message);
            // A null buddy just leaves out the recipient here, while SmartFox 2X fails the
            // request's validation when the recipient is missing.
            if (targetBuddy != null)
            {
                Data.PutUtfString(KEY_BUDDY_NAME, targetBuddy.Name);
                Data.PutInt(KEY_BUDDY_ID, targetBuddy.Id);
            }
            if (parameters != null)
            {
                Data.PutSFSObject(KEY_PARAMS, AsSFSObject(parameters));
            }
        }
    }
}
