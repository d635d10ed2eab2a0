// Replacement for the SmartFox 2X client API (Sfs2X): the reasons a CONNECTION_LOST event carries in
// Params["reason"], written for this project's callers.
namespace Sfs2X.Util
{
    public static class ClientDisconnectionReason
    {
        public static readonly string MANUAL = "manual";
        public static readonly string IDLE = "idle";
        public static readonly string KICK = "kick";
        public static readonly string BAN = "ban";
        public static readonly string UNKNOWN = "unknown";
    }
}
