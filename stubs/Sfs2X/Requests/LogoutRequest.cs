// Replacement for the SmartFox 2X client API (Sfs2X): logging out of the zone, written for this project's callers.
namespace Sfs2X.Requests
{
    public class LogoutRequest : BaseRequest
    {
        public const string TYPE = "logout";

        public LogoutRequest()
            : base(TYPE)
        {
        }
    }
}
